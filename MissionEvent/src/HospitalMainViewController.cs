/*
 * Runs the main hospital scene. InitSequence builds the scene once: it sets up the HUD, menus,
 * flow and grid helpers and the global managers in a fixed order. OnPostLoading then decides what
 * the player sees first: a narrative, the daily bonus, notification or deep-link rewards, the
 * episode collection, the missions menu or the hospital tutorial. After that, an endless coroutine
 * polls the mission managers. The other methods pass construction, upgrade, staff and edit-mode
 * requests from the UI to the department grid and enforce the construction and upgrade limits.
 * Game boost and SDK events are subscribed during setup and removed again in OnDispose and
 * OnDestroy; a boost event only sets a flag, which OnFocus reads to zoom the camera out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

using Debug = UnityEngine.Debug;

using SelriNex.Unity.Base.SDK;

public class HospitalMainViewController : SceneController
{
    #region VARIABLES_AND_REFERENCES
    //**********************VARIABLES_AND_REFERENCES**************************

    #region PUBLIC_E
    [Header("Build Alert PopUp Settings")]
    [TermsPopup] [SerializeField] private string _buildAlertTitle;
    /// <summary>
    /// These fields hold localization term keys, not display text; the pop-up models receive them
    /// as title, description and button keys. SetSelectionState uses the Space pair when no slot
    /// fits the room. CancelConstructionState uses the plain title and description pair. Both share
    /// the accept and warning keys.
    /// </summary>
    [TermsPopup] [SerializeField] private string _buildAlertDescription;
    [TermsPopup] [SerializeField] private string _buildSpaceAlertTitle;
    [TermsPopup] [SerializeField] private string _buildSpaceAlertDescription;
    [TermsPopup] [SerializeField] private string _buildAlertAcceptText;
    [TermsPopup] [SerializeField] private string _buildAlertDeclineText;
    [TermsPopup] [SerializeField] private string _buildAlertWarningText;

    /// <summary>
    /// Term keys for the quit confirmation built by DisplayExitGamePopUp: title, subtitle,
    /// description and the confirm and deny button labels.
    /// </summary>
    [TermsPopup] [SerializeField] private string _closeApplicationTitle;
    [TermsPopup] [SerializeField] private string _closeApplicationSubTitle;
    [TermsPopup] [SerializeField] private string _closeApplicationDesc;
    [TermsPopup] [SerializeField] private string _closeApplicationConfirm;
    [TermsPopup] [SerializeField] private string _closeApplicationDeny;

    //Serialized references
    public Camera mainCameraForScene;
    /// <summary>
    /// Its minZDistance and maxZDistance set where the camera starts in InitSequence and give the
    /// distance factor in PlayWorldUiVfx.
    /// </summary>
    [SerializeField] protected InputCamera _inputCameraLogic;

    [SerializeField] private DepartmentGridLogic _gridLogic;

    [SerializeField] protected HospitalTopBarLogic _hudLogic;
    [SerializeField] protected PlayerTopBarLogic _playerHudLogic;
    [SerializeField] protected BillboardUiConfig _billboardConfig;

    [SerializeField] protected DepartmentGroupMenuLogic _departmentGroupLogic;
    [SerializeField] protected HospitalInfoLogic _hospitalInfoMenuLogic;
    [SerializeField] protected SurgeryMenuLogic _surgeryMenuLogic;

    [SerializeField] protected GodVoiceControlerLogic _godVoiceControlerLogic;

    [SerializeField] protected HospitalFlowManager _flowManager;

    [SerializeField] protected StaffEnergyRegeneratorManager _staffEnergyRegenerator;
    [SerializeField] private StaffTrayManager _staffTrayManager;

    [SerializeField] protected RateUsManager _rateUsManager;

    /// <summary>
    /// Shared loader returned by GetAssetLoader. It is separate from the per-use loader components
    /// that GetNewAssetLoader adds for the season images.
    /// </summary>
    [SerializeField] private AssetLoaderAsyncOperation _loader;
    public bool IsInEditMode
    {
        get { return _isInEditMode; }
    }
    /// <summary>
    /// True from a successful SetSelectionState until DeactivateSelectionState. While it is true,
    /// SetSelectionState only adjusts the zoom and returns, and ToggleEditMode refuses to switch.
    /// </summary>
    private bool _selectionStateActivated;
    /// <summary>
    /// DepartmentType.MAX marks that no room is targeted; ResetLastSelectedForConstructionRoom puts
    /// this value back after a cancel.
    /// </summary>
    private DepartmentType _selectionTargetRoom = DepartmentType.MAX;

    /// <summary>
    /// Grid indexes of rooms being built or upgraded. Because these are Lists, the same index can
    /// appear twice and Remove drops only the first match. Their counts are compared with
    /// _playerConstructionLimit and _playerUpgradeLimit.
    /// </summary>
    private List<int> _roomIndexesUnderContruction = new List<int>();
    private List<int> _roomIndexesUnderUpgrading = new List<int>();

    // AUDIO MANAGEMENT
    [Header("Audio Management")]
    public AudioEventAreaType[] AudioAreasUsedInScene;

    [SerializeField]
    protected SceneMusicController _sceneMusicController;
    #endregion
    #region PRIVATE_AND_PROTECTED
    protected HospitalMainViewModel _hospitalModel;
    /// <summary>
    /// When false, MissionCheckingRoutine neither runs checks nor adds elapsed time, so the wait
    /// toward the next check picks up where it stopped.
    /// </summary>
    private bool _checkMissionsFlag = true;
    /// <summary>
    /// Minimum unscaled seconds between two mission checks; a value set in the inspector replaces
    /// the default of 3.
    /// </summary>
    [Header("Mission Checking lapse in seconds")]
    [SerializeField]
    private float _missionCheckLapse = 3;

    #region TIME_TRACKER
    /// <summary>
    /// Stays at DateTime.MinValue until a tutorial check, with mission MI002 or MI003 active,
    /// stamps it with the TimeManager's current time.
    /// </summary>
    private DateTime _tutorialStepStartTime = DateTime.MinValue;

    /// <summary>
    /// Started at the top of InitSequence and stopped just before _isInitialized is set, so Elapsed
    /// covers the whole setup, including every frame spent waiting in yields.
    /// </summary>
    protected Stopwatch _loadingTimeWatcher = new Stopwatch();
    #endregion TIME_TRACKER

    /// <summary>
    /// Static, so it keeps its value across scene reloads; IsInFirstInitialization clears it on its
    /// first call.
    /// </summary>
    private static bool _isInFirstInit = true;

    /// <summary>
    /// Defaults used when the PlayerConstructionLimit or PlayerUpgradeLimit entry is missing from
    /// the general data; InitSequence overwrites them when the entries exist.
    /// </summary>
    protected int _playerConstructionLimit = 1;
    protected int _playerUpgradeLimit = 1;

    /// <summary>
    /// Filled once in InitSequence with the build alert keys; its accept action closes the current
    /// pop-up.
    /// </summary>
    private PopUpModel _buildAlertPopUpModel = new PopUpModel();
    #endregion

    /// <summary>
    /// Loaded from the MainMissionHidingAttentionIcon general data entry; if the entry is absent,
    /// InitSequence stops early.
    /// </summary>
    protected GeneralDataData _mainMissionHideAssignPopUp = null;

    [Header("Hospital Logo")]
    public List<Logo> HospitalLogos = new List<Logo>();
    [SerializeField]
    private Transform _logoParent;
    /// <summary>
    /// The logo instance currently in the scene. RefreshLogo destroys it before creating a
    /// replacement, and it is null until a logo has been created.
    /// </summary>
    private GameObject _currentLogo;

    /// <summary>
    /// Links a logo ID to its prefab in the inspector. RefreshLogo compares each ID with the
    /// HospitalLogo value in the local profile and uses the first match.
    /// </summary>
    [Serializable]
    public struct Logo
    {
        public string ID;

        public GameObject HospitalLogoPrefab;
    }

    /// <summary>
    /// Starts at -1, so if the general data entry is missing, RefreshBillboard shows the billboard
    /// at any non-negative player level.
    /// </summary>
    protected int _playerLevelToDisplayBillboard = -1;

    // mission seasons banner and background images
    private Sprite _missionSeasonBanner;
    /// <summary>
    /// Sprites built by cacheMissionSeasonsImages. They are null until the first load finishes. If
    /// a later load returns no object, the previous sprite is kept.
    /// </summary>
    public Sprite MissionSeasonBanner { get { return _missionSeasonBanner; } }
    private Sprite _missionSeasonBackground;
    public Sprite MissionSeasonBackground { get { return _missionSeasonBackground; } }

    /// <summary>
    /// Loader components added to this GameObject the first time they are needed and reused on
    /// every season change.
    /// </summary>
    private AssetLoaderAsyncOperation _seasonBannerLoader;
    private AssetLoaderAsyncOperation _seasonBackgroundLoader;
    #endregion

    #region PROPERTIES
    public DepartmentGridLogic GridLogic
    {
        get{return _gridLogic;}
    }

    public HospitalTopBarLogic HudLogic
    {
        get{return _hudLogic;}
    }

    public PlayerTopBarLogic PlayerHudLogic
    {
        get{return _playerHudLogic;}
    }

    public BillboardUiConfig BillboardConfig
    {
        get{return _billboardConfig;}
    }

    public DepartmentGroupMenuLogic DepartmentGroupLogic
    {
        get { return _departmentGroupLogic; }
    }

    public HospitalInfoLogic HospitalInfoMenuLogic
    {
        get { return _hospitalInfoMenuLogic; }
    }

    public SurgeryMenuLogic SurgeryMenuLogic
    {
        get { return _surgeryMenuLogic; }
    }

    public GodVoiceControlerLogic GodVoiceControlerLogic
    {
        get { return _godVoiceControlerLogic; }
    }

    public HospitalFlowManager FlowManager
    {
        get{ return _flowManager; }
    }

    public StaffEnergyRegeneratorManager StaffEnergyRegenerator
    {
        get{ return _staffEnergyRegenerator; }
    }

    public StaffTrayManager StaffTrayManager
    {
        get {return _staffTrayManager;}
    }

    public DepartmentType SelectionTargetRoom
    {
        get { return _selectionTargetRoom; }
    }

    public HospitalMainViewModel HospitalModel
    {
        get { return _hospitalModel; }
    }

    /// <summary>
    /// Write-only switch that pauses or resumes the periodic mission checks in
    /// MissionCheckingRoutine.
    /// </summary>
    public bool CheckMissionsFlag{
        set{ _checkMissionsFlag = value; }
    }

    /// <summary>
    /// Read and overwritten from outside as well as by the MI002 and MI003 checks in OnPostLoading
    /// and OnFocus.
    /// </summary>
    public DateTime TutorialStepStartTime
    {
        get { return _tutorialStepStartTime; }
        set { _tutorialStepStartTime = value; }
    }

    public Stopwatch LoadingTimeWatcher
    {
        get { return _loadingTimeWatcher; }
    }
    #endregion

    /// <summary>
    /// Creates a default model when none is given. It then chooses the mission event scene or the
    /// hospital scene, depending on whether the player is in the event world, and starts the
    /// asynchronous load on the SceneTransitionManager, which runs the coroutine.
    /// </summary>
    public static void GoToHospital(HospitalMainViewModel model = null)
    {
        if(model == null)
        {
            model = new HospitalMainViewModel();
        }
        model.sceneIndex = !Singleton<MissionEvent.MissionEventManager>.Instance.IsInEventWorld ? SceneIndexEnum.HospitalScene: SceneIndexEnum.MissionEventScene;
        Singleton<SceneTransitionManager>.Instance.StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(model.sceneIndex, model));
    }
    #region INIT_AND_DISPOSE
    /// <summary>
    /// Runs the full setup only while _isInitialized is false; a second call with the flag set does
    /// nothing. Steps that depend on earlier ones are yielded so they finish first: the floor
    /// manager, grid and staff tray inits, and the SFX load.
    /// </summary>
    public override IEnumerator InitSequence(SceneModel model)
    {
        if (!_isInitialized)
        {
            _loadingTimeWatcher.Start();

            //Type must be received correctly as a dynamic cast, init must be called with correct model
            if(model == null)
            {
                // A null model is replaced by a default HospitalMainViewModel, so _sceneModel and
                // _hospitalModel always refer to the same object.
                model = new HospitalMainViewModel();
            }
            _sceneModel = model;
            _hospitalModel = _sceneModel as HospitalMainViewModel;

            // Clears the currency and inventory action registrations held by the slot and profile
            // managers; later in this sequence the player HUD registers its own with
            // ConsumablesRegistration(true).
            Singleton<SlotManager>.Instance.CleanCurrencyAndInventoryActions();
            Singleton<ProfileManager>.Instance.CleanCurrencyActions();

            //Init minor managers/colaborators
            _inputCameraLogic.Init();
            _hudLogic.Init(this);
            // The floor manager finishes initializing before the department group, info and
            // surgery menus and the grid are set up.
            yield return StartCoroutine(Singleton<HospitalFloorManager>.Instance.Initialize());

            _departmentGroupLogic.Init(this);
            _hospitalInfoMenuLogic.Init(this);
            _surgeryMenuLogic.Init(this);

            _godVoiceControlerLogic.Init(this);

            _flowManager.Init(this);
            _staffEnergyRegenerator.init();

            _playerHudLogic.Init(this);

            _billboardConfig.Init(this);

            GeneralDataData generalData;
            // Each limit comes from general data. A missing entry logs an error and keeps the
            // field default, for example a construction limit of 1.
            if(Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PlayerConstructionLimit, out generalData))
            {
                _playerConstructionLimit = generalData.Intvalue;
            }
            else
            {
                GameLog.LogError("PlayerConstructionLimit entry doesn's exist in GeneralDataMap! _playerConstructionLimit: " + _playerConstructionLimit);
            }

            if(Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PlayerUpgradeLimit, out generalData))
            {
                _playerUpgradeLimit = generalData.Intvalue;
            }
            else
            {
                GameLog.LogError("PlayerUpgradeLimit entry doesn's exist in GeneralDataMap! _playerUpgradeLimit: " + _playerUpgradeLimit);
            }

            if(Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PlayerLevelToDisplayBillboard, out generalData))
            {
                _playerLevelToDisplayBillboard = generalData.Intvalue;
            }
            else
            {
                GameLog.LogError("LevelToDisplayBillboard entry doesn's exist in GeneralDataMap! _playerLevelToDisplayBillboard: " + _playerLevelToDisplayBillboard);
            }

            // Waits frame by frame until the profile is loaded, because the FTUE setup, the
            // simulation and the grid below all read the local profile.
            while (!Singleton<ProfileManager>.Instance.IsInitialized)
            {
                yield return null;
            }

            // The first-time departments go into the profile before the grid is built, so the first session shows them.
            if (Singleton<ProfileManager>.Instance.LocalProfileData.InitializeFTUE)
            {
                Singleton<ProfileManager>.Instance.SetProfileForFTUE();
            }

            Singleton<HospitalSimulationManager>.Instance.init();
            Singleton<SeasonalDecorationsManager>.Instance.Init(this);
            // The grind mission manager is told about the hospital before the grid exists, and
            // restores its data only after the grid and staff tray are initialized.
            Singleton<GrindMissionManager>.Instance.onHospitalInitialization();
            yield return StartCoroutine(_gridLogic.Init(this, this._hospitalModel));
            yield return StartCoroutine(this.StaffTrayManager.init(this));
            Singleton<GrindMissionManager>.Instance.onTryRestoreData();
            // The simulation starts only after the grid departments and the staff tray exist.
            Singleton<HospitalSimulationManager>.Instance.startSimulation();

            _buildAlertPopUpModel.popUpIndex = PopUpSceneIndex.BasePopUp;
            _buildAlertPopUpModel.titleTextKey = _buildAlertTitle;
            _buildAlertPopUpModel.descriptionTextKey = _buildAlertDescription;
            _buildAlertPopUpModel.onAcceptAction = Singleton<PopUpManager>.Instance.CloseCurrentPopUp;
            _buildAlertPopUpModel.buttonAcceptTextKey = _buildAlertAcceptText;

            // Init audioManager
            yield return StartCoroutine(Singleton<AudioManager>.Instance.LoadSFXForScene(AudioAreasUsedInScene));

            // Passes this scene's VFX pool, held by the base controller, to the VFX manager before
            // any effect is played.
            Singleton<VFXManager>.Instance.InitForScene(_vfxPoolForScene);

            _hudLogic.updateReadyToClaimIcons();
            _hudLogic.updateListMissionCount();

            // Not yielded, so the mission polling runs alongside the rest of the scene for as long
            // as this object lives.
            StartCoroutine(MissionCheckingRoutine());

            //store map for inventory and timeevents
            _playerHudLogic.ConsumablesRegistration(true);

            // Places the camera at the origin in x and y and at the farthest zoom distance along
            // z.
            mainCameraForScene.transform.position = new UnityEngine.Vector3(0, 0, _inputCameraLogic.maxZDistance);

            // If this entry is missing, the sequence ends here. Nothing below runs, including
            // setting _isInitialized, so ToggleCamerasOnOff and OnBackTransition will ignore their
            // calls.
            if (!Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MainMissionHidingAttentionIcon, out _mainMissionHideAssignPopUp))
            {
                GameLog.LogError("Missing MainMissionHidingAttentionIcon entry in General Data");
                yield break;
            }

            Singleton<InputManager>.Instance.SetDragThresholdForHospital();

            // Starts loading the season images without waiting for them; the sprite properties
            // stay as they were until the loads finish.
            onMissionSeasonChange();

            Singleton<PassiveMissionManager>.Instance.onInitHospitalController(this);
            Singleton<ResearchNodeManager>.Instance.AssignHospitalController(this);

            RefreshLogo();
            RefreshBillboard();

            GameLog.Log("Social manager init!");
            Singleton<SocialManager>.Instance.Init();
            GameLog.Log("Social manager login!");
            Singleton<SocialManager>.Instance.login();

            GameLog.Log("Highlight manager init!");
            Singleton<HighlightManager>.Instance.Init();

            _rateUsManager.init();

            _loadingTimeWatcher.Stop();
            GameLog.Log("HospitalMainViewController ready! Time elapsed: " + _loadingTimeWatcher.Elapsed);

            // Set before the boost and SDK subscriptions. From here on, InitSequence is a no-op
            // and ToggleCamerasOnOff accepts calls.
            _isInitialized = true;

            // Boost start and boost end both go to the same handler, which only raises the
            // zoom-out flag.
            Singleton<GameBoostsManager>.Instance.OnGameBoostStart += HandleGameBoostStatusUpdate;
            Singleton<GameBoostsManager>.Instance.OnGameBoostEnd += HandleGameBoostStatusUpdate;

            // OnPostLoading may call this again before requesting the daily bonus; the helper
            // removes handlers before adding them, so they are never registered twice.
            suscribeToSpilSDKEvents();

            yield break;
        }
    }

    /// <summary>
    /// Returns true only on the first call in the whole app run, because the flag is static.
    /// OnPostLoading uses this to request the splash screen just once.
    /// </summary>
    public bool IsInFirstInitialization()
    {
        if (_isInFirstInit)
        {
            _isInFirstInit = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Handles changes in the game boost status by flagging the camera to zoom out on the next focus.
    /// </summary>
    /// <param name="boostStatus">The status of the game boost.</param>
    protected void HandleGameBoostStatusUpdate(GameBoostStatus boostStatus)
    {
        _zoomOutCameraBecauseOfGameBoostStarted = true;
    }

    /// <summary>
    /// Shows the billboard only when the player's level is at least the configured threshold; for
    /// example, with a threshold of 5, level 4 hides it and level 5 shows it. Nothing happens if no
    /// billboard is assigned.
    /// </summary>
    public void RefreshBillboard()
    {
        if (_billboardConfig != null)
        {
            _billboardConfig.gameObject.SetActive(Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level >= _playerLevelToDisplayBillboard);
        }
    }

    /// <summary>
    /// Destroys any current logo and then creates the first HospitalLogos entry whose ID matches
    /// the profile's HospitalLogo. If no entry matches, the scene is left with no logo.
    /// </summary>
    public void RefreshLogo()
    {
        if (_currentLogo != null)
        {
            Destroy(_currentLogo);
        }

        foreach (Logo logo in HospitalLogos)
        {
            if (logo.ID == Singleton<ProfileManager>.Instance.LocalProfileData.HospitalLogo)
            {
                _currentLogo = Instantiate(logo.HospitalLogoPrefab);
                // Assigning transform.parent keeps the world placement, so the local rotation,
                // position and scale are reset afterwards to fit the logo exactly to _logoParent.
                _currentLogo.transform.parent = _logoParent;
                _currentLogo.transform.localRotation = Quaternion.identity;
                _currentLogo.transform.localPosition = Vector3.zero;
                _currentLogo.transform.localScale = Vector3.one;

                break;
            }
        }
    }

    /// <summary>
    /// Called during init and whenever the mission season changes; it starts a coroutine that
    /// rebuilds the banner and background sprites.
    /// </summary>
    public void onMissionSeasonChange()
    {
        StartCoroutine(cacheMissionSeasonsImages());
    }

    /// <summary>
    /// Points both loaders at the current season's image paths, waits until both report IsDone, and
    /// turns each loaded texture into a sprite. If there is no current season, it logs an error and
    /// the existing sprites are kept.
    /// </summary>
    private IEnumerator cacheMissionSeasonsImages()
    {
        if (Singleton<MissionManager>.Instance.CurrentSeasonData != null)
        {
            if (_seasonBannerLoader == null)
            {
                _seasonBannerLoader = GetNewAssetLoader();
            }
            _seasonBannerLoader.Init(Singleton<MissionManager>.Instance.CurrentSeasonData.Imgpathmissionsbanner);

            if (_seasonBackgroundLoader == null)
            {
                _seasonBackgroundLoader = GetNewAssetLoader();
            }
            _seasonBackgroundLoader.Init(Singleton<MissionManager>.Instance.CurrentSeasonData.Imgpathmissionsbackground);

            // Polls once per frame; neither sprite is rebuilt until both loads have finished.
            while (!_seasonBannerLoader.IsDone || !_seasonBackgroundLoader.IsDone)
            {
                yield return null;
            }

            Texture2D img = null;

            if (_seasonBannerLoader.LoadedObject != null)
            {
                img = _seasonBannerLoader.LoadedObject as Texture2D;
                // The sprite covers the whole texture and has a bottom-left pivot, because
                // Vector2.zero is passed as the pivot.
                _missionSeasonBanner = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
            }

            if (_seasonBackgroundLoader.LoadedObject != null)
            {
                img = _seasonBackgroundLoader.LoadedObject as Texture2D;
                _missionSeasonBackground = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
            }
        }
        else
        {
            GameLog.LogError("[HospitalMainViewController] Tried to cache the season images, but current season is set to null");
            yield return null;
        }
    }

    /// <summary>
    /// Adds a new loader component to this GameObject on every call; the season loaders call it
    /// only when their field is still null.
    /// </summary>
    public AssetLoaderAsyncOperation GetNewAssetLoader()
    {
        return gameObject.AddComponent<AssetLoaderAsyncOperation>();
    }

    /// <summary>
    /// Runs after the scene is loaded. If a narrative is pending, it shows that narrative and skips
    /// everything in the else branch. Otherwise it plays the music and handles the daily bonus,
    /// notification and deep-link rewards, the splash screen, and then either the episode
    /// collection or the menu stored before the last operation.
    /// </summary>
    public override IEnumerator OnPostLoading()
    {
        // Passes true here, while MissionCheckingRoutine passes false on its periodic checks.
        Singleton<MissionManager>.Instance.checkMissionsCompletion(true);

        _playerHudLogic.onPostLoadingCurrentScene();

        //check if the camera is by far from the center of the Hospital and return it to the right place when coming back from another scene
        if (!Singleton<MissionManager>.Instance.CheckInListMissionsForCameraFocus())
            GridLogic.ZoomOutInstantly();

        // Refreshes the pop-up offer data before any daily bonus flow, so onDailyBonusClosed reads
        // current values.
        Singleton<ProfileManager>.Instance.LocalProfileData.updatePopupOffer();

        MissionStatus status;
        ProfileActiveMissionData activeMissionDataBN;
        bool isEnd;
        // hasBestNarrative returns the mission status, active mission data and end flag that
        // DisplayNarrativeScreen needs; the narrative screen is awaited before the research button
        // update at the end.
        if (_hudLogic.hasBestNarrative(out status, out activeMissionDataBN, out isEnd))
        {
            yield return StartCoroutine(_hudLogic.DisplayNarrativeScreen(status, activeMissionDataBN, isEnd));
        }
        else
        {
            PlayHospitalMusic(false);

            GeneralDataData mainMissionIdToCheckDailyBonus;
            // The daily bonus is requested only when the general data names a main mission and
            // that mission's state is Killed.
            if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MissionToShowDailyBonus, out mainMissionIdToCheckDailyBonus))
            {
                if (Singleton<MissionManager>.Instance.MissionStatus[mainMissionIdToCheckDailyBonus.Stringvalue].missionState == MissionStates.Killed)
                {
                    GameLog.Log("Request spil daily bonus");
                    // Subscribes again right before the request so the close handler is in place
                    // when the bonus screen is dismissed.
                    suscribeToSpilSDKEvents();
                    SelriNex.Unity.Spil.Instance.RequestDailyBonus();
                }
            }

            // Open menu from the notification if the player is coming back from it
            if (Singleton<IntroCheckSlotInitialization>.Instance.ReceivedNotificationReward &&
                Singleton<IntroCheckSlotInitialization>.Instance.ReceivedNotificationRewardData != null)
            {
                // The reward is handed over only when the flag is set and the response data is
                // present.
                PushNotificationRewardResponse receivedPushNotificationRewardResponse =
                    Singleton<IntroCheckSlotInitialization>.Instance.ReceivedNotificationRewardData;
                StartCoroutine(Singleton<SlotManager>.Instance.PushNotificationReward(receivedPushNotificationRewardResponse.data.eventData));
            }

            // Deep-link splash is started without waiting, next to any notification reward
            // coroutine.
            if (Singleton<IntroCheckSlotInitialization>.Instance.ReceivedDeepLinkReward)
            {
                StartCoroutine(Singleton<SlotManager>.Instance.ShowDeepLinkingSplashScreen(true));
            }

            // Consumes the static first-run flag, so the splash screen is requested once per app
            // run, not on every return to the hospital.
            if (IsInFirstInitialization())
            {
                SelriNex.Unity.Spil.Instance.RequestSplashScreen();
            }

            // When the model asks for the episode collection, that scene is opened and the menu
            // restore and tutorial check in the else branch are skipped.
            if (_hospitalModel.ShowEpisodeCollectionOnLoad)
            {
                EpisodeCollectionSceneModel episodeCollectionModel = new EpisodeCollectionSceneModel();
                episodeCollectionModel.HospitalController = this;
                yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.EpisodeCollectionScene, episodeCollectionModel));
            }
            else
            {
                // Reopens the missions menu if that was where the player left from; any other
                // stored value leads to the hospital tutorial check instead.
                switch (Singleton<SceneTransitionManager>.Instance.menuBeforeOperation)
                {
                    case MenuBeforeOperationEnum.Missions:
                    {
                        MissionMainSceneModel missionModel = new MissionMainSceneModel();
                        missionModel.sceneController = this;
                        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.MissionMainScene, missionModel));
                        break;
                    }
                    default:
                        checkForHospitalTutorial();
                        break;
                }
                // Reset to None so a later load does not reopen the same menu.
                Singleton<SceneTransitionManager>.Instance.menuBeforeOperation = MenuBeforeOperationEnum.None;

                // Stamps the tutorial step start only on the non-narrative path and only while
                // mission MI002 is active.
                if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil() && Singleton<MissionManager>.Instance.isMissionActive("MI002"))
                {
                    _tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
                }
            }
        }

        // Runs after both branches, so an active MI003 is stamped whether or not a narrative was
        // shown.
        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil() && Singleton<MissionManager>.Instance.isMissionActive("MI003"))
        {
            _tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
        }

        Singleton<BoostIndicatorManager>.Instance.UpdateShowResearchButton();
    }

    /// <summary>
    /// Builds a narrative model from the mission's end narratives and end snippet, without a
    /// call-to-action, and opens it as an additive scene without waiting for it.
    /// </summary>
    public void DisplayEndNarrative(MissionStatus status)
    {
        MissionNarrativeSceneModel endNarrativeModel = new MissionNarrativeSceneModel();
        endNarrativeModel.narrativeDataArray    = status.missionEndNarratives;
        endNarrativeModel.callToActionType      = CallToActionType.Manage;
        endNarrativeModel.missionEntryData      = status.missionData;
        endNarrativeModel.missionId             = status.missionData.Entryid;
        endNarrativeModel.episodeSnippetId      = status.missionData.Endnarrativesnippetid;
        endNarrativeModel.useCallToAction       = false;
        endNarrativeModel.isStartNarrative      = false;
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.MissionNarrativeScene, endNarrativeModel));
    }

    private void checkForHospitalTutorial()
    {
        Singleton<TutorialManager>.Instance.RequestTutorialOnScreenLoad(TutorialId.MainHospitalScreen);
    }

    #region IN_GAME_VFX
    /// <summary>
    /// The attractor is the first HUD currency attractor of the requested type. The distance factor
    /// maps the camera's z between minZDistance and maxZDistance onto 0 to 1; for example, with min
    /// 10, max 50 and z 30: (30 - 10) / (50 - 10) = 0.5. Both values go to the VFX manager together
    /// with the UI camera.
    /// </summary>
    public override void PlayWorldUiVfx(Transform targetTransform, VFXManager.UIVfXAttractor.AttractorType uiAttractorType = VFXManager.UIVfXAttractor.AttractorType.None,
        bool singleInstance = true)
    {
        VFXManager.UIVfXAttractor uiAttractor = _hudLogic.CurrencyVfxAttractors.FirstOrDefault(s => s.Type == uiAttractorType);
        float zDistanceInterpolated = (_inputCameraLogic.transform.position.z - _inputCameraLogic.minZDistance) /
                                      (_inputCameraLogic.maxZDistance - _inputCameraLogic.minZDistance);
        Singleton<VFXManager>.Instance.PlayWorldUIVfx(VFXManager.UIVfXAttractor.AttractorToVFXid(uiAttractorType),
                                                      targetTransform, uiAttractor.Attractor, UICameraForScene, true, singleInstance, zDistanceInterpolated);
    }
    #endregion //IN_GAME_VFX

    public AssetLoaderAsyncOperation GetAssetLoader()
    {
        return _loader;
    }
    #endregion

    #region CAMERA_HANDLING
    //**********************CAMERA_HANDLING**************************
    public void ToggleHospitalCamera (bool enable, bool ignoreUiCamera = false)
    {
        // When ignoreUiCamera is true, the UI camera is passed as the camera to leave untouched;
        // otherwise null is passed as the ignore list.
        ToggleCamerasOnOff(enable, !ignoreUiCamera ? null : _UICameraForScene);
    }

    /// <summary>
    /// Calls before initialization are only logged and ignored. Otherwise the base class switches
    /// the cameras and camera input is enabled or disabled to match.
    /// </summary>
    public override void ToggleCamerasOnOff(bool state, params Camera[] camerasToIgnore)
    {
        if (!_isInitialized)
        {
            GameLog.Log(string.Format("Trying to toggle cameras to state [{0}] on scene [{1}], which has not been initialized", state, this.name));
            return;
        }

        base.ToggleCamerasOnOff(state, camerasToIgnore);
        _inputCameraLogic.enabled = state;

		// Input is turned back on only when no pop-up and no additive scene is showing, so closing
		// a camera state never lets touches through under an open overlay.
		if (!Singleton<PopUpManager>.Instance.IsAnyActivePopUp() && !Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive())
			Singleton<InputManager>.Instance.ActivateInput();
	}

    /// <summary>
    /// False when the main camera reference is missing or the camera is disabled.
    /// </summary>
    public bool IsSceneCameraEnabled()
    {
        return mainCameraForScene != null && mainCameraForScene.enabled;
    }
    #endregion //CAMERA_HANDLING

    #region DEPARTMENT_CONSTRUCTION
    //**********************DEPARTMENT_CONSTRUCTION**************************
    public void SetSelectionState(DepartmentType roomToBuildType)
    {
        // Zooms out to the whole hospital unless a list mission is claiming camera focus or the
        // room is an expansion floor. This happens even if selection is already active, because
        // the early return comes after it.
        if (!Singleton<MissionManager>.Instance.CheckInListMissionsForCameraFocus()
			&& roomToBuildType != DepartmentType.EXPANSION_FLOOR)
        {
            _gridLogic.ZoomToWholeHospital();
        }

        if(_selectionStateActivated)
        {
            return;
        }

        int slotSizeNeeded = 0;

        DepartmentDataEntriesData roomData;
        // A room type with no data logs an error and changes no state.
        if(Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(roomToBuildType, out roomData))
        {
            slotSizeNeeded = roomData.Slotsneeded;
            // If a slot fits, selection mode starts with this target. If no slot fits, the space
            // warning pop-up is shown and selection stays off.
            if(_gridLogic.IsConstructionPossible(slotSizeNeeded, roomData))
            {
                _selectionStateActivated = true;
                _selectionTargetRoom = roomToBuildType;

                List<int> gridPlacementsToIgnore = new List<int>();

                GeneralDataData generalData;
                // Each FTUE slot entry holds a mission id in Stringvalue and a room number in
                // Intvalue. While that mission is active or in the passive list, the room's grid
                // position is excluded from selectable placements.
                if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.FTUEFirstConstructionSlotIdx, out generalData))
                {
                    if (Singleton<MissionManager>.Instance.isMissionActive(generalData.Stringvalue) || Singleton<PassiveMissionManager>.Instance.isMissionInList(generalData.Stringvalue))
                    {
                        gridPlacementsToIgnore.Add(DepartmentGridLogic.GetGridFromRoomNumber(generalData.Intvalue));
                    }
                }
                if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.FTUESecondConstructionSlotIdx, out generalData))
                {
                    if (Singleton<MissionManager>.Instance.isMissionActive(generalData.Stringvalue) || Singleton<PassiveMissionManager>.Instance.isMissionInList(generalData.Stringvalue))
                    {
                        gridPlacementsToIgnore.Add(DepartmentGridLogic.GetGridFromRoomNumber(generalData.Intvalue));
                    }
                }
                if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.FTUEThirdConstructionSlotIdx, out generalData))
                {
                    if (Singleton<MissionManager>.Instance.isMissionActive(generalData.Stringvalue) || Singleton<PassiveMissionManager>.Instance.isMissionInList(generalData.Stringvalue))
                    {
                        gridPlacementsToIgnore.Add(DepartmentGridLogic.GetGridFromRoomNumber(generalData.Intvalue));
                    }
                }

                _gridLogic.ToggleSelectionState(_selectionStateActivated, roomData, gridPlacementsToIgnore);
                _hudLogic.ToggleCancelButton(true);
            }
            else
            {
                // Accepting only plays the button sound and closes the pop-up; nothing is built.
                SmallPopUpModel fastBuildModel = new SmallPopUpModel();
                fastBuildModel.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
                fastBuildModel.onAcceptAction = () =>
                {
                    //Play acceptance SFX and dismiss popUp
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
                    Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
                };

                fastBuildModel.buttonAcceptTextKey = _buildAlertAcceptText;
                fastBuildModel.titleTextKey = _buildAlertWarningText;
                fastBuildModel.secondaryTitleKey = _buildSpaceAlertTitle;
                fastBuildModel.descriptionTextKey = _buildSpaceAlertDescription;

                Singleton<PopUpManager>.Instance.ShowPopUp(fastBuildModel);
            }
        }
        else
        {
            GameLog.LogError("There's no data for room type : " + roomToBuildType);
        }
    }

    /// <summary>
    /// Each call adds one entry; SetTargetRoomIndexAsFinished removes one entry with the same
    /// index.
    /// </summary>
    public void SetTargetRoomIndexOnConstruction(int idx)
    {
        _roomIndexesUnderContruction.Add(idx);
    }

    public void SetTargetRoomIndexAsFinished(int idx)
    {
        _roomIndexesUnderContruction.Remove(idx);
    }

    /// <summary>
    /// Safe to call repeatedly: only the first call after activation resets the grid highlight and
    /// hides the cancel button.
    /// </summary>
    public void DeactivateSelectionState()
    {
        if(_selectionStateActivated)
        {
            _selectionStateActivated = false;
            _gridLogic.ToggleSelectionState(_selectionStateActivated, null);
            _hudLogic.ToggleCancelButton(false);
        }
    }

    /// <summary>
    /// This is used to check if any construction was selected, the construct button was clicked, 
    /// but the build-on-hexagon options are active.
    /// </summary>
    /// <returns>bool</returns>
    public bool IsInSelectionState()
    {
        return _selectionStateActivated;
    }

    public void ResetLastSelectedForConstructionRoom()
    {
        _selectionTargetRoom = DepartmentType.MAX;
    }

    /// <summary>
    /// When showFastBuildingPopUp is true, the last placement's confirmation is left as it is and
    /// the build alert pop-up is shown. In both cases, selection ends and the target room is
    /// cleared.
    /// </summary>
    public void CancelConstructionState(bool showFastBuildingPopUp = false)
    {
        if (!showFastBuildingPopUp && _gridLogic.LastPlacementSelectedForConstruction != null)
        {
            _gridLogic.LastPlacementSelectedForConstruction.ToggleConstructionSelectConfirmation(false);
        }

        DeactivateSelectionState();

        ResetLastSelectedForConstructionRoom();

        if (showFastBuildingPopUp)
        {
            SmallPopUpModel fastBuildModel = new SmallPopUpModel();
            fastBuildModel.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
            fastBuildModel.onAcceptAction = () =>
            {
                //Play acceptance SFX and dismiss popUp
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
            
            fastBuildModel.buttonAcceptTextKey = _buildAlertAcceptText;
            fastBuildModel.titleTextKey = _buildAlertWarningText;
            fastBuildModel.secondaryTitleKey = _buildAlertTitle;
            fastBuildModel.descriptionTextKey = _buildAlertDescription;

            Singleton<PopUpManager>.Instance.ShowPopUp(fastBuildModel);
        }
    }

    /// <summary>
    /// Expansion floors under construction do not count toward the limit. For example, 3 indexes
    /// under construction with 1 expansion floor gives 3 - 1 = 2; with a limit of 2 that is not
    /// below the limit, so construction is unavailable, while a limit of 3 allows it.
    /// </summary>
    public bool IsConstructionAvailable()
    {
        int runningExpansionProcesses = 0;
        foreach (DepartmentObjectLogic department in _gridLogic.GetDepartmentsInConstruction())
        {
            if (department.DepartmentType == DepartmentType.EXPANSION_FLOOR)
            {
                runningExpansionProcesses++;
            }
        }
        return (_roomIndexesUnderContruction.Count - (runningExpansionProcesses)) < _playerConstructionLimit;
    }

    /// <summary>
    /// Counts every tracked index, expansion floors included, unlike IsConstructionAvailable.
    /// </summary>
    public bool HasDepartmentInConstruction()
    {
        return _roomIndexesUnderContruction.Count > 0;
    }

    /// <summary>
    /// The target room type is set first so the grid knows which department to create at gridIdx.
    /// </summary>
    public void InstantConstruction (int gridIdx, DepartmentType roomType)
    {
        _selectionTargetRoom = roomType;
        _gridLogic.InstantContructionForRoom(gridIdx);
    }

    public void ForceOnAttentionButtonClick(int gridIdx)
    {
        _gridLogic.ForceOnAttentionButtonClick(gridIdx);
    }

    public void DeselectLastRoom()
    {
        _gridLogic.DeselectLastRoom();
    }

    public void SetTargetRoomIndexUpgrading(int idx)
    {
        _roomIndexesUnderUpgrading.Add(idx);
    }

    /// <summary>
    /// For example, with a limit of 1, one room already upgrading makes this false until
    /// FinishUpgradingInRoomIndex removes it.
    /// </summary>
    public bool IsUpgradingAvailable()
    {
        return _roomIndexesUnderUpgrading.Count < _playerUpgradeLimit;
    }

    /// <summary>
    /// Any open BasePopUp is closed, whichever pop-up it is, once the upgrade entry is removed.
    /// </summary>
    public void FinishUpgradingInRoomIndex(int idx)
    {
        _roomIndexesUnderUpgrading.Remove(idx);

        if (Singleton<PopUpManager>.Instance.IsAnyActivePopUp() && Singleton<PopUpManager>.Instance.CurrentPopUpController.popUpIndex == PopUpSceneIndex.BasePopUp)
        {
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        }
    }
    #endregion //DEPARTMENT_CONSTRUCTION

    #region STAFF_ASSIGNMENT
    //**********************STAFF_ASSIGNMENT**************************
    public DepartmentType GetCurrentDepartmentType()
    {
        // This method and the staff helpers below pass straight through to the grid and act on the
        // department it currently has selected.
        return _gridLogic.GetCurrentDepartmentType();
    }

    public int GetCurrentDepartmentLevel()
    {
        return _gridLogic.GetCurrentDepartmentLevel();
    }

    public StaffCategory GetRequiredStaffForCurrentDepartment()
    {
        return _gridLogic.GetRequiredStaffForCurrentDepartment();
    }

    public void CancelCurrentDepartmentProcess()
    {
        _gridLogic.CancelCurrentDepartmentProcess();
    }

    public void FinishCurrentDepartmentProcess()
    {
        _gridLogic.FinishCurrentDepartmentProcess();
    }

    public bool CanAddStaffToCurrentDepartment()
    {
        return _gridLogic.CanAddStaffToCurrentDepartment();
    }

    public bool AddStaffToSelectedRoom(int staffId)
    {
        return _gridLogic.AddStaffToSelectedRoom(staffId);
    }

    /// <summary>
    /// The room number is converted to a grid position with GetGridFromRoomNumber before the grid
    /// is called; startPassiveMission, endPassiveMission and RemoveStaffFromDepartment do the same.
    /// </summary>
    public bool addStaffToRoom(int wing, int roomNumber, int staffId)
    {
        int gridPos = DepartmentGridLogic.GetGridFromRoomNumber(roomNumber);
        return _gridLogic.AddStaffToRoom(gridPos, staffId);
    }

    public bool IsStaffAssignedToSelectedRoom(int staffId)
    {
        return _gridLogic.IsStaffAssignedToSelectedRoom(staffId);
    }

    public List<int> GetStaffAssignedToSelectedRoom()
    {
        return _gridLogic.GetStaffAssignedToSelectedRoom();
    }

    public void RemoveStaffFromCurrentDepartment(int staffId)
    {
        _gridLogic.RemoveStaffFromCurrentDepartment(staffId);
    }

    public void RemoveStaffFromDepartment(int wing, int roomNumber, int staffId)
    {
        int gridPos = DepartmentGridLogic.GetGridFromRoomNumber(roomNumber);
        _gridLogic.RemoveStaffFromDepartment(gridPos, staffId);
    }

    public float GetCurrentDepartmentEfficiency()
    {
        return _gridLogic.GetCurrentDepartmentEfficiency();
    }

    public void startPassiveMission(int wing, ProfileProcessingPassiveMissionData passiveMission)
    {
        int gridPos = DepartmentGridLogic.GetGridFromRoomNumber(passiveMission.roomNumber);
        _gridLogic.startPassiveMission(gridPos, passiveMission);
    }

    public void endPassiveMission(int wing, ProfileProcessingPassiveMissionData passiveMission)
    {
        int gridPos = DepartmentGridLogic.GetGridFromRoomNumber(passiveMission.roomNumber);
        _gridLogic.endPassiveMission(gridPos, passiveMission);
    }
    #endregion

    #region EDIT_MODE
    //**********************EDIT_MODE**************************
    private bool _isInEditMode;

    /// <summary>
    /// Start as empty lambdas so they can be invoked without a null check; each receives the new
    /// mode state.
    /// </summary>
    public Action<bool> OnToggleEditMode = x => { };
    public Action<bool> OnToggleSelectionMode = x => { };

    /// <summary>
    /// Returns false without changing anything while construction selection is active. Otherwise it
    /// returns the new state, so false also means edit mode was just turned off.
    /// </summary>
    public bool ToggleEditMode()
    {
        if(IsInSelectionState())
        {
            return false;
        }

        // The staff tray is hidden while still in edit mode, so that it turns input back on.
        if (_isInEditMode)
        {
            _staffTrayManager.hideTray();
        }
        _isInEditMode = !_isInEditMode;

        _gridLogic.ToggleEditMode(_isInEditMode);

        // Listeners run after the grid has switched mode and before the HUD buttons change.
        OnToggleEditMode(_isInEditMode);

        if (_isInEditMode)
        {
            DeselectLastRoom();
            _hudLogic.onEditModeActivation(true);
            _playerHudLogic.ToggleButtons(false);

            // Entering edit mode also asks for the ManagementMode tutorial, each time edit mode is
            // turned on.
            Singleton<TutorialManager>.Instance.RequestTutorialOnScreenLoad(TutorialId.ManagementMode);
        }
        else
        {
            _hudLogic.onEditModeActivation(false);
            _playerHudLogic.ToggleButtons(true);
        }
        return _isInEditMode;
    }

    /// <summary>
    /// Moves the camera to the given world point; the true argument is passed through to
    /// InputCamera.MoveToWorldPoint.
    /// </summary>
    public void MoveToSlotInEditMode(Vector3 targetPosition)
    {
        _inputCameraLogic.MoveToWorldPoint(targetPosition, true);
    }
    #endregion

    #region GAME_EVENT_HANDLERS
    //**********************GAME_EVENT_HANDLERS**************************
    public IEnumerator MissionCheckingRoutine()
    {
        // Registers this controller with every mission manager and updates the god voices before
        // the loop starts.
        Singleton<MissionManager>.Instance.HospitalController = this;
        Singleton<SecondaryMissionManager>.Instance.HospitalController = this;
        Singleton<MissionEvent.MissionEventMissionManager>.Instance.HospitalController = this;
        Singleton<GrindMissionManager>.Instance.HospitalController = this;
        Singleton<MissionManager>.Instance.updateGodVoices();

        // Starts at the full lapse, but the check needs a strictly larger value. For example, with
        // 3 seconds: frame one sees 3 and adds 0.016, so the first check runs on frame two; after
        // that the counter restarts at 0 and checks run about every 3 seconds.
        float currentLapse = _missionCheckLapse;
        while(true)
        {
            if (_checkMissionsFlag)
            {
                if (currentLapse > _missionCheckLapse)
                {
                    Singleton<MissionManager>.Instance.checkMissionsCompletion(false);
                    Singleton<SecondaryMissionManager>.Instance.checkMissionsCompletion();
                    Singleton<MissionEvent.MissionEventMissionManager>.Instance.checkMissionsCompletion();
                    Singleton<GrindMissionManager>.Instance.checkMissionsCompletion();
                    currentLapse = 0;
                }

                // Unscaled time keeps checks running when Time.timeScale is zero or changed.
                currentLapse += Time.unscaledDeltaTime;
            }
            yield return null;
        }
    }
    #endregion

    #region INFO_MENU
    //**********************INFO_MENU**************************
    public void ShowHospitalInfoMenu()
    {
        _hospitalInfoMenuLogic.showMenu();
    }
    #endregion

    #region ANDROID_FUNCTIONS
    //**********************ANDROID_FUNCTIONS**************************
    public override void OnBackTransition()
    {
        // The back button handles the first match in this order: popup, additive scene, info menu,
        // surgery menu, edit mode, and only then the exit prompt.
        if(!_isInitialized || !Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition())
        {
            return;
        }

        if (Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
        {
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp(true);
            return;
        }

        if (Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive())
        {
            Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
            return;
        }

        if (_hospitalInfoMenuLogic.IsActive)
        {
            _hospitalInfoMenuLogic.OnBackButton();
            return;
        }

        if (_surgeryMenuLogic.IsActive)
        {
            _surgeryMenuLogic.OnBackButton();
            return;
        }

        if (_isInEditMode)
        {
            ToggleEditMode();
            return;
        }

        DisplayExitGamePopUp();
    }


    /// <summary>
    /// Plays the click sound and shows a two-button pop-up: accept plays the sound and calls
    /// Application.Quit, decline plays the cancel sound and closes the pop-up.
    /// </summary>
    public void DisplayExitGamePopUp()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

        SmallPopUpModel acceptExitGameModel = new SmallPopUpModel
        {
            onAcceptAction = () =>
            {
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
                Application.Quit();
            },

            popUpIndex = PopUpSceneIndex.BaseSmallPopUp,
            titleTextKey = _closeApplicationTitle,
            secondaryTitleKey = _closeApplicationSubTitle,
            descriptionTextKey = _closeApplicationDesc,
        };

        acceptExitGameModel.onDeclineAction = () =>
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        };
        acceptExitGameModel.buttonAcceptTextKey = _closeApplicationConfirm;
        acceptExitGameModel.buttonDeniedTextKey = _closeApplicationDeny;

        Singleton<PopUpManager>.Instance.ShowPopUp(acceptExitGameModel);

    }

    /// <summary>
    /// Runs the rank-up check after a delay in seconds through a coroutine on this object.
    /// </summary>
    public void CheckForQueuedRankUpPopUp(float delay = 0)
    {
        StartCoroutine(CheckForQueuedRankUpPopUpRoutine(delay));
    }

    public IEnumerator CheckForQueuedRankUpPopUpRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        _playerHudLogic.PlayerRank.checkForQueuedRankUpPopUp();
    }
    #endregion //ANDROID_FUNCTIONS

    #region SCENE_LIFE_HANDLERS
    //**********************SCENE_LIFE_HANDLERS**************************
    public override void OnFocus()
    {
        // Brings the HUD back to the hospital state, shows the hospital and reputation info, hides
        // the resource and training card info, and updates the billboard for the current level.
        _hudLogic.onHospitalFocus(_selectionStateActivated, _isInEditMode);
        _playerHudLogic.ToggleResourceItemsInfo(false);
        _playerHudLogic.ToggleHospitalInfo(true);
        _playerHudLogic.ToggleReputationInfo(true);
        _playerHudLogic.gameObject.SetActive(true);

        GodVoiceControlerLogic.onHospitalFocus();

        RefreshBillboard();

         _playerHudLogic.toggleTrainingCardsInfo(false);

        // A queued rank-up pop-up takes priority; the season-end pop-up is checked only when no
        // rank-up pop-up was found.
        bool checkForQueuedRankUpPopUp = _playerHudLogic.PlayerRank.checkForQueuedRankUpPopUp();

        if(!checkForQueuedRankUpPopUp)
        {
            Singleton<MissionManager>.Instance.checkForQueuedSeasonEndPopUp();
        }

        _rateUsManager.checkForRateUsPopUp();

        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil() && Singleton<MissionManager>.Instance.isMissionActive("MI003"))
        {
            _tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
        }
        
        // Uses up the flag set by the boost handler: the camera zooms out once and the flag is
        // cleared until the next boost starts or ends.
        if (_zoomOutCameraBecauseOfGameBoostStarted)
        {
            _inputCameraLogic.ZoomOutToWholeHospital(0);
            _zoomOutCameraBecauseOfGameBoostStarted = false;
        }
        
        Singleton<BoostIndicatorManager>.Instance.UpdateShowResearchButton();
        
        // Called last, after this scene's HUD and camera adjustments.
        base.OnFocus();
    }

    public override IEnumerator OnDispose()
    {
        // By all means, clean everything related to the grid
        _gridLogic.DestroyAllDepartments();

        // Undoes the ConsumablesRegistration(true) made in InitSequence.
        _playerHudLogic.ConsumablesRegistration(false);

        // OnDestroy also unsubscribes; removing a handler that is no longer attached is a no-op
        // for C# events, so running both is harmless.
        unsuscribeFromEvents();

        //Do this to make sure that its own OnDestroy and the nested ones are processed
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// This method MUST be impl to correctly removeListeners to the singletons of the proper scene.
    /// </summary>
    public void OnDestroy()
    {
        unsuscribeFromEvents();
    }

    private void unsuscribeFromEvents()
    {
        // Each singleton is checked for null first, because it may already be gone when this runs
        // during teardown.
        if (Singleton<GameBoostsManager>.Instance != null)
        {
            Singleton<GameBoostsManager>.Instance.OnGameBoostStart -= HandleGameBoostStatusUpdate;
            Singleton<GameBoostsManager>.Instance.OnGameBoostEnd -= HandleGameBoostStatusUpdate;
        }

        unsuscribeFromSpilSDKEvents();
    }
    #endregion
    #region TUTORIAL_HANDLER
    //**********************TUTORIAL_HANDLER**************************
    public Vector2 getMenuPos(string stringId)
    {
        // The ID is parsed into GodVoiceMenus. Values strictly between MinTopBar and MaxTopBar ask
        // the hospital HUD; values strictly between MinPlayerTopBar and MaxPlayerTopBar ask the
        // player HUD.
        GodVoiceMenus godVoiceMenu = Constants.ParseEnum<GodVoiceMenus>(stringId);

        // Both ranges exclusive: MinTopBar and MaxTopBar, MinPlayerTopBar and MaxPlayerTopBar are not
        // valid menus. Anything else yields a zero vector.
        if ((int) godVoiceMenu > (int) GodVoiceMenus.MinTopBar &&  (int) godVoiceMenu < (int) GodVoiceMenus.MaxTopBar)
        {
            return _hudLogic.getMenuPos(godVoiceMenu);
        }
        else if ((int) godVoiceMenu > (int) GodVoiceMenus.MinPlayerTopBar && (int) godVoiceMenu < (int) GodVoiceMenus.MaxPlayerTopBar)
        {
            return _playerHudLogic.getMenuPos(godVoiceMenu);
        }
        else
        {
           return new Vector2();
        }
    }
    #endregion

    /// <summary>
    /// Subscribe to SpilSDK events
    /// </summary>
    public void suscribeToSpilSDKEvents()
    {
        // OnDailyBonusClosed will triggered
        // when the user clicks on the 'X' on the dailybonus scren
        SelriNex.Unity.Spil.Instance.OnDailyBonusClosed -= onDailyBonusClosed;
        // Removing before adding keeps exactly one subscription, even though InitSequence and
        // OnPostLoading both call this method.
        SelriNex.Unity.Spil.Instance.OnDailyBonusClosed += onDailyBonusClosed;

        // OnLiveEventStageClosed will triggered when a Live event stage is destroyed.
        SelriNex.Unity.Spil.Instance.OnLiveEventStageClosed -= onDailyBonusDismissed;
        SelriNex.Unity.Spil.Instance.OnLiveEventStageClosed += onDailyBonusDismissed;
    }

    /// <summary>
    /// Removes both handlers only when the SDK instance still exists.
    /// </summary>
    private void unsuscribeFromSpilSDKEvents()
    {
        if (SelriNex.Unity.Spil.Instance != null)
        {
            SelriNex.Unity.Spil.Instance.OnDailyBonusClosed -= onDailyBonusClosed;
            SelriNex.Unity.Spil.Instance.OnLiveEventStageClosed -= onDailyBonusDismissed;
        }
    }

    /// <summary>
    /// Handle the Daily Bonus received event
    /// </summary>
    [ContextMenu("Call to OnDailyBonusClosed event handler")]
    public void onDailyBonusClosed()
    {
        // Shows nothing while the god box is open, when the level entry is missing, or when the
        // player is below the configured level.
        GameLog.Log("POPUPOFFER: On daily bonus closed, show popup offer if the rules allow it");
        if (Singleton<GodBoxManager>.Instance.isGodBoxOpen())
        {
            return;
        }

        GeneralDataData minimalLevel;
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PlayerLevelToDisplayPopupOffer, out minimalLevel) &&
            Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level >= minimalLevel.Intvalue)
        {
            ProfilePopupOfferData popupOffer = Singleton<ProfileManager>.Instance.LocalProfileData.PopupOfferData;
            // No offer when there is no offer data or when both the consumable and the staff
            // offers have been bought.
            if (popupOffer == null || (popupOffer.boughtConsumable && popupOffer.boughtStaff))
            {
                return;
            }

            PopupOfferModel model = new PopupOfferModel();
            model.HospitalController = this;
            model.titleTextKey = "Offer/Offer_PopUp_Title";
            StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.WelcomeOffer, model));
        }
    }

    /// <summary>
    /// Closing a live event stage goes through the same offer rules as closing the daily bonus.
    /// </summary>
    public void onDailyBonusDismissed()
    {
        onDailyBonusClosed();
    }

    /// <summary>
    /// OnPostLoading calls this with false when no narrative is shown; this implementation starts
    /// the scene music controller.
    /// </summary>
    public virtual void PlayHospitalMusic(bool isAfterNarrative)
    {
        _sceneMusicController.PlayMusic();
    }
    /// <summary>
    /// Set by HandleGameBoostStatusUpdate and cleared by OnFocus after zooming out.
    /// </summary>
    private bool _zoomOutCameraBecauseOfGameBoostStarted;
}
