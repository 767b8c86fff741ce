/*
 * Runs a room that earns soft currency in timed cycles, using a four-state machine that is saved
 * in the player profile. Init reads the per-level cycle length and accumulation cap from the cash
 * generator data table, then restores the saved state and cycle count. When the base timer
 * finishes, OnFinishedState moves to EndCycle and OnCheckBlockCondition banks one cycle. It then
 * restarts, stops at WaitForCash once the cap is reached, or falls back to StartCycle when staff
 * energy is short. OnCollectClick pays out, resets the count and restarts a stopped generator.
 * Subclasses decide when cycles may start or end through four protected hooks.
 */
using SelriNex.Unity.Helpers.CloudStorageHelpers;
using SelriNex.Unity.Helpers.PlayerData;
using UnityEngine;

public class CashGeneratorRoomBase : RoomBehaviourBase
{
    /// <summary>
    /// Finished cycles not yet collected; saved as the profile's InternalNumber and restored from
    /// it in Init.
    /// </summary>
    protected int _acumulatedCashCycles;
    /// <summary>
    /// Stays -1 until Init finds this room's entry in the cash generator data.
    /// </summary>
    protected int _cashGeneratedPerCycle = -1;
    protected CashGeneratorEntriesData _behaviourLogic;
    /// <summary>
    /// Caps how many finished cycles can pile up before the room stops in WaitForCash; read per
    /// level from Accumulationcycles.
    /// </summary>
    protected int _maxAccumulatedCashCycles = 1;
    /// <summary>
    /// Saved as the profile's SpecialState each time it changes, so a reload resumes the same step
    /// of the cycle.
    /// </summary>
    protected CashGeneratorState _state;

    public override void Init(DepartmentObjectLogic roomLogic, DepartmentDataEntriesData roomData, float efficiency,
        int currentLevel, DepartmentUiConfig uiConfig)
    {
        base.Init(roomLogic, roomData, efficiency, currentLevel, uiConfig);

        // Both primary and secondary cash generator rooms share this logic; any other type logs an
        // error and skips the rest of Init.
        if (_roomData.DEPARTMENTLOGICTYPE != DepartmentLogicType.CashGenerator
            && _roomData.DEPARTMENTLOGICTYPE != DepartmentLogicType.SecondaryCashGenerator)
        {
            GameLog.LogError("Trying to set a wrong logic for PatientGenerator!! Room type: " +
                             _roomData.DEPARTMENTTYPE);
            return;
        }

        if (DataManager.Instance.CashGeneratorDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic))
        {
            // currentLevel is 1-based, so level 1 reads index 0 of each per-level array.
            BaseRoomLapseInSecs = _behaviourLogic.Patientlapsesecs[currentLevel - 1];
            // A single value for every level, unlike cycle length and the accumulation cap.
            _cashGeneratedPerCycle = _behaviourLogic.Cashgenerated;
            _maxAccumulatedCashCycles = _behaviourLogic.Accumulationcycles[currentLevel - 1];

            GameLog.Log("Initializing room " + _behaviourLogic.Entryid + ", " + BaseRoomLapseInSecs +
                        ", cashGenerated " + _cashGeneratedPerCycle);
        }
        else
        {
            GameLog.LogError("LogicId " + _roomData.Logicentryid + " doesn't exist in CashGenerator data!!");
            return;
        }

        calculateCycle(currentLevel);

        if (_roomProfileData != null)
        {
            // Restores the state and cycle count saved by SaveSpecialState and SaveInternalValue.
            _state = (CashGeneratorState) _roomProfileData.SpecialState;
            _acumulatedCashCycles = _roomProfileData.InternalNumber;
        }

