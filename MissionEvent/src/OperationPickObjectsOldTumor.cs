/*
 * Lets the player pull mesh pieces off a body with the forceps and drop them on a tray, bending
 * each piece toward the finger while it is still attached. Touches arrive through checkHit and
 * dragPress, which move a desired position. internalLateUpdate then decides for each piece whether
 * it is still attached, eases or snaps it to that position, tests for a drop on the tray and
 * rewrites the mesh. A press counts only in frames where dragPress ran, because internalLateUpdate
 * clears isBeingPress every frame. Once every piece is on the tray, HideTrayAndFollow carries them
 * off and ends the action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OperationPickObjectsOldTumor : OperationActionBase {
    [Header("Meshes Properties")]
    public MeshFilter myMeshFilter;

    [Header("Pick Objects Properties")]
    public MeshCollider[] pickObjectsColliders;
    public bool useDeformation;
    /// <summary>
    /// Gap between desired and current position at which an attached piece breaks free.
    /// </summary>
    public float dragBreakDistance = 0.1f;
    public float dragBreakHeightDelta = 0.1f;
    /// <summary>
    /// Easing divisor: each frame 60 × dt / dragElasticity of the gap is closed, e.g. 60 × (1/60) /
    /// 10 = 10% per frame at 60 fps; it is also the decay rate of the bend.
    /// </summary>
    public float dragElasticity = 10f;
    /// <summary>
    /// Local-space radius around the grab point inside which vertices bend.
    /// </summary>
    public float dragRadious = 0.1f;

    private List<PickObject> _pickObjects = new List<PickObject>();

    private Camera _mainCamera;
    private NewTrayController _trayController;
    private MeshCollider myMeshCollider;
    /// <summary>
    /// Pieces on the tray so far; reaching the piece count ends the action.
    /// </summary>
    private int _objectsInTray;


    /// <summary>
    /// Keeps the piece colliders off until internalStart turns them on.
    /// </summary>
    public override void awakeActions(OperationActionController controller) {
        base.awakeActions(controller);
        for (int o = 0; o < pickObjectsColliders.Length; o++) {
            pickObjectsColliders[o].enabled = false;
        }
    }

    public override void internalStart() {
        base.internalStart();
        myMeshCollider = myMeshFilter.transform.GetComponent<MeshCollider>();
        if (myMeshCollider != null) {
            myMeshCollider.enabled = false;
        }
        _mainCamera = _opActionController.mainCamera;
        if (_opActionController.trayController == null) {
            Debug.LogError("Can't pick objects without a tray, add a tray prefab to the operation action controller");
        }
        // Each run works on its own tray copy, parented under this action.
        GameObject trayObj = Instantiate(_opActionController.trayController.gameObject);
        trayObj.transform.parent = transform;
        _trayController = trayObj.GetComponent<NewTrayController>();
        // Builds one PickObject per collider, with its own overlay camera on layer trayLayer + i +
        // 1 at depth trayCamera depth + i + 1; the camera stays off until the piece breaks free.
        for (int i = 0; i < pickObjectsColliders.Length; i++) {
            PickObject pickObject = new PickObject();

            pickObjectsColliders[i].enabled = true;
            pickObject.meshCollider = pickObjectsColliders[i];
            pickObject.meshFilter = pickObjectsColliders[i].GetComponent<MeshFilter>();

            // meshVertices is the working buffer, and baseMeshVertices keeps the rest shape.
            pickObject.mesh = pickObject.meshFilter.mesh;
            pickObject.meshVertices = pickObject.mesh.vertices;
            pickObject.baseMeshVertices = pickObject.mesh.vertices;

            int cameraOffset = i + 1;
            pickObject.myCameraLayer = _trayController.trayObject.layer + cameraOffset;

            GameObject myPickCameraObject = new GameObject("cameraObject" + cameraOffset);
            myPickCameraObject.transform.parent = _mainCamera.transform;
            myPickCameraObject.transform.localPosition = Vector3.zero;
            myPickCameraObject.transform.localRotation = new Quaternion();
            myPickCameraObject.transform.localScale = Vector3.zero;
            Camera myPickCamera = myPickCameraObject.AddComponent<Camera>();
            myPickCamera.CopyFrom(_mainCamera);
            myPickCamera.depth = _trayController.trayCamera.depth + cameraOffset;
            myPickCamera.clearFlags = CameraClearFlags.Depth;
            myPickCamera.cullingMask = 1 << pickObject.myCameraLayer;
            pickObject.myCamera = myPickCameraObject;
            pickObject.myCamera.SetActive(false);

            _pickObjects.Add(pickObject);
        }
        _objectsInTray = 0;

        _operationstage.ShowSelectToolGlow(OperationToolEntries.FORCEPS);
        updateDragHelperPositions();
        _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Drag);
    }

    /// <summary>
    /// Each frame, for each piece: handles a release, then either bends an attached piece, eases a
    /// broken piece toward its desired position, or snaps it into place and tests for a drop on the
    /// tray.
    /// </summary>
    public override void internalLateUpdate(float dt) {
        for (int i = 0; i < _pickObjects.Count; i++) {
            PickObject pickObject = _pickObjects[i];
            Vector3 dragOffset = pickObject.dragDesiredPos - pickObject.dragCurrentPos;
            float dragOffsetMagnitude = dragOffset.magnitude;
            if (pickObject.isBeingDrag && !pickObject.isBeingPress) { //Whene finger was release in air, set drag to bounds
                // isBeingPress is set only by dragPress and cleared at the end of each pass, so a
                // drag with no dragPress this frame is treated as released.
                pickObject.isBeingDrag = false;
                Vector3 screenPos = _mainCamera.WorldToScreenPoint(pickObject.dragDesiredPos);
                if (screenPos.x > Screen.width || screenPos.x < 0 || screenPos.y > Screen.height || screenPos.y < 0) {
                    screenPos.x = Mathf.Clamp(screenPos.x, 0, Screen.width);
                    screenPos.y = Mathf.Clamp(screenPos.y, 0, Screen.height);
                    // Uses the camera-space depth from WorldToScreenPoint, so the clamped point
                    // stays at the same distance from the camera.
                    pickObject.dragDesiredPos = _mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, screenPos.z));
                }
            }
            // While attached, the piece itself never moves, only the finger-driven desired
            // position does, so dragOffsetMagnitude is how far the finger has pulled.
            if (!pickObject.dragBreakFromBody) {
                if (pickObject.isBeingDrag) {
                    Vector3 relativePoint = pickObject.meshFilter.transform.InverseTransformPoint(pickObject.lastDragPoint);
                    // Bend vector from the local grab point to the finger's current local point.
                    pickObject.lastDragRelativeDir = relativePoint - pickObject.dragRelativePoint;
                    // Without deformation, the first frame of a drag breaks the piece.
                    if (dragOffsetMagnitude >= dragBreakDistance || !useDeformation) {

                        pickObject.dragBreakFromBody = true;

                        _trayController.gameObject.SetActive(true);
                        _trayController.showTray();

                        // Lifts the piece toward the camera by dragBreakHeightDelta: the finger
                        // point is recomputed at the new depth and both positions shift by the
                        // change.
                        pickObject.currentDragDistance -= dragBreakHeightDelta;
                        Vector3 addedOffset = _mainCamera.ScreenToWorldPoint(new Vector3(_lastFingerPos.x, _lastFingerPos.y, pickObject.currentDragDistance));
                        Vector3 deltaDrag = addedOffset - pickObject.lastDragPoint;
                        pickObject.lastDragPoint = addedOffset;
                        pickObject.dragDesiredPos = pickObject.dragDesiredPos + deltaDrag;
                        pickObject.dragCurrentPos = pickObject.dragCurrentPos + deltaDrag;
                        // The piece moves to its own camera's layer and draws over the tray.
                        pickObject.myCamera.SetActive(true);
                        pickObject.meshFilter.gameObject.layer = pickObject.myCameraLayer;

                        if (useDeformation) {
                            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseTumor);
                        }
                    }
                } else {
                    // While unpressed, the bend decays geometrically; with elasticity 10 at 60 fps
                    // it loses 10% per frame.
                    pickObject.lastDragRelativeDir = pickObject.lastDragRelativeDir - (pickObject.lastDragRelativeDir / dragElasticity * 60f * dt);
                }

                updateDeformation(pickObject);
            } else if (useDeformation && dragOffsetMagnitude > 0.001f) {
                // Broken piece with deformation and more than 0.001 away: it eases 60 × dt /
                // dragElasticity of the gap per frame, bends toward the finger, and refreshes the
                // helper.
                Vector3 offset = pickObject.dragDesiredPos - pickObject.dragCurrentPos;
                Vector3 deltaMove = offset / dragElasticity * 60f * dt;
                pickObject.dragCurrentPos = pickObject.dragCurrentPos + deltaMove;
                pickObject.meshFilter.transform.position = pickObject.dragCurrentPos;

                Vector3 relativePoint = pickObject.meshFilter.transform.InverseTransformPoint(pickObject.lastDragPoint);
                pickObject.lastDragRelativeDir = relativePoint - pickObject.dragRelativePoint;
                updateDeformation(pickObject);

                updateDragHelperPositions();
            } else {
                // Otherwise the broken piece snaps to its desired position and its bend decays.
                pickObject.dragCurrentPos = pickObject.dragDesiredPos;
                pickObject.meshFilter.transform.position = pickObject.dragCurrentPos;
                
                pickObject.lastDragRelativeDir = pickObject.lastDragRelativeDir - (pickObject.lastDragRelativeDir / dragElasticity * 60f * dt);

                updateDeformation(pickObject);

                // A broken piece not pressed this frame counts as dropped. If its screen position
                // is over the tray, it is counted and its collider disabled; the last one hides
                // the helper and starts HideTrayAndFollow, the others refresh the helper. The
                // ratio is reported only with two or more pieces, e.g. 1 of 4 gives 0.25.
                if (!pickObject.isBeingPress && !pickObject.onTray) {
                    Vector2 screenPos = _mainCamera.WorldToScreenPoint(pickObject.dragCurrentPos);
                    if (_trayController.checkOverTray(screenPos)) {
                        pickObject.onTray = true;
                        pickObject.meshCollider.enabled = false;
                        _objectsInTray++;
                        if (_objectsInTray == _pickObjects.Count) {
                            _woundHelperLogic.deactiveHelper();
                            StartCoroutine(HideTrayAndFollow());
                        } else {
                            updateDragHelperPositions();
                        }
                        if (_pickObjects.Count > 1) {
                            changeWoundReadyRatio(_objectsInTray / (float)_pickObjects.Count);
                        }
                        if (useDeformation) {
                            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseTumor);
                        }
                    }
                }
            }

            // Cleared every frame; dragPress must set it again for the press to persist.
            pickObject.isBeingPress = false;
            // The mesh is rewritten only with deformation, as updateDeformation leaves the buffer
            // untouched otherwise.
            if (useDeformation) {
                pickObject.mesh.vertices = pickObject.meshVertices;
                pickObject.mesh.RecalculateNormals();
                pickObject.mesh.RecalculateBounds();
            }
        }
    }

    /// <summary>
    /// Bends vertices within dragRadious of the local grab point along lastDragRelativeDir,
    /// weighted by 0.5 + 0.5 sin((0.5 + d/r)π): 1 at the grab point, 0.5 at d = r/2 and 0 at the
    /// edge. Vertices outside the radius return to the rest shape. The direction is normalized and
    /// multiplied back by its length, so the force is the bend vector times the weight.
    /// </summary>
    private void updateDeformation(PickObject pickObject) {
        if (!useDeformation) {
            return;
        }
        //Force dir apply
        Vector3 relativePoint = pickObject.dragRelativePoint;
        Vector3 direction = pickObject.lastDragRelativeDir;
        float magnitude = direction.magnitude;
        direction.Normalize();
        for (int meshIdx = 0; meshIdx < pickObject.baseMeshVertices.Length; meshIdx++) {
            Vector3 originalVertex = pickObject.baseMeshVertices[meshIdx] - relativePoint;
            float vertexDistance = originalVertex.magnitude;
            if (vertexDistance > dragRadious) {
                pickObject.meshVertices[meshIdx] = pickObject.baseMeshVertices[meshIdx];
            } else {
                float distanceToRelative = vertexDistance / dragRadious;
                float amount = 0.5f + 0.5f * Mathf.Sin((0.5f + distanceToRelative) * Mathf.PI);
                Vector3 force = amount * magnitude * direction;
                pickObject.meshVertices[meshIdx] = pickObject.baseMeshVertices[meshIdx] + force;
            }
        }
    }

    public override void checkHit(Vector2 fingerPos, MeshFilter filter, RaycastHit hit) {
        // Only the forceps may drag; any other tool except MAX counts as a mistake. A hit on a
        // piece is forwarded to dragPress.
        if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.FORCEPS) {
            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX) {
                _operationstage.operationMistake(_lastFingerPos);
            }
            return;
        }
        for (int i = 0; i < _pickObjects.Count; i++) {
            if (_pickObjects[i].meshFilter == filter) {
                dragPress(fingerPos, _pickObjects[i], hit);
            }
        }
    }

    /// <summary>
    /// For the tray's hide time, moves every piece by the tray's screen delta at its drag depth;
    /// the desired position moves too, so internalLateUpdate does not pull the piece back. It then
    /// hides the pieces, destroys their cameras and ends the action.
    /// </summary>
    IEnumerator HideTrayAndFollow() {
        _operationstage.ResetToolGlows();
        _trayController.hideTray();
        float timer = 0;
        
        while (timer < _trayController.trayHideTime) {
            timer += Time.deltaTime;
            Vector2 deltaScreen = _trayController.deltaScreenPos();
            if (deltaScreen != Vector2.zero) {
                for (int i = 0; i < _pickObjects.Count; i++) {
                    PickObject pickObject = _pickObjects[i];
                    Vector2 screenPos = _mainCamera.WorldToScreenPoint(pickObject.lastDragPoint);
                    Vector2 targetScreenPos = screenPos + deltaScreen;
                    Vector3 newDragPos = _mainCamera.ScreenToWorldPoint(new Vector3(targetScreenPos.x, targetScreenPos.y, pickObject.currentDragDistance));
                    Vector3 newOffset = newDragPos - pickObject.lastDragPoint;
                    pickObject.lastDragPoint = newDragPos;
                    pickObject.dragCurrentPos = pickObject.dragCurrentPos + newOffset;
                    pickObject.dragDesiredPos = pickObject.dragDesiredPos + newOffset;
                    pickObject.meshFilter.transform.position = pickObject.dragCurrentPos;
                }
            }
            yield return null;
        }

        for (int i = 0; i < _pickObjects.Count; i++) {
            _pickObjects[i].meshFilter.gameObject.SetActive(false);
            _pickObjects[i].myCamera.SetActive(false);
            Destroy(_pickObjects[i].myCamera);
        }
        _opActionController.endOpAction();
    }

    /// <summary>
    /// The first call of a drag records the camera-to-hit depth, the finger's world point, and its
    /// local copy as the grab point, and sets the desired and current positions to the piece's
    /// position. Later calls add the finger's world offset at that depth to the desired position
    /// only.
    /// </summary>
    private void dragPress(Vector2 fingerPos, PickObject pickObject, RaycastHit hit) {
        pickObject.isBeingPress = true;

        if (!pickObject.isBeingDrag) {
            Vector3 initialPos = pickObject.meshFilter.transform.position;

            pickObject.currentDragDistance = Vector3.Distance(_mainCamera.transform.position, hit.point);

            pickObject.lastDragPoint = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, pickObject.currentDragDistance));
            pickObject.isBeingDrag = true;
            pickObject.dragRelativePoint = pickObject.meshFilter.transform.InverseTransformPoint(pickObject.lastDragPoint);

            pickObject.dragDesiredPos = initialPos;
            pickObject.dragCurrentPos = pickObject.dragDesiredPos;
        } else {
            Vector3 curPoint = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, pickObject.currentDragDistance));
            Vector3 offset = curPoint - pickObject.lastDragPoint;
            pickObject.lastDragPoint = curPoint;
            pickObject.dragDesiredPos = pickObject.dragDesiredPos + offset;
        }
		_woundHelperLogic.touchCorrectAction();
        updateDragHelperPositions();
    }

    /// <summary>
    /// Destroys the tray copy and restores the body's collider.
    /// </summary>
    public override void EndRoutine() {
        Destroy(_trayController.gameObject);
        if (myMeshCollider != null) {
            myMeshCollider.enabled = true;
        }
    }
    
    /// <summary>
    /// Sends one HUD position per piece not on the tray, taken from its transform: the viewport
    /// point is scaled by the HUD rect's size and its origin moved to the centre, e.g. (0.25, 0.5)
    /// on 1920×1080 gives (−480, 0).
    /// </summary>
    private void updateDragHelperPositions() {
        RectTransform helperRT = _operationstage.getHudLogic().GetComponent<RectTransform>();
        List<Vector2> dragPositions = new List<Vector2>();
        for (int i = 0; i < _pickObjects.Count; i++) {
            PickObject pick = _pickObjects[i];
            if (!pick.onTray) {
                Vector2 viewPoint = _mainCamera.WorldToViewportPoint(pick.meshFilter.transform.position);
                viewPoint = new Vector2(viewPoint.x * helperRT.sizeDelta.x, viewPoint.y * helperRT.sizeDelta.y);
                viewPoint -= helperRT.sizeDelta * 0.5f;
                dragPositions.Add(viewPoint);
            }
        }
        _woundHelperLogic.setDragPositions(dragPositions);
    }

    /// <summary>
    /// Per-piece drag and deformation state, created in internalStart.
    /// </summary>
    class PickObject {
        public MeshFilter meshFilter;
        public MeshCollider meshCollider;
        public Mesh mesh;
        public Vector3[] meshVertices;
        public Vector3[] baseMeshVertices;
        /// <summary>
        /// Set by dragPress and cleared each frame by internalLateUpdate.
        /// </summary>
        public bool isBeingPress;
        public bool isBeingDrag;
        public Vector3 lastDragPoint;


        /// <summary>
        /// Where the finger wants the piece to be; once the piece breaks free, its current position
        /// eases or snaps toward this.
        /// </summary>
        public Vector3 dragDesiredPos;
        /// <summary>
        /// Grab point in local space, fixed at the start of a drag and the centre of the bending.
        /// </summary>
        public Vector3 dragRelativePoint;
        /// <summary>
        /// Bend vector in local space, decaying while the piece is unpressed.
        /// </summary>
        public Vector3 lastDragRelativeDir;
        public Vector3 dragCurrentPos;
        public bool dragBreakFromBody;

        public float currentDragDistance;

        public bool onTray;

        public GameObject myCamera;
        public int myCameraLayer;
    }
}
