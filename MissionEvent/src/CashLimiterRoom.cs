/*
 * Runs a ward room that holds patients in a limited number of beds and discharges one patient each
 * time the base cycle timer finishes. tryAddPacient admits a patient while the room is neither
 * being built nor upgraded and has a free bed; it saves the count and starts the working state.
 * OnFinishedState frees a bed in the scene's flow manager, saves the lower count and starts
 * another cycle while patients remain and staff energy allows, otherwise returning to Waiting. The
 * patient count is saved in the profile's InternalNumber and the working or waiting state in
 * SpecialState. Upgrades take the room's beds out of the ward and add them back at the new
 * capacity.
 */
using System;
using SelriNex.Unity.Helpers.CloudStorageHelpers;
using SelriNex.Unity.Helpers.PlayerData;
using UnityEngine;

public class CashLimiterRoom : RoomBehaviourBase
{
    CashLimiterEntriesData _behaviourLogic;
    /// <summary>
    /// Bed capacity for the current level, read from Bedsamount.
    /// </summary>
    int _bedsAmount;
    /// <summary>
    /// Patients in beds, from 0 up to _bedsAmount; saved as the profile's InternalNumber.
    /// </summary>
    int _patientsInTreatment;
    /// <summary>
    /// Set by every admission or discharge so that onFastSimulationEnd rebuilds the patient visuals
    /// once, instead of after each change.
    /// </summary>
    bool _afterSimulationChangedPatients;

    /// <summary>
    /// Invoked after each admission and each discharge so listeners can refresh counts.
    /// </summary>
    public Action OnPatientAmountUpdated;

    public override void Init(DepartmentObjectLogic roomLogic, DepartmentDataEntriesData roomData, float efficiency,
        int currentLevel, DepartmentUiConfig uiConfig)
    {
        base.Init(roomLogic, roomData, efficiency, currentLevel, uiConfig);

        if (_roomData.DEPARTMENTLOGICTYPE != DepartmentLogicType.CashLimiter)
        {
            GameLog.LogError("Trying to set a wrong logic for CashLimiter!! Room type: " +
                             _roomData.DEPARTMENTTYPE);
            return;
        }

        if (DataManager.Instance.CashLimiterDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic))
        {
            BaseRoomLapseInSecs = _behaviourLogic.Patientlapsesecs[currentLevel - 1];
            _bedsAmount = _behaviourLogic.Bedsamount[currentLevel - 1];

            GameLog.Log("Initializing room " + _behaviourLogic.Entryid + ", " + BaseRoomLapseInSecs +
                        ", bedsAmount " + _bedsAmount);
        }
        else
        {
            GameLog.LogError("LogicId " + _roomData.Logicentryid + " doesn't exist in  CashLimiter data!!");
            return;
        }

        calculateCycle(currentLevel);

        if (_roomProfileData != null)
        {
            _patientsInTreatment = _roomProfileData.InternalNumber;
            // With no patients, the cycle timer UI is hidden.
            if (_patientsInTreatment == 0)
                _uiConfig.cycleTimeText.transform.parent.gameObject.SetActive(false);
        }