        // If cash is waiting, the collect button is shown again, passing whether a cycle is still
        // running with time left.
        if (_acumulatedCashCycles > 0) _roomLogic.CollectCashButtonReady(CanShowCycleGroup());
    }

    bool CanShowCycleGroup()
    {
        return _state == CashGeneratorState.Cycling && CycleLeftTimeSecs > 0;
    }

    public override void OnBlockedState(RoomDiagnosticWarning warningType)
    {
        base.OnBlockedState(warningType);
        // Patients are hidden only for a staff efficiency block, and only outside fast simulation.
        if (warningType == RoomDiagnosticWarning.StaffEfficiency && !_onFastSimulation)
            _roomLogic.PopulationLogicHandler.ToggleAllPatients(false);
    }

    public override bool OnCheckBlockCondition()
    {
        var ret = false;
        switch (_state)
        {
            // A cycle starts only when the subclass hook allows it; the base hook always refuses,
            // so a subclass must override it for the room to advance.
            case CashGeneratorState.StartCycle:
                if (canStartCGCycle())
                {
                    onStartCGCycle();
                    _state = CashGeneratorState.Cycling;
                    ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData,
                        (int) _state, _onFastSimulation);
                    _saveDataChanged = true;
                    ret = false;
                }
                else if (_roomLogic.getSceneController().FlowManager.BedsUnoccupied > 0)
                {
                    OnBlockedState(RoomDiagnosticWarning.Function);
                    ret = true;
                }
                else
                {
                    OnBlockedState(RoomDiagnosticWarning.Capacity);
                    ret = false;
                }

                break;
            case CashGeneratorState.EndCycle:
                if (canEndCGCycle())
                {
                    // The banked-cycle bookkeeping runs before the subclass hook onEndCGCycle.
                    ret = cashGeneratorEndCycle();
                    onEndCGCycle();
                }
                else
                {
                    OnBlockedState(RoomDiagnosticWarning.Capacity);
                    ret = false;
                }

                break;
            case CashGeneratorState.WaitForCash:
                // A full room hides its collect button here and stays idle until OnCollectClick
                // restarts it.
                if (!_onFastSimulation) _roomLogic.CollectCashButtonReady(false);
                _roomIsWorking = false;
                ret = false;
                break;
        }

        // Keeps the visible patients in step with _roomIsWorking; fast simulation skips all visual
        // updates.
        if (!_onFastSimulation)
        {
            if (_roomIsWorking)
                _roomLogic.PopulationLogicHandler.ToggleAllPatients(true);
            else _roomLogic.PopulationLogicHandler.ToggleAllPatients(false);
        }

        return ret;
    }

    /// <summary>
    /// Banks one finished cycle and picks the next state. For example, with a cap of 3 and a count
    /// going from 2 to 3, the room enters WaitForCash and returns true. Below the cap, it restarts
    /// if staff energy allows and returns true; otherwise it falls back to StartCycle, blocked, and
    /// returns false.
    /// </summary>
    private bool cashGeneratorEndCycle()
    {
        var ret = false;
        onEndCycle();
        var showCollectCashButton = true;

        _acumulatedCashCycles++;
        ProfileManager.Instance.LocalProfileData.SaveInternalValue(_roomProfileData,
            _acumulatedCashCycles, _onFastSimulation);

        // The collect button is hidden when full; the WaitForCash branch of OnCheckBlockCondition
        // also hides it.
        if (_acumulatedCashCycles >= _maxAccumulatedCashCycles)
        {
            _state = CashGeneratorState.WaitForCash;
            showCollectCashButton = false;
            ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData,
                (int) _state, _onFastSimulation);
            _roomIsWorking = false;
            ret = true;
        }
        else if (HasEnoughStaffEnergyForWorkingState())
        {
            showCollectCashButton = true;
            _roomIsWorking = false;
            startNewCashGenerationCycle();
            ret = true;
        }
        else
        {
            showCollectCashButton = false;
            OnBlockedState(RoomDiagnosticWarning.StaffEnergy);
            ret = false;
            _state = CashGeneratorState.StartCycle;
            ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData,
                (int) _state, _onFastSimulation);
        }

        // The HUD bed count and collect button are refreshed only outside fast simulation.
        if (!_onFastSimulation)
        {
            _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdateBeds(false);
            _roomLogic.CollectCashButtonReady(showCollectCashButton);
        }

        _saveDataChanged = true;
        return ret;
    }

    protected virtual bool canStartCGCycle()
    {
        return false;
    }

    protected virtual void onStartCGCycle()
    {
    }

    protected virtual bool canEndCGCycle()
    {
        return false;
    }

    protected virtual void onEndCGCycle()
    {
    }

    public override void OnFinishedState(bool rushed = false)
    {
        base.OnFinishedState(rushed);

        // The state is saved as EndCycle before OnCheckBlockCondition runs, so the end-cycle
        // branch is taken straight away.
        _state = CashGeneratorState.EndCycle;
        ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int) _state,
            _onFastSimulation);
        _saveDataChanged = true;
        OnCheckBlockCondition();
    }

    public override bool canDoCollectClick()
    {
        return _acumulatedCashCycles > 0;
    }

    public override bool OnCollectClick(out int cashCollected, bool useParticles = true)
    {
        // The payout is computed before the counter is reset to zero below.
        var cashToGive = GetCurrentResourceGenerated();
        cashCollected = cashToGive;

        var analyticsEventName = _roomLogic.getDepartmentAnalyticEventName();

        SlotManager.Instance.giveCurrency(cashToGive, CurrencyTypes.SoftCurrency,
            PlayerDataUpdateReasons.Collection, analyticsEventName, true, Constants.REASON_DEPARTMENT);
        _acumulatedCashCycles = 0;
        ProfileManager.Instance.LocalProfileData.SaveInternalValue(_roomProfileData, _acumulatedCashCycles,
            _onFastSimulation);
        _saveDataChanged = true;
        AudioManager.Instance.PlaySFX(AudioEventsType.CollectDepartmentCash);
        if (useParticles)
            _roomLogic.Container.GridLogic.SceneController.PlayWorldUiVfx(_roomLogic.UIParticlesSource,
                VFXManager.UIVfXAttractor.AttractorType.SoftCurrency, false);

        // Returns true only when a room that had stopped at the cap is restarted by this
        // collection.
        if (_state == CashGeneratorState.WaitForCash)
        {
            startNewCashGenerationCycle();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stores -1 as the working start time, the same value saved when a room idles, before the base
    /// class enters the working state.
    /// </summary>
    public void startNewCashGenerationCycle()
    {
        _state = CashGeneratorState.StartCycle;
        ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int) _state,
            _onFastSimulation);
        ProfileManager.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, -1,
            _onFastSimulation);
        OnWorkingState();
    }

    /// <summary>
    /// Adds the staff skill bonus to the base amount. For example, 100 per cycle with a factor of
    /// 0.25 gives 100 plus the rounded 25, which is 125.
    /// </summary>
    public int GetCashGenerated()
    {
        var currentStaffFactor = _roomLogic.CurrentStaffSkillBonusFactor;
        return _cashGeneratedPerCycle + Constants.RoundToClosestInt(_cashGeneratedPerCycle * currentStaffFactor);
    }

    protected override void onFastSimulationEnd()
    {
        base.onFastSimulationEnd();
        if (_roomIsWorking)
            _roomLogic.PopulationLogicHandler.ToggleAllPatients(true);
        else _roomLogic.PopulationLogicHandler.ToggleAllPatients(false);

        if (_acumulatedCashCycles > 0)
            _roomLogic.CollectCashButtonReady(CanShowCycleGroup());
    }

    public override int GetTotalResourceCapacity()
    {
        // Uses the base per-cycle cash without the staff bonus.
        return _maxAccumulatedCashCycles * _cashGeneratedPerCycle;
    }

    public override int GetCurrentResourceGenerated()
    {
        // The payout is clamped to capacity. For example, 3 cycles at 125 gives 375, which against
        // a capacity of 3 × 100 pays 300.
        return Mathf.Min(_acumulatedCashCycles * GetCashGenerated(), GetTotalResourceCapacity());
    }

    public override void OnStartUpgradeEvent()
    {
        // An upgrade drops any running cycle back to StartCycle and clears its start time before
        // the base upgrade logic runs.
        _state = CashGeneratorState.StartCycle;
        ProfileManager.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int) _state,
            _onFastSimulation);
        ProfileManager.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, -1,
            _onFastSimulation);
        _saveDataChanged = true;
        base.OnStartUpgradeEvent();
    }

    public override void OnFinishConstructionOrUpgradeEvent(int currentLevel)
    {
        base.OnFinishConstructionOrUpgradeEvent(currentLevel);

        // Only the per-level cycle length and cap are reread here; _cashGeneratedPerCycle keeps
        // the value set in Init.
        if (DataManager.Instance.CashGeneratorDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic))
        {
            BaseRoomLapseInSecs = _behaviourLogic.Patientlapsesecs[currentLevel - 1];
            _maxAccumulatedCashCycles = _behaviourLogic.Accumulationcycles[currentLevel - 1];
        }
        else
        {
            GameLog.LogError("LogicId " + _roomData.Logicentryid + " doesn't exist in CashGenerator data!!");
            return;
        }

        calculateCycle(currentLevel);
    }

    /// <summary>
    /// The order follows the cycle: waiting to start, running, finished and being banked, then full
    /// until collected.
    /// </summary>
    protected enum CashGeneratorState
    {
        StartCycle,
        Cycling,
        EndCycle,
        WaitForCash
    }
}
