/*
 * Shows a department's bed capacity, beds in use, time until the next discharge, and a price to
 * finish the current cycle at once. Init fills the labels and subscribes SetBedsInfo to the
 * department's patient-count event. SetBedsInfo then restarts the ProportionalCostLogic, whose
 * callbacks send the changing cost, the countdown and the end of the cycle back into this
 * controller. A purchase runs from OnDischargeNow into OnDischargeNowSuccess, with
 * _waitingForTransaction blocking repeated taps. The close button, the shop button, and a forced
 * close outside a purchase each remove the event subscription.
 */
using I2.Loc;
using SelriNex.Unity.Helpers.PlayerData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class DepartmentBedsPopUpController : PopUpController
{
	#region Serialized Data
	/// <summary>
	/// Shown in place of the buy button when the balance is below _dischargeCost; while a cycle
	/// runs, UpdateButtons keeps exactly one of the two active.
	/// </summary>
	[SerializeField] private GameObject _notEnoughCurrencyButton;
	[SerializeField] private Text _capacityLabel;
	[SerializeField] private Text _usedBedsLabel;
	[SerializeField] private Text _nextDischargeTimer;

	[SerializeField] private Text _dischargeCostLabel;
	[SerializeField] private Text _dischargeButtonCost;
	/// <summary>
	/// Produces the rush price over time; its three callbacks are wired in ResetDischargeCost and
	/// cleared in OnDestroy.
	/// </summary>
	[SerializeField] private ProportionalCostLogic _dischargeCostCalculator;

	[SerializeField] [TermsPopup] private string _dischargeConfirmationAcceptText;
	[SerializeField] [TermsPopup] private string _closePopUpButtonKey;

	/// <summary>
	/// Every image here gets the same currency sprite in UpdateDischargeCost.
	/// </summary>
	[SerializeField]
	private Image[] _costImage;
	[SerializeField] private Sprite[] _currencySprite;

    #endregion

    #region Private Data

    private DepartmentBedsPopUpModel _popUpModel;
	private const string c_titleKey = "DepartmentInfo/Beds_Menu_Title";

	/// <summary>
	/// Last price reported by the calculator; it stays 0 until the first UpdateCostAction call.
	/// </summary>
	private int _dischargeCost;
	private CurrencyTypes _dischargeCostType;

	/// <summary>
	/// Set while a purchase is being processed; it makes OnDischargeNow ignore further calls and
	/// makes OnForcedClose return true.
	/// </summary>
	private bool _waitingForTransaction;

    #endregion

    #region Base Class

    public override void Init(PopUpModel model)
	{
		popUpIndex = model.popUpIndex;
		// The model must be a DepartmentBedsPopUpModel: otherwise the as-cast gives null and the
		// next member access throws.
		_popUpModel = model as DepartmentBedsPopUpModel;
		_titleText.text = ScriptLocalization.Get(c_titleKey);
		SetBedsInfo();
		// Shows the time left immediately; later updates arrive through the calculator's seconds
		// callback.
		UpdateNextDischargeTime(_popUpModel.CurrentDepartmentLimiterLogic.GetWorkingCycleTimeLeft());
		// Label 0 belongs to the accept button, which triggers OnDischargeNow; label 1 belongs to
		// the decline button, which closes the popup.
		_buttonTextLabels[0].text = ScriptLocalization.Get(_dischargeConfirmationAcceptText);
		_buttonTextLabels[1].text = ScriptLocalization.Get(_closePopUpButtonKey);
		_onAcceptAction = OnDischargeNow;
		_onDeclineAction = OnClosePopUpButton;
        // Each change in patient count re-runs SetBedsInfo, which also restarts the cost
        // calculator; DoClosePopUp and OnForcedClose remove this handler.
        _popUpModel.CurrentDepartmentLimiterLogic.OnPatientAmountUpdated += SetBedsInfo;
    }
    #endregion

    #region Private API
    /// <summary>
    /// Shows the buy button when the player can afford the cost, and the "not enough currency"
    /// button otherwise. The check reads the balance of the discharge cost's currency type.
    /// </summary>
    private void UpdateButtons()
    {
		int hardCurrencyAmount = SlotManager.Instance.getCurrencyAmount(_dischargeCostType);
		// An equal balance counts as enough: with a cost of 12 and a balance of 12, the buy button
		// shows.
		bool buyWithHard =  hardCurrencyAmount >= _dischargeCost;

		_buttonObjects[0].gameObject.SetActive(buyWithHard);
		_notEnoughCurrencyButton.SetActive(!buyWithHard);
    }
	#endregion

	#region Public API
    public void OnClosePopUpButton()
    {
		AudioManager.Instance.PlaySFX(AudioEventsType.ButtonAccept_D);
		AnalyticsManager.Instance.UiElement("BEPU_002");
        DoClosePopUp();
    }

    private void DoClosePopUp()
    {
        // The handler is removed before closing, so the department's patient-count event no longer
        // updates this popup's labels.
        _popUpModel.CurrentDepartmentLimiterLogic.OnPatientAmountUpdated -= SetBedsInfo;
        PopUpManager.Instance.CloseCurrentPopUp();
    }

    public void OnDischargeNow()
	{
		// A second tap while a purchase is pending is ignored.
		if (_waitingForTransaction)
		{
			return;
		}

		_waitingForTransaction = true;
		AudioManager.Instance.PlaySFX(AudioEventsType.ButtonAccept_D);
		AnalyticsManager.Instance.UiElement("BEPU_001");
		// Stops the calculator's updates before the balance check and charge that follow.
		_dischargeCostCalculator.StopUpdating();
		OnDischargeNowSuccess();
	}
	public void OnDischargeNowSuccess()
	{
		// The balance is checked again here; if it falls short, the flag is cleared and the
		// calculator resumes, leaving the popup open as it was.
		if (SlotManager.Instance.getCurrencyAmount(_dischargeCostType) >= _dischargeCost)
		{
			SlotManager.Instance.removeCurrency(_dischargeCost, _dischargeCostType,
				PlayerDataUpdateReasons.Rush, _popUpModel.CurrentDepartmentObjectLogic.getDepartmentAnalyticEventName(),
				Constants.REASON_RUSH_DISCHARGE);
			// Reached only after the charge is made; the flag is cleared and the profile is saved
			// right after.
			_popUpModel.CurrentDepartmentLimiterLogic.OnFinishedState(true);
			_waitingForTransaction = false;
			ProfileManager.Instance.SaveProfile(true);
		}
		else
		{
			_waitingForTransaction = false;
			_dischargeCostCalculator.RestartUpdating();
		}
	}
	public void OnGoToShop()
	{
		AudioManager.Instance.PlaySFX(AudioEventsType.ButtonAccept_D);
		StoreSceneModel sModel = new StoreSceneModel();
		// The cast throws if the current scene controller is not a HospitalMainViewController.
		sModel.hospitalController = (HospitalMainViewController)SceneTransitionManager.Instance.CurrentSceneController;
		sModel.storeInitTab = StoreTabsType.Currencies;
		// The store opens on the currencies tab with the other tabs disabled.
		sModel.disableOtherTabs = true;
		// Coming back from the store shows a popup again with this same model.
		sModel.OnBackTransitionAction = ()=> {
			PopUpManager.Instance.ShowPopUp(_popUpModel);
		};
		StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, sModel, false));

		// Closing here also drops the patient-count subscription before the store scene loads.
		DoClosePopUp();
		AnalyticsManager.Instance.UiElement("BEPU_003");
	}
	#endregion

	#region Internal Logic

	private void UpdateNextDischargeTime(TimeSpan timeLeftUntilDischarge)
	{
		Constants.formatTimeAndSetText(_nextDischargeTimer, timeLeftUntilDischarge, true);
	}

	/// <summary>
	/// Runs from Init, from the patient-count event and from the calculator's EndAction, so the
	/// labels and the price are rebuilt whenever patients change or a cycle ends.
	/// </summary>
	private void SetBedsInfo()
	{
		_capacityLabel.text = _popUpModel.CurrentDepartmentLimiterLogic.GetCapacity().ToString();
		_usedBedsLabel.text = _popUpModel.CurrentDepartmentLimiterLogic.GetPatientsInTreatment().ToString();
		ResetDischargeCost();
	}

	private void ResetDischargeCost()
	{
		// A zero time left means no cycle is running, so there is nothing to rush.
		bool isWorking = _popUpModel.CurrentDepartmentLimiterLogic.GetWorkingCycleTimeLeft() != TimeSpan.Zero;
		if (isWorking)
		{
			int rushCost;
			CurrencyTypes rushCostType;
			// Per-hour price and currency from the bundle table; they are passed to the calculator
			// together with the full and remaining cycle time.
			SlotManager.Instance.getBundlePrice("RushBedPerHour", out rushCost, out rushCostType);

			// Plain assignment, not +=, so each rerun replaces the callbacks instead of stacking
			// them.
			_dischargeCostCalculator.UpdateCostAction = UpdateDischargeCost;
			_dischargeCostCalculator.UpdateSecondsAction = UpdateNextDischargeTime;
			_dischargeCostCalculator.EndAction = SetBedsInfo;
			_dischargeCostCalculator.Init(_popUpModel.CurrentDepartmentLimiterLogic.GetWorkingCycleTime(),
				_popUpModel.CurrentDepartmentLimiterLogic.GetWorkingCycleTimeLeft(), rushCost, rushCostType);
			UpdateButtons();
		}
		else
		{
			// Idle department: the timer reads zero, and the buy button, the cost label group and
			// the not-enough button are all hidden.
			UpdateNextDischargeTime(TimeSpan.Zero);
			_buttonObjects[0].gameObject.SetActive(false);
			_dischargeCostLabel.transform.parent.gameObject.SetActive(false);
			_notEnoughCurrencyButton.SetActive(false);
		}
	}
	private void UpdateDischargeCost(int newCost,CurrencyTypes costType)
	{
		_dischargeCost = newCost;
		_dischargeCostType = costType;

		_dischargeButtonCost.text = Constants.GetCultureLocalizedAmount(_dischargeCost);
		_dischargeCostLabel.text = Constants.GetCultureLocalizedAmount(_dischargeCost);

		// Any currency type other than HardCurrency uses the second sprite.
		Sprite costSprite = _dischargeCostType == CurrencyTypes.HardCurrency ? _currencySprite[0] : _currencySprite[1];
		for (int i = 0; i < _costImage.Length; i++)
		{
			_costImage[i].sprite = costSprite;
		}

		// Affordability is checked again each time the price changes.
		UpdateButtons();
	}
    #endregion

    void OnDestroy()
	{
		// Clears the callbacks so the calculator cannot call into this destroyed controller.
		_dischargeCostCalculator.UpdateCostAction = null;
		_dischargeCostCalculator.UpdateSecondsAction = null;
		_dischargeCostCalculator.EndAction = null;
	}

    public override bool OnForcedClose()
    {
        // While a purchase is pending, this returns true and keeps the subscription; otherwise it
        // removes the handler and returns false.
        if (_waitingForTransaction)
        {
            return true;
        }

        _popUpModel.CurrentDepartmentLimiterLogic.OnPatientAmountUpdated -= SetBedsInfo;
        return false;
    }
}
