/*
 * Forceps drag action: each definition blends the mesh from the start shape toward its own target
 * shape as the finger drags along a screen line from a start point to a target point. onPress
 * picks the first unfinished definition whose current drag point is near the finger, and
 * onPressing turns movement along the line into completion. internalLateUpdate applies completion
 * to the vertices, lets released drags spring back or finish, and ends the action through the
 * controller when every definition is complete. Screen positions are taken once in internalStart,
 * so they match the camera at that moment.
 */
using UnityEngine;
using System.Collections.Generic;

public class OperationBlendDeform : OperationBlendBase
{
    #region Public attributes
    [HeaderAttribute("Deform Meshes Properties")]
    public MeshFilter startMeshFilter;
    [HeaderAttribute("Deform Properties")]
    public float deformCompleteThreshold = 0.9f;
    public float deformBackSpeed = 1f;
    /// <summary>
    /// Touch radius as a share of screen height; e.g. 0.2 on a 1080-pixel screen is 216 pixels.
    /// </summary>
    public float dragScreenRatio = 0.2f;
    [HeaderAttribute("Deform Definitions")]
    public DeformDefinition[] deformDefinitions;    
    #endregion

    #region Internal attributes
    private List<InternalDeformDefinition> _internalDeformDefinition = new List<InternalDeformDefinition>();
    private int _completedDeforms = 0;
    /// <summary>
    /// Index of the definition being dragged, or -1 when none is.
    /// </summary>
    private int _selectedDeform = -1;
    private float _deltaMoveTimer;
    private float _dragScreenDistance;
    #endregion

    #region Monobehaviour methods
    private void Start() {
}

