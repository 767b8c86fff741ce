/*
 * Runs the game's boot sequence as one long coroutine started on awake. It builds the loading,
 * server-wait and retrying-connection overlays, then waits for remote player data and save state,
 * counting timeouts as it goes. Next it reads a remote config for the chosen environment, waits
 * for a reachable server, reads the asset bundle version file, checks for a forced app update and
 * initializes the asset bundle manager. After that it starts the data, profile, mission, research,
 * consumable and analytics singletons in a fixed order and sets the ready flag. Private boolean
 * flags keep pop-ups from stacking, and the server-wait overlay is reference-counted through
 * paired show and hide calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Boot coordinator and owner of the shared loading and retry overlays that other code shows and
/// hides through the public methods below.
/// </summary>
public class InitializationManager : Singleton<InitializationManager>
{
    /// <summary>
    /// Set while the asset bundle error pop-up is open, so repeated ShowABErrorPopUp calls do not
    /// stack pop-ups; HideABErrorPopUp clears it.
    /// </summary>
    private bool _abErrorPopUpDisplayed = default(bool);
    /// <summary>
    /// Set once the outdated-version pop-up is shown; CheckForForceUpdate holds the boot sequence
    /// for as long as this stays true, and nothing in this class sets it back to false.
    /// </summary>
    private bool _appVersionErrorPopUpDisplayed = default(bool);
    /// <summary>
    /// True while the version-file retry pop-up is open; cleared by its accept button or by
    /// hideABVersionRetrievalError.
    /// </summary>
    private bool _abVersionFileNotRetrievedError = default(bool);
    /// <summary>
    /// Path segment placed between the environment-specific base URL and the platform folder when
    /// the bundle URL is built.
    /// </summary>
    public const string c_assetBundleMainPath = "/AssetBundles/";

    private const string c_assetBundleErrorTitle = "General/AssetBundle_Error_Title";
    private const string c_assetBundleErrorDesc = "General/AssetBundle_Error_Desc";
    private const string c_messageConfirm = "General/Message_Confirm";
    private const string c_appVersionErrorTitle = "General/Message_Warning";
    private const string c_appVersionErrorSubtitle = "General/AppVersion_Error_Subtitle";
    private const string c_appVersionErrorDesc = "General/AppVersion_Error_Desc";
    private const string c_appVersionButtonText = "General/AppVersion_Error_Button";
    #region inspector Variables

    private ServerEnvironments _currentEnvironment = default(ServerEnvironments);
    public const string c_assetBundlesServerBaseUrl = "http://static.assets.example/game-assets/app";
    //List for the urls depending on each environment (dev, staging and production)
    [SerializeField]
    private List<ServerEnvironmentUrl> _assetsServerUrlList = new List<ServerEnvironmentUrl>();

    //GameObject containing the splash loading.
    [SerializeField]
    private GameObject _splashLoader = null;
    [SerializeField]
    private float _abVersionRequestRetryTime = 3f;

    //GameObject for the loading canvas prefab
    [SerializeField]
    private GameObject _loadingCanvasContainer = null;
    [SerializeField]
    private GameObject _loadingCanvasPrefab = null;


    //GameObject for the retrying connection canvas prefab
    [SerializeField]
    private GameObject _retryingConnectionCanvasContainer = null;
    [SerializeField]
    private GameObject _retryingConnectionCanvasPrefab = null;
    private Animator _retryingConnectionCanvasAnimator = null;

    //GameObject for the user side waiting canvas prefab
    [SerializeField]
    private GameObject _serverLoadingContainer = null;
    /// <summary>
    /// Number of outstanding ShowServerLoadingOverlay calls; the overlay is visible while this is
    /// above zero.
    /// </summary>
    private int _loadingOverlayCounter = 0;
    [SerializeField]
    private GameObject _serverLoadingPrefab = null;

    [SerializeField]
    private GameObject _spilSdkPrefab=null;
    #endregion
    /// <summary>
    /// Stays -1 until the version file is read; if the number in the file fails to parse, TryParse
    /// leaves 0 here.
    /// </summary>
    private int _abVersion = -1;
    private int _abServerVersion = -1;
    private string _abTimestamp;
    private string _gameVersion = string.Empty;
    #region Get & Set

    public ServerEnvironments CurrentEnvironment { get { return _currentEnvironment; } }

    public int AbVersion { get { return _abVersion; } }
    public int AbServerVersion { get { return _abServerVersion; } }
    public string AbTimestamp { get { return _abTimestamp; } }
    public string GameVersion { get { return _gameVersion; } }

    public LoadingScreenLogic LoadingScreenLogic { get { return _loadingScreenLogic; } }
    #endregion

    private LoadingScreenLogic _loadingScreenLogic = null;

    private bool _isInitializationReady = false;
    public bool IsInitializationReady { get { return _isInitializationReady; } }

    //Own method to return the culture info class.
    private CultureInfo _cultureInfo = null;
    public CultureInfo CultureInfo { get { return _cultureInfo; } }

    private SpilGameConfig _spilConfig;
    public SpilGameConfig SpilConfig { get { return _spilConfig; } }

    /// <summary>
    /// Keeps ShowRetryConnectionErrorPopUp from opening a second pop-up; OnReconnectRoutine clears
    /// it when it closes the pop-up.
    /// </summary>
    private bool _showRetryPopUpDisplayed = false;

    /// <summary>
    /// Counts timeouts shown by the small retrying overlay during the boot wait; once it passes
    /// WebRequestManager.MaxRetryAttemps the overlay is hidden and the boot loop stops retrying on
    /// its own.
    /// </summary>
    private int _smallRetryConnectionCounter = 0;
    public int SmallRetryConnectionCounter { get { return _smallRetryConnectionCounter; } }


    #region Boot sequence

    /// <summary>
    /// Main Start function. Sets up the initial data and when it's ready, starts the intial coroutine
    /// </summary>
    protected override void onAwake()
    {
        // vSync is turned off because Unity ignores targetFrameRate while vSync is on; this way
        // the 60 fps cap takes effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        this.checkIfLowEndDevice();
        // The whole boot runs in this coroutine; IsInitializationReady stays false until it
        // reaches its end.
        StartCoroutine(WaitingForInitializationReady());
    }

    /// <summary>
    /// Check if the device is using the LQ graphics mode and mark it as so
    /// </summary>
    private void checkIfLowEndDevice()
    {
        //Custom visual low end mode check
        bool islowEndDevice = DeviceUtility.isDevice("Galaxy S4") || DeviceUtility.isDeviceContainsName("Galaxy Tab4") || DeviceUtility.isDevice("Galaxy Note") || DeviceUtility.isDevice("Nexus 5X");
        // The flag is only ever set here, never cleared, so a device that matches one of the names
        // stays in low quality mode for the session.
        if (islowEndDevice == true)
        {
            GameLog.Log("The device is low end, using LQ");
            DeviceUtility.useLQ = true;
        }
    }

    /// <summary>
    /// Function to check if the GameData is already loaded. This check prevents acessing data and files not yet ready
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitingForInitializationReady()
    {
        System.Diagnostics.Stopwatch watcher = new System.Diagnostics.Stopwatch();
        watcher.Start();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Connection checks are paused during boot and turned back on only after everything is
        // loaded.
        Singleton<TimeManager>.Instance.CanCheckConnection = false;
        _splashLoader.SetActive(true);




        GameObject loaderObj = Instantiate(this._loadingCanvasPrefab, Vector3.zero, Quaternion.identity);
        // SetParent keeps the world transform by default, so local position and scale are reset
        // right after it to fit the instance inside its container.
        loaderObj.transform.SetParent(this._loadingCanvasContainer.transform);
        loaderObj.transform.localPosition = Vector3.zero;
        loaderObj.transform.localScale = Vector3.one;
        _loadingScreenLogic = loaderObj.GetComponent<LoadingScreenLogic>();
        _loadingScreenLogic.InitializeDownloadingScreen();

        GameObject serverWaitingObj = Instantiate(this._serverLoadingPrefab, Vector3.zero, Quaternion.identity);
        serverWaitingObj.transform.SetParent(this._serverLoadingContainer.transform);
        serverWaitingObj.transform.localPosition = Vector3.zero;
        serverWaitingObj.transform.localScale = Vector3.one;
        // The server-wait overlay starts hidden with its reference count at zero, so the first
        // ShowServerLoadingOverlay call is the one that reveals it.
        this._serverLoadingContainer.SetActive(false);
        this._loadingOverlayCounter = 0;

        GameObject retryingConnectObj = Instantiate(this._retryingConnectionCanvasPrefab, Vector3.zero, Quaternion.identity);
        retryingConnectObj.transform.SetParent(this._retryingConnectionCanvasContainer.transform);
        retryingConnectObj.transform.localPosition = Vector3.zero;
        retryingConnectObj.transform.localScale = Vector3.one;
        this._retryingConnectionCanvasContainer.SetActive(false);
        // Passing true also finds components on inactive objects, which is needed because the
        // container was deactivated on the line above.
        this._retryingConnectionCanvasAnimator = this._retryingConnectionCanvasContainer.GetComponentInChildren<Animator>(true);

        //wait until spil SDK is loaded
        while (!Singleton<IntroCheckSlotInitialization>.Instance.SpilPlayerDataReady || !Singleton<IntroCheckSlotInitialization>.Instance.SpilPrivateSaveReady)
        {
            // Each attempt starts a reconnection test without waiting for it, then polls readiness
            // every frame until PingErrorTime of unscaled time has passed. For example, with
            // PingErrorTime 5 a still-missing state shows the retry overlay after about 5 seconds,
            // and that raises the counter. Success during polling resets the counter to zero.
            if (_smallRetryConnectionCounter <= Singleton<WebRequestManager>.Instance.MaxRetryAttemps)
            {
                StartCoroutine(ReconnectionTest());
                bool waitingForStateData = true;
                float waitTime = 0f;
                while (waitingForStateData)
                {
                    waitTime += Time.unscaledDeltaTime;
                    if (waitTime > Singleton<WebRequestManager>.Instance.PingErrorTime)
                    {
                        waitingForStateData = false;
                    }

                    if (Singleton<IntroCheckSlotInitialization>.Instance.SpilPlayerDataReady && Singleton<IntroCheckSlotInitialization>.Instance.SpilPrivateSaveReady)
                    {
                        waitingForStateData = false;
                        _smallRetryConnectionCounter = 0;
                    }
                    yield return null;
                }
                if (waitTime > Singleton<WebRequestManager>.Instance.PingErrorTime)
                {
                    yield return StartCoroutine(this.ShowSmallRetryingConnectionOverlay());
                }                

            }
            else if (Singleton<IntroCheckSlotInitialization>.Instance.SelriNextateErrorOcurred)
            {
                StartCoroutine(this.HideSmallRetryingConnectionOverlay());
                this.ShowRetryConnectionErrorPopUp();
            }
            yield return null;
        }

        GameLog.Log("[LOADPROFILE] GameState successfully loaded");

        // A retry pop-up may still be open from the wait loop above, so it is closed before
        // loading continues.
        if (Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
        {
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        }

        // The overlay hide is awaited so its 0.2 second animation finishes before the counter is
        // reset.
        yield return StartCoroutine(HideSmallRetryingConnectionOverlay());

        _smallRetryConnectionCounter = 0;

        //start check if there is any slot event going on
        _loadingScreenLogic.changeToInitializingText();
        Singleton<SlotManager>.Instance.init();

        #region

        _currentEnvironment = ServerEnvironments.DEV;

        // The environment used from here on is PROD1, which maps to the "prod" config key below
        // and the "prod1" folder in the bundle URL.
        _currentEnvironment = ServerEnvironments.PROD1;



        GameLog.LogWarning("Current Environment: " + _currentEnvironment.ToString());

       

        GameLog.Log("Spil GameConfig init!");
        string envValue = string.Empty;
        // PROD1 and PROD2 share the "prod" config key; any other value leaves the key empty.
        switch (_currentEnvironment)
        {
            case ServerEnvironments.DEV:
                envValue = "dev";
                break;
            case ServerEnvironments.STAGING:
                envValue = "staging";
                break;
            case ServerEnvironments.PROD1:
            case ServerEnvironments.PROD2:
                envValue = "prod";
                break;
        }
        string envGameConfig = SelriNex.Unity.Spil.Instance.GetConfigValue(envValue);

        GameLog.Log("Spil GameConfig: " + envGameConfig);

        // If the config value is missing, the config is left null and boot continues, with only an
        // error logged.
        if (!string.IsNullOrEmpty(envGameConfig))
        {
            _spilConfig = new SpilGameConfig();
            // TypeNameHandling.None stops the JSON from choosing which type to create through
            // embedded type names.
            _spilConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<SpilGameConfig>(envGameConfig, new Newtonsoft.Json.JsonSerializerSettings() { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None });
        }
        else
        {
            GameLog.LogError("[InitializationManager] There was an error in the initialization of the SpilConfig.");
        }
        #endregion
        // List.Find returns null when no entry matches, and then boot stops at the yield break
        // below, leaving IsInitializationReady false.
        ServerEnvironmentUrl currentUrl = _assetsServerUrlList.Find(x => x.environment == _currentEnvironment);        


        if (currentUrl != null)
        {
            // Profile initialization starts only once the server answers; its completion is
            // awaited later through ProfileManager.IsInitialized.
            yield return StartCoroutine(this.initConnectionTest());
            Singleton<ProfileManager>.Instance.InitializeProfile();
        }
        else
        {
            GameLog.LogError("CRITICAL: cannot find the right URL for environment " + _currentEnvironment.ToString());
            yield break;
        }

        yield return StartCoroutine(this.initConnectionTest());

        //obtain the AB version for the current environment
        if (!string.IsNullOrEmpty(c_assetBundlesServerBaseUrl))
        {
            // The URL is built as base + "_" + lowercase environment + "/AssetBundles/" + platform
            // name + "/", for example a "_prod1/AssetBundles/Android/" suffix for PROD1 on
            // Android.
            string abUrl = c_assetBundlesServerBaseUrl + "_" + _currentEnvironment.ToString().ToLower(Constants.englishCultureInfo) + c_assetBundleMainPath + AssetBundles.Utility.GetPlatformName() + "/";
            // The version request retries until it succeeds, so AbVersion and GameVersion are set
            // before the force-update check reads them.
            yield return StartCoroutine(this.VersionRequestRoutine(abUrl));
            yield return StartCoroutine(this.CheckForForceUpdate());
            // Bundles live in a folder named after the version, so version 12 gives a URL ending
            // in "/12/".
            abUrl = abUrl + AbVersion.ToString() + "/";

            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(abUrl);
            GameLog.LogWarning("Waiting for caching ready!");
            // The asset bundle cache must be ready before the bundle manager is initialized.
            while (!Caching.ready)
            {
                yield return null;
            }
            // A null operation means there is no manifest to wait for; an operation with errors
            // ends boot early without setting the ready flag.
            AssetBundles.AssetBundleLoadManifestOperation request = AssetBundles.AssetBundleManager.Initialize();

            if (request != null)
            {
                yield return StartCoroutine(request);
                if (request.HasErrors() == true)
                {
                    GameLog.LogError("Initalization cannot start AssetBundleManager! Check the Error Log.");
                    yield break;
                }
            }
        }
        else
        {
            GameLog.LogError("CRITICAL: cannot find the right URL for Asset Bundle server");
        }

        // Reports the time since boot started, measured by the stopwatch started at the top of
        // this coroutine.
        Singleton<AnalyticsManager>.Instance.GeneralLoadDownloadSteps("Finished Download Initialization", watcher.Elapsed);

        //init all data
        Singleton<DataManager>.Instance.Init();

        // DataManager loads asynchronously, and the managers started below read its data, so boot
        // waits here.
        while (!Singleton<DataManager>.Instance.IsDataReady)
        {
            yield return null;
        }

        Singleton<PopUpManager>.Instance.init();

        Singleton<SlotManager>.Instance.CheckSlotDataConsistency();        

        this.LoadingScreenLogic.ActivateLoadingLoop(false);

        while (!Singleton<ProfileManager>.Instance.IsInitialized)
        {
            yield return null;
        }

        // Runs only after both data and profile are ready, since it is the step that joins them.
        Singleton<ProfileManager>.Instance.OnPostDataManagerReady();

        GameLog.Log("Mission Manager init!");
        Singleton<MissionManager>.Instance.startMissionData();

        GameLog.Log("Passive Mission Manager init!");
        Singleton<PassiveMissionManager>.Instance.startPassiveMissionData();

        GameLog.Log("Secondary Mission Manager init!");
        Singleton<SecondaryMissionManager>.Instance.startSecondaryMissionData();

        GameLog.Log("Boosts Manager init!");
        Singleton<GameBoostsManager>.Instance.startBoostsData();

        GameLog.Log("Research Manager init!");
        Singleton<ResearchTopicManager>.Instance.StartResearchData();
        Singleton<ResearchNodeManager>.Instance.StartResearchData();
        Singleton<ResearchTreeLevelManager>.Instance.StartResearchData();

        GameLog.MissionSeasonLog("generateSeasonEpisodeMissionList init!");
        // Season episode progress is updated before the activation checks below.
        Singleton<MissionManager>.Instance.updateSeasonEpisodeProgress();

        //this method can give the first mission (so call it before passive mission)
        Singleton<MissionManager>.Instance.checkNewMissionsActivation(false);
        Singleton<PassiveMissionManager>.Instance.checkForActivation();
        Singleton<SecondaryMissionManager>.Instance.checkNewMissionsActivation();

        GameLog.Log("Consumable Manager init");
        Singleton<ConsumableManager>.Instance.Init();

        Singleton<MissionEvent.MissionEventManager>.Instance.Initialize();

        Singleton<MissionEvent.MissionEventMissionManager>.Instance.Initialize();

        GameLog.Log("Analytics manager init!");
        Singleton<AnalyticsManager>.Instance.Init();

        GameLog.Log("Initialization clean process");
        // A forced garbage collection and an unload of unused assets free memory left over from
        // loading before the main menu; the unload is awaited.
        GC.Collect();
        AsyncOperation unloadOperation = Resources.UnloadUnusedAssets();
        while (unloadOperation.isDone == false)
        {
            yield return null;
        }
        watcher.Stop();
        GameLog.Log("Initialization manager ready! Time elapsed: " + watcher.Elapsed.ToString());

        Singleton<AnalyticsManager>.Instance.GeneralLoadMainMenu(watcher.Elapsed);

        // The culture name comes from a localized string, so each language can pick its own
        // currency format; CultureInfo throws if that name is not a known culture.
        _cultureInfo = new CultureInfo(I2.Loc.ScriptLocalization.Get("General/CurrencyLocalizationFormatString"));

        Constants.localizeTimeSymbols();

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        Singleton<TimeManager>.Instance.CanCheckConnection = true;
        Singleton<TimeManager>.Instance.startUpdate();
        Singleton<ProfileManager>.Instance.LocalProfileData.SaveGameVersion();
        _splashLoader.SetActive(false);
        // The ready flag is set before the IAP, research post-initialization and grind mission
        // steps below, so code that checks it can run before those steps finish.
        _isInitializationReady = true;

        Singleton<IAPManager>.Instance.onGameInitializationReady();

        Singleton<ResearchNodeManager>.Instance.OnPostInitialization();
        Singleton<ResearchTopicManager>.Instance.OnPostInitialization();

        GameLog.Log("Daily Grind Mission Manager init!");
        Singleton<GrindMissionManager>.Instance.starGrindMissionData();

    }
    /// <summary>
    /// Only the error string is checked; the success argument is not read. On no error it stores
    /// the localization version from general data, when that entry exists, and the current game
    /// version.
    /// </summary>
    public void OnSuccesfullLocUpdate(I2.Loc.LanguageSource languageSource, bool success, string error)
    {
        bool noError = string.IsNullOrEmpty(error);

        if (noError)
        {
            GeneralDataData data;
            if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.LocalizationVersion, out data))
            {
                Singleton<ProfileManager>.Instance.LocalProfileData.SaveLocalizationVersion(data.Intvalue);
            }
            Singleton<ProfileManager>.Instance.LocalProfileData.SaveGameVersion();
        }
    }

    /// <summary>
    /// Blocks the caller until WebRequestManager reports the server online, testing again after a 1
    /// second pause each time. At most every 3 seconds of unscaled time it shows a pop-up that
    /// cannot be closed and waits for its accept button. The timer is reset when the pop-up opens,
    /// not when it is accepted. So if the server is still down after the user accepts, the next
    /// pop-up appears right after the following failed test.
    /// </summary>
    public System.Collections.IEnumerator initConnectionTest()
    {
        yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());

        bool retry = false;
        float timeStart = Time.unscaledTime;

        while (Singleton<WebRequestManager>.Instance.ServerIsOffline == true)
        {
            if (Time.unscaledTime - timeStart >= 3f)
            {
                timeStart = Time.unscaledTime;

                SmallPopUpNotCloseModel baseSmallModel = new SmallPopUpNotCloseModel();
                baseSmallModel.buttonAcceptTextKey = Singleton<TimeManager>.Instance.RetryAcceptText;
                baseSmallModel.titleTextKey = Singleton<TimeManager>.Instance.RetryWarningText;
                baseSmallModel.secondaryTitleKey = Singleton<TimeManager>.Instance.RetryTitleText;
                baseSmallModel.descriptionTextKey = Singleton<TimeManager>.Instance.RetryDescriptionText;
                // The lambda captures the local retry flag, which is how the coroutine learns that
                // the button was pressed.
                baseSmallModel.onAcceptAction = () =>
                {
                    retry = true;
                    Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
                };

                Singleton<PopUpManager>.Instance.ShowPopUp(baseSmallModel);
                while (retry == false)
                {
                    yield return null;
                }
                retry = false;
            }
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());
        }
    }

    /// <summary>
    /// Function to request the AssetBundles version
    /// </summary>
    /// <param name="abUrl">The ab URL.</param>
    private IEnumerator VersionRequestRoutine(string abUrl)
    {
        bool versionReady = false;
        while (versionReady == false)
        {
            WWW versionRequest = new WWW(abUrl + "version.txt");
            while (!versionRequest.isDone)
            {
                yield return null;
            }
            if (string.IsNullOrEmpty(versionRequest.error))
            {
                // A successful download closes the retrieval-error pop-up if it is the one that is
                // open.
                this.hideABVersionRetrievalError();
                GameLog.LogWarning("Downloaded version file: " + versionRequest.text);
                string fileSeparator = ",";
                string[] fileSeparated = versionRequest.text.Split(fileSeparator.ToCharArray());
                Int32.TryParse(fileSeparated[0].Replace("ABversion ", string.Empty), out _abVersion);
                // Server version starts equal to the file version; the two fields are read
                // separately through their own properties.
                _abServerVersion = _abVersion;
                _abTimestamp = fileSeparated[1].Replace("ABtimestamp ", string.Empty);
                _gameVersion = fileSeparated[2].Replace("gameVersion ", string.Empty);
                versionReady = true;
            }
            else
            {
                GameLog.LogError("AB versioning file cannot be retrieved! Error: " + versionRequest.error + ". Retrying in " + _abVersionRequestRetryTime + " seconds");
                // The pop-up only informs the user; dismissing it does not stop or speed up this
                // retry loop.
                this.showABVersionRetrievalError();
            }
            versionRequest.Dispose();
            if (versionReady == false)
            {
                yield return new WaitForSeconds(_abVersionRequestRetryTime);
            }
        }
    }

    /// <summary>
    /// Compares the game version from the version file with the installed app version using
    /// System.Version, so both must be in a form like "1.2" or "1.2.3", or the constructor throws.
    /// For example, "1.3.0" against an app at "1.2.5" gives a positive result and shows the update
    /// pop-up. An empty version skips the check.
    /// </summary>
    private IEnumerator CheckForForceUpdate()
    {
        if (String.IsNullOrEmpty(_gameVersion))
        {
            GameLog.LogError("[InitializationManager] CheckForForceUpdate(): Check failed. Gameversion data is null or empty");
            yield break;
        }

        System.Version assetsBundleVersion = new System.Version(_gameVersion);
        System.Version appVersion = new System.Version(Application.version);

        int result = assetsBundleVersion.CompareTo(appVersion);
        if (result > 0)
        {
            this.showVersionOutdatedPopUp();
        }

        // Holds the boot sequence while the outdated-version pop-up flag is set.
        while (this._appVersionErrorPopUpDisplayed == true)
        {
            yield return null;
        }
    }

    private void showVersionOutdatedPopUp()
    {
        if (_appVersionErrorPopUpDisplayed)
            return;

        SmallPopUpModel model = new SmallPopUpModel();
        model.popUpIndex = PopUpSceneIndex.GameVersionErrorPopUp;
        model.titleTextKey = c_appVersionErrorTitle;
        model.secondaryTitleKey = c_appVersionErrorSubtitle;
        model.descriptionTextKey = c_appVersionErrorDesc;
        model.onAcceptAction = onAcceptOudatedVersion;
        model.onDeclineAction = null;
        model.buttonAcceptTextKey = c_appVersionButtonText;
        model.isError = true;

        Singleton<PopUpManager>.Instance.ShowPopUp(model);
        _appVersionErrorPopUpDisplayed = true;
    }

    /// <summary>
    /// Accepting only opens the store page; it does not close the pop-up or clear the flag.
    /// </summary>
    private void onAcceptOudatedVersion()
    {
        Application.OpenURL("market://details?id=com.example.app");
    }

    public void ShowABErrorPopUp()
    {
        if (_abErrorPopUpDisplayed)
            return;

        SmallPopUpModel model = new SmallPopUpModel();
        model.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
        model.titleTextKey = c_assetBundleErrorTitle;
        model.descriptionTextKey = c_assetBundleErrorDesc;
        // Accepting this error quits the application.
        model.onAcceptAction = Application.Quit;
        model.onDeclineAction = null;
        model.buttonAcceptTextKey = c_messageConfirm;
        model.isError = true;

        Singleton<PopUpManager>.Instance.ShowPopUp(model);
        _abErrorPopUpDisplayed = true;
    }

    /// <summary>
    /// Shows the retry pop-up only when none is already open and the server is reported offline.
    /// Accepting runs OnReconnectRoutine, and closeOnAccept decides whether the pop-up closes even
    /// when the server is still down.
    /// </summary>
    public void ShowRetryConnectionErrorPopUp(bool closeOnAccept = true)
    {
        if (_showRetryPopUpDisplayed || !Singleton<WebRequestManager>.Instance.ServerIsOffline)
        {
            return;
        }

        SmallPopUpNotCloseModel baseSmallModel = new SmallPopUpNotCloseModel();
        baseSmallModel.buttonAcceptTextKey = Singleton<TimeManager>.Instance.RetryAcceptText;
        baseSmallModel.titleTextKey = Singleton<TimeManager>.Instance.RetryWarningText;
        baseSmallModel.secondaryTitleKey = Singleton<TimeManager>.Instance.RetryTitleText;
        baseSmallModel.descriptionTextKey = Singleton<TimeManager>.Instance.RetryDescriptionText;
        baseSmallModel.onAcceptAction = () => StartCoroutine(this.OnReconnectRoutine(closeOnAccept));

        Singleton<PopUpManager>.Instance.ShowPopUp(baseSmallModel);
        this._showRetryPopUpDisplayed = true;
    }

    /// <summary>
    /// The server-wait overlay is shown and hidden once each around the reconnection test, which
    /// keeps the overlay reference count balanced. With closeAlways false the pop-up stays open
    /// while the server is still offline, so the user can press retry again.
    /// </summary>
    public IEnumerator OnReconnectRoutine(bool closeAlways)
    {
        this.ShowServerLoadingOverlay();
        yield return StartCoroutine(ReconnectionTest());

        if (Singleton<WebRequestManager>.Instance.ServerIsOffline == false && closeAlways == false)
        {
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            _showRetryPopUpDisplayed = false;
        }

        if (closeAlways == true)
        {
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            _showRetryPopUpDisplayed = false;
        }
        this.HideServerLoadingOverlay();
    }

    /// <summary>
    /// When the remote state error flag is set, it requests the game state and player data again
    /// before running the connection test.
    /// </summary>
    public IEnumerator ReconnectionTest()
    {
        GameLog.Log("OnReconnectRoutine SelriNextateErrorOcurred = " + Singleton<IntroCheckSlotInitialization>.Instance.SelriNextateErrorOcurred);
        if (Singleton<IntroCheckSlotInitialization>.Instance.SelriNextateErrorOcurred)
        {
            GameLog.Log("[LOADPROFILE] Requesting GameState...");
            SelriNex.Unity.Spil.Instance.RequestMyGameState();
            SelriNex.Unity.Spil.Instance.UpdatePlayerData();
        }

        yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());
    }

    public void HideABErrorPopUp()
    {
        if (!_abErrorPopUpDisplayed)
            return;

        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        _abErrorPopUpDisplayed = false;
    }

    /// <summary>
    /// Not shown when any other pop-up is already open, so it never covers another pop-up.
    /// </summary>
    public void showABVersionRetrievalError()
    {
        if (Singleton<PopUpManager>.Instance.IsAnyActivePopUp() || _abVersionFileNotRetrievedError)
        {
            return;
        }

        _abVersionFileNotRetrievedError = true;
        SmallPopUpNotCloseModel baseSmallModel = new SmallPopUpNotCloseModel();
        baseSmallModel.buttonAcceptTextKey = Singleton<TimeManager>.Instance.RetryAcceptText;
        baseSmallModel.titleTextKey = Singleton<TimeManager>.Instance.RetryWarningText;
        baseSmallModel.secondaryTitleKey = Singleton<TimeManager>.Instance.RetryTitleText;
        baseSmallModel.descriptionTextKey = Singleton<TimeManager>.Instance.RetryDescriptionText;
        baseSmallModel.onAcceptAction = () =>
        {
            _abVersionFileNotRetrievedError = false;
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        };

        Singleton<PopUpManager>.Instance.ShowPopUp(baseSmallModel);
    }

    /// <summary>
    /// Closes whatever pop-up is current, relying on the flag and the active-pop-up check to mean
    /// it is the retrieval-error pop-up.
    /// </summary>
    public void hideABVersionRetrievalError()
    {
        if (!Singleton<PopUpManager>.Instance.IsAnyActivePopUp() || !_abVersionFileNotRetrievedError)
        {
            return;
        }

        this._abVersionFileNotRetrievedError = false;
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
    }

    /// <summary>
    /// Reference-counted: only the first call of a nested pair shows the overlay. For example, two
    /// shows give a count of 2, one hide leaves the overlay visible at 1, and a second hide hides
    /// it at 0.
    /// </summary>
    public void ShowServerLoadingOverlay()
    {
        this._loadingOverlayCounter++;
        GameLog.Log("Show Loading Overlay, counter = " + this._loadingOverlayCounter);
        if (this._loadingOverlayCounter == 1)
        {
            this._serverLoadingContainer.SetActive(true);
        }
    }

    public void HideServerLoadingOverlay()
    {
        this._loadingOverlayCounter--;
        GameLog.Log("Hide Loading Overlay, counter = " + this._loadingOverlayCounter);
        // An unmatched extra hide would drive the count below zero; it is reset to 0 so the next
        // show works again.
        if (this._loadingOverlayCounter <= 0)
        {
            this._serverLoadingContainer.SetActive(false);
            if (this._loadingOverlayCounter < 0)
            {
                GameLog.LogWarning("Loading Overlay counter error, check your ShowServerLoadingOverlay() and HideServerLoadingOverlay() calls!!");
                this._loadingOverlayCounter = 0;
            }
        }
    }

    /// <summary>
    /// While the attempt count is at or below MaxRetryAttemps, each call raises the count and
    /// either shows the overlay or replays its animation: hide, a 0.2 second wait, then show. With
    /// a limit of 3, counts 0 through 3 still show, so a fourth timeout is the last one shown.
    /// After that the overlay is animated out and deactivated.
    /// </summary>
    public IEnumerator ShowSmallRetryingConnectionOverlay()
    {
        if (_smallRetryConnectionCounter <= Singleton<WebRequestManager>.Instance.MaxRetryAttemps)
        {
            this._smallRetryConnectionCounter++;
            if (this._retryingConnectionCanvasContainer.activeInHierarchy)
            {
                this._retryingConnectionCanvasAnimator.SetTrigger("Hide");
                yield return new WaitForSeconds(0.2f);
                this._retryingConnectionCanvasAnimator.SetTrigger("Show");
            }
            else
            {
                this._retryingConnectionCanvasContainer.SetActive(true);
            }
        }
        else
        {
            this._retryingConnectionCanvasAnimator.SetTrigger("Hide");
            yield return new WaitForSeconds(0.2f);
            this._retryingConnectionCanvasContainer.SetActive(false);
        }


    }

    public IEnumerator HideSmallRetryingConnectionOverlay()
    {
        // Nothing to do if the overlay is already inactive, so calling this more than once is
        // harmless.
        if(!this._retryingConnectionCanvasContainer.activeInHierarchy)
        {
            yield break;
        }

        this._retryingConnectionCanvasAnimator.SetTrigger("Hide");
        yield return new WaitForSeconds(0.2f);
        this._retryingConnectionCanvasContainer.SetActive(false);
    }

    public bool IsServerLoadingOverlayShowing()
    {
        // activeInHierarchy is also false when a parent object is inactive, not only when the
        // container itself is off.
        return _serverLoadingContainer.activeInHierarchy;
    }

    #endregion

    public int ABVersionOverride = -1;

    private static int _offlineModeEnabled = -1;
    private static int _useStagingInsteadOfDev = -1;
    private static int _useProductionInsteadOfDev = -1;
    private static int _disableVideoDownload = -1;


}
