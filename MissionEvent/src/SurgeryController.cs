/*
 * Loads a surgery's operation blocks and quick-time-event (QTE) blocks from asset bundles, then
 * plays the blocks one at a time. loadOpblocksRoutine must finish, which sets loaded, before Init
 * runs, because Init indexes the loaded block list to show block 0. Each stage calls
 * finishOperationBlock to advance, and after the last block the end screen is shown. A QTE
 * interrupts the current stage: startOpblockQte fades to black and swaps the main HUD for the QTE
 * HUD, carrying life, errors and time across. onFinishQteBlock then steps through the QTE elements
 * and copies the state back before fading in.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using System;

public class SurgeryController : MonoBehaviour
{
	private int _baseReputation;
	public int baseReputation { get { return _baseReputation; } }

	private int _bonusReputation;
	public int bonusReputation { get { return _bonusReputation; } }

    private int _surgeryCash;
    public int SurgeryCash { get { return _surgeryCash; } }

    public LineRenderer stitchLine;

	public enum MoveType
	{
		None,
		ZoomInStart,
		ZoomInEnter,
		ZoomOutExit,
		ZoomOutEnd
	}

	public class OperationBlock
	{
		public OperationStage operationStage;
		public MoveType enterCameraType;
		public MoveType exitCameraType;
	}
	
	/// <summary>
	/// Index into operationBlocks of the block being played; finishOperationBlock moves it to the
	/// block count once the last block is finished.
	/// </summary>
	private int _currentOperationBlock = 0;
	/// <summary>
	/// First set to the number of configured ids, then reset after loading to the number of blocks
	/// actually loaded.
	/// </summary>
	private int _totalOperationBlocks = 0;
	private OperationStage _currentOperationStage = null;
    public OperationStage CurrentOperationStage { get { return _currentOperationStage; } }



    private OperationHudLogic _hudLogic;
	public OperationHudLogic HudLogic { get { return _hudLogic; } }

	private OperationQteHudLogic _qteHudLogic;
	public OperationQteHudLogic QteHudLogic { get { return _qteHudLogic; } }

	private float _operationTime;
	public float operationTime { get { return _operationTime; } }

	private float _parTime;
	public float parTime { get { return _parTime; } }


	private bool _loaded;
	public bool loaded { get { return _loaded; } }

	/// <summary>
	/// One entry per opblock id found in DataManager, in data order; ids that are not found are
	/// skipped, so indexes can differ from the configured id list.
	/// </summary>
	private List<OperationBlock> operationBlocks = new List<OperationBlock>();

	/// <summary>
	/// QTE element instances keyed by element id, shared by all opblocks so an element used by
	/// several QTEs is instantiated only once.
	/// </summary>
	private Dictionary<string, QteBlock> _qteBlocks = new Dictionary<string, QteBlock>();

	/// <summary>
	/// MAX is the value held while no tool has been chosen in the current block; it is restored on
	/// every block change.
	/// </summary>
	private OperationToolEntries _currentTool = OperationToolEntries.MAX;

	private int _surgeryActions = 0;
	public int surgeryActions { get { return _surgeryActions; } }

	private bool _isPlayingQte = false;
	public bool IsPlayingQte { get { return _isPlayingQte; } }

	/// <summary>
	/// Running sum and sample count, divided in getToolsEfficiency to give the average efficiency.
	/// </summary>
	private float _sumToolEfficiency = 0;
	private int _sumToolEfficiencyAmmount = 0;

	private BriefSceneController _sceneController;
    
    private OperationsMainDataEntriesData _operationData;

    private AssetLoaderAsyncOperation _loader;

    /// <summary>
    /// For each configured id, the QTE elements are loaded before the stage prefab, and each load
    /// waits on the shared loader. Stage instances are parented here, placed at the origin and
    /// deactivated until shown. Camera move types are read at the same index i as the id, so the
    /// enter and exit type arrays must be at least as long as Opblocks.
    /// </summary>
    public IEnumerator loadOpblocksRoutine(OperationsMainDataEntriesData opData, BriefSceneController sc)
    {
    	_sceneController = sc;
        _operationData = opData;

        // A single loader is reused for every asset; each load waits for IsDone before the next
        // Init, so two loads never run at once.
        _loader = gameObject.AddComponent<AssetLoaderAsyncOperation>();

        _totalOperationBlocks = _operationData.Opblocks.Length;
        _operationTime = _operationData.Time;
        _parTime = 0;

        for (int i = 0; i < _totalOperationBlocks; i++)
        {
            string opBlockId = _operationData.Opblocks[i];
            OperationsOpblocksDataEntriesData opblockData = null;

			Singleton<DataManager>.Instance.OperationsOpblocksDataMap.TryGetValue(opBlockId, out opblockData);

            if (opblockData != null)
            {
            	if (opblockData.Qteid != "None")
				{
					// Yielding on the nested coroutine keeps the QTE loads from sharing _loader
					// with the prefab load below.
					yield return StartCoroutine(loadQteRoutine(opblockData));
				}

            	GameLog.Log("Loading opblockData " + opblockData.Assetname + " from AB " + opblockData.Assetbundlename);
				_loader.Init(opblockData.Assetname, opblockData.Assetbundlename, true);

				while (!_loader.IsDone) 
				{
					yield return null;
				}

				GameObject opBlock = _loader.LoadedObject as GameObject;

				//instantiate the AssetBundles
				GameObject operation = Instantiate(opBlock);

				//Move the new instance of AssetBundle to the parent
				operation.transform.parent = gameObject.transform;
				operation.transform.position = Vector3.zero;
				operation.transform.rotation = new Quaternion();
				OperationStage os = operation.GetComponent<OperationStage>();
                operation.SetActive(false);
                os.stageData = opblockData;


                OperationBlock block = new OperationBlock();
				block.operationStage = os;
				// Enum names come from the operation data as strings and are parsed into MoveType.
				block.enterCameraType = Constants.ParseEnum<MoveType>(_operationData.Entercameratype[i]);
				block.exitCameraType = Constants.ParseEnum<MoveType>(_operationData.Exitcameratype[i]);

				operationBlocks.Add(block);
				// Par time is the sum over loaded blocks only; a missing id adds nothing.
				_parTime += opblockData.Partime;

				if (os == null)
				{
					GameLog.LogError("Operation prefab " + opBlock.name + " doesn't have OperationStage script");
				}
			}
			else
			{
				GameLog.LogError("opblock Id not found: " + opBlockId);
			}
        }
        // For example, five configured ids with one missing leave four blocks, so the run ends
        // after the fourth block.
        _totalOperationBlocks = operationBlocks.Count;
        _loaded = true;
    }

    /// <summary>
    /// Loads each element of the opblock's QTE configuration that is not already cached and parents
    /// it to the scene's QteContainer with unit scale. Each element stays inactive until the QTE
    /// sequence reaches it.
    /// </summary>
    public IEnumerator loadQteRoutine(OperationsOpblocksDataEntriesData opBlockData)
    {
		QteDataEntriesData qteData;
		Singleton<DataManager>.Instance.QteDataMap.TryGetValue(opBlockData.Qteid, out qteData);
		if (qteData != null) {

			for (int i = 0; i < qteData.Qteelements.Length; i++) {

				// Skipping cached ids lets the same element be shared between QTEs, and it keeps
				// Add below from throwing on a duplicate key.
				if (_qteBlocks.ContainsKey(qteData.Qteelements[i])) continue;

				QteElementsDataEntriesData qteBlockData;
				Singleton<DataManager>.Instance.QteElementsDataMap.TryGetValue(qteData.Qteelements[i], out qteBlockData);
				if (qteBlockData != null) {
					GameLog.Log("Loading Qte block " + qteBlockData.Assetname + " from AB " + qteBlockData.Assetbundlename);
					_loader.Init(qteBlockData.Assetname, qteBlockData.Assetbundlename, true);

					while (!_loader.IsDone) {
						yield return null;
					}

					GameObject qteBlockBase = _loader.LoadedObject as GameObject;

					//instantiate the AssetBundles
					GameObject qte = Instantiate(qteBlockBase);

					//Move the new instance of AssetBundle to the parent
					qte.transform.parent = _sceneController.QteContainer.transform;
					qte.transform.position = Vector3.zero;
					qte.transform.rotation = new Quaternion();
					qte.transform.localScale = Vector3.one;
					QteBlock qteBlock = qte.GetComponent<QteBlock>();
					qte.SetActive(false);

					_qteBlocks.Add(qteBlockData.Entryid, qteBlock);
				}
			}
		}
    }

    /// <summary>
    /// Resets the per-run counters and shows the first block; operationBlocks must already be
    /// filled by loadOpblocksRoutine.
    /// </summary>
    public void Init(BriefSceneController controller)
	{
		_sceneController = controller;

		_hudLogic = controller.HudLogic;
		_qteHudLogic = controller.QteHud;
		_currentOperationBlock = 0;
		_surgeryActions = 0;
		_sumToolEfficiency = 0;
		_sumToolEfficiencyAmmount = 0;

        _isPlayingQte = false;

		showOperationBlock(_currentOperationBlock);
	}

	/// <summary>
	/// Advances to the next block, clearing the HUD selection and the chosen tool. Past the last
	/// block it shows the end screen and records tool usage for the current missions. Otherwise it
	/// hides the current stage before showing the next one.
	/// </summary>
	public void finishOperationBlock()
	{
		_currentOperationBlock++;

		_hudLogic.CleanSelectedButtons();

		_currentTool = OperationToolEntries.MAX;

		if (_currentOperationBlock >= _totalOperationBlocks)
		{
			//final
			_sceneController.ShowEndOperationScreen();
			Singleton<MissionManager>.Instance.SetCurrentMissionsDragToolsUsage();
			Singleton<MissionManager>.Instance.SetCurrentMissionsToolsUsage();
		}
		else
		{
			//next
            if(_currentOperationStage!=null)
            {
                _currentOperationStage.gameObject.SetActive(false);
            }
			showOperationBlock(_currentOperationBlock);
		}
	}

	/// <summary>
	/// Activates the stage, registers this controller with it and resets tool glows. It then hands
	/// the stage its enter and exit camera moves and the shared stitch line.
	/// </summary>
	private void showOperationBlock(int block)
	{
		OperationBlock aux = operationBlocks[block];
		_currentOperationStage = aux.operationStage;
        _currentOperationStage.gameObject.SetActive(true);
        _currentOperationStage.registerController(this);
		_hudLogic.ResetToolGlows();
		_currentOperationStage.setInitData(aux.enterCameraType, aux.exitCameraType, stitchLine);
    }

	public void changedTool(OperationToolEntries tool)
	{
		// Reselecting the same tool returns early, so its VFX is not stopped and restarted.
		if (_currentTool == tool)
			return;

		_currentTool = tool;

		Singleton<VFXManager>.Instance.StopVFX(_currentOperationStage.GetVFXForCurrentTool());
		_currentOperationStage.SetVfxForCurrentTool();
	}

	public OperationToolEntries getCurrentTool()
	{
		return _currentTool;
	}

	public void setBlackOutAlpha(float alpha)
	{
		_hudLogic.setBlackOutAlpha(alpha);
	}

	public bool isStartOperationBlock()
	{
		return _currentOperationBlock == 0;
	}

	public bool isEndOperationBlock()
	{
		// With four blocks, this is true while the index is 3.
		return _currentOperationBlock == (_totalOperationBlocks-1);
	}

	public void showMessage(string id)
	{
		_hudLogic.showMessage(id);
	}

	public void operationMistake(Vector2 lastFingerPos)
	{
		_hudLogic.operationMistake(lastFingerPos);
	}

	public bool isInMistakeArea(Vector2 lastFingerPos)
	{
		return _hudLogic.isInMistakeArea(lastFingerPos);
	}

	public void operationChangeState()
	{
		_hudLogic.operationChangeState();
	}

    /// <summary>
    /// Warning music is left playing when the scene reports it is active; ambience either starts or
    /// the current one stops. The mixer snapshot changes over 0.5 seconds.
    /// </summary>
    public void StartMusic(IntroloopAudio musicToPlay, AudioClip ambienceToPlay, AudioMixerSnapshot snapShotToPlay)
    {
        if (!_sceneController.IsPlayingWarningMusic)
        {
            Singleton<AudioManager>.Instance.PlayMusic(musicToPlay, true);
        }
        if (ambienceToPlay != null)
        {
            Singleton<AudioManager>.Instance.PlayMusic(ambienceToPlay, true, true, false);
        }
        else
        {
            Singleton<AudioManager>.Instance.StopCurrentAmbience();
        }
        Singleton<AudioManager>.Instance.TransitionToSnapshot(snapShotToPlay, 0.5f);
    }

    public void StartNextStageMusic()
    {
        // Uses the music of the following block rather than the current one, and does nothing
        // while on the last block.
        if (_currentOperationBlock + 1 < operationBlocks.Count)
        {
            OperationBlock aux = operationBlocks[_currentOperationBlock + 1];
            StartMusic(aux.operationStage.stageMusic, aux.operationStage.stageAmbienceMusic, aux.operationStage.stageSnapshot);
        }

    }

    public Camera getOperationCamera()
	{
		return _sceneController.operationCamera;
	}
	
	public Camera getLinesCamera()
	{
		return _sceneController.linesCamera;
	}

	public void addSurgeryAction(int amount)
	{
		_surgeryActions += amount;
	}

	public void addToolEfficiency(float efficiency)
	{
		_sumToolEfficiency += efficiency;
		_sumToolEfficiencyAmmount++;
	}

	public float getToolsEfficiency()
	{
		// Returning 0 when nothing was recorded avoids a division by zero; samples 0.8 and 0.6
		// give 0.7.
		if (_sumToolEfficiencyAmmount == 0)
			return 0;

		return (_sumToolEfficiency / _sumToolEfficiencyAmmount);
	}

	/// <summary>
	/// Element ids of the running QTE and the index of the element now playing; set in
	/// startOpblockQte.
	/// </summary>
	string[] _activeQteConfig;
	int _activeQteStep;

	/// <summary>
	/// Shows the start message and alert, pauses the surgery timer and switches to QTE music. The
	/// fade and UI swap then run in startQteAndFade.
	/// </summary>
	public void startOpblockQte()
    {
		QteDataEntriesData qteData;
		Singleton<DataManager>.Instance.QteDataMap.TryGetValue(_currentOperationStage.stageData.Qteid, out qteData);
		_activeQteConfig = qteData.Qteelements;
		_activeQteStep = 0;

		showMessage(qteData.Startmessage);

		_hudLogic.showQteAlert();
		_hudLogic.PauseTimer(true);

		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.QteAlert, false, AudioEventsType.None, false, false);

		Singleton<AudioManager>.Instance.StopCurrentMusic(false);
		Singleton<AudioManager>.Instance.PlayMusic(_sceneController._qteMusic, false, true, true);

		StartCoroutine(startQteAndFade());
	}

	public void onFinishQteBlock()
	{
		// Hides the element just finished; while more remain, the next one is activated and
		// initialised with false, meaning it is not the first.
		_activeQteStep++;

		if (_activeQteStep < _activeQteConfig.Length) {

			QteBlock prevQte = _qteBlocks[_activeQteConfig[_activeQteStep - 1]];
			prevQte.gameObject.SetActive(false);

			QteBlock qte = _qteBlocks[_activeQteConfig[_activeQteStep]];
			qte.gameObject.SetActive(true);
			qte.init(this, _sceneController, false);
		}
			
		// End of qtes, fadeout
		else 
		{
			// After the last element, the stage and main HUD come back while the screen is still
			// black. Life and errors are copied back from the QTE HUD, and endQteAndFade fades the
			// view in.
			QteBlock lastQte = _qteBlocks[_activeQteConfig[_activeQteStep - 1]];
			lastQte.gameObject.SetActive(false);

			_currentOperationStage.gameObject.SetActive(true);
			_hudLogic.gameObject.SetActive(true);

			_hudLogic.hideQteAlert();
			_qteHudLogic.gameObject.SetActive(false);

			//Bring back the previous camera for surgery messages
			_sceneController.SurgeryMessageLogic.changeCamera(false);

			// Copy final qte states before pooling the container, that contains the initialized state
			_hudLogic.LifeLabelLogic.forceCurrentLife(_qteHudLogic.LifeLabelLogic.getRemainingLife());
			_hudLogic.LifeLabelLogic.forceErrorCount(_qteHudLogic.LifeLabelLogic.getErrors());

			setBlackOutAlpha(1f);
			_isPlayingQte = false;
			StartCoroutine(endQteAndFade());
		}
	}

	/// <summary>
	/// Stores all pooled VFX, waits the alert time and then fades to black. Only once fully black
	/// does it swap the stage and HUD for the QTE HUD, copying life, errors and remaining time into
	/// it. The first element is started with true, and IsPlayingQte turns true last.
	/// </summary>
	public IEnumerator startQteAndFade()
	{
		Singleton<VFXPoolManager>.Instance.StoreAll();

		yield return new WaitForSeconds(_sceneController.QteAlertTime);

		float timer = 0f;
		float fadeTime = _sceneController.QteFadeTime;
		while (timer < fadeTime)
		{
			setBlackOutAlpha(fadeCalculation(timer, fadeTime));
			timer += Time.deltaTime;
			yield return null;
		}
		// The loop can exit below full opacity, so alpha is forced to exactly 1.
		setBlackOutAlpha(1f);

		_currentOperationStage.gameObject.SetActive(false);
		_hudLogic.gameObject.SetActive(false);

		_qteHudLogic.gameObject.SetActive(true);
		_qteHudLogic.InitLife(_sceneController);

		// Copy life state from the main UI to the qte UI
		_qteHudLogic.LifeLabelLogic.forceCurrentLife(_hudLogic.LifeLabelLogic.getRemainingLife());
		_qteHudLogic.LifeLabelLogic.forceErrorCount(_hudLogic.LifeLabelLogic.getErrors());
		_qteHudLogic.setTime(_hudLogic.getRemainingTime());

		//Change the SurgeryMessageLogic to point to the QTE UI
		_sceneController.SurgeryMessageLogic.changeCamera(true);
		_hudLogic.hideMessage();

		QteBlock qteToUse = _qteBlocks[_activeQteConfig[_activeQteStep]];
		qteToUse.gameObject.SetActive(true);
		qteToUse.init (this, _sceneController, true);

		_isPlayingQte = true;
	}

	public IEnumerator endQteAndFade()
	{
		float timer = 0f;
		float fadeTime = _sceneController.QteFadeTime;
		while (timer < fadeTime)
		{
			// The same easing inverted, taking the overlay from black back to clear.
			setBlackOutAlpha(1f - fadeCalculation(timer, fadeTime));
			timer += Time.deltaTime;
			yield return null;
		}
		setBlackOutAlpha(0f);

		// Special calls for the state pattern
		_currentOperationStage.onEndQte();

		// If current keyframe is last, do not resume timer
		if (!isEndOperationBlock() || !_currentOperationStage.isEndStep())
		{
			_hudLogic.ResumeTimer();
		}
	}

	/// <summary>
	/// Quadratic ease-out, 1 - (1 - t/T)^2: with T = 1, t = 0.5 gives 0.75, t = 0 gives 0 and t = 1
	/// gives 1.
	/// </summary>
	private float fadeCalculation(float currentTime, float totalTime)
	{
		float ret = 1 - Mathf.Pow(1 - (currentTime / totalTime), 2);
		return ret;
	}

	/// <summary>
	/// Acts on the element at the current QTE step, so it needs a QTE started by startOpblockQte.
	/// </summary>
	public void pauseQte() 
	{
		QteBlock qte = _qteBlocks[_activeQteConfig[_activeQteStep]];
		qte.pause();
	}

	public void resumeQte() 
	{
		QteBlock qte = _qteBlocks[_activeQteConfig[_activeQteStep]];
		qte.resume();
	}

	public bool isQtePaused()
	{
		QteBlock qte = _qteBlocks[_activeQteConfig[_activeQteStep]];
		return qte.Paused;
	}

	public bool isOnQteState(QteStates state)
	{
		QteBlock qte = _qteBlocks[_activeQteConfig[_activeQteStep]];
		return qte.State == state;
	}

    public bool TryReplayWarningMusic()
    {
        return _sceneController.TryReplayWarningMusic();
    }
}
