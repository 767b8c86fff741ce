/*
 * Runs one surgery stage as a Unity component by instantiating the stage's wound prefab and
 * driving it until it reports completion. Two kinds of prefab are handled: a WoundBase, which is
 * entered and left through timed camera movements with a blackout fade, or an
 * OperationActionController, which brings its own camera and skips those movements. InputManager
 * press, drag and release events are forwarded to whichever of the two is active, and most other
 * calls pass through to the registered SurgeryController and its HUD. The stage also counts
 * progress steps and may start a quick-time event at one chosen step, with input switched off
 * until onEndQte. registerController must run before setInitData, because nearly every method uses
 * the controller.
 */
using UnityEngine;
using System;
using UnityEngine.Audio;
using System.Collections.Generic;

public class OperationStage : MonoBehaviour {
	public GameObject woundPrefab;
	public Cameras defaultCamera;
	public float defaultCamSize = 0.54f;
	public float defaultCamRotation;
	public CameraMovementDefinitions[] cameraMovements;
	/// <summary>
	/// Gets one entry per ShowSelectToolGlow call, duplicates included, and is emptied only by
	/// ResetToolGlows. CurrentNeededTool hands out this same list.
	/// </summary>
	private List<OperationToolEntries> _currentNeededTool = new List<OperationToolEntries>();

	/// <summary>
	/// The handler is assigned, not added, in setInitData and woundReady, so only one callback is
	/// held at a time: startOperationStage after entering and endOperationStage after leaving.
	/// </summary>
	public delegate void onEndCameraMovementHandler();
	public event onEndCameraMovementHandler onEndCameraMovement;
	public delegate void updateOperationStageHandler(float dt);
	/// <summary>
	/// Raised every frame from Update with Time.deltaTime. moveCameraUpdate subscribes itself here
	/// only while a camera movement runs.
	/// </summary>
	public event updateOperationStageHandler updateOperationStage;

	[Header("Audio Configuration")] public IntroloopAudio stageMusic;
	public AudioClip stageAmbienceMusic;
	public AudioMixerSnapshot stageSnapshot;

	private OperationsOpblocksDataEntriesData _stageData;
	private VFXId _vfxForCurrentTool;
	/// <summary>
	/// Tool-to-VFX pairs edited in the inspector. SetVfxForCurrentTool uses the first pair that
	/// matches.
	/// </summary>
	[Header("Vfx Configuration")] [SerializeField] private List<VfxActiveToolsConfig> _toolsVfxConfiguration = new List<VfxActiveToolsConfig>();
	/// <summary>
	/// None means no tool sound is playing. PlaySfxForActiveTool starts a sound only from None, so
	/// repeated calls while a tool is in use do not restart it.
	/// </summary>
	protected AudioEventsType _activeToolSfx = AudioEventsType.None;
	private SurgeryController _surgerycontroller;
	public OperationsOpblocksDataEntriesData stageData{get{return _stageData;}set{_stageData=value;}}

	/// <summary>
	/// Correct-tool messages already shown once. When one of them comes up again, the HUD message
	/// is hidden instead of shown.
	/// </summary>
	private List<SpecialMessages> _rightToolMessagesShown = new List<SpecialMessages>();

	private CameraMovementDefinitions _startCameraMovement;
	private CameraMovementDefinitions _endCameraMovement;
	private bool _movingCamera;
	public bool isCameraMoving {get{return _movingCamera;}set{_movingCamera = value;}}
	private float _movingCameraTimer;
	private CameraMovementDefinitions _movingCameraDefinition;

	private Camera _mainCamera;
	public Camera MainCamera {
		get { return _mainCamera; }
	}
	private Camera _lineCamera;
	private WoundBase _activeWound;
	private OperationActionController _activeOpActionController;

	/// <summary>
	/// Both flags control the blackout during camera movement. Entering fades alpha from 1 to 0,
	/// leaving fades it from 0 to 1, and with _useFadeAlpha false the alpha is left alone.
	/// </summary>
	private bool _useFadeAlpha = false;
	private bool _fadeDirEnterStage = false;
	private AudioManager.SpecialSFXState _currentSpecialSfxState;

	private LineRenderer _stitchLine;
	public bool IsOnQte { get{return _isOnQte;} }
	private int _currentStepProgress;
	private int _totalSteps;
	private bool _isOnQte = false;
	/// <summary>
	/// The 1-based progress step that starts the quick-time event. It is set only when the stage
	/// data names a QTE.
	/// </summary>
	private int _stepToShowQte;
	/// <summary>
	/// Set when a new action-controller prefab has been shown no more than the configured number of
	/// times. It is then passed to SetToolGlow.
	/// </summary>
	private bool _forceToolHighlight = false;

