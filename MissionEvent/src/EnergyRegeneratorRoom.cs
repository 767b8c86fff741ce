/*
 * Regenerates the energy of staff assigned to this room, advancing each staff member's profile
 * regeneration against the current time. Two parallel lists hold the assigned staff and whether
 * each one was last seen at full energy. Whenever staff join or leave, the room levels up, staff
 * train or a boost starts or ends, the room finds the member with the longest time left until
 * full. It works out when that member's cycle began, then restarts the room's work cycle and saved
 * start time from it. Update polls every frame and restarts regeneration for anyone whose energy
 * drops below full.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnergyRegeneratorRoom : RoomBehaviourBase {
	private EnergyRegeneratorEntriesData _behaviourLogic;
	/// <summary>
	/// Stays -1 until Init finds this room's entry in the EnergyRegenerator data.
	/// </summary>
	private float _energyRegeneratedPerCycle = -1f;
	private float _lapseInSecsForEnergyRegeneration = -1f;
	private List<ProfileStaffData> _assignedStaff = new List<ProfileStaffData>();
	/// <summary>
	/// Indexed in step with _assignedStaff; every add and remove touches both lists so index i
	/// refers to the same staff member.
	/// </summary>
	private List<bool> _staffWasFull = new List<bool>();
	/// <summary>
	/// Start of the cycle of the staff member with the longest remaining time; saved as a file time
	/// in onRestartWorkingState.
	/// </summary>
	private DateTime _cycleStartTimeForBestStaff = DateTime.UtcNow;
	/// <summary>
	/// -1 when no staff is assigned or none has been chosen yet.
	/// </summary>
	private int _bestStaffSlotForCycle = -1;

	public override void Init(DepartmentObjectLogic roomLogic, DepartmentDataEntriesData roomData, float efficiency, int currentLevel, DepartmentUiConfig uiConfig) {
		base.Init(roomLogic, roomData, efficiency, currentLevel, uiConfig);

		if (_roomData.DEPARTMENTLOGICTYPE != DepartmentLogicType.EnergyRegenerator) {
			GameLog.LogError("Trying to set a wrong logic for EnergyRegenerator!! Room type: " + _roomData.DEPARTMENTTYPE);
			return;
		}

		DataManager data_manager = Singleton<DataManager>.Instance;
		if (data_manager.EnergyRegeneratorDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic)) {
			// Stafflapsesecs is indexed by level minus one, so level 1 reads the first entry.
			_lapseInSecsForEnergyRegeneration = _behaviourLogic.Stafflapsesecs[currentLevel - 1];
			// The energy restored per cycle is the room logic's energy consumption value.
			_energyRegeneratedPerCycle = _roomLogic.getEnergyConsumption();
			GameLog.Log("Initializing room " + _behaviourLogic.Entryid + ", " + BaseRoomLapseInSecs + ", energyRegenerated " + _energyRegeneratedPerCycle);
		} else {
			//Room behaviour data not found!
			GameLog.LogError("LogicId " + _roomData.Logicentryid + " doesn't exist in EnergyRegenerator data!!");
			return;
		}

		if (_roomProfileData != null && _roomProfileData.StaffData.Count > 0) {
			ProfileManager profile_manager = Singleton<ProfileManager>.Instance;
			int c = _roomProfileData.StaffData.Count;
			for (int i = 0; i < c; i++) {
				ProfileStaffData profile_staff_data = profile_manager.LocalProfileData.GetStaffProfileDataByID(_roomProfileData.StaffData[i]);
				_assignedStaff.Add(profile_staff_data);
				_staffWasFull.Add(profile_staff_data.isAtFullEnergy());
				// Only staff whose regeneration has already started are caught up to the current
				// time here.
				if (profile_staff_data.EnergyRegenerationStartTime > 0) {
					profile_staff_data.checkForEnergyRegenerationUpdate(Singleton<TimeManager>.Instance.CurrentTime, getFinalLapseInSecsForEnergyRegeneration(), _energyRegeneratedPerCycle);
				}
			}

			checkForNewBaseRoomLapseTime();
			onRestartWorkingState();
		}
	}

	/// <summary>
	/// Picks the staff with the most seconds until full and back-dates the cycle start: with a full
	/// regeneration of 600s and 200s remaining, the start is now minus 400s.
	/// </summary>
	private void checkForNewBaseRoomLapseTime() {
		//Get Best lapse time for start time
		int c = _roomProfileData.StaffData.Count;
		// With no staff the lapse and slot are cleared and the current cycle is left untouched.
		if (c == 0) {
			BaseRoomLapseInSecs = -1f;
			_bestStaffSlotForCycle = -1;
			return;
		}

		BaseRoomLapseInSecs = -1f;
		_bestStaffSlotForCycle = -1;
		float longest_remaining_time = -1f;
		for (int i = 0; i < c; i++) {
			float staff_remaining_time = _assignedStaff[i].getSecondsUntilFullEnergyRegeneration(getFinalLapseInSecsForEnergyRegeneration(), _energyRegeneratedPerCycle);
			// The comparison is strict, so on a tie the earliest slot wins; a remaining time of 0
			// still beats the initial -1.
			if (staff_remaining_time > longest_remaining_time) {
				longest_remaining_time = staff_remaining_time;
				BaseRoomLapseInSecs = _assignedStaff[i].getSecondsForFullEnergyRegeneration(getFinalLapseInSecsForEnergyRegeneration(), _energyRegeneratedPerCycle);
				_cycleStartTimeForBestStaff = Singleton<TimeManager>.Instance.CurrentTime - TimeSpan.FromSeconds(BaseRoomLapseInSecs - staff_remaining_time);
				_bestStaffSlotForCycle = i;
			}
		}
		InitializeCycle(_cycleStartTimeForBestStaff);
		SetGenerationCycle(BaseRoomLapseInSecs);

	}

	public override void UpdateEfficiency(float e, int currentLevel) {
		// Any positive efficiency is raised to a full 100; zero or negative values pass through
		// unchanged.
		if (e > 0f) {
			e = 100f;
		}
		base.UpdateEfficiency(e, currentLevel);
	}

	protected override void applyStaffStatsBonusToCycle() {
		//do nothing cycle is specific to each staff bonus
	}

	protected override void updateEnergyNotificationState(ProfileStaffData profileStaffData, int slotInRoom) {
		if (profileStaffData.isAtFullEnergy()) {
			_uiConfig.efficiencyLogic.ShowStaffEnergyNotification(slotInRoom);
		} else {
			_uiConfig.efficiencyLogic.HideStaffEnergyNotification(slotInRoom);
		}
	}

	public override void onStaffAdded(ProfileStaffData staffAdded, int slotInRoom) {
		// A staff member already in the room is logged and ignored, so the parallel lists never
		// hold duplicates.
		if (_assignedStaff.Contains(staffAdded)) {
			GameLog.EnergyLog("[Energy Regenerator room] onStaffAdded() error! Trying to add a staff that was already in the room.");
			return;
		}

		base.onStaffAdded(staffAdded, slotInRoom);

		_assignedStaff.Add(staffAdded);
		_staffWasFull.Add(staffAdded.isAtFullEnergy());
		// Regeneration is started before the recompute so the newcomer's remaining time is counted
		// in the choice.
		Singleton<ProfileManager>.Instance.LocalProfileData.startStaffEnergyRegeneration(staffAdded, Singleton<TimeManager>.Instance.CurrentTime, _onFastSimulation);
		checkForNewBaseRoomLapseTime();
		onRestartWorkingState();
		if (BaseRoomLapseInSecs > 0f) {
			UpdateWorkCycleHUDState(true);
		} else {
			UpdateWorkCycleHUDState(false);
		}
	}

	private void onRestartWorkingState() {
		// Persists the best staff's cycle start, or -1 when there is no positive lapse, saves the
		// Working state and marks save data dirty; OnWorkingState then sets the HUD.
		_roomIsWorking = false;
		if (BaseRoomLapseInSecs > 0f) {
			Singleton<ProfileManager>.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, _cycleStartTimeForBestStaff.ToFileTimeUtc(), _onFastSimulation);
		} else {
			Singleton<ProfileManager>.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, -1, _onFastSimulation);
		}
		Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int)RoomBaseState.Working, _onFastSimulation);
		_saveDataChanged = true;
		OnWorkingState();
	}

	public override void onStaffRemoved(ProfileStaffData staffRemoved) {
		if (!_assignedStaff.Contains(staffRemoved)) {
			GameLog.EnergyLog("[Energy Regenerator room] onStaffRemoved() error! Trying to remove a staff that wasn't already in the room.");
			return;
		}

		// The flag is removed by index before the staff entry, because IndexOf can no longer find
		// the staff once it is removed.
		_staffWasFull.RemoveAt(_assignedStaff.IndexOf(staffRemoved));
		_assignedStaff.Remove(staffRemoved);
		checkForNewBaseRoomLapseTime();
		onRestartWorkingState();
		if (BaseRoomLapseInSecs > 0f) {
			UpdateWorkCycleHUDState(true);
		} else {
			_roomIsWorking = false;
			UpdateWorkCycleHUDState(false);
		}
	}

	private void Update() {
		if (_upgrading) {
			return;
		}

		int c = _assignedStaff.Count;
		if (c == 0) {
			return;
		}
		int staff_with_full_energy = 0;
		for (int i = 0; i < c; i++) {
			ProfileStaffData profile_staff_data = _assignedStaff[i];
			if (profile_staff_data.isAtFullEnergy()) {
				staff_with_full_energy++;
				// The count only reaches c when every staff member is full, so the cycle HUD is
				// hidden only in that case.
				if (staff_with_full_energy == c) {
					UpdateWorkCycleHUDState(false);
				}
				_staffWasFull[i] = true;
			} else {
				// A drop from full to not full restarts that member's regeneration and recomputes
				// the best cycle.
				if (_staffWasFull[i]) {
					_staffWasFull[i] = false;
					Singleton<ProfileManager>.Instance.LocalProfileData.startStaffEnergyRegeneration(profile_staff_data, Singleton<TimeManager>.Instance.CurrentTime, _onFastSimulation);
					checkForNewBaseRoomLapseTime();
					onRestartWorkingState();
					if (BaseRoomLapseInSecs > 0f) {
						UpdateWorkCycleHUDState(true);
					} else {
						UpdateWorkCycleHUDState(false);
					}
				}
				// Advances this member's energy to the current time with the boosted lapse.
				profile_staff_data.checkForEnergyRegenerationUpdate(Singleton<TimeManager>.Instance.CurrentTime, getFinalLapseInSecsForEnergyRegeneration(), _energyRegeneratedPerCycle);
			}
			checkForEnergyNotifications(profile_staff_data, i);
		}
	}

	public override void OnFinishedState(bool rushed = false) {
		_saveDataChanged = true;
	}

	public override void OnFinishConstructionOrUpgradeEvent(int currentLevel) {
		base.OnFinishConstructionOrUpgradeEvent(currentLevel);

		DataManager data_manager = Singleton<DataManager>.Instance;
		// Reloads the lapse for the new level and restarts every assigned member's regeneration
		// from now.
		if (data_manager.EnergyRegeneratorDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic)) {
			_lapseInSecsForEnergyRegeneration = _behaviourLogic.Stafflapsesecs[currentLevel - 1];
		}

		ProfileManager profile_manager = Singleton<ProfileManager>.Instance;
		int count = _roomProfileData.StaffData.Count;
		for (int i = 0; i < count; i++) {
			ProfileStaffData profile_staff_data = profile_manager.LocalProfileData.GetStaffProfileDataByID(_roomProfileData.StaffData[i]);
			profile_manager.LocalProfileData.startStaffEnergyRegeneration(profile_staff_data, Singleton<TimeManager>.Instance.CurrentTime, _onFastSimulation);
		}
		checkForNewBaseRoomLapseTime();
		onRestartWorkingState();
		if (BaseRoomLapseInSecs > 0f) {
			UpdateWorkCycleHUDState(true);
		} else {
			UpdateWorkCycleHUDState(false);
		}
	}

	public override void OnWorkingState() {
		base.OnWorkingState();
		if (BaseRoomLapseInSecs > 0f) {
			UpdateWorkCycleHUDState(true);
		} else {
			UpdateWorkCycleHUDState(false);
		}
	}

	public override void OnBlockedState(RoomDiagnosticWarning warningType) {
		// A blocked room clears its saved cycle start time to -1.
		Singleton<ProfileManager>.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, -1, _onFastSimulation);
		_saveDataChanged = true;
	}

	private void UpdateWorkCycleHUDState(bool show) {
		// Skips SetActive when the group already has the requested state.
		if (_uiConfig.roomUiCycleGroup.activeSelf == show) {
			return;
		}
		_uiConfig.roomUiCycleGroup.SetActive(show);
	}

	public override float GetWorkingCycleTime() {
		// Reports the boosted per-staff lapse rather than the base room lapse.
		return getFinalLapseInSecsForEnergyRegeneration();
	}

	public override int GetCurrentResourceGenerated() {
		// The per-cycle energy is truncated to an int.
		return (int)_energyRegeneratedPerCycle;
	}

	public DateTime getCycleEndTime() {
		return _cycleEndTime;
	}

	public int getBestStaffSlotForCycle() {
		return _bestStaffSlotForCycle;
	}

	public override void onStaffTrain() {
		checkForNewBaseRoomLapseTime();
		onRestartWorkingState();
		if (BaseRoomLapseInSecs > 0f) {
			UpdateWorkCycleHUDState(true);
		} else {
			UpdateWorkCycleHUDState(false);
		}
	}

	//============== Game Boosts ==========================
	protected override void OnGameBoostStartHandler(GameBoostStatus gameBoostStatus) {
		base.OnGameBoostStartHandler(gameBoostStatus);
		GameBoostType game_boost_type = gameBoostStatus.boostData.GAMEBOOSTTYPE;
		if (game_boost_type == GameBoostType.BreakRoomEnergyRegen) {
			// The boost scales the lapse by one minus its effect: a 0.25 effect on a multiplier of
			// 1 gives 0.75, turning a 40s lapse into 30s.
			_generationCycleInSecsMultiplier *= 1f - gameBoostStatus.localEffectMultiplier;
			if (_assignedStaff.Count > 0) {
				checkForNewBaseRoomLapseTime();
				onRestartWorkingState();
			}
		}
	}

	protected override void OnGameBoostEndHandler(GameBoostStatus gameBoostStatus) {
		base.OnGameBoostEndHandler(gameBoostStatus);
		GameBoostType game_boost_type = gameBoostStatus.boostData.GAMEBOOSTTYPE;
		if (game_boost_type == GameBoostType.BreakRoomEnergyRegen) {
			// Dividing by the same factor restores the multiplier that was in place before the
			// boost.
			_generationCycleInSecsMultiplier /= 1f - gameBoostStatus.localEffectMultiplier;
			if (_assignedStaff.Count > 0) {
				checkForNewBaseRoomLapseTime();
				onRestartWorkingState();
			}
		}
	}

	protected override float getFinalGenerationCycleInSecs() {
		// Returned unscaled; the boost multiplier reaches the staff lapse only through
		// getFinalLapseInSecsForEnergyRegeneration.
		return _generationCycleInSecs;
	}

	private float getFinalLapseInSecsForEnergyRegeneration() {
		// Every regeneration check and recompute uses this product, so boosts take effect on the
		// next call.
		return _lapseInSecsForEnergyRegeneration * _generationCycleInSecsMultiplier;
	}
}
