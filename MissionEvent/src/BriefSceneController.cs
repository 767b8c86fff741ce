/*
 * Runs a surgery mission scene. It builds a brief screen listing one or more operation parts and
 * creates a SurgeryController for each part. The player starts the parts one at a time, and the
 * whole mission is scored at the end. InitSequence chooses the operations: either the fixed list
 * from the model, or a random grinding surgery picked by the profile's difficulty level.
 * loadOperations then loads every controller and sums the mission totals. selectOperation hands
 * control to one controller, finishOperationPart returns to the brief screen and decides whether
 * the mission ends, and ShowScoreScreen turns the result into speed, accuracy, efficiency, score
 * and reputation. _selectedOperation, _finishOperations and the ordered screen list are shared
 * state, and all these steps index them by the same position.
 */
using UnityEngine;
using System.Collections;
using System;
using SelriNex.Unity.ABSystem;
using SelriNex.Unity.Helpers.I2Localization;
using System.Collections.Generic;
using UnityEngine.UI;
using SelriNex.Unity.Helpers.PrefabPools;
using SelriNex.Unity.Metrics;
using I2.Loc;
using SelriNex.Unity.Analytics;
using SelriNex.Unity.Helpers.PlayerData;
using SelriNex.Unity.Metrics.Events;


/// <summary>
/// InitSequence adds the TimeManager connection-error handler and OnDispose removes it, so keep the
/// two paired. If InitSequence stops early before subscribing, the removal in OnDispose is
/// harmless, because removing a delegate that was never added does nothing in C#.
/// </summary>
public class BriefSceneController : SceneController
{
    #region Serialized Fields
    

    [SerializeField]
    private OperationHudLogic _hudLogic;

    [SerializeField]
    private PlayerTopBarLogic _playerHudLogic;


    [SerializeField]
    private SurgeryMessageSystemLogic _surgeryMessageLogic;

    public GameObject briefScreen;
    private SurgeryController _operationController;
    public Camera operationCamera;
    public Camera linesCamera;
    public Animator operationButtonsAnimator;
    /// <summary>
    /// Button slots in inspector order. InitSequence copies them into _operationScreensOrdered in
    /// an order chosen by the part count. selectOperation receives indexes into this original
    /// array, not into the ordered list.
    /// </summary>
    public OperationScreens[] operationScreens;

    public GameObject lineHelper;

    public GameObject descriptionDialogueContent;
    public GameObject briefTitle;
    public Text description;

    public Text operationDifficulty;

    /// <summary>
    /// Pairs a background object with the difficulty levels it stands for. InitSequence shows the
    /// target when any listed value equals the loaded Difficultylevel and hides it otherwise, so
    /// one target can cover several levels.
    /// </summary>
    [System.Serializable]
    public struct DifficultyImage
    {
        public GameObject target;
        public int[] targetDifficulties;
    }
    public DifficultyImage[] operationDifficultyBackgrounds;

    public Text operationLifePoints;
    public Text operationTotalTime;

    [SerializeField]
    private BriefScreenLogic _briefScreenLogic;

    [SerializeField]
    private ScoreScreenLogic _scoreScreenLogic;

    [SerializeField]
    private EndOperationScreenLogic _endOperationScreenLogic;

    [SerializeField]
    private EndOperationScreenLogic _failOperationScreenLogic;

    [SerializeField]
    private UnlockRewardScreenLogic _unlockRewardScreenLogic;

    [SerializeField]
    private PauseScreenLogic _pauseScreenLogic;

    /// <summary>
    /// Serialized, but ShowScoreScreen overwrites it with the mission result before the score
    /// screen opens.
    /// </summary>
    [SerializeField]
    private bool _operationWon;

    public AssetLoaderAsyncOperation loader;

    #region Audio / Music Fields

    [Header("Audio Management")]
    public AudioEventAreaType[] AudioAreasUsedInScene;
    [SerializeField]
    private IntroloopAudio _briefingMenuMusic;

    [SerializeField]
    private IntroloopAudio _warningMusic;

    // Victory / Fail Audio Data:
    public AudioClip _finishedCompleteSurgeryMusic;
    public AudioClip _failedCompleteSurgeryMusic;

    public AudioClip _qteMusic;

    /// <summary>
    /// Becomes true in PlayWarningMusic. Nothing in this class sets it back, so once the warning
    /// music starts, PlayBriefSceneMusic stays silent for the rest of the scene.
    /// </summary>
    private bool _isPlayingWarningMusic;
    #endregion

    #region FTUE Related Fields
    [Header("FTUE Management")]
    [SerializeField]
    private GameObject _backButton;
    #endregion

    #region Main Thread Deactivation

    /// <summary>
    /// Each entry's TryToDeactivate is called once, near the end of InitSequence and before SFX
    /// loading.
    /// </summary>
    [SerializeField]
    private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;

    #endregion

    /// <summary>
    /// These five strings are localization term keys, picked from the I2 TermsPopup dropdown, that
    /// DisplayExitGamePopUp passes to the quit-application prompt.
    /// </summary>
    [SerializeField]
    [TermsPopup]
    private string _closeApplicationTitle;

    [SerializeField]
    [TermsPopup]
    private string _closeApplicationSecondaryTitle;

    [SerializeField]
    [TermsPopup]
    private string _closeApplicationDesc;

    [SerializeField]
    [TermsPopup]
    private string _closeApplicationConfirm;

    [SerializeField]
    [TermsPopup]
    private string _closeApplicationDeny;

    [Header("Qte Configuration")]
    [SerializeField]
    private OperationQteHudLogic _qteHud;

    [SerializeField]
    private GameObject _qteContainer;

    [SerializeField]
    private GameObject _countdownCanvas;

    [SerializeField]
    private Animator _countdownAnimator;

    /// <summary>
    /// Seconds that showCountdownRoutine keeps the countdown canvas visible before it resumes a
    /// paused QTE.
    /// </summary>
    [SerializeField]
    private float _countdownTime;

    #endregion

    #region Private Properties

    private OperationMainViewModel _operationModel; 
    //LIFE
    //TIME
    private int _surgeryLifePoints;
    /// <summary>
    /// Sum of every part's operationTime, set by loadOperations. The brief screen shows it,
    /// ShowScoreScreen subtracts the HUD's remaining time from it, and calculateSpeed uses it as
    /// the slowest end of the scale.
    /// </summary>
    private float _operationTime;
    //PAR TIME
    private float _parTime;

    private DifficultyDataData _difficultyData;

    private float _baseReputation;

    private int _surgeryCash;


    /// <summary>
    /// _surgeryControlers[i] runs _operations[i] and is shown through _operationScreensOrdered[i].
    /// The three lists share indexes, which is why selectOperation first translates a raw button
    /// index into a position in the ordered list.
    /// </summary>
    private List<SurgeryController> _surgeryControlers = new List<SurgeryController>();
    private List<OperationsMainDataEntriesData> _operations = new List<OperationsMainDataEntriesData>();
    private OperationsGrindingDataEntriesData _selectedGrindSurgery;
    /// <summary>
    /// -1 means no part is selected. Any other value is an index into _surgeryControlers and
    /// _operationScreensOrdered. selectButton sets it, and finishOperationPart resets it to -1
    /// after each part.
    /// </summary>
    private int _selectedOperation = -1;
    /// <summary>
    /// True until the first part starts. SelectedOperationRoutine uses it to start the mission
    /// timer and send the start analytics once; later parts only resume the timer.
    /// </summary>
    private bool _firstOperation = true;
    private int _totalOperations;
    private int _finishOperations;
    /// <summary>
    /// True from the first frame of SelectedOperationRoutine until its last step. While it is set,
    /// OnBackTransition ignores the back action.
    /// </summary>
    private bool _isInSelectedOperationTransition;

    /// <summary>
    /// True when the model names its operations. False means a grinding surgery is drawn at random,
    /// which changes where brief descriptions come from and sets fromGrinding in the saved surgery
    /// data.
    /// </summary>
    private bool _requiresSpecificOperations = false;
    private bool _insuranceActive;
    private bool _campaignActive;
    private bool _hypothermicActive;
    private bool _ragequit;
    private List<OperationScreens> _operationScreensOrdered = new List<OperationScreens>();

