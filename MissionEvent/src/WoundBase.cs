/*
 * Base behaviour for a touchable wound mesh. A raycast hit on its own mesh sets a press point, and
 * a per-frame update eases each vertex's depression toward a sine-shaped bowl around that point
 * and offsets the vertices along _upDir. Painting progress is tracked on a coarse boolean grid
 * over the texture, and the covered fraction is reported as the wound's ready ratio. An inactivity
 * timer shows a hint after five idle seconds. Tray placement and on-tray checks use normalized
 * screen coordinates, and tool efficiency scores are configured target values divided by measured
 * ones, clamped to 0..1.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoundBase : InteractiveMeshBase {

	[System.Serializable]
	public class PaintTextures
	{
		public Texture2D start;
		public Texture2D burn;
		public Texture2D heal;
		public Texture2D clean;
		/// <summary>
		/// Fraction of the texture, centred, that counts toward painting progress; for example 0.8
		/// ignores a 0.1 border on each side in UV space.
		/// </summary>
		public float imagePartForUse = 1.0f;
		
		private Color[] _startPixels = null;
		private Color[] _burnPixels = null;
		private Color[] _healPixels = null;
		private Color[] _cleanPixels = null;
		private int _imagesWidth;
		private float[] _paintAlphas;
		
		public Color[] StartPixels{	get{ return _startPixels; } }
		public Color[] BurnPixels	{	get{ return _burnPixels; } }
		public Color[] HealPixels	{	get{ return _healPixels; } }
		public Color[] CleanPixels{	get{ return _cleanPixels; } }
		public int ImagesWidth{	get{ return _imagesWidth; } }
		public float[] PaintAlphas{	get{ return _paintAlphas; } }

		/// <summary>
		/// Caches each texture's pixels once so painting can read arrays instead of textures, and
		/// sizes _paintAlphas to one entry per start pixel.
		/// </summary>
		public void calculateHelpers(){
			_startPixels = start!=null?start.GetPixels():null;
			_burnPixels = burn!=null?burn.GetPixels():null;
			_healPixels = heal!=null?heal.GetPixels():null;
			_cleanPixels = clean!=null?clean.GetPixels():null;
			_imagesWidth = start!=null?start.width:0;
			_paintAlphas = new float[_startPixels.Length];
		}

		public void resetPaintAlphas(){
			System.Array.Clear(_paintAlphas,0,_paintAlphas.Length);
		}
	}

	public enum PaintTextureState {
		Start,
		Burn,
		Heal,
		Clean
	}

	/// <summary>
	/// Per-state paint setup plus the progress grid; each grid cell is counted once, and
	/// healFraction is marked cells over total cells.
	/// </summary>
	public class PaintTextureConfig {
		public Material material;
		public PaintTextureState ptState;
		public PaintTextures polypTextures;
		public float healFraction;
		public float healFractionNeeded;
		public Texture2D textureBase;
		//Para las pintura de forma eficiente en mobile
		public bool[,] ptCheckMatrix;
		public float ptMatrixDivisionX, ptMatrixDivisionY;
		public int ptMatrixSizeX, ptMatrixSizeY;
		public int markSlots;
		public int totalSlots;
		public float startCheckDelta;

		/// <summary>
		/// The larger division count goes to the longer texture side. For example, a 512x256 base
		/// with short 4, large 8 and imagePartForUse 0.8 gives an 8x4 grid, 32 slots, cell size 0.1
		/// by 0.2, and startCheckDelta 0.1.
		/// </summary>
		public PaintTextureConfig(Material mat,PaintTextureState pt,PaintTextures polypT,Texture2D tb,int matrixShortDivision,int matrixLargeDivision,float healNedeed){
			material = mat;
			ptState = pt;
			polypTextures = polypT;
			polypTextures.calculateHelpers();
			textureBase = tb;

			//determine which matrix side it's the width or height
			if(textureBase.width > textureBase.height){
				ptMatrixSizeX = matrixLargeDivision;
				ptMatrixSizeY = matrixShortDivision;
			} else {
				ptMatrixSizeX = matrixShortDivision;
				ptMatrixSizeY = matrixLargeDivision;
			}

			ptMatrixDivisionX = polypTextures.imagePartForUse / ptMatrixSizeX;
			ptMatrixDivisionY = polypTextures.imagePartForUse / ptMatrixSizeY;
			ptCheckMatrix = new bool[ptMatrixSizeX,ptMatrixSizeY];
			startCheckDelta = (1.0f - polypTextures.imagePartForUse)*0.5f;
			markSlots = 0;
			totalSlots = ptMatrixSizeX * ptMatrixSizeY;
			healFraction = 0.0f;
			healFractionNeeded = healNedeed;
		}

		/// <summary>
		/// Clears every cell and the progress, so the same config can be painted again from zero.
		/// </summary>
		public void resetMatrix(){
			for(int i = 0; i < ptMatrixSizeX;i++) {
				for(int j = 0; j < ptMatrixSizeY;j++)
					ptCheckMatrix[i,j] = false; 
			}
			markSlots = 0;
			healFraction = 0.0f;
		}
	}

	protected class ScatterPiece {
		public Transform partTransform;
		public MeshFilter partMeshFilter;
		public MeshCollider partCollider;
		public Vector3 originalPos;
		public Quaternion originalRotation;
		public Vector3 currentPos;
		public bool fixedPart;
		public bool pieceOnTray;
		public bool breakFromBody;
		public Vector3 removeDirection;
		public float removalDistance;
		public float fullRemovalDistance;
		public Vector3 bottonPos;
		public Vector3 topPos;
	}

	protected class MeshEdge {
		public int vertex1;
		public int vertex2;
		public MeshEdge(int v1,int v2){
			vertex1 = v1;
			vertex2 = v2;
		}
	}

	//Depression details
	public CameraDefinitions[] cameras;
	public float 		downDepressionVelocity	=0.1f;
	public float 		upDepressionVelocity	=0.1f;
	public float 		depressionDepth			=0.1f;
	public float 		depressionRadious		=0.1f;
	public TrayController	trayPrefab;
	public float		trayScale				=1.0f;
	public float 		trayCameraDistance 		=1.0f;
	public WoundSize woundSize = WoundSize.Big;

	public bool useDepression = true;

	/// <summary>
	/// Current depression per vertex, indexed like _meshVertices, eased toward the target each
	/// frame.
	/// </summary>
	private float[] _verticesDepression;
	private bool _isDepressing;
	private Vector3 _depressionPoint;
	protected Vector3 _upDir = Vector3.back;
	/// <summary>
	/// Scales depressionDepth without changing the inspector value.
	/// </summary>
	protected float _depressionDepthMultiplier = 1.0f;
	
	protected Camera _mainCamera;
	protected TrayController _trayContainerObj;
	protected Transform _trayObjTransform;
	protected Animator _trayAnimator;
	protected GameObject _trayHighlight;

	protected float _efficiencyStartTime;
	protected float _efficiencyTimer;

	protected Dictionary<int,int> triangleSubmesh = new Dictionary<int,int>();
	private float _sideTrayDistance;

	protected SpecialMessages _inactivityMessage;
	private float _inactivityTime;
	/// <summary>
	/// Seconds without isWorkingInWound before the idle hint appears.
	/// </summary>
	private const float _INACTIVITY_TIMER = 5.0f;
	private bool _workingInWound;

	protected VFXId _healedVfxToShowOnCurrentState;
	protected VFXId _mistakeVfxToShowOnCurrentState;

	public override void internalStart ()
	{
		base.internalStart ();

		// Sized after base.internalStart, so it matches _meshVertices as it stands at that point.
		_verticesDepression = new float[_meshVertices.Length];

		_operationstage.showStartMessage();

		_mainCamera = _operationstage.MainCamera;
		float aspect = (float) _mainCamera.pixelWidth / (float) _mainCamera.pixelHeight;
		// Horizontal margin of the tray zone as a fraction of screen width: 16:9 (1.78) gives
		// 0.22, 16:10 (1.6) gives 0.21, and 4:3 (1.33) keeps 0.12.
		_sideTrayDistance = 0.12f;
		if (aspect >= 1.75f)
		{
			_sideTrayDistance = 0.22f;
		}
		else if (aspect >= 1.58f)
		{
			_sideTrayDistance = 0.21f;
		}
		_workingInWound = false;
	}

	protected override void internalEnable(){
		base.internalEnable();
		// The same useDepression check on disable keeps the subscriptions paired, as long as the
		// flag is not changed while enabled.
		if(useDepression)
			internalUpdate += updateDepression;
		
		internalUpdate += updateInactivityTime;
	}
	protected override void internalDisable(){
		base.internalDisable();
		if(useDepression)
			internalUpdate -= updateDepression;

		internalUpdate -= updateInactivityTime;
	}

	/// <summary>
	/// Adds each vertex's eased depression along _upDir to _meshVertices.
	/// </summary>
	void updateDepression(float dt){
		updateDepressionValues(dt);

		for(int i= 0;i<_meshVertices.Length;i++){
			_meshVertices[i] += _verticesDepression[i] * _upDir;
		}
		// Cleared each frame, so the target depth stays non-zero only while hits keep calling
		// pressInMesh; otherwise the vertices ease back up.
		_isDepressing = false;
	}

	private void updateInactivityTime(float dt){
		if (_workingInWound) {
			_inactivityTime += dt;
			// Clearing _workingInWound makes the hint and sound fire once, until isWorkingInWound
			// restarts the timer.
			if (_inactivityTime >= _INACTIVITY_TIMER) {
				_workingInWound = false;
				_operationstage.showSpecialMessage((int) _inactivityMessage);
				Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.OperationIdle);
			}
		}
	}

	protected void isWorkingInWound(){
		_inactivityTime = 0;
		_workingInWound = true;
	}

	protected void cancelWorkingInWound(){
		_workingInWound = false;
	}

	/// <summary>
	/// Moves each vertex toward its target at a fixed rate without overshooting. For example, going
	/// from 0 toward 0.2 at downDepressionVelocity 0.1 with dt 0.5 gives 0.05.
	/// </summary>
	private void updateDepressionValues(float dt){
		float currentDepression;
		float targetDepression;
		for(int i =0;i< _verticesDepression.Length;i++){
			targetDepression = getWantedDepression(i);
			currentDepression = _verticesDepression[i];
			if(targetDepression != currentDepression){
				// A larger value means deeper, so sinking uses downDepressionVelocity and rising
				// uses upDepressionVelocity.
				if(targetDepression > currentDepression){
					currentDepression += downDepressionVelocity * dt;
					currentDepression = Mathf.Min(targetDepression,currentDepression);
				} else{
					currentDepression -= upDepressionVelocity * dt;
					currentDepression = Mathf.Max(targetDepression,currentDepression);
				}
				_verticesDepression[i] =currentDepression;
			}
		}
	}
	//Calcula la profundidad de presion en el punto i
	private float getWantedDepression(int i){
		// Distance is measured against the rest-pose vertices, so the bowl shape does not drift as
		// vertices move.
		if(_isDepressing){
			float d =(_depressionPoint-_startMeshVertices[i]).magnitude;
			if(d>depressionRadious)return 0.0f;
			float kDist = d/depressionRadious;
			// (1 + sin((0.5 + k)π)) falls smoothly from 2 at the centre (k=0) through 1 at k=0.5
			// to 0 at the radius, so with depth 0.1 and multiplier 1 the centre sinks 0.2.
			float depression = (1.0f+Mathf.Sin((0.5f+kDist)*Mathf.PI))*depressionDepth*_depressionDepthMultiplier;
			return depression;
		}
		return 0.0f;
	}

	public override void checkHit (Vector2 fingerPos,MeshFilter filter,RaycastHit hit){
		if(_myMeshFilter==filter){
			// Converted to the mesh's local space, because the depression compares it with
			// local-space vertex positions.
			Vector3 relativePoint = filter.transform.InverseTransformPoint (hit.point) ;
			pressInMesh(relativePoint,hit);
		}
	}

	public virtual void pressInMesh(Vector3 relativePoint,RaycastHit hit){
		_depressionPoint = relativePoint;
		_isDepressing = true;
		_operationstage.PlaySfxForActiveTool();
	}

	/// <summary>
	/// Outside a QTE, ends the action through the action controller if one is set, or else through
	/// the stage. The helper and the inactivity timer are stopped in every case.
	/// </summary>
	protected void woundReady(){
		if (!_operationstage.IsOnQte) {
			_operationstage.showEndMessage();
			if (_opActionController != null) {
				_opActionController.endOpAction();
			} else {
				_operationstage.woundReady ();
			}
		}
		_woundHelperLogic.deactiveHelper();
		cancelWorkingInWound();
	}

	/// <summary>
	/// Maps each triangle of this submesh to its index among the first trianglesCount triangles. A
	/// match needs the same three indices in the same order, and Dictionary.Add throws if that
	/// index is already mapped.
	/// </summary>
	protected void getSubmeshTriangleInfo(int submesh,int[] triangles,int trianglesCount){
		int[] subTriangles = _myMesh.GetTriangles (submesh);
		int sizeSubTriangles = subTriangles.Length/3;
		for (int j = 0; j < sizeSubTriangles; j++) {
			//cuando enontramos el triangulo lo guardamos en el diccionario y rompemos el bucle
			for(int i = 0; i < trianglesCount; i++)
				if(subTriangles[3*j] == triangles[3*i] && subTriangles[3*j+1]==triangles[3*i+1] && subTriangles[3*j+2] == triangles[3*i+2] ){
					triangleSubmesh.Add(i,submesh);
					break;
				}
		}
	}

	/// <summary>
	/// An edge used by exactly one triangle is a border. Edges are stored with the lower index
	/// first, so (a,b) and (b,a) compare equal.
	/// </summary>
	protected void findBorders(int[] triangles,List<MeshEdge> borders){
		int sizeTri = triangles.Length / 3;

		List<MeshEdge> edges = new List<MeshEdge> ();
		for (int i = 0; i < sizeTri; i++) {
			int a = triangles[3*i];
			int b = triangles[3*i+1];
			int c = triangles[3*i+2];

			edges.Add(a>=b?new MeshEdge(b,a):new MeshEdge(a,b));
			edges.Add(a>=c?new MeshEdge(c,a):new MeshEdge(a,c));
			edges.Add(b>=c?new MeshEdge(c,b):new MeshEdge(b,c));
		}

		//filtramos los que son repetidos, igual para cada triangulo tenemos 3,  los bordes se comparte para los otros 2
		for (int i = 0; i < edges.Count; i++) {
			// Any later copy is nulled and this edge is dropped too. For triangles (0,1,2) and
			// (2,1,3), the shared (1,2) goes and (0,1), (0,2), (2,3), (1,3) remain.
			bool repeated = false;
			MeshEdge e = edges [i];
			if(e==null)
				continue;
			for (int j = i+1; j < edges.Count; j++) {
				MeshEdge e2 = edges[j];
				if(e2!=null &&
				e.vertex1 == e2.vertex1 && e.vertex2 == e2.vertex2){
						repeated = true;
						edges[j] = null;
				}
			}
			if(!repeated)
				borders.Add (e);
		}
	}

	/// <summary>
	/// Returns true only on the call that pushes healFraction to healFractionNeeded, and reports
	/// progress as healFraction over healFractionNeeded.
	/// </summary>
	protected bool checkCompletition(PaintTextureConfig currentPt,Vector2 texCoord){
		texCoord.x = texCoord.x - currentPt.startCheckDelta;
		texCoord.y = texCoord.y - currentPt.startCheckDelta;

		// UVs outside the counted central area return false without reporting progress.
		if (texCoord.x < 0 || texCoord.x >currentPt.polypTextures.imagePartForUse ||
		    texCoord.y < 0 || texCoord.y >currentPt.polypTextures.imagePartForUse) {
				return false;
		}
		// With delta 0.1 and cells of 0.1 by 0.2, UV (0.35, 0.5) shifts to (0.25, 0.4), which is
		// cell (2, 2).
		int x = (int)(texCoord.x / currentPt.ptMatrixDivisionX);
		int y = (int)(texCoord.y / currentPt.ptMatrixDivisionY);
		// The bounds check covers a UV exactly on the far edge, which would index one past the
		// grid.
		if(currentPt.healFraction<currentPt.healFractionNeeded &&  x < currentPt.ptMatrixSizeX && y < currentPt.ptMatrixSizeY && !currentPt.ptCheckMatrix[x,y]){
			currentPt.ptCheckMatrix[x,y] = true;
			currentPt.markSlots++;
			currentPt.healFraction = (float)currentPt.markSlots / (float)currentPt.totalSlots;
			if(currentPt.healFraction>=currentPt.healFractionNeeded){
				//Lo marcamos como terminado
				changeWoundReadyRatio(1.0f);
				return true;
			}
		}
		changeWoundReadyRatio(currentPt.healFraction/currentPt.healFractionNeeded);
		return false;
	}

	public override void onRelease ()
	{
		Singleton<VFXManager>.Instance.StopVFX (_operationstage.GetVFXForCurrentTool ());
		_operationstage.StopSfxForActiveTool ();
	}

	protected void placeTray(){
		// Screen point at top-centre of the view, trayCameraDistance in front of the camera; the
		// tray is parented here and faces the same way as the camera.
		Vector3 pos = _mainCamera.ScreenToWorldPoint(new Vector3(_mainCamera.pixelWidth*0.5f,_mainCamera.pixelHeight,trayCameraDistance));
		_trayContainerObj = Instantiate(trayPrefab);
		_trayContainerObj.transform.parent = transform;
		_trayContainerObj.transform.position = pos;
		_trayContainerObj.transform.localScale = Vector3.one * trayScale;
		_trayContainerObj.transform.rotation = _mainCamera.transform.rotation;
		_trayAnimator = _trayContainerObj.GetComponent<Animator>();
		_trayObjTransform = _trayContainerObj.GetComponentInChildren<MeshRenderer>().transform;
		_trayHighlight = _trayContainerObj.TrayHighlight;
	}

	protected bool checkIfOnTray(Vector3 pos){
		// Normalized so the tray zone does not depend on resolution.
		Vector2 screenPos = _mainCamera.WorldToScreenPoint (pos);
		screenPos.x /= _mainCamera.pixelWidth;
		screenPos.y /= _mainCamera.pixelHeight;
		// The top 23% of the screen, inside the side margins; with a margin of 0.22, x must lie
		// between 0.22 and 0.78.
		if (screenPos.y >= 0.77f  && screenPos.x >= _sideTrayDistance && screenPos.x <= (1.0f - _sideTrayDistance)) {
			return true;
		}
		return false;
	}

	protected ScatterPiece createScatterPiece(GameObject piece){
		ScatterPiece tempPiece = new ScatterPiece ();
		tempPiece.partTransform = piece.transform;
		tempPiece.partMeshFilter = piece.GetComponent<MeshFilter> ();
		tempPiece.partCollider = piece.GetComponent<MeshCollider> ();
		tempPiece.originalPos = piece.transform.position;
		tempPiece.originalRotation = piece.transform.rotation;
		tempPiece.currentPos = tempPiece.originalPos;
		tempPiece.fixedPart = false;
		tempPiece.pieceOnTray = false;
		tempPiece.breakFromBody = false;
		tempPiece.removalDistance = 0.0f;
		tempPiece.fullRemovalDistance = 0.0f;
		tempPiece.removeDirection = Vector3.up;
		return tempPiece;
	}

	/// <summary>
	/// Score is the configured time over the measured time, clamped to 0..1. With a target of 4 s,
	/// 8 s scores 0.5 and 3 s scores 1. For any size other than the two cases, timeMax stays 0 and
	/// the score is 0.
	/// </summary>
	protected void calculateCutEfficiency(WoundSize woundSize,float finalTime){
		float timeMax = 0;

		switch(woundSize){
		case WoundSize.Small: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.ScarpelSmallCut]; break;
		case WoundSize.Big: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.ScarpelBigCut]; break;
		}

		_operationstage.addToolEfficiency(Mathf.Clamp01(timeMax/finalTime));
	}

	protected void calculateRepelCutEfficiency(float finalTime){
		float timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.ScarpelRepelCut];
		
		_operationstage.addToolEfficiency(Mathf.Clamp01(timeMax/finalTime));
	}

	protected void calculateLaserEfficiency(WoundSize woundSize,float finalTime){
		float timeMax = 0;

		switch(woundSize){
		case WoundSize.Small: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.LaserSmallWound]; break;
		case WoundSize.Big: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.LaserBigWound]; break;
		}

		_operationstage.addToolEfficiency(Mathf.Clamp01(timeMax/finalTime));
	}

	protected void calculateAntisepticWoundEfficiency(WoundSize woundSize,float finalTime){
		float timeMax = 0;
		
		switch(woundSize){
		case WoundSize.Small: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.AntisepticSmallWound]; break;
		case WoundSize.Big: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.AntisepticBigWound]; break;
		}
		
		_operationstage.addToolEfficiency(Mathf.Clamp01(timeMax/finalTime));
	}

	protected void calculateAntisepticCutEfficiency(WoundSize woundSize,float finalTime){
		float timeMax = 0;
		
		switch(woundSize){
		case WoundSize.Small: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.AntisepticSmallCut]; break;
		case WoundSize.Big: timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.AntisepticBigCut]; break;
		}
		
		_operationstage.addToolEfficiency(Mathf.Clamp01(timeMax/finalTime));
	}

	/// <summary>
	/// Unlike the time scores, this divides the configured stitch count by the stitches used, so 6
	/// over 8 scores 0.75.
	/// </summary>
	protected void calculateStitchEfficiency(WoundSize woundSize,int amount){
		float stitchEfficiency = 0;
		
		switch(woundSize){
		case WoundSize.Small: stitchEfficiency = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.StitchSmallCut]; break;
		case WoundSize.Big: stitchEfficiency = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.StitchBigCut]; break;
		}
		
		_operationstage.addToolEfficiency(Mathf.Clamp01( stitchEfficiency / amount ));
	}

	protected void calculatePincerToTrayEfficiency(float finalTime){
		float timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.PincerMoveToTray];
		
		_operationstage.addToolEfficiency(Mathf.Clamp01(timeMax/finalTime));
	}

	protected void calculatePincerFromTrayEfficiency(float finalTime){
		float timeMax = Singleton<DataManager>.Instance.EfficiencyConfigurationData[EfficiencyTypes.PincerMoveFromTray];
		
		_operationstage.addToolEfficiency(Mathf.Clamp01(timeMax/finalTime));
	}

	[System.Serializable]
	public class VfxEventConfig{
		public VFXId vfxToShow;
		public bool shownOnStateHealed;
		public bool shownOnStateMistake;
	}

	public virtual void OnCameraFinishedMovement(){
	}

	public void showToolTutorial()
	{
		_woundHelperLogic.showTutorial();
	}

	public virtual void onEndQte()
	{
	}
}
