/*
 * Drives the in-game top bar: patient and bed counts, currency and reputation hooks, training-card
 * and research-resource counters, consumable labels, and the currency and resource buttons. Init
 * stores the scene controller, gives each button this instance and hands update callbacks to
 * SlotManager and ProfileManager; those callbacks tween a counter to its new total and briefly
 * show a "spent" label when the change is negative. Button clicks arrive at OnButtonClick, which
 * opens a resource offer popup or opens or retargets the store scene. The toggle methods switch
 * which counter group is visible. Init must run first, because most methods read the controller
 * and cached RectTransform it sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;
using BranoVex.Unity;

public class PlayerTopBarLogic:MonoBehaviour
{
    [SerializeField]private Camera _playerTopBarCamera;
    [TermsPopup][SerializeField] private string _patientsLabel;
    [TermsPopup][SerializeField] private string _bedsLabel;
    [TermsPopup][SerializeField] private string _reputationShortsLabel;
    [TermsPopup][SerializeField] private string _softCurrencyLabel;
    [TermsPopup][SerializeField] private string _hardCurrencyLabel;
    [SerializeField] private GameObject _patientValueContainer;
    [SerializeField] Text _patientValueText;
    [SerializeField] private GameObject _bedsValueContainer;
    [SerializeField] Text _bedsValueText;
    [SerializeField] private Animator _bedsAnimator;
    [SerializeField] Text _reputationValueText;
    [SerializeField] private GameObject _reputationValueContainer;
    [SerializeField] Text _softCurrencyValueText;
    [SerializeField] Text _hardCurrencyValueText;
    /// <summary>
    /// Indexed by casting TrainingItemTypes to int, so inspector order must match the enum order;
    /// _trainingCardsSpentText uses the same index.
    /// </summary>
    [SerializeField,Tooltip("Use same order as in TrainingItemType: Skill, Dedication, Empathy")] GameObject[] _trainingCardsValueContainer;
    [SerializeField, Tooltip("Use same order as in TrainingItemType: Skill, Dedication, Empathy")] Text[] _trainingCardsValueText;
    [SerializeField] Text _insuranceLabelText;
    [SerializeField] Text _campaignLabelText;
    [SerializeField] Text _softCurrSpendText;
    [SerializeField] Text _hardCurrSpendText;
    [SerializeField, Tooltip("Use same order as in TrainingItemType: Skill, Dedication, Empathy")] Text[] _trainingCardsSpentText;
    /// <summary>
    /// Only the clip's length is read here: it sets how long a spent label stays visible.
    /// </summary>
    [SerializeField] AnimationClip _clipSpendAnim;
    [SerializeField] PlayerRankView _playerRank;

    [SerializeField,Tooltip("Use same order as in ResearchResourceType: Bloodbag, Stethoscope, Vaccine")]
    GameObject[] _resourceItemsValuesContainer;
    [SerializeField,Tooltip("Use same order as in ResearchResourceType: Bloodbag, Stethoscope, Vaccine")]
    Text[] _resourceItemsValuesText;
    /// <summary>
    /// Indexed by casting ResearchResourceType to int, the same as _resourceItemsValuesText.
    /// </summary>
    [SerializeField]Text[] _resourceItemsSpentText;

    /// <summary>
    /// ButtonOverrideForMainThread calls TryToDeactivate on each entry.
    /// </summary>
    [Header("FTUE Management"), SerializeField] ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;
    /// <summary>
    /// Stays null if Init received null; most hospital-related methods then return early or skip
    /// their work.
    /// </summary>
    HospitalMainViewController _sceneController;


    /// <summary>
    /// Cached in Init and used only by getMenuPos, so calling getMenuPos before Init throws a
    /// NullReferenceException.
    /// </summary>
    private RectTransform _myRectTransform;

    public Camera PlayerTopBarCamera{get{return _playerTopBarCamera;}}
    public PlayerRankView PlayerRank { get{ return _playerRank; } }


    /// <summary>
    /// Each button is given this instance before any data is read. Currency texts are seeded
    /// without a tween. Patient and bed counts are filled in, and the training texts are zeroed and
    /// then overwritten with real amounts. The FTUE deactivations are applied last.
    /// </summary>
    public void Init(HospitalMainViewController controller)
    {
        _sceneController = controller;
        foreach (var item in buttons)
        {
            item.Init(this);
        }


        // Player rank is initialised only when a controller exists, starting from
        // RefreshAppareance(0, 0f).
        if(_sceneController != null)
        {
            _playerRank.Init(_sceneController.GetAssetLoader(),false);
            _playerRank.RefreshAppareance(0, 0f);
        }

        _softCurrencyValueText.text = Constants.GetCultureLocalizedAmount(Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        _hardCurrencyValueText.text = Constants.GetCultureLocalizedAmount(Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency));
        // Hands the update methods to the managers; their (amount, diff) signatures match what
        // UpdateSoftCurrency, UpdateHardCurrency, UpdateReputation and UpdateResearchResource
        // take.
        Singleton<SlotManager>.Instance.SetCurrencyActions(UpdateSoftCurrency, UpdateHardCurrency);
        Singleton<ProfileManager>.Instance.SetCurrencyActions(UpdateReputation);
        Singleton<SlotManager>.Instance.SetInventoryResearchActions(UpdateResearchResource);

        UpdatePatients();
        UpdateBeds();
        _myRectTransform = GetComponent<RectTransform>();

        // With a null controller, setTrainingPointsInfo returns at once, so the cards keep showing
        // a localized 0.
        for (int i = 0; i < _trainingCardsValueText.Length; i++)
        {
            _trainingCardsValueText[i].text = Constants.GetCultureLocalizedAmount(0);
        }
        setTrainingPointsInfo();
        ButtonOverrideForMainThread ();
    }

    /// <summary>
    /// Re-applies the FTUE deactivations after a scene finishes loading.
    /// </summary>
    public void onPostLoadingCurrentScene()
    {
        ButtonOverrideForMainThread ();
    }

    /// <summary>
    /// Hides the whole top bar while a tutorial is on screen; onTutorialFinished shows it again.
    /// </summary>
    public void onTutorialDisplayed(){
        gameObject.SetActive (false);
    }

    public void onTutorialFinished(){
        gameObject.SetActive (true);
    }

    public void OnTutorialRequest(){
        Singleton<TutorialManager>.Instance.RequestLatestRequestedTutorial();
    }

    /// <summary>
    /// Called at the end of Init, after scene loads and after ToggleButtons, so the FTUE entries
    /// get another deactivation attempt each time buttons may have changed.
    /// </summary>
    public void ButtonOverrideForMainThread()
    {
        for(int i=0;i<_gameObjectsToDeactivateByMainThread.Length;i++)
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();

    }

    #region Button Logic
    [SerializeField]private List<PlayerTopBarButtonLogic> buttons = new List<PlayerTopBarButtonLogic>();
    [SerializeField] private float _textAnimationDuration = 1f;
    /// <summary>
    /// Mirrors the last value passed to ToggleButtons; starts true.
    /// </summary>
    bool _buttonsToggle=true;
    #endregion

    #region Button Logic

    /// <summary>
    /// Currency buttons log an analytics id and take the store path; the three resource buttons
    /// open the offer popup. Any other button type sets neither flag, so the click does nothing.
    /// </summary>
    public void OnButtonClick(PlayerTopBarButtons button)
    {
        bool onStoreButton = false;
        bool requestMoreResources = false;
        switch(button)
        {
            case PlayerTopBarButtons.SOFT_CURRENCY:
                Singleton<AnalyticsManager>.Instance.UiElement("TBAR_001");
                onStoreButton = true;
                break;
            case PlayerTopBarButtons.HARD_CURRENCY:
                Singleton<AnalyticsManager>.Instance.UiElement("TBAR_002");
                onStoreButton = true;
                break;
            case PlayerTopBarButtons.RESOURCE_VACCINE:
            case PlayerTopBarButtons.RESOURCE_STETHOSCOPE:
            case PlayerTopBarButtons.RESOURCE_BLOODBAG:
                requestMoreResources = true;
                break;
        }

        if(requestMoreResources)
        {
            // The popup lists the offer id of every entry in ResourceOffersDataMap; declining and
            // force-closing both just close the current popup.
            ResourcesOfferPopUpModel model = new ResourcesOfferPopUpModel();
            model.titleTextKey = "Research/Resources_Offer_Title";
            model.onDeclineAction = delegate ()
            {
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
            model.onForceCloseAction = model.onDeclineAction;
            foreach (var item in Singleton<DataManager>.Instance.ResourceOffersDataMap.Values)
                model.OfferId.Add(item.Offerid);
            Singleton<PopUpManager>.Instance.ShowPopUp(model);

        }


        // When no transition is available, a currency click is ignored.
        if(onStoreButton &&  Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition() )
        {
            // Store not on screen: any mission scene is backed out first and an active staff tray
            // is hidden, then the store loads asynchronously.
            if(Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() != SceneIndexEnum.StoreScene)
            {
                MissionMainSceneController missionCtrl = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen() as MissionMainSceneController;
                if(missionCtrl != null)
                    missionCtrl.OnBackTransition();

                if(_sceneController != null && _sceneController.StaffTrayManager.gameObject.activeInHierarchy)
                    _sceneController.StaffTrayManager.hideTray();

                StartCoroutine(LoadStoreScene(button));
            }
            else
            {
                // Store already on screen: only its tab changes, with soft currency going to
                // Consumables and hard currency to Currencies.
                StoreController ctrl = (StoreController)Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen();
                switch(button)
                {
                    case PlayerTopBarButtons.SOFT_CURRENCY:
                        ctrl.SetStoreTabFromType(StoreTabsType.Consumables);
                        break;
                    case PlayerTopBarButtons.HARD_CURRENCY:
                        ctrl.SetStoreTabFromType(StoreTabsType.Currencies);
                        break;
                }
            }
        }
      
    }

    /// <summary>
    /// Shows the loading overlay and builds a store model whose initial tab follows the button,
    /// with disableOtherTabsButConsumables always true. It waits for AddSceneAsync to complete
    /// before hiding the overlay.
    /// </summary>
    IEnumerator LoadStoreScene(PlayerTopBarButtons button)
    {
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();

        StoreSceneModel model = new StoreSceneModel();
        model.hospitalController = _sceneController;
        model.disableOtherTabsButConsumables = true;
        switch(button)
        {
            case PlayerTopBarButtons.SOFT_CURRENCY:
                model.storeInitTab = StoreTabsType.Consumables;
                break;
            case PlayerTopBarButtons.HARD_CURRENCY:
                model.storeInitTab = StoreTabsType.Currencies;
                break;
        }

        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, model, false, false, false));
        Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
    }

    /// <summary>
    /// Writes "current/total"; for example 3 current and 10 total gives "3/10". Without a
    /// controller the text is left unchanged.
    /// </summary>
    public void UpdatePatients()
    {
        if(_sceneController != null)
        {
            _patientValueText.text =  _sceneController.FlowManager.CurrentPatientsAmount.ToString();
            _patientValueText.text +="/"+ _sceneController.FlowManager.TotalPatientsAmount.ToString();    
        }          
    }

    /// <summary>
    /// Same "occupied/total" format for beds; rushed also fires the animator's Highlight trigger.
    /// </summary>
    public void UpdateBeds(bool rushed=false)
    {
        if(_sceneController != null)
        {
            _bedsValueText.text =  _sceneController.FlowManager.OccupiedBedsAmount.ToString();
            _bedsValueText.text +="/"+ _sceneController.FlowManager.TotalBedsAmount.ToString();  

            if(rushed)
            {
                _bedsAnimator.SetTrigger("Highlight");
            }
        }          
    }
        
    /// <summary>
    /// Loops over the enum by raw index, so it relies on TrainingItemTypes values being 0..N-1. For
    /// example, with Skill, Dedication, Empathy, Max, i runs 0 to 3 and 3 (Max) is skipped.
    /// </summary>
    public void setTrainingPointsInfo()
    {
        if (_sceneController == null)
            return;

        //init training cards. IMPORTANT! need to be in the same order as TrainingItemTypes
        for (int i = 0; i < Enum.GetValues(typeof(TrainingItemTypes)).Length; ++i)
        {
            TrainingItemTypes type = (TrainingItemTypes)i;
            if (type!= TrainingItemTypes.Max)
            {
                int typeAmount = Singleton<SlotManager>.Instance.getItemAmount(type.ToString());
                _trainingCardsValueText[(int)type].text = Constants.GetCultureLocalizedAmount(typeAmount);
            }

        }

    }

    /// <summary>
    /// Skips the update while the cards are hidden, because toggleTrainingCardsInfo refreshes every
    /// card when it shows them. Otherwise any running tween on the text is stopped before a new one
    /// runs to the current amount.
    /// </summary>
    public void updateTrainingPointsInfo(TrainingItemTypes trainingType, int diff = 0)
    {
        if (_sceneController == null)
            return;

        int idx = (int)trainingType;
        if (!_trainingCardsValueContainer[idx].activeSelf)
            return;
        int trainingAmount = Singleton<SlotManager>.Instance.getItemAmount(trainingType.ToString());

        Text targetCardText = _trainingCardsValueText[idx];
        Singleton<CustomTweenerManager>.Instance.StopAnimations(targetCardText);
        Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(
            targetCardText,
            trainingAmount,
            _textAnimationDuration, 0f);

		// A negative diff is shown as a positive spend; for example, diff -5 displays "5" for the
		// spend clip's length.
		if (diff < 0) {
			Text targetCardSpendText = _trainingCardsSpentText [idx];
			targetCardSpendText.text = Constants.GetCultureLocalizedAmount (-1 * diff);
			StartCoroutine (CurrencySpentSequence (targetCardSpendText));
		}
    }

    /// <summary>
    /// amount is the new total to tween to. Only negative diffs show the spent label; for example,
    /// diff -200 shows "200", while gains just tween.
    /// </summary>
    public void UpdateSoftCurrency (int amount, int diff)
    {
        Singleton<CustomTweenerManager>.Instance.StopAnimations(_softCurrencyValueText);
        Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(
            _softCurrencyValueText,
            amount,
            _textAnimationDuration, 0f);
        
		if( diff < 0 )
		{
			_softCurrSpendText.text = Constants.GetCultureLocalizedAmount (-1 * diff);
			StartCoroutine (CurrencySpentSequence(_softCurrSpendText));
		}
    }

    /// <summary>
    /// Registered with ProfileManager in Init, but has no body, so reputation changes don't touch
    /// the bar.
    /// </summary>
    public void UpdateReputation (int amount, int diff)
    {

    }

    public void UpdateHardCurrency (int amount, int diff)
    {
        Singleton<CustomTweenerManager>.Instance.StopAnimations(_hardCurrencyValueText);
        Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(
            _hardCurrencyValueText,
            amount,
            _textAnimationDuration, 0f);

		if( diff < 0 )
		{
			_hardCurrSpendText.text = Constants.GetCultureLocalizedAmount (-1 * diff);
			StartCoroutine (CurrencySpentSequence(_hardCurrSpendText));
		}
    }

	/// <summary>
	/// Shows the label, waits the spend clip's length in seconds, then hides it again.
	/// </summary>
	IEnumerator CurrencySpentSequence(Text currencyLabel)
	{
		currencyLabel.gameObject.SetActive (true);
		yield return new WaitForSeconds (_clipSpendAnim.length);
		currencyLabel.gameObject.SetActive (false);
	}

    /// <summary>
    /// Updates are ignored while the current scene is OperationScene. Otherwise this follows the
    /// currency pattern: stop any tween, tween to amount, and show the spent label for negative
    /// diff.
    /// </summary>
    public void UpdateResearchResource(ResearchResourceType resourceType, int amount, int diff)
    {
        if (Singleton<SceneTransitionManager>.Instance.CurrentSceneController.SceneModel.sceneIndex == SceneIndexEnum.OperationScene)
            return;

        int idx = (int)resourceType;
        var resourceLabel = _resourceItemsValuesText[idx];
        var resourceSpentLabel = _resourceItemsSpentText[idx];

        Singleton<CustomTweenerManager>.Instance.StopAnimations(resourceLabel);
        Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(
            resourceLabel,
            amount,
            _textAnimationDuration, 0f);

        if (diff < 0)
        {
            resourceSpentLabel.text = Constants.GetCultureLocalizedAmount(-1 * diff);
            StartCoroutine(ResearchResourceSpentSequence(resourceSpentLabel));
        }
    }

    /// <summary>
    /// Same show, wait, hide timing as CurrencySpentSequence, applied to a research label.
    /// </summary>
    IEnumerator ResearchResourceSpentSequence(Text resourceLabel)
    {
        resourceLabel.gameObject.SetActive(true);
        yield return new WaitForSeconds(_clipSpendAnim.length);
        resourceLabel.gameObject.SetActive(false);
    }
    #endregion
    #region Consumables

    /// <summary>
    /// true passes both labels and their depletion callbacks to ConsumableManager; false
    /// unregisters them.
    /// </summary>
    public void ConsumablesRegistration(bool registration)
    {
        if(registration)
        {
            Singleton<ConsumableManager>.Instance.RegisterUILabels(    _insuranceLabelText,OnInsuranceDepleted,
                                                                    _campaignLabelText,OnCampaignDepleted);
        }
        else
        {
            Singleton<ConsumableManager>.Instance.UnregisterUILabels();
        }


        
    }

    /// <summary>
    /// Hides the label's parent object, so the whole insurance widget disappears, not just the
    /// text.
    /// </summary>
    void OnInsuranceDepleted()
    {
        _insuranceLabelText.transform.parent.gameObject.SetActive(false);
    }

    void OnCampaignDepleted()
    {
        _campaignLabelText.transform.parent.gameObject.SetActive(false);
    }

    #endregion


    #region Conductor


    /// <summary>
    /// Returns a point in this top bar's local space. Patients, beds and reputation use their text
    /// transforms. Cash and hard currency use the first button with a matching buttonType. The
    /// Vector3 converts to Vector2 by dropping z.
    /// </summary>
    public Vector2 getMenuPos(GodVoiceMenus type)
    {
        PlayerTopBarButtons btnType = PlayerTopBarButtons.MAX;

        switch(type)
        {
            case GodVoiceMenus.Pacients:
                RectTransform patientRT = _patientValueText.GetComponent<RectTransform>();
               
                Vector3 pPos = _myRectTransform.InverseTransformPoint(patientRT.position);

                return pPos;

            case GodVoiceMenus.Beds:
                RectTransform bedsRT = _bedsValueText.GetComponent<RectTransform>();

                Vector3 bPos = _myRectTransform.InverseTransformPoint(bedsRT.position);

                return bPos;

			case GodVoiceMenus.Reputation:
				RectTransform rRT = _reputationValueText.GetComponent<RectTransform>();

				Vector3 rPos = _myRectTransform.InverseTransformPoint(rRT.position);

				return rPos;

            case GodVoiceMenus.Cash:
                btnType = PlayerTopBarButtons.SOFT_CURRENCY;
            break;

            case GodVoiceMenus.HardCurrency:
                btnType = PlayerTopBarButtons.HARD_CURRENCY;
            break;
            
        }

        // MAX is the "no button" sentinel. Other menu types, or a currency type with no matching
        // button, fall through to Vector2.zero.
        if(btnType != PlayerTopBarButtons.MAX)
        {
            for(int i=0;i<buttons.Count;i++)
            {
                if(buttons[i].buttonType == btnType)
                {
                    RectTransform btnRT = buttons[i].GetComponent<RectTransform>();
                    Vector3 pos = _myRectTransform.InverseTransformPoint(btnRT.position);

                    return pos;
                }
            }
        }

        return Vector2.zero;
    }
    #endregion


    public bool AreButtonsToggle{ get{ return _buttonsToggle; } }
    /// <summary>
    /// Passes the state to every button, then re-applies the FTUE deactivations.
    /// </summary>
    public void ToggleButtons(bool toggle)
    {
        _buttonsToggle = toggle;
        for(int i=0;i<buttons.Count;i++)
        {
            buttons[i].ToggleButton(toggle);
        }

        ButtonOverrideForMainThread ();
    }



    public void ToggleHospitalInfo(bool enable)
    {
        // Hospital info can never be shown while in the event world.
        if (enable && Singleton<MissionEvent.MissionEventManager>.Instance.IsInEventWorld)
            enable = false;

        // A missing container is logged, but the other one is still toggled.
        if(_bedsValueContainer == null || _patientValueContainer == null)
        {
            GameLog.LogError("Unable to toggle hospital info because _bedsValueContainer or _patientValueContainer is null");
        }

        if(_bedsValueContainer != null)
            _bedsValueContainer.SetActive(enable);

        if(_patientValueContainer != null)
            _patientValueContainer.SetActive(enable);
    }

    public void ToggleReputationInfo(bool enable)
    {
        _reputationValueContainer.SetActive(enable);
    }

    /// <summary>
    /// Treats the first card container's activeSelf as the state of the whole group and returns if
    /// it already matches. Cards are refreshed before being shown.
    /// </summary>
    public void toggleTrainingCardsInfo(bool enable)
    {
        if (enable == _trainingCardsValueContainer[0].activeSelf)
            return;

        if (enable)
            setTrainingPointsInfo();

        for (int i = 0, max = _trainingCardsValueContainer.Length; i < max;++i)
        {
            _trainingCardsValueContainer[i].SetActive(enable);
        }

        bool hospitalInfoMenuActive = false;
        if (_sceneController != null)
            hospitalInfoMenuActive = _sceneController.HospitalInfoMenuLogic.IsActive;

        // Hospital info shows only when the cards are being hidden and the hospital info menu is
        // inactive; for example, enable false with the menu inactive passes true. Reputation
        // always takes the opposite of the cards.
        ToggleHospitalInfo(!enable && !hospitalInfoMenuActive);
        ToggleReputationInfo(!enable);

        // Hiding resource items cannot call back into this method, because ToggleResourceItemsInfo
        // only touches training cards when enabling, so there is no recursion.
        if (enable)
            ToggleResourceItemsInfo(false);   
    }

    /// <summary>
    /// Fills the research texts by raw enum index, using the key from SlotManager.researchItemId;
    /// MAX and anything after it are skipped.
    /// </summary>
    public void setResearchPointsInfo()
    {
        if (_sceneController == null)
            return;

        //init research resource items. IMPORTANT! need to be in the same order as ResearchResourceType
        for (int i = 0; i < Enum.GetValues(typeof(ResearchResourceType)).Length; ++i)
        {
            ResearchResourceType type = (ResearchResourceType)i;
            if (type < ResearchResourceType.MAX)
            {
                int itemAmount = Singleton<SlotManager>.Instance.getItemAmount(SlotManager.researchItemId(type));
                _resourceItemsValuesText[i].text = Constants.GetCultureLocalizedAmount(itemAmount);
            }

        }

    }

    /// <summary>
    /// Enabling refreshes the values, shows every resource container and hides the other groups.
    /// Disabling only hides the resource containers and restores nothing.
    /// </summary>
    public void ToggleResourceItemsInfo(bool enable)
    {
        if (enable)
            setResearchPointsInfo();

        for (int i = 0; i < _resourceItemsValuesContainer.Length; ++i)
        {
            _resourceItemsValuesContainer[i].SetActive(enable);
        }    

        if (enable)
        {
            // Must run before the next two calls, because hiding the cards can turn reputation and
            // hospital info back on, and those calls then switch them off.
            toggleTrainingCardsInfo(false);
            ToggleReputationInfo(false);
            ToggleHospitalInfo(false);
        }
    }

}