    public override void internalStart() {
        base.internalStart();
        //Check mesh same count
        if (myMeshFilter.mesh.vertices.Length != startMeshFilter.mesh.vertices.Length) {
            Debug.LogError("ERROR vertex count is not equal. Start Mesh " + startMeshFilter.name
                + " " + startMeshFilter.mesh.vertices.Length
                + " My Mesh " + myMeshFilter.name + " "
                + myMeshFilter.mesh.vertices.Length);
            return;
        }

        //Divide blendVertex
        for (int i = 0; i < deformDefinitions.Length; i++) {
            //Check target mesh
            DeformDefinition def = deformDefinitions[i];
            if (startMeshFilter.mesh.vertices.Length != def.targetMeshFilter.mesh.vertices.Length) {
                Debug.LogError("ERROR vertex count is not equal. Start Mesh " + startMeshFilter.name
                    + " " + startMeshFilter.mesh.vertices.Length
                    + " Target Mesh " + def.targetMeshFilter.name + " "
                    + def.targetMeshFilter.mesh.vertices.Length);
                return;
            }
            //Fill internal definition

            InternalDeformDefinition idef = new InternalDeformDefinition();
            idef.blendVertex = separateBlendMeshVertex(startMeshFilter.mesh, def.targetMeshFilter.mesh);
            idef.currentCompletition = 0;
            idef.isCompleted = false;
            // Start and target points are projected to screen space once here; the drag direction,
            // its length and its unit vector are stored for onPressing.
            idef.startScreenPoint = _mainCamera.WorldToScreenPoint(def.startPoint.transform.position);
            idef.targetScreenPoint = _mainCamera.WorldToScreenPoint(def.targetPoint.transform.position);
            idef.dirScreenPoint = idef.targetScreenPoint - idef.startScreenPoint;
            idef.dirLengthScreenPoint = idef.dirScreenPoint.magnitude;
            idef.dirScreenPointNormalized = idef.dirScreenPoint.normalized;
            _internalDeformDefinition.Add(idef);
        }
        _completedDeforms = 0;

        _dragScreenDistance = Screen.height * dragScreenRatio;

        //Start glows
        _operationstage.ShowSelectToolGlow(OperationToolEntries.FORCEPS);

        updateDragHelperPositions();
        _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.DeformDirection);
    }


    public override void internalLateUpdate(float dt) {
        bool vertUpdated = false;
        
        for (int i = 0; i < _internalDeformDefinition.Count; i++) {
            InternalDeformDefinition def = _internalDeformDefinition[i];
            if (def.isCompleted){
                continue;
            }
            // Clamp01 makes an exact 1 reachable, so this test marks completion once.
            if (def.currentCompletition == 1) {
                def.isCompleted = true;
                _completedDeforms++;
                _operationstage.ShowGoodFeedback();
                if (_completedDeforms >= _internalDeformDefinition.Count) {
                    _woundHelperLogic.deactiveHelper();
                    _opActionController.endOpAction();
                }else{
                    updateDragHelperPositions();
                }
                // Change wound ratio just when is more than one
                if (_internalDeformDefinition.Count > 1){
                    changeWoundReadyRatio((float)_completedDeforms / (float)_internalDeformDefinition.Count);
                }
            }
            // A released definition drifts: e.g. 0.95 with threshold 0.9 and speed 1 grows by dt
            // until it reaches 1, while 0.5 shrinks to 0 and then stops updating.
            if (i != _selectedDeform) {
                //Move back, or on to completion past the threshold, when not dragged
                if (def.currentCompletition > 0) {
                    float sign = def.currentCompletition > deformCompleteThreshold ? 1 : -1;
                    def.currentCompletition += (sign * deformBackSpeed * dt);
                    def.currentCompletition = Mathf.Clamp01(def.currentCompletition);
                    updateBlendMovement(def);
                    vertUpdated = true;
                }
            } else {
                // The dragged definition is applied every frame, even without movement.
                updateBlendMovement(def);
                vertUpdated = true;
            }
        }
        if (vertUpdated) {
            updateVisualMesh();
        }
    }

    private void updateBlendMovement(InternalDeformDefinition def) {
        for (int j = 0; j < def.blendVertex.Count; j++) {
            MoveVertex v = def.blendVertex[j];
            // Every vertex of the definition shares the same blend amount, so the shape moves as
            // one.
            v.currentDelta = def.currentCompletition;
            _meshVertices[v.vertexNumber] = v.startPos + (v.deltaPos * v.currentDelta);
        }
    }

    public override void onPress(Vector2 fingerPos) {
        base.onPress(fingerPos);
        // Wrong tools other than MAX count as a mistake, and the drag never starts.
        if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.FORCEPS)
        {
            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
            {
                _operationstage.operationMistake(_lastFingerPos);
            }
            return;
        }
        
        for (int i = 0; i < _internalDeformDefinition.Count; i++) {
            InternalDeformDefinition def = _internalDeformDefinition[i];
            if(def.isCompleted) {
                continue;
            }
            // The grab point moves along the line with completion, so a half-done drag is picked
            // up at its midpoint.
            Vector2 currentDraggingPoint = def.startScreenPoint + (def.dirScreenPoint * def.currentCompletition);
            float dist = Vector2.Distance(fingerPos, currentDraggingPoint);
            if (dist <= _dragScreenDistance) {
                _selectedDeform = i;
                _woundHelperLogic.touchCorrectAction();
                return;
            }
        }
    }

    public override void onPressing(Vector2 fingerPos) {
        if (_selectedDeform >= 0) {
            _woundHelperLogic.touchCorrectAction();
            //Ignore if the finger did not move
            if (fingerPos == _lastFingerPos) {
                return;
            }

            Vector2 moveIntent = fingerPos - _lastFingerPos;
            InternalDeformDefinition def = _internalDeformDefinition[_selectedDeform];
            float signedMove = Vector2.Dot(moveIntent, def.dirScreenPointNormalized);

            def.currentCompletition += signedMove / def.dirLengthScreenPoint;
            // Dragging back past the start with the finger at least the touch radius away from the
            // start point costs life and drops the drag.
            if (def.currentCompletition < 0) {
                float dist = Vector2.Distance(fingerPos, def.startScreenPoint);
                if (dist >= _dragScreenDistance) {
                    _operationstage.ShowBadFeedback();
                    _operationstage.InflictLifeDamange();
                    _selectedDeform = -1;
                }
            }
            def.currentCompletition = Mathf.Clamp01(def.currentCompletition);
        } 
        // The base call comes after the movement delta has been taken from _lastFingerPos.
        base.onPressing(fingerPos);       
    }

    public override void onRelease() {
        base.onRelease();
        _selectedDeform = -1;
    }
    #endregion

    #region Helpers methods
    private void updateDragHelperPositions() {
        RectTransform rectTransform = _operationstage.getHudLogic().GetComponent<RectTransform>();
        List<Vector2> startPositions = new List<Vector2>();
        List<Vector2> endPositions = new List<Vector2>();
        for (int i = 0; i < _internalDeformDefinition.Count; i++) {
            InternalDeformDefinition def = _internalDeformDefinition[i];
            if(def.isCompleted) {
                continue;
            }
            // Stored screen points are converted to HUD positions centred on the HUD rect, for
            // unfinished definitions only.
            Vector2 staPos = _mainCamera.ScreenToViewportPoint(def.startScreenPoint);
            staPos = new Vector2(staPos.x*rectTransform.sizeDelta.x,staPos.y*rectTransform.sizeDelta.y);
            staPos -= rectTransform.sizeDelta*0.5f;
            startPositions.Add(staPos);
            Vector2 endPos = _mainCamera.ScreenToViewportPoint(def.targetScreenPoint);
            endPos = new Vector2(endPos.x * rectTransform.sizeDelta.x, endPos.y * rectTransform.sizeDelta.y);
            endPos -= rectTransform.sizeDelta * 0.5f;
            endPositions.Add(endPos);
        }
        _woundHelperLogic.setDeformDirections(startPositions, endPositions);
    }
    #endregion

    #region Internal classes
    [System.Serializable]
    public class DeformDefinition {
        public MeshFilter targetMeshFilter;
        public GameObject startPoint;
        public GameObject targetPoint;
    }

    public class InternalDeformDefinition {
        /// <summary>
        /// Runtime state for each deform definition, kept at the same index as deformDefinitions.
        /// </summary>
        public List<MoveVertex> blendVertex;
        public float currentCompletition;
        public bool isCompleted;
        public Vector2 startScreenPoint;
        public Vector2 targetScreenPoint;
        public Vector2 dirScreenPoint;
        public Vector2 dirScreenPointNormalized;
        public float dirLengthScreenPoint;
    }
    #endregion


}
