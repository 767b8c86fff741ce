/*
 * Lets the player pull one or more mesh pieces off a body with the forceps and drop them on a
 * tray, bending each piece's mesh as it is pulled. internalStart builds a PickObject per collider,
 * each with its own overlay camera and layer, plus a private copy of the tray. onPress picks the
 * piece under the finger, onPressing moves it and decides when it breaks free, and onRelease tests
 * for a drop on the tray. internalLateUpdate runs the spring or the ease-back and rewrites the
 * vertices each frame. Once every piece is on the tray, HideTrayAndFollow carries them off with
 * the hiding tray and ends the action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OperationPickObjectsNew : OperationActionBase {
    [Header("Meshes Properties")]
    public MeshFilter myMeshFilter;

    [Header("Pick Objects Properties")]
    public MeshCollider[] pickObjectsColliders;
    /// <summary>
    /// When false, internalLateUpdate does nothing, so there is no spring, ease-back or bending,
    /// and the first onPressing move breaks the piece free at once.
    /// </summary>
    public bool useDeformation;
    /// <summary>
    /// Unclamped pull distance from the start position, in world units, past which onPressing
    /// breaks a piece from the body; with the default 0.1, a pull of 0.12 breaks.
    /// </summary>
    public float dragBreakDistance = 0.1f;
    /// <summary>
    /// How much nearer the camera the drag depth moves when a piece breaks free, lifting it toward
    /// the viewer.
    /// </summary>
    public float dragBreakHeightDelta = 0.1f;
    /// <summary>
    /// Radius, in the piece's local units, around the grab point inside which vertices get only
    /// part of the spring displacement.
    /// </summary>
    public float dragRadious = 0.1f;

    /// <summary>
    /// Stiffness of the spring that pulls the displacement back toward zero once a piece has broken
    /// free.
    /// </summary>
    public float springConstant = 1f;
    /// <summary>
    /// Damping factor: each frame the velocity loses friction times dt of itself, e.g. 1 × 0.02 =
    /// 2% at dt 0.02.
    /// </summary>
    public float springFriction = 1f;
    /// <summary>
    /// Maximum length for springDisplacement, applied in the spring step and in onPressing.
    /// </summary>
    public float springLimit = 0.1f;

    /// <summary>
    /// Ease-back rate for an unbroken, released piece: each frame it closes dt times this share of
    /// the remaining gap, e.g. 5 × 0.02 = 10%.
    /// </summary>
    public float notBreakBackSpeed = 5f;

    private List<PickObject> _pickObjects = new List<PickObject>();

    private Camera _mainCamera;
    /// <summary>
    /// Private instance of the controller's tray prefab, destroyed in EndRoutine.
    /// </summary>
    private NewTrayController _trayController;
    /// <summary>
    /// Collider on myMeshFilter's object, disabled while the action runs and re-enabled in
    /// EndRoutine.
    /// </summary>
    private MeshCollider myMeshCollider;
    /// <summary>
    /// Pieces dropped on the tray so far; reaching the piece count ends the action.
    /// </summary>
    private int _objectsInTray;
    /// <summary>
    /// Piece under the finger between onPress and onRelease, otherwise null.
    /// </summary>
    private PickObject _draggingPiece;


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
        for (int i = 0; i < pickObjectsColliders.Length; i++) {
            PickObject pickObject = new PickObject();

            pickObjectsColliders[i].enabled = true;
            pickObject.meshCollider = pickObjectsColliders[i];
            pickObject.meshFilter = pickObjectsColliders[i].GetComponent<MeshFilter>();

            // meshVertices is the working buffer written every frame, and baseMeshVertices keeps
            // the rest shape that bending is measured from; reading mesh.vertices twice gives two
            // separate arrays.
            pickObject.mesh = pickObject.meshFilter.mesh;
            pickObject.meshVertices = pickObject.mesh.vertices;
            pickObject.baseMeshVertices = pickObject.mesh.vertices;

            // dragStartPos is where an unbroken piece eases back to and the origin of its spring
            // displacement.
            pickObject.dragStartPos = pickObject.meshFilter.transform.position;
            pickObject.dragCurrentPos = pickObject.dragStartPos;

            // Piece i gets layer trayLayer + i + 1 and camera depth trayCamera depth + i + 1; e.g.
            // the second piece (i = 1) sits two layers above the tray's and draws after the tray
            // camera and the first piece's camera.
            int cameraOffset = i + 1;
            pickObject.myCameraLayer = _trayController.trayObject.layer + cameraOffset;

            // Overlay camera at the main camera's pose that clears only depth and renders only
            // this piece's layer; it stays off until the piece breaks free.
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

            pickObject.springDisplacement = Vector3.zero;
            pickObject.springVelocity = Vector3.zero;

            _pickObjects.Add(pickObject);
        }
        _objectsInTray = 0;

        // Highlights the forceps and starts the drag helper at each piece's start position.
        _operationstage.ShowSelectToolGlow(OperationToolEntries.FORCEPS);
        updateDragHelperPositions();
        _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Drag);
    }

    /// <summary>
    /// A broken-free piece advances its spring, and an unbroken piece that is not being dragged
    /// eases back toward its start; every piece then has its vertices bent around the grab point
    /// and written back to the mesh.
    /// </summary>
    public override void internalLateUpdate(float dt) {
        if (!useDeformation) {
            return;
        }

        for (int i = 0; i < _pickObjects.Count; i++) {
            PickObject pickObject = _pickObjects[i];

            if (pickObject.dragBreakFromBody) {
                //Spring force movement
                if (pickObject.springDisplacement != Vector3.zero) {
                    // Spring step: acceleration is -k × displacement, so velocity is always pushed
                    // back toward zero displacement.
                    pickObject.springVelocity += -pickObject.springDisplacement * springConstant * dt;
                }
                if (pickObject.springVelocity != Vector3.zero) {
                    pickObject.springDisplacement += pickObject.springVelocity * dt;

                    float currentLength = pickObject.springDisplacement.magnitude;
                    // Keeps the wobble within springLimit; e.g. a length of 0.2 with a limit of
                    // 0.1 halves the vector.
                    if (currentLength > springLimit) {
                        pickObject.springDisplacement = pickObject.springDisplacement * springLimit / currentLength;
                    }

                    pickObject.springVelocity -= springFriction * pickObject.springVelocity * dt;
                    // Tiny velocities are zeroed so the spring settles and later frames skip the
                    // integration.
                    if (pickObject.springVelocity.sqrMagnitude < 0.00001f) {
                        pickObject.springVelocity = Vector3.zero;
                    }
                }
            } else {
                //No spring force - Lerp
                if (pickObject.isBeingDrag == false) {
                    Vector3 distanceToBaseSpot = (pickObject.dragStartPos - pickObject.dragCurrentPos);
                    float distanceToBaseSpotSqrMagnitute = distanceToBaseSpot.sqrMagnitude;
                    // A piece already at its start skips the mesh update below for this frame.
                    if (distanceToBaseSpot == Vector3.zero) {
                        continue;
                    }
                    Vector3 currentSpeed = distanceToBaseSpot;
                    // Within about 0.003 units (squared 0.00001) the full remaining gap is used,
                    // snapping the piece home.
                    if (distanceToBaseSpotSqrMagnitute > 0.00001f) {
                        currentSpeed = distanceToBaseSpot * dt * notBreakBackSpeed;
                    }
                    pickObject.dragCurrentPos = pickObject.dragCurrentPos + currentSpeed;
                    // lastDragPoint moves with the piece so the grab point keeps its place on the
                    // mesh.
                    pickObject.lastDragPoint = pickObject.lastDragPoint + currentSpeed;
                    // Not clamped here: onPressing already kept it within springLimit, and it only
                    // shrinks while the piece eases home.
                    pickObject.springDisplacement = (pickObject.dragStartPos - pickObject.dragCurrentPos);
                    pickObject.meshFilter.transform.position = pickObject.dragCurrentPos;
                }
            }

            // Grab point in the piece's local space; the bending is centred on it.
            Vector3 relativePoint = pickObject.meshFilter.transform.InverseTransformPoint(pickObject.lastDragPoint);
            // Vertices outside the radius take the full displacement; inside it, the share rises
            // as sin(π/2 × d/r), from 0 at the grab point to 1 at the edge, e.g. d = r/2 gives
            // about 0.71. Because the displacement is start minus current, most of the mesh is
            // offset back against the move while the area near the finger stays with it,
            // stretching the piece.
            for (int meshIdx = 0; meshIdx < pickObject.baseMeshVertices.Length; meshIdx++) {
                Vector3 originalVertex = pickObject.baseMeshVertices[meshIdx] - relativePoint;
                float vertexDistance = originalVertex.magnitude;
                if (vertexDistance > dragRadious) {
                    pickObject.meshVertices[meshIdx] = pickObject.baseMeshVertices[meshIdx] + pickObject.springDisplacement; //base point + spring
                } else {
                    float distanceToRelative = vertexDistance / dragRadious;
                    float amount = Mathf.Sin(0.5f * distanceToRelative * Mathf.PI);
                    Vector3 force = amount * (pickObject.springDisplacement);
                    pickObject.meshVertices[meshIdx] = pickObject.baseMeshVertices[meshIdx] + force; // base point + scaled spring
                }
            }

            // Writing the array back and then recalculating normals and bounds makes lighting and
            // culling follow the new shape.
            pickObject.mesh.vertices = pickObject.meshVertices;
            pickObject.mesh.RecalculateNormals();
            pickObject.mesh.RecalculateBounds();
        }
    }

    public override void onPress(Vector2 fingerPos) {
        base.onPress(fingerPos);

        // Only the forceps may start a drag; any other tool except MAX counts as a mistake at the
        // last finger position, and MAX returns without one.
        if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.FORCEPS) {
            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX) {
                _operationstage.operationMistake(_lastFingerPos);
            }
            return;
        }
		_woundHelperLogic.touchCorrectAction();

        Ray ray = _mainCamera.ScreenPointToRay(fingerPos);
        RaycastHit hit;
        // The mask excludes the tray's layer so the ray passes through the tray; the ray reaches
        // 100 units.
        int trayLayerMask = ~(1 << _trayController.trayObject.layer);
        if (Physics.Raycast(ray, out hit, 100, trayLayerMask)) {
            // Colliders without a MeshFilter are ignored, and checkPiecePress ignores filters that
            // belong to no piece.
            MeshFilter filter = hit.collider.GetComponent<MeshFilter>();
            if (filter == null) {
                return;
            }

            checkPiecePress(fingerPos, filter, hit);
        }
    }

    /// <summary>
    /// Makes the piece that owns filter the dragged one. The drag depth is the camera-to-hit
    /// distance, and lastDragPoint is the finger's world point at that depth, so later finger moves
    /// translate the piece at that same depth; dragCurrentPos is resynced with the transform.
    /// </summary>
    private void checkPiecePress(Vector2 fingerPos, MeshFilter filter, RaycastHit hit) {
        for (int i = 0; i < _pickObjects.Count; i++) {
            PickObject pick = _pickObjects[i];
            if (filter == pick.meshFilter) {
                _draggingPiece = pick;
                _draggingPiece.currentDragDistance = Vector3.Distance(_mainCamera.transform.position, hit.point);
                _draggingPiece.dragCurrentPos = _draggingPiece.meshFilter.transform.position;
                _draggingPiece.lastDragPoint = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, pick.currentDragDistance));
                _draggingPiece.isBeingDrag = true;
            }
        }
    }

    /// <summary>
    /// Moves the dragged piece by the finger's world offset at constant depth.
    /// </summary>
    public override void onPressing(Vector2 fingerPos) {
        base.onPressing(fingerPos);
        if (_draggingPiece != null) {
			_woundHelperLogic.touchCorrectAction();
            Vector3 curPoint = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _draggingPiece.currentDragDistance));
            Vector3 offset = curPoint - _draggingPiece.lastDragPoint;
            _draggingPiece.dragCurrentPos = _draggingPiece.dragCurrentPos + offset;

            // While still attached, the displacement is start minus current, clamped to
            // springLimit. The break test uses the length before clamping, so with the defaults a
            // pull of 0.15 clamps the displacement to 0.1 yet still breaks.
            if (!_draggingPiece.dragBreakFromBody) {
                _draggingPiece.springDisplacement = (_draggingPiece.dragStartPos - _draggingPiece.dragCurrentPos);
                float currentLength = _draggingPiece.springDisplacement.magnitude;
                if (currentLength > springLimit) {
                    _draggingPiece.springDisplacement = _draggingPiece.springDisplacement * springLimit / currentLength;
                }

                if (currentLength > dragBreakDistance || !useDeformation) {
                    _draggingPiece.dragBreakFromBody = true;

                    _trayController.gameObject.SetActive(true);
                    _trayController.showTray();

                    // Breaking lifts the piece: the drag depth drops by dragBreakHeightDelta, the
                    // finger point is recomputed at the new depth, and the piece shifts by the
                    // difference.
                    Vector3 dif = _draggingPiece.lastDragPoint;
                    _draggingPiece.currentDragDistance -= dragBreakHeightDelta;
                    _draggingPiece.lastDragPoint = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _draggingPiece.currentDragDistance));
                    dif = _draggingPiece.lastDragPoint - dif;
                    _draggingPiece.dragCurrentPos = _draggingPiece.dragCurrentPos + dif;
                    _draggingPiece.lastDragPoint = _draggingPiece.lastDragPoint + dif;
                    _draggingPiece.meshFilter.transform.position = _draggingPiece.dragCurrentPos;
                    // Switching on the piece's camera and moving the piece to that camera's layer
                    // draws it over the tray.
                    _draggingPiece.myCamera.SetActive(true);
                    _draggingPiece.meshFilter.gameObject.layer = _draggingPiece.myCameraLayer;

                    if (useDeformation) {
                        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseTumor);
                    }
                }
            } else {
                // After breaking, finger motion pushes the spring the opposite way, so
                // internalLateUpdate makes the piece wobble and settle.
                _draggingPiece.springDisplacement = _draggingPiece.springDisplacement - offset;
                float currentLength = _draggingPiece.springDisplacement.magnitude;
                if (currentLength > springLimit) {
                    _draggingPiece.springDisplacement = _draggingPiece.springDisplacement * springLimit / currentLength;
                }
            }
            _draggingPiece.lastDragPoint = curPoint;
            _draggingPiece.meshFilter.transform.position = _draggingPiece.dragCurrentPos;
        }
    }

    public override void onRelease() {
        base.onRelease();
        if (_draggingPiece != null) {
            // If the piece ends off-screen, it is shifted at its drag depth to the nearest screen
            // edge, and the clamped screen position is then used for the tray test.
            Vector3 screenPos = _mainCamera.WorldToScreenPoint(_draggingPiece.dragCurrentPos);
            if (screenPos.x > Screen.width || screenPos.x < 0 || screenPos.y > Screen.height || screenPos.y < 0) {
                Vector3 prevPos = _mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, _draggingPiece.currentDragDistance));
                screenPos.x = Mathf.Clamp(screenPos.x, 0, Screen.width);
                screenPos.y = Mathf.Clamp(screenPos.y, 0, Screen.height);
                Vector3 newPos = _mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, _draggingPiece.currentDragDistance));

                Vector3 diff = newPos - prevPos;
                _draggingPiece.dragCurrentPos = _draggingPiece.dragCurrentPos + diff;
                _draggingPiece.lastDragPoint = _draggingPiece.lastDragPoint + diff;
                _draggingPiece.meshFilter.transform.position = _draggingPiece.dragCurrentPos;
            }

            // A drop on the tray disables the piece's collider so it cannot be grabbed again, and
            // counts it. The wound-ready ratio is reported only with two or more pieces, e.g. 2 of
            // 3 gives about 0.67; the last drop hides the helper and starts HideTrayAndFollow.
            if (_trayController.checkOverTray(screenPos)) {
                _draggingPiece.onTray = true;
                _draggingPiece.meshCollider.enabled = false;
                _objectsInTray++;
                if (_objectsInTray == _pickObjects.Count) {
                    _woundHelperLogic.deactiveHelper();
                    StartCoroutine(HideTrayAndFollow());
                }
                if (_pickObjects.Count > 1) {
                    changeWoundReadyRatio(_objectsInTray / (float)_pickObjects.Count);
                }
                if (useDeformation) {
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseTumor);
                }
            }

            // A piece not dropped on the tray stays where it is if broken, or eases back in
            // internalLateUpdate if not.
            _draggingPiece.isBeingDrag = false;
            _draggingPiece = null;
            updateDragHelperPositions();
        }
    }

    /// <summary>
    /// For the tray's hide time, each frame moves every piece by the tray's screen delta at its own
    /// drag depth so the pieces ride with the tray; it then hides them, destroys their cameras and
    /// ends the action. It is started only once every piece is on the tray.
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
    /// Destroys the tray copy made in internalStart and restores the body's collider.
    /// </summary>
    public override void EndRoutine() {
        Destroy(_trayController.gameObject);
        if (myMeshCollider != null) {
            myMeshCollider.enabled = true;
        }
    }
    
    /// <summary>
    /// Sends the HUD helper one position per piece not yet on the tray: the current position once
    /// broken, the start position otherwise. Viewport coordinates are scaled by the HUD rect's size
    /// and shifted to a centred origin, e.g. viewport (0.75, 0.5) on 1920×1080 gives (480, 0).
    /// </summary>
    private void updateDragHelperPositions() {
        RectTransform helperRT = _operationstage.getHudLogic().GetComponent<RectTransform>();
        List<Vector2> dragPositions = new List<Vector2>();
        for (int i = 0; i < _pickObjects.Count; i++) {
            PickObject pick = _pickObjects[i];
            if (!pick.onTray) {
                Vector3 currentWorldPos = pick.dragBreakFromBody ? pick.dragCurrentPos : pick.dragStartPos;
                Vector2 viewPoint = _mainCamera.WorldToViewportPoint(currentWorldPos);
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
        /// True between press and release; it blocks the ease-back.
        /// </summary>
        public bool isBeingDrag;
        /// <summary>
        /// Finger's world point at the drag depth and the centre of the bending.
        /// </summary>
        public Vector3 lastDragPoint;

        public Vector3 dragStartPos;
        public Vector3 dragCurrentPos;
        /// <summary>
        /// Set once the pull passes dragBreakDistance and never cleared.
        /// </summary>
        public bool dragBreakFromBody;

        /// <summary>
        /// Camera-to-grab distance used to turn finger screen points into world points.
        /// </summary>
        public float currentDragDistance;

        public bool onTray;

        public GameObject myCamera;
        public int myCameraLayer;

        /// <summary>
        /// World offset added to the base vertices, kept within springLimit by the spring step and
        /// onPressing.
        /// </summary>
        public Vector3 springDisplacement;
        public Vector3 springVelocity;
    }
}
