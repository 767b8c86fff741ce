/*
 * Runs one room's timed production cycle on the hospital simulation clock and is the base that
 * room types override. Init links the room to its logic object, loads its profile data, registers
 * it with the flow manager and subscribes to simulation and game boost events, which OnDestroy
 * removes again. Cycle length comes from the base lapse scaled by efficiency and the staff empathy
 * bonus, and the cycle start is kept in the profile as a UTC file time, so the end time is the
 * start plus the length times CycleInSecsMultiplier. Each simulationUpdate recomputes the
 * remaining time, draws it unless a fast simulation is running, and calls OnFinishedState once the
 * end passes. Subclasses fill in the finishing, blocking, collecting, priority and boost hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoomBehaviourBase : MonoBehaviour
{
    protected DepartmentDataEntriesData _roomData;
    protected ProfileDepartmentData _roomProfileData;
    protected DepartmentObjectLogic _roomLogic;
    protected bool _roomIsWorking;
    protected float _roomCurrentEfficiency;

    /// <summary>
    /// Seconds the progress slider treats as a full cycle; set when a cycle starts or is
    /// recalculated.
    /// </summary>
    protected float _cycleMaxTicks;
    // The start time of the current cycle
    protected DateTime _cycleStartTime { get; private set; }
    // The end time of the current cycle (if it goes for 10 minutes it's the start time plus 10 minutes and so on)
    protected DateTime _cycleEndTime
    {
        get
        {
            // InitializeGenerationCycle sets the start to MinValue, so this branch logs an error
            // and returns the current time plus 33m 33s.
            if (_cycleStartTime == DateTime.MaxValue || _cycleStartTime == DateTime.MinValue)
            {
                Debug.LogError("Invalid start time. Returning 33m 33s remaining", this);
                return Singleton<TimeManager>.Instance.CurrentTime.AddMinutes(33).AddSeconds(33);
            }
            else
                return _cycleStartTime.AddSeconds(getFinalGenerationCycleInSecs());
        }
    }
    // The remaining time of the current cycle
    protected TimeSpan _cycleLeftTime { get; private set; }
    // The generation cycle of the current room
    protected float _generationCycleInSecs { get; private set; }


    protected float CycleLeftTimeSecs { get { return (float)_cycleLeftTime.TotalSeconds; } }

    protected float BaseRoomLapseInSecs { get { return baseRoomLapseInSecs; } set { baseRoomLapseInSecs = value; } }
    private float baseRoomLapseInSecs = -1;

    protected void SetGenerationCycle(float newCycleInSecs)
    {
        _generationCycleInSecs = newCycleInSecs;
    }

    protected void InitializeGenerationCycle()
    {
        _generationCycleInSecs = 0f;
        _cycleStartTime = DateTime.MinValue;
        // TimeSpan.MinValue marks that there is no cycle left time.
        _cycleLeftTime = TimeSpan.MinValue;
    }

    protected void InitializeCycle(DateTime startTime)
    {
        _cycleStartTime = startTime;
        // End minus start equals the full scaled cycle length, because _cycleEndTime is derived
        // from _cycleStartTime.
        _cycleLeftTime = _cycleEndTime - _cycleStartTime;
    }

    /// <summary>
    /// The result is computed from the stored _currentTime, not from currentTime.
    /// </summary>
    protected void UpdateLeftTime(DateTime currentTime) { _cycleLeftTime = _cycleEndTime - _currentTime; }

    // indicates that our times are fake (not the same as local time)
    protected bool _onFastSimulation;
    public bool OnFastSimulation { get { return _onFastSimulation; } }
    protected DateTime _currentTime;
    /// <summary>
    /// Cleared at the start of each simulationUpdate and set whenever this class writes to the
    /// profile during it.
    /// </summary>
    protected bool _saveDataChanged;

    protected ProfileProcessingPassiveMissionData _passiveMission;
    public ProfileProcessingPassiveMissionData PassiveMission { get { return _passiveMission; } }
    /// <summary>
    /// Keyed by room id; startGrindMission replaces any mission already stored under the same id.
    /// </summary>
    protected Dictionary<string, ProfileActiveGrindMissionData> _grindMission = new Dictionary<string, ProfileActiveGrindMissionData>();
    public Dictionary<string, ProfileActiveGrindMissionData> GrindMission { get { return _grindMission; } }

    protected DepartmentUiConfig _uiConfig;

    [SerializeField]
    protected float _maxEfficiencyToShowStatusIcon = 25;

    protected bool _upgrading;

    protected int _currentLevel;

    protected float _generationCycleInSecsMultiplier = 1f;

    protected bool _requireMinimumEnergy;

    public virtual void Init(DepartmentObjectLogic roomLogic, DepartmentDataEntriesData roomData, float efficiency, int currentLevel, DepartmentUiConfig uiConfig)
    {
        _roomData = roomData;
        _roomLogic = roomLogic;

        // Profile data is looked up by wing index and by the room number derived from the grid
        // index; it can come back null, which is checked below.
        _roomLogic.Container.GridLogic.SceneController.FlowManager.RegisterRoom(this, _roomData.DEPARTMENTLOGICTYPE); _roomProfileData = Singleton<ProfileManager>.Instance.GetDepartmentData(_roomLogic.Container.WingIdx, DepartmentGridLogic.GetRoomNumberFromGrid(_roomLogic.Container.GridIndex));

        _roomCurrentEfficiency = efficiency;
        _uiConfig = uiConfig;

        _currentLevel = currentLevel;

        _onFastSimulation = false;

        // Both handlers stay attached until OnDestroy removes them.
        Singleton<HospitalSimulationManager>.Instance.onSimulationUpdateEvent += simulationUpdate;
        Singleton<HospitalSimulationManager>.Instance.onFastSimulationEndEvent += onFastSimulationEnd;

        // Seeds the clock so cycle calculations before the first simulation update use the
        // simulation time.
        _currentTime = Singleton<HospitalSimulationManager>.Instance.CurrentSimulationTime;

        _passiveMission = null;

        if (_roomProfileData == null)
        {
            GameLog.LogError("There's no data for room " + _roomLogic.Container.WingIdx + "-" + _roomLogic.Container.GridIndex);
        }
        else
        {
            // Boost handling starts only when profile data exists.
            HandleGameBoostsStart();
        }
    }

    private void HandleGameBoostsStart()
    {
        // Boosts that are already active are replayed through the start handler before
        // subscribing, so the room also reacts to boosts that started before it existed.
        var gameBoosts = Singleton<GameBoostsManager>.Instance.GetActiveGameBoosts();
        if (gameBoosts.Count > 0)
        {
            for (int i = 0, count = gameBoosts.Count; i < count; ++i)
            {
                OnGameBoostStartHandler(gameBoosts[i]);
            }
        }

        Singleton<GameBoostsManager>.Instance.OnGameBoostStart += OnGameBoostStartHandler;
        Singleton<GameBoostsManager>.Instance.OnGameBoostEnd += OnGameBoostEndHandler;
    }

    public virtual void CheckRetuningCondition() { }

    public virtual void UpdateEfficiency(float e, int currentLevel)
    {
        // Expansion floors keep their efficiency and cycle unchanged.
        if (_roomData.DEPARTMENTTYPE == DepartmentType.EXPANSION_FLOOR)
            return;

        if (e > 0f)
        {
            _roomCurrentEfficiency = e;
            calculateCycle(currentLevel);
            if (_roomIsWorking)
            {
                // A running cycle is rebuilt from its saved start time so that its end time
                // reflects the new length; progress already made is kept.
                InitializeCycle(DateTime.FromFileTimeUtc(_roomProfileData.WorkingStartTime));
                _cycleMaxTicks = CycleLeftTimeSecs;
            }
        }
        else
        {
            // A zero or negative efficiency is stored as -1, clears the cycle and blocks the room,
            // with MoraleIdle for research departments and Idle for all others.
            _roomCurrentEfficiency = -1;
            InitializeGenerationCycle();
            OnBlockedState(_roomData.DEPARTMENTTYPE == DepartmentType.RESEARCH_DEPT ? RoomDiagnosticWarning.MoraleIdle : RoomDiagnosticWarning.Idle);
        }
    }

    public void recalculateCurrentCycle()
    {
        calculateCycle(_currentLevel);
    }

    protected void calculateCycle(int currentLevel)
    {
        if (_roomCurrentEfficiency > 0)
        {
            // For example, a base lapse of 60 s at 50 efficiency gives 60 * 100 / 50 = 120 s, and
            // at 100 it gives 60 s.
            SetGenerationCycle((BaseRoomLapseInSecs * 100) / _roomCurrentEfficiency);
            applyStaffStatsBonusToCycle();
        }
        else
            InitializeGenerationCycle();
    }

    protected virtual void applyStaffStatsBonusToCycle()
    {
        // Shortens the cycle by the empathy factor; with 120 s and a factor of 0.25 this gives 120
        // - 30 = 90 s.
        _generationCycleInSecs -= _generationCycleInSecs * _roomLogic.CurrentStaffEmpathyBonusFactor;
    }

    public virtual void OnBlockedState(RoomDiagnosticWarning warningType)
    {
        // While upgrading, the block is refused and nothing is changed.
        if (_roomLogic.State == DepartmentState.Upgrading) {
            GameLog.LogWarning("Trying to block a department that is being upgraded");
            return;
        }

        GameLog.LogWarning("Room blocked by " + warningType.ToString());
        _roomIsWorking = false;
        // Writing -1 as the start time clears the saved cycle, so the next OnWorkingState starts a
        // new one.
        Singleton<ProfileManager>.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, -1, _onFastSimulation);
        _saveDataChanged = true;
        _roomLogic.SetBlockedState(warningType);
    }

    public virtual void OnWorkingState()
    {
        // Does nothing if the room is already working or has no positive cycle length.
        if (!_roomIsWorking && _generationCycleInSecs > 0)
        {
            // A negative saved start means no cycle is in progress, so one starts at the current
            // simulation time; otherwise the saved cycle resumes with its earlier progress.
            if (_roomProfileData.WorkingStartTime < 0)
            {
                Singleton<ProfileManager>.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, _currentTime.ToFileTimeUtc(), _onFastSimulation);
                _saveDataChanged = true;
            }
            InitializeCycle(DateTime.FromFileTimeUtc(_roomProfileData.WorkingStartTime));
            UpdateLeftTime(_currentTime);
            _cycleMaxTicks = _generationCycleInSecs;
            _roomIsWorking = true;
            // Lets a subclass block the room again right after it starts working.
            OnCheckBlockCondition();
        }
    }

    public virtual bool OnCheckBlockCondition() { return false; }

    public virtual void OnStartUpgradeEvent()
    {
        // The saved start time is left in the profile, unlike in OnBlockedState.
        _roomIsWorking = false;
        _upgrading = true;
        _roomLogic.SetIconForStatus(RoomDiagnosticWarning.Max);
    }

    public virtual void OnChangedWardVars() { }

    public virtual void OnFinishConstructionOrUpgradeEvent(int currentLevel)
    {
        _upgrading = false;
    }
    public virtual bool canDoCollectClick() { return false; }
    public virtual bool OnCollectClick(out int cashCollected, bool useParticles = true) { cashCollected = 0; return false; }

    public virtual void OnAttentionClick() { }
    public virtual void OnStatusClick() { }

    /*
     * This method is called from the base simulation on every update. We need to update our cycle and its display
     */
    protected virtual void simulationUpdate(DateTime currentTime, bool isFastSimulation)
    {
        _currentTime = currentTime;
        _onFastSimulation = isFastSimulation;
        _saveDataChanged = false;

        if (_roomIsWorking)
        {
            // The end time is re-derived on every call, so changes to the cycle length or
            // multiplier take effect on the next update.
            if (_currentTime < _cycleEndTime)
            {
                _cycleLeftTime = _cycleEndTime - _currentTime;
                // Text and slider are skipped during fast simulation; onFastSimulationEnd redraws
                // them once it ends.
                if (!_onFastSimulation)
                {
                    Constants.formatTimeAndSetText(_uiConfig.cycleTimeText, _cycleLeftTime, true);
                    // For example, 30 s left of a 120 s cycle sets the slider to 1 - 30 / 120 =
                    // 0.75.
                    _uiConfig.cycleTimeSlider.value = 1f - (float)_cycleLeftTime.TotalSeconds / _cycleMaxTicks;
                }
            }
            else
            {
                // This is called on every update until a subclass stops the cycle or restarts it.
                OnFinishedState();
            }
        }

        if (_passiveMission != null && !_onFastSimulation)
        {
            _uiConfig.roomPassiveMissionGroup.showPassiveMissionInfo(_passiveMission);
        }
    }

    protected virtual void onFastSimulationEnd()
    {
        // Returns early when there is no UI config to draw into.
        if (_uiConfig == null)
            return;

        Constants.formatTimeAndSetText(_uiConfig.cycleTimeText, _cycleLeftTime, true);
        _uiConfig.cycleTimeSlider.value = 1f - (float)_cycleLeftTime.TotalSeconds / _cycleMaxTicks;

        if (_passiveMission != null)
        {
            _uiConfig.roomPassiveMissionGroup.showPassiveMissionInfo(_passiveMission);
        }
    }

    public virtual void OnFinishedState(bool rushed = false)
    {
    }

    public virtual void onEndCycle()
    {
        // Staff energy is drained before staff efficiency is refreshed, so the refresh sees the
        // new energy.
        UpdateStaffEnergyOnFinishedState();
        _roomLogic.UpdateStaffEfficiency();

        // Records one finished cycle for this department type in the local profile.
        Singleton<ProfileManager>.Instance.LocalProfileData.addCycleData(_roomData.DEPARTMENTTYPE, _onFastSimulation);
        _saveDataChanged = true;
    }

    protected void UpdateStaffEnergyOnFinishedState()
    {
        int staffDataCount = _roomProfileData.StaffData.Count;
        ProfileStaffData staffData = null;
        for (int i = 0; i < staffDataCount; i++)
        {
            staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(_roomProfileData.StaffData[i]);
            if (staffData != null)
            {
                // Only staff that pass the energy check are drained; the others keep their energy.
                if (staffData.hasEnoughEnergyToBeAssigned(_roomLogic.getEnergyConsumption(), _requireMinimumEnergy))
                {
                    staffData.updateEnergy(_roomLogic.getEnergyConsumption());
                }
            }
            else
                GameLog.LogError("[RoomBehaviourBase] UpdateStaffEnergyOnFinishedState(): ProfileStaffData of staff with ID " + _roomProfileData.StaffData[i] + " is null");
        }
    }

    protected bool HasEnoughStaffEnergyForWorkingState()
    {
        int staffWithoutEnoughEnergyCount = 0;

        int staffDataCount = _roomProfileData.StaffData.Count;
        ProfileStaffData staffData = null;

        for (int i = 0; i < staffDataCount; i++)
        {
            staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(_roomProfileData.StaffData[i]);

            // A missing staff record counts as lacking energy.
            if (staffData == null || !staffData.hasEnoughEnergyToBeAssigned(_roomLogic.getEnergyConsumption(), _requireMinimumEnergy))
                staffWithoutEnoughEnergyCount++;
        }

        // True when at least one staff member has enough energy; a room with no staff gives 0 < 0,
        // which is false.
        return (staffWithoutEnoughEnergyCount < staffDataCount);
    }

    public virtual void checkForEnergyNotifications()
    {
        if (_roomProfileData == null)
        {
            GameLog.LogError("[RoomBehaviourBase] trying to check for energy notifications when room profile data is null");
            return;
        }

        int staffDataCount = _roomProfileData.StaffData.Count;
        for (int i = 0; i < staffDataCount; i++)
        {
            ProfileStaffData profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(_roomProfileData.StaffData[i]);
            if (profileStaffData != null)
                updateEnergyNotificationState(profileStaffData, i);
        }
    }

    public virtual void checkForEnergyNotifications(ProfileStaffData profileStaffData, int slotInRoom)
    {
        updateEnergyNotificationState(profileStaffData, slotInRoom);
    }

    protected virtual void updateEnergyNotificationState(ProfileStaffData profileStaffData, int slotInRoom)
    {
        // Shown at zero or negative energy, hidden otherwise.
        if (profileStaffData.EnergyCurrentFloat <= 0.0f)
            _uiConfig.efficiencyLogic.ShowStaffEnergyNotification(slotInRoom);
        else
            _uiConfig.efficiencyLogic.HideStaffEnergyNotification(slotInRoom);
    }

    public virtual void onStaffAdded(ProfileStaffData staffAdded, int slotInRoom)
    {
        checkForEnergyNotifications(staffAdded, slotInRoom);
    }

    public virtual void onStaffRemoved(ProfileStaffData staffRemoved)
    {
    }

    public virtual int valueForPriority()
    {
        return 0;
    }

    public virtual float GetWorkingCycleTime()
    {
        return _generationCycleInSecs;
    }

    public float GetIdealWorkingCycleTime(int level)
    {
        // Always the base lapse, whatever the level passed.
        return (BaseRoomLapseInSecs * 100) / 100f;
    }

    public TimeSpan GetWorkingCycleTimeLeft()
    {
        if (_roomIsWorking)
        {
            return _cycleLeftTime;
        }
        else
        {
            return TimeSpan.Zero;
        }
    }

    public virtual int GetTotalResourceCapacity()
    {
        return 0;
    }

    public virtual int GetCurrentResourceGenerated()
    {
        return 0;
    }

    public void startPassiveMission(ProfileProcessingPassiveMissionData passiveMission)
    {
        _passiveMission = passiveMission;
        _uiConfig.roomPassiveMissionGroup.gameObject.SetActive(true);
        _uiConfig.roomPassiveMissionGroup.startPassiveMission(passiveMission);
    }

    public void startGrindMission(string roomId, ProfileActiveGrindMissionData grindMission)
    {
        if (GrindMission.ContainsKey(roomId))
        {
            GrindMission[roomId] = grindMission;
        }
        else
        {
            GrindMission.Add(roomId, grindMission);
        }
    }

    public ProfileActiveGrindMissionData GetGrindMision(string roomID)
    {
        // The dictionary indexer throws KeyNotFoundException when no mission is stored for roomID.
        return GrindMission[roomID];
    }

    public void endPassiveMission(ProfileProcessingPassiveMissionData passiveMission)
    {
        _passiveMission = null;
        _uiConfig.roomPassiveMissionGroup.gameObject.SetActive(false);
    }

    public virtual void onStaffTrain()
    {
    }

    protected virtual void OnGameBoostStartHandler(GameBoostStatus gameBoostStatus) { }

    protected virtual void OnGameBoostEndHandler(GameBoostStatus gameBoostStatus) { }

    protected virtual void OnDestroy()
    {
        // Each manager is unsubscribed only if its instance is not null.
        if (Singleton<GameBoostsManager>.Instance != null)
        {
            Singleton<GameBoostsManager>.Instance.OnGameBoostStart -= OnGameBoostStartHandler;
            Singleton<GameBoostsManager>.Instance.OnGameBoostEnd -= OnGameBoostEndHandler;
        }
        if (Singleton<HospitalSimulationManager>.Instance != null)
        {
            Singleton<HospitalSimulationManager>.Instance.onSimulationUpdateEvent -= simulationUpdate;
            Singleton<HospitalSimulationManager>.Instance.onFastSimulationEndEvent -= onFastSimulationEnd;
        }
    }

    protected virtual float getFinalGenerationCycleInSecs()
    {
        // Applies the room and debug speed multipliers to the cycle length after efficiency and
        // empathy.
        return _generationCycleInSecs * CycleInSecsMultiplier;
    }

    public float GetTotalBonusPercent
    {
        get
        {
            if (_roomIsWorking)
            {
                // For example, a base of 60 s and an empathy factor of 0.25 give 45 s; a
                // multiplier of 0.8 gives 36 s, so this returns 1 - 36 / 60 = 0.4.
                float lapseAfterEmpathy = BaseRoomLapseInSecs - (BaseRoomLapseInSecs * _roomLogic.CurrentStaffEmpathyBonusFactor);
                float finalLapse = lapseAfterEmpathy * CycleInSecsMultiplier;
                return (1f - (finalLapse / BaseRoomLapseInSecs));
            }
            else
            {
                return 0;
            }
        }
    }

    public float CycleInSecsMultiplier
    {
        get
        {
            // The room's own multiplier times the debug speed modifier; values below 1 shorten the
            // cycle.
            return _generationCycleInSecsMultiplier * DebugMenuController.SpeedModifier;
        }
    }
}
