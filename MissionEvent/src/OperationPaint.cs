/*
 * Runs a paint step: the player rubs the chosen tool over one or more target areas on a mesh,
 * which paints a brush into a private copy of the mesh texture. The painting also accumulates a
 * paint amount per texel in _paintAlphas. Texels whose amount reaches pixelPaintThreshold are
 * counted, and newly counted texels are credited to the area being touched. Each area finishes at
 * its own texel goal. Helper markers show only the unfinished areas, and the action ends once
 * every area is complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class OperationPaint : OperationActionBase
{
    [Header("Meshes Base")]
    public MeshFilter myMeshFilter;

    [Header("Paint Properties")]
    public Texture2D paintTexture2d;
    public Texture2D brush;    
    public int materialNumber;
    public VFXId _toolVfx;

    public float pixelPaintThreshold = 0.8f;
    public  OperationToolEntries paintTool = OperationToolEntries.APPLICATOR;

    [Header("Paint Definitions")]
    public PaintDefinition[] paintDefinitions;

    private int _completedPaints = 0;

    private MeshRenderer _meshRenderer;
    private Texture2D _cloneMeshTexture;
    private Color[] _cloneMeshPixels;
    private Color[] _brushPixels;
    private Color[] _paintPixels;
    private int _brushWidth;
    private int _cloneMeshWidth;
    private float[] _paintAlphas;
    private Camera _mainCamera;
    private int _lastPixelsCompleted = 0;

    List<InternalPaintDefinition> _internalPaintDefinition = new List<InternalPaintDefinition>();
    List<Vector3> _relativePaintAreas = new List<Vector3>();

    /// <summary>
    /// Inspector setup for one target area: its helper, which gives centre and radius, and how many
    /// completed texels finish it.
    /// </summary>
    [System.Serializable]
    public class PaintDefinition
    {
        public OperationAreaHelper paintArea;
        public int pixelsCompletedToFinish;
    }

    /// <summary>
    /// Runtime progress for the PaintDefinition at the same index.
    /// </summary>
    public class InternalPaintDefinition
    {
        public float pixelsCompleted;
        public float pixelsCompletedtoFinish;
        public float currentCompletition;
    }

    public override void internalStart()
    {
        base.internalStart();

        _operationstage.ShowSelectToolGlow(paintTool);
        _mainCamera = _opActionController.mainCamera;

        for (int i = 0; i < paintDefinitions.Length; i++)
        {
            PaintDefinition pd = paintDefinitions[i];

            InternalPaintDefinition internalPd = new InternalPaintDefinition();
            internalPd.currentCompletition = 0;
            internalPd.pixelsCompleted = 0;
            internalPd.pixelsCompletedtoFinish = pd.pixelsCompletedToFinish;

            // A zero goal is raised to 1, so the completion division never divides by zero and one
            // completed texel finishes that area.
            if (internalPd.pixelsCompletedtoFinish == 0)
            {
                internalPd.pixelsCompletedtoFinish = 1;
            }

            _internalPaintDefinition.Add(internalPd);
        }

        _meshRenderer = myMeshFilter.gameObject.GetComponent<MeshRenderer>();
        Texture2D meshTexture = _meshRenderer.materials[materialNumber].mainTexture as Texture2D;

        // The material texture is cloned into an RGBA32 copy without mipmaps, so painting leaves
        // the shared asset unchanged; the source must be readable for GetPixels.
        _cloneMeshTexture = new Texture2D(meshTexture.width, meshTexture.height, TextureFormat.RGBA32, false);
        _cloneMeshTexture.SetPixels(meshTexture.GetPixels());
        _cloneMeshTexture.Apply();

        _meshRenderer.materials[materialNumber].mainTexture = _cloneMeshTexture;

        _cloneMeshPixels = _cloneMeshTexture.GetPixels();
        _brushPixels = brush != null ? brush.GetPixels() : null;
        _paintPixels = paintTexture2d != null ? paintTexture2d.GetPixels() : null;
        _brushWidth = brush != null ? brush.width : 0;
        _cloneMeshWidth = _cloneMeshTexture != null ? _cloneMeshTexture.width : 0;
        // One paint amount per texel of the cloned texture, indexed like _cloneMeshPixels.
        _paintAlphas = new float[_cloneMeshPixels.Length];
        _lastPixelsCompleted = 0;

        for(int i = 0; i < paintDefinitions.Length; i++)
        {
            // Area centres are stored in mesh-local space to match the local hit points in
            // pressInMesh.
            _relativePaintAreas.Add(myMeshFilter.transform.InverseTransformPoint(paintDefinitions[i].paintArea.transform.position));
        }

        updateHelpers();

        _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Polyp);
    }

    public override void internalLateUpdate(float dt)
    {
        
    }

    public override void checkHit(Vector2 fingerPos, MeshFilter filter, RaycastHit hit)
    {
        if (_operationstage.getCurrentSelectedTool() != paintTool)
        {
            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
            {
                _operationstage.operationMistake(_lastFingerPos);
            }

            return;
        }

        _woundHelperLogic.touchCorrectAction();

        if (myMeshFilter == filter)
        {
            Vector3 relativePoint = filter.transform.InverseTransformPoint(hit.point);
            pressInMesh(relativePoint, hit);
        }
    }

    private void pressInMesh(Vector3 relativePoint, RaycastHit hit)
    {
        // Every unfinished area containing the hit is processed, so where areas overlap one touch
        // paints and credits each of them in turn.
        for (int i = 0; i < _internalPaintDefinition.Count; i++)
        {
            InternalPaintDefinition internalPd = _internalPaintDefinition[i];

            if(internalPd.currentCompletition >= 1)
            {
                continue;
            }

            if (Vector3.Distance(relativePoint, _relativePaintAreas[i]) <= paintDefinitions[i].paintArea.areaSize)
            {
                Vector2 hitPos = hit.textureCoord;

                paintTextureWithBrushColors(_cloneMeshTexture, hitPos, _cloneMeshPixels, _brushPixels, _paintPixels, _brushWidth, _cloneMeshWidth, _paintAlphas);

                // The whole alpha array is rescanned on each touch; the count covers the full
                // texture, and only the increase since the last credited count goes to this area,
                // so 130 now after 100 credits 30.
                int pixelsFullyCompleted = paintAlphasCompleted();
                int pixelsNewlyCompleted = pixelsFullyCompleted - _lastPixelsCompleted;

                if (pixelsNewlyCompleted > 0)
                {
                    _lastPixelsCompleted = pixelsFullyCompleted;
                    internalPd.pixelsCompleted += pixelsNewlyCompleted;
                    // With 30 of a 60-texel goal, completion is 0.5; it is clamped to 1 once the
                    // goal is reached.
                    internalPd.currentCompletition = internalPd.pixelsCompleted / (float)internalPd.pixelsCompletedtoFinish;

                    if (internalPd.currentCompletition >= 1)
                    {
                        internalPd.currentCompletition = 1;
                        _operationstage.ShowGoodFeedback();

                        _completedPaints++;

                        // When every area is done the helper hides and the action ends; otherwise
                        // the markers are rebuilt without the finished area.
                        if (_completedPaints >= _internalPaintDefinition.Count)
                        {
                            _woundHelperLogic.deactiveHelper();
                            _opActionController.endOpAction();
                        }
                        else
                        {
                            updateHelpers();
                        }
                    }

                    changeWoundReadyRatio(internalPd.currentCompletition);
                }                
            }
        }

        // The tool effect plays at every touch of the correct tool on this mesh, even outside the
        // areas, and stops in onRelease.
        Singleton<VFXManager>.Instance.PlayWorldVFX(_toolVfx, hit.point, null, false, true, true);
    }

    public override void onRelease()
    {
        base.onRelease();
        Singleton<VFXManager>.Instance.StopVFX(_toolVfx);
    }

    private int paintAlphasCompleted()
    {
        int completed = 0;

        for (int i = 0; i < _paintAlphas.Length; i++)
        {
            if (_paintAlphas[i] >= pixelPaintThreshold)
            {
                completed++;
            }
        }

        return completed;
    }

    public void updateHelpers()
    {
        RectTransform hudRect = _operationstage.getHudLogic().GetComponent<RectTransform>();

        List<Vector2> helperPositions = new List<Vector2>();

        for (int i = 0; i < paintDefinitions.Length; i++)
        {
            // Finished areas get no marker; indices match because _internalPaintDefinition was
            // built in paintDefinitions order.
            if (_internalPaintDefinition[i].currentCompletition >= 1)
            {
                continue;
            }

            // The area's world position is used directly as the helper centre.
            Vector3 center = paintDefinitions[i].paintArea.transform.position;

            // Same viewport-to-HUD mapping as for stitches: scale by the HUD rect size, then shift
            // the origin to its centre.
            Vector2 helperPos = _mainCamera.WorldToViewportPoint(center);
            helperPos = new Vector2(helperPos.x * hudRect.sizeDelta.x, helperPos.y * hudRect.sizeDelta.y);
            helperPos -= hudRect.sizeDelta * 0.5f; // normalize for center

            helperPositions.Add(helperPos);
        }        

        _woundHelperLogic.setPolypsPositions(helperPositions);
    }
}
