/*
 * Shows a department's name, status and working figures in an information popup. Init colours the
 * name, then setInfoDescriptionForDepartment picks a view from the department's state. During
 * construction or upgrade, a countdown is shown. Otherwise it shows a status line from the last
 * diagnostic, plus per-type cycle details and staff boost figures. When the countdown ends,
 * OnPendingProcessFinished rebuilds the whole view, and Research departments also get their boost
 * fields filled. The construction, upgrade and work-cycle builders are virtual so derived popups
 * can replace them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class DepartmentInfoPopUpController : PopUpController
{

	#region Serialized Data
	[SerializeField] private Text _departmentName;
	/// <summary>
	/// Receives the final status line: the localized status format with the coloured description in
	/// {0}.
	/// </summary>
	[SerializeField] protected Text _departmentStatus;

	[SerializeField] private GameObject _activeInfoContainer;
	[SerializeField] private GameObject _extraInfoContainer;
	[SerializeField] private Text _extraInfoCurrentValue;
	[SerializeField] private Text _extraInfoTotalValue;

	[SerializeField] private Text _staffValue;

	[SerializeField] private GameObject _earningContainer;
	[SerializeField] private Text _earningTitle;
	[SerializeField] private Text _earningValue;

	[SerializeField] private GameObject _dischargingContainer;
	[SerializeField] private Text _dischargingValue;

	[SerializeField] private GameObject _attractingContainer;
	[SerializeField] private Text _attractingValue;

	/// <summary>
	/// Shown instead of _activeInfoContainer while the department is under construction or
	/// upgrading.
	/// </summary>
	[SerializeField] private GameObject _onPendingProcessInfoContainer;
	[SerializeField] private TimeLabelLogic _onPendingProcessTimerValue;

	[Header("Research Department Containers")]
	[SerializeField]
	private GameObject _boostTypeContainer;
	[SerializeField]
	private Text _boostTypeText;
	[SerializeField]
	private GameObject _boostPercentage;
	[SerializeField]
	private Text _boostPercentageText;
	[SerializeField]
	private GameObject _boostTimeRemaining;
	[SerializeField]
	private TimeLabelLogic _boostTimeRemainingText;

	[Header("Boost Rewards Configuration")]
	[SerializeField] protected StaffBoostHUDHandler _earningsBoostReward;
	/// <summary>
	/// Each handler gets the total bonus percent, rounded to two decimals.
	/// </summary>
	[SerializeField] protected StaffBoostHUDHandler[] _cycleTimeBoostReward;

	#endregion

	#region Private Data
	protected DepartmentInfoPopUpModel _popUpModel;

	private const string c_infoTitleKey				= "DepartmentInfo/Info_Menu_Title";
	private const string c_infoDescBasicKey			= "DepartmentInfo/Info_Menu_Desc_Basic";
	private const string c_infoAcceptButtonKey		= "General/Message_Confirm";
	private const string c_deptStatusBasicKey		= "DepartmentInfo/Info_Menu_Status_Desc";

	private const string c_constructionStatusKey	= "DepartmentInfo/Construction_status";
	private const string c_upgradeStatusKey			= "DepartmentInfo/Upgrade_status";

	private const string c_workStatusOKKey				= "DepartmentInfo/Work_status_OK";
	private const string c_workStatusStaffKey			= "DepartmentInfo/Work_status_Staff";
	private const string c_workStatusPatientsKey		= "DepartmentInfo/Work_status_Patients";
	private const string c_workStatusBedsKey			= "DepartmentInfo/Work_status_Beds";
	private const string c_workStatusFullKey			= "DepartmentInfo/Work_status_Full";

	private const string c_earningStatusKey			    = "DepartmentInfo/Info_Menu_Desc_Earnings";
	private const string c_progressPatientsKey			= "DepartmentInfo/Info_Menu_Desc_Patients";
	private const string c_progressEarningsKey			= "DepartmentInfo/Info_Menu_Desc_Earning_Pool";
	private const string c_workStatusStaffEnergyKey		= "DepartmentInfo/Work_status_Staff_Energy";

	private const string c_workStatusOnGoingResearch = "ResearchDepartment/OnGoingResearch_Status";
	private const string c_workStatusIdleResearch = "ResearchDepartment/Idle_Status";

    #endregion

    #region Base Class

    public override void Init(PopUpModel model)
	{
		popUpIndex = model.popUpIndex;
        _popUpModel = model as DepartmentInfoPopUpModel;
        DepartmentLogicType departmentLogicType = _popUpModel.CurrentDepartmentConfigData.DEPARTMENTLOGICTYPE;

		_titleText.text			= ScriptLocalization.Get(c_infoTitleKey);
		string departmentVariableText = Constants.GetColorForDepartmentVariableInfo(departmentLogicType);
		_departmentName.text	= departmentVariableText + ScriptLocalization.Get(_popUpModel.CurrentDepartmentConfigData.Namelocalizedkey) + "</color>";
		setInfoDescriptionForDepartment(departmentLogicType);

		_buttonTextLabels[0].text	= ScriptLocalization.Get(c_infoAcceptButtonKey);
		_onAcceptAction				= OnButtonAccept;
		// Taken unchanged from the model.
		_onCloseAction				= model.onCloseAction;
	}
	#endregion

	#region ResearchDepartment usual screen logic

	/// <summary>
	/// Turns off every child of the active info container, then enables the three boost fields. If
	/// a boost is running, its name, multiplier and countdown fill those fields; if none is
	/// running, all three read "-". If the room behaviour is not a ResearchDepartmentRoom, the
	/// labels keep whatever text they already had.
	/// </summary>
	private void setInfoForResearchDepartmentType()
	{
		int childCount = _activeInfoContainer.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = _activeInfoContainer.transform.GetChild(i);
			child.gameObject.SetActive(false);
		}

		_boostPercentage.SetActive(true);
		_boostTimeRemaining.SetActive(true);
		_boostTypeContainer.SetActive(true);

		ResearchDepartmentRoom researchDepartmentinfo = _popUpModel.CurrentDepartmentObjectLogic.RoomBehaviour as ResearchDepartmentRoom;
		if (researchDepartmentinfo != null)
		{
			if (researchDepartmentinfo.IsAnyBoostActive())
			{
				var boostStatusActive = researchDepartmentinfo.CurrentBoost;
				_boostTypeText.text = ScriptLocalization.Get(boostStatusActive.boostData.Name);
				// The 0% format multiplies by 100 and rounds, so a multiplier of 0.25 shows as
				// 25%.
				_boostPercentageText.text = string.Format("{0:0%}", boostStatusActive.localEffectMultiplier);

				// The last two arguments are null here, whereas the pending-process timer passes
				// OnPendingProcessFinished.
				_boostTimeRemainingText.Init(boostStatusActive.startTimeDt, boostStatusActive.endTime, null, null);
			}
			else
			{
				_boostTimeRemainingText.TextLabel.text = _boostPercentageText.text = _boostTypeText.text = "-";
			}
		}
	}
    #endregion

    #region Internal Logic

    private void setInfoDescriptionForDepartment(DepartmentLogicType departmentLogicType)
	{
		string departmentVariableText = Constants.GetColorForDepartmentVariableInfo(departmentLogicType );
		string description			= string.Empty;

		bool showOnPendingStatus = false;

		// Construction and upgrade both switch to the countdown layout; any other state shows the
		// working layout.
		if (_popUpModel.CurrentDepartmentObjectLogic.State == DepartmentState.OnConstruction)
		{
			showOnPendingStatus = true;
			description = setOnConstructionDescription();
		}
		else if (_popUpModel.CurrentDepartmentObjectLogic.State == DepartmentState.Upgrading)
		{
			showOnPendingStatus = true;
			description = setOnUpgradeDescription();
		}
		else
		{
			var establishedWarning = _popUpModel.CurrentDepartmentObjectLogic.GetLastDiagnosticWarning();
			// A stored warning of Max is not shown; the current diagnostic status is used instead,
			// and a status of Max then maps to the OK text.
			if (establishedWarning != RoomDiagnosticWarning.Max)
			{
				description = getDepartmentWorkStatus(establishedWarning, departmentLogicType);
			}
			else
			{
				var currentStatus = _popUpModel.CurrentDepartmentObjectLogic.GetLastDiagnosticStatus();
				description = getDepartmentWorkStatus(currentStatus, departmentLogicType);
			}

            // Staff, cycle and boost fields are filled only for departments that are not under
            // construction or upgrading.
            setWorkCycleDescription(departmentLogicType, description, departmentVariableText);
		}

		// The coloured prefix, the status text and </color> together become the {0} of the status
		// format.
		description = departmentVariableText + description + "</color>";
		_departmentStatus.text = string.Format(ScriptLocalization.Get(c_deptStatusBasicKey), description);
        _activeInfoContainer.SetActive(!showOnPendingStatus);
        _onPendingProcessInfoContainer.SetActive(showOnPendingStatus);

		// Runs after the containers are toggled, whatever the department's state.
		if (departmentLogicType == DepartmentLogicType.Research)
		{
			setInfoForResearchDepartmentType();
		}
    }

	protected virtual string setOnConstructionDescription()
	{
		string constructionDescription = ScriptLocalization.Get(c_constructionStatusKey);
		// Start times are stored as Windows file times in UTC.
		DateTime constructionStartTime = DateTime.FromFileTimeUtc(_popUpModel.CurrentDepartmentData.ConstructionStartTime);
		// The owned count is reduced by one and clamped to the last delay. With three delays, five
		// owned rooms use index 2, and one owned room uses index 0.
		int ownedRoomAmount = ProfileManager.Instance.LocalProfileData.GetOwnedRoomAmount(_popUpModel.CurrentDepartmentConfigData.DEPARTMENTTYPE, 0) - 1;
		float[] constructionTimes = _popUpModel.CurrentDepartmentConfigData.Buildingdelay;
		int usedIndex = ownedRoomAmount >= constructionTimes.Length ? constructionTimes.Length - 1 : ownedRoomAmount;
		DateTime constructionEndTime = constructionStartTime.AddSeconds(constructionTimes[usedIndex]);
		// When the countdown ends, OnPendingProcessFinished rebuilds the view for the department's
		// state at that moment.
		_onPendingProcessTimerValue.Init(constructionStartTime, constructionEndTime, null, OnPendingProcessFinished);
		return constructionDescription;
	}

    protected virtual string setOnUpgradeDescription()
    {
        string upgradeDescription = ScriptLocalization.Get(c_upgradeStatusKey);
        DateTime upgradeStartTime = DateTime.FromFileTimeUtc(_popUpModel.CurrentDepartmentData.UpgradeStartTime);
        // The delay depends on the config entry and the department's current level.
        float upgradeDelay = DepartmentObjectLogic.getUpgradeDelay(_popUpModel.CurrentDepartmentConfigData, _popUpModel.CurrentDepartmentData.Level);
        DateTime upgradeEndTime = upgradeStartTime.AddSeconds(upgradeDelay);
        _onPendingProcessTimerValue.Init(upgradeStartTime, upgradeEndTime, null, OnPendingProcessFinished);
        return upgradeDescription;
	}

	protected virtual void setWorkCycleDescription(DepartmentLogicType departmentLogicType, string departmentCurrentStatus, string colorCode)
	{
		// Shows how many staff entries the department holds.
		_staffValue.text = _popUpModel.CurrentDepartmentData.StaffData.Count.ToString();

		// The cycle length arrives in seconds and is formatted into whichever container the
		// department type uses.
		TimeSpan cycleTime = TimeSpan.FromSeconds(_popUpModel.CurrentDepartmentObjectLogic.GetWorkingCycleTime());
		bool showAttracting				= false;
		bool showDischarging			= false;
		bool showEarning				= false;
		bool showExtraProgressDesc		= false;

		// Only the matching containers are turned on below; types without a case here, such as
		// Research, hide all four.
		switch (departmentLogicType)
		{
			case DepartmentLogicType.PatientGenerator:
				showAttracting	= true;
				Constants.formatTimeAndSetText(_attractingValue, cycleTime, false);
				showExtraProgressDesc		= true;
				_extraInfoCurrentValue.text = ScriptLocalization.Get(c_progressPatientsKey);
				// Shown as current/total, for example 3/10, with culture formatting on both
				// numbers.
				_extraInfoTotalValue.text	= Constants.GetCultureLocalizedAmount(_popUpModel.CurrentDepartmentObjectLogic.GetCurrentResourceGenerated()) + "/" + Constants.GetCultureLocalizedAmount(_popUpModel.CurrentDepartmentObjectLogic.GetTotalResourceCapacity());
				break;
			case DepartmentLogicType.CashLimiter:
				showDischarging = true;
				Constants.formatTimeAndSetText(_dischargingValue, cycleTime, false);
				break;
			case DepartmentLogicType.CashGenerator:
            case DepartmentLogicType.SecondaryCashGenerator:
				showEarning = true;
				// The generated cash amount is wrapped in the department colour before it goes
				// into the earnings text.
				string departmentVariableText = colorCode + Constants.GetCultureLocalizedAmount(_popUpModel.CurrentDepartmentObjectLogic.GetCashGenerated()) + "</color>";
				_earningTitle.text = string.Format(ScriptLocalization.Get(c_earningStatusKey), departmentVariableText);

                Constants.formatTimeAndSetText(_earningValue, cycleTime, false);
                showExtraProgressDesc = true;
                _extraInfoCurrentValue.text = ScriptLocalization.Get(c_progressEarningsKey);
                _extraInfoTotalValue.text = Constants.GetCultureLocalizedAmount(_popUpModel.CurrentDepartmentObjectLogic.GetCurrentResourceGenerated()) + "/" + Constants.GetCultureLocalizedAmount(_popUpModel.CurrentDepartmentObjectLogic.GetTotalResourceCapacity());
                break;
		}

		_attractingContainer.SetActive(showAttracting);
		_dischargingContainer.SetActive(showDischarging);
		_earningContainer.SetActive(showEarning);
		_extraInfoContainer.SetActive(showExtraProgressDesc);

		_earningsBoostReward.set(_popUpModel.CurrentDepartmentObjectLogic.CurrentStaffSkillBonusFactor);
		for (int i = 0; i < _cycleTimeBoostReward.Length; i++)
		{
			// Both values are the same on every pass. Rounding turns 0.1234 into 0.12, and the
			// highlight shows when the applied factor differs, for example 0.1 applied against
			// 0.12 total.
			float currentReceivingBoost = _popUpModel.CurrentDepartmentObjectLogic.CurrentStaffEmpathyBonusFactor;
			float totalBonusPercent = (float)Math.Round(_popUpModel.CurrentDepartmentObjectLogic.RoomBehaviour.GetTotalBonusPercent, 2);

			_cycleTimeBoostReward[i].set(totalBonusPercent);
			_cycleTimeBoostReward[i].ShowExtraBoostHighlightContainer(!Mathf.Approximately(currentReceivingBoost, totalBonusPercent));
		}
    }

	private void OnPendingProcessFinished()
	{
		setInfoDescriptionForDepartment(_popUpModel.CurrentDepartmentConfigData.DEPARTMENTLOGICTYPE);
	}

	/// <summary>
	/// Maps the warning to a localization key. Capacity reads as full for a PatientGenerator and as
	/// beds for other types, and Max reads as OK. Warnings without a case, such as None, leave the
	/// key empty. Research departments ignore the warning and show ongoing or idle, depending on
	/// whether the global boost indicator manager reports any active boost.
	/// </summary>
	private string getDepartmentWorkStatus(RoomDiagnosticWarning currentWarning, DepartmentLogicType departmentLogicType)
	{
		string roomStatusKey = string.Empty;
		switch (currentWarning)
		{
			case RoomDiagnosticWarning.StaffEfficiency:
				roomStatusKey = c_workStatusStaffKey;
				break;
			case RoomDiagnosticWarning.StaffEnergy:
				roomStatusKey = c_workStatusStaffEnergyKey;
				break;
			case RoomDiagnosticWarning.Capacity:
				if (departmentLogicType == DepartmentLogicType.PatientGenerator)
				{
					roomStatusKey = c_workStatusFullKey;
				}
				else
				{
					roomStatusKey = c_workStatusBedsKey;
				}
				break;
			case RoomDiagnosticWarning.Function:
				roomStatusKey = c_workStatusPatientsKey;
			break;
			case RoomDiagnosticWarning.Max:
				roomStatusKey = c_workStatusOKKey;
				break;
		}

		if (departmentLogicType == DepartmentLogicType.Research)
		{
			roomStatusKey = Singleton<BoostIndicatorManager>.Instance.IsAnyBoostActive ? c_workStatusOnGoingResearch : c_workStatusIdleResearch;
			return ScriptLocalization.Get(roomStatusKey);
		}

		return ScriptLocalization.Get(roomStatusKey);
	}
	#endregion

	#region Public API
	/// <summary>
	/// Plays the accept sound and closes the popup; it is set as the accept action in Init.
	/// </summary>
	private void OnButtonAccept()
	{
		AudioManager.Instance.PlaySFX(AudioEventsType.ButtonAccept_D);
		PopUpManager.Instance.CloseCurrentPopUp();
	}
	#endregion
}
