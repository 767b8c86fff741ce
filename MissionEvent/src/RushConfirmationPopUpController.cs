/*
 * Shows a pop-up that lets the player spend currency to finish a department's construction or
 * upgrade early. Init links the model's accept action to OnDoRush. It then passes the total time,
 * remaining time and hourly rate to a ProportionalCostLogic, which reports the current cost and
 * countdown and closes the pop-up when it ends. Each cost report refreshes the labels, the
 * currency icons and which accept button is visible. Accepting spends the currency and invokes the
 * rush callback, or opens the store when the balance falls short.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;
using SelriNex.Unity.Helpers;

/// <summary>
/// DepartmentState picks the free-rush check in Init, while State picks the analytics reason in
/// OnDoRush; the two are read separately.
/// </summary>
public class RushConfirmationPopUpModel : PopUpModel
{
	public DepartmentState DepartmentState = DepartmentState.Max;
    public DepartmentType DepartmentType = DepartmentType.MAX;
	public int ValueForRushingPerHour = 0;
	public TimeSpan ProcessRemainingTime = TimeSpan.Zero;
	public CurrencyTypes ValueForRushingType;
    public float ProcessTotalTime;
    public DepartmentObjectLogic DepartmentObjectLogic;
    public System.Action OnDoRushAction;
    public int DepartmentIndex = -1;
    public DepartmentState State = DepartmentState.Max;
    public int DepartmentLevel = -1;
    public HospitalMainViewController sceneController = null;
}

public class RushConfirmationPopUpController : PopUpController
{
	[SerializeField]
	GameObject _notEnoughCurrencyButton = null;

	[SerializeField]
	Text _countDownTimer = null;

	[SerializeField]
	Text _rushProcessCostLabel = null;

    [SerializeField]
    Text _rushProcessCostLabelOnButton = null;

    [SerializeField]
	ProportionalCostLogic _rushProcessCostCalculator = null;

	[SerializeField,TermsPopup]
	string _rushProcessConfirmationAcceptText = null;

	[SerializeField,TermsPopup]
	string _notEnoughMoneyAcceptText = null;

	[SerializeField,TermsPopup]
	string _closePopUpButtonKey = null;

    [SerializeField]
    Image[] _costImage = null;

    [SerializeField]
    Sprite[] _currencySprite = null;

	RushConfirmationPopUpModel _popUpModel = null;
	int _rushProcessCost = 0;
	CurrencyTypes _rushProcessCostType;
	TimeSpan _timeRemaining;

    const string c_freeRushKey = "DepartmentMenus/PopUp_FreeOffer";
    bool _isFreeRush = false;

    [SerializeField]
	ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread = null;

	public override void Init (PopUpModel model)
	{
		// Accepting the pop-up runs OnDoRush, which chooses between paying and opening the store.
		model.onAcceptAction = OnDoRush;

		base.Init (model);

		_buttonTextLabels[0].text = ScriptLocalization.Get(_rushProcessConfirmationAcceptText);
		_buttonTextLabels[1].text = ScriptLocalization.Get(_closePopUpButtonKey);
		// At this point no cost has been reported yet, so this uses whatever _rushProcessCost and
		// _rushProcessCostType hold; UpdateRushCost calls it again with real values.
		UpdateButtons();

		_popUpModel = model as RushConfirmationPopUpModel;

        // A construction rush is free when the player's current main narrative mission matches the
        // one stored for this department type's first construction. For example, a WARD whose
        // stored Intvalue is 3, with MainNarrativeThread at 3, sets _isFreeRush. Department types
        // outside the switch keep Max and skip the lookup.
        if (_popUpModel.DepartmentState == DepartmentState.OnConstruction)
        {
            //Get First Construction FTUE event id
            GeneralDataEntriesId firstFreeConstMissionEvent = GeneralDataEntriesId.Max;

            switch (_popUpModel.DepartmentType)
            {
                case DepartmentType.OPERATING_ROOM:
                    firstFreeConstMissionEvent = GeneralDataEntriesId.OpRoomFreeConstructionMissionIdx;
                    break;
                case DepartmentType.WARD:
                    firstFreeConstMissionEvent = GeneralDataEntriesId.WardFreeConstructionMissionIdx;
                    break;
                case DepartmentType.EXAMINATION_ROOM:
                    firstFreeConstMissionEvent = GeneralDataEntriesId.ExamRoomFreeConstructionMissionIdx;
                    break;
            }

            GeneralDataData firstMissionData;
            if (firstFreeConstMissionEvent != GeneralDataEntriesId.Max &&
                DataManager.Instance.GeneralDataMap.TryGetValue(firstFreeConstMissionEvent, out firstMissionData))
            {
                int currentMissionIndex = ProfileManager.Instance.LocalProfileData.MainNarrativeThread;
                if (firstMissionData.Intvalue == currentMissionIndex)
                {
                    GameLog.Log("This rush is for free! DepartmentType: " + _popUpModel.DepartmentType.ToString() + ", MissionIdx: " + currentMissionIndex.ToString());
                    _isFreeRush = true;
                }
            }
        }

		// _isFreeRush is settled above this point, so every cost the calculator reports through
		// these callbacks already sees the free-rush decision.
		_rushProcessCostCalculator.UpdateCostAction = UpdateRushCost;
		_rushProcessCostCalculator.UpdateSecondsAction = UpdateProcessCountdown;
		_rushProcessCostCalculator.EndAction = PopUpManager.Instance.CloseCurrentPopUp;
		_rushProcessCostCalculator.Init(_popUpModel.ProcessTotalTime, _popUpModel.ProcessRemainingTime, _popUpModel.ValueForRushingPerHour, _popUpModel.ValueForRushingType);

		// Replaces any close action the caller set, so closing only sends this UI analytics event.
		model.onCloseAction = () => AnalyticsManager.Instance.UiElement("FIPU_001");

		OverrideButtonsConfigurationForFTUE();
	}
		
	/// <summary>
	/// Shows the accept button when the balance covers the cost, otherwise the not-enough-currency
	/// button. With a cost of 0, as in a free rush, any balance of 0 or more passes.
	/// </summary>
	void UpdateButtons()
	{
		var availableSlotCoins = SlotManager.Instance.getCurrencyAmount(_rushProcessCostType);
		var haveEnough = availableSlotCoins >= _rushProcessCost;
        
		_buttonObjects[0].gameObject.SetActive(haveEnough);

		_notEnoughCurrencyButton.SetActive(!haveEnough);
	}

	private void UpdateProcessCountdown(TimeSpan timeRemaining)
	{
		Constants.formatTimeAndSetText(_countDownTimer,timeRemaining, true);
		_timeRemaining = timeRemaining;
	}

	/// <summary>
	/// A free rush forces the stored cost to 0 and shows the localized free-offer text in both
	/// labels. The reported currency type is still recorded, so the icon and balance check follow
	/// it.
	/// </summary>
	private void UpdateRushCost(int newCost,CurrencyTypes costType)
	{
        if (_isFreeRush)
        {
            _rushProcessCost = 0;
            _rushProcessCostLabel.text = ScriptLocalization.Get(c_freeRushKey);
            _rushProcessCostLabelOnButton.text = ScriptLocalization.Get(c_freeRushKey);
        }

        else
        {
            _rushProcessCost = newCost;
            _rushProcessCostLabel.text = Constants.GetCultureLocalizedAmount(_rushProcessCost);
            _rushProcessCostLabelOnButton.text = Constants.GetCultureLocalizedAmount(_rushProcessCost);
        }

		_rushProcessCostType = costType;

        // Hard currency uses the first sprite and every other currency type uses the second.
        Sprite currencyImage = _rushProcessCostType == CurrencyTypes.HardCurrency ? _currencySprite[0] : _currencySprite[1];
        for (int i = 0; i < _costImage.Length; i++)
        {
			_costImage[i].sprite = currencyImage;
        }

		UpdateButtons();
	}

    /// <summary>
    /// The balance is checked again at accept time, because it may have changed since the buttons
    /// were last refreshed.
    /// </summary>
    private void OnDoRush()
    {
		var availableSlotCoins = SlotManager.Instance.getCurrencyAmount(_rushProcessCostType);

        if (availableSlotCoins >= _rushProcessCost)
        {
            // Stops the calculator before paying, so the cost and countdown no longer change after
            // the charge.
            _rushProcessCostCalculator.StopUpdating();
            AnalyticsManager.Instance.UiElement("FIPU_003");
            string reason = string.Empty;
            string reasonDetail = _popUpModel.DepartmentObjectLogic.getDepartmentAnalyticEventName();

            // An unexpected state logs an error and leaves the reason empty. The expansion-floor
            // check below overrides the reason whatever the state.
            switch (_popUpModel.State)
            {
                case DepartmentState.OnConstruction:
                    reason = Constants.REASON_DEPARTMENT_CONSTRUCTION;
                    break;
                case DepartmentState.Upgrading:
                    reason = Constants.REASON_DEPARTMENT_UPGRADE;
                    break;
                default:
                    GameLog.LogError("Wrong department state for rushing analytics state!!");
                    break;
            }

            if (_popUpModel.DepartmentType == DepartmentType.EXPANSION_FLOOR)
            {
                reason = Constants.REASON_HOSPITAL_EXPANSION;
            }

			// The currency is removed before the rush callback runs, and the profile is saved
			// after it, so the saved data includes both the payment and the rush.
			SlotManager.Instance.removeCurrency(_rushProcessCost, _rushProcessCostType, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.Rush, reasonDetail, reason);

			_popUpModel.OnDoRushAction.Invoke();
			ProfileManager.Instance.SaveProfile(true);
        }

		else
		{
			// When the balance is too low, this opens the store scene on its currencies tab only
			// and hands it the hospital controller.
			var newModel = new StoreSceneModel();
			newModel.hospitalController = _popUpModel.sceneController;
			newModel.storeInitTab = StoreTabsType.Currencies;
			newModel.disableOtherTabs = true;
			StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, newModel));
            AnalyticsManager.Instance.UiElement("FIPU_002");
		}
    }

	/// <summary>
	/// Calls TryToDeactivate on each configured element at the end of Init.
	/// </summary>
	private void OverrideButtonsConfigurationForFTUE()
	{
		for(int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
		{
			_gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
		}
	}
}
