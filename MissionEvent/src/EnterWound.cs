/*
 * Runs a wound through an ordered list of steps from woundStatesDef, driven by touches on one
 * submesh. At start it clones the material texture, takes the wound's ends from the yellow and red
 * vertex colours, and collects the green and blue vertices as two walls sorted by distance along
 * the wound. pressInMesh sends each touch to cutPress, antisepticPress or stitchPress, depending
 * on the current step and the selected tool. Each handler records progress, paints the clone
 * texture and calls changeToNextState once its goal is met. While enabled, updateCut pushes the
 * wall vertices apart every update using the profile from getcenterDelta. OnCameraFinishedMovement
 * fills the screen positions that tryStitch tests strands against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnterWound : WoundBase
{
  /// <summary>
  /// The steps a wound can pass through; their order comes from woundStatesDef, and None gives no
  /// wall opening in getcenterDelta.
  /// </summary>
  public enum EnterWoundState { Antiseptic, Cut, Stitch, RemoveGlass, None };

  /// <summary>
  /// Configuration for one step: which state runs, plus the message ids that startState shows or
  /// copies into the fields returned by the tool feedback overrides.
  /// </summary>
  [Serializable]
  public class StatePartDef
  {
    public EnterWoundState state;

    public SpecialMessages message; // Tip to the beggining of every wound

    public SpecialMessages correctToolMessage; // tip when correct tool chosen and is wrong time
    public SpecialMessages wrongToolMessage; // tip when wrong tool selected and it's right time
    public SpecialMessages mistakeMessage; // Tip when you correct tool selected and it's right time but it is not near enought to you current prosseced point
    public SpecialMessages inactivityMessage; // Tip when nothing i mean no tool was selected
  }

  /// <summary>
  /// Index of the renderer material whose main texture is cloned and painted; it is also passed to
  /// getSubmeshTriangleInfo.
  /// </summary>
  public int materialNumber;
  public Renderer _meshRenderer;
  /// <summary>
  /// Ordered steps; index 0 also decides the starting texture in internalStart and the first helper
  /// shown in OnCameraFinishedMovement.
  /// </summary>
  public StatePartDef[] woundStatesDef;

  [Header("VFX Configuration")]
  public List<EnterWoundVfxEventConfig> VfxsForStates = new List<EnterWoundVfxEventConfig>();

  /// <summary>
  /// Divides the opened length in getcenterDelta, so a larger value gives a narrower wound: with
  /// 0.4 opened and 4, the peak wall offset is 2 * 0.4 / 4 = 0.2.
  /// </summary>
  public float cutFactor = 4.0f;
  /// <summary>
  /// Divisor of the easing speed in updateCutWallPoints: at 60 updates per second with 10, each
  /// update closes a tenth of the gap to the target offset.
  /// </summary>
  public float skinElasticity = 10.0f;
  /// <summary>
  /// Radius in mesh-local x/y within which a touch can start a cut at either end or keep cutting
  /// from the current cut position.
  /// </summary>
  public float distanceToCut = 0.1f;
  /// <summary>
  /// Maximum distance from the wound line for antiseptic touches; also the margin added around the
  /// wound when sizing the coverage grid.
  /// </summary>
  public float distanceForAntiseptic = 0.15f;
  /// <summary>
  /// Required fraction of grid cells; with the default 4x2 grid and 0.9, all 8 cells are needed,
  /// since 7/8 is 0.875.
  /// </summary>
  public float antisepticNeededCompletition = 0.9f;
  /// <summary>
  /// Gap segments of this length or shorter count as closed during stitching.
  /// </summary>
  public float stitchCloseDistance = 0.1f;

  // Stitch Options
  public float maxStitchDist = 0.1f;
  public float helperLineWidth = 0.005f;

  // Woundstates Textures
  public Texture2D cutWoundTexture;
  public Texture2D cutBrushTexture;
  public Texture2D bodyAntisepticTexture;
  public Texture2D antisepticBrushTexture;
  public Texture2D stitchWoundTexture;
  public Texture2D cutWoundOpenTexture;
  public Texture2D cutHealedTexture;

  /// <summary>
  /// Previous, current and next steps; next is null on the last step, which makes changeToNextState
  /// call woundReady.
  /// </summary>
  protected StatePartDef _lastWoundStateDef = null;
  protected StatePartDef _currentWoundStateDef = null;
  protected StatePartDef _nextWoundStateDef = null;
  /// <summary>
  /// Index of the current step in woundStatesDef, incremented by changeToNextState.
  /// </summary>
  int _currentStateIndex = 0;

  /// <summary>
  /// Runtime copy assigned to the material; every brush stroke and stitch is drawn into it.
  /// </summary>
  Texture2D _cloneMeshTexture;
  /// <summary>
  /// The material's texture as found at start; it is cloned when no open-wound texture applies.
  /// </summary>
  Texture2D _meshTexture;
  /// <summary>
  /// Colour source for antiseptic painting: bodyAntisepticTexture, or the healed clone when the
  /// previous step was Stitch.
  /// </summary>
  Texture2D _antisepticTexture;
  /// <summary>
  /// Copy of cutHealedTexture that receives the same stitch drawings as the mesh clone, so a later
  /// antiseptic step paints over a stitched look.
  /// </summary>
  Texture2D _cloneHealTexture;
  
  /// <summary>
  /// Mesh-local positions of the yellow (start) and red (end) marker vertices; if several vertices
  /// share a colour, the last one found wins.
  /// </summary>
  Vector3 _woundStartPos;
  Vector3 _woundEndPos;

  /// <summary>
  /// Screen projections of the wound ends, set in OnCameraFinishedMovement; tryStitch compares the
  /// normalized direction against each strand.
  /// </summary>
  Vector2 _woundCameraStartPos;
  Vector2 _woundCameraEndPos;
  Vector2 _woundCameraDirection;

  /// <summary>
  /// Wall vertices from the green (right) and blue (left) colours, sorted by distanceStart; only
  /// the right wall is tested for strand crossings.
  /// </summary>
  List<WoundVertex> _pointsRightWall = new List<WoundVertex>();
  List<WoundVertex> _pointsLeftWall = new List<WoundVertex>();

  /// <summary>
  /// Normalized start-to-end direction in mesh space.
  /// </summary>
  Vector3 _woundDirection;

  /// <summary>
  /// Normalized x/y projection of the wound and the rotation from +x onto it; the inverse rotation
  /// maps antiseptic touches into a wound-aligned frame.
  /// </summary>
  Vector2 _wound2dDirection;
  Quaternion _wound2dDirTransform;
  protected float _woundTotalLength = 0.0f;
  /// <summary>
  /// Sideways axis, the cross product of _upDir and the wound direction; the walls move along it in
  /// opposite directions.
  /// </summary>
  Vector3 _woundHorizontaldirection;
  /// <summary>
  /// Furthest point on the wound line the scalpel has reached, measured from _cutStartPos.
  /// </summary>
  Vector3 _woundCurrentCutPosition;

  /// <summary>
  /// Opened length: it grows during Cut and is set to the full length when Stitch starts, since
  /// getcenterDelta and updateCutWallPoints both scale by it.
  /// </summary>
  protected float _woundCurrentLength = 0.0f;
  /// <summary>
  /// When set, the next updateCut snaps the walls straight to their target offsets; updateCut
  /// clears it afterwards.
  /// </summary>
  protected bool _woundStartOpen = false;
  int _cutDirection = 0; // 0-No Direction Yet, 1 - From Start of wound, -1 - From End of Wound
  /// <summary>
  /// The end the cut began from; progress is measured from here.
  /// </summary>
  Vector3 _cutStartPos;

  /// <summary>
  /// Copies of cutFactor and skinElasticity taken at each state start.
  /// </summary>
  protected float _internalCutFactor = 0.0f;
  protected float _internalSkinElasticity = 0.0f;

  /// <summary>
  /// Antiseptic coverage grid laid over the wound and its margin: the cells already touched, the
  /// total cell count, the fraction done, the touched count and the cell size on each axis.
  /// </summary>
  bool[,] _antisepticCheckMatrix;
  int _antisepticMatrixSlots;
  float _antisepticReadyfraction = 0.0f;
  int _antisepticMatrixReadySlots;
  float _antisepticGridSizeX;
  float _antisepticGridSizeY;
  /// <summary>
  /// Number of grid cells along and across the wound.
  /// </summary>
  public int antisepticMatrixSizeX = 4;
  public int antisepticMatrixSizeY = 2;
  /// <summary>
  /// Minimum length in texture pixels of a strand on each side of where it crosses the wall.
  /// </summary>
  public int minStitchUVSideLength = 6;
  public int stitchlineWidth = 2;

  /// <summary>
  /// Drag state for one strand: a drag is in progress, the drag is already rejected and ignored
  /// until release, and a press arrived since the last updateStitch.
  /// </summary>
  bool _stitchDragingLine = false;
  bool _stitchDragFail = false;
  bool _stitchIsPressing = false;
  /// <summary>
  /// Ends of the current strand in screen space, texture pixels and mesh-local space.
  /// </summary>
  Vector2 _stitch2dLineStart;
  Vector2 _stitch2dLineEnd;
  Vector2 _stitch2dLineStartUV;
  Vector2 _stitch2dLineEndUV;
  Vector3 _stitchLineStart;
  Vector3 _stitchLineEnd;
  /// <summary>
  /// Set once every gap has closed, so checkCloseWound stops being called from getcenterDelta.
  /// </summary>
  bool _stitchWoundClosed = false;
  float _sqrMaxStitchDist;
  LineRenderer _stitchLine;
  /// <summary>
  /// Accepted stitches, passed to calculateStitchEfficiency.
  /// </summary>
  int _stitchCount = 0;
  int _stitchPointsCount = 0;
  /// <summary>
  /// Open gap segments ordered by pointPos; each covers pointPos to pointPos + length along the
  /// wound.
  /// </summary>
  List<StitchPoint> _stitchPoints = new List<StitchPoint>();

  SpecialMessages _correctToolMessage;
  SpecialMessages _wrongToolMessage;
  SpecialMessages _mistakeMessage;

  IComparer<WoundVertex> _woundComparer = new WoundVertexOrderingClass();

  /// <summary>
  /// CPU copies of the pixels; _cloneMeshPixels is written by painting and re-read from the clone
  /// at each state start.
  /// </summary>
  Color[] _cloneMeshPixels;
  Color[] _cutBrushPixels;
  Color[] _cutWoundPixels;
  Color[] _antisepticBrushPixels;
  Color[] _antisepticPixels;
  Color[] _stitchWoundPixels;
  Color[] _cloneHealPixels;

  int _cutBrushWidth;
  int _antisepticBrushWidth;
  int _cloneMeshWidth;
  int _stitchWoundWidth;
  
  /// <summary>
  /// Per-pixel brush alpha for paintTextureWithBrushColors, one entry per clone pixel, cleared at
  /// each state start.
  /// </summary>
  float[] _paintAlphas;

  /// <summary>
  /// base.internalStart runs after the step-count check and before any of the inherited mesh data
  /// (_myMesh, _meshVertices, _upDir) is read below.
  /// </summary>
  public override void internalStart()
  {
    if (woundStatesDef.Length == 0)
    {
      GameLog.Log("Don't have any states to run the operation");
    }

    base.internalStart();

    _meshTexture = _meshRenderer.materials[materialNumber].mainTexture as Texture2D;
    // If the first step is Stitch or RemoveGlass and an open-wound texture exists, the clone
    // starts from it so the wound already looks cut. Otherwise the clone copies the material
    // texture. Either way, the material now shows the clone.
    if ((woundStatesDef[0].state == EnterWoundState.Stitch || woundStatesDef[0].state == EnterWoundState.RemoveGlass) && cutWoundOpenTexture != null)
    {
      _cloneMeshTexture = Instantiate(cutWoundOpenTexture);
      _meshRenderer.materials[materialNumber].mainTexture = _cloneMeshTexture;
    }
    else
    {
      
      _cloneMeshTexture = Instantiate(_meshTexture);
      _meshRenderer.materials[materialNumber].mainTexture = _cloneMeshTexture;
    }

    // Apply uploads the fresh clone before its mip 0 pixels are cached for painting.
    _cloneMeshTexture.Apply();
    _cloneMeshPixels = _cloneMeshTexture.GetPixels(0);
    _cutBrushPixels = cutBrushTexture != null ? cutBrushTexture.GetPixels(0) : null;
    _cutWoundPixels = cutWoundTexture != null ? cutWoundTexture.GetPixels(0) : null;
    _antisepticBrushPixels = antisepticBrushTexture != null ? antisepticBrushTexture.GetPixels(0) : null;
    _stitchWoundPixels = stitchWoundTexture != null ? stitchWoundTexture.GetPixels(0) : null;

    _cutBrushWidth = cutBrushTexture != null ? cutBrushTexture.width : 0;
    _antisepticBrushWidth = antisepticBrushTexture != null ? antisepticBrushTexture.width : 0;
    _cloneMeshWidth = _cloneMeshTexture != null ? _cloneMeshTexture.width : 0;
    _stitchWoundWidth = stitchWoundTexture != null ? stitchWoundTexture.width : 0;

    _paintAlphas = new float[_cloneMeshPixels.Length];

    int[] newTriangles = _myMesh.triangles;
    // The index array holds three entries per triangle, so 300 indices give 100 triangles.
    int trisLength = newTriangles.Length / 3;

    getSubmeshTriangleInfo(materialNumber, newTriangles, trisLength);

    Color[] vertexColors = _myMesh.colors;
    Color referenceColorVertex = new Color(1.0f, 1.0f, 0.0f);

    for (int i = 0; i < _myMesh.vertexCount; ++i)
    {
      if (vertexColors[i] == referenceColorVertex)
      {
        _woundStartPos = (_meshVertices[i]);
        continue;
      }

      if (vertexColors[i] == Color.red)
      {
        _woundEndPos = (_meshVertices[i]);
        continue;
      }
    }

    // The length and the 2D direction are taken before normalizing, so both use the unnormalized
    // vector.
    _woundDirection = (_woundEndPos - _woundStartPos);
    _woundTotalLength = _woundDirection.magnitude;

    _wound2dDirection = new Vector2(_woundDirection.x, _woundDirection.y);

    _woundDirection.Normalize();

    for (int i = 0; i < _myMesh.vertexCount; ++i)
    {
      if (vertexColors[i] == Color.green)
      {
        // distanceStart is the distance from the start to the vertex's projection on the wound
        // line; with start (0,0,0), end (1,0,0) and vertex (0.3,0.05,0) it is 0.3.
        Vector3 closestPoint = Constants.closestPointOnLine(_woundStartPos, _woundEndPos, _meshVertices[i]);
        Vector3 lineClosestPoint = closestPoint - _woundStartPos;
        float distance = lineClosestPoint.magnitude;
        WoundVertex wp = new WoundVertex();
        wp.vertexNumber = i;
        wp.distanceStart = distance;
        wp.currentDelta = 0.0f;
        wp.initialPosition = _meshVertices[i];
        _pointsRightWall.Add(wp);
        continue;
      }

      if (vertexColors[i] == Color.blue)
      {
        Vector3 closestPoint = Constants.closestPointOnLine(_woundStartPos, _woundEndPos, _meshVertices[i]);
        Vector3 lineClosestPoint = closestPoint - _woundStartPos;
        float distance = lineClosestPoint.magnitude;
        WoundVertex wp = new WoundVertex();
        wp.vertexNumber = i;
        wp.distanceStart = distance;
        wp.currentDelta = 0.0f;
        wp.initialPosition = _meshVertices[i];
        _pointsLeftWall.Add(wp);
        continue;
      }
    }

    // Sorting lets tryStitch treat consecutive right-wall vertices as the segments of a polyline
    // along the wound.
    _pointsRightWall.Sort(_woundComparer);
    _pointsLeftWall.Sort(_woundComparer);

    _woundHorizontaldirection = Vector3.Cross(_upDir, _woundDirection);
    _woundHorizontaldirection.Normalize();

    _woundCurrentCutPosition = _woundStartPos;

    // The wound length in the x/y plane, read before _wound2dDirection is normalized.
    float rightWoundSize = _wound2dDirection.magnitude;

    _wound2dDirection.Normalize();
    _wound2dDirTransform = Quaternion.FromToRotation(Vector2.right, _wound2dDirection);

    // The grid covers the x/y length plus the margin at both ends, and twice the margin across.
    // With length 0.5 and margin 0.15 that is 0.8 by 0.3, so each cell of a 4x2 grid is 0.2 by
    // 0.15.
    Vector2 antisepticMatrixSize = new Vector2(rightWoundSize + distanceForAntiseptic * 2.0f, distanceForAntiseptic * 2.0f);
    _antisepticGridSizeX = antisepticMatrixSize.x / antisepticMatrixSizeX;
    _antisepticGridSizeY = antisepticMatrixSize.y / antisepticMatrixSizeY;
    _antisepticCheckMatrix = new bool[antisepticMatrixSizeX, antisepticMatrixSizeY];
    _antisepticMatrixSlots = antisepticMatrixSizeX * antisepticMatrixSizeY;
    _antisepticMatrixReadySlots = 0;
    _sqrMaxStitchDist = maxStitchDist * maxStitchDist;
    _currentStateIndex = 0;
    _currentWoundStateDef = woundStatesDef[_currentStateIndex];

    // With a single step, _nextWoundStateDef stays null and finishing that step ends the wound.
    if (_currentStateIndex + 1 < woundStatesDef.Length)
    {
      _nextWoundStateDef = woundStatesDef[_currentStateIndex + 1];
    }

    startState(_currentWoundStateDef);

    // One progress step per state; endState advances one as each state finishes.
    int stepsCount = woundStatesDef.Length;
    _operationstage.addSurgeryAction(stepsCount);
    _operationstage.setProgressSteps(stepsCount);
  }

  /// <summary>
  /// updateCut runs only while the wound is enabled; updateStitch is added and removed by
  /// startState and endState instead.
  /// </summary>
  protected override void internalEnable()
  {
    base.internalEnable();
    internalUpdate += updateCut;
  }

  protected override void internalDisable()
  {
    base.internalDisable();
    internalUpdate -= updateCut;
  }

  /// <summary>
  /// Records tool usage for the finished step and ends it, then either readies the wound or starts
  /// the next step. _lastWoundStateDef is set before startState so the new step can see what came
  /// before.
  /// </summary>
  protected void changeToNextState()
  {
    _currentStateIndex++;

    WoundHelpersLogic.HelperType lastHelper = WoundHelpersLogic.HelperType.None;
    switch (_currentWoundStateDef.state)
    {
      case EnterWoundState.Stitch:
        {
          lastHelper = WoundHelpersLogic.HelperType.Stitch;
          break;
        }
      case EnterWoundState.Cut:
        {
          lastHelper = WoundHelpersLogic.HelperType.Cut;
          break;
        }
      case EnterWoundState.Antiseptic:
        {
          lastHelper = WoundHelpersLogic.HelperType.Antiseptic;
          break;
        }
    }

    if (lastHelper != WoundHelpersLogic.HelperType.None)
    {
      Singleton<ProfileManager>.Instance.LocalProfileData.SetToolUsage((int)lastHelper);
    }

    endState(_currentWoundStateDef);
    _lastWoundStateDef = _currentWoundStateDef;


    if (_nextWoundStateDef == null)
    {
      woundReady();
    }
    else
    {
      _currentWoundStateDef = _nextWoundStateDef;
      // Uses the already incremented index, so the step after the new current one is looked up.
      _nextWoundStateDef = (_currentStateIndex + 1) >= woundStatesDef.Length ? null : woundStatesDef[_currentStateIndex + 1];
      startState(_currentWoundStateDef);
    }

    _operationstage.ShowGoodFeedback();
  }

  /// <summary>
  /// Advances one progress step and, for Stitch, detaches updateStitch so strands stop being
  /// processed.
  /// </summary>
  protected virtual void endState(StatePartDef stateDef)
  {
    _operationstage.succeedProgressStep();
    switch (stateDef.state)
    {
      case EnterWoundState.Stitch:
        {
          internalUpdate -= updateStitch;
          break;
        }
    }
  }

  /// <summary>
  /// Shows the step's message, installs its feedback messages and VFX, then prepares the state's
  /// data. Every branch re-reads the clone's pixels and clears the brush alphas, so painting
  /// continues from the texture as it now stands.
  /// </summary>
  protected virtual void startState(StatePartDef stateDef)
  {
    _operationstage.operationChangeState();
    _operationstage.ResetToolGlows();
    _operationstage.showSpecialMessage((int)stateDef.message);

    _correctToolMessage = stateDef.correctToolMessage;
    _wrongToolMessage = stateDef.wrongToolMessage;
    _mistakeMessage = stateDef.mistakeMessage;
    _inactivityMessage = stateDef.inactivityMessage;

    cancelWorkingInWound();

    SetVfxForCurrentState(_currentWoundStateDef.state);

    switch (stateDef.state)
    {
      case EnterWoundState.Antiseptic:
        {
          _antisepticReadyfraction = 0.0f;

          // After stitching, antiseptic paints from the healed clone that received the stitch
          // drawings, so the stitches stay visible under it.
          if (_lastWoundStateDef != null && _lastWoundStateDef.state == EnterWoundState.Stitch)
          {
            _antisepticTexture = _cloneHealTexture;
            _antisepticPixels = _cloneHealPixels;
          }
          else
          {
            _antisepticTexture = bodyAntisepticTexture;
            _antisepticPixels = _antisepticTexture.GetPixels(0);
          }

          _operationstage.ShowSelectToolGlow(OperationToolEntries.APPLICATOR);
          _depressionDepthMultiplier = 1.0f;
          _internalCutFactor = cutFactor;
          _internalSkinElasticity = skinElasticity;
          _efficiencyTimer = 0.0f;

          // Helpers are shown here only for later steps; the first step's helper is shown in
          // OnCameraFinishedMovement.
          if (_lastWoundStateDef != null)
          {
            _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Antiseptic);
          }

          _cloneMeshPixels = _cloneMeshTexture.GetPixels(0);
          Array.Clear(_paintAlphas, 0, _paintAlphas.Length);
          break;
        }
      case EnterWoundState.Stitch:
        {
          _stitchPoints.Clear();
          // Stitching starts with one gap spanning the whole wound, plus a zero-length point at
          // the end so every position has a segment starting at or before it.
          _stitchPoints.Add(new StitchPoint(0.0f, _woundTotalLength));
          _stitchPoints.Add(new StitchPoint(_woundTotalLength, 0.0f));
          // The full length is opened so every wall vertex takes part in updateCutWallPoints.
          _woundCurrentLength = _woundTotalLength;
          _stitchWoundClosed = false;

          internalUpdate += updateStitch;

          // The healed clone is made only when antiseptic comes next; tryStitch mirrors strands
          // into it under the same condition.
          if (_nextWoundStateDef != null && _nextWoundStateDef.state == EnterWoundState.Antiseptic)
          {
            _cloneHealTexture = Instantiate(cutHealedTexture);
            _cloneHealPixels = _cloneHealTexture.GetPixels(0);
          }

          _operationstage.ShowSelectToolGlow(OperationToolEntries.NEEDLE_THREAD);
          _stitchLine = _operationstage.getLineRenderer();
          _stitchLine.transform.position = _meshRenderer.transform.position;
          _stitchLine.transform.rotation = _meshRenderer.transform.rotation;
          _stitchLine.startWidth = helperLineWidth;
          _stitchLine.endWidth = helperLineWidth;
          _depressionDepthMultiplier = 0.2f;
          // Makes the next updateCut snap the walls to the stitch profile instead of easing toward
          // it.
          _woundStartOpen = true;
          _internalCutFactor = cutFactor;
          _internalSkinElasticity = skinElasticity;
          _stitchCount = 0;
          _stitchPointsCount = 0;

          if (_lastWoundStateDef != null)
          {
            _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Stitch);
          }

          _cloneMeshPixels = _cloneMeshTexture.GetPixels(0);
          Array.Clear(_paintAlphas, 0, _paintAlphas.Length);
          break;
        }
      case EnterWoundState.Cut:
      {
          _operationstage.ShowSelectToolGlow(OperationToolEntries.SCALPEL);
          _depressionDepthMultiplier = 1.0f;
          _internalCutFactor = cutFactor;
          _internalSkinElasticity = skinElasticity;
          _woundCurrentLength = 0.0f;
          // Direction is unknown until the first touch lands near one end of the wound.
          _cutDirection = 0;

          if (_lastWoundStateDef != null)
          {
            _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Cut);
          }

          _cloneMeshPixels = _cloneMeshTexture.GetPixels(0);
          Array.Clear(_paintAlphas, 0, _paintAlphas.Length);
          break;
      }
    }
  }

  /// <summary>
  /// Touches outside the configured submesh are ignored. The right tool for the step calls its
  /// handler; any other tool except MAX counts as a mistake at the last finger position.
  /// </summary>
  public override void pressInMesh(Vector3 relativePoint, RaycastHit hit)
  {
    base.pressInMesh(relativePoint, hit);
    if (triangleSubmesh.ContainsKey(hit.triangleIndex))
    {
      switch (_currentWoundStateDef.state)
      {
        case EnterWoundState.Cut:
        {
          if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.SCALPEL)
          cutPress(relativePoint, hit);
          else
          if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
          _operationstage.operationMistake(_lastFingerPos);

            break;
        }
        case EnterWoundState.Antiseptic:
        {
          if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.APPLICATOR)
          antisepticPress(relativePoint, hit);
          else
          if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
          _operationstage.operationMistake(_lastFingerPos);

            break;
        }
        case EnterWoundState.Stitch:
        {
          if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.NEEDLE_THREAD)
          {
            // Marks that a press arrived in this frame, which updateStitch uses to detect release.
            _stitchIsPressing = true;
            stitchPress(relativePoint, hit);
          }
          else
          if(_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
          _operationstage.operationMistake(_lastFingerPos);

          break;
        }
      }
    }
  }

  /// <summary>
  /// Works only in mesh-local x/y. The first touch within distanceToCut of either end fixes the
  /// direction; other touches are ignored. After that, a touch must stay within distanceToCut of
  /// the current cut position, and progress only moves forward.
  /// </summary>
  void cutPress(Vector3 relativePoint, RaycastHit hit)
  {
    _woundHelperLogic.touchCorrectAction();

    Vector2 compareUV = new Vector2(relativePoint.x, relativePoint.y);

    if (_cutDirection == 0)
    {
      Vector2 startPoint = new Vector2(_woundStartPos.x, _woundStartPos.y);
      Vector2 endPoint = new Vector2(_woundEndPos.x, _woundEndPos.y);

      Vector2 startVector = compareUV - startPoint;

      if (startVector.magnitude < distanceToCut)
      {
        _cutDirection = 1;

        _woundCurrentCutPosition = _woundStartPos;
        _cutStartPos = _woundStartPos;
      }
      else
      {
        Vector2 endVector = compareUV - endPoint;

        if (endVector.magnitude < distanceToCut)
        {
          _cutDirection = -1;

          _woundCurrentCutPosition = _woundEndPos;
          _cutStartPos = _woundEndPos;
        }
        else
          return;
      }
    }

    Vector2 cut2dPos = new Vector2(_woundCurrentCutPosition.x, _woundCurrentCutPosition.y);
    Vector2 currentCutVector = compareUV - cut2dPos;
    float currentCutVectorMag = currentCutVector.magnitude;

    if (currentCutVectorMag < distanceToCut)
    {
      Vector3 closestPoint = Constants.closestPointOnLine(_woundStartPos, _woundEndPos, relativePoint);
      // With total 1.0, a cut started at the end and a projection 0.3 from it, deltaFromStart is
      // 0.3 and the ready ratio becomes 0.3.
      float deltaFromStart = (closestPoint - _cutStartPos).magnitude;

      if (deltaFromStart > _woundCurrentLength)
      {
        isWorkingInWound();

        // The efficiency timer starts at the first forward progress.
        if (_woundCurrentLength == 0.0f)
        {
          _efficiencyStartTime = Time.time;
        }

        changeWoundReadyRatio(deltaFromStart / _woundTotalLength);
        _woundCurrentLength = deltaFromStart;
        _woundCurrentCutPosition = closestPoint;

        // The step finishes only when the projected distance equals the full length.
        if (deltaFromStart == _woundTotalLength)
        {
          Singleton<VFXManager>.Instance.StopVFX(_operationstage.GetVFXForCurrentTool());
          calculateCutEfficiency(woundSize, Time.time - _efficiencyStartTime);
          changeToNextState();
        }
        else
        {
          Vector2 uvHit = hit.textureCoord;

          if (cutWoundTexture != null)
          {
            paintTextureWithBrushColors(_cloneMeshTexture, uvHit, _cloneMeshPixels, _cutBrushPixels, _cutWoundPixels, _cutBrushWidth, _cloneMeshWidth, _paintAlphas);
          }

          Singleton<VFXManager>.Instance.PlayWorldVFX(_operationstage.GetVFXForCurrentTool(), hit.point, _myMeshFilter.transform, true, true, true);
        }
      }
      else
      {
        // Touches at or behind the reached point only keep the tool effect playing.
        Singleton<VFXManager>.Instance.PlayWorldVFX(_operationstage.GetVFXForCurrentTool(), hit.point, _myMeshFilter.transform, true, true, true);
      }
    }
    else
    {
      // The effect stops when the finger strays from the current cut position.
      Singleton<VFXManager>.Instance.StopVFX(_operationstage.GetVFXForCurrentTool());
    }
  }

  /// <summary>
  /// Paints antiseptic near the wound line and marks the coverage cell under the touch. The step
  /// finishes once the fraction of marked cells reaches antisepticNeededCompletition. Held time
  /// accumulates in _efficiencyTimer for scoring.
  /// </summary>
  void antisepticPress(Vector3 relativePoint, RaycastHit hit)
  {
      _woundHelperLogic.touchCorrectAction();
      _efficiencyTimer += Time.deltaTime;

      Vector3 closestPoint = Constants.closestPointOnLine(_woundStartPos, _woundEndPos, relativePoint);
      Vector3 vectorBetween = relativePoint - closestPoint;
      float length = vectorBetween.magnitude;

      if (length < distanceForAntiseptic)
      {
        isWorkingInWound();

        Vector2 uvHit = hit.textureCoord;

        paintTextureWithBrushColors(_cloneMeshTexture, uvHit, _cloneMeshPixels, _antisepticBrushPixels, _antisepticPixels, _antisepticBrushWidth, _cloneMeshWidth, _paintAlphas);

        Vector3 stitchStartVector = closestPoint - _woundStartPos;
        float stitchDistanceFromStart = stitchStartVector.magnitude;
        Vector2 point2d = new Vector2(vectorBetween.x, vectorBetween.y);
        // Rotates the offset from the wound line into the wound's frame, with x along the wound
        // and y across it.
        Vector2 rotatedVector = Quaternion.Inverse(_wound2dDirTransform) * point2d;
        // The margin shift makes grid indices start at 0. Start at the origin, margin 0.15, a
        // touch projecting 0.3 along with offset 0.05 across gives (0.45, 0.2), which with 0.2 by
        // 0.15 cells is cell (2, 1).
        Vector2 myPoint = new Vector2(stitchDistanceFromStart + rotatedVector.x + distanceForAntiseptic, rotatedVector.y + distanceForAntiseptic);

        int gridX = (int)(myPoint.x / _antisepticGridSizeX);
        int gridY = (int)(myPoint.y / _antisepticGridSizeY);

        // Once the goal is reached, no more cells are marked.
        if(_antisepticReadyfraction < antisepticNeededCompletition)
        if (gridX < antisepticMatrixSizeX && gridY < antisepticMatrixSizeY && !_antisepticCheckMatrix[gridX, gridY])
        {
          _antisepticCheckMatrix[gridX, gridY] = true;
          ++_antisepticMatrixReadySlots;
          _antisepticReadyfraction = (float)_antisepticMatrixReadySlots / (float)_antisepticMatrixSlots;

          if (_antisepticReadyfraction >= antisepticNeededCompletition)
          {
            Singleton<VFXManager>.Instance.PlayWorldVFX(_healedVfxToShowOnCurrentState, relativePoint, null, false, true, true);
            calculateAntisepticCutEfficiency(woundSize, _efficiencyTimer);
            changeToNextState();
          }
          else
          {
            // The effect plays at the closest wound point with z negated.
            Vector3 horizontalDepression = new Vector3(closestPoint.x, closestPoint.y, -closestPoint.z);
            Singleton<VFXManager>.Instance.PlayWorldVFX(_operationstage.GetVFXForCurrentTool(), horizontalDepression, _myMeshFilter.transform, true, true, false);
          }
        }

        // Progress is normalized to the goal: 4 of 8 cells with goal 0.9 gives 0.5 / 0.9, about
        // 0.56.
        changeWoundReadyRatio(_antisepticReadyfraction / antisepticNeededCompletition);
      }
  }

  /// <summary>
  /// The first press of a drag must lie within maxStitchDist of the wound line, or the whole drag
  /// fails with damage. Later presses move the end while they stay near the line. Leaving the band
  /// ends the drag and calls tryStitch with the last accepted end, though the drag-fail flag is
  /// set.
  /// </summary>
  void stitchPress(Vector3 relativePoint, RaycastHit hit)
  {
    _woundHelperLogic.touchCorrectAction();

    if (!_stitchDragingLine)
    {
      Vector3 closestPoint = Constants.closestPointOnLine(_woundStartPos, _woundEndPos, relativePoint);
      Vector3 vectorBetween = closestPoint - relativePoint;
      _stitchDragingLine = true;

      if (vectorBetween.sqrMagnitude <= _sqrMaxStitchDist)
      {
        _stitchDragFail = false;
        _stitchLineStart = relativePoint;
        _stitchLineEnd = _stitchLineStart;
        _stitchLine.gameObject.SetActive(true);
        _stitchLine.SetPosition(0, relativePoint);
        _stitchLine.SetPosition(1, relativePoint);
        
        // Screen coordinates feed the wall-crossing test in tryStitch; the texture coordinates are
        // scaled to pixels for drawing.
        _stitch2dLineStart = _mainCamera.WorldToScreenPoint(_myMeshFilter.transform.TransformPoint(relativePoint));
        _stitch2dLineEnd = _stitch2dLineStart;

        _stitch2dLineStartUV = hit.textureCoord;
        _stitch2dLineStartUV.x *= _cloneMeshTexture.width;
        _stitch2dLineStartUV.y *= _cloneMeshTexture.height;

        _stitch2dLineEndUV = _stitch2dLineStartUV;
      }
      else
      {
        _stitchDragFail = true; // fail stitch if didn't start stitch up close to the wound line
        _operationstage.ShowBadFeedback();
        _operationstage.InflictLifeDamange();
      }
    }
    else if(!_stitchDragFail)
    {
      _stitchLine.SetPosition(1, relativePoint);

      Vector3 closestPoint = Constants.closestPointOnLine(_woundStartPos, _woundEndPos, relativePoint);
      Vector3 vectorBetween = closestPoint - relativePoint;

      if (vectorBetween.sqrMagnitude <= _sqrMaxStitchDist)
      {
        _stitch2dLineEnd = _mainCamera.WorldToScreenPoint(_myMeshFilter.transform.TransformPoint(relativePoint));
        _stitch2dLineEndUV = hit.textureCoord;
        _stitch2dLineEndUV.x *= _cloneMeshTexture.width;
        _stitch2dLineEndUV.y *= _cloneMeshTexture.height;
        _stitchLineEnd = relativePoint;
      }
      else
      {
        _stitchDragFail = true; // fail stitch if moved to far away from wound line
        _stitchLine.gameObject.SetActive(false);
        tryStitch();
      }
    }
  }

  /// <summary>
  /// Runs every update during Stitch. If a drag was active and no press set _stitchIsPressing since
  /// the last call, the finger is treated as lifted and a drag that has not failed is tried as a
  /// stitch. The flag is cleared on every call.
  /// </summary>
  void updateStitch(float dt)
  {
    if (_stitchDragingLine && !_stitchIsPressing) // stop drawing
    {
      _stitchDragingLine = false;
      _stitchLine.gameObject.SetActive(false);

      if(!_stitchDragFail)
      tryStitch();
    }

    _stitchIsPressing = false;
  }

  /// <summary>
  /// Validates the strand on screen against the right wall, the wound direction and the side
  /// lengths; each failure shows bad feedback and inflicts damage. An accepted strand splits a gap
  /// segment, is drawn into the textures and updates progress.
  /// </summary>
  void tryStitch()
  {
    float a = 0.0f;
    float b = 0.0f;
    float nearestPoint = 0.0f;
    bool valid = false;
    for (int i = 1; i < _pointsRightWall.Count; ++i)
    {
      valid = Constants.hasLineIntersection(_pointsRightWall[i-1].initialScreenPosition, _pointsRightWall[i].initialScreenPosition, _stitch2dLineStart, _stitch2dLineEnd, ref a, ref b);
      if (valid)
      {
        // Wall vertices at 0.2 and 0.4 with a = 0.5 give a crossing at 0.3 along the wound.
        float worldUVDist = _pointsRightWall[i].distanceStart - _pointsRightWall[i - 1].distanceStart;
        nearestPoint = (_pointsRightWall[i-1].distanceStart) + worldUVDist * a;
        break;
      }
    }

    if(!valid)
    {
      _operationstage.ShowBadFeedback();
      _operationstage.InflictLifeDamange();
      return;
    }

    // Wrong direction strand
    Vector2 currentStitchDir = _stitch2dLineEnd - _stitch2dLineStart;
    currentStitchDir.Normalize();
    float dirDiff = Vector2.Dot(_woundCameraDirection, currentStitchDir);
    
    // Rejects strands within about 18 degrees of the wound direction, either way, since the cosine
    // of 18 degrees is about 0.95.
    if(Mathf.Abs(dirDiff) >= 0.95f)
    {
      _operationstage.ShowBadFeedback();
      _operationstage.InflictLifeDamange();
      return;
    }

    Vector2 wound2dDir = _stitch2dLineEndUV - _stitch2dLineStartUV;
    float stitch2dLineUVSize = wound2dDir.magnitude;
    // b splits the strand's pixel length at the crossing: 20 pixels with b = 0.25 gives 5 and 15,
    // which is rejected when the minimum is 6.
    float stitch2dLineUVLeftLength = stitch2dLineUVSize * b;
    float stitch2dLineUVRightLength = stitch2dLineUVSize - stitch2dLineUVLeftLength;

    if (stitch2dLineUVLeftLength < minStitchUVSideLength || stitch2dLineUVRightLength < minStitchUVSideLength)
    {
      GameLog.Log("stitch side lenght too short, stitch2dLineUVLeftLength: " + stitch2dLineUVLeftLength + " stitch2dLineUVRightLength: " + stitch2dLineUVRightLength);
      _operationstage.ShowBadFeedback();
      _operationstage.InflictLifeDamange();
      return;
    }

    isWorkingInWound();

    nearestPoint = Mathf.Clamp(nearestPoint, 0.0f, _woundTotalLength);

    // Walks back to the last segment starting below the crossing, shortens it and inserts the
    // remainder: a gap (0, 1.0) stitched at 0.4 becomes (0, 0.4) and (0.4, 0.6). A crossing
    // exactly on an existing point adds nothing.
    for (int i = _stitchPoints.Count - 1; i >= 0; --i)
    {
      StitchPoint sp = _stitchPoints[i];

      if(sp.pointPos == nearestPoint)
      {
        break;
      }
      else
      if(sp.pointPos < nearestPoint)
      {
        _stitchPointsCount++;
        float oldStitchLength = sp.length;
        sp.length = nearestPoint - sp.pointPos;
        _stitchPoints.Insert(i+1, new StitchPoint(nearestPoint, oldStitchLength - sp.length));
        break;
      }
    }
    
    ++_stitchCount;

    Color color = new Color (0.27f, 0.0f, 0.0f);
    // Random flips vary each stitch-end mark; the same flips are reused for the healed copy.
    bool flipStartX = UnityEngine.Random.Range(-1f,1f) > 0.0f;
    bool flipStartY = UnityEngine.Random.Range(-1f,1f) > 0.0f;
    TextureDraw.drawTextureInPosColors(_cloneMeshTexture, (int)(_stitch2dLineStartUV.x), (int)(_stitch2dLineStartUV.y), _cloneMeshPixels, _stitchWoundPixels, _cloneMeshWidth, _stitchWoundWidth, flipStartX, flipStartY);
    bool flipEndX = UnityEngine.Random.Range(-1f,1f) > 0.0f;
    bool flipEndY = UnityEngine.Random.Range(-1f,1f) > 0.0f;
    TextureDraw.drawTextureInPosColors(_cloneMeshTexture, (int)(_stitch2dLineEndUV.x), (int)(_stitch2dLineEndUV.y), _cloneMeshPixels, _stitchWoundPixels, _cloneMeshWidth, _stitchWoundWidth, flipEndX, flipEndY);
    TextureDraw.DrawAALineWidthColors(_cloneMeshTexture, (int)(_stitch2dLineStartUV.x), (int)(_stitch2dLineStartUV.y), (int)(_stitch2dLineEndUV.x), (int)(_stitch2dLineEndUV.y), stitchlineWidth, color, _cloneMeshPixels, _cloneMeshWidth);

    // Mirrors the same marks and thread line onto the healed clone so the following antiseptic
    // step keeps them.
    if(_nextWoundStateDef != null && _nextWoundStateDef.state == EnterWoundState.Antiseptic)
    {
      TextureDraw.drawTextureInPosColors(_cloneHealTexture, (int)(_stitch2dLineStartUV.x), (int)(_stitch2dLineStartUV.y), _cloneHealPixels, _stitchWoundPixels, _cloneMeshWidth, _stitchWoundWidth, flipStartX, flipStartY);
      TextureDraw.drawTextureInPosColors(_cloneHealTexture, (int)(_stitch2dLineEndUV.x), (int)(_stitch2dLineEndUV.y), _cloneHealPixels, _stitchWoundPixels, _cloneMeshWidth, _stitchWoundWidth, flipEndX, flipEndY);
      TextureDraw.DrawAALineWidthColors(_cloneHealTexture, (int)(_stitch2dLineStartUV.x), (int)(_stitch2dLineStartUV.y), (int)(_stitch2dLineEndUV.x), (int)(_stitch2dLineEndUV.y), stitchlineWidth, color, _cloneHealPixels, _cloneMeshWidth);
    }

    _cloneMeshTexture.Apply();

    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ApplyStitch, false, AudioEventsType.None, false, false);

    // Progress is the total length of closed segments over the wound length: segments 0.05, 0.3
    // and 0.05 with a close distance of 0.1 and a total of 0.4 give 0.1 / 0.4 = 0.25.
    float accumulatedStitchLength = 0.0f;
    int pointsCount = _stitchPoints.Count;

    for (int i = pointsCount - 1; i >= 0; --i)
    {
      StitchPoint sp = _stitchPoints[i];

      if (sp.length < stitchCloseDistance)
      {
        accumulatedStitchLength += sp.length;
      }
    }

    changeWoundReadyRatio(accumulatedStitchLength / _woundTotalLength);
  }

  /// <summary>
  /// The two walls move in opposite directions along the sideways axis; the snap flag lasts for
  /// only one update.
  /// </summary>
  void updateCut(float dt)
  {
    updateCutWallPoints(dt, _pointsRightWall, 1.0f);
    updateCutWallPoints(dt, _pointsLeftWall, -1.0f);

    _woundStartOpen = false;
  }

  /// <summary>
  /// realDistance is measured from the end the cut began, and vertices beyond the opened length are
  /// skipped. Each vertex eases toward the getcenterDelta target; closing moves and snaps apply at
  /// once. The resulting offset is added to the vertex.
  /// </summary>
  void updateCutWallPoints(float deltaTime, List<WoundVertex> _pointsWall, float deltaMultiplier)
  {
    int vertexCount = _pointsWall.Count;

    for (int i = 0; i < vertexCount; ++i)
    {
      WoundVertex wp = _pointsWall[i];
      float realDistance = (_cutDirection >= 0) ? wp.distanceStart : (_woundTotalLength - wp.distanceStart);

      if (realDistance > _woundCurrentLength)
        continue;

      float desiredDelta = getcenterDelta(realDistance);
      float delta = wp.currentDelta;

      if (desiredDelta != delta)
      {
        // From 0 toward 0.1 with elasticity 10 and dt of 1/60, one step reaches 0.01.
        float attemptDelta = delta + ((desiredDelta - delta) / _internalSkinElasticity) * 60.0f * deltaTime;

        if (Mathf.Abs(attemptDelta - desiredDelta) <= Mathf.Epsilon || (desiredDelta < delta) || _woundStartOpen)
          delta = desiredDelta;
        else
          delta = attemptDelta;
      }

      wp.currentDelta = delta;

      _meshVertices[wp.vertexNumber] += (deltaMultiplier * delta * _woundHorizontaldirection);
    }
  }

  /// <summary>
  /// For Cut and RemoveGlass, t = pos / opened length maps to sin((2t - 0.5)π), which is -1 at both
  /// ends and +1 at the middle. The offset is therefore 0 at the ends and 2L / cutFactor at the
  /// centre. Stitch applies the same curve within the gap segment holding pos, and closed segments
  /// give 0.
  /// </summary>
  public float getcenterDelta(float posLength)
  {
    switch (_currentWoundStateDef.state)
    {
      case EnterWoundState.Cut:
      case EnterWoundState.RemoveGlass:
        float delta = posLength / _woundCurrentLength;
        delta = delta * 2.0f - 0.5f;
        float sinFactorProxy = (1.0f + Mathf.Sin(delta * Mathf.PI)) * (_woundCurrentLength / _internalCutFactor);

        return sinFactorProxy;

      case EnterWoundState.Stitch:

        for (int i = _stitchPoints.Count - 1; i >= 0; --i)
        {
          StitchPoint sp = _stitchPoints[i];

          if (sp.pointPos == posLength)
          {
            return 0.0f;
          }
          else
            if (sp.pointPos < posLength)
          {
            // A closed segment holds its walls shut and triggers the full-closure check.
            if(sp.length <= stitchCloseDistance)
            {
              if(!_stitchWoundClosed)
                checkCloseWound();

              return 0.0f;
            }

            float pointDelta = (posLength - sp.pointPos) / sp.length;
            pointDelta = pointDelta * 2.0f - 0.5f;
            float pointSinFactor = (1.0f + Mathf.Sin(pointDelta * Mathf.PI)) * (sp.length / _internalCutFactor);

            return pointSinFactor;
          }
        }
        break;

      case EnterWoundState.Antiseptic:
      case EnterWoundState.None:
        return 0.0f;
    }

    return 0.0f;
  }

  /// <summary>
  /// Finishes Stitch only when every segment is at or under stitchCloseDistance. It is reached from
  /// getcenterDelta during updateCut, so the state changes in the update after the last stitch.
  /// </summary>
  void checkCloseWound()
  {
    for (int i = _stitchPoints.Count - 1; i >= 0; --i)
    {
      StitchPoint sp = _stitchPoints[i];

      if(sp.length > stitchCloseDistance)
      {
        return; // Not closed yet
      }
    }

    _stitchWoundClosed = true;
    calculateStitchEfficiency(woundSize, _stitchCount);
    changeToNextState();

    GameLog.Log("Wound closed");
  }

  /// <summary>
  /// Both ids reset first; a matching entry sets the healed id if flagged, else the mistake id, and
  /// later matches overwrite earlier ones.
  /// </summary>
  void SetVfxForCurrentState(EnterWoundState state)
  {
    _healedVfxToShowOnCurrentState = VFXId.Unassigned;
    _mistakeVfxToShowOnCurrentState = VFXId.Unassigned;

    for (int i = 0; i < VfxsForStates.Count; ++i)
    {
      if (VfxsForStates[i].eventToShowVFX == state)
      {
        if (VfxsForStates[i].shownOnStateHealed)
        {
          _healedVfxToShowOnCurrentState = VfxsForStates[i].vfxToShow;
        }
        else if (VfxsForStates[i].shownOnStateMistake)
        {
          _mistakeVfxToShowOnCurrentState = VfxsForStates[i].vfxToShow;
        }
      }
    }
  }

  /// <summary>
  /// Screen projections depend on the camera, so they are recomputed here. The wound helper is then
  /// placed in HUD units and the first step's helper is shown.
  /// </summary>
  public override void OnCameraFinishedMovement()
  {
    Vector3 worldStart = _meshRenderer.transform.TransformPoint(_woundStartPos);
    Vector3 worldEnd = _meshRenderer.transform.TransformPoint(_woundEndPos);

    _woundCameraStartPos = _mainCamera.WorldToScreenPoint(worldStart);
    _woundCameraEndPos = _mainCamera.WorldToScreenPoint(worldEnd);
    _woundCameraDirection = _woundCameraEndPos - _woundCameraStartPos;
    _woundCameraDirection.Normalize();

    for(int i = 0; i < _pointsRightWall.Count; i++)
    {
      _pointsRightWall[i].initialScreenPosition = _mainCamera.WorldToScreenPoint(_meshRenderer.transform.TransformPoint(_pointsRightWall[i].initialPosition));
    }

    for (int i = 0; i < _pointsLeftWall.Count; i++)
    {
      _pointsLeftWall[i].initialScreenPosition = _mainCamera.WorldToScreenPoint(_meshRenderer.transform.TransformPoint(_pointsLeftWall[i].initialPosition));
    }


        RectTransform rtTransform = _operationstage.getHudLogic().GetComponent<RectTransform>();

        Vector2 startPosFromText = _mainCamera.WorldToViewportPoint(worldStart);
        startPosFromText = new Vector2(startPosFromText.x * rtTransform.sizeDelta.x, startPosFromText.y * rtTransform.sizeDelta.y);

        Vector2 endPosFromText = _mainCamera.WorldToViewportPoint(worldEnd);
        endPosFromText = new Vector2(endPosFromText.x * rtTransform.sizeDelta.x, endPosFromText.y * rtTransform.sizeDelta.y);

        Vector3 fromAntispetic = worldStart;
        fromAntispetic.x += distanceForAntiseptic;

        Vector2 endPosForAntiseptic = _mainCamera.WorldToViewportPoint(fromAntispetic);
        endPosForAntiseptic = new Vector2(endPosForAntiseptic.x * rtTransform.sizeDelta.x, endPosForAntiseptic.y * rtTransform.sizeDelta.y);

        // The helper length is the HUD length of an offset of distanceForAntiseptic along world x
        // from the wound start.
        float length = (endPosForAntiseptic - startPosFromText).magnitude;
        // Viewport times HUD size measures from the bottom-left corner, and subtracting half the
        // size centres the origin: viewport (0.75, 0.5) on 800x600 gives (600, 300), then (200,
        // 0).
        startPosFromText -= rtTransform.sizeDelta * 0.5f;
        endPosFromText -= rtTransform.sizeDelta * 0.5f;

        _woundHelperLogic.setCutPosition(startPosFromText, endPosFromText, length, 0);

    
    switch (woundStatesDef[0].state)
    {
      case EnterWoundState.Cut:
        {
          _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Cut);
          break;
        }
      case EnterWoundState.Antiseptic:
        {
          _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Antiseptic);
          break;
        }
      case EnterWoundState.Stitch:
        {
          _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Stitch);
          break;
        }
    }
  }

  /// <summary>
  /// Per-vertex wall data; currentDelta is the last offset applied by updateCutWallPoints.
  /// </summary>
  private class WoundVertex
  {
    public int vertexNumber;
    public float distanceStart;
    public float currentDelta;
    public Vector3 initialPosition;
    public Vector2 initialScreenPosition;
  }

  /// <summary>
  /// One gap segment: its start along the wound and its length.
  /// </summary>
  private class StitchPoint
  {
    public float pointPos;
    public float length;

    public StitchPoint(float pp, float l)
    {
      pointPos = pp;
      length = l;
    }
  }

  private class WoundVertexOrderingClass : IComparer<WoundVertex>
  {
    /// <summary>
    /// Orders by distanceStart in thousandths, so 0.1234 and 0.1236 both become 123 and compare
    /// equal.
    /// </summary>
    public int Compare(WoundVertex x, WoundVertex y)
    {
      int intX = (int)(x.distanceStart * 1000.0f);
      int intY = (int)(y.distanceStart * 1000.0f);

      return intX - intY;
    }
  }

  /// <summary>
  /// These overrides return the current step's messages copied in startState; the button type is
  /// not used.
  /// </summary>
  public override SpecialMessages getMistakeMessage()
  {
    return _mistakeMessage;
  }

  public override SpecialMessages getWrongToolMessage()
  {
    return _wrongToolMessage;
  }

  public override SpecialMessages getCorrectToolMessage(OperationToolEntries buttonType)
  {
    return _correctToolMessage;
  }

  /// <summary>
  /// Links a VFX config to the wound state it applies to.
  /// </summary>
  [Serializable]
  public class EnterWoundVfxEventConfig : VfxEventConfig
  {
    public EnterWoundState eventToShowVFX;
  }

  /// <summary>
  /// Shows the current step's opening message again.
  /// </summary>
  public override void onEndQte()
  {
    _operationstage.showSpecialMessage((int)_currentWoundStateDef.message);
  }
}
