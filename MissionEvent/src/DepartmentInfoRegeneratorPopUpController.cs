/*
 * Fills a regenerator room's info pop-up with one row per staff slot: name, energy as
 * "current/maximum", and a countdown to full energy, then keeps those rows current each frame.
 * setWorkCycleDescription looks up each assigned staff id in the local profile, keeps the
 * profile/entry pairs in _staffAssignedToDept, and fills the first rows from them. It fills the
 * remaining rows as empty slots or locked slots, depending on how many slots the room's level
 * allows. Update walks the same first _totalStaffAssigned rows, so it relies on
 * setWorkCycleDescription having run first. The construction and upgrade descriptions hide the
 * energy and time column titles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DepartmentInfoRegeneratorPopUpController : DepartmentInfoPopUpController
{
	[Header("Regenerator room specific info")]
	[SerializeField]
	private GameObject _energyTitle;

	[SerializeField]
	private GameObject _timeRemainingTitle;

	/// <summary>
	/// The row lists are parallel: index i in each list is the same slot row, so every list needs
	/// at least as many entries as _staffName, whose count sets how many rows are walked.
	/// </summary>
	[SerializeField]
	private List<Text> _staffName = new List<Text>();

	[SerializeField]
	private List<Text> _staffEnergy = new List<Text>();

	[SerializeField]
	private List<Text> _staffTimeRemaining = new List<Text>();

	[SerializeField]
	private List<TimeLabelLogic> _staffTimeRemainingLogic = new List<TimeLabelLogic>();

	[SerializeField]
	private List<StaffSlotController> _staffSlotController = new List<StaffSlotController>();

	/// <summary>
	/// Profile data paired with static entry data, in the order of the department's StaffData ids;
	/// Update reads the keys by the same row index.
	/// </summary>
	private List<KeyValuePair<ProfileStaffData, StaffDataEntriesData>> _staffAssignedToDept = new List<KeyValuePair<ProfileStaffData, StaffDataEntriesData>>();

	/// <summary>
	/// Count of staff ids in the department's StaffData when the work cycle description was built;
	/// it bounds the filled rows here and the loop in Update.
	/// </summary>
	private int _totalStaffAssigned;

	private const string c_upgradeStaffWarning = "StaffInfo/PopUp_Staffing_UpgradeWarning";

	private const string c_regenerationReadyLabel = "DepartmentInfo/Info_Menu_Label_Restore_Ready";

	private const string c_energySeparator = "/";

	private const string c_emptyTimeRemaining = "-";

	protected override void setWorkCycleDescription(DepartmentLogicType departmentLogicType, string departmentCurrentStatus, string colorCode)
	{
		// For this room the generic status label gives way to the time-remaining column.
		_departmentStatus.gameObject.SetActive(false);
		_timeRemainingTitle.gameObject.SetActive(true);
		_totalStaffAssigned = _popUpModel.CurrentDepartmentData.StaffData.Count;
		int staffId = 0;
		for (int i = 0; i < _totalStaffAssigned; i++)
		{
			staffId = _popUpModel.CurrentDepartmentData.StaffData[i];
			KeyValuePair<ProfileStaffData, StaffDataEntriesData> item = new KeyValuePair<ProfileStaffData, StaffDataEntriesData>(Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId), Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffDataById(staffId));
			_staffAssignedToDept.Add(item);
		}
		if (_totalStaffAssigned > 0)
		{
			// Cycle time and resource amount are read once and passed to every staff member's
			// regeneration estimate.
			float secondsRemaining = 0f;
			float currentWorkingCycleTime = _popUpModel.CurrentDepartmentObjectLogic.GetWorkingCycleTime();
			int currentResourceGenerated_Or_Cured = _popUpModel.CurrentDepartmentObjectLogic.GetCurrentResourceGenerated();
			ProfileStaffData profileStaffData = null;
			StaffDataEntriesData staffDataEntriesData = null;
			for (int j = 0; j < _totalStaffAssigned; j++)
			{
				profileStaffData = _staffAssignedToDept[j].Key;
				staffDataEntriesData = _staffAssignedToDept[j].Value;
				_staffName[j].text = I2.Loc.ScriptLocalization.Get(staffDataEntriesData.Namelocalizedkey);
				_staffSlotController[j].initForSelection(j, staffDataEntriesData.STAFFCATEGORY, TrainingItemTypes.Max, hasCollision: false, profileStaffData, _popUpModel.HospitalController, null, filterStaffOnTask: true, null, StaffSlotController.OccupiedSlotClickType.ContextualMenu, useEditModeEnergyHUD: false, descendingStaffSortOnTray: true, forTray: false);
				// Both values are rounded up, so 12.3 of 50.0 shows as "13/50".
				_staffEnergy[j].text = Mathf.Ceil(profileStaffData.EnergyCurrentFloat) + c_energySeparator + Mathf.Ceil(profileStaffData.EnergyMaximumFloat);
				// The slot card's own energy text is hidden because the row label above already
				// shows it.
				_staffSlotController[j].GetComponentInChildren<StaffInfoCard>().EnergyTextValue.gameObject.SetActive(false);
				// A member at full energy gets the ready label, and continue skips the countdown
				// setup.
				if (profileStaffData.isAtFullEnergy())
				{
					_staffTimeRemaining[j].text = I2.Loc.ScriptLocalization.Get(c_regenerationReadyLabel);
					continue;
				}
				EnergyRegeneratorRoom energyRegeneratorRoom = _popUpModel.CurrentDepartmentObjectLogic.RoomBehaviour as EnergyRegeneratorRoom;
				secondsRemaining = profileStaffData.getSecondsUntilFullEnergyRegeneration(currentWorkingCycleTime, currentResourceGenerated_Or_Cured);
				DateTime currentTime = Singleton<TimeManager>.Instance.CurrentTime;
				DateTime finalSessionTime = DateTime.MinValue;
				// The slot returned by getBestStaffSlotForCycle counts down to the room's cycle
				// end. Others count from now by their estimate, e.g. 90 seconds at 10:00:00 ends
				// at 10:01:30.
				if (j == energyRegeneratorRoom.getBestStaffSlotForCycle())
				{
					finalSessionTime = energyRegeneratorRoom.getCycleEndTime();
				}
				else
				{
					finalSessionTime = currentTime.AddSeconds(secondsRemaining);
				}
				_staffTimeRemainingLogic[j].Init(currentTime, finalSessionTime, null, null, false);
			}
			_energyTitle.SetActive(true);
		}
		else
		{
			_energyTitle.SetActive(false);
		}
		int count = _staffName.Count;
		int staffSlots = DepartmentObjectLogic.getStaffSlots(_popUpModel.CurrentDepartmentConfigData, _popUpModel.CurrentDepartmentData.Level);
		// Rows past the assigned staff: those below the level's slot count become empty,
		// selectable slots; the rest are locked with the upgrade warning. E.g. 2 assigned, 3
		// slots, 4 rows: row 2 is empty, row 3 locked.
		for (int k = _totalStaffAssigned; k < count; k++)
		{
			if (k < staffSlots)
			{
				_staffName[k].gameObject.SetActive(false);
				_staffSlotController[k].initForSelection(k, StaffCategory.NONE, TrainingItemTypes.Max, hasCollision: false, null, _popUpModel.HospitalController, null, filterStaffOnTask: true, null, StaffSlotController.OccupiedSlotClickType.ContextualMenu, useEditModeEnergyHUD: false, descendingStaffSortOnTray: true, forTray: false);
			}
			else
			{
				_staffName[k].text = I2.Loc.ScriptLocalization.Get(c_upgradeStaffWarning);
				_staffSlotController[k].initLocked();
			}
			_staffEnergy[k].gameObject.SetActive(false);
			// Unfilled rows show "-" instead of a time.
			_staffTimeRemaining[k].text = c_emptyTimeRemaining;
		}
		for (int l = 0; l < _cycleTimeBoostReward.Length; l++)
		{
			// The bonus is rounded to two decimals, and the extra highlight shows only when it is
			// above zero.
			float totalBonusPercent = (float)Math.Round(_popUpModel.CurrentDepartmentObjectLogic.RoomBehaviour.GetTotalBonusPercent, 2);
			_cycleTimeBoostReward[l].set(totalBonusPercent);
			_cycleTimeBoostReward[l].ShowExtraBoostHighlightContainer(totalBonusPercent > 0f);
		}
	}

	protected override string setOnConstructionDescription()
	{
		HideWorkCycleLabels();
		return base.setOnConstructionDescription();
	}

	protected override string setOnUpgradeDescription()
	{
		HideWorkCycleLabels();
		return base.setOnUpgradeDescription();
	}

	private void HideWorkCycleLabels()
	{
		_energyTitle.gameObject.SetActive(false);
		_timeRemainingTitle.gameObject.SetActive(false);
	}

	/// <summary>
	/// Refreshes only rows with an assigned member. When SetEnergyInfo reports true, the energy
	/// text is rewritten, and a member who has reached full energy switches to the ready label.
	/// </summary>
	protected override void Update()
	{
		ProfileStaffData profileStaffData = null;
		for (int i = 0; i < _totalStaffAssigned; i++)
		{
			profileStaffData = _staffAssignedToDept[i].Key;
			if (_staffSlotController[i].GetStaffInfoCard().SetEnergyInfo(fromRecruitmentScreen: false))
			{
				_staffEnergy[i].text = Mathf.Ceil(profileStaffData.EnergyCurrentFloat) + c_energySeparator + Mathf.Ceil(profileStaffData.EnergyMaximumFloat);
				if (profileStaffData.isAtFullEnergy())
				{
					_staffTimeRemaining[i].text = I2.Loc.ScriptLocalization.Get(c_regenerationReadyLabel);
				}
			}
		}
	}
}
