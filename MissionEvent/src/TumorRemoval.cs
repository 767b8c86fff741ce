/*
 * Runs a three-stage tumor removal on a wound mesh, with TumorState as the stage machine and
 * changeToState moving through it. In RepelCut, scalpel touches mark border vertices as cut, and
 * per-frame easing pulls the tumor, under-tumor and body borders apart. In Remove, forceps drags
 * bend the tumor mesh until the tumor breaks free and is dropped in the tray. In PaintTexture, the
 * under-tumor texture is burned with the laser and then healed with the applicator. startState and
 * endState add and remove the per-stage callbacks on internalUpdate, and they switch which
 * collider is active and which messages the getters return.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TumorRemoval : WoundBase
{
	/// <summary>
	/// The numbered values run in the order the stages happen; None is only the starting value, so
	/// the first changeToState has no previous stage to end.
	/// </summary>
	public enum TumorState
	{
		RepelCut = 0,
		Remove = 1,
		PaintTexture = 2,
		None
	}

	//
	// VFX
	//

	[Serializable]
	public class TumorRemovalVfxEventConfig : VfxEventConfig
	{
		/// <summary>
		/// Matched together with tumorStateToShowVFX by SetVfxForCurrentState; both must equal the
		/// current values for the entry to be chosen.
		/// </summary>
		public TumorState eventToShowVFX; // The eventType that we should show the VFX at
		public PaintTextureState tumorStateToShowVFX; //States that could have VFXs
	}

	[HeaderAttribute("VFX Configuration")]
	public List<TumorRemovalVfxEventConfig> VfxsForStates = new List<TumorRemovalVfxEventConfig>();

	// public such that they can be set by the inspector
	public int matrixShortDivision = 2;
	public int matrixLargeDivision = 4;
	public float healFractionNeeded = 0.8f;
	public MeshFilter tumorMeshFilter;
	/// <summary>
	/// World-space radius around a scalpel hit point; any not-yet-cut border whose realPos lies
	/// within it is marked as cut.
	/// </summary>
	public float distanceToCut = 0.15f;
	/// <summary>
	/// Full displacement, in tumor mesh local units, that a tumor border vertex reaches once its
	/// repel ratio is 1.
	/// </summary>
	public float tumorRepelDistance = 0.015f;
	/// <summary>
	/// Full displacement for under-tumor and body border vertices, which move in the opposite sign
	/// to the tumor borders.
	/// </summary>
	public float bodyRepelDistance = 0.10f;
	/// <summary>
	/// Divisor of the per-frame easing step in updateRepelBorders; larger values make cut borders
	/// settle more slowly.
	/// </summary>
	public float skinElasticity = 10.0f;
	/// <summary>
	/// Divisor for both the tumor following the drag target and the decay of the drag deformation.
	/// </summary>
	public float dragElasticity = 10.0f;
	/// <summary>
	/// Radius, in the tumor's local xy plane, around the grab point within which updateDeformation
	/// moves vertices.
	/// </summary>
	public float dragRadious = 0.1f;
	/// <summary>
	/// Total horizontal drag distance at which the tumor breaks away from the body.
	/// </summary>
	public float dragBreakDistance = 0.1f;
	public Renderer _meshRenderer;
	public MeshCollider baseCollider;
	public MeshCollider tumorCollider;
	public Texture2D burnBrushTexture;
	public Texture2D healBrushTexture;

	//Under tumor Texture 1
	public PaintTextures underTumorTexture;
	public SpecialMessages pickTumorMessage;
	public SpecialMessages dropInTrayMessage;
	public SpecialMessages useLaserMessage;
	public SpecialMessages useAntisepticMessage;

	//The wound MUST have this messages
	[HeaderAttribute("Specific Part Messages")]
	public SpecialMessages cutCorrectToolMessage;
	public SpecialMessages cutWrongToolMessage;
	public SpecialMessages cutMistakeMessage;
	public SpecialMessages cutInactivityMessage;
	public SpecialMessages pickCorrectToolMessage;
	public SpecialMessages pickWrongToolMessage;
	public SpecialMessages pickMistakeMessage;
	public SpecialMessages pickInactivityMessage;
	public SpecialMessages burnCorrectToolMessage;
	public SpecialMessages burnWrongToolMessage;
	public SpecialMessages burnMistakeMessage;
	public SpecialMessages burnInactivityMessage;
	public SpecialMessages healCorrectToolMessage;
	public SpecialMessages healWrongToolMessage;
	public SpecialMessages healMistakeMessage;
	public SpecialMessages healInactivityMessage;

	/// <summary>
	/// Border edges of the tumor mesh, filled by findBorders in internalStart.
	/// </summary>
	private List<MeshEdge> _tumorBorders = new List<MeshEdge>();
	/// <summary>
	/// One border vertex that moves by a 0 to 1 ratio along repelDirection once it has been cut.
	/// </summary>
	private class RepelBorder
	{
		public int vertex;
		public int neighborVertex1;
		public int neighborVertex2;
		/// <summary>
		/// Rest position in mesh local space; the displaced position is always computed from it, so
		/// offsets never build up.
		/// </summary>
		public Vector3 initialPos;
		/// <summary>
		/// World position captured once at start and used only for the scalpel hit distance test.
		/// </summary>
		public Vector3 realPos;
		public Vector3 repelDirection;
		/// <summary>
		/// Eases from 0 toward 1 after the border is cut and snaps to exactly 1 near the end.
		/// </summary>
		public float currentRepelRatio;
		/// <summary>
		/// Set by a scalpel touch and never cleared; only cut borders are moved.
		/// </summary>
		public bool repeled;
	}
	private List<RepelBorder> _tumorRepelBorders = new List<RepelBorder>();
	private Mesh _tumorMesh;
	private Vector3[] _tumorMeshVertices;
	/// <summary>
	/// Rest shape of the tumor captured when Remove starts; updateDeformation offsets from it each
	/// frame.
	/// </summary>
	private Vector3[] _cloneTumorMeshVertices;
	/// <summary>
	/// Number of tumor repel borders, used as the denominator of the cut progress and as the target
	/// count for finishing the cut.
	/// </summary>
	private int _tumorRepelBordersCount;
	/// <summary>
	/// Counts tumor borders whose easing has finished; each border adds one only at the frame it
	/// snaps to 1.
	/// </summary>
	private int _tumorRepelBordersReady;
	private int _tumorRepelBordersCut;

	//Under tumor Texture
	PaintTextureConfig underTumorConfig;	//Tap to desinfect
	private List<MeshEdge> _underTumorBorders = new List<MeshEdge>();
	private List<RepelBorder> _underTumorRepelBorders = new List<RepelBorder>();
	private List<MeshEdge> _bodyBorders = new List<MeshEdge>();
	private List<RepelBorder> _bodyRepelBorders = new List<RepelBorder>();

	// dragging
	private Vector3 _lastDragPoint;
	private Vector3 _startDragMeshPoint;
	private Vector3 _currentDragMeshPoint;
	private Vector3 _dragDesiredPos;
	private Vector3 _startDragRelativePoint;
	private Vector3 _lastDragRelativeDir;
	private Vector3 _dragCurrentPos;
	/// <summary>
	/// Becomes true once the drag distance passes dragBreakDistance; before that the tumor only
	/// deforms in place, and after it the tumor follows the finger.
	/// </summary>
	private bool _dragBreakFromBody;
	/// <summary>
	/// Set by dragPress and cleared at the end of each updateDraging, so a frame without a forceps
	/// hit reads as a release.
	/// </summary>
	private bool _isPressing;
	private bool _isDraging;
	private bool _startedRepelCut;

	private TumorState _currentState = TumorState.None;

	//messages
	private SpecialMessages _correctToolMessage;
	private SpecialMessages _wrongToolMessage;
	private SpecialMessages _mistakeMessage;

	//burn/heal
	private Color[] _burnBrushPixels;
	private Color[] _healBrushPixels;
	private int _burnBrushWidth;
	private int _healBrushWidth;

	public override void internalStart()
	{
		base.internalStart();

		// Triangle data of the whole mesh, three indices per triangle, passed in to build the
		// lookup that pressInMesh checks with hit.triangleIndex.
		int[] submeshesTriangles = _myMesh.triangles;
		int submeshesTrianglesCount = submeshesTriangles.Length / 3;
		getSubmeshTriangleInfo(1, submeshesTriangles, submeshesTrianglesCount);

		//Under tumor Texture View
		Material underTumorMaterial = _meshRenderer.materials[1];
		// Paints onto a copy of the start texture so the shared texture asset is never changed.
		Texture2D underTumorStartPaintable = Instantiate<Texture2D>(underTumorTexture.start);
		underTumorMaterial.mainTexture = underTumorStartPaintable;
		underTumorConfig = new PaintTextureConfig(underTumorMaterial, PaintTextureState.Start,underTumorTexture,underTumorStartPaintable,
			matrixShortDivision, matrixLargeDivision, healFractionNeeded);

		_tumorMesh = tumorMeshFilter.mesh;
		_tumorMeshVertices = _tumorMesh.vertices;
		int[] tumorTriangles = _tumorMesh.triangles;
		findBorders(tumorTriangles, _tumorBorders);
		// The tumor keeps its raw bisector directions, with no centroid correction and no colour
		// filter.
		_tumorRepelBordersCount = findRepelBorders(_tumorBorders, _tumorRepelBorders, _tumorMeshVertices, tumorMeshFilter, false, false);

		//underTumor
		int[] underTumorTriangles = _myMesh.GetTriangles(1);
		findBorders(underTumorTriangles, _underTumorBorders);
		// Under-tumor directions are corrected toward the centroid; with the -1 sign in
		// updateRepelMesh this moves the under-tumor borders away from it.
		findRepelBorders(_underTumorBorders, _underTumorRepelBorders, _meshVertices, _myMeshFilter, false, true);

		//body
		int[] bodyTriangles = _myMesh.GetTriangles(0);
		findBorders(bodyTriangles, _bodyBorders);
		// Only exactly green body vertices become repel borders.
		findRepelBorders(_bodyBorders, _bodyRepelBorders, _meshVertices, _myMeshFilter, true, true);

		_tumorRepelBordersReady = 0;
		_tumorRepelBordersCut = 0;
		changeToState(TumorState.RepelCut);

		// Two progress steps are completed in endState (cut, remove) and two in pressInMesh (burn,
		// heal).
		int steps = 4; //cut, remove, burn, heal
		_operationstage.addSurgeryAction(steps);
		_operationstage.setProgressSteps(steps);

		_burnBrushPixels = burnBrushTexture.GetPixels();
		_healBrushPixels = healBrushTexture.GetPixels();
		_burnBrushWidth = burnBrushTexture.width;
		_healBrushWidth = healBrushTexture.width;
	}

	protected override void internalEnable()
	{
		base.internalEnable();

		// Runs in every stage while enabled; body and under-tumor borders move only after they
		// have been cut.
		internalUpdate += updateRepelMesh;
	}

	protected override void internalDisable()
	{
		base.internalDisable();

		internalUpdate -= updateRepelMesh;
	}

	/// <summary>
	/// Collects each distinct vertex used by the border edges and finds its two border neighbours.
	/// Its repel direction is the bisector of the two edge directions. Example: vertex (0,0) with
	/// neighbours (1,0) and (0,1) gives (1,0)+(0,1), normalised to about (0.707,0.707). Returns the
	/// number of repel borders made.
	/// </summary>
	private int findRepelBorders(List<MeshEdge> borders, List<RepelBorder> repelBorders, Vector3[] meshVertices, MeshFilter meshFilter, bool useColor, bool checkCorrectDir)
	{
		//first find all vertexs that belong to a border
		Dictionary<int, bool> addedVertices = new Dictionary<int, bool>();
		for (int i = 0; i < borders.Count; ++i)
		{
			addedVertices[borders [i].vertex1] = true;
			addedVertices[borders [i].vertex2] = true;
		}

		Color[] colors = meshFilter.mesh.colors;

		//for each vertex create a repel border
		foreach (KeyValuePair<int, bool> vPair in addedVertices)
		{
			int vertex = vPair.Key;
			// Vertex colour filter, used only for the body mesh.
			if (useColor && colors[vertex] != Color.green)
			{
				continue;
			}

			//find the two neighbor vertices along the border
			int n1 = -1;
			int n2 = -1;
			for (int i = 0; i < borders.Count; ++i)
			{
				MeshEdge border = borders [i];
				if (border.vertex1 == vertex)
				{
					// When a vertex has more than two border edges, n2 is overwritten by each
					// later edge, so the last one found wins.
					if (n1 >= 0)
					{
						n2 = border.vertex2;
					}
					else
					{
						n1 = border.vertex2;
					}
				}
				else if (border.vertex2 == vertex)
				{
					if (n1 >= 0)
					{
						n2 = border.vertex1;
					}
					else
					{
						n1 = border.vertex1;
					}
				}
			}

			// A vertex with only one border edge cannot form a bisector and is skipped.
			if (n1 < 0 || n2 < 0)
			{
				GameLog.LogWarning("vertex " + vertex + " doesn't have two borders, ignore");
				continue;
			}

			Vector3 p = meshVertices [vertex];
			Vector3 pn1 = meshVertices [n1];
			Vector3 pn2 = meshVertices [n2];

			// The Vector2 conversion drops z, so the direction lies in the mesh's local xy plane.
			Vector2 borderDir1 = pn1 - p;
			Vector2 borderDir2 = pn2 - p;
			// Opposite edges that are collinear sum to zero here; the check below replaces a zero
			// direction when checkCorrectDir is set.
			Vector2 repelDir = borderDir1.normalized + borderDir2.normalized;

			RepelBorder repelBorder = new RepelBorder();
			repelBorder.vertex = vertex;
			repelBorder.initialPos = meshVertices [vertex];
			repelBorder.realPos = meshFilter.transform.TransformPoint(meshVertices [vertex]);
			repelBorder.repelDirection = repelDir;
			repelBorder.repelDirection.Normalize();
			repelBorder.neighborVertex1 = n1;
			repelBorder.neighborVertex2 = n2;

			repelBorders.Add(repelBorder);
		}

		//let's check if the directiors are pointing at the right direction
		if (checkCorrectDir)
		{
			Vector3 centroid = Vector3.zero;
			for (int i = 0; i < repelBorders.Count; ++i)
			{
				centroid += repelBorders [i].initialPos;
			}
			centroid /= (float)(repelBorders.Count);

			for (int i = 0; i < repelBorders.Count; ++i)
			{
				RepelBorder repelBorder = repelBorders [i];

				Vector3 idealDir = centroid - repelBorder.initialPos;
				if (repelBorder.repelDirection == Vector3.zero || (Vector3.Dot(idealDir, repelBorder.repelDirection) < 0))
				{
					repelBorder.repelDirection = idealDir;
					repelBorder.repelDirection.Normalize();
				}
			}
		}

		return repelBorders.Count;
	}

	/// <summary>
	/// Handles touches during RepelCut and Remove; paint presses go through pressInMesh. Selecting
	/// any tool other than the expected one or OperationToolEntries.MAX counts as a mistake.
	/// </summary>
	public override void checkHit(Vector2 fingerPos, MeshFilter filter, RaycastHit hit)
	{
		base.checkHit(fingerPos, filter, hit);

		switch (_currentState)
		{
			case TumorState.RepelCut:
				if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.SCALPEL)
				{
					if (filter == _myMeshFilter)
					{
						_woundHelperLogic.touchCorrectAction();
						// Under-tumor and body borders near the hit are cut too, but only tumor
						// cuts count toward progress. Example: 10 of 40 tumor borders cut gives a
						// ready ratio of 0.25.
						int newCounter = checkRepelBorders(_tumorRepelBorders, hit.point);
						checkRepelBorders(_underTumorRepelBorders, hit.point);
						checkRepelBorders(_bodyRepelBorders, hit.point);

						if (newCounter > 0)
						{
							_tumorRepelBordersCut += newCounter;
							changeWoundReadyRatio((float)_tumorRepelBordersCut / (float)_tumorRepelBordersCount);
						}
					}
				}
				else if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
				{
					_operationstage.operationMistake(_lastFingerPos);
				}
				break;
		
			case TumorState.Remove:
				if(_operationstage.getCurrentSelectedTool() == OperationToolEntries.FORCEPS)
				{
					// The forceps must hit the tumor mesh; tumorCollider is the collider enabled
					// during Remove.
					if (filter == tumorMeshFilter)
					{
						isWorkingInWound();
						dragPress(hit.point);
					}
				}
				else if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
				{
					_operationstage.operationMistake(_lastFingerPos);
				}
				break;
		}
	}

	/// <summary>
	/// Marks every uncut border within distanceToCut of the hit and returns how many were newly
	/// marked this call.
	/// </summary>
	private int checkRepelBorders (List<RepelBorder> repelBorders, Vector3 hitPos)
	{
		int newCounter = 0;
		for (int i = 0; i < repelBorders.Count; ++i)
		{
			RepelBorder repelBorder = repelBorders [i];
			if (repelBorder.repeled)
			{
				continue;
			}

			Vector3 diff = repelBorder.realPos - hitPos;
			if (diff.magnitude < distanceToCut)
			{
				// The first cut of the stage starts the efficiency timer that updateRepelTumor
				// reads when the cut finishes.
				if(!_startedRepelCut)
				{
					_startedRepelCut = true;
					_efficiencyStartTime = Time.time;
				}

				isWorkingInWound();
				repelBorder.repeled = true;
				newCounter += 1;
			}
		}
		return newCounter;
	}

	private void updateRepelMesh(float dt)
	{
		//move under tumor and body borders
		updateRepelBorders(dt, _underTumorRepelBorders, _meshVertices, bodyRepelDistance, -1.0f);
		updateRepelBorders(dt, _bodyRepelBorders, _meshVertices, bodyRepelDistance, -1.0f);
	}

	/// <summary>
	/// Subscribed only during RepelCut. It switches to Remove once every tumor border has finished
	/// easing, then uploads the moved vertices and recalculates normals and bounds.
	/// </summary>
	private void updateRepelTumor(float dt)
	{
		int counter = updateRepelBorders(dt, _tumorRepelBorders, _tumorMeshVertices, tumorRepelDistance, 1.0f);
		_tumorRepelBordersReady += counter;

		if (_tumorRepelBordersReady >= _tumorRepelBordersCount)
		{
			GameLog.Log("tumor cut ready");
			// endState removes this callback while it is still running; the mesh upload below
			// still runs in this frame.
			changeToState(TumorState.Remove);

			_operationstage.ShowGoodFeedback();
			calculateRepelCutEfficiency(Time.time - _efficiencyStartTime);
		}

		_tumorMesh.vertices = _tumorMeshVertices;
		_tumorMesh.RecalculateNormals();
		_tumorMesh.RecalculateBounds();
	}

	/// <summary>
	/// Eases each cut border toward ratio 1 by (1 - ratio) / skinElasticity * dt * 60, which makes
	/// it independent of frame rate relative to 60 fps. Example: elasticity 10 at 60 fps keeps 0.9
	/// of the gap per frame, so the gap drops below 0.01 after 44 frames. Returns the borders that
	/// reached 1 in this call.
	/// </summary>
	private int updateRepelBorders(float dt, List<RepelBorder> repelBorders, Vector3[] meshVertices, float repelDistance, float dir)
	{
		int counter = 0;
		for (int i = 0; i < repelBorders.Count; ++i)
		{
			RepelBorder repelBorder = repelBorders [i];

			if (repelBorder.repeled)
			{
				if (repelBorder.currentRepelRatio < 1.0f)
				{
					float ratio = repelBorder.currentRepelRatio + (1.0f - repelBorder.currentRepelRatio) / skinElasticity * dt * 60.0f;
					float margin = 1.0f - ratio;
					// Snapping to exactly 1 stops the easing and makes sure each border is counted
					// only once.
					if (margin <= 0.01f)
					{
						repelBorder.currentRepelRatio = 1.0f;
						counter += 1;
					}
					else
					{
						repelBorder.currentRepelRatio = ratio;
					}
				}

				// Writes into the vertex array only; the caller decides when the array is uploaded
				// to a mesh.
				meshVertices [repelBorder.vertex] = repelBorder.initialPos + repelBorder.repelDirection * repelBorder.currentRepelRatio * repelDistance * dir;
			}
		}
		return counter;
	}

	/// <summary>
	/// _currentState is set before startState runs, so SetVfxForCurrentState there looks up the new
	/// stage.
	/// </summary>
	private void changeToState(TumorState state)
	{
		if (_currentState != TumorState.None)
		{
			endState(_currentState);
		}
		_currentState = state;
		startState(_currentState);
	}

	/// <summary>
	/// PaintTexture has no case here; its two progress steps are completed inside pressInMesh.
	/// </summary>
	private void endState(TumorState state)
	{
		cancelWorkingInWound();

		switch (state)
		{
			case TumorState.RepelCut:
				internalUpdate -= updateRepelTumor;

				_operationstage.succeedProgressStep();
				break;

			case TumorState.Remove:
				{
					Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseTumor, false, AudioEventsType.None, false, false);

					internalUpdate -= updateDraging;

					_operationstage.succeedProgressStep();

					_trayHighlight.SetActive(false);
				}
				break;
		}
	}

	/// <summary>
	/// Each stage enables one collider and disables the other, so scalpel and paint hits land on
	/// the base mesh and forceps hits land on the tumor.
	/// </summary>
	private void startState(TumorState state)
	{
		_operationstage.operationChangeState();
		_operationstage.ResetToolGlows();

		SetVfxForCurrentState();

		_operationstage.SetSpecialSFXState(AudioManager.SpecialSFXState.None);

		switch (state)
		{
			case TumorState.RepelCut:
				_inactivityMessage = cutInactivityMessage;
			
				// enable base mesh collider
				baseCollider.enabled = true;
				tumorCollider.enabled = false;

				internalUpdate += updateRepelTumor;

				_operationstage.ShowSelectToolGlow(OperationToolEntries.SCALPEL);

				_correctToolMessage = cutCorrectToolMessage;
				_wrongToolMessage = cutWrongToolMessage;
				_mistakeMessage = cutMistakeMessage;

				_operationstage.SetSpecialSFXState(AudioManager.SpecialSFXState.TumorRemoval);
				break;

			case TumorState.Remove:
				_inactivityMessage = pickInactivityMessage;

				// enable tumor collider, disable base one
				baseCollider.enabled = false;
				tumorCollider.enabled = true;

				_isPressing = false;
				_isDraging = false;
				_dragBreakFromBody = false;
				_dragDesiredPos = tumorMeshFilter.transform.position;
				_dragCurrentPos = _dragDesiredPos;
				// Captures the current tumor mesh vertices as the undeformed rest shape for
				// dragging.
				_cloneTumorMeshVertices = _tumorMesh.vertices;
				internalUpdate += updateDraging;

				_operationstage.ShowSelectToolGlow(OperationToolEntries.FORCEPS);
				_operationstage.showSpecialMessage((int)pickTumorMessage);

				updateDragHelperPositions();
				_woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Drag);

				_correctToolMessage = pickCorrectToolMessage;
				_wrongToolMessage = pickWrongToolMessage;
				_mistakeMessage = pickMistakeMessage;
				break;
				
			case TumorState.PaintTexture:
				_inactivityMessage = burnInactivityMessage;
				
				// enable base collider, disable tumor one
				baseCollider.enabled = true;
				tumorCollider.enabled = false;
				
				_operationstage.ShowSelectToolGlow(OperationToolEntries.LASER);
				_operationstage.showSpecialMessage((int)useLaserMessage);

				//Efficency feedback
				_efficiencyTimer = 0;

				_woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Polyp);
				_correctToolMessage = burnCorrectToolMessage;
				_wrongToolMessage = burnWrongToolMessage;
				_mistakeMessage = burnMistakeMessage;
				break;
		}
	}

	/// <summary>
	/// Called for every forceps hit on the tumor. The first hit records the grab point; later hits
	/// add the horizontal finger movement to the drag target.
	/// </summary>
	private void dragPress(Vector3 spacePoint)
	{
		_isPressing = true;

		if (!_isDraging)
		{
			_lastDragPoint = spacePoint;
			_startDragMeshPoint = spacePoint;
			_currentDragMeshPoint = _startDragMeshPoint;
			_isDraging = true;

			// The grab point is kept in tumor local space so deformation is measured relative to
			// the tumor itself.
			_startDragRelativePoint = tumorMeshFilter.transform.InverseTransformPoint(spacePoint);

			_dragDesiredPos = tumorMeshFilter.transform.position;
			_dragCurrentPos = _dragDesiredPos;
		}
		else
		{
			Vector3 diff = spacePoint - _lastDragPoint;
			_lastDragPoint = spacePoint;
			// Vertical movement is discarded, so the tumor is only dragged across the horizontal
			// plane.
			diff.y = 0.0f;

			_dragDesiredPos += diff;

			_currentDragMeshPoint = spacePoint;

			if (_dragBreakFromBody)
			{
				_trayHighlight.SetActive(true);
			}
		}

		_woundHelperLogic.touchCorrectAction();

		updateDragHelperPositions();
	}

	/// <summary>
	/// Runs during Remove. Before the break, the drag target moves but the tumor stays in place and
	/// deforms toward the finger. After the break, the tumor eases toward the target, and once it
	/// has settled and been released over the tray the stage ends.
	/// </summary>
	private void updateDraging(float dt)
	{
		//calculate dragDiff
		Vector3 dragDiff = _dragDesiredPos - _dragCurrentPos;
		float dragDiffDist = dragDiff.magnitude;

		// Release: a drag that ends with the target off screen is clamped back onto the screen
		// edge at the same depth.
		if (_isDraging && !_isPressing)
		{
			_isDraging = false;

			if (_dragBreakFromBody)
			{
				_trayHighlight.SetActive(false);
			}

			//escape screen
			Vector3 screenOutPoint = _mainCamera.WorldToScreenPoint(_dragDesiredPos);
			if (screenOutPoint.x > Screen.width || screenOutPoint.x < 0 || screenOutPoint.y > Screen.height || screenOutPoint.y < 0)
			{
				screenOutPoint.x = Mathf.Clamp(screenOutPoint.x, 0, Screen.width);
				screenOutPoint.y = Mathf.Clamp(screenOutPoint.y, 0, Screen.height);

				_dragDesiredPos = _mainCamera.ScreenToWorldPoint(new Vector3(screenOutPoint.x, screenOutPoint.y, screenOutPoint.z));
			}
		}

		if (!_dragBreakFromBody)
		{
			if (_isDraging)
			{
				Vector3 currentDragRelativePoint = tumorMeshFilter.transform.InverseTransformPoint(_currentDragMeshPoint);
				_lastDragRelativeDir = currentDragRelativePoint - _startDragRelativePoint;

				// _dragCurrentPos does not move before the break, so this is the total horizontal
				// drag. Example: moves of 0.04 and 0.07 give 0.11, which passes the default 0.1.
				if (dragDiffDist >= dragBreakDistance)
				{
					_dragBreakFromBody = true;
					placeTray();
					_trayAnimator.SetTrigger("EnterTray");

					Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ReleaseTumor, false, AudioEventsType.None, false, false);
					Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit, false, AudioEventsType.None, false, false);

					Vector3 breakPos = tumorMeshFilter.transform.position;
					// Tumor, target and current position are all lifted to 0.1 above the tray
					// container so the tumor moves at tray height.
					breakPos.y = _trayContainerObj.transform.position.y + 0.1f;
					_dragDesiredPos.y = _trayContainerObj.transform.position.y + 0.1f;
					_dragCurrentPos.y = _trayContainerObj.transform.position.y + 0.1f;
					tumorMeshFilter.transform.position = breakPos;

					_operationstage.showSpecialMessage((int)dropInTrayMessage);
					// Restarts the efficiency timer to measure the time from the break to the drop
					// in the tray.
					_efficiencyStartTime = Time.time;
				}
			}
			else
			{
				// With no finger down the deformation relaxes, losing 1/dragElasticity per 60 fps
				// frame (10% with the default 10).
				_lastDragRelativeDir -= _lastDragRelativeDir / dragElasticity * dt * 60.0f;
			}

			updateDeformation(_lastDragRelativeDir);
		}
		else
		{
			//not in tray yet
			if (dragDiffDist > 0.001f)
			{
				Vector3 currentMoveDiff = _dragDesiredPos - _dragCurrentPos;
				// Same easing as the deformation decay: the tumor covers a 1/dragElasticity share
				// of the remaining gap per 60 fps frame.
				Vector3 moveDiff = currentMoveDiff / dragElasticity * dt * 60.0f;
				_dragCurrentPos = _dragCurrentPos + moveDiff;
				tumorMeshFilter.transform.position = _dragCurrentPos;

				Vector3 currentDragRelativePoint = tumorMeshFilter.transform.InverseTransformPoint(_currentDragMeshPoint);
				_lastDragRelativeDir = currentDragRelativePoint - _startDragRelativePoint;

				updateDeformation(_lastDragRelativeDir);
				updateDragHelperPositions();
			}
			else
			{
				_dragCurrentPos = _dragDesiredPos;
				tumorMeshFilter.transform.position = _dragCurrentPos;

				_lastDragRelativeDir -= _lastDragRelativeDir / dragElasticity * dt * 60.0f;

				updateDeformation(_lastDragRelativeDir);

				// The drop counts only after the tumor has settled on its target and the finger
				// has been lifted.
				if (!_isPressing && checkIfOnTray(_dragCurrentPos))
				{
					GameLog.Log("tumor in tray ready");
					_operationstage.ShowGoodFeedback();
					calculatePincerToTrayEfficiency(Time.time - _efficiencyStartTime);
					changeToState(TumorState.PaintTexture);
					// Parented to the tray so it moves with the tray's exit animation.
					tumorMeshFilter.transform.parent = _trayObjTransform;
					_trayAnimator.SetTrigger("ExitTray");

					Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit, false, AudioEventsType.None, false, false);

					changeWoundReadyRatio(1.0f);
				}
			}
		}

		_isPressing = false;

		_tumorMesh.vertices = _tumorMeshVertices;
		_tumorMesh.RecalculateNormals();
		_tumorMesh.RecalculateBounds();
	}

	/// <summary>
	/// Bends vertices within dragRadious of the grab point along the drag direction, computed in
	/// local xy. The falloff 0.5*(1+sin((0.5+r)π)) is 1 at the grab point, 0.5 at half the radius
	/// and 0 at the edge. A zero drag gives zero offset.
	/// </summary>
	private void updateDeformation(Vector3 dragRelativeDir)
	{
		Vector2 originPoint = _startDragRelativePoint;
		Vector2 dragDir = dragRelativeDir;
		float dragLen = dragDir.magnitude;
		dragDir.Normalize();

		for (int i = 0; i < _cloneTumorMeshVertices.Length; ++i)
		{
			Vector2 clonePos = _cloneTumorMeshVertices [i];
			Vector2 cloneOriginDiff = clonePos - originPoint;
			float cloneOriginDist = cloneOriginDiff.magnitude;

			if (cloneOriginDist > dragRadious)
			{
				// Vertices outside the radius are reset to the rest shape, so earlier offsets do
				// not remain.
				_tumorMeshVertices [i] = _cloneTumorMeshVertices [i];
			}
			else
			{
				float ratio = cloneOriginDist / dragRadious;
				float deformation = 0.5f * (1.0f + Mathf.Sin((0.5f + ratio) * Mathf.PI));
				Vector3 deformationDir = deformation * dragLen * dragDir;
				_tumorMeshVertices [i] = _cloneTumorMeshVertices [i] + deformationDir;
			}
		}
	}

	//paintStep
	public override void pressInMesh(Vector3 relativePoint, RaycastHit hit)
	{
		base.pressInMesh(relativePoint, hit);
		if (_currentState != TumorState.PaintTexture)
		{
			return;
		}
		_woundHelperLogic.touchCorrectAction();
		bool changeVfxForThisTap = false;
		if (triangleSubmesh.ContainsKey(hit.triangleIndex))
		{
			switch (underTumorConfig.ptState)
			{
				case PaintTextureState.Start:
					//Only laser
					if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.LASER)
					{
						isWorkingInWound();
						// Adds one frame's time per press, so this timer measures time spent
						// pressing rather than elapsed time.
						_efficiencyTimer += Time.deltaTime;
						Vector2 texturePoint = hit.textureCoord;
						if (checkCompletition(underTumorConfig, texturePoint))
						{
							_inactivityMessage = healInactivityMessage;
							changeVfxForThisTap = true;
							underTumorConfig.resetMatrix();
							underTumorConfig.ptState = PaintTextureState.Burn;
							_operationstage.ShowGoodFeedback();
							// Repaints the whole texture from its centre at full image width so
							// the finished burn look covers the whole area.
							paintTextureColors(underTumorConfig.textureBase, new Vector2(.5f, .5f),
								underTumorConfig.polypTextures.StartPixels, underTumorConfig.polypTextures.BurnPixels,
								underTumorConfig.polypTextures.ImagesWidth, underTumorConfig.polypTextures.ImagesWidth, false, false);
							// Clears the per-pixel paint alphas so the heal stage starts on fresh
							// coverage.
							underTumorConfig.polypTextures.resetPaintAlphas();

							_operationstage.ResetToolGlows();
							_operationstage.ShowSelectToolGlow(OperationToolEntries.APPLICATOR);
							_operationstage.showSpecialMessage((int)useAntisepticMessage);

							_correctToolMessage = healCorrectToolMessage;
							_wrongToolMessage = healWrongToolMessage;
							_mistakeMessage = healMistakeMessage;

							// Called after ptState becomes Burn, so the VFX played for this tap is
							// the one set for (PaintTexture, Burn).
							SetVfxForCurrentState();
							calculateLaserEfficiency(woundSize, _efficiencyTimer);
							_efficiencyTimer = 0;
							cancelWorkingInWound();
							_operationstage.succeedProgressStep();
							_operationstage.operationChangeState();
						}
						else
						{
							// Blends burn pixels under the brush shape at the touched texture
							// coordinate.
							paintTextureWithBrushColors(underTumorConfig.textureBase,
							                            texturePoint,
							                            underTumorConfig.polypTextures.StartPixels,
							                            _burnBrushPixels,
							                            underTumorConfig.polypTextures.BurnPixels,
							                            _burnBrushWidth,
							                            underTumorConfig.polypTextures.ImagesWidth,
							                            underTumorConfig.polypTextures.PaintAlphas);
						}

				
					}
					else if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
					{
						_operationstage.operationMistake(_lastFingerPos);
					}
					break;

				case PaintTextureState.Burn:
					//Only applicator
					if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.APPLICATOR)
					{
						isWorkingInWound();
						_efficiencyTimer += Time.deltaTime;
						Vector2 texturePoint = hit.textureCoord;
						if (checkCompletition(underTumorConfig, texturePoint))
						{
							// SetVfxForCurrentState is not called on this transition, so the VFX
							// played is the one chosen at the laser completion.
							changeVfxForThisTap = true;
							underTumorConfig.resetMatrix();
							underTumorConfig.ptState = PaintTextureState.Heal;
							_operationstage.ShowGoodFeedback();
							paintTextureColors(underTumorConfig.textureBase, new Vector2(.5f, .5f),
								underTumorConfig.polypTextures.StartPixels, underTumorConfig.polypTextures.HealPixels,
								underTumorConfig.polypTextures.ImagesWidth, underTumorConfig.polypTextures.ImagesWidth, false, false);
							underTumorConfig.polypTextures.resetPaintAlphas();

							//Logbook
							Singleton<ProfileManager>.Instance.LocalProfileData.SetToolUsage(4);


							_operationstage.succeedProgressStep();
							// Fourth and last progress step; the wound is reported ready here.
							woundReady();
							calculateAntisepticWoundEfficiency(woundSize, _efficiencyTimer);
							cancelWorkingInWound();
							_operationstage.operationChangeState();
						}
						else
						{
							paintTextureWithBrushColors(underTumorConfig.textureBase,
							                            texturePoint,
							                            underTumorConfig.polypTextures.StartPixels,
							                            _healBrushPixels,
							                            underTumorConfig.polypTextures.HealPixels,
							                            _healBrushWidth,
							                            underTumorConfig.polypTextures.ImagesWidth,
							                            underTumorConfig.polypTextures.PaintAlphas);
						}
					}
					else if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
					{
						_operationstage.operationMistake(_lastFingerPos);
					}
					break;
			}
		}

		if(changeVfxForThisTap)
		{
			//Change VFX TO BE APPLIED
			Singleton<VFXManager>.Instance.PlayWorldVFX(_healedVfxToShowOnCurrentState,hit.transform.position,null,false,true,true);
		}
	}
	/// <summary>
	/// The first entry matching both the stage and the paint state wins; it stays VFXId.Unassigned
	/// when no entry matches.
	/// </summary>
	private void SetVfxForCurrentState()
	{
		_healedVfxToShowOnCurrentState = VFXId.Unassigned;
		for (int i = 0; i < VfxsForStates.Count; i++)
		{
			if (VfxsForStates[i].eventToShowVFX == _currentState && VfxsForStates[i].tumorStateToShowVFX == underTumorConfig.ptState)
			{
				_healedVfxToShowOnCurrentState = VfxsForStates[i].vfxToShow;
				break;
			}
		}
	}

	public override void OnCameraFinishedMovement()
	{
		updateTumorHelperPosition();
		_woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Tumor);
	}

	/// <summary>
	/// Converts the tumor's viewport position (0 to 1) to HUD coordinates centred on the HUD.
	/// Example: HUD 1920x1080 with viewport (0.75,0.5) gives (1440,540) and then (480,0).
	/// </summary>
	private void updateDragHelperPositions()
	{
		RectTransform hudRect = _operationstage.getHudLogic().GetComponent<RectTransform>();

		List<Vector2> positions = new List<Vector2>();

		Vector2 tumorPos = _mainCamera.WorldToViewportPoint(tumorMeshFilter.transform.position);
		tumorPos = new Vector2(tumorPos.x*hudRect.sizeDelta.x, tumorPos.y * hudRect.sizeDelta.y);
		tumorPos = tumorPos - hudRect.sizeDelta * 0.5f;
		positions.Add(tumorPos);

		_woundHelperLogic.setDragPositions(positions);
	}

	/// <summary>
	/// Same conversion as updateDragHelperPositions, passed to the tumor and polyp helpers.
	/// </summary>
	private void updateTumorHelperPosition()
	{
		RectTransform hudRect = _operationstage.getHudLogic().GetComponent<RectTransform>();

		List<Vector2> positions = new List<Vector2>();

		Vector2 tumorPos = _mainCamera.WorldToViewportPoint(tumorMeshFilter.transform.position);
		tumorPos = new Vector2(tumorPos.x*hudRect.sizeDelta.x, tumorPos.y * hudRect.sizeDelta.y);
		tumorPos = tumorPos - hudRect.sizeDelta * 0.5f;
		positions.Add(tumorPos);

		_woundHelperLogic.setTumorPosition(tumorPos);
		_woundHelperLogic.setPolypsPositions(positions);
	}

	public override SpecialMessages getMistakeMessage()
	{
		return _mistakeMessage;
	}

	public override SpecialMessages getWrongToolMessage()
	{
		return _wrongToolMessage;
	}

	/// <summary>
	/// The same per-stage message is returned whatever buttonType is passed.
	/// </summary>
	public override SpecialMessages getCorrectToolMessage(OperationToolEntries buttonType)
	{
		return _correctToolMessage;
	}

	/// <summary>
	/// Shows the instruction for the current step again; RepelCut and the Heal paint state show
	/// nothing.
	/// </summary>
	public override void onEndQte()
	{
		switch (_currentState)
		{
			case TumorState.Remove:
				_operationstage.showSpecialMessage((int)pickTumorMessage);
				break;
			case TumorState.PaintTexture:
				switch (underTumorConfig.ptState)
				{
					case PaintTextureState.Start:
						_operationstage.showSpecialMessage((int)useLaserMessage);
						break;
					case PaintTextureState.Burn:
						_operationstage.showSpecialMessage((int)useAntisepticMessage);
						break;
				}
				break;
		}
	}
}
