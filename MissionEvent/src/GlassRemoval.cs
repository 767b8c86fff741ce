/*
 * Runs the object-removal step of a wound. The player pulls one embedded piece (bigGlass) out with
 * the forceps along its own bottom-to-top axis, then drags it onto a tray. If the player pulls
 * glass the wrong way, it shatters into glassParts, and each shard then has to be pulled out and
 * trayed in the same way. onPress (through checkPiecePress) sets _pickedPiece, onPressing moves
 * it, and onRelease drops it, while _glassBroken decides whether bigGlass or the shard list is in
 * play. internalStart must run first so every piece has its axis, then startState resets the
 * per-attempt counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlassRemoval : EnterWound {

    /// <summary>
    /// When false, the object's name picks the metal or wood sounds, and the piece never shatters
    /// on a wrong pull.
    /// </summary>
    public bool isGlass = true;

    /// <summary>
    /// Cut factor used while the object is still in the wound; it is set back to cutFactor once the
    /// piece, or every shard, is out.
    /// </summary>
    public float withItemCutFactor = 60;

    public float removeSkinElasticity = 20;

    public GameObject bigGlass;

    /// <summary>
    /// Shards that replace bigGlass when it breaks; each one counts towards _glassPiecesToFix and
    /// must reach the tray.
    /// </summary>
    public GameObject[] glassParts;

    /// <summary>
    /// Each piece freed from the body is dragged this much closer to the camera than the one
    /// before, so pieces stack. With trayCameraDistance 10 and 0.1, the first shard is dragged at
    /// 9.9 and the second at 9.8.
    /// </summary>
    public float glassPiecesHeightDifference = 0.1f;
    private bool isMetal;
    private bool isWood;

    public SpecialMessages glassBreakMessage;

    /// <summary>
    /// Camera depth used to turn finger screen positions into world positions: the raycast hit
    /// distance while the piece is in the body, then a depth relative to the tray once it is free.
    /// </summary>
    private float _dragCheckDistance;
    private Vector3 _lastDragPos;
    /// <summary>
    /// Previous finger screen position, used to measure movement along the piece axis and as the
    /// place where a wrong-tool mistake is reported.
    /// </summary>
    private Vector2 _lastFingerPosInGlass;
    private bool _glassBroken;
    private ScatterPiece _glassPiece;
    private int _glassPiecesToFix;
    private int _glassPiecesOnTray;
    private int _glassPiecesOutsideTheBody;
    /// <summary>
    /// Piece being dragged, or null; it is set on press and cleared on release or after a
    /// wrong-direction pull.
    /// </summary>
    private ScatterPiece _pickedPiece;
    private bool _trayInScreen;
    private MeshCollider _myMeshCollider;

    private List<ScatterPiece> _glassPieces = new List<ScatterPiece>();

	/// <summary>
	/// Only bigGlass is shown at start; the shards are built and given axes now but stay hidden
	/// until a break.
	/// </summary>
	override public void internalStart () {
        base.internalStart();
        if (!isGlass)
        {
            // A name such as "ShardMetal" sets isMetal; if a name holds both words, the sound code
            // picks metal first.
            isMetal = name.Contains("Metal");
            isWood = name.Contains("Wood");
        }
        _glassPiece = createScatterPiece(bigGlass);
        _glassPiece.partTransform.gameObject.SetActive(true);
        calculateGlassDir(_glassPiece);
        for (int i = 0; i < glassParts.Length; i++) {
            ScatterPiece sp = createScatterPiece(glassParts[i]);
            calculateGlassDir(sp);
            _glassPieces.Add(sp);
            _glassPiecesToFix++;
            sp.partTransform.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Finds the bottom vertex (vertex colour red) and the top vertex (green) in world space. Their
    /// difference gives the pull axis and the full pull length. Example: bottom (0,0,0) and top
    /// (0,0.5,0) give length 0.5 and direction (0,1,0). The end points are captured once here and
    /// are not moved with the piece.
    /// </summary>
    private void calculateGlassDir(ScatterPiece glassPiece)
    {
        Vector3 botPos = Vector3.zero;
        Vector3 topPos = Vector3.zero;
        Mesh glassMesh = glassPiece.partMeshFilter.mesh;
        Vector3[] vertices = glassMesh.vertices;
        Color[] colors = glassMesh.colors;
        int verticesFound = 0;
        for (int i = 0; i < vertices.Length; i++) {
            if (colors[i] == Color.red)
            {
                botPos = glassPiece.partTransform.TransformPoint(vertices[i]);
                verticesFound++;
            }
            else if (colors[i] == Color.green)
            {
                topPos = glassPiece.partTransform.TransformPoint(vertices[i]);
                verticesFound++;
            }
        }
        // Exactly two matches are needed; an extra red or green vertex also fails, and the piece
        // keeps its default axis values.
        if (verticesFound == 2)
        {
            Vector3 removeDir = topPos - botPos;
            glassPiece.fullRemovalDistance = removeDir.magnitude;
            glassPiece.removeDirection = removeDir.normalized;
            glassPiece.bottonPos = botPos;
            glassPiece.topPos = topPos;
        }
        else
        {
            GameLog.LogError("Direction vertices not found for glass piece");
        }
    }

    /// <summary>
    /// Undoes what startState set up for RemoveGlass: hides the tray highlight and turns the
    /// wound's mesh collider back on.
    /// </summary>
    protected override void endState(StatePartDef stateDef)
    {
        base.endState(stateDef);
        if (stateDef.state == EnterWoundState.RemoveGlass) {
            _trayHighlight.SetActive(false);
            if (_myMeshCollider != null) {
                _myMeshCollider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Resets the counters for a fresh attempt, treats the wound as fully open and uses the
    /// with-item cut and elasticity values.
    /// </summary>
    protected override void startState(StatePartDef stateDef) {
        base.startState(stateDef);
        if (stateDef.state == EnterWoundState.RemoveGlass) {
            _glassBroken = false;
            _trayInScreen = false;
            _glassPiecesOnTray = 0;
            _glassPiecesOutsideTheBody = 0;
            _woundCurrentLength = _woundTotalLength;
            _woundStartOpen = true;
            _internalCutFactor = withItemCutFactor;
            _internalSkinElasticity = removeSkinElasticity;
            _operationstage.ShowSelectToolGlow(OperationToolEntries.FORCEPS);
            // Helper positions and the drag helper are set here only when an earlier wound state
            // exists; OnCameraFinishedMovement also does both.
            if (_lastWoundStateDef != null) {
                updateGlassHelperPositions();
                _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Drag);
            }
            // The wound's own collider is turned off so the press raycast can reach the pieces
            // instead of stopping on the wound surface.
            _myMeshCollider = _myMeshFilter.transform.GetComponent<MeshCollider>();
            if (_myMeshCollider != null) {
                _myMeshCollider.enabled = false;
            }
        }
    }

    public override void onPress(Vector2 fingerPos)
    {
        base.onPress(fingerPos);
        if (_currentWoundStateDef.state != EnterWoundState.RemoveGlass) {
            return;
        }
        // Pressing with any tool but the forceps counts as a mistake, except when the current tool
        // is MAX; either way nothing is picked.
        if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.FORCEPS) {
            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX) {
                _operationstage.operationMistake(_lastFingerPosInGlass);
            }
            return;
        }
        _woundHelperLogic.touchCorrectAction();
        RaycastHit hit;
        Ray ray = _mainCamera.ScreenPointToRay(fingerPos);
        // Only the nearest collider is tested, and only if it carries a MeshFilter to match
        // against a piece.
        if (Physics.Raycast(ray, out hit)) {
            MeshFilter filter = hit.collider.GetComponent<MeshFilter>();
            if (filter != null) {
                checkPiecePress(fingerPos, filter, hit);
            }
        }
    }

    /// <summary>
    /// Before a break only bigGlass can be picked, and only it plays the grab sound; after a break
    /// any shard can be picked. The hit distance is kept so the drag stays on that depth plane.
    /// </summary>
    private void checkPiecePress(Vector2 fingerPos, MeshFilter filter, RaycastHit hit)
    {
        if (!_glassBroken)
        {
            if (_glassPiece.partMeshFilter == filter)
            {
                _pickedPiece = _glassPiece;
                _dragCheckDistance = hit.distance;
                _lastFingerPosInGlass = fingerPos;
                _lastDragPos = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _dragCheckDistance));
                isWorkingInWound();
                _trayHighlight.SetActive(true);
                PlayGrabPieceSFX();
            }
        }
        else {
            for (int i = 0; i < _glassPieces.Count; i++) {
                ScatterPiece sp = _glassPieces[i];
                if (sp.partMeshFilter == filter)
                {
                    _pickedPiece = sp;
                    _dragCheckDistance = hit.distance;
                    _lastFingerPosInGlass = fingerPos;
                    _lastDragPos = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _dragCheckDistance));
                    isWorkingInWound();
                    _trayHighlight.SetActive(true);
                    break;
                }
            }
        }
    }

    public override void onPressing (Vector2 fingerPos) {
        base.onPressing (fingerPos);
        if (_pickedPiece != null) {
            _woundHelperLogic.touchCorrectAction();
            Vector3 newPos = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _dragCheckDistance));
            Vector3 distDiff = newPos - _lastDragPos;
            // With no world movement it returns before the stored finger and drag positions are
            // updated, so small moves keep adding up from the older position.
            if (distDiff == Vector3.zero) {
                return;
            }
            updateGlassHelperPositions();
            if (!_pickedPiece.breakFromBody) {
                // Projects the piece axis to the screen and normalises it, keeping its pixel
                // length for scaling.
                Vector2 topPos = _mainCamera.WorldToScreenPoint(_pickedPiece.topPos);
                Vector2 botPos = _mainCamera.WorldToScreenPoint(_pickedPiece.bottonPos);
                Vector2 pieceVector = topPos - botPos;
                float magPieceVector = pieceVector.magnitude;
                pieceVector /= magPieceVector;
                Vector2 fingerVector = fingerPos - _lastFingerPosInGlass;
                Vector2 fingerDir = fingerVector.normalized;
                // A move whose direction has a dot product above -0.7 with the axis (within about
                // 134 degrees of it) counts as pulling. A zero move gives 0 and passes, and
                // stronger backward moves take the else branch.
                if (Vector3.Dot(pieceVector, fingerDir) > -0.7f) {
                    // The finger's move along the axis, as a fraction of the axis's on-screen
                    // length, becomes a world distance. Example: axis 200 px on screen, 50 px
                    // moved along it, full length 0.5 gives 0.25 × 0.5 = 0.125.
                    float pieceDot = Vector2.Dot(pieceVector, fingerVector);
                    pieceDot = pieceDot / magPieceVector;
                    if (pieceDot > 0) {
                        float pieceRemovalDistance = pieceDot * _pickedPiece.fullRemovalDistance;
                        _pickedPiece.removalDistance += pieceRemovalDistance;
                        _pickedPiece.currentPos += _pickedPiece.removeDirection * pieceRemovalDistance;
                        _pickedPiece.partTransform.position = _pickedPiece.currentPos;
                        // Once the pulled distance reaches the full length, the piece is free. It
                        // moves to the tray-depth plane under the same screen point, and newPos is
                        // recomputed on that plane so the next delta does not jump.
                        if (_pickedPiece.removalDistance >= _pickedPiece.fullRemovalDistance) {
                            _pickedPiece.breakFromBody = true;
                            _operationstage.ShowGoodFeedback();
                            Vector3 worldPos = _mainCamera.WorldToScreenPoint(_pickedPiece.currentPos);
                            _dragCheckDistance = trayCameraDistance - glassPiecesHeightDifference * (1 + _glassPiecesOutsideTheBody);
                            _pickedPiece.currentPos = _mainCamera.ScreenToWorldPoint(new Vector3(worldPos.x, worldPos.y, _dragCheckDistance));
                            newPos = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _dragCheckDistance));
                            _pickedPiece.partTransform.position = _pickedPiece.currentPos;
                            // If there's a glass piece left to remove, keep grind force until it's removed
                            if (_glassBroken) {
                                // The count only grows after a break; the cut factor is restored
                                // when it reaches the shard total.
                                _glassPiecesOutsideTheBody++;
                                if (_glassPiecesOutsideTheBody >= _glassPiecesToFix) {
                                    _internalCutFactor = cutFactor;
                                }
                            }
                            else {
                                _internalCutFactor = cutFactor;
                            }
                        }
                    }
                }
                else {
                    // Only glass shatters, and only once; metal, wood or an already broken piece
                    // just take the penalty below.
                    if (isGlass && !_glassBroken) {
                        Singleton<VFXManager>.Instance.PlayWorldVFX(_mistakeVfxToShowOnCurrentState, _glassPiece.partTransform.position, null, false, true, true);
                        _glassBroken = true;
                        _glassPiece.partTransform.gameObject.SetActive(false);
                        for (int i = 0; i < _glassPieces.Count; i++) {
                            ScatterPiece sp = _glassPieces[i];
                            sp.partTransform.gameObject.SetActive(true);
                        }
                        _operationstage.showSpecialMessage((int)glassBreakMessage);
                        updateGlassHelperPositions();
                    }
                    _operationstage.ShowBadFeedback();
                    _operationstage.InflictLifeDamange();
                    // The drag ends here, so the player must press again to keep pulling.
                    _pickedPiece = null;
                    _trayHighlight.SetActive(false);
                }
            }
            else {
                // A freed piece simply follows the finger's world movement at the fixed drag
                // depth.
                _pickedPiece.currentPos += distDiff;
                _pickedPiece.partTransform.position = _pickedPiece.currentPos;
            }
            _lastDragPos = newPos;
            _lastFingerPosInGlass = fingerPos;
        }
    }

    public override void onRelease () {
        base.onRelease ();
        if (_pickedPiece != null) {
            _trayHighlight.SetActive(false);
            Vector3 onScreenPos = _mainCamera.WorldToScreenPoint(_pickedPiece.currentPos);
            // If the piece is off screen, it is shifted by the gap between its unclamped and
            // clamped world points at the drag depth. Example: screen x 1100 on a 1024-wide screen
            // is pulled back to 1024.
            if (onScreenPos.x > Screen.width || onScreenPos.x < 0 || onScreenPos.y > Screen.height || onScreenPos.y < 0) {
                Vector3 oldP = _mainCamera.ScreenToWorldPoint(new Vector3(onScreenPos.x, onScreenPos.y, _dragCheckDistance));
                onScreenPos.x = Mathf.Clamp(onScreenPos.x, 0, Screen.width);
                onScreenPos.y = Mathf.Clamp(onScreenPos.y, 0, Screen.height);
                Vector3 newP = _mainCamera.ScreenToWorldPoint(new Vector3(onScreenPos.x, onScreenPos.y, _dragCheckDistance));
                Vector3 diffV = newP - oldP;
                _pickedPiece.currentPos += diffV;
                _pickedPiece.partTransform.position = _pickedPiece.currentPos;
                _lastDragPos = newP;
            }
            updateGlassHelperPositions();
            // A trayed piece loses its collider so it cannot be picked again, and it is parented
            // to the tray so it follows the tray's animation. Off the tray, the piece stays where
            // it was dropped and keeps its pulled distance.
            if (checkIfOnTray(_pickedPiece.currentPos)) {
                _pickedPiece.partCollider.enabled = false;
                _pickedPiece.pieceOnTray = true;
                _operationstage.ShowGoodFeedback();
                _pickedPiece.partTransform.parent = _trayObjTransform;
                PlayReleaseOnTraySFX();
                // A single unbroken piece finishes the step at ready ratio 1. After a break the
                // ratio grows per shard, for example 2 of 4 gives 0.5, and the state changes once
                // every shard is on the tray.
                if (!_glassBroken) {
                    _trayAnimator.SetTrigger("ExitTray");
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit);
                    changeToNextState();
                    changeWoundReadyRatio(1);
                }
                else {
                    _glassPiecesOnTray++;
                    changeWoundReadyRatio((float)_glassPiecesOnTray/_glassPiecesToFix);
                    if (_glassPiecesOnTray >= _glassPiecesToFix) {
                        _trayAnimator.SetTrigger("ExitTray");
                        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit);
                        changeToNextState();
                    }
                }
            }
            _pickedPiece = null;
        }
    }

    /// <summary>
    /// Sound depends on the material flags; if none is set, no sound plays.
    /// </summary>
    private void PlayGrabPieceSFX() {
        if (isGlass) {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.RemoveGlassAction);
        }
        else if (isMetal) {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.RemoveMetalAction);
        }
        else if (isWood) {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.RemoveWoodAction);
        }
    }

    private void PlayReleaseOnTraySFX() {
        if (isGlass) {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.DropGlassOnTray);
        }
        else if (isMetal) {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseMetalInTray);
        }
        else if (isWood) {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseWoodInTray);
        }
    }

    /// <summary>
    /// Once the camera has arrived, refreshes the helpers, shows the drag helper if the first wound
    /// state is RemoveGlass, and brings the tray in.
    /// </summary>
    public override void OnCameraFinishedMovement () {
        base.OnCameraFinishedMovement ();
        updateGlassHelperPositions();
        
        EnterWoundState showState = woundStatesDef[0].state;
        switch (showState) {
        case EnterWoundState.RemoveGlass:
            _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Drag);
            break;
        }
        
        _trayInScreen = true;
        placeTray();
        _trayAnimator.SetTrigger("EnterTray");
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit);
    }

    /// <summary>
    /// Turns each untrayed piece's viewport position into HUD coordinates centred on the HUD.
    /// Example: viewport (0.75,0.5) on an 800×600 HUD gives (600,300) − (400,300) = (200,0).
    /// </summary>
    private void updateGlassHelperPositions() {
        RectTransform hudRect = _operationstage.getHudLogic().GetComponent<RectTransform>();
        List<Vector2> helperPos = new List<Vector2>();
        if (!_glassBroken) {
            if (!_glassPiece.pieceOnTray) {
                Vector2 fixedPos = _mainCamera.WorldToViewportPoint(_glassPiece.partTransform.position);
                fixedPos = new Vector2(fixedPos.x * hudRect.sizeDelta.x, fixedPos.y * hudRect.sizeDelta.y);
                fixedPos -= hudRect.sizeDelta * 0.5f;
                helperPos.Add(fixedPos);
            }
        }
        else {
            for (int i = 0; i < _glassPieces.Count; i++) {
                ScatterPiece sp = _glassPieces[i];
                if (!sp.pieceOnTray) {
                    Vector2 fixedPos = _mainCamera.WorldToViewportPoint(sp.partTransform.position);
                    fixedPos = new Vector2(fixedPos.x * hudRect.sizeDelta.x, fixedPos.y * hudRect.sizeDelta.y);
                    fixedPos -= hudRect.sizeDelta * 0.5f;
                    helperPos.Add(fixedPos);
                }
            }
        }
        _woundHelperLogic.setDragPositions(helperPos);
    }

    /// <summary>
    /// Same HUD conversion as updateGlassHelperPositions, but for each untrayed piece's top (head)
    /// and bottom (tail) points, passed to the helper as matching lists.
    /// </summary>
    private void updateGlassHelperDirections() {
        RectTransform hudRect = _operationstage.getHudLogic().GetComponent<RectTransform>();
        List<Vector2> tailHelperPos = new List<Vector2>();
        List<Vector2> headHelperPos = new List<Vector2>();
        if (!_glassBroken) {
            if (!_glassPiece.pieceOnTray) {
                Vector2 fixedPos = _mainCamera.WorldToViewportPoint(_glassPiece.topPos);
                fixedPos = new Vector2(fixedPos.x * hudRect.sizeDelta.x, fixedPos.y * hudRect.sizeDelta.y);
                fixedPos -= hudRect.sizeDelta * 0.5f;
                headHelperPos.Add(fixedPos);
                fixedPos = _mainCamera.WorldToViewportPoint(_glassPiece.bottonPos);
                fixedPos = new Vector2(fixedPos.x * hudRect.sizeDelta.x, fixedPos.y * hudRect.sizeDelta.y);
                fixedPos -= hudRect.sizeDelta * 0.5f;
                tailHelperPos.Add(fixedPos);
            }
        }
        else {
            for (int i = 0; i < _glassPieces.Count; i++) {
                ScatterPiece sp = _glassPieces[i];
                if (!sp.pieceOnTray) {
                    Vector2 fixedPos = _mainCamera.WorldToViewportPoint(sp.topPos);
                    fixedPos = new Vector2(fixedPos.x * hudRect.sizeDelta.x, fixedPos.y * hudRect.sizeDelta.y);
                    fixedPos -= hudRect.sizeDelta * 0.5f;
                    headHelperPos.Add(fixedPos);
                    fixedPos = _mainCamera.WorldToViewportPoint(sp.bottonPos);
                    fixedPos = new Vector2(fixedPos.x * hudRect.sizeDelta.x, fixedPos.y * hudRect.sizeDelta.y);
                    fixedPos -= hudRect.sizeDelta * 0.5f;
                    tailHelperPos.Add(fixedPos);
                }
            }
        }
        _woundHelperLogic.setDragDirections(tailHelperPos, headHelperPos);
    }
}