    /// <summary>
    /// Sum of each part's Difficulty, reported to analytics. It is separate from
    /// _operationModel.difficulty, which is the key that selects _difficultyData.
    /// </summary>
    private int _surgeryDifficulty;

    private Coroutine _runningQteCountdown;

    /// <summary>
    /// DateTime.MinValue marks a start time not yet recorded. OnFocus only sets the time while this
    /// value is still in place.
    /// </summary>
    private DateTime _tutorialStepStartTime = DateTime.MinValue;

    #endregion

    #region Getters

    public OperationHudLogic HudLogic
    {
        get { return _hudLogic; }
    }

    public PlayerTopBarLogic PlayerHudLogic
    {
        get { return _playerHudLogic; }
    }

    public SurgeryMessageSystemLogic SurgeryMessageLogic
    {
        get { return _surgeryMessageLogic; }
    }


    public SurgeryController operationController
    {
        get { return _operationController; }
    }

    public BriefScreenLogic BriefScreenLogic
    {
        get { return _briefScreenLogic; }
    }

    public ScoreScreenLogic ScoreScreenLogic
    {
        get { return _scoreScreenLogic; }
    }

    public EndOperationScreenLogic EndOperationScreenLogic
    {
        get { return _endOperationScreenLogic; }
    }
    public EndOperationScreenLogic FailOperationScreenLogic
    {
        get { return _failOperationScreenLogic; }
    }

    public UnlockRewardScreenLogic UnlockRewardScreenLogic
    {
        get { return _unlockRewardScreenLogic; }
    }

    public PauseScreenLogic PauseScreenLogic
    {
        get { return _pauseScreenLogic; }
    }

    public bool OperationWon
    {
        get { return _operationWon; }
    }

    public DifficultyDataData DifficultyData
    {
        get { return _difficultyData; }
    }

    public bool IsHypothermicActive
    {
        get { return _hypothermicActive; }
    }

    public bool IsPlayingWarningMusic
    {
        get { return _isPlayingWarningMusic; }
    }

    public int SurgeryLifePoints
    {
        get { return _surgeryLifePoints; }
    }

    public float operationTime
    {
        get { return _operationTime; }
    }

    public float parTime
    {
        get { return _parTime; }
    }

    public float baseReputation
    {
        get { return _baseReputation; }
    }

    public int SurgeryCash
    {
        get { return _surgeryCash; }
    }

    #endregion


    /// <summary>
    /// Coroutine that builds the whole brief screen. A null model is replaced by a default
    /// OperationMainViewModel. If no difficulty data matches, it logs and stops, leaving
    /// _isInitialized false and nothing else set up. Otherwise it waits on each button image load,
    /// on SFX loading and on loadOperations, so the scene is marked initialized only after every
    /// part has loaded.
    /// </summary>
    public override IEnumerator InitSequence(SceneModel model)
    {
        if (model == null)
        {
            model = new OperationMainViewModel();
        }

        _sceneModel = model;
        _operationModel = (_sceneModel as OperationMainViewModel);

        SlotManager.Instance.CleanCurrencyAndInventoryActions();
        Dictionary<string, OperationsMainDataEntriesData > allOperations = DataManager.Instance.OperationsMainDataMap;

        //Initialize difficulty reference since it's required by almost every Element
        if (_operationModel.difficulty <= 0)
        {
            GameLog.Log("Operation has no difficulty, will load difficulty from operations data");
            OperationsMainDataEntriesData opData = null;
            // Only the first required operation's Difficulty is used. A model with no required IDs
            // keeps its non-positive difficulty, and setup then depends on the lookup below
            // finding an entry for that value.
            if (_operationModel.requiredOperationsID != null && _operationModel.requiredOperationsID.Length > 0 &&
                allOperations.TryGetValue(_operationModel.requiredOperationsID[0], out opData))
            {
                _operationModel.difficulty = opData.Difficulty;
            }
        }
            
        _difficultyData = null;
        if (!DataManager.Instance.DifficultyDataMap.TryGetValue(_operationModel.difficulty, out _difficultyData))
        {
            GameLog.LogError("Couldn't load difficulty data for difficulty: " + _operationModel.difficulty);
            yield break;
        }

        ProfileManager.Instance.CleanCurrencyActions();

        _hudLogic.Init(this);
        _playerHudLogic.Init(null);

        _briefScreenLogic.Init(this, _operationModel.needsStaffEnergy);
        _unlockRewardScreenLogic.Init(_operationModel.unlockedRewardsImgPath, _operationModel.unlockedRewardsImgBundles,
                                      _operationModel.unlockedRewardsDescLocKey, _operationModel.unlockedContentType);
        
        //QTE INIT
        _qteHud.gameObject.SetActive(false);
        _countdownCanvas.SetActive(false);

        ManageTopBarHud(false);

        // Lets a connection error pause an active part through onConnectionErrorMessageShown;
        // OnDispose removes this handler.
        TimeManager.Instance.onConnectionErrorMessageShown += onConnectionErrorMessageShown;

        //Get all operations
        OperationTypes surgeryType = _operationModel.operationType;
        
        if (_operationModel.requiredOperationsID != null && _operationModel.requiredOperationsID.Length > 0)
        {
            _requiresSpecificOperations = true;
        }

        if (_requiresSpecificOperations)
        {
            for (int i = 0; i < _operationModel.requiredOperationsID.Length; i++)
            {
                OperationsMainDataEntriesData opData = null;
                // Required IDs with no entry in OperationsMainDataMap are skipped, so _operations
                // and _totalOperations can be smaller than requiredOperationsID.Length.
                if (allOperations.TryGetValue(_operationModel.requiredOperationsID[i], out opData))
                {
                    _operations.Add(opData);
                }
            }
        }
        else
        {
            //Load all grind operations of opType and randomly select suiting the man hospital department level

            Dictionary<string, OperationsGrindingDataEntriesData> operationsMap = DataManager.Instance.OperationsGrindingDataMap;
            List<OperationsGrindingDataEntriesData> surgeryList = new List<OperationsGrindingDataEntriesData>();
            List<OperationsGrindingDataEntriesData> selectedSurgeryList = new List<OperationsGrindingDataEntriesData>();

            // Candidates are the grinding entries whose OPERATIONTYPES equals the model's type.
            // When the type is NONE, or no entry matches it, every grinding entry becomes a
            // candidate.
            if (surgeryType != OperationTypes.NONE)
            {
                foreach (KeyValuePair<string, OperationsGrindingDataEntriesData> pair in operationsMap)
                {
                    if (pair.Value.OPERATIONTYPES == surgeryType)
                    {
                        surgeryList.Add(pair.Value);
                    }
                }
            }

            if (surgeryType == OperationTypes.NONE || surgeryList.Count == 0)
            {
                foreach (KeyValuePair<string, OperationsGrindingDataEntriesData> pair in operationsMap)
                {
                    surgeryList.Add(pair.Value);
                }
            }

            int level = ProfileManager.Instance.LocalProfileData.GrindSurgeryDifficultyLevel;
            // Steps through difficulties, starting from the profile's level, until one has
            // candidates; level % 10 + 1 maps any level to 1..10. Example: level 23 tries
            // difficulty 4, and if nothing matches, level 24 tries 5. level is incremented after
            // every pass, including the one that succeeds, so if difficulty 4 matched, 24 is
            // stored as the next level.
            while (selectedSurgeryList.Count == 0)
            {
                int currentDifficulty = (level % 10) + 1;
                foreach (OperationsGrindingDataEntriesData op in surgeryList)
                {
                    if (op.Difficulty == currentDifficulty)
                    {
                        selectedSurgeryList.Add(op);
                    }
                }
                level++;
            }
            ProfileManager.Instance.LocalProfileData.selectNextGrindSurgeryDifficulty(level);

            //select a random surgery from the filtered list
            int surgeryIndex = UnityEngine.Random.Range(0, selectedSurgeryList.Count);
            // Random.Range with int bounds excludes the upper bound, so the index always falls
            // inside selectedSurgeryList. The chosen entry's Entryid replaces the model's
            // operationEntryId, which later names the mission in analytics, tutorial checks and
            // saved surgery data.
            _selectedGrindSurgery = selectedSurgeryList[surgeryIndex];
            _operationModel.operationEntryId = _selectedGrindSurgery.Entryid;
            GameLog.Log("selectedSurgery: " + _selectedGrindSurgery.Entryid);

            // The grinding entry lists main-operation IDs. Any ID missing from
            // OperationsMainDataMap is skipped, just as in the required-operations path.
            for (int i = 0; i < _selectedGrindSurgery.Opentriesid.Length; i++)
            {
                OperationsMainDataEntriesData opData = null;
                if (allOperations.TryGetValue(_selectedGrindSurgery.Opentriesid[i], out opData))
                {
                    _operations.Add(opData);
                }
            }
        }

        _totalOperations = _operations.Count;
        _finishOperations = 0;

        // Chooses which serialized slots hold the parts. With one part, slot operationScreens[1]
        // comes first and gets it. With two parts, the order is 0, 2, 1, so slots 0 and 2 are
        // used. Any other count keeps inspector order, and slots past the part count are hidden by
        // the loop below.
        switch (_totalOperations)
        {
            case 1:
                _operationScreensOrdered.Add(operationScreens[1]);
                _operationScreensOrdered.Add(operationScreens[0]);
                _operationScreensOrdered.Add(operationScreens[2]);
                break;

            case 2:
                _operationScreensOrdered.Add(operationScreens[0]);
                _operationScreensOrdered.Add(operationScreens[2]);
                _operationScreensOrdered.Add(operationScreens[1]);
                break;

            default:
                _operationScreensOrdered.AddRange(operationScreens);
                break;
        }

        // The first _totalOperations ordered slots each get a controller and data. The rest are
        // hidden. Used buttons are also hidden here and only shown by loadOperations once every
        // part has loaded.
        for (int i = 0; i < _operationScreensOrdered.Count; i++)
        {
            if (i < _totalOperations)
            {
                //Init buttons
                _operationScreensOrdered[i].operationButton.gameObject.SetActive(false);
                // Each part gets its own child GameObject named Operation1, Operation2 and so on.
                // It holds a SurgeryController and an inactive copy of lineHelper whose
                // LineRenderer becomes that controller's stitchLine.
                GameObject operation = new GameObject("Operation" + (i + 1));
                operation.transform.parent = gameObject.transform;

                //Add an operation controller to control all the operation logic
				SurgeryController controller = operation.AddComponent<SurgeryController>();

                //Create the line renderer to print the lines when performing the operation
                GameObject line = GameObject.Instantiate(this.lineHelper);
                line.transform.parent = operation.transform;
                controller.stitchLine = line.GetComponent<LineRenderer>();
                line.SetActive(false);

                _surgeryControlers.Add(controller);
                
                //init buttons
                OperationsMainDataEntriesData opData = _operations[i];
                _operationScreensOrdered[i].buttonsSelectionObject.SetActive(false);
                _operationScreensOrdered[i].buttonsFinish.SetActive(false);
                _operationScreensOrdered[i].buttonTitle.text = ScriptLocalization.Get(opData.Brieftitle);
                // While MainNarrativeThread is at or below the HUD's MissionCapForFeedback, only
                // the first slot is highlighted. Above the cap, the highlight objects keep
                // whatever state the scene gave them.
                if (ProfileManager.Instance.LocalProfileData.MainNarrativeThread <= _hudLogic.MissionCapForFeedback)
                {
                    if (i == 0)
                    {
                        _operationScreensOrdered[i].buttonsHighlight.SetActive(true);
                    }
                    else
                    {
                        _operationScreensOrdered[i].buttonsHighlight.SetActive(false);
                    }
                }
                // Summed for the analytics start and end events, for example parts of difficulty 2
                // and 3 give 5.
                _surgeryDifficulty += _operations[i].Difficulty;
                // Waits for each button image before moving to the next slot, so the images load
                // one after another rather than in parallel.
                yield return StartCoroutine(loader.DoLoadAssetIntoImage(_operationScreensOrdered[i].buttonImage, opData.Briefimagepath, opData.Briefimageassetbundle));
            }
            else
            {
                _operationScreensOrdered[i].operationButton.gameObject.SetActive(false);
            }
        }

        // The first brief description always comes from index 0. finishOperationPart moves through
        // the later indexes as parts are completed.
        string descriptionLocKey = string.Empty;
        if(_requiresSpecificOperations)
        {
            descriptionLocKey = _operationModel.requiredOperationsDescriptions[0];
        }
        else
        {
            descriptionLocKey = _selectedGrindSurgery.Briefdescription[0];
        }
        // Only this first description goes through ParsePlayerAndHospitalName. Later descriptions
        // in finishOperationPart are set straight from ScriptLocalization.
        description.text = Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(descriptionLocKey)); 

