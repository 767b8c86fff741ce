using I2.Loc;
using SelriNex.Unity.Base.SDK;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Behavior for hospital's info screen.
/// The info screen shows information about the current hospital's statistics.  
/// </summary>
public class HospitalInfoLogic : MonoBehaviour
{
    [SerializeField]
    private Canvas HospitalInfoCanvas;
    [SerializeField]
    private Animator HospitalInfoAnimator;

    // Basic info section.
    [SerializeField]
    private Text ReputationRankValue;

    [SerializeField]
    private Text HospitalNameValueText;

    [SerializeField]
    private Image HospitalLogoValue;

    [SerializeField]
    private Text TotalCashValue;

    [SerializeField]
    private Text NumberOfRoomsValue;

    [SerializeField]
    private Text NumberOfStaffValue;

    // Patient status section.
    [SerializeField]
    private Text NumberOfPatientDischargedValue;

    [SerializeField]
    private Text NumberOfPatientLostValue;

    [SerializeField]
    private GameObject NumberOfCurrentPatientsContainer;

    [SerializeField]
    private Text NumberOfCurrentPatientsValue;

    [SerializeField]
    private GameObject NumberOfCurrentBedsContainer;

    [SerializeField]
    private Text NumberOfCurrentBedsValue;

    [TermsPopup]
    [SerializeField]
    private string _playerHospitalTitleText;

    [TermsPopup]
    [SerializeField]
    private string _defaultHospitalNameText;

    [TermsPopup]
    [SerializeField]
    private string _playerHospitalChangeText;

    [TermsPopup]
    [SerializeField]
    private string _playerHospitalCancelText;

    /// <summary>
    /// Achievement button
    /// </summary>
    [Header("Settings")]
    [SerializeField]
    private Button _achievementsButton;
    public static string c_facebookActiveMissionKey = "FB001";

    /// <summary>
    /// Credits button
    /// </summary>
    [SerializeField]
    private GameObject _creditsGroup;

    /// <summary>
    /// Text with the player Id
    /// </summary>
    [SerializeField]
    private Text _playerIdLabel;

    /// <summary>
    /// Text with the DM version
    /// </summary>
    [SerializeField]
    private Text _DMLabel;

    /// <summary>
    /// Text with the game version
    /// </summary>
    [SerializeField]
    private Text _gameVersionLabel;

    /// <summary>
    /// Music checkbox
    /// </summary>
    [SerializeField]
    private Toggle ToggleMusic;

    /// <summary>
    /// SFX checkbox
    /// </summary>
    [SerializeField]
    private Toggle ToggleSfx;

    /// <summary>
    /// Button used for more apps functionality
    /// </summary>
    [SerializeField]
    private Button MoreAppsButton;

    /// <summary>
    /// Button to go to the tutorial screen
    /// </summary>
    [SerializeField]
    private Button _tutorialButton;

    /// <summary>
    /// Defines additional elements we need to turn off because they have to be turned off from the start on the first time you play (FTUE).
    /// But if we turn them off in the prefab the localization is not set correctly.
    /// </summary>
    [Header("FTUE Management")]
    [SerializeField]
    private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;

    /// <summary>
    /// The loader for assets for the Hospital Logo and more apps
    /// </summary>
    [SerializeField]
    private AssetLoaderAsyncOperation _loader;

    /// <summary>
    /// Controller of the hospital scene.
    /// </summary>
    private HospitalMainViewController _sceneController;

    /// <summary>
    /// Setting whether we are initializing the UI.
    /// Set this to false to prevent sending analytics in these cases.
    /// </summary>
    private bool _isInitialized = false;

    /// <summary>
    /// Additional information text views strings.
    /// </summary>
    private const string c_playerIdKey = "SettingsMenu/Label_PlayerID";
    private const string c_dmVersionKey = "SettingsMenu/Label_DMVersion";
    private const string c_gameVersionKey = "SettingsMenu/Label_GameVersion";
    private const string c_ContactUsURL = "https://appsupport.publisher.example";
    private const string c_maxReputationLevel = "StaffInfo/Staff_Info_Training_Max_Level";

    public bool IsActive
    {
        // The screen counts as open exactly while its canvas is enabled.
        get { return HospitalInfoCanvas.enabled; }
    }

    /// <summary>
    /// Startup method for the hospital info logic.
    /// Sets the scene controller and deactivated the menu screen.
    /// </summary>
    /// <param name="controller">The hospital scene's controller instance.</param>
    public void Init(HospitalMainViewController controller)
    {
        _sceneController = controller;

        // The screen starts hidden. ToggleMenu is the only shown path that opens it.
        HospitalInfoCanvas.enabled = false;
        HospitalInfoAnimator.gameObject.SetActive(false);

        _sceneController.ToggleHospitalCamera(true, true);
    }

