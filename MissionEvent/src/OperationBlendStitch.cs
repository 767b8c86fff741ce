/*
 * Runs a stitching step: the player drags a needle-thread line across a chain of helper areas on a
 * mesh, and each accepted drag marks a private copy of the mesh texture and pulls nearby vertices
 * from their start shape toward a target shape. internalStart checks that the three meshes line
 * up, clones the texture and stores the helper centres in mesh-local space. While a finger is
 * down, checkHit feeds pressInMesh, which tracks the drag's ends in local, screen and texel space.
 * A release or leaving the helper corridor calls tryStitch, which validates the drag in screen
 * space and then calls changeMesh to move vertices and track completion until the action ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class OperationBlendStitch : OperationBlendBase
{
    [Header("Stitch Meshes Properties")]
	public MeshFilter startMeshFilter;
	public MeshFilter targetMeshFilter;

    [Header("Stitch Paint Properties")]
    public Texture2D stitchWoundTexture;
    public int materialNumber;
    [Header("Stitch Properties")]
    public float brushSize = 0.1f;
    public float brushSolidSize = 0.03f;
	public float vertexMoveCompletionValue = 0.7f;
	public float woundCompletionToFinish = .8f;

    [Header("Stitch Helper Objects")]
    public OperationAreaHelper[] helperObjects;
    public int stitchlineWidth = 2;
    public float helperLineWidth = 0.005f;
    public int visualHelpersCount = 5;

    /// <summary>
    /// Number of blend vertices whose weight has reached vertexMoveCompletionValue; a float so the
    /// completion ratio divides without a cast.
    /// </summary>
    private float					_completedVertexNumber = 0;
	private float					_currentCompletition = 0;
	private bool					_completedState = false;
	private List<MoveVertex>		_blendVertex;

    private MeshRenderer _meshRenderer;

    private Texture2D _cloneMeshTexture;
    private Color[] _cloneMeshPixels;
    private Color[] _stitchWoundPixels;
    private int _cloneMeshWidth;
    private int _stitchWoundWidth;

    private LineRenderer _stitchLine;
    private bool _stitchDragingLine = false;
    private bool _stitchDragFail = false;
    private bool _stitchIsPressing = false;

    private Vector2 _stitch2dLineStart;
    private Vector2 _stitch2dLineEnd;
    private Vector2 _stitch2dLineStartUV;
    private Vector2 _stitch2dLineEndUV;

    private Vector3 _stitchLineStart;
    private Vector3 _stitchLineEnd;

    /// <summary>
    /// Drag state: _stitchIsPressing is set by checkHit and cleared every late update, so a drag
    /// that is active but was not pressed this frame counts as released.
    /// </summary>
    private bool _stitchWoundClosed = false;
    private float _sqrMaxStitchDist;

    private List<Vector3> _relativeHelperPositions = new List<Vector3>();

    private int _stitchCount = 0;

    private Vector3 _hitPoint;

    public override void internalStart()
	{
		base.internalStart();

		// Blending writes each vertex number taken from the start and target meshes into this
		// object's vertices, so all three counts must match; on mismatch startup logs and returns
		// before the texture, line renderer and helpers are set up.
		if (myMeshFilter.mesh.vertices.Length != startMeshFilter.mesh.vertices.Length || myMeshFilter.mesh.vertices.Length != targetMeshFilter.mesh.vertices.Length)
		{
			Debug.LogError("ERROR vertex count is not equal. Start Mesh " + startMeshFilter.name + " " + startMeshFilter.mesh.vertices.Length + " Target Mesh " + targetMeshFilter.name + " " + targetMeshFilter.mesh.vertices.Length + " My Mesh " + myMeshFilter.name + " " + myMeshFilter.mesh.vertices.Length);
			return;
        }

		MeshCollider collider = myMeshFilter.GetComponent<MeshCollider>();
		// The collider is given this object's own mesh instance, so raycast hits are tested
		// against that mesh.
		collider.sharedMesh = myMeshFilter.mesh;

		_blendVertex = separateBlendMeshVertex(startMeshFilter.mesh, targetMeshFilter.mesh);
		_completedVertexNumber = 0;
		_currentCompletition = 0;

        _operationstage.ShowSelectToolGlow(OperationToolEntries.NEEDLE_THREAD);

        /// paint start
        _meshRenderer = myMeshFilter.gameObject.GetComponent<MeshRenderer>();
        Texture2D meshTexture = _meshRenderer.materials[materialNumber].mainTexture as Texture2D;

        // The material texture is copied into an uncompressed RGBA32 texture without mipmaps and
        // put back on the material, so stitch marks change only this copy and not the shared
        // asset; GetPixels needs the source texture to be readable.
        _cloneMeshTexture = new Texture2D(meshTexture.width, meshTexture.height, TextureFormat.RGBA32, false);
        _cloneMeshTexture.SetPixels(meshTexture.GetPixels());
        _cloneMeshTexture.Apply();

        _meshRenderer.materials[materialNumber].mainTexture = _cloneMeshTexture;

        // Pixel arrays and widths are cached once here and handed to every TextureDraw call in
        // tryStitch.
        _cloneMeshPixels = _cloneMeshTexture.GetPixels();
        _stitchWoundPixels = stitchWoundTexture != null ? stitchWoundTexture.GetPixels() : null;

        _cloneMeshWidth = _cloneMeshTexture != null ? _cloneMeshTexture.width : 0;
        _stitchWoundWidth = stitchWoundTexture != null ? stitchWoundTexture.width : 0;
        //// paint end

        _stitchLine = _operationstage.getLineRenderer();  
        // The drag line takes the mesh's position and rotation because the points later given to
        // it are mesh-local hit points.
        _stitchLine.transform.position = _meshRenderer.transform.position;
        _stitchLine.transform.rotation = _meshRenderer.transform.rotation;
        _stitchLine.startWidth = helperLineWidth;
        _stitchLine.endWidth = helperLineWidth;

        for (int i = 0; i < helperObjects.Length; i++)
        {
            // Helper centres are converted once to mesh-local space; pressInMesh compares
            // mesh-local hit points against these stored values.
            _relativeHelperPositions.Add(myMeshFilter.transform.InverseTransformPoint(helperObjects[i].transform.position));
        }

        updateHelpers();
    }

    public override void internalLateUpdate(float dt)
    {
        // A drag that was active but got no press this frame has just been released; a drag that
        // already failed was handled earlier (bad feedback at its start, or tryStitch when it left
        // the corridor), so it is not stitched again.
        if (_stitchDragingLine && !_stitchIsPressing)
        {
            _stitchDragingLine = false;
            _stitchLine.gameObject.SetActive(false);

            if (!_stitchDragFail)
            {
                tryStitch();
            }                      
        }

        _stitchIsPressing = false;
    }

    public override void checkHit(Vector2 fingerPos, MeshFilter filter, RaycastHit hit)
    {
        // Touching with any other tool counts as a mistake, except when the selected tool is MAX,
        // which is ignored.
        if(_operationstage.getCurrentSelectedTool() != OperationToolEntries.NEEDLE_THREAD)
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
            _stitchIsPressing = true;

            pressInMesh(fingerPos, relativePoint, hit);
        }
    }

    private void pressInMesh(Vector2 fingerPos, Vector3 relativePoint, RaycastHit hit)
    {
        _hitPoint = hit.point;

        // After the wound is complete, touches only update the gizmo hit point.
        if (_completedState)
        {
            return; 
        }

        // First pressed frame of a drag: the start is accepted only inside the corridor around a
        // pair of consecutive helpers.
        if (!_stitchDragingLine)
        {
            _stitchDragingLine = true;

            bool foundHelper = false;

            // For each pair i and i+1, the hit passes if its distance to the closest point on the
            // line between their centres is at most the smaller of the two areaSize values; with
            // sizes 0.05 and 0.03 the limit is 0.03, so a hit 0.02 away passes.
            for (int i = 0; i < helperObjects.Length - 1; i++)
            {
                Vector3 objectCenter = _relativeHelperPositions[i];
                Vector3 nextObjectCenter = _relativeHelperPositions[i + 1];

                float maxRadius = Mathf.Min(helperObjects[i].areaSize, helperObjects[i + 1].areaSize);

                Vector3 pointInLine = Constants.closestPointOnLine(objectCenter, nextObjectCenter, relativePoint);
                Vector3 pointVector = pointInLine - relativePoint;

                if (pointVector.magnitude <= maxRadius)
                {
                    _stitchDragFail = false;
                    _stitchLineStart = relativePoint;
                    _stitchLineEnd = _stitchLineStart;

                    _stitchLine.gameObject.SetActive(true);
                    _stitchLine.SetPosition(0, relativePoint);
                    _stitchLine.SetPosition(1, relativePoint);

                    _stitch2dLineStart = fingerPos;
                    _stitch2dLineEnd = _stitch2dLineStart;
                    _stitch2dLineStartUV = hit.textureCoord;
                    // The 0 to 1 texture coordinate is scaled to texels; on a 512x512 texture, uv
                    // (0.25, 0.5) becomes (128, 256).
                    _stitch2dLineStartUV.x *= _cloneMeshTexture.width;
                    _stitch2dLineStartUV.y *= _cloneMeshTexture.height;
                    _stitch2dLineEndUV = _stitch2dLineStartUV;

                    foundHelper = true;
                     
                    break;
                }
            }

            // A start outside every corridor marks the whole drag failed; _stitchDragingLine stays
            // true, so later frames of this press are ignored until release.
            if (!foundHelper)
            {
                _stitchDragFail = true;
                _operationstage.ShowBadFeedback();
                _operationstage.InflictLifeDamange(); 
            }
        }
        else if (!_stitchDragFail)
        {
            // The visible line follows the finger, but the stored ends below only move while the
            // finger stays inside a corridor, so they always hold the last valid position.
            _stitchLine.SetPosition(1, relativePoint);

            bool foundHelpStillValid = false;

            for (int i = 0; i < helperObjects.Length - 1; i++)
            {
                Vector3 objectCenter = _relativeHelperPositions[i];
                Vector3 nextObjectCenter = _relativeHelperPositions[i + 1];

                float maxRadius = Mathf.Min(helperObjects[i].areaSize, helperObjects[i + 1].areaSize);

                Vector3 pointInLine = Constants.closestPointOnLine(objectCenter, nextObjectCenter, relativePoint);
                Vector3 pointVector = pointInLine - relativePoint;

                if (pointVector.magnitude <= maxRadius)
                {                   
                    _stitch2dLineEnd = fingerPos;
                    _stitch2dLineEndUV = hit.textureCoord;
                    _stitch2dLineEndUV.x *= _cloneMeshTexture.width;
                    _stitch2dLineEndUV.y *= _cloneMeshTexture.height;
                    _stitchLineEnd = relativePoint;
                    foundHelpStillValid = true;

                    break;
                }
            }

            // Leaving the corridor ends the drag at once and stitches with the last valid end;
            // setting the fail flag stops the release in internalLateUpdate from stitching a
            // second time.
            if(!foundHelpStillValid)
            {
                _stitchDragFail = true;

                _stitchLine.gameObject.SetActive(false);

                tryStitch();
            }
        }
    }

    private void tryStitch()
    {
        float t = 0;
        float u = 0;

        bool hasIntersection = false;

        for (int i = 0; i < helperObjects.Length - 1; i++)
        {
            // Helper centres are projected with the current camera at stitch time and compared
            // with the finger's screen-space start and end.
            Vector2 objectCenter = _mainCamera.WorldToScreenPoint(helperObjects[i].transform.position);
            Vector2 nextObjectCenter = _mainCamera.WorldToScreenPoint(helperObjects[i + 1].transform.position);

            // The loop stops at the first helper segment the drag crosses, so only that segment's
            // direction is checked.
            hasIntersection = Constants.hasLineIntersection(objectCenter, nextObjectCenter, _stitch2dLineStart, _stitch2dLineEnd, ref t, ref u);

            if (hasIntersection)
            {
                Vector2 drawLine = _stitch2dLineEnd - _stitch2dLineStart;
                drawLine.Normalize();
                Vector2 helperLineDir = nextObjectCenter - objectCenter;
                helperLineDir.Normalize();

                float dotValue = Vector2.Dot(helperLineDir, drawLine);

                // An absolute dot of 0.95 or more means the drag runs within about 18 degrees of
                // the helper line (either direction), so it follows the wound instead of crossing
                // it and is rejected.
                if (Mathf.Abs(dotValue) >= 0.95f)
                {
                    _operationstage.ShowBadFeedback();
                    _operationstage.InflictLifeDamange();

                    return;
                }

                break;
            }
        }

        // hasIntersection keeps the result of the last segment tested, so it is true here only if
        // the loop broke on a crossing.
        if (!hasIntersection)
        {
            _operationstage.ShowBadFeedback();
            _operationstage.InflictLifeDamange(); 
            return;
        }

        _stitchCount++;

        Color lineColor = new Color(0.27f, 0, 0);

        // Each end stamp gets its own pair of coin flips for the X and Y options of
        // drawTextureInPosColors.
        bool applyRandomX = UnityEngine.Random.Range(-1.0f, 1.0f) > 0 ? true : false;
        bool applyRandomY = UnityEngine.Random.Range(-1.0f, 1.0f) > 0 ? true : false;

        // The wound texture is stamped at both texel ends of the drag, then a line of
        // stitchlineWidth in lineColor joins them.
        TextureDraw.drawTextureInPosColors(_cloneMeshTexture, (int)_stitch2dLineStartUV.x, (int)_stitch2dLineStartUV.y, _cloneMeshPixels, _stitchWoundPixels, _cloneMeshWidth, _stitchWoundWidth, applyRandomX, applyRandomY);

        applyRandomX = UnityEngine.Random.Range(-1.0f, 1.0f) > 0 ? true : false;
        applyRandomY = UnityEngine.Random.Range(-1.0f, 1.0f) > 0 ? true : false;

        TextureDraw.drawTextureInPosColors(_cloneMeshTexture, (int)_stitch2dLineEndUV.x, (int)_stitch2dLineEndUV.y, _cloneMeshPixels, _stitchWoundPixels, _cloneMeshWidth, _stitchWoundWidth, applyRandomX, applyRandomY);

        {
            TextureDraw.DrawAALineWidthColors(_cloneMeshTexture, (int)_stitch2dLineStartUV.x, (int)_stitch2dLineStartUV.y, (int)_stitch2dLineEndUV.x, (int)_stitch2dLineEndUV.y, stitchlineWidth, lineColor, _cloneMeshPixels, _cloneMeshWidth);
        }

        // One Apply uploads all three drawings to the GPU together.
        _cloneMeshTexture.Apply();

        changeMesh(_stitchLineStart, _stitchLineEnd);

        Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ApplyStitch);
    }

    /// <summary>
    /// Pulls vertices near the mesh-local stitch segment toward their target. Weight is 1 within
    /// brushSolidSize and eases to 0 at brushSize; with brushSize 0.1, brushSolidSize 0.03 and
    /// distance 0.065: (0.065 - 0.03) / 0.07 = 0.5, 1 - 0.5 = 0.5, sin(0.25 pi) is about 0.707,
    /// which passes the default 0.7 completion value.
    /// </summary>
    private void changeMesh(Vector3 startline, Vector3 endline)
	{
		bool changed = false;

		for (int i = 0; i < _blendVertex.Count; i++)
		{
			MoveVertex mv = _blendVertex[i];
            Vector3 pointInLine = Constants.closestPointOnLine(startline, endline, mv.startPos);
            float distance = Vector3.Distance(mv.startPos, pointInLine);

            if (distance <= brushSize)
			{
                float deltaValue = 1;

                if (distance > brushSolidSize)
                {
                    distance -= brushSolidSize;

                    deltaValue = 1 - distance / (brushSize - brushSolidSize);
                    deltaValue = Mathf.Sin(deltaValue * Mathf.PI * 0.5f);
                }

                // Weights only increase, so a later stitch farther away never pulls a vertex back
                // toward its start.
                if (deltaValue > mv.deltaValue)
                {
                    // A vertex is counted only on the stitch that first lifts it past the
                    // completion value, so it cannot be counted twice.
                    if(mv.deltaValue < vertexMoveCompletionValue && deltaValue >= vertexMoveCompletionValue)
                    {
						_completedVertexNumber++;
					}

                    mv.deltaValue = deltaValue;
					mv.currentDelta = deltaValue;
					// The vertex is placed along its start-to-target offset in proportion to its
					// weight.
					_meshVertices[mv.vertexNumber] = mv.startPos + mv.deltaPos * mv.currentDelta;
					changed = true;
				}
			}
		}

		if (changed)
		{
			// Completion is the share of blend vertices past the threshold, such as 40 of 100
			// giving 0.4.
			_currentCompletition = _completedVertexNumber / (float)_blendVertex.Count;
			Debug.Log("wound completition: " + (int)(100f * _currentCompletition) + "%");

			// At woundCompletionToFinish every vertex snaps fully to the target shape and the
			// action ends; _completedState makes pressInMesh ignore further touches.
			if (_currentCompletition >= woundCompletionToFinish)
			{
				_completedState = true;
				for (int i = 0; i < _blendVertex.Count; i++)
				{
					_blendVertex[i].deltaValue = 1.0f;
					_blendVertex[i].currentDelta = 1.0f;
					_meshVertices[_blendVertex[i].vertexNumber] = _blendVertex[i].startPos + _blendVertex[i].deltaPos * _blendVertex[i].currentDelta;
				}

                _operationstage.ShowGoodFeedback();

                _woundHelperLogic.deactiveHelper();

                _opActionController.endOpAction();
            }

            updateVisualMesh();
		}

        // Progress is reported relative to the finish value even when nothing moved, so 0.4
        // against a 0.8 finish reports 0.5.
        changeWoundReadyRatio(_currentCompletition / woundCompletionToFinish);
    }

    /// <summary>
    /// Editor gizmo showing the solid and falloff brush radii around the last world-space hit
    /// point.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Color red = Color.red;

        Gizmos.color = red;
        Gizmos.DrawSphere(_hitPoint, brushSolidSize);

        red.a = 0.5f;
        Gizmos.color = red;
        Gizmos.DrawSphere(_hitPoint, brushSize);
    }

    public void updateHelpers()
    {
        // At least two helpers are needed to form one segment of the stitch corridor.
        if (helperObjects.Length < 2)
        {
            GameLog.LogError("not enough helpers to use stitches");
            return;
        }

        RectTransform hudRect = _operationstage.getHudLogic().GetComponent<RectTransform>();

        List<Vector2> helperPositions = new List<Vector2>();

        for (int i = 0; i < helperObjects.Length; i++)
        {
            Vector3 center = helperObjects[i].transform.position;

            // Viewport 0 to 1 coordinates are scaled to the HUD rect size and shifted so the
            // centre is the origin; on a 1920x1080 rect, viewport (0.5, 0.5) becomes (960, 540)
            // and then (0, 0).
            Vector2 helperPos = _mainCamera.WorldToViewportPoint(center);
            helperPos = new Vector2(helperPos.x * hudRect.sizeDelta.x, helperPos.y * hudRect.sizeDelta.y);
            helperPos -= hudRect.sizeDelta * 0.5f; // normalize for center

            helperPositions.Add(helperPos);
        }

        _woundHelperLogic.setStitchPositions(helperPositions, visualHelpersCount);

        _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Stitch);
    }
}