        _selectedOperation = -1;
        _firstOperation = true;

        _scoreScreenLogic.Init(this);
      	_endOperationScreenLogic.Init(this);
      	_failOperationScreenLogic.Init(this);
        _pauseScreenLogic.Init(this);

        //Refresh consumablesItems
        RefreshConsumableItems();

        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
        
        // The scene's SFX finish loading before the VFX pool is set up and before any operation
        // part loads.
        yield return StartCoroutine(Singleton<AudioManager>.Instance.LoadSFXForScene(AudioAreasUsedInScene));

        Singleton<VFXManager>.Instance.InitForScene(_vfxPoolForScene);

        // loadOperations must finish before the labels below are set, because it fills
        // _surgeryLifePoints and _operationTime.
        yield return loadOperations();

        operationLifePoints.text = _surgeryLifePoints.ToString();
        Constants.formatTimeAndSetText(operationTotalTime, TimeSpan.FromSeconds(operationTime), false);
        operationDifficulty.text = ScriptLocalization.Get(_difficultyData.Difficultynamekey);

        // Every background is hidden first and then shown again if any of its listed difficulties
        // equals the loaded level. A background with no listed levels therefore stays hidden.
        foreach (DifficultyImage background in operationDifficultyBackgrounds)
        {
            background.target.gameObject.SetActive(false);
            
            foreach (int difficulty in background.targetDifficulties)
            {
                if(difficulty == _difficultyData.Difficultylevel)
                {
                    background.target.gameObject.SetActive(true);
                }
            }
        }

        // Consumable effects are read here and again in OnFocus. ShowScoreScreen uses them for the
        // reward and clears both flags after reporting.
        _insuranceActive = ConsumableManager.Instance.IsInsuranceEffectActive();
        _campaignActive = ConsumableManager.Instance.IsCampaignEffectActive();
        GameLog.Log("Consumable effects: Insurance? " + _insuranceActive + ", Campaign? " + _campaignActive); 

        _briefScreenLogic.UpdateConsumablesAmount();
              
        // Audio Management: [IS WARNING] Stop other musics that may be playing and starts the surgery / Warning Music
        AudioManager.Instance.StopCurrentMusic(true);
        // _isPlayingWarningMusic is still false on a fresh scene, so this starts the briefing
        // music after everything else has stopped.
        PlayBriefSceneMusic();
        InputManager.Instance.SetDragThresholdForOperations();

