/*
 * Scalpel cut action: touching the mesh with the scalpel raises the blend target of nearby
 * vertices, which then ease toward the target mesh, while a brush stamps a cut texture onto a
 * clone of the mesh texture. internalStart splits the differing vertices among the cut definitions
 * by area, clones the texture and sets up the helpers. checkHit and pressInMesh raise per-vertex
 * targets and track each cut's share of finished vertices. internalLateUpdate eases vertices
 * toward their targets and, once every cut is complete and has stopped moving, ends the action
 * through the controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class OperationBlendCut : OperationBlendBase {
    #region Public attributes
    [HeaderAttribute("Cut Meshes Properties")]
    public MeshFilter startMeshFilter;
    public MeshFilter targetMeshFilter;
    public VFXId _toolVfx;
    [HeaderAttribute("Cut Paint Properties")]
    public Texture2D cutTexture;
    public Texture2D brush;
    public int materialNumber = 0;
    [HeaderAttribute("Cut Properties")]
    public float brushSize = 0.1f;
    public float tweenSpeed=4;
    /// <summary>
    /// A vertex counts toward its cut's completion the first time its blend target reaches this
    /// value.
    /// </summary>
    public float vertexMoveCompletionValue = 0.7f;

    [HeaderAttribute("Cut Definitions")]
    public CutDefinition[] cutDefinitions;
    #endregion

    #region Internal attributes
    private List<MoveVertex> _blendVertex;
    private List<InternalCutDefinition> _internalCutDefinition = new List<InternalCutDefinition>();
    /// <summary>
    /// Number of cuts whose completion animation has finished; when it reaches the number of
    /// definitions, the action ends.
    /// </summary>
    private int _completedCuts = 0;
    private MeshRenderer _meshRenderer;
    private Texture2D _cloneMeshTexture;
    private Color[] _cloneMeshPixels;
    private Color[] _brushPixels;
    private Color[] _cutPixels;
    private int _brushWidth;
    private int _cloneMeshWidth;
    /// <summary>
    /// Buffer handed to paintTextureWithBrushColors, with one entry per texture pixel.
    /// </summary>
    private float[] _paintAlphas;
    private Vector3 _hitPoint;
    #endregion

    #region Monobehavior methods
    public override void internalStart() {
        base.internalStart();
        //Check mesh same count
        if(myMeshFilter.mesh.vertices.Length != startMeshFilter.mesh.vertices.Length
            || myMeshFilter.mesh.vertices.Length != targetMeshFilter.mesh.vertices.Length) {
            Debug.LogError("ERROR vertex count is not equal. Start Mesh "+startMeshFilter.name
                +" "+startMeshFilter.mesh.vertices.Length
                +" Target Mesh "+targetMeshFilter.name+" "
                +targetMeshFilter.mesh.vertices.Length
                +" My Mesh "+myMeshFilter.name+" "
                +myMeshFilter.mesh.vertices.Length);
            return;
        }
        //Divide blendVertex
        _blendVertex = separateBlendMeshVertex(startMeshFilter.mesh,targetMeshFilter.mesh);

        //Divide blendVertex according to the zone where each cut go to
        for (int i = 0;i < cutDefinitions.Length;i++){
            CutDefinition def = cutDefinitions[i];
            InternalCutDefinition inDef = new InternalCutDefinition();
            if(def.cutArea.Length == 0) {
                GameLog.LogWarning("Cut definition " +i+" doesn't have cut area to work, use the full remaining blend mesh");
                // This is the same list object as _blendVertex, so vertices claimed by later
                // definitions also leave it.
                inDef.blendVertex = _blendVertex;
            } else {
                inDef.blendVertex = new List<MoveVertex>();
                List<Vector3> areaPos = new List<Vector3>();
                for (int j = 0; j < def.cutArea.Length; j++) {
                    // Area centres are taken into the local space of myMeshFilter so they can be
                    // compared with the vertex start positions.
                    areaPos.Add(myMeshFilter.transform.InverseTransformPoint(def.cutArea[j].transform.position));
                }

                //Sort each precalculated blend vertex into his cut
                //Go from back to front because we are removing components.
                for (int k = _blendVertex.Count-1; k >=0 ; k--) {
                    MoveVertex v = _blendVertex[k];
                    //check if this vertex is valid for ANY cut area
                    for (int l = 0; l < def.cutArea.Length; l++) {
                        // Each area is a sphere of radius areaSize around its centre.
                        if(Vector3.Distance(v.startPos,areaPos[l]) <= def.cutArea[l].areaSize) {
                            inDef.blendVertex.Add(v);
                            _blendVertex.RemoveAt(k);
                            break;
                        }
                    }
                }
            }
            inDef.completedVertexNumber = 0;
            inDef.currentCompletition = 0;
            inDef.completedState = false;
            inDef.completeAnimFinished = false;
            _internalCutDefinition.Add(inDef);
        }

        //Start glows
        _operationstage.ShowSelectToolGlow(OperationToolEntries.SCALPEL);

        //Setup texture paint
        _meshRenderer = myMeshFilter.gameObject.GetComponent<MeshRenderer>();
        // The material's texture is copied into a new RGBA32 texture and the material is pointed
        // at the copy, so painting changes only the copy.
        Texture2D baseImage = _meshRenderer.materials[materialNumber].mainTexture as Texture2D;
        _cloneMeshTexture = new Texture2D(baseImage.width, baseImage.height, TextureFormat.RGBA32, false);
        _cloneMeshTexture.SetPixels(baseImage.GetPixels());
        _cloneMeshTexture.Apply();
        _meshRenderer.materials[materialNumber].mainTexture = _cloneMeshTexture;

        // store the pixels in a different array rather than access the texture continuously
        _cloneMeshPixels = _cloneMeshTexture.GetPixels();
        _brushPixels = brush != null ? brush.GetPixels() : null;
        _cutPixels = cutTexture != null ? cutTexture.GetPixels() : null;
        
        // Get sizes
        _brushWidth = brush != null ? brush.width : 0;
        _cloneMeshWidth = _cloneMeshTexture != null ? _cloneMeshTexture.width : 0;

        // array to store the alpha values
        _paintAlphas = new float[_cloneMeshPixels.Length];

        updateHelpers();
        _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Dot);
    }

    public override void internalLateUpdate(float dt) {
        bool vertUpdated = false;

        for(int i = 0; i < _internalCutDefinition.Count;i++) {
            bool hasDefinitionMoved = false;
            InternalCutDefinition def = _internalCutDefinition[i];
            for (int j = 0; j < def.blendVertex.Count; j++) {
                MoveVertex v = def.blendVertex[j];
                // Eases currentDelta toward deltaValue by a share of the gap each frame, and a gap
                // of 0.01 or less snaps it. Example: a gap of 0.8 with tweenSpeed 4 and dt 0.016
                // adds 0.0512.
                if(v.currentDelta != v.deltaValue) {
                    float d = v.deltaValue - v.currentDelta;
                    if(d <= 0.01f) {
                        v.currentDelta = v.deltaValue;
                    } else {
                        v.currentDelta += d * tweenSpeed * dt;
                    }
                    _meshVertices[v.vertexNumber] = v.startPos + (v.deltaPos * v.currentDelta);
                    hasDefinitionMoved = true;
                    vertUpdated = true;
                }
            }
            // A completed cut is counted once, on the first frame in which none of its vertices
            // moved, so the completion tween ends before the action does.
            if(!hasDefinitionMoved && def.completedState && !def.completeAnimFinished) {
                def.completeAnimFinished = true;
                _completedCuts++;
                if(_completedCuts >= _internalCutDefinition.Count) {
                    _woundHelperLogic.deactiveHelper();
                    _opActionController.endOpAction();
                }
            }
        }
        if(vertUpdated) {
            updateVisualMesh();
        }
    }

    public override void checkHit(Vector2 fingerPos, MeshFilter filter, RaycastHit hit) {

        // Any tool other than the scalpel registers a mistake at the last finger position, except
        // MAX, which just ignores the touch.
        if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.SCALPEL)
        {
            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
            {
                _operationstage.operationMistake(_lastFingerPos);
            }
            return;
        }
        _woundHelperLogic.touchCorrectAction();
        if (myMeshFilter == filter) {
            // The hit point goes into the mesh's local space to match _meshVertices.
            Vector3 point = filter.transform.InverseTransformPoint(hit.point);
            pressInMesh(point, hit);
        }        
    }

    private void pressInMesh(Vector3 relativePoint,RaycastHit hit) {
        _hitPoint = hit.point;
        for(int i=0;i < _internalCutDefinition.Count; ++i) {
            InternalCutDefinition def = _internalCutDefinition[i];
            // Finished cuts ignore further touches.
            if (def.completedState) {
                continue;
            }
            bool vertHasUpdate = false;
            bool hasCutInThisArea = false;
            for (int j = 0; j < def.blendVertex.Count; j++) {
                MoveVertex v = def.blendVertex[j];
                // Distance is measured from the vertex's current position, not its start position.
                float dist = Vector3.Distance(_meshVertices[v.vertexNumber], relativePoint);

                if (dist <= brushSize) {
                    // Strength falls linearly from 1 at the touch point to 0 at brushSize; e.g.
                    // brushSize 0.1 and distance 0.025 give 0.75. Targets only ever rise.
                    float paintValue = 1 - (dist / brushSize);
                    if (paintValue > v.deltaValue) {
                        // Counted only when the target crosses vertexMoveCompletionValue, so
                        // repeated passes don't count a vertex twice.
                        if (v.deltaValue < vertexMoveCompletionValue && paintValue >= vertexMoveCompletionValue) {
                            def.completedVertexNumber++;
                        }
                        v.deltaValue = paintValue;
                        vertHasUpdate = true;
                    }
                    hasCutInThisArea = true;
                }                
            }
            if (vertHasUpdate) {
                Vector2 paintPixelPos = hit.textureCoord;
                paintTextureWithBrushColors(_cloneMeshTexture, paintPixelPos, _cloneMeshPixels, _brushPixels, _cutPixels,
                   _brushWidth, _cloneMeshWidth, _paintAlphas);
                // completedVertexNumber is a float, so this is a fraction; e.g. 8 of 10 vertices
                // give 0.8, which meets the default cutCompletionToFinish of 0.8.
                def.currentCompletition = (def.completedVertexNumber / def.blendVertex.Count);
                if (def.currentCompletition >= cutDefinitions[i].cutCompletionToFinish) {
                    def.completedState = true;
                    for (int j = 0; j < def.blendVertex.Count; j++) {
                        // Completing a cut sends every vertex in it to the full target;
                        // internalLateUpdate then eases them there.
                        def.blendVertex[j].deltaValue = 1;
                    }
                    _operationstage.ShowGoodFeedback();
                    updateHelpers();
                }
            }
            if (hasCutInThisArea) {
                // Reports progress relative to the finish level; e.g. 0.4 of a 0.8 goal reports
                // 0.5. This runs for each unfinished cut under the brush.
                changeWoundReadyRatio(def.currentCompletition / cutDefinitions[i].cutCompletionToFinish);
            }
        }
        // The tool effect plays at each hit on this mesh, even when no vertex was in range.
        Singleton<VFXManager>.Instance.PlayWorldVFX(_toolVfx, hit.point);
    }

    public override void onRelease() {
        base.onRelease();
        Singleton<VFXManager>.Instance.StopVFX(_toolVfx);
    }
    #endregion

    #region Gizmos
    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(_hitPoint, brushSize);
    }
    #endregion
    #region Helper methods
    public void updateHelpers() {
        // HUD positions are viewport coordinates times the HUD rect size, shifted by half that
        // size so the origin is the rect centre; e.g. viewport (0.5, 0.5) lands at (0, 0).
        RectTransform rectTransform = _operationstage.getHudLogic().GetComponent<RectTransform>();


        // One definition with exactly two helper objects is shown as a cut line from the first to
        // the second; any other setup shows a dot for each helper of each unfinished cut.
        if(cutDefinitions.Length == 1 && cutDefinitions[0].helperObjects.Length == 2 ) {
            Vector2 staPos = _mainCamera.WorldToViewportPoint(cutDefinitions[0].helperObjects[0].transform.position);
            staPos = new Vector2(staPos.x * rectTransform.sizeDelta.x, staPos.y * rectTransform.sizeDelta.y);
            Vector2 endPos = _mainCamera.WorldToViewportPoint(cutDefinitions[0].helperObjects[1].transform.position);
            endPos = new Vector2(endPos.x * rectTransform.sizeDelta.x, endPos.y * rectTransform.sizeDelta.y);

            staPos -= rectTransform.sizeDelta * 0.5f;
            endPos -= rectTransform.sizeDelta * 0.5f;

            _woundHelperLogic.setCutPosition(staPos, endPos, 0, 0);
            _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Cut);

        }else{

            List<Vector2> positions = new List<Vector2>();
            for (int i = 0; i < _internalCutDefinition.Count; i++)
            {
                InternalCutDefinition def = _internalCutDefinition[i];
                if (def.completedState)
                {
                    continue;
                }
                for (int j = 0; j < cutDefinitions[i].helperObjects.Length; j++)
                {
                    Vector2 pos = _mainCamera.WorldToViewportPoint(cutDefinitions[i].helperObjects[j].transform.position);
                    pos = new Vector2(pos.x * rectTransform.sizeDelta.x, pos.y * rectTransform.sizeDelta.y);
                    pos -= rectTransform.sizeDelta * 0.5f;
                    positions.Add(pos);
                }
            }
            _woundHelperLogic.setDotPositions(positions);
        }
    }

    #endregion

    #region Internal attributes
    [System.Serializable]
    public class CutDefinition {
        public OperationAreaHelper[] cutArea;
        public GameObject[] helperObjects;
        public float cutCompletionToFinish = 0.8f;
    }

    /// <summary>
    /// Runtime state for each cut definition, kept at the same index as cutDefinitions.
    /// </summary>
    public class InternalCutDefinition {
        public List<MoveVertex> blendVertex;
        /// <summary>
        /// Stored as a float so the completion ratio divides without truncation.
        /// </summary>
        public float completedVertexNumber;
        public float currentCompletition;
        public bool completedState;
        public bool completeAnimFinished;
    }
    #endregion
}
