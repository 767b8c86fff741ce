/*
 * Runs the popup menu shown over a selected hospital department. It caches the department's
 * profile, config and scene objects, writes the title, picks which buttons are visible, and sends
 * clicks to popups, to the scene controller or to a paid discharge. For cash-limiter departments
 * it subscribes to the room's patient-count event, so the beds label and the discharge cost stay
 * current. A proportional cost calculator reports the discharge price back through
 * UpdateDischargeCost. Init must run first and OnShowDepartmentGroup next, because the other
 * members read the cached selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using I2.Loc;
using SelriNex.Unity.Helpers.PlayerData;

public class DepartmentGroupMenuLogic : MonoBehaviour
{
    /// <summary>
    /// Every key is resolved through I2 localization. The level text is used as a format string
    /// with the level as {0}, so "Level {0}" with level 3 gives "Level 3".
    /// </summary>
    private const string c_infoLevelLocKey = "DepartmentMenus/Menu_DepartmentGroup_Level";
    private const string c_messageConfirmKey = "General/Message_Confirm";
    private const string c_upgradeWarningTitleKey = "General/Message_Warning";
    private const string c_upgradeWarningSubTitle = "DepartmentInfo/Cannot_Upgrade_Title";
    private const string c_upgradeWarningDesc = "DepartmentInfo/Cannot_Upgrade_Desc";
    /// <summary>
    /// Joins patients in treatment and capacity, so 3 of 5 beds shows as "3/5".
    /// </summary>
    private const string c_bedsSeparator = "/";

    /// <summary>
    /// Each entry receives a back-reference in Init. The order matters, because ResetDischargeCost
    /// reaches index 5 directly, so the list needs at least six entries.
    /// </summary>
    [SerializeField]
    private List<DepartmentGroupMenuButtonLogic> buttons = new List<DepartmentGroupMenuButtonLogic>();

    public Text DepartmentInformation;

    [SerializeField]
    private Text _bedsLabel;
    [SerializeField]
    private Text _dischargeCostLabel;
    [SerializeField]
    private Image[] _costImage;
    [SerializeField]
    private Sprite[] _currencySprite;
    [SerializeField]
    private ProportionalCostLogic _dischargeCostCalculator;

    [Header("FTUE Management")]
    [SerializeField]
    private ElementsToDeactivateByMainThread [] _gameObjectsToDeactivateByMainThread;
    private HospitalMainViewController _sceneController;
    private ProfileDepartmentData _selectedDepartmentProfileData;
    private DepartmentDataEntriesData _selectedDepartmentEntryData;
    private DepartmentObjectLogic _selectedDepartmentLogic;
    /// <summary>
    /// This is the current department's cash-limiter room, or null. It is the object whose
    /// patient-count event is wired to SetBedsInfo.
    /// </summary>
    private CashLimiterRoom _selectedCashLimiterBehavior;
    /// <summary>
    /// These hold the price and currency last reported by the cost calculator. A discharge purchase
    /// charges exactly these values.
    /// </summary>
    private int _dischargeCost;
    private CurrencyTypes _dischargeCostType;

    private bool _waitingForTransaction = false;

    public void Init(HospitalMainViewController controller)
    {
        _sceneController = controller;

        foreach (var button in buttons)
        {
            button.Init(this);
        }

        // The menu stays hidden until OnShowDepartmentGroup selects a department.
        gameObject.SetActive(false);
    }

    public void OnShowDepartmentGroup(DepartmentObjectLogic deptLogic, ProfileDepartmentData deptProfileData, DepartmentDataEntriesData deptEntryData, int departmentLevel, DepartmentState currentState)
    {
        _selectedDepartmentProfileData = deptProfileData;
        _selectedDepartmentEntryData = deptEntryData;
        _selectedDepartmentLogic = deptLogic;

        // The cast throws if a CashLimiter department's RoomBehaviour is not a CashLimiterRoom.
        // The subscription is made only when a scene object exists.
        if (_selectedDepartmentEntryData.DEPARTMENTLOGICTYPE == DepartmentLogicType.CashLimiter && _selectedDepartmentLogic != null) 
        {
            _selectedCashLimiterBehavior = (CashLimiterRoom)_selectedDepartmentLogic.RoomBehaviour;
            _selectedCashLimiterBehavior.OnPatientAmountUpdated += SetBedsInfo;
        }
        else if (_selectedDepartmentEntryData.DEPARTMENTLOGICTYPE != DepartmentLogicType.CashLimiter && _selectedCashLimiterBehavior != null)
        {
            _selectedCashLimiterBehavior.OnPatientAmountUpdated -= SetBedsInfo;
            _selectedCashLimiterBehavior = null;
        }

        // Info and buttons are filled before the menu is activated. The button pass can run
        // SetBedsInfo, which also sets the discharge button.
        UpdateDepartmentGroupInfo(departmentLevel);
        UpdateDepartmentGroupButtons(currentState);
        ToggleDepartmentGroup(true);
    }

    public void OnHideDepartmentGroup()
    {
        if(_selectedCashLimiterBehavior != null)
        {
            // This only unsubscribes. The room reference stays cached until a later show replaces
            // or clears it.
            _selectedCashLimiterBehavior.OnPatientAmountUpdated -= SetBedsInfo;
        }
        ToggleDepartmentGroup(false);
    }

    private void ToggleDepartmentGroup(bool enable)
    {
        gameObject.SetActive(enable);
    }

    public void UpdateDepartmentGroupInfo(int departmentLevel)
    {
        string departmentLvl = string.Format(ScriptLocalization.Get(c_infoLevelLocKey), departmentLevel);

        // Expansion floors show just the name, still followed by one space.
        if(_selectedDepartmentEntryData.DEPARTMENTTYPE == DepartmentType.EXPANSION_FLOOR)
        {
            departmentLvl = string.Empty;
        }

        DepartmentInformation.text = ScriptLocalization.Get(_selectedDepartmentEntryData.Namelocalizedkey) +" "+ departmentLvl;
    }

    public DepartmentGroupMenuButtonLogic GetDepartmentButtonOfType(DepartmentGroupMenuButtons type)
    {
        // Returns the first button of that type, or null if none matches.
        return buttons.FirstOrDefault(button => button.buttonType == type);
    }

    public void UpdateDepartmentGroupButtons(DepartmentState currentState)
    {
        foreach (var deptButton in buttons)
        {
            if (deptButton.buttonType == DepartmentGroupMenuButtons.BEDS)
            {
                // Beds data applies only to cash-limiter rooms. The label and discharge cost are
                // refreshed before the state check decides the button's visibility.
                if (CanShowBedButton())
                {
                    initBedsButton();
                    deptButton.gameObject.SetActive(deptButton.statesToShowButton.Contains(currentState));
                }
                else
                {
                    deptButton.gameObject.SetActive(false);
                }
            }
            else if(deptButton.buttonType == DepartmentGroupMenuButtons.DISCHARGE)
            {
                // This branch only hides the button. It is shown only by ResetDischargeCost,
                // reached through SetBedsInfo from the beds refresh or from a patient-count event.
                if (!CanShowDischargeButton())
                {
                    deptButton.gameObject.SetActive(false);
                }
            }
            else if (deptButton.buttonType == DepartmentGroupMenuButtons.UPGRADE && !_selectedDepartmentLogic.CanUpgrade())
            {
                deptButton.gameObject.SetActive(false);
            }
            else
            {
                deptButton.gameObject.SetActive(deptButton.statesToShowButton.Contains(currentState));
            }
        }

        // This runs after all visibility is set, so onboarding deactivation takes priority.
        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
    }

    public void OnButtonClick(DepartmentGroupMenuButtons button)
    {
        // One analytics event is sent for every click. A type with no case below sends an empty
        // id.
        string analyticButton = string.Empty;

        switch (button)
        {
            case DepartmentGroupMenuButtons.INFO:
                ShowDepartmentInfoMenu();
                analyticButton = "CONT_004";
                break;
            case DepartmentGroupMenuButtons.CANCEL:
                _sceneController.CancelCurrentDepartmentProcess();
                analyticButton = "CONT_005";
                break;
            case DepartmentGroupMenuButtons.FINISH:
                _sceneController.FinishCurrentDepartmentProcess();
                analyticButton = "CONT_002";
                break;
            case DepartmentGroupMenuButtons.UPGRADE:
                ShowUpgradeDepartmentMenu();
                analyticButton = "CONT_003";
                break;
            case DepartmentGroupMenuButtons.BEDS:
                ShowDepartmentBedsMenu();
                analyticButton = "CONT_006";
                break;
            case DepartmentGroupMenuButtons.DISCHARGE:
                checkForDischargeFlow();
                analyticButton = "CONT_007";
                break;
        }

        Singleton<AnalyticsManager>.Instance.UiElement(analyticButton);
    }

    private void ShowDepartmentInfoMenu()
    {
        DepartmentInfoPopUpModel model = new DepartmentInfoPopUpModel();

        // Energy regenerator rooms open a different info popup scene than other rooms.
        if (_selectedDepartmentEntryData.DEPARTMENTLOGICTYPE == DepartmentLogicType.EnergyRegenerator) {
            model.popUpIndex = PopUpSceneIndex.RoomInfoRegenerator;
        } else {
            model.popUpIndex = PopUpSceneIndex.RoomInfo;
        }
        model.CurrentDepartmentData = _selectedDepartmentProfileData;
        model.CurrentDepartmentConfigData = _selectedDepartmentEntryData;
        model.CurrentDepartmentObjectLogic = _selectedDepartmentLogic;
        model.HospitalController = _sceneController;
        model.onCloseAction = () => { Singleton<AnalyticsManager>.Instance.UiElement("INPU_001"); };

        Singleton<PopUpManager>.Instance.ShowPopUp(model);
    }

    private void ShowDepartmentBedsMenu()
    {
        DepartmentBedsPopUpModel model = new DepartmentBedsPopUpModel();
        model.popUpIndex = PopUpSceneIndex.RoomBeds;
        model.CurrentDepartmentObjectLogic = _selectedDepartmentLogic;
        model.CurrentDepartmentConfigData = _selectedDepartmentEntryData;
        // This cast matches CanShowBedButton. The beds button is shown only for CashLimiter
        // departments.
        model.CurrentDepartmentLimiterLogic = (CashLimiterRoom)_selectedDepartmentLogic.RoomBehaviour;

        Singleton<PopUpManager>.Instance.ShowPopUp(model);
    }

    private void ShowUpgradeDepartmentMenu()
    {
        // If the scene does not allow upgrading, a warning popup appears instead. Its accept
        // button plays a sound and closes it.
        if (_sceneController.IsUpgradingAvailable())
        {
            UpgradeConfirmationPopUpModel model = new UpgradeConfirmationPopUpModel();
            model.popUpIndex = PopUpSceneIndex.UpgradeConfirmationPopUp;
            model.CurrentDepartmentObjectLogic = _selectedDepartmentLogic;
            model.CurrentDepartmentData = _selectedDepartmentProfileData;
            model.CurrentDepartmentConfigData = _selectedDepartmentEntryData;
            model.CurrentDepartmentContainer = _selectedDepartmentLogic.Container;
            model.SceneController = _sceneController;

            Singleton<PopUpManager>.Instance.ShowPopUp(model);
        }
        else
        {
            SmallPopUpModel warning = new SmallPopUpModel();
            warning.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
            warning.onAcceptAction = () =>
            {
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
            warning.buttonAcceptTextKey = c_messageConfirmKey;
            warning.titleTextKey = c_upgradeWarningTitleKey;
            warning.secondaryTitleKey = c_upgradeWarningSubTitle;
            warning.descriptionTextKey = c_upgradeWarningDesc;

            Singleton<PopUpManager>.Instance.ShowPopUp(warning);
        }
    }

    private void initBedsButton()
    {
        SetBedsInfo();
    }

    private bool CanShowBedButton()
    {
        return _selectedDepartmentEntryData.DEPARTMENTLOGICTYPE == DepartmentLogicType.CashLimiter;
    }

    /// <summary>
    /// This is called from the button refresh, from the room's patient-count event and from the
    /// cost calculator's end action. It does nothing without a cached room.
    /// </summary>
    public void SetBedsInfo()
    {
        if (_selectedCashLimiterBehavior == null)
        {
            return;
        }

        _bedsLabel.text = _selectedCashLimiterBehavior.GetPatientsInTreatment() + c_bedsSeparator + _selectedCashLimiterBehavior.GetCapacity();
        // Every beds refresh also re-checks the working cycle and restarts the discharge pricing.
        ResetDischargeCost();
    }

    private bool CanShowDischargeButton()
    {
        bool canShowDischarge = false;
        if (_selectedCashLimiterBehavior != null)
        {
            // A room with zero working cycle time left has nothing to rush, so there is no
            // discharge.
            canShowDischarge = _selectedCashLimiterBehavior.GetWorkingCycleTimeLeft() != TimeSpan.Zero;
        }

        return _selectedDepartmentEntryData.DEPARTMENTLOGICTYPE == DepartmentLogicType.CashLimiter && canShowDischarge;
    }

    private void ResetDischargeCost()
    {
        // The calculator gets the per-hour rush price plus the total and remaining cycle time. Its
        // callbacks are assigned, not added, so repeated calls do not stack.
        bool canShowDischargeButton = _selectedCashLimiterBehavior.GetWorkingCycleTimeLeft() != TimeSpan.Zero;
        if (canShowDischargeButton)
        {
            int rushPerHourCost;
            CurrencyTypes rushCostCurrency;
            Singleton<SlotManager>.Instance.getBundlePrice("RushBedPerHour", out rushPerHourCost, out rushCostCurrency);

            _dischargeCostCalculator.UpdateCostAction = UpdateDischargeCost;
            // When the calculator ends, SetBedsInfo runs again. Once time left reaches zero, that
            // second pass hides the button at index 5.
            _dischargeCostCalculator.EndAction = SetBedsInfo;
            _dischargeCostCalculator.Init(_selectedCashLimiterBehavior.GetWorkingCycleTime(), _selectedCashLimiterBehavior.GetWorkingCycleTimeLeft(), rushPerHourCost, rushCostCurrency);


            buttons[5].gameObject.SetActive(true);
        }
        else
        {
            buttons[5].gameObject.SetActive(false);
        }
    }

    private void UpdateDischargeCost(int newCost, CurrencyTypes costType)
    {
        this._dischargeCost = newCost;
        this._dischargeCostType = costType;

        _dischargeCostLabel.text = Constants.GetCultureLocalizedAmount(_dischargeCost);

        // Sprite 0 is used for hard currency and sprite 1 for every other currency, so the array
        // needs two entries. All cost images get the same sprite.
        Sprite currencySprite = _dischargeCostType == CurrencyTypes.HardCurrency ? _currencySprite[0] : _currencySprite[1];
        for(int i = 0; i < _costImage.Length; i++ )
        {
            _costImage[i].sprite = currencySprite;
        }
    }

    private void checkForDischargeFlow()
    {
        CurrencyTypes currentCurrency = CurrencyTypes.HardCurrency;
        int wallet = Singleton<SlotManager>.Instance.getCurrencyAmount(currentCurrency);
        // Compares the hard-currency balance with the current cost. For example, a balance of 40
        // against a cost of 50 opens the store instead.
        bool hasEnoughMoney = wallet >= _dischargeCost;

        if (hasEnoughMoney)
        {
            onDischargeNow();
        }
        else
        {
            onGoToShop();
        }
    }

    public void onDischargeNow()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<AnalyticsManager>.Instance.UiElement("BEPU_001");
        // Updates pause here, so the cost cannot change between the check and the charge.
        _dischargeCostCalculator.StopUpdating();
        onDischargeNowSuccess();
    }

    public void onDischargeNowSuccess()
    {
        // This re-checks the balance in the cost's own currency. On success it charges the player,
        // finishes the room's state and saves the profile. Otherwise the calculator resumes.
        if (Singleton<SlotManager>.Instance.getCurrencyAmount(_dischargeCostType) >= _dischargeCost)
        {
            Singleton<SlotManager>.Instance.removeCurrency(_dischargeCost, _dischargeCostType, PlayerDataUpdateReasons.Rush, _selectedDepartmentLogic.getDepartmentAnalyticEventName(), Constants.REASON_RUSH_DISCHARGE);
            _selectedCashLimiterBehavior.OnFinishedState(true);
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
        else
        {
            _dischargeCostCalculator.RestartUpdating();
        }
    }

    public void onGoToShop()
    {
        StoreSceneModel storeModel = new StoreSceneModel();
        // Opens the store on the currencies tab with its other tabs disabled. The scene is loaded
        // additively by a coroutine running on this component.
        storeModel.hospitalController = (HospitalMainViewController)Singleton<SceneTransitionManager>.Instance.CurrentSceneController;
        storeModel.storeInitTab = StoreTabsType.Currencies;
        storeModel.disableOtherTabs = true;
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, storeModel));
        Singleton<AnalyticsManager>.Instance.UiElement("BEPU_003");
    }
}