        // A full room shows the Capacity icon when the room logic allows it.
        if (_patientsInTreatment == _bedsAmount && _roomLogic.CanShowIconForStatus(RoomDiagnosticWarning.Capacity))
            _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Capacity);

        // A room saved while working resumes its cycle on load.
        if (_roomProfileData != null && _roomProfileData.SpecialState == (int) RoomBaseState.Working)
            OnWorkingState();

        _roomLogic.PopulationLogicHandler.ShowAllCurrentPatients(_patientsInTreatment);
    }

    public override bool OnCheckBlockCondition()
    {
        if (_patientsInTreatment == _bedsAmount && _roomLogic.CanShowIconForStatus(RoomDiagnosticWarning.Capacity))
            _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Capacity);

        // While a cycle is running the room is never blocked.
        if (_roomProfileData.SpecialState == (int) RoomBaseState.Working) return false;

        // Patients waiting without a running cycle switch the saved state to Working and report no
        // block; only an empty room is marked Waiting, has its start time cleared and returns
        // true.
        if (_patientsInTreatment > 0)
        {
            ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData,
                (int) RoomBaseState.Working, _onFastSimulation);
            _saveDataChanged = true;
            return false;
        }

        _roomIsWorking = false;
        ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData,
            (int) RoomBaseState.Waiting, _onFastSimulation);
        ProfileManager.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, -1,
            _onFastSimulation);

        _saveDataChanged = true;
        return true;
    }

    public override void OnFinishedState(bool rushed = false)
    {
        base.OnFinishedState(rushed);
        // Each finished cycle discharges exactly one patient.
        onEndCycle();

        // A finished cycle with no patients logs an error and stops, so the count never goes below
        // zero.
        if (_patientsInTreatment == 0)
        {
            GameLog.LogError(
                "_patientsInTreatment is zero! Check which method is trying to remove an extra patient from beds!");
            return;
        }

        _roomLogic.Container.GridLogic.SceneController.FlowManager.RemoveOccupiedBedFromFlow();
        if (!_onFastSimulation)
            _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdateBeds(rushed);

        _patientsInTreatment--;
        ProfileManager.Instance.LocalProfileData.SaveInternalValue(_roomProfileData, _patientsInTreatment,
            _onFastSimulation);
        ProfileManager.Instance.LocalProfileData.AddDischargedPatient();

        if (_patientsInTreatment > 0)
        {
            // The next patient's cycle is stamped with _currentTime and reinitialised from the
            // saved start time. Without staff energy, the room is only marked blocked.
            if (HasEnoughStaffEnergyForWorkingState())
            {
                ProfileManager.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData,
                    _currentTime.ToFileTimeUtc(), _onFastSimulation);
                ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData,
                    (int) RoomBaseState.Working, _onFastSimulation);
                _saveDataChanged = true;
                InitializeCycle(DateTime.FromFileTimeUtc(_roomProfileData.WorkingStartTime));
                _uiConfig.cycleTimeText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                OnBlockedState(RoomDiagnosticWarning.StaffEnergy);
            }
        }
        else
        {
            _uiConfig.cycleTimeText.transform.parent.gameObject.SetActive(false);
            _roomIsWorking = false;
            ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData,
                (int) RoomBaseState.Waiting, _onFastSimulation);
            ProfileManager.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, -1,
                _onFastSimulation);
            _saveDataChanged = true;
        }

        if (OnPatientAmountUpdated != null)
            OnPatientAmountUpdated();

        _roomLogic.PopulationLogicHandler.OnPatientRemoved(_patientsInTreatment);
        _afterSimulationChangedPatients = true;

        // The icon is first reset with Max; Capacity is shown again only if the room is still
        // full.
        _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Max);

        if (_patientsInTreatment == _bedsAmount && _roomLogic.CanShowIconForStatus(RoomDiagnosticWarning.Capacity))
            _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Capacity);
    }

    public override void OnStartUpgradeEvent()
    {
        // While the room upgrades, its patients and beds are taken out of the ward counts in the
        // flow manager.
        _roomLogic.Container.GridLogic.SceneController.FlowManager.RemoveBedsFromWard(_patientsInTreatment,
            _bedsAmount);
        if (!_onFastSimulation)
            _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdateBeds(false);

        base.OnStartUpgradeEvent();
    }

    public override void OnFinishConstructionOrUpgradeEvent(int currentLevel)
    {
        base.OnFinishConstructionOrUpgradeEvent(currentLevel);

        if (DataManager.Instance.CashLimiterDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic))
        {
            BaseRoomLapseInSecs = _behaviourLogic.Patientlapsesecs[currentLevel - 1];
            _bedsAmount = _behaviourLogic.Bedsamount[currentLevel - 1];
        }
        else
        {
            GameLog.LogError("LogicId " + _roomData.Logicentryid + " doesn't exist in  CashLimiter data!!");
            return;
        }

        calculateCycle(currentLevel);

        // Once done, the beds are added back at the new level's capacity, with the same patient
        // count.
        _roomLogic.Container.GridLogic.SceneController.FlowManager.AddBedsToWard(_patientsInTreatment,
            _bedsAmount);

        if (!_onFastSimulation)
            _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdateBeds(false);

        if (_patientsInTreatment == _bedsAmount && _roomLogic.CanShowIconForStatus(RoomDiagnosticWarning.Capacity))
            _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Capacity);
    }

    /// <summary>
    /// Admits one patient if the room is not under construction or upgrade (both start times
    /// negative) and has a free bed; returns false otherwise and after any null check fails. For
    /// example, with 3 beds and 2 patients an admission raises the count to 3 and shows the
    /// Capacity icon.
    /// </summary>
    public bool tryAddPacient()
    {
        if (_roomLogic == null || _roomLogic.ProfileDepartmentData == null)
        {
            GameLog.LogError("Unable to add patient because _roomLogic or ProfileDepartmentData is null");
            return false;
        }

        if (ProfileManager.Instance == null || ProfileManager.Instance.LocalProfileData == null)
        {
            GameLog.LogError("Unable to add patient: ProfileManager.Instance or ProfileManager.Instance.LocalProfileData is null");
            return false;
        }

        if (_roomLogic.ProfileDepartmentData.ConstructionStartTime < 0 && 
            _roomLogic.ProfileDepartmentData.UpgradeStartTime < 0 && 
            _patientsInTreatment < _bedsAmount)
        {
            _patientsInTreatment++;
            ProfileManager.Instance.LocalProfileData.SaveInternalValue(_roomProfileData, _patientsInTreatment,
                _onFastSimulation);
            _saveDataChanged = true;

            // Every admission calls OnWorkingState, even when a cycle is already running.
            OnWorkingState();

            if (OnPatientAmountUpdated != null)
                OnPatientAmountUpdated();

            if (_patientsInTreatment == _bedsAmount && _roomLogic.CanShowIconForStatus(RoomDiagnosticWarning.Capacity))
                _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Capacity);
            else
                _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Max);

            if (_roomLogic.PopulationLogicHandler != null)
            {
                _roomLogic.PopulationLogicHandler.OnPatientAdded(_patientsInTreatment);
            }
            else
            {
                GameLog.LogWarning("Unable to notify event [OnPatientAdded] because PopulationLogicHandler is null");
            }

            _afterSimulationChangedPatients = true;

            if (_uiConfig != null && _uiConfig.cycleTimeText != null)
            {
                _uiConfig.cycleTimeText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                GameLog.LogWarning("Unable to update _uiConfig.cycleTimeText because _uiConfig is null or _uiConfig.cycleTimeText is null");
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Estimates the seconds before this room has freed all its beds. A running cycle adds its
    /// remaining time, and each other patient adds one full cycle. For example, a 60-second cycle,
    /// 20 seconds left and 3 patients while working gives 60 + 20 + 2 × 60 = 200. An efficiency of
    /// -1 starts the sum at 10,000,000 instead of one cycle.
    /// </summary>
    public override int valueForPriority()
    {
        var cashLimiterPriorityValue = 0f;

        if (_roomCurrentEfficiency == -1f)
            cashLimiterPriorityValue = 10000000.0f;
        else
            cashLimiterPriorityValue = CycleLeftTimeSecs;

        if (_roomIsWorking)
            cashLimiterPriorityValue += (float) _cycleLeftTime.TotalSeconds;

        if (_patientsInTreatment > 0)
            cashLimiterPriorityValue += (_patientsInTreatment - (_roomIsWorking ? 1 : 0)) *
                                        CycleLeftTimeSecs;

        return (int) cashLimiterPriorityValue;
    }

    public int GetPatientsInTreatment()
    {
        return _patientsInTreatment;
    }

    public int GetCapacity()
    {
        return _bedsAmount;
    }

    public override void OnStatusClick()
    {
        base.OnStatusClick();
        // The beds popup opens only when no diagnostic warning is showing.
        if (_roomLogic.GetLastDiagnosticStatus() == RoomDiagnosticWarning.Blank)
        {
            var popUpData = new DepartmentBedsPopUpModel();
            popUpData.popUpIndex = PopUpSceneIndex.RoomBeds;
            popUpData.CurrentDepartmentObjectLogic = _roomLogic;
            popUpData.CurrentDepartmentConfigData = _roomData;
            popUpData.CurrentDepartmentLimiterLogic = (CashLimiterRoom) _roomLogic.RoomBehaviour;
            Singleton<PopUpManager>.Instance.ShowPopUp(popUpData);
        }
    }

    protected override void onFastSimulationEnd()
    {
        base.onFastSimulationEnd();
        // Hides all patients and then shows the current count, so the scene matches changes made
        // during fast simulation.
        if (_afterSimulationChangedPatients)
        {
            _afterSimulationChangedPatients = false;
            _roomLogic.PopulationLogicHandler.ToggleAllPatients(false);
            _roomLogic.PopulationLogicHandler.ShowAllCurrentPatients(_patientsInTreatment);
        }
    }

    protected override void OnGameBoostStartHandler(GameBoostStatus gameBoostStatus)
    {
        base.OnGameBoostStartHandler(gameBoostStatus);

        // A Beds boost shortens the cycle. For example, an effect of 0.25 multiplies the
        // multiplier by 0.75.
        if (gameBoostStatus.boostData.GAMEBOOSTTYPE == GameBoostType.Beds)
            _generationCycleInSecsMultiplier *= (1 - gameBoostStatus.localEffectMultiplier);
    }

    protected override void OnGameBoostEndHandler(GameBoostStatus gameBoostStatus)
    {
        base.OnGameBoostEndHandler(gameBoostStatus);

        // Dividing by the same factor when the boost ends restores the multiplier it had before.
        if (gameBoostStatus.boostData.GAMEBOOSTTYPE == GameBoostType.Beds)
            _generationCycleInSecsMultiplier /= (1 - gameBoostStatus.localEffectMultiplier);
    }
}
