/*
 * Drives the hospital scene's top bar: it links each configured button back to itself, caches the
 * cancel, shop, special-offer and popup-offer buttons by type, and routes button clicks to scene
 * transitions, menus and analytics events. Init must run first, because it stores the scene
 * controller, reads the popup-offer level threshold and the limited-purchase offers from
 * DataManager, and subscribes to the IAP purchase-request event. Most visibility changes (hospital
 * focus, cancel toggle, edit mode, narrative switch) end by re-running the FTUE override, so the
 * tutorial rules applied there decide last which buttons show. Purchase requests go through
 * IAPManager; on success the offer's rewards are granted and a reward popup is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HospitalTopBarLogic : MonoBehaviour {

	/// <summary>
	/// Init links each of these buttons to this bar, and each button's buttonType picks which
	/// cached reference it fills. getMenuPos searches this list for the first button of a given
	/// type.
	/// </summary>
	[SerializeField]
	private List<HospitalTopBarButtonLogic> buttons = new List<HospitalTopBarButtonLogic>();
	
	[SerializeField]
	private HospitalTopBarContainerButtonLogic _hamburguerButton;

	[SerializeField]
	private HospitalTopBarButtonLogic _editModeButton;

	[SerializeField]
	private GameObject _leftButtonsGroup;

	[SerializeField]
	private GameObject _middleLeftButtonsGroup;

	[SerializeField]
	private GameObject _bottomLeftButtonsGroup;

	[SerializeField]
	private GameObject _rightButtonsGroup;
	
	[SerializeField]
	private GameObject _departmentsButton;

	[SerializeField]
	private GameObject _narrativeButton;

	[SerializeField]
	private GameObject _listMissionsNumber;

	[SerializeField]
	private Text _listMissionsNumberText;

	[SerializeField]
	private GameObject _listMissionReward;

	[SerializeField]
	private GameObject _listMissionNoRewardBG;
	
	[SerializeField]
	private GameObject _editModeBackground;

	[SerializeField]
	private GameObject _taskHighlight;
	
	[SerializeField]
	private UpdateOfferTimer _updateOfferTimer;

	/// <summary>
	/// TryToDeactivate is called on each entry every time OverrideButtonsConfigurationForFTUE runs.
	/// </summary>
	[Header("FTUE Management")]
	[SerializeField]
	private ElementsToDeactivateByMainThread [] _gameObjectsToDeactivateByMainThread;
	/// <summary>
	/// When edit mode turns on, an active GodBox here is displayed instead of zooming the grid out.
	/// </summary>
	[SerializeField]
	private ButtonGodBoxController _editModeGodBoxController;
	
	[Header("Vfx Attractors: Soft Currency, Hard Currency, Reputation")]
	[SerializeField]
	private List<VFXManager.UIVfXAttractor> _currencyVfxAttractors;

	
	public HospitalTopBarButtonLogic EditModeButton { get { return _editModeButton; } }

	[SerializeField]
	public GameObject NarrativeButton { get { return _narrativeButton; } }

	private HospitalMainViewController _sceneController;
	/// <summary>
	/// Filled in Init from the buttons list. A reference stays null if no button has that type, and
	/// the refresh and toggle methods check for that before use.
	/// </summary>
	private GameObject _cancelButton 		= null;
	private GameObject _storeButton 		= null;
	private ButtonHighlightController _storeButtonHighlightController = null;
	private GameObject _storeSpecialOfferButton 	= null;
	private GameObject _popupOfferButton	= null;
	private RectTransform _myRectTransform	= null;

	/// <summary>
	/// Holds only offers whose Amountofallowedpurchases is above zero. Init collects them once, and
	/// refreshSpecialOfferButtonState walks them in the map's enumeration order.
	/// </summary>
	private List<StoreOfferCurrencyIAPEntriesData> _specialOfferIAPsData = new List<StoreOfferCurrencyIAPEntriesData>();

    /// <summary>
    /// Stays at -1 if the GeneralDataMap entry is missing, so any level of 0 or more is not below
    /// it and the popup button is not hidden by level.
    /// </summary>
    private int _playerLevelToDisplayPopupOffer = -1;

	public List<VFXManager.UIVfXAttractor> CurrencyVfxAttractors { get { return _currencyVfxAttractors; } }

	private const string c_starterPackPopUpTitle = "Store/StarterPack_PopUp_Title";
	public const string c_popupOfferTitle = "Offer/Offer_PopUp_Title";

	/// <summary>
	/// The scene controller and the offer list are set before the button loop, because the refresh
	/// methods called inside the loop return early without them.
	/// </summary>
	public void Init( HospitalMainViewController controller ) {
		_sceneController = controller;
		
		GeneralDataData currentPlayerLevelToDisplay;
		if ( Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PlayerLevelToDisplayPopupOffer, out currentPlayerLevelToDisplay) ) {
			_playerLevelToDisplayPopupOffer = currentPlayerLevelToDisplay.Intvalue;
		} else {
			GameLog.LogError("PlayerLevelToDisplayPopupOffer entry doesn's exist in GeneralDataMap! _playerLevelToDisplayPopupOffer: " + _playerLevelToDisplayPopupOffer);
		}

		foreach (StoreOfferCurrencyIAPEntriesData offerEntry in Singleton<DataManager>.Instance.StoreOfferCurrencyIAPEntriesDataMap.Values) {
			if (offerEntry.Amountofallowedpurchases > 0) {
				_specialOfferIAPsData.Add(offerEntry);
			}
		}

		// If two buttons share a type, the later one overwrites the cached reference.
		foreach( HospitalTopBarButtonLogic button in buttons ) {
			button.Init( this );
			if( button.buttonType == HospitalTopBarButtons.CANCEL ) {
				_cancelButton = button.gameObject;
			} else if( button.buttonType == HospitalTopBarButtons.SHOP ) {
				_storeButton = button.gameObject;
				// This stays null when the shop button has no ButtonHighlightController, and
				// checkForHighlightsToTrigger then skips the store highlight.
				_storeButtonHighlightController = _storeButton.GetComponent<ButtonHighlightController>();
			} else if( button.buttonType == HospitalTopBarButtons.SPECIALOFFERIAP ) {
				_storeSpecialOfferButton = button.gameObject;
				refreshSpecialOfferButtonState();
			} else if( button.buttonType == HospitalTopBarButtons.POPUPOFFER ) {
				_popupOfferButton = button.gameObject;
				refreshPopupOfferButtonState();
			}
		}
		
		_hamburguerButton.Init(controller);
		_updateOfferTimer.init();
		// getMenuPos needs this transform. The FTUE override runs last so its rules overwrite the
		// states the refresh calls just set.
		_myRectTransform = GetComponent<RectTransform>();
		OverrideButtonsConfigurationForFTUE();
		SelriNex.Unity.Spil.Instance.OnIAPRequestPurchase += OnSpilIAPRequestPurchase;
	}


	/// <summary>
	/// Each guard logs and returns, leaving the button as it was. Example: with offers [X, Y] where
	/// X can no longer be offered and Y can, X hides the button, then Y shows it (unless the scene
	/// is in selection state) and stops the loop. If no offer qualifies, the button ends hidden; if
	/// the list is empty, its state is not changed.
	/// </summary>
	public void refreshSpecialOfferButtonState() {
		if (_storeSpecialOfferButton == null) {
			GameLog.LogError("Unable to refresh special offer button because _storeSpecialOfferButton object is null");
			return;
		}

		if (_specialOfferIAPsData == null) {
			GameLog.LogError("Unable to refresh special offer button because _specialOfferIAPsData is null");
			return;
		}

		if (Singleton<ProfileManager>.Instance == null || Singleton<ProfileManager>.Instance.LocalProfileData == null) {
			GameLog.LogError("Unable to refresh special offer button because ProfileManager.Instance or ProfileManager.Instance.LocalProfileData is null");
			return;
		}

		if (_sceneController == null) {
			GameLog.LogError("Unable to refresh special offer button because _sceneController is null");
			return;
		}

		GeneralDataData showStarterPack;
		// Convert.ToBoolean parses the string case-insensitively, so "False" hides the button,
		// while a string other than true or false throws FormatException. A missing entry lets the
		// offer loop decide.
		if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.ShowSpecialOffer, out showStarterPack) && !Convert.ToBoolean(showStarterPack.Stringvalue)) {
			// disable starter pack if it's not enabled
			_storeSpecialOfferButton.SetActive(false);
			return;
		}

		for (int i=0; i < _specialOfferIAPsData.Count; ++i) {
			if (!Singleton<ProfileManager>.Instance.LocalProfileData.canOfferIapProduct(_specialOfferIAPsData[i])) {
				_storeSpecialOfferButton.SetActive(false);
			} else {
				if (_sceneController.IsInSelectionState()) {
					_storeSpecialOfferButton.SetActive(false);
				} else {
					_storeSpecialOfferButton.SetActive(true);
				}
				// The first offer that can still be offered decides; later ones must not hide it.
				break;
			}
		}
	}



	/// <summary>
	/// Example: with a threshold of 5, a level-4 player never sees the button, and a level-5 player
	/// sees it unless the scene controller is in selection state.
	/// </summary>
	public void refreshPopupOfferButtonState() {
		if (_popupOfferButton == null) {
			GameLog.LogError("Unable to refresh popup offer button because _popupOfferButton object is null");
			return;
		}

		if (Singleton<ProfileManager>.Instance == null || Singleton<ProfileManager>.Instance.LocalProfileData == null) {
			GameLog.LogError("Unable to refresh special offer button because ProfileManager.Instance or ProfileManager.Instance.LocalProfileData is null");
			return;
		}

		if (_sceneController == null) {
			GameLog.LogError("Unable to refresh special offer button because _sceneController is null");
			return;
		}

		if(Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level < _playerLevelToDisplayPopupOffer) {
			_popupOfferButton.SetActive(false);
		} else {			
			_popupOfferButton.SetActive(!_sceneController.IsInSelectionState());
		}
	}


	
	
	/// <summary>
	/// The starter-pack check at the end overrides refreshSpecialOfferButtonState: the
	/// special-offer button stays hidden until the mission named by MissionNeededToShowStarterPack
	/// has been killed or completed. Without that GeneralDataMap entry, this check does nothing.
	/// </summary>
	void OverrideButtonsConfigurationForFTUE()
	{
		int count;
		for ( count=0; count < _gameObjectsToDeactivateByMainThread.Length; count++ ) {
			_gameObjectsToDeactivateByMainThread[count].TryToDeactivate();
		}
		
		checkForHighlightsToTrigger();

		GeneralDataData missionNeededToShowStarterPack;
		if ( Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue( GeneralDataEntriesId.MissionNeededToShowStarterPack, out missionNeededToShowStarterPack ) )
		{
			if ( _storeSpecialOfferButton != null ) {
				if( ( !Singleton<MissionManager>.Instance.MissionHasBeenKilled( missionNeededToShowStarterPack.Stringvalue ) ) &&
					( !Singleton<MissionManager>.Instance.MissionHasBeenCompleted( missionNeededToShowStarterPack.Stringvalue ) ) ) {
					_storeSpecialOfferButton.SetActive( false );
				}
			}
		}
	}
	
	/// <summary>
	/// The task highlight is on only while the configured mission is in the InList state. The store
	/// highlight is requested while the DepartmentContentUnlocker GodBox can execute, and disabled
	/// otherwise.
	/// </summary>
	private void checkForHighlightsToTrigger()
	{
		GeneralDataData missionToGlowTaskButton;
		if ( Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue( GeneralDataEntriesId.MissionToGlowTaskButton, out missionToGlowTaskButton ) )
		{
			MissionStatus currentMission = Singleton<MissionManager>.Instance.MissionStatus[missionToGlowTaskButton.Stringvalue];
			if (currentMission.missionState == MissionStates.InList) {
				_taskHighlight.SetActive(true);
			} else {
				_taskHighlight.SetActive(false);
			}
		}
		
		if( _storeButtonHighlightController != null ) {
			if( Singleton<GodBoxManager>.Instance.CanExecuteGodBox( GodBoxID.DepartmentContentUnlocker,
				string.Empty, null ) ) {
				_storeButtonHighlightController.RequestHighlightNoStep();
			} else {
				_storeButtonHighlightController.DisableHighlightNoStep();
			}
		}
	}
	
	/// <summary>
	/// Acts only when the hospital is in neither construction selection nor edit mode; otherwise
	/// nothing changes.
	/// </summary>
	public void onHospitalFocus( bool isInConstructionSelectionState, bool isInEditMode ) {
		if( !isInConstructionSelectionState && !isInEditMode ) {
			SetButtonGroupActivation( true, true, false );
			_hamburguerButton.CancelHighlightedState( false );
		}
	}

	/// <summary>
	/// Each case performs its action and then sends its analytics UI element id. SOCIAL does
	/// nothing. SPECIALOFFERIAP only sends a custom event; the purchase itself starts in
	/// OnSpilIAPRequestPurchase when the request event fires.
	/// </summary>
	public void OnButtonClick( HospitalTopBarButtons button ){
		switch( button ) {
		case HospitalTopBarButtons.DEPARTMENTS:
			_sceneController.DeselectLastRoom();
			if( Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive() ) {
				Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
			}
			Singleton<AnalyticsManager>.Instance.UiElement( "MENU_002" );
			break;
		case HospitalTopBarButtons.NARRATIVE:
			// Mission completion is checked before choosing the narrative, so hasBestNarrative
			// sees up-to-date mission states.
			Singleton<MissionManager>.Instance.checkMissionsCompletion(false);

			MissionStatus missionToDisplay;
			ProfileActiveMissionData narrativeMission;
			bool isEndNarrative;
			if (hasBestNarrative(out missionToDisplay, out narrativeMission, out isEndNarrative)) {
				StartCoroutine(DisplayNarrativeScreen(missionToDisplay, narrativeMission, isEndNarrative));
			}
			Singleton<AnalyticsManager>.Instance.UiElement( "MENU_003" );
			break;
		case HospitalTopBarButtons.OPERATIONS:
			_sceneController.SurgeryMenuLogic.showSurgeryMenu();
			Singleton<AnalyticsManager>.Instance.UiElement( "MENU_004" );
			_hamburguerButton.CancelHighlightedState( false );
			break;
		case HospitalTopBarButtons.SOCIAL:
			break;
		case HospitalTopBarButtons.MISSIONS:
			var model = new MissionMainSceneModel();
			model.sceneController = _sceneController;
			StartCoroutine( Singleton<SceneTransitionManager>.Instance.AddSceneAsync( SceneIndexEnum.MissionMainScene, model, true, false, false ) );
			Singleton<AnalyticsManager>.Instance.UiElement( "MENU_005" );
			break;
		case HospitalTopBarButtons.SHOP:
			Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
			var storeModel = new StoreSceneModel();
			storeModel.hospitalController = _sceneController;
			StartCoroutine( Singleton<SceneTransitionManager>.Instance.AddSceneAsync( SceneIndexEnum.StoreScene, storeModel, true, false, false ) );
			Singleton<AnalyticsManager>.Instance.UiElement( "MENU_007" );
			break;
		case HospitalTopBarButtons.CANCEL:
			_sceneController.CancelConstructionState( false );
			Singleton<AnalyticsManager>.Instance.UiElement( "STDP_005" );
			break;
		case HospitalTopBarButtons.INFO:
			_sceneController.ShowHospitalInfoMenu();
			Singleton<AnalyticsManager>.Instance.UiElement( "MENU_006" );
			_hamburguerButton.CancelHighlightedState( false );
			break;
		case HospitalTopBarButtons.STAFFCOLLECTION:
			var staffModel = new StaffCollectionSceneModel();
			staffModel.hospitalController = _sceneController;
			Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
			StartCoroutine( Singleton<SceneTransitionManager>.Instance.AddSceneAsync( SceneIndexEnum.StaffCollectionScene, staffModel, false, false, false ) );
			Singleton<AnalyticsManager>.Instance.UiElement( "INFO_003" );
			break;
		case HospitalTopBarButtons.EPISODECOLLECTION:
			Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
			EpisodeCollectionSceneModel episodeCollectionModel = new EpisodeCollectionSceneModel();
			episodeCollectionModel.HospitalController = _sceneController;
			StartCoroutine (Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.EpisodeCollectionScene, episodeCollectionModel, false, false, false));
			Singleton<AnalyticsManager>.Instance.UiElement("INFO_004");
			break;
		case HospitalTopBarButtons.EDITMODE:
			// The camera or GodBox reacts only when ToggleEditMode returns true. In that case a
			// pending GodBox is shown instead of zooming the grid out.
			if(_sceneController.ToggleEditMode())
			{
				if(!_editModeGodBoxController.HasActiveGodBox())
				{
					_sceneController.GridLogic.ZoomOut();
				}
				else
				{
					_editModeGodBoxController.RequestGodBoxDisplay();
				}
			}
			break;
		case HospitalTopBarButtons.SPECIALOFFERIAP:
            SelriNex.Unity.Spil.Instance.SendCustomEvent("requestSplashscreenStarterPack");
			break;
		case HospitalTopBarButtons.RESEARCH:
			// A research node that is running or waiting for claim opens its detail scene;
			// otherwise the research topics window opens.
			ProfileResearchNodeData currentResearch = Singleton<ResearchNodeManager>.Instance.GetFirstRunningOrWaitingForClaimResearchNode();

			if(currentResearch != null)
			{
				ResearchDetailSceneModel researchDetailModel = new ResearchDetailSceneModel();
				researchDetailModel.sceneController = _sceneController;
				researchDetailModel.sceneIndex = SceneIndexEnum.MedicalResearchTreeDetailScene;
				researchDetailModel.nodeId = currentResearch.id;
				StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync( researchDetailModel, true, false, false));
			}
			else
			{
				StartCoroutine( Singleton<SceneTransitionManager>.Instance.AddSceneAsync( new ResearchTopicsWindowSceneModel(_sceneController), false, false, false ));
				return;
			}

			break;
		case HospitalTopBarButtons.POPUPOFFER:
			PopupOfferModel popupModel = new PopupOfferModel();
			popupModel.HospitalController = _sceneController;
			popupModel.titleTextKey = c_popupOfferTitle;
			StartCoroutine( Singleton<SceneTransitionManager>.Instance.AddSceneAsync( SceneIndexEnum.WelcomeOffer, popupModel, true, false, false ) );
			break;
		}
	}
	

	/// <summary>
	/// The SKU is resolved in two steps, SKU to offer entry id and then entry id to offer data. If
	/// either lookup misses, the method returns without rewards or a popup. The special-offer
	/// button is refreshed only when this offer can no longer be offered.
	/// </summary>
	private void OnIAPStarterPackSuccess(string skuId) {
		string offerEntry = null;

		if (!Singleton<DataManager>.Instance.StoreOfferCurrencyByIapIdDataMap.TryGetValue(skuId, out offerEntry)) {
			return;
		}

		StoreOfferCurrencyIAPEntriesData offerEntryData = null;
		if (!Singleton<DataManager>.Instance.StoreOfferCurrencyIAPEntriesDataMap.TryGetValue(offerEntry, out offerEntryData)) {
			return;
		}

		if(!Singleton<ProfileManager>.Instance.LocalProfileData.canOfferIapProduct(offerEntryData)) {
			refreshSpecialOfferButtonState();
		}

		Singleton<MissionManager>.Instance.giveStorePackRewards(offerEntryData.Iaprewardtype, offerEntryData.Iaprewardamount);
		PurchaseRewardPopUpModel newPopUpModel = new PurchaseRewardPopUpModel();
		newPopUpModel.titleLocKey = c_starterPackPopUpTitle;
		newPopUpModel.itemsToReward = new List<string>( offerEntryData.Iaprewardtype );
		newPopUpModel.itemToRewardAmount = new List<string>( offerEntryData.Iaprewardamount );
		// The return currency goes first in the popup. Example: reward types [A, B] with amounts
		// ["1", "2"], plus return currency C with amount 50, give items [C, A, B] and amounts
		// ["50", "1", "2"].
		newPopUpModel.itemsToReward.Insert( 0, offerEntryData.Currencytypereturn );
		newPopUpModel.itemToRewardAmount.Insert( 0, offerEntryData.Amountreturn.ToString() );
		Singleton<PopUpManager>.Instance.ShowPopUp( newPopUpModel );
	}

	/// <summary>
	/// The success callback is assigned with "=", so a later request replaces an earlier pending
	/// callback. The lambda captures skuId, so the success handler knows which offer was bought.
	/// </summary>
	private void OnSpilIAPRequestPurchase(string skuId) {
		GameLog.Log ("IAP Request skuId:" + skuId);
		Singleton<IAPManager>.Instance.onProcessPurchaseSuccess = () => OnIAPStarterPackSuccess(skuId);
		Singleton<IAPManager>.Instance.PurchaseProductByID (skuId);
	}

	/// <summary>
	/// The cancel and shop buttons are shown as opposites. The left group hides while cancel is
	/// shown, and the right group is always shown.
	/// </summary>
	public void ToggleCancelButton(bool enableCancel){
		if( _cancelButton != null ) {
			_cancelButton.SetActive( enableCancel );
		} else {
			GameLog.LogWarning("[HospitalTopBarLogic] ToggleCancelButton: _cancelbutton is null." );
		}
		if( _storeButton != null ) {
			_storeButton.SetActive( !enableCancel );
		} else {
			GameLog.LogWarning("[HospitalTopBarLogic] ToggleCancelButton: _storeButton is null." );
		}
		SetButtonGroupActivation( !enableCancel, true, false );
		OverrideButtonsConfigurationForFTUE();
	}
	
	public void ToggleStoreButton( bool toggle ) {
		if( _storeButton != null ) {
			_storeButton.SetActive( toggle );
		}
	}

	/// <summary>
	/// The reward marker and the no-reward background are always set to opposite states.
	/// </summary>
	public void SetRewardAvailable( bool state ) {
		_listMissionReward.SetActive( state );
		_listMissionNoRewardBG.SetActive( !state );
	}


	
	/// <summary>
	/// The reward icon is on when at least one mission is ready to claim.
	/// </summary>
	public void updateReadyToClaimIcons()
	{
		int missionReadyToClaim = MissionMainCanvasLogic.getTotalMissionsReadyToClaim();
		SetRewardAvailable( ( missionReadyToClaim > 0 ) );
	}
	
	public void updateListMissionCount()
	{
		// The badge shows season-list missions plus task-list missions, for example 3 + 2 shows
		// "5".
		int counterNumber = MissionMainCanvasLogic.getCurrentAmountMissionOnSeasonList() + MissionMainCanvasLogic.getCurrentAmountMissionsOnTaskList();
		_listMissionsNumberText.text = counterNumber.ToString();
	}
	
	/// <summary>
	/// With forceEnableShopButton, ToggleCancelButton(false) calls back into this method with the
	/// flag false, so the call goes only one level deep. Both offer buttons are refreshed on every
	/// call.
	/// </summary>
	public void SetButtonGroupActivation( bool leftGroupActive, bool rightGroupActive, bool forceEnableShopButton = false ) {
		if( _leftButtonsGroup != null ) {
			_leftButtonsGroup.SetActive( leftGroupActive );
		}
		if( _rightButtonsGroup != null ) {
			_rightButtonsGroup.SetActive( rightGroupActive );
		}
		if( forceEnableShopButton ) {
			ToggleCancelButton( false );
		}
		refreshSpecialOfferButtonState();
		refreshPopupOfferButtonState();
		OverrideButtonsConfigurationForFTUE();
	}
	
	/// <summary>
	/// Entering edit mode hides the right, middle-left and bottom-left groups and shows the edit
	/// background; leaving it reverses this. The edit button's onSelection runs in both directions.
	/// </summary>
	public void onEditModeActivation( bool editModeActive ) {
		if( _rightButtonsGroup != null ) {
			_rightButtonsGroup.SetActive( !editModeActive );
		}
		if( _middleLeftButtonsGroup != null ) {
			_middleLeftButtonsGroup.SetActive( !editModeActive );
		}
		if( _bottomLeftButtonsGroup != null ) {
			_bottomLeftButtonsGroup.SetActive( !editModeActive );
		}
		
		_editModeBackground.SetActive( editModeActive );
		_editModeButton.onSelection();
		OverrideButtonsConfigurationForFTUE();
	}

	/// <summary>
	/// Passing true shows the departments button and hides the narrative button; passing false does
	/// the opposite.
	/// </summary>
	public void SwitchNarrativeButton( bool active ) {
		if( _departmentsButton != null ) {
			_departmentsButton.SetActive( active );
		}
		if( _narrativeButton != null ) {
			_narrativeButton.SetActive( !active );
		}
		OverrideButtonsConfigurationForFTUE();
	}

	/// <summary>
	/// The out values always come from getBestNarrativeMission, even when this returns false. It
	/// returns false when there is no mission, when the mission has no narratives, or when a
	/// show-once narrative has already been shown.
	/// </summary>
	public bool hasBestNarrative(out MissionStatus data, out ProfileActiveMissionData activeMissionDataBN, out bool isEnd) {
		
		data = Singleton<MissionManager>.Instance.getBestNarrativeMission(out activeMissionDataBN, out isEnd);

		if (data == null)
		{
			GameLog.Log("No narrative mission to show at the start");
			return false;
		}

		if (data.missionNarratives == null)
		{
			GameLog.LogError("Mission with forceNarrative flag doesn't have narrative");
			return false;
		}

		if (data.hasShowNarrative && data.missionData.Shownarrativeonce)
		{
			GameLog.Log("Narrative already show this session");
			return false;
		}

		return true;
	}

	/// <summary>
	/// An end narrative uses the end narratives and end snippet id with a Manage call-to-action
	/// turned off. A start narrative takes its call-to-action from the objective family and id, and
	/// counts the show only when active mission data exists.
	/// </summary>
	public IEnumerator DisplayNarrativeScreen(MissionStatus data, ProfileActiveMissionData activeMissionDataBN, bool isEndNarrative = false) {

		MissionNarrativeSceneModel model = new MissionNarrativeSceneModel();
		if (isEndNarrative) {
			model.narrativeDataArray = data.missionEndNarratives;
			model.callToActionType = CallToActionType.Manage;
			model.missionEntryData = data.missionData;
			model.isStartNarrative = false;
			model.useCallToAction = false;
			model.episodeSnippetId = data.missionData.Endnarrativesnippetid;
		} else {
			model.narrativeDataArray = data.missionNarratives;
			model.callToActionType = MissionManager.getCallToActionType( data.missionData.OBJECTIVEFAMILY, data.missionData.Objectiveid );
			model.missionEntryData = data.missionData;
			model.isStartNarrative = true;
			model.useCallToAction = true;
			
			if (activeMissionDataBN != null) {
				Singleton<MissionManager>.Instance.countNarrativeShow(activeMissionDataBN);
			}
		}

		model.missionId = data.missionData.Entryid;

		Singleton<InitializationManager>.Instance.LoadingScreenLogic.ActivateLoadingLoop( true );
		// Closes one popup per frame and yields, so each close takes effect before the next check.
		// The narrative scene is added only once no popup is active.
		while (Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
		{
			Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
			yield return null;
		}

		yield return StartCoroutine( Singleton<SceneTransitionManager>.Instance.AddSceneAsync( SceneIndexEnum.MissionNarrativeScene, model, false, true, false ) );
	}
	/// <summary>
	/// Menus without a mapping keep the MAX sentinel, and the method returns a zero vector.
	/// Otherwise it converts the matching button's world position into this bar's local space and
	/// drops z. Init must have run first, because this uses _myRectTransform.
	/// </summary>
	public Vector2 getMenuPos(GodVoiceMenus type)
	{
		HospitalTopBarButtons targetButton = HospitalTopBarButtons.MAX;
		switch (type)
		{
			case GodVoiceMenus.Narrative:
			{
				targetButton = HospitalTopBarButtons.NARRATIVE;
				break;
			}
			case GodVoiceMenus.Operations:
			{
				targetButton = HospitalTopBarButtons.OPERATIONS;
				break;
			}
			case GodVoiceMenus.Missions:
			{
				targetButton = HospitalTopBarButtons.MISSIONS;
				break;
			}
			case GodVoiceMenus.Info:
			{
				targetButton = HospitalTopBarButtons.INFO;
				break;
			}
			case GodVoiceMenus.Store:
			{
				targetButton = HospitalTopBarButtons.SHOP;
				break;
			}
		}
		
		if (targetButton != HospitalTopBarButtons.MAX) {
			for (int i = 0; i < buttons.Count; ++i) {
				if (buttons [i].buttonType == targetButton) {
					RectTransform buttonRT = buttons [i].GetComponent<RectTransform> ();
					Vector3 buttonLocalPos = _myRectTransform.InverseTransformPoint (buttonRT.position);
					return buttonLocalPos;
				}
			}
		}
		return new Vector2();
	}

	public void ResetContainerButton()
	{
		_hamburguerButton.CancelHighlightedState(true);
	}
}