    /// <summary>
    /// Changes between showing and hiding the hospital info screen.
    /// </summary>
    /// <param name="enable">If set to <c>true</c>, the menu is set to be visible.</param>
    private void ToggleMenu(bool enable)
    {
        HospitalInfoCanvas.enabled = enable;
        HospitalInfoAnimator.gameObject.SetActive(enable);
        _sceneController.ToggleHospitalCamera(!enable, true);

        // Ad callbacks are attached only while the screen is open, so a more-apps result opens the
        // more-apps view or the no-games popup only from this screen.
        if (enable)
        {
            _sceneController.GridLogic.ZoomOutInstantly();
            Singleton<InputManager>.Instance.DeactivateInput(true);
            SelriNex.Unity.Spil.Instance.OnAdAvailable += OnAdAvailable;
            SelriNex.Unity.Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
            // InitializeSettings sets the toggles, which fires their change callbacks. Their
            // _isInitialized guard keeps this from flipping audio or sending analytics.
            InitializeSettings();
            Singleton<TutorialManager>.Instance.RequestTutorialOnScreenLoad(TutorialId.InfoScreen);
        }
        else if (!Singleton<InputManager>.Instance.IsInputActive())
        {
            Singleton<InputManager>.Instance.ActivateInput();
            SelriNex.Unity.Spil.Instance.OnAdAvailable -= OnAdAvailable;
            SelriNex.Unity.Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;
        }
    }

    private void OverrideButtonsConfigurationForFTUE()
    {
        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
    }