	private void OnEnable()
	{
		enableInputs();
	}

	private void enableInputs()
	{
		// Also called from onEndQte, which re-subscribes after startQte removed the handlers.
		InputManager.Instance.onPressEvent += onPress;
		InputManager.Instance.onPressingEvent += onPressing;
		InputManager.Instance.onReleaseEvent += onRelease;
	}

	private void OnDisable()
	{
		disableInputs();
	}

	private void disableInputs()
	{
		// Guarded so that disabling works even when no InputManager instance exists.
		if(InputManager.Instance != null)
		{
			InputManager.Instance.onPressEvent -= onPress;
			InputManager.Instance.onPressingEvent -= onPressing;
			InputManager.Instance.onReleaseEvent -= onRelease;
		}
	}

	/// <summary>
	/// Resets progress, spawns the wound as a child of this object and picks the camera setup for
	/// the kind of prefab found. It needs the controller already registered. It returns early
	/// without a wound prefab.
	/// </summary>
	public void setInitData(SurgeryController.MoveType startMove, SurgeryController.MoveType endMove, LineRenderer stitchLine)
	{
		if(woundPrefab == null)
		{
			GameLog.LogError("Not wound defined in the operation stage");
			return;
		}
		_currentStepProgress = 0;
		GameObject go = GameObject.Instantiate(woundPrefab);
		go.transform.parent = gameObject.transform;
		go.transform.position = Vector3.zero;
		go.transform.rotation = new Quaternion();
		go.SetActive(true);
		_lineCamera = _surgerycontroller.getLinesCamera();
		_mainCamera = _surgerycontroller.getOperationCamera();
		_stitchLine = stitchLine;
		_useFadeAlpha = true;
		_fadeDirEnterStage = true;
		_forceToolHighlight = false;
		_activeWound = go.GetComponent<WoundBase>();
		// Without WoundBase the prefab must carry an OperationActionController. Its own camera
		// replaces the operation camera, which is deactivated, and no camera movement is started.
		if(_activeWound == null)
		{
			_activeOpActionController = go.GetComponent<OperationActionController>();
			_activeOpActionController.registerStage(this);
			_surgerycontroller.setBlackOutAlpha(1);
			_mainCamera.gameObject.SetActive(false);
			_mainCamera = _activeOpActionController.mainCamera;
			_surgerycontroller.HudLogic.changeMainCamera(_mainCamera);

			// Shows are counted per prefab name in the local profile. For example, with
			// NewOpsTimesToForceHighlights at 3, the first three shows force tool highlights and
			// the fourth does not. If that entry is missing, highlights are never forced.
			Dictionary<string, int> dictNewWoundShowCounter = ProfileManager.Instance.LocalProfileData.NewWoundsShowCounter;
			if (dictNewWoundShowCounter.ContainsKey(woundPrefab.name))
			{
				dictNewWoundShowCounter[woundPrefab.name] = dictNewWoundShowCounter[woundPrefab.name] + 1;
			} else {
				dictNewWoundShowCounter.Add(woundPrefab.name, 1);
			}

            GeneralDataData showCountsForceHighlightData;
            if (DataManager.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.NewOpsTimesToForceHighlights, out showCountsForceHighlightData))
            {
                if(dictNewWoundShowCounter[woundPrefab.name] <= showCountsForceHighlightData.Intvalue)
				{
					_forceToolHighlight = true;
				}
            }
		}
		else
		{
			_activeWound.registerStage(this);
			_mainCamera.gameObject.SetActive(true);
			_surgerycontroller.HudLogic.changeMainCamera(_mainCamera);
			_surgerycontroller.setBlackOutAlpha(1);
			_startCameraMovement = null;
			_endCameraMovement = null;
			// When several entries share a move type, the last one wins. When none matches, the
			// movement stays null and startCameraMovement snaps straight to the default camera.
			for(int i = 0; i < cameraMovements.Length; i++)
			{
				CameraMovementDefinitions camMov = cameraMovements[i];
				if(camMov.type == startMove)
				{
					camMov.calculateHelperVars(_activeWound);
					_startCameraMovement = camMov;
				}
				if(camMov.type == endMove)
				{
					camMov.calculateHelperVars(_activeWound);
					_endCameraMovement = camMov;
				}
			}
			onEndCameraMovement = new onEndCameraMovementHandler(startOperationStage);
			startCameraMovement(_startCameraMovement);
		}