        _isInitialized = true;
    }

    /// <summary>
    /// Asks TutorialManager for the Surgery tutorial first. When tutorial-step analytics can be
    /// checked, it records the start time for "MI000" only if that request returned false, and for
    /// "MI003" always. checkForTutorialStepEvent later measures from this time. The base coroutine
    /// is returned rather than yielded through.
    /// </summary>
    public override IEnumerator OnPostLoading()
    {
        // Tutorial:

        bool validateTutorial = TutorialManager.Instance.RequestTutorialOnScreenLoad(TutorialId.Surgery);

        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
        {
            // 4000 Code:
            if (_operationModel.operationEntryId == "MI000" && !validateTutorial)
            {
                _tutorialStepStartTime = TimeManager.Instance.CurrentTime;
            } // 4006 Code:
            else if (_operationModel.operationEntryId == "MI003")
            {
                _tutorialStepStartTime = TimeManager.Instance.CurrentTime;
            }
        }
        return base.OnPostLoading();
    }

    /// <summary>
    /// Removes the connection-error handler added in InitSequence before the base disposal runs.
    /// </summary>
    public override IEnumerator OnDispose()
    {
        TimeManager.Instance.onConnectionErrorMessageShown -= onConnectionErrorMessageShown;
        return base.OnDispose();
    }

    /// <summary>
    /// Loads every part in order and fills the mission-wide totals. It finishes by showing the part
    /// buttons and starting the HUD's life display.
    /// </summary>
    private IEnumerator loadOperations()
    {
        float sumOperationTime = 0f;
        float sumOperationParTime = 0f;
        int sumBaseReputation = 0;
        int sumBonusReputation = 0;
        int sumCash = 0;

        for (int i = 0; i < _surgeryControlers.Count; i++)
        {
            SurgeryController surgeryController = _surgeryControlers[i];
            OperationsMainDataEntriesData opData = _operations[i];
            // Each controller's load finishes before the next one starts. Its time, par time and
            // cash are read only after its own load has completed.
            yield return StartCoroutine(surgeryController.loadOpblocksRoutine(opData, this));

            GameLog.Log("Operation " + (i + 1) + " loaded");
            sumOperationTime += surgeryController.operationTime;
            sumOperationParTime += surgeryController.parTime;
            sumBaseReputation += surgeryController.baseReputation;
            sumBonusReputation += surgeryController.bonusReputation;
            sumCash += surgeryController.SurgeryCash;

        }

        // Life points come from the difficulty data, not from the parts, while time, par time and
        // cash are sums over the parts. Example: parts of 120 s and 180 s give _operationTime 300.
        // _baseReputation is taken from the model's reputation value.
        _surgeryLifePoints = _difficultyData.Startlifepoints;
        _operationTime = sumOperationTime;
        _parTime = sumOperationParTime;
        _baseReputation = _operationModel.reputation;
        _surgeryCash = sumCash;
        for (int i = 0; i < _surgeryControlers.Count; i++)
        {
            // Buttons appear only now, so the player cannot pick a part before every controller
            // has loaded.
            _operationScreensOrdered[i].operationButton.gameObject.SetActive(true);
        }
        // The animator receives the part count, which is also the value finishOperationPart sets
        // again when returning to the brief screen.
        operationButtonsAnimator.SetInteger("BriefInSelected",_totalOperations);
        _hudLogic.InitLife(this);
    }

    /// <summary>
    /// Changes only the brief screen label. With state true it shows the HUD's remaining life
    /// points plus 2, otherwise the plain remaining value. The HUD's own count is not changed.
    /// </summary>
    public void ManageHypotermy(bool state)
    {
        if(state)
        {
            operationLifePoints.text = (_hudLogic.GetRemainingLifePoints() + 2).ToString();
        }
        else
        {
            operationLifePoints.text = _hudLogic.GetRemainingLifePoints().ToString();
        }
    }

    public void ManageTopBarHud(bool state)
    {
        _playerHudLogic.gameObject.SetActive(state);
    }

    /// <summary>
    /// number indexes the serialized operationScreens array. IndexOf turns it into the part's
    /// position. Example: with two parts the order is 0, 2, 1, so the button for slot 2 gives
    /// realNumber 1, the second controller.
    /// </summary>
    public void selectOperation(int number)
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_F, false, AudioEventsType.None, false, false);
        int realNumber = _operationScreensOrdered.IndexOf(operationScreens[number]);
        StartCoroutine(SelectedOperationRoutine(realNumber));

        checkForTutorialStepEvent();
    }

    /// <summary>
    /// Sends a tutorial-step event for "MI000" or "MI003", measured from _tutorialStepStartTime. It
    /// runs on every selectOperation, so a mission with several parts reports once per part chosen.
    /// </summary>
    private void checkForTutorialStepEvent()
    {
        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
        {
            // 4000 Code:
            if (_operationModel.operationEntryId == "MI000")
            {
                TimeSpan stepTimeTaken = TimeManager.Instance.CurrentTime - _tutorialStepStartTime;
                Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("005", "StitchSurgery", "004", "SurgeryTutorial", stepTimeTaken);
            }
            // 4006 Code:
            else if (_operationModel.operationEntryId == "MI003")
            {
                TimeSpan stepTimeTaken = TimeManager.Instance.CurrentTime - _tutorialStepStartTime;
                Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("015", "PolypSurgery", "014", "PolypMission", stepTimeTaken);
            }
        }
    }

    /// <summary>
    /// Moves from the brief screen into a part. It marks the button as selected, applies hypothermy
    /// if requested, plays the selection clip, fades to black, starts the controller and HUD, and
    /// then hides the brief screen. OnBackTransition is blocked for the whole sequence.
    /// </summary>
    private IEnumerator SelectedOperationRoutine(int number)
    {
        _isInSelectedOperationTransition = true;

        _briefScreenLogic.FadeBackground.gameObject.SetActive(true);

        selectButton(number);

        //Activate the consumables use if it's activated... 
        //must be activated before starting to check if the time to stitch the operations have suffered a change 
        //by the use of this consumable
        if (!_hypothermicActive && _briefScreenLogic.hypothermyOn)
        {
            // SetConsumableInUse decides whether hypothermy actually applies. Once active, the
            // outer check stops it being consumed again for later parts.
            _hypothermicActive = _briefScreenLogic.SetConsumableInUse(ConsumableType.Hypothermy);
            if (_hypothermicActive)
            {
                GameLog.Log("Hypothermy consumable activated for this operation!");
                _hudLogic.ActivateConsumableFeedback(ConsumableType.Hypothermy, _hypothermicActive);
            }
        }

        // Counting down by Time.deltaTime waits for the selection clip's length in scaled time.
        // The loop ends on the first frame after the total drops to zero or below.
        float animInLenght = _briefScreenLogic.ButtonSelectionInClip.length;
        while(animInLenght > 0)
        {
            animInLenght -= Time.deltaTime;
            yield return null;
        }

        // LeanTween fades the overlay to full opacity over 0.5 s. The 0.75 s wait leaves a margin
        // after the fade before the controller starts behind it.
        LeanTween.alpha(_briefScreenLogic.FadeBackground.rectTransform, 1f, 0.5f).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(0.75f);

        SurgeryController surgeryController = _surgeryControlers[number];
        // The controller is started only after the hypothermy state above is set, so its Init sees
        // the consumable.
        surgeryController.Init(this);

        _hudLogic.gameObject.SetActive(true);
        _qteContainer.SetActive(true);
        _hudLogic.RefreshLife(this);
        // The first part starts the timer and sends the start analytics with the summed
        // difficulty. Later parts resume the timer paused by the end screens.
        if (_firstOperation)
        {
            _hudLogic.StartTimer(this);
            _firstOperation = false;

            string opEntyId = _operationModel.operationEntryId;

            Singleton<AnalyticsManager>.Instance.GameSurgeryStart(opEntyId, _surgeryDifficulty, _operationModel.missionTypeIdentifier, _operationModel.operationType.ToString());
        }
        else
        {
            _hudLogic.ResumeTimer();
        }
        // Set only now, so before the first part starts, operationController is null, and
        // onConnectionErrorMessageShown checks for that.
        _operationController = surgeryController;

        // The overlay goes back to transparent and inactive so the next selection can fade it in
        // again from zero.
        _briefScreenLogic.FadeBackground.color = new Color(0f, 0f, 0f, 0f);
        _briefScreenLogic.FadeBackground.gameObject.SetActive(false);

        briefScreen.SetActive(false);

        _isInSelectedOperationTransition = false;
    }

    /// <summary>
    /// Clears the previous button's selection mark when one exists, then marks the new index. It
    /// relies on _selectedOperation being -1 or a valid index.
    /// </summary>
    private void selectButton(int number)
    {
        if (_selectedOperation != -1)
        {
            _operationScreensOrdered[_selectedOperation].buttonsSelectionObject.SetActive(false);
        }
        _selectedOperation = number;
        _operationScreensOrdered[_selectedOperation].buttonsSelectionObject.SetActive(true);
    }

    #region Surgery End

    /// <summary>
    /// Builds one ProfileSurgeryData for the whole mission and scores it. It then applies
    /// reputation to the profile, shows the score screen, sends the end analytics and saves. Time
    /// used is total time minus the HUD's remaining time: 300 s total with 58 s left gives time 242
    /// and timeLeft 58.
    /// </summary>
    public void ShowScoreScreen(bool win)
    {
        Singleton<VFXManager>.Instance.StopAllActiveVFX();

        _scoreScreenLogic.GetPlayerRankView().Init(loader, false);
        _scoreScreenLogic.GetPlayerRankView().RefreshAppareance(0, 0);

        ProfileSurgeryData surgeryData = new ProfileSurgeryData();
        surgeryData.missionId = _operationModel.operationEntryId;
        surgeryData.type = _operationModel.operationType;
        surgeryData.difficulty = _operationModel.difficulty;
        surgeryData.failed = !win;
        surgeryData.fromGrinding = !_requiresSpecificOperations;
        surgeryData.time = _operationTime - _hudLogic.getRemainingTime();
        surgeryData.timeLeft = _hudLogic.getRemainingTime();
        surgeryData.finishLifePoints = _hudLogic.GetRemainingLifePoints();
        surgeryData.errors = _hudLogic.getErrors();

        surgeryData.speed = calculateSpeed(surgeryData);
        surgeryData.accuracy = calculateAccuracy(surgeryData);
        surgeryData.efficiency = calculateEfficiency(surgeryData);

        // Each multiplier falls back to 0 when its GeneralData entry is missing, which removes the
        // matching score term; the gap is only logged.
        GeneralDataData scorePointsMultiplier;
        float scorePointsMultiplierValue = 0f;
        if (DataManager.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PointsToReputationMultiplier, out scorePointsMultiplier))
        {
            scorePointsMultiplierValue = scorePointsMultiplier.Floatvalue;
        }
        else
        {
            GameLog.LogError("Couldn't load Life base score multiplier");
        }

        GeneralDataData lifeMultiplier;
        float lifeMultiplierValue = 0f;
        if (DataManager.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.LifePointsMultiplier, out lifeMultiplier))
        {
            lifeMultiplierValue = lifeMultiplier.Floatvalue;
        }
        else
        {
            GameLog.LogError("Couldn't load Life base score multiplier");
        }

        GeneralDataData timeMultiplier;
        float timeMultiplierValue = 0f;
        if (DataManager.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.TimePointsMultiplier, out timeMultiplier))
        {
            timeMultiplierValue = timeMultiplier.Floatvalue;
        }
        else
        {
            GameLog.LogError("Couldn't load Time base score multiplier");
        }

        GeneralDataData mistakesMultiplier;
        float mistakesMultiplierValue = 0f;
        if (DataManager.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MistakePointsMultiplier, out mistakesMultiplier))
        {
            mistakesMultiplierValue = mistakesMultiplier.Floatvalue;
        }
        else
        {
            GameLog.LogError("Couldn't load Mistakes base score multiplier");
        }


        _operationWon = win;

        // Life and time terms count only on a win and are floored and kept non-negative; mistakes
        // are subtracted either way. Example with multipliers life 10, time 2 and mistakes 5: 5
        // life points, 42.7 s left and 3 errors give 50 + 84 − 15 = 119.
        if (win)
        {
            surgeryData.lifePointsFinalScore = Mathf.FloorToInt(Mathf.FloorToInt(surgeryData.finishLifePoints * lifeMultiplierValue));
            surgeryData.lifePointsFinalScore = Mathf.Max(0, surgeryData.lifePointsFinalScore);

            surgeryData.timeFinalScore = Mathf.FloorToInt(Mathf.FloorToInt(surgeryData.timeLeft) * timeMultiplierValue);
            surgeryData.timeFinalScore = Mathf.Max(0, surgeryData.timeFinalScore);
        }
        else
        {
            surgeryData.lifePointsFinalScore = 0;
            surgeryData.timeFinalScore = 0;
        }

        surgeryData.mistakesFinalScore = Mathf.FloorToInt(surgeryData.errors * mistakesMultiplierValue);

        // The sum is floored at 0 and then multiplied by the difficulty level, so 119 at level 3
        // gives finalScore 357.
        surgeryData.initialScore = -surgeryData.mistakesFinalScore + surgeryData.lifePointsFinalScore + surgeryData.timeFinalScore;
        surgeryData.initialScore = Mathf.Max(0, surgeryData.initialScore);
        surgeryData.finalScore = surgeryData.initialScore * _difficultyData.Difficultylevel;

        // With a points-to-reputation multiplier of 0.1, 357 becomes 35. calculateReputation then
        // reads this stored value and applies consumables to it.
        surgeryData.reputationFinal = Mathf.FloorToInt(surgeryData.finalScore * scorePointsMultiplierValue);

        surgeryData.reputationFinal = calculateReputation(surgeryData);
        // Any loss ends at 0 reputation, whatever calculateReputation returned, and a win never
        // goes below 0.
        surgeryData.reputationFinal = win == true ? Mathf.Max(surgeryData.reputationFinal, 0) : 0;
        bool positive = surgeryData.reputationFinal > 0;

        // UpdateReputation receives the magnitude and a direction flag. A win worth 0 passes 0
        // with positive set to false.
        ProfileManager.Instance.UpdateReputation(Mathf.Abs(surgeryData.reputationFinal), positive, PlayerDataUpdateReasons.PlayerLevelUp);

        // The record is added to the local profile here and written out by SaveProfile(true) at
        // the end of this method.
        ProfileManager.Instance.LocalProfileData.addSurgeryData(surgeryData);

        bool hasUnlockedContent = HasUnlockedContent();
        _scoreScreenLogic.ShowScoreScreen(surgeryData, hasUnlockedContent, _operationModel.isGrindingSurgery, _insuranceActive, _campaignActive, _ragequit);
        ProfileManager.Instance.LocalProfileData.savePlayerRankAndLevel(null);

        // These snapshots are taken after the reputation update above, so analytics receives
        // values that already include this mission's reward.
        int initialReputation = Singleton<ProfileManager>.Instance.GetReputation();
        int currentCash = Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency);
        int currentSoftCash = Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency);
        int totalDepartments = StatisticManager.calculateTotalDepartments();
        int totalBeds = StatisticManager.calculateTotalBeds();
        int totalStaff = StatisticManager.calculateTotalStaff();
        int totalCards = StatisticManager.calculateTotalTrainingCards();
        int totalCases = StatisticManager.calculateTotalPatientsDischarged();
        int totalFails = StatisticManager.calculateFailedOperations();

        string opEntyId = _operationModel.operationEntryId;


        Singleton<AnalyticsManager>.Instance.GameSurgeryEnd(opEntyId,
                                                            _operationModel.operationType.ToString(),
                                                            _surgeryDifficulty,
                                                            _hudLogic.GetRemainingLifePoints(),
                                                            win,
                                                            _ragequit,
                                                            surgeryData.speed,
                                                            surgeryData.accuracy,
                                                            surgeryData.efficiency,
                                                            surgeryData.reputationFinal,
                                                            0,
                                                            _hypothermicActive,
                                                            _campaignActive,
                                                            _insuranceActive,
                                                            _totalOperations,
                                                            initialReputation,
                                                            currentCash,
                                                            currentSoftCash,
                                                            totalDepartments,
                                                            totalBeds,
                                                            totalStaff,
                                                            totalCards,
                                                            totalCases,
                                                            totalFails, 
                                                            _operationModel.missionTypeIdentifier);


        // Consumable flags are cleared only after the score screen and analytics have received
        // them. OnFocus reads fresh values from ConsumableManager.
        _insuranceActive = false;
        _campaignActive = false;

        ProfileManager.Instance.SaveProfile(true);

        if (!win)
        {
            // The achievement is requested on every lost mission, including one ended by exiting.
            SocialManager.Instance.OnAchievement(SocialManager.c_achWoodenID);
        }
    }

    /// <summary>
    /// Returns 1 at or under par time and loses 0.2 for each started fifth of the gap between par
    /// and total time. Example: total 300, par 200, time 235: extra 20, over 35, ceil(1.75) = 2, so
    /// speed is 0.6. A failed mission scores 0.
    /// </summary>
    private float calculateSpeed(ProfileSurgeryData surgeryData)
    {
        if (surgeryData.failed)
            return 0f;

        float _finalTime = surgeryData.time;

        if (_finalTime <= _parTime)
            return 1f;

        float extra = (_operationTime - _parTime) / 5;
        float calculateTimeSpeed = _finalTime - _parTime;
        int numberOfTimes =  Mathf.CeilToInt(calculateTimeSpeed / extra);
        return Mathf.Clamp01(1 - (numberOfTimes * 0.2f));
    }

    /// <summary>
    /// Errors divided by the summed actions of all controllers, subtracted from 1 and clamped.
    /// Example: 3 errors in 20 actions give 0.85. With no actions recorded the result is 1, and a
    /// failed mission scores 0.
    /// </summary>
    private float calculateAccuracy(ProfileSurgeryData surgeryData)
    {
        if (surgeryData.failed)
            return 0f;

        int totalErrors = surgeryData.errors;
        int surgeryActions = 0;
        for (int i = 0; i < _surgeryControlers.Count; i++)
        {
            SurgeryController surgeryController = _surgeryControlers[i];
            surgeryActions += surgeryController.surgeryActions;
        }

        if (surgeryActions > 0)
        {
            return Mathf.Clamp01(1f - (totalErrors / (float)surgeryActions));
        }
        else
        {
            return 1f;
        }
    }

    /// <summary>
    /// Averages every controller's getToolsEfficiency and clamps it to 0..1. Example: 0.8 and 0.6
    /// give 0.7. A failed mission scores 0.
    /// </summary>
    private float calculateEfficiency(ProfileSurgeryData surgeryData)
    {
        if (surgeryData.failed)
            return 0f;


        float totalToolsEfficiency = 0;

        for (int i = 0; i < _surgeryControlers.Count; i++)
        {
            SurgeryController surgeryController = _surgeryControlers[i];
            totalToolsEfficiency += surgeryController.getToolsEfficiency();
        }
        
        return Mathf.Clamp01(totalToolsEfficiency / _surgeryControlers.Count);

    }

    /// <summary>
    /// On failure it returns −1, or 0 with insurance active. On success it returns the stored
    /// reputationFinal, scaled by the campaign amount when that is active. The int cast truncates,
    /// so 35 × 1.5 gives 52.
    /// </summary>
    private int calculateReputation(ProfileSurgeryData surgeryData)
    {
        int returnValue = -1;

        if (surgeryData.failed)
        {
            if(_insuranceActive)
            {
                GameLog.Log("Insurance Active! Reward was " + returnValue.ToString()
                            + ", now its zero");
                returnValue = 0;
            }

            return returnValue;
        }

        returnValue = surgeryData.reputationFinal;

        if (_campaignActive)
        {
            int initalValue = returnValue;
            returnValue = (int)(returnValue * ConsumableManager.Instance.GetCampaignEffectAmount());
            GameLog.Log("Campaign active! Reward was " + initalValue.ToString() +
                        ", now its " + returnValue.ToString());
        }

        return returnValue;
    }

    private int calculateCash(ProfileSurgeryData surgeryData)
    {
        if (surgeryData.failed)
            return 0;

        return _surgeryCash;
    }


    /// <summary>
    /// Switches the HUD to its low-life feedback and starts the warning music. Repeated calls do
    /// not restart the music, because PlayWarningMusic checks its flag.
    /// </summary>
    public void OnLiveLow()
    {
        HudLogic.ShowEndlessFeedback();
        PlayWarningMusic();
    }
    
    /// <summary>
    /// lastOne is true when this is the final part. For example, with 3 parts and 2 finished, 2 + 1
    /// equals 3. The timer is paused while the screen shows.
    /// </summary>
    public void ShowEndOperationScreen()
    {
        bool lastOne = false;
        if (_finishOperations + 1 == _totalOperations)
        {
            lastOne = true;
        }
        _hudLogic.PauseTimer(false);
        _endOperationScreenLogic.ShowEndOperationScreen(_operations[_selectedOperation], true, lastOne);
    }

    /// <summary>
    /// Same count check as ShowEndOperationScreen. On the last part it also stops the active tool's
    /// sound in the current stage. Remaining VFX are cleared whether or not this is the last part.
    /// </summary>
    public void ShowFailOperationScreen()
    {
        bool lastOne = false;
        if (_finishOperations + 1 == _totalOperations)
        {
            lastOne = true;
             _operationController.CurrentOperationStage.StopSfxForActiveTool();
        }

        // Clear out any VFX remaining:
        Singleton<VFXManager>.Instance.StopAllActiveVFX();

        _hudLogic.PauseTimer(false);
        _failOperationScreenLogic.ShowEndOperationScreen(_operations[_selectedOperation], false, lastOne);
    }
    #endregion

    #region Default Screen Override

    /// <summary>
    /// True while any of the four result screens is showing. The unlock-reward screen is tested by
    /// its Canvas being enabled rather than by its object being active.
    /// </summary>
    protected bool inEndScreens()
    {
        return _endOperationScreenLogic.EndOperationScreenGO.activeInHierarchy || _failOperationScreenLogic.EndOperationScreenGO.activeInHierarchy || _scoreScreenLogic.ScoreScreenObj.activeInHierarchy || _unlockRewardScreenLogic.UnlockRewardCanvas.enabled;
    }

    public void OnGoToHospital()
    {
        _scoreScreenLogic.OnGoToHospital();
    }

    /// <summary>
    /// Handles the back action. It is ignored during the selection transition or while the server
    /// is offline. On the brief or result screens, an open pop-up closes first; after any finished
    /// part the exit prompt opens; a result screen runs its continue action. Otherwise the brief
    /// back button runs, or a pop-up closes, or the quit prompt opens. During a part it closes a
    /// pop-up, resumes from pause, or opens the pause screen.
    /// </summary>
    public override void OnBackTransition()
    {
        if(_isInSelectedOperationTransition || WebRequestManager.Instance.ServerIsOffline)
        {
            return;
        }

        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery, false, AudioEventsType.None, false, false);

        if (briefScreen.activeInHierarchy || inEndScreens())
        {
            if (PopUpManager.Instance.IsAnyActivePopUp())
            {
                PopUpManager.Instance.CloseCurrentPopUp(true);
                return;
            }

            if (_finishOperations > 0 && !inEndScreens())
            {
                OnTryToExitOperation();
            }
            else
            {
                if (inEndScreens())
                {
                    if (_endOperationScreenLogic.EndOperationScreenGO.activeInHierarchy)
                    {
                        _endOperationScreenLogic.OnContinueButton();
                    }
                    else if (_failOperationScreenLogic.EndOperationScreenGO.activeInHierarchy)
                    {
                        _failOperationScreenLogic.OnContinueButton();
                    }
                    else if (_scoreScreenLogic.ScoreScreenObj.activeInHierarchy)
                    {
                        _scoreScreenLogic.OnGoToHospital();
                    }
                    else if (_unlockRewardScreenLogic.UnlockRewardCanvas.enabled)
                    {
                        _unlockRewardScreenLogic.OnContinueButton();
                    }
                }
                else
                {
                    //First Check if back button is able:
                    if (_backButton.activeSelf)
                    {
                        // Whether _backButton is visible decides whether back leaves the brief
                        // screen or falls through to the quit-application prompt.
                        _briefScreenLogic.OnBackButton();
                    }
                    else
                    {
                        // Check again for popUps:
                        if (PopUpManager.Instance.IsAnyActivePopUp())
                        {
                            PopUpManager.Instance.CloseCurrentPopUp();
                        }
                        else
                        {
                            DisplayExitGamePopUp();
                        }
                    }
                }
            }
        }
        else if (_hudLogic.IsPaused)
        {
            if (PopUpManager.Instance.IsAnyActivePopUp())
            {
                PopUpManager.Instance.CloseCurrentPopUp(true);
                return;
            }

            _pauseScreenLogic.OnResumeButton();
        }
        else
        {
            _hudLogic.showPauseScreen();
        }
    }

    /// <summary>
    /// Accepting calls Application.Quit directly; declining only closes the pop-up.
    /// </summary>
    protected void DisplayExitGamePopUp()
    {
        SmallPopUpModel model = new SmallPopUpModel();

        // PopUp Scene Index:
        model.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;

        //Title:
        model.titleTextKey = _closeApplicationTitle;
        model.secondaryTitleKey = _closeApplicationSecondaryTitle;
        model.descriptionTextKey = _closeApplicationDesc;
        model.onAcceptAction = Application.Quit;
        model.onDeclineAction = () => PopUpManager.Instance.CloseCurrentPopUp();
        model.buttonAcceptTextKey = _closeApplicationConfirm;
        model.buttonDeniedTextKey = _closeApplicationDeny;

        // Open:
        PopUpManager.Instance.ShowPopUp(model);
    }
    #endregion

    #region Surgery Management

    /// <summary>
    /// With a QTE playing, a running resume countdown is stopped and forceEndCountdown resumes the
    /// QTE; pauseQte then pauses it again immediately, so the QTE ends up paused. Without a QTE,
    /// the mission timer is paused. _selectedOperation must hold a valid index here.
    /// </summary>
    public void pauseOperation()
    {
        _pauseScreenLogic.ToggleMenu(true);
        if (_surgeryControlers[_selectedOperation].IsPlayingQte)
        {
            if (_runningQteCountdown != null)
            {
                StopCoroutine(_runningQteCountdown);
                forceEndCountdown();
                _runningQteCountdown = null;
            }
            _surgeryControlers[_selectedOperation].pauseQte();
        }
        else
        {
            _hudLogic.PauseTimer(false);
        }
    }

    /// <summary>
    /// Does nothing when no valid part is selected. A QTE resumes only after the countdown;
    /// otherwise the mission timer resumes at once.
    /// </summary>
    public void resumeOperation()
    {
        if (_selectedOperation < 0 || _selectedOperation >= _surgeryControlers.Count)
        {
            return;
        }

        if (_surgeryControlers[_selectedOperation].IsPlayingQte)
        {
            showCountdown();
        }
        else
        {
            _hudLogic.ResumeTimer();
        }
    }

    /// <summary>
    /// Resumes the selected part's QTE at once, without the countdown used by resumeOperation.
    /// </summary>
    public void resumeQteFast()
    {
        if (_selectedOperation < 0 || _selectedOperation >= _surgeryControlers.Count)
        {
            return;
        }
        _surgeryControlers[_selectedOperation].resumeQte();
    }

    /// <summary>
    /// False when no model is set; otherwise reports whether the model lists the tool to hide on
    /// the HUD.
    /// </summary>
    public bool IsToolUnavailable(OperationToolEntries toolToCheck)
    {
        return (_operationModel != null && _operationModel.toolsToDeactivateOnHud.Contains(toolToCheck));
    }

    /// <summary>
    /// Returns to the brief screen after a part ends or is abandoned, then decides whether the
    /// mission is over. exitedOperation marks an exit chosen by the player, and it always ends the
    /// mission as a failure.
    /// </summary>
    public void finishOperationPart(bool exitedOperation = false)
    {
        briefScreen.SetActive(true);

        // The next description index is the count of finished parts plus one. After the first of
        // three parts, description[1] is shown. When the list is shorter, the previous text stays.
        int currentOp = _finishOperations + 1;
        
        if (_requiresSpecificOperations)
        {
            if (_operationModel.requiredOperationsDescriptions != null && _operationModel.requiredOperationsDescriptions.Length > (currentOp))
            {
                description.text = ScriptLocalization.Get(_operationModel.requiredOperationsDescriptions[currentOp]);
            }
        }
        else
        {
            if (_selectedGrindSurgery.Briefdescription.Length > (currentOp))
            {
                description.text = ScriptLocalization.Get(_selectedGrindSurgery.Briefdescription[currentOp]);
            }
        } 
        
        // With a part selected, only that slot is marked finished and hidden, along with its
        // controller. With none selected, as when exiting from the brief screen, the animator
        // stops and every button is hidden.
        if (_selectedOperation >= 0)
        {
            _operationScreensOrdered[_selectedOperation].buttonsSelectionObject.SetActive(false);
            _operationScreensOrdered[_selectedOperation].buttonsFinish.SetActive(true);
            _operationScreensOrdered[_selectedOperation].buttonsHighlight.SetActive(false);
            _operationScreensOrdered[_selectedOperation].operationButton.gameObject.SetActive(false);
            _surgeryControlers[_selectedOperation].gameObject.SetActive(false);
        }
        else
        {
            operationButtonsAnimator.enabled = false;
            for (int i = 0; i < _operationScreensOrdered.Count; i++)
            {
                _operationScreensOrdered[i].operationButton.gameObject.SetActive(false);
            }
        }

        _hudLogic.hideMessage();
        _hudLogic.gameObject.SetActive(false);
        _qteHud.gameObject.SetActive(false);
        _qteContainer.SetActive(false);

        // Under the narrative cap, the first slot whose finish marker is not active gets the
        // highlight that points to the next part.
        bool showNextMissionHighlight = (ProfileManager.Instance.LocalProfileData.MainNarrativeThread <= _hudLogic.MissionCapForFeedback);
        if (showNextMissionHighlight)
        {
            for (int i = 0; i < _operationScreensOrdered.Count; i++)
            {
                if (!_operationScreensOrdered[i].buttonsFinish.gameObject.activeInHierarchy)
                {
                    _operationScreensOrdered[i].buttonsHighlight.SetActive(true);
                    break;
                }
            }
        }
        _selectedOperation = -1;
        // The count rises before the checks. Running out of time or life, or exiting, fails the
        // mission even on the last part. Otherwise, 3 of 3 parts finished means success.
        _finishOperations++;
        if(_hypothermicActive)
        {
            _briefScreenLogic.LockHypothermyState();
        }
        operationLifePoints.text = _hudLogic.GetRemainingLifePoints().ToString();
        Constants.formatTimeAndSetText(operationTotalTime, TimeSpan.FromSeconds(_hudLogic.getRemainingTime()), false);
        if (_hudLogic.getRemainingTime() <= 0 || _hudLogic.GetRemainingLifePoints() <= 0 || exitedOperation)
        {
            // _ragequit is set only on this failure path and is passed to the score screen and
            // analytics.
            _ragequit = exitedOperation;
            finishOperation(false);
        }
        else if (_finishOperations == _totalOperations)
        {
            finishOperation(true);
        }
        else
        {
            // More parts remain, so the briefing music returns unless the warning music is on, and
            // the animator is set again for the part count.
            PlayBriefSceneMusic();

            operationButtonsAnimator.SetInteger("BriefInSelected", _totalOperations);
        }
    }

    /// <summary>
    /// Hides the brief controls, then scores and saves the mission through ShowScoreScreen.
    /// </summary>
    public void finishOperation(bool finishedSuccesfully)
    {
        HideBriefingElements();

        ShowScoreScreen(finishedSuccesfully);
    }

    /// <summary>
    /// briefTitle is optional, so it is checked before being hidden; the description and consumable
    /// buttons are always hidden.
    /// </summary>
    private void HideBriefingElements()
    {
        descriptionDialogueContent.SetActive(false);

        if(briefTitle != null)
        {
            briefTitle.SetActive(false);
        }

        _briefScreenLogic.SetConsumableButtonsActivation(false);
    }

    /// <summary>
    /// Does nothing while another pop-up is open, so at most one exit prompt can be stacked by this
    /// method.
    /// </summary>
    public void OnTryToExitOperation()
    {
        if (PopUpManager.Instance.IsAnyActivePopUp())
        {
            return;
        }

        SmallPopUpModel model = new SmallPopUpModel();

        // PopUp Scene Index:
        model.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;

        //Title:
        model.titleTextKey = c_exitSurgeryTitle;
        model.secondaryTitleKey = c_exitSurgerySubTitle;
        model.descriptionTextKey = c_exitSurgeryDescription;
        model.buttonAcceptTextKey = c_exitSurgeryAcceptText;
        model.buttonDeniedTextKey = c_exitSurgeryDeclineText;
        
        model.onAcceptAction = OnExitConfirmation;
        model.onDeclineAction = OnExitDecline;

        // Open
        PopUpManager.Instance.ShowPopUp(model);
    }


    /// <summary>
    /// Closes the prompt and the pause menu, then ends the current part as exited. The mission then
    /// fails with _ragequit set.
    /// </summary>
    private void OnExitConfirmation()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery, false, AudioEventsType.None, false, false);

        PopUpManager.Instance.CloseCurrentPopUp();
        _pauseScreenLogic.ToggleMenu(false);
        finishOperationPart(true);
    }

    private void OnExitDecline()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel, false, AudioEventsType.None, false, false);

        PopUpManager.Instance.CloseCurrentPopUp();
    }

    void GoToDepartmentsView()
    {
        // [Audio Management]: Stop music if still playing.
        Singleton<AudioManager>.Instance.StopCurrentMusic(true);

        HospitalMainViewController.GoToHospital();
    }


    /// <summary>
    /// Localization keys for the exit-surgery prompt that OnTryToExitOperation builds.
    /// </summary>
    private const string c_exitSurgeryTitle = "General/Message_Warning";
    private const string c_exitSurgerySubTitle = "SurgeryMenus/Menu_Pause_Exit_PopUp_Title";
    private const string c_exitSurgeryDescription = "SurgeryMenus/Menu_Pause_Exit_PopUp_Desc";
    private const string c_exitSurgeryAcceptText = "General/Message_Confirm";
    private const string c_exitSurgeryDeclineText = "General/Message_Cancel";

    #endregion

    #region Public Getters
    public OperationTypes GetOperationType()
    {
        return _operationModel.operationType;
    }

    public string GetOperationEntryId()
    {
        return _operationModel.operationEntryId;
    }

    public bool HasUnlockedContent()
    {
        return _unlockRewardScreenLogic.HasUnlockedContent();
    }

    public void ShowUnlockRewardsScreen()
    {
        _unlockRewardScreenLogic.ShowUnlockedRewardScreen();
    }
    #endregion

    #region Music Region
    /// <summary>
    /// Skipped while the warning music is playing, so returning to the brief screen never replaces
    /// it.
    /// </summary>
    private void PlayBriefSceneMusic()
    {
        if (_isPlayingWarningMusic)
            return;

        Singleton<AudioManager>.Instance.PlayMusic(_briefingMenuMusic, true);
    }

    public void PlayWarningMusic()
    {
        if (!_isPlayingWarningMusic)
        {
            Singleton<AudioManager>.Instance.PlayMusic(_warningMusic, true);
            _isPlayingWarningMusic = true;
        }
    }

    /// <summary>
    /// Restarts the warning music only if it was already flagged as playing, and reports whether it
    /// did.
    /// </summary>
    public bool TryReplayWarningMusic()
    {
        // If warning was playing before:
        if (_isPlayingWarningMusic)
        {
            // Start Playing agiain:
            Singleton<AudioManager>.Instance.PlayMusic(_warningMusic, true);
        }

        return _isPlayingWarningMusic;
    }
    #endregion

    /// <summary>
    /// Runs when the scene regains focus. It re-enables input, rereads the consumable effects and
    /// button states, and sets the "MI000" tutorial start time if it was never recorded, before
    /// calling the base method.
    /// </summary>
    public override void OnFocus()
    {
        GameLog.Log("Operation scene on focus");

        if (!InputManager.Instance.IsInputActive())
        {
            InputManager.Instance.ActivateInput();
        }

        _insuranceActive = ConsumableManager.Instance.IsInsuranceEffectActive();
        _campaignActive = ConsumableManager.Instance.IsCampaignEffectActive();
        GameLog.Log("Consumable effects: Insurance? " + _insuranceActive + ", Campaign? " + _campaignActive); 

        _briefScreenLogic.UpdateConsumablesAmount();

        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil() && _operationModel.operationEntryId == "MI000" && _tutorialStepStartTime == DateTime.MinValue)
        {
            _tutorialStepStartTime = TimeManager.Instance.CurrentTime;
        }

        RefreshConsumableItems();

        base.OnFocus();
    }

    private void RefreshConsumableItems()
    {
        _briefScreenLogic.SetConsumableButtonsActivation(true);
    }

    /// <summary>
    /// Pauses only during an active, unpaused stage outside the result screens. It stops the active
    /// tool's sound first and then goes through pauseOperation.
    /// </summary>
    private void onConnectionErrorMessageShown()
    {
        if(!HudLogic.IsPaused && operationController != null && operationController.CurrentOperationStage != null && !inEndScreens())
        {
            operationController.CurrentOperationStage.StopSfxForActiveTool();
            pauseOperation();
        }
    }

    #region Qte management

    /// <summary>
    /// Stores the coroutine so pauseOperation can stop it if the game is paused again
    /// mid-countdown.
    /// </summary>
    public void showCountdown()
    {
        _runningQteCountdown = StartCoroutine(showCountdownRoutine());
    }

    /// <summary>
    /// Shows the countdown for _countdownTime seconds and then resumes the selected part's QTE. It
    /// leaves _runningQteCountdown set after it ends.
    /// </summary>
    private IEnumerator showCountdownRoutine()
    {

        _countdownCanvas.SetActive(true);
        _countdownAnimator.SetTrigger("Play");
        yield return new WaitForSeconds(_countdownTime);
        _countdownCanvas.SetActive(false);
        _surgeryControlers[_selectedOperation].resumeQte();
    }

    /// <summary>
    /// Clears the trigger, hides the canvas and resumes the QTE at once. pauseOperation calls this
    /// after stopping the countdown coroutine.
    /// </summary>
    public void forceEndCountdown()
    {
        _countdownAnimator.ResetTrigger("Play");
        _countdownCanvas.SetActive(false);
        _surgeryControlers[_selectedOperation].resumeQte();
    }


    public int getDifficulty()
    {
        return _operationModel.difficulty;
    }

    public string getForcedQte()
    {
        return _operationModel.forcedQte;
    }
    #endregion

    /// <summary>
    /// Inspector values exposed read-only for QTE code outside this class, such as the alert and
    /// fade durations.
    /// </summary>
    [SerializeField]
    private float _qteAlertTime = 3;
    public float QteAlertTime
    {
        get { return _qteAlertTime; }
    }

    [SerializeField]
    private float _qteFadeTime = 1f;
    public float QteFadeTime
    {
        get { return _qteFadeTime; }
    }

    public OperationQteHudLogic QteHud { get { return _qteHud; } }
    public GameObject QteContainer { get { return _qteContainer; } }

    /// <summary>
    /// Unity calls this with true when the app goes to the background. While a part is on screen,
    /// it pauses the part unless it is already paused, checking the QTE's own pause state when a
    /// QTE is playing.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus && !briefScreen.activeInHierarchy && !this.ScoreScreenLogic.CanvasActive)
        {                
            if(_surgeryControlers[_selectedOperation].IsPlayingQte)
            {
                if(!_surgeryControlers[_selectedOperation].isQtePaused())
                {
                    pauseOperation();
                }
            }
            else 
            {
                if(!_hudLogic.IsPaused)
                {
                    pauseOperation();
                }
            }
        }
    }

    #region Tutorial

    /// <summary>
    /// UI pieces of one part's slot on the brief screen: the button, its selection, finish and
    /// highlight markers, its title and its image.
    /// </summary>
    [Serializable]
    public class OperationScreens
    {
        public Button operationButton;
        public GameObject buttonsSelectionObject;
        public Text buttonTitle;
        public Image buttonImage;
        public GameObject buttonsFinish;
        public GameObject buttonsHighlight;
    }

    #endregion
}