    /// <summary>
    /// Defines the behavior of the action invoked when the player clicks on the Achievement button.
    /// </summary>
    public void OnAchievementButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<SocialManager>.Instance.showAchievements();
    }

    /// <summary>
    /// Defines the behavior when the player clicks on the tutorial button.
    /// </summary>
    public void OnTutorialListButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        TutorialListSceneModel sceneModel = new TutorialListSceneModel();
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.TutorialListScene, sceneModel));
    }

    /// <summary>
    /// Defines the behavior of the action invoked when the player clicks on the change hospital's name button.
    /// </summary>
    public void OnHospitalNameChangeButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        HospitalNamePopUpModel popupModel = new HospitalNamePopUpModel();
        popupModel.sceneController = _sceneController;
        popupModel.buttonAcceptTextKey = _playerHospitalChangeText;
        popupModel.buttonDeniedTextKey = _playerHospitalCancelText;
        popupModel.titleTextKey = _playerHospitalTitleText;
        popupModel.DefaultHospitalName = _defaultHospitalNameText;
        popupModel.EnableNameChange = true;
        // After a name change is accepted, the name and logo on this screen are redrawn.
        popupModel.onAcceptAction = RefreshHospitalCustomInfo;
        Singleton<PopUpManager>.Instance.ShowPopUp(popupModel);
    }

    /// <summary>
    /// Defines the behavior for the back button on the top bar.
    /// </summary>
    public void OnBackButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_B);
        // Back closes the credits overlay first. Only a second press leaves the screen.
        if (_creditsGroup.activeInHierarchy)
        {
            ToggleCredits(false);
        }
        else
        {
            _sceneController.PlayerHudLogic.ToggleHospitalInfo(true);
            ToggleMenu(false);
        }
        Singleton<AnalyticsManager>.Instance.UiElement("INFO_001");
    }

    /// <summary>
    ///  Changes the screen to options screen.
    /// </summary>
    public void showMenu()
    {
        InitializeData();
        ToggleMenu(true);
        _sceneController.PlayerHudLogic.ToggleHospitalInfo(false);
        // Runs after the screen is enabled, because FTUE elements must start active for
        // localization to apply and are only switched off here.
        OverrideButtonsConfigurationForFTUE();
    }

    /// <summary>
    /// Initializes hospital info data.
    /// </summary>
    private void InitializeData()
    {
		if (Singleton<ProfileManager>.Instance.PlayerIsAtMaxLevel())
		{
			ReputationRankValue.text = ScriptLocalization.Get(c_maxReputationLevel);
		}
		else
		{
			PlayerLevelEntriesData playerLevelData;
			// Shows progress toward the next level (Level + 1). If that level has no data entry,
			// the label keeps its previous text.
			if (Singleton<DataManager>.Instance.PlayerLevelDataMap.TryGetValue(Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level + 1, out playerLevelData))
			{
				ReputationRankValue.text = Constants.GetCultureLocalizedAmount(Singleton<ProfileManager>.Instance.GetReputation()) + "/" + Constants.GetCultureLocalizedAmount(playerLevelData.Levelreputationrequirement);
			}
		}

       
        TotalCashValue.text = Constants.GetCultureLocalizedAmount(Singleton<ProfileManager>.Instance.LocalProfileData.SoftCurrencyData.currency_collected);
        NumberOfStaffValue.text = Constants.GetCultureLocalizedAmount(StatisticManager.calculateTotalStaff());
        NumberOfRoomsValue.text = Constants.GetCultureLocalizedAmount(StatisticManager.calculateTotalDepartments());
        NumberOfPatientLostValue.text = Constants.GetCultureLocalizedAmount(StatisticManager.calculateFailedOperations());
        NumberOfPatientDischargedValue.text = Constants.GetCultureLocalizedAmount(StatisticManager.calculateTotalPatientsDischarged());

        bool isInEventWorld = Singleton<MissionEvent.MissionEventManager>.Instance.IsInEventWorld;
        // Event worlds hide the current patients and beds rows. Their values are filled only
        // outside event worlds.
        if(isInEventWorld)
        {
            NumberOfCurrentPatientsContainer.SetActive(false);
            NumberOfCurrentBedsContainer.SetActive(false);
        }
        else
        {
            NumberOfCurrentPatientsValue.text = Constants.GetCultureLocalizedAmount(_sceneController.FlowManager.CurrentPatientsAmount) + "/" + Constants.GetCultureLocalizedAmount(_sceneController.FlowManager.TotalPatientsAmount);
            NumberOfCurrentBedsValue.text = Constants.GetCultureLocalizedAmount(_sceneController.FlowManager.OccupiedBedsAmount) + "/" + Constants.GetCultureLocalizedAmount(_sceneController.FlowManager.TotalBedsAmount);
        }

        RefreshHospitalCustomInfo();
    }

    /// <summary>
    /// Sets the configured hospital name and logo to the player in case of change or when opening the info view.
    /// </summary>
    private void RefreshHospitalCustomInfo()
    {
        // A null or empty stored name falls back to the localized default name.
        if (string.IsNullOrEmpty(Singleton<ProfileManager>.Instance.LocalProfileData.HospitalName))
        {
            HospitalNameValueText.text = ScriptLocalization.Get(_defaultHospitalNameText);
        }
        else
        {
            HospitalNameValueText.text = Singleton<ProfileManager>.Instance.LocalProfileData.HospitalName;
        }

        HospitalLogoDataData hospitalLogoData;
        // The logo is loaded only when the stored logo id exists in the data map. Otherwise the
        // image keeps what it showed before.
        if (Singleton<DataManager>.Instance.HospitalLogoDataMap.TryGetValue(Singleton<ProfileManager>.Instance.LocalProfileData.HospitalLogo, out hospitalLogoData))
        {
            _loader.LoadAssetIntoImage(HospitalLogoValue, hospitalLogoData.Stringvalue, "None");
        }
    }

    /// <summary>
    /// Triggered when SpilUnity detects that there is a extern app available.
    /// </summary>
    /// <param name="adType"></param>
    private void OnAdAvailable(enumAdType adType)
    {
		if (adType == enumAdType.MoreApps)
        {
            SelriNex.Unity.Spil.Instance.PlayMoreApps();
        }
    }

    /// <summary>
    /// Triggered when SpilUnity detects that there are NO extern apps available at the moment.
    /// </summary>
    /// <param name="adType"></param>
    private void OnAdNotAvailable(enumAdType adType)
    { 
		if (adType == enumAdType.MoreApps)
        { 
            PopUpModel popupModel = new PopUpModel();
            popupModel.popUpIndex = PopUpSceneIndex.BasePopUp;
            popupModel.titleTextKey = "General/No_More_Games_Available_Title";
            popupModel.descriptionTextKey = "General/No_More_Games_Available_Desc";
            popupModel.onAcceptAction = null;
            popupModel.buttonAcceptTextKey = "General/Message_Confirm";
            Singleton<PopUpManager>.Instance.ShowPopUp(popupModel);
        }
    }

    /// <summary>
    /// Initializes the setting screen.
    /// </summary>
    private void InitializeSettings()
    {
        // The guard is cleared before the toggles are set, so their callbacks return early during
        // setup. It is set again at the end of the method.
        _isInitialized = false;

        //The analytics are sent to the stream when we set the toggle.
        ToggleMusic.isOn = Singleton<ProfileManager>.Instance.LocalProfileData.IsMusicEnabled;
        ToggleSfx.isOn = Singleton<ProfileManager>.Instance.LocalProfileData.IsSfxEnabled;
        
        //Get the original translation
        string playerIdTranslated = ScriptLocalization.Get(c_playerIdKey);
        string dmVersionTranslated = ScriptLocalization.Get(c_dmVersionKey);
        string gameVersionTranslated = ScriptLocalization.Get(c_gameVersionKey);
        
        //Replace with the actual data
        playerIdTranslated = playerIdTranslated.Replace("{0}", SelriNex.Unity.Spil.Instance.GetSpilUserId());
        dmVersionTranslated = dmVersionTranslated.Replace("{0}", Singleton<InitializationManager>.Instance.AbVersion.ToString());
        gameVersionTranslated = gameVersionTranslated.Replace("{0}", Application.version);

        //Set the substituded string as the actual text on screen
        _playerIdLabel.text = playerIdTranslated;
        _DMLabel.text = dmVersionTranslated;
        _gameVersionLabel.text = gameVersionTranslated;

        //Tutorial Button, only enable if we display tutorials!!
        _tutorialButton.gameObject.SetActive(Singleton<TutorialManager>.Instance.EnableDisplayTutorial);
        _isInitialized = true;
    }

    private IEnumerator CheckNetworkConnectionRoutine()
    {
        // The overlay covers the connection test and is hidden on both the offline and online
        // paths.
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
        yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());

		if (Singleton<WebRequestManager>.Instance.ServerIsOffline)
		{
			InternetNotConnectedPopUpModel popupModel = new InternetNotConnectedPopUpModel();

			popupModel.popUpIndex = PopUpSceneIndex.InternetNotDetectedPopUp;
			// Declining closes the current popup twice, which also closes the popup beneath the
			// no-internet one.
			popupModel.onDeclineAction = () =>  
			{
				Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
				Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
			};

			Singleton<PopUpManager>.Instance.ShowPopUp(popupModel);
		}
		else
		{
			// The result comes back through OnAdAvailable or OnAdNotAvailable, which are attached
			// only while the screen is open.
			SelriNex.Unity.Spil.Instance.RequestMoreApps();
		}
        Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
    }

    /// <summary>
    /// Invokes the behavior for the more apps button.
    /// </summary>
    public void OnMoreAppsButtonOnClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        // Starting by name lets a repeated tap stop the running check before a new one starts, so
        // tests never overlap. The new run hides the overlay that the stopped one left shown.
        StopCoroutine("CheckNetworkConnectionRoutine");
        StartCoroutine("CheckNetworkConnectionRoutine");
        Singleton<AnalyticsManager>.Instance.UiElement("SETT_007");
    }

    /// <summary>
    /// Invoked when a player clicks on the music checkbox.
    /// </summary>
    public void OnToggleMusic()
    {
        // Returns early while InitializeSettings writes the stored value into the toggle.
        if (!_isInitialized)
            return;

        Singleton<AudioManager>.Instance.ToggleMusic();
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<AnalyticsManager>.Instance.UiElement("SETT_003");
    }

    /// <summary>
    /// Invoked when a player clicks on the sfx checkbox.
    /// </summary>
    public void OnToggleSfx()
    {
        if (!_isInitialized)
            return;

        Singleton<AudioManager>.Instance.ToggleSfx();
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<AnalyticsManager>.Instance.UiElement("SETT_002");
    }

    /// <summary>
    /// Set the credits screen to be active or not.
    /// </summary>
    /// <param name="toggle">If set to <c>true</c>, the credits screen is to be shown.</param>
    public void ToggleCredits(bool toggle)
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        _creditsGroup.SetActive(toggle);
        // This event is sent both when the credits are shown and when they are hidden.
        Singleton<AnalyticsManager>.Instance.UiElement("SETT_005");
    }

    /// <summary>
    /// Show the credits view.
    /// </summary>
    public void OnCreditsButton()
    {
        ToggleCredits(true);
    }

    /// <summary>
    /// Opens the contact us URL.
    /// </summary>
    public void OnContactUsButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        SelriNex.Unity.Spil.Instance.ShowHelpCenterWebview(c_ContactUsURL);
        Singleton<AnalyticsManager>.Instance.UiElement("SETT_006");
    }

    /// <summary>
    /// Opens the terms of use URL.
    /// </summary>
    public void OnTermsOfUseButton()
    {
        Application.OpenURL("http://www.publisher.example/terms-of-use/");
    }

    /// <summary>
    /// Opens the privacy policy URL.
    /// </summary>
    public void OnPrivacyPolicyButton()
    {
        Application.OpenURL("http://www.publisher.example/mobile-apps-privacy-policy/");
    }
};