		// Music starts only at the first block of the operation.
		if(_surgerycontroller != null && _surgerycontroller.isStartOperationBlock())
		{
			_surgerycontroller.StartMusic(stageMusic, stageAmbienceMusic, stageSnapshot);
		}

		SetSpecialSFXState(AudioManager.SpecialSFXState.None);
	}

	void Update ()
	{
		if(updateOperationStage != null)
		{
			updateOperationStage(Time.deltaTime);
		}
	}

	public void registerController(SurgeryController controller)
	{
		_surgerycontroller = controller;
	}

	public void startCameraMovement(CameraMovementDefinitions cameraMovement) 
	{
		// A second movement is refused while one runs, because both would share the timer and the
		// definition field.
		if(_movingCamera)
		{
			GameLog.LogError("Camera already moving");	
			return;
		}

		// With no movement, the camera jumps to the wound's default camera, the end callback fires
		// at once and the blackout clears. This path reads _activeWound, so it assumes a wound
		// prefab.
		if(cameraMovement == null)
		{
			CameraDefinitions camDef = _activeWound.cameras[(int)defaultCamera];
			moveCamera(camDef.camPosition.position, camDef.camTarget.position, defaultCamRotation, defaultCamSize);
			_movingCamera = false;
			if(onEndCameraMovement != null)
			{
				onEndCameraMovement();
			}
            _surgerycontroller.setBlackOutAlpha(0);
			return;
		}

		_movingCameraTimer = 0;
		_movingCamera = true;
		_movingCameraDefinition = cameraMovement;
		// Removed again by moveCameraUpdate when the timer reaches moveTime.
		updateOperationStage += moveCameraUpdate;
	}

	public void startOperationStage()
	{
		_activeWound.OnCameraFinishedMovement();
	}

	public void endOperationStage()
	{
		_surgerycontroller.finishOperationBlock();
	}

	public void moveCameraUpdate(float dt)
	{
		// While paused, the timer does not advance, so the movement holds its place.
		if (_surgerycontroller.HudLogic.IsPaused)
            return;
		
		_movingCameraTimer += dt;
		// The last frame snaps to the exact end values so the camera settles where the definition
		// says, whatever the frame timing.
		if(_movingCameraTimer >= _movingCameraDefinition.moveTime)
		{
			moveCamera(_movingCameraDefinition.endPosition, _movingCameraDefinition.endTarget, _movingCameraDefinition.camRotation, _movingCameraDefinition.endCamSize);
			_movingCameraDefinition = null;
			_movingCamera = false;
			if(onEndCameraMovement != null)
				onEndCameraMovement();
			if(_useFadeAlpha)
			{
				_surgerycontroller.setBlackOutAlpha(_fadeDirEnterStage ? 0 : 1);
			}
			// Removing itself during the event call is fine, because the invocation already in
			// progress keeps its own delegate list.
			updateOperationStage -= moveCameraUpdate;
		}
		else
		{
			// Quadratic ease-out, p = 1 - (1 - t)^2. For example, moveTime 2 and timer 1 give t
			// 0.5 and p 0.75, so three quarters of each offset is covered at half time.
			float p = 1 - Mathf.Pow(1 - _movingCameraTimer / _movingCameraDefinition.moveTime, 2);
			Vector3 camPosition = _movingCameraDefinition.startPosition + _movingCameraDefinition.dirPosition * p;
			Vector3 camTarget = _movingCameraDefinition.startTarget + _movingCameraDefinition.dirTarget * p;
			float camSize = _movingCameraDefinition.startCamSize + _movingCameraDefinition.deltaSize * p;
			moveCamera(camPosition, camTarget, _movingCameraDefinition.camRotation, camSize);
			if(_useFadeAlpha)
				_surgerycontroller.setBlackOutAlpha(_fadeDirEnterStage ? 1 - p : p);
		}
	}
		
	public void moveCamera(Vector3 camPosition, Vector3 camTarget, float camRotation, float camSize)
	{
		_mainCamera.transform.position = camPosition;
		Vector3 dir = camTarget - camPosition;
		dir.Normalize();
		_mainCamera.transform.forward = dir;
		// After the camera faces the target, it is rolled by camRotation degrees around its view
		// direction.
		_mainCamera.transform.RotateAround(camPosition, dir, camRotation);
		_mainCamera.orthographicSize = camSize;
		// Each camera change is copied to the lines camera so that both render from the same view.
		moveLineCameraToMainCamera();
	}

	public void moveLineCameraToMainCamera()
	{
		_lineCamera.transform.position = _mainCamera.transform.position;
		_lineCamera.transform.forward = _mainCamera.transform.forward;
		_lineCamera.transform.rotation = _mainCamera.transform.rotation;
		_lineCamera.orthographicSize = _mainCamera.orthographicSize;
		_lineCamera.fieldOfView = _mainCamera.fieldOfView;
		_lineCamera.orthographic = _mainCamera.orthographic;
	}

	private void onPress(Vector2 fingerPos)
	{
		// Input is dropped during camera movement or pause. During a QTE the handlers are
		// unsubscribed entirely.
		if(_movingCamera || _surgerycontroller.HudLogic.IsPaused)
			return;
				
		if(_activeWound != null)
			_activeWound.onPress(fingerPos);
		else
			_activeOpActionController.onPress(fingerPos);
	}
	
	private void onPressing(Vector2 fingerPos)
	{
		if(_movingCamera || _surgerycontroller.HudLogic.IsPaused)
			return;
		
		if(_activeWound != null)
		{
			_activeWound.onPressing(fingerPos);
			RaycastHit hit;
			// Rays from the finger's screen point into the scene. Only hits whose collider has a
			// MeshFilter are passed to checkHit.
			Ray ray = _mainCamera.ScreenPointToRay(fingerPos);
			if(Physics.Raycast(ray, out hit))
			{
				MeshFilter meshFilter = hit.collider.GetComponent<MeshFilter>();
				if(meshFilter != null)
				{
					_activeWound.checkHit(fingerPos, meshFilter, hit);
				}
			}
		}
		else
			_activeOpActionController.onPressing(fingerPos);
		
	}
	
	private void onRelease()
	{
		if(_movingCamera || _surgerycontroller.HudLogic.IsPaused)
			return;
		
		if(_activeWound != null)
			_activeWound.onRelease();
		else
			_activeOpActionController.onRelease();
	}

	/// <summary>
	/// Called when the wound is complete. On the last block of the operation there is no fade and
	/// the HUD timer is paused. A wound plays the end camera movement before endOperationStage
	/// runs, while an action controller ends at once. Next-stage music starts, and the tool sound
	/// and all VFX stop.
	/// </summary>
	public void woundReady()
	{
		_useFadeAlpha = !_surgerycontroller.isEndOperationBlock();
		if (!_useFadeAlpha)
		{
			_surgerycontroller.HudLogic.PauseTimer(true);
		}
		_fadeDirEnterStage = false;
		if(_activeWound)
		{
			onEndCameraMovement = new onEndCameraMovementHandler(endOperationStage);
			startCameraMovement(_endCameraMovement);	
		}
		else
		{
			endOperationStage();
		}
		_surgerycontroller.StartNextStageMusic();
		StopSfxForActiveTool();
		VFXManager.Instance.StopAllActiveVFX();
	}
	/// <summary>
	/// Gets the current selected tool. Should be called when using a fix based tool, to know the correct tool to apply
	/// </summary>
	/// <returns>The current selected tool.</returns>
	public OperationToolEntries getCurrentSelectedTool()
	{
		return _surgerycontroller.getCurrentTool();
	}

	public void showMessage(string id)
	{
		// Messages are suppressed during a QTE.
		if(! _isOnQte)
			_surgerycontroller.showMessage(id);
	}

	public void ShowGoodFeedback()
	{
		_surgerycontroller.HudLogic.ShowGoodFeedback();
	}

	public void ShowBadFeedback()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
		_surgerycontroller.HudLogic.ShowBadFeedback();
		SpecialMessages msg = SpecialMessages.None;
		if(_activeWound != null)
			msg = _activeWound.getMistakeMessage();
		else
			msg = _activeOpActionController.getMistakeMessage();
		// The message enum value is used as a 1-based index into the stage's special messages. See
		// showSpecialMessage.
		showSpecialMessage((int)msg);
	}

	public void InflictLifeDamange()
	{
		_surgerycontroller.HudLogic.InflictLifeDamage(true);
	}

	public void ShowWrongToolMessage()
	{
		SpecialMessages msg = SpecialMessages.None;
		if(_activeWound != null)
			msg = _activeWound.getWrongToolMessage();
		else
			msg = _activeOpActionController.getWrongToolMessage();
		showSpecialMessage((int)msg);
	}

	public void ShowCorrectToolMessage(OperationToolEntries buttonType)
	{
		SpecialMessages msg = SpecialMessages.None;
		if(_activeWound != null)
			msg = _activeWound.getCorrectToolMessage(buttonType);
		else
			msg = _activeOpActionController.getCorrectToolMessage(buttonType);
		// The first time a message appears it is shown and remembered. After that, the current HUD
		// message is hidden instead.
		if(_rightToolMessagesShown.Contains(msg))
		{
			getHudLogic().hideMessage();
		}
		else 
		{
			showSpecialMessage((int)msg);
			_rightToolMessagesShown.Add(msg);
		}
		if(_activeWound != null)
			_activeWound.showToolTutorial();
	}

	public void ShowSelectToolGlow(OperationToolEntries tool)
	{
		// The tool is recorded even when already selected. The glow is shown only when the player
		// does not have it selected.
		_currentNeededTool.Add(tool);
		if (_surgerycontroller.getCurrentTool() != tool)
		{
			_surgerycontroller.HudLogic.SetToolGlow(tool, _forceToolHighlight);
		}
	}

	public void ResetToolGlows()
	{
		_currentNeededTool.Clear();
		_surgerycontroller.HudLogic.ResetToolGlows();
	}

	public void operationMistake(Vector2 lastFingerPos)
	{
		_surgerycontroller.operationMistake(lastFingerPos);
	}

	public bool isInMistakeArea(Vector2 lastFingerPos)
	{
		return _surgerycontroller.isInMistakeArea(lastFingerPos);
	}

	public void operationChangeState()
	{
		_surgerycontroller.operationChangeState();
	}

	public List<OperationToolEntries> CurrentNeededTool
	{
		get {
			return _currentNeededTool;
		}
	}

	public LineRenderer getLineRenderer()
	{
		return _stitchLine;
	}

	public void SetVfxForCurrentTool()
	{
		for (int i = 0; i < _toolsVfxConfiguration.Count; i++)
		{
			// The result is cached, so this must be called again after the tool changes. With no
			// matching pair, the cache is set to Unassigned.
			if (_toolsVfxConfiguration[i].Tool == _surgerycontroller.getCurrentTool())
			{
				_vfxForCurrentTool = _toolsVfxConfiguration[i].vfxForActiveTool;
				return;
			}
		}
		_vfxForCurrentTool = VFXId.Unassigned;
	}

	public VFXId GetVFXForCurrentTool()
	{
		return _vfxForCurrentTool;
	}

	public void showStartMessage()
	{
		showMessage(_stageData.Startmessageid);
	}

	public void showEndMessage()
	{
		showMessage(_stageData.Endmessageid);
	}

	public void showSpecialMessage(int number)
	{
		// The index is 1-based: 1 shows Specialmessages[0], while zero, negative or too-large
		// numbers show nothing.
		if(number <= 0 || number > _stageData.Specialmessages.Length)
		{
			return;
		}
		showMessage(_stageData.Specialmessages[number-1]);
	}

	public void addSurgeryAction(int amount = 1)
	{
		_surgerycontroller.addSurgeryAction(amount);
	}

	public void addToolEfficiency(float efficiency)
	{
		_surgerycontroller.addToolEfficiency(efficiency);
	}

	public WoundHelpersLogic getWoundHelper()
	{
		return _surgerycontroller.HudLogic.woundHelperLogic;
	}

	public OperationHudLogic getHudLogic()
	{
		return _surgerycontroller.HudLogic;
	}

	public void SetSpecialSFXState(AudioManager.SpecialSFXState state)
	{
		_currentSpecialSfxState = state;
	}

	public void setProgressSteps(int number)
	{
		_totalSteps = number;
		_surgerycontroller.HudLogic.setProgressSteps(number);
		// The literal "None" means the stage has no QTE. A Steptoshowqte of zero or less picks a
		// random step. Range's upper bound is exclusive for ints, so for 5 steps it picks 1 to 5.
		if(_stageData.Qteid != "None")
		{
			if(_stageData.Steptoshowqte <= 0)
				_stepToShowQte = UnityEngine.Random.Range(1, number + 1);
			else
				_stepToShowQte = _stageData.Steptoshowqte;
		}
	}

	public void succeedProgressStep()
	{
		_surgerycontroller.HudLogic.succeedProgressStep();
		_currentStepProgress += 1;
		// Fires only when progress equals the chosen step. For example, with step 3 it fires right
		// after the third success.
		if(_stepToShowQte == _currentStepProgress && _stageData.Qteid != "None")
		{
			startQte();
		}
	}

	public bool isEndStep()
	{
		return _currentStepProgress >= _totalSteps;
	}

	public void PlaySfxForActiveTool()
	{
		// Only one tool sound runs at a time. StopSfxForActiveTool resets the state to None so the
		// next call can start a sound again.
		if (_activeToolSfx == AudioEventsType.None)
		{
			bool isLooping = false;
			bool isRightAudio = false;
			AudioEventsType introSfx = AudioEventsType.None;
			AudioEventsType loopSfx = AudioEventsType.None;

			var currentTool = getCurrentSelectedTool();
			switch (currentTool)
			{
				case OperationToolEntries.LASER:
					introSfx = AudioEventsType.UseLaserIntro;
					loopSfx = AudioEventsType.UseLaserLoop;
					isLooping = false;
					isRightAudio = true;
					break;
				case OperationToolEntries.APPLICATOR:
					introSfx = AudioEventsType.UseApplicatorStart;
					if(_vfxForCurrentTool == VFXId.ToolApplicatorHealing)
						loopSfx = AudioEventsType.HealBurnAction;
					else
						loopSfx = AudioEventsType.UseApplicatorLoop;
					isLooping = false;
					isRightAudio = true;
					break;
				case OperationToolEntries.SCALPEL:
					introSfx = AudioEventsType.UseScalpelStart;
					if(_currentSpecialSfxState == AudioManager.SpecialSFXState.TumorRemoval)
						loopSfx = AudioEventsType.RemoveTumorAction;
					else
						loopSfx = AudioEventsType.UseScalpelLoop;
					isLooping = false;
					isRightAudio = true;
					break;
				case OperationToolEntries.SUCTION:
					introSfx = AudioEventsType.UseSuctionLoop;
					loopSfx = AudioEventsType.UseSuctionLoop;
					isLooping = false;
					isRightAudio = true;
					break;
			}

			// For a tool outside the switch, introSfx stays None, so nothing plays and the state
			// stays None.
			_activeToolSfx = introSfx;
			
			if(_activeToolSfx != AudioEventsType.None)
			{
				// The intro and the follow-on loop are passed together, along with the flags set
				// by the tool case.
				Singleton<AudioManager>.Instance.PlaySFX(_activeToolSfx, isLooping, loopSfx, isRightAudio);
			}
		}
	}
		
	public void StopSfxForActiveTool()
	{
		if (_activeToolSfx != AudioEventsType.None)
		{
			_activeToolSfx = AudioEventsType.None;
			Singleton<AudioManager>.Instance.StopCurrentSFX();
		}
	}

	private void startQte()
	{
		// Input is unsubscribed and the tool sound stopped before the controller runs the QTE.
		// onEndQte reverses both.
		_isOnQte = true;
		disableInputs();
		StopSfxForActiveTool();
		_surgerycontroller.startOpblockQte();
	}

	public void onEndQte()
	{
		_isOnQte = false;
		enableInputs();
		// The warning music replays if the controller has it, otherwise the stage music starts
		// again.
		Singleton<AudioManager>.Instance.StopCurrentMusic(false);
		if (!_surgerycontroller.TryReplayWarningMusic())
		{
			_surgerycontroller.StartMusic(stageMusic, stageAmbienceMusic, stageSnapshot);
		}
		if(_activeWound != null)
		{
			// If the QTE came on the final step, the wound is finished here with the end message
			// and woundReady, rather than handed back to it.
			if(_currentStepProgress >= _totalSteps)
			{
				showEndMessage();
				woundReady();
			}
			else
			{
				_activeWound.onEndQte();
			}
		}
		else
		{
			_activeOpActionController.onEndQte();
		}
	}

	public void setBlackOutAlpha(float alpha)
	{
		_surgerycontroller.setBlackOutAlpha(alpha);
	}

	public bool isEndOperationBlock()
	{
		return _surgerycontroller.isEndOperationBlock();
	}

	public void endOperationPauseTimer()
	{
		_surgerycontroller.HudLogic.PauseTimer(true);
	}

	/// <summary>
	/// Serializable so that the _toolsVfxConfiguration list can be edited in the Unity inspector.
	/// </summary>
	[Serializable]
	public class VfxActiveToolsConfig
	{
		public OperationToolEntries Tool;
		public VFXId vfxForActiveTool;
	}
}
