/*
 * Runs a room as a state machine over GrindRoomState: it waits out a cycle, then requests a grind
 * mission and waits for it to finish. Init reads per-level timings from the content-unlocker data,
 * restores this room's saved state from the profile and then registers with GrindMissionManager;
 * staff and energy callbacks move the room between NoStaffAssigned, LowEnergyStaff and Cycling.
 * While Cycling, Update ends the cycle either on a timer or on a per-frame counter passing a
 * random weight, which sends the room through GenerateMission into WaitMissionToFinsh. Every
 * transition goes through ChangeRoomStatus, which copies the state into the profile's GrindState
 * dictionary and the manager's per-room record and refreshes the room UI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DailyGrindRoom : RoomBehaviourBase
{
    public enum GrindRoomState
    {
        StartCycle,
        Cycling,
        LockedFail,
        LockedCompleted,
        GenerateMission,
        NoStaffAssigned,
        LowEnergyStaff,
        WaitMissionToFinsh,
    }

    protected enum GrindStatus
    {
        NotStarted,
        InProgress,
        Completed,
        Failed
    }


    //VARIABLES
    private GrindRoomState _state = GrindRoomState.NoStaffAssigned;
    public GrindRoomState State
    {
        get
        {
            return _state;
        }
    }
    private int _cycleTime;


    public int CycleTime
    {
        get
        {
            return _cycleTime;
        }
    }

    private int _maxTimeWaitMissionStatus;


    public int MaxTimeWaitMissionStatus
    {
        get
        {
            return _maxTimeWaitMissionStatus;
        }

    }
    protected GrindMissionsDataEntriesData _behaviourLogic;
    private DateTime _startCycleTime;
    private DateTime _waitTimeStart;
    /// <summary>
    /// Threshold for the per-frame counter _random; once the counter passes it, the cycle ends
    /// early.
    /// </summary>
    protected int _randomWeightToStart;
    /// <summary>
    /// Deadline taken from saved data; Update checks it only while _restoredData is true.
    /// </summary>
    private DateTime _maxTimeToGenerate;
    private DateTime _maxTimeWaitMission;
    /// <summary>
    /// Set only when RestoreData is called with true; Update clears it after using
    /// _maxTimeToGenerate once.
    /// </summary>
    private bool _restoredData;



    private string _roomNumber = string.Empty;

    public string RoomNumber
    {
        get { return _roomNumber; }
        set { _roomNumber = value; }
    }

    private string _departmentType = string.Empty;
    /// <summary>
    /// Counts frames spent Cycling with enough energy; Update resets it to 0 when energy runs out.
    /// </summary>
    protected int _random = 1;
    private ProfileActiveGrindMissionData _activeGrind;
    private int _missionwaitlapsesecs;

    /// <summary>
    /// Assigns _state directly rather than through ChangeRoomStatus, so neither the profile
    /// dictionary nor the UI is updated here.
    /// </summary>
    public void RestoreData(ProfileActiveGrindMissionData data, bool toRestoreData = false)
    {
        _state = data.roomState;
        _restoredData = toRestoreData;
        _maxTimeToGenerate = data.endCycletime;
        _maxTimeWaitMission = data.grindMaxTimeWaiting;
    }

    /// <summary>
    /// Returns true when the profile has no active grind record for this room, after resetting the
    /// room to its staff-based state; returns false when a record exists and the wait should
    /// continue.
    /// </summary>
    private bool CheckWaitMiissionToFinishData()
    {
        List<ProfileActiveGrindMissionData> activeGrind = Singleton<ProfileManager>.Instance.LocalProfileData.ListGrindMissions;

        // int.Parse needs _roomNumber to hold a number, so Init sets RoomNumber before calling
        // this method.
        if (activeGrind == null || activeGrind.Count == 0 || activeGrind.Find(w => w.roomNumber == int.Parse(_roomNumber)) == null)
        {
            // The state is moved off WaitMissionToFinsh first because checkForInitialStaffStates
            // returns early while the room is in that state.
            ChangeRoomStatus(GrindRoomState.NoStaffAssigned);
            checkForInitialStaffStates();
            return true;
        }
        return false;
    }

    public override void Init(DepartmentObjectLogic roomLogic, DepartmentDataEntriesData roomData, float efficiency, int currentLevel, DepartmentUiConfig uiConfig)
    {
        base.Init(roomLogic, roomData, efficiency, currentLevel, uiConfig);
        _requireMinimumEnergy = true;
        _departmentType = _roomData.DEPARTMENTTYPE.ToString();
        if (_roomData.DEPARTMENTLOGICTYPE != DepartmentLogicType.ContentUnlocker)
        {
            GameLog.LogError("Trying to set a wrong logic for DailyGrind!! Room type: " + _departmentType);
            return;
        }

        ContentUnlockerEntriesData data;
        if (Singleton<DataManager>.Instance.ContentUnlockerDataMap.TryGetValue(_roomData.Logicentryid, out data))
        {
            // The arrays are indexed by level, so level 1 reads element 0; currentLevel must be at
            // least 1 and within the array length.
            _cycleTime = (int)data.Alertgenerationlapsesecs[currentLevel - 1];
            _missionwaitlapsesecs = (int)data.Missionwaitlapsesecs[currentLevel - 1];
            _maxTimeWaitMissionStatus = _missionwaitlapsesecs;
        }
        _startCycleTime = Singleton<TimeManager>.Instance.CurrentTime;

        //Calculate all the new cycles between the last data saved and the current time (AFK time)
        calculateCycle(currentLevel);

        List<int> working = _roomLogic.GetStaffAssignedToSelectedRoom();

        bool exist = Singleton<ProfileManager>.Instance.RandomValueForGrindCycle.ContainsKey(_departmentType);
        // A stored counter is reused only when it is positive; a missing key or a zero or negative
        // value starts the counter at 0.
        _random = exist && Singleton<ProfileManager>.Instance.RandomValueForGrindCycle[_departmentType] > 0 ? Singleton<ProfileManager>.Instance.RandomValueForGrindCycle[_departmentType] : 0;

        bool existRandomWeight = Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle.ContainsKey(_departmentType);
        _randomWeightToStart = existRandomWeight && Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle[_departmentType] > 0 ? Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle[_departmentType] : 0;

        // A null dictionary marks the first initialisation of any grind room. When the dictionary
        // exists but has no entry for this room, or the saved state is StartCycle, NoStaffAssigned
        // or GenerateMission, no branch below changes the state.
        if (Singleton<ProfileManager>.Instance.LocalProfileData.GrindState != null)
        {
            // RoomNumber has to be set before any ChangeRoomStatus call, because that method uses
            // it as the dictionary key and parses it as an int.
            RoomNumber = _roomProfileData.RoomNumber.ToString();
            if (Singleton<ProfileManager>.Instance.LocalProfileData.GrindState.ContainsKey(RoomNumber))
            {
                GrindRoomState previousState = Singleton<ProfileManager>.Instance.LocalProfileData.GrindState[RoomNumber];
                if (previousState == GrindRoomState.Cycling)
                {
                    StartNewCycle();
                }
                else if(previousState == GrindRoomState.LockedFail || previousState == GrindRoomState.LockedCompleted || previousState == GrindRoomState.LowEnergyStaff)
                {
                    ChangeRoomStatus(previousState);
                }
                else if (previousState == GrindRoomState.WaitMissionToFinsh)
                {
                    // A saved wait is kept only if the profile still holds a grind record for this
                    // room; otherwise the helper has already moved the room to a staff-based
                    // state.
                    if (!CheckWaitMiissionToFinishData())
                    {
                        ChangeRoomStatus(GrindRoomState.WaitMissionToFinsh);
                    }
                }
            }
        }
        else
        {
            //Check for staff state in case that this is the first time the dailygrind room is initialized
            RoomNumber = _roomProfileData.RoomNumber.ToString();
            // The dictionary is created before the staff check because ChangeRoomStatus writes
            // into it.
            Singleton<ProfileManager>.Instance.LocalProfileData.GrindState = new Dictionary<string, GrindRoomState>();
            checkForInitialStaffStates();
        }
        // Registration happens after the state restore above, so any Cycling transition during
        // that restore runs with whatever _activeGrind held before this call.
        _activeGrind = Singleton<GrindMissionManager>.Instance.onRegisterGrindRoom(this);
    }

    private void checkForInitialStaffStates()
    {
        // Rooms in the middle of a grind keep their state; only the idle, cycling and low-energy
        // states are re-derived from staff count and energy.
        if(_state == GrindRoomState.LockedFail || _state == GrindRoomState.LockedCompleted || _state == GrindRoomState.GenerateMission || _state == GrindRoomState.WaitMissionToFinsh)
        {
            return; //If it is in these state, we don't have to check the initial state, as these state means an ongoing Grind
        }

        if (_roomLogic.CurrentCharacterNumber > 0 && HasEnoughStaffEnergyForWorkingState())
        {
            ChangeRoomStatus(GrindRoomState.Cycling);
        }
        else if (_roomLogic.CurrentCharacterNumber < 1)
        {
            ChangeRoomStatus(GrindRoomState.NoStaffAssigned);
        }
        else if (!HasEnoughStaffEnergyForWorkingState())
        {
            ChangeRoomStatus(GrindRoomState.LowEnergyStaff);
        }
        else
        {
            GameLog.LogError("[AN]Error tryin to change grind room state,This should not happen\n Previous state: " + _state + "\n Current Character in room: " + _roomLogic.CurrentCharacterNumber
                + "\n Staff have the amount of energy require: " + HasEnoughStaffEnergyForWorkingState() + "\n Changiing to a a default _state: LowEnergyStaff");
            ChangeRoomStatus(GrindRoomState.LowEnergyStaff);
        }
    }

    public override void UpdateEfficiency(float e, int currentLevel)
    {
        // The incoming efficiency is ignored: it becomes 100 when staff have enough energy and 0
        // otherwise.
        if (HasEnoughStaffEnergyForWorkingState())
        {
            e = 100;
        }
        else
        {
            e = 0;
        }

        base.UpdateEfficiency(e, currentLevel);

        // The returned block flag is discarded here.
        OnCheckBlockCondition();
    }

    public override bool OnCheckBlockCondition()
    {
        // The room counts as blocked only in the two locked states; all other states leave it
        // unblocked.
        bool block = false;
        switch (State)
        {
            case GrindRoomState.LockedCompleted:

            case GrindRoomState.LockedFail:
                block = true;
                break;
        }

        return block;
    }

    public override void OnBlockedState(RoomDiagnosticWarning warningType)
    {
        // Only staff-efficiency and staff-energy warnings can be shown; any other warning just
        // hides the warning group.
        if (warningType != RoomDiagnosticWarning.StaffEfficiency && warningType != RoomDiagnosticWarning.StaffEnergy)
        {
            DisableDiagnosticWarnings();
            return;
        }

        if (warningType == RoomDiagnosticWarning.StaffEfficiency)
        {

            // An efficiency warning is shown as an energy warning only when staff are present but
            // lack energy; with no staff it is hidden.
            if (_roomLogic.CurrentCharacterNumber >= 1 && !HasEnoughStaffEnergyForWorkingState())
            {
                warningType = RoomDiagnosticWarning.StaffEnergy;
            }
            else
            {
                DisableDiagnosticWarnings();
                return;
            }
        }

        // Warnings are kept only for Cycling, LowEnergyStaff and StartCycle; locked or mission
        // states hide them.
        if (_state != GrindRoomState.Cycling && _state != GrindRoomState.LowEnergyStaff && _state != GrindRoomState.StartCycle)
        {
                DisableDiagnosticWarnings();
                return;
        }

        _roomLogic.SetBlockedState(warningType);

        //Update staff energy notification state
        checkForEnergyNotifications();
    }

    //This is call when all the requirement for a working state are completed
    //(Enough staff in the room and staff with enough energy to work)
    public override void OnWorkingState()
    {
        base.OnWorkingState();
        // In LowEnergyStaff the energy warning is shown again after the base call. When
        // StartNewCycle calls this, the following switch to Cycling hides the warning once more
        // through ChangeRoomStatus.
        if (_state == GrindRoomState.LowEnergyStaff)
        {
            OnBlockedState(RoomDiagnosticWarning.StaffEnergy);
        }
    }

    private void DisableDiagnosticWarnings()
    {
        _uiConfig.roomUiWarningGroup.SetActive(false);
    }

    #region Cycle
    public void StartNewCycle()
    {
        // Checks the same staff conditions as checkForInitialStaffStates but does not skip locked
        // or waiting rooms; onStaffAdded does that filtering before calling.
        if (_roomLogic.CurrentCharacterNumber >= 1 && HasEnoughStaffEnergyForWorkingState())
        {
            OnWorkingState();
            Cycler();
        }
        else if (_roomLogic.CurrentCharacterNumber < 1)
        {
            ChangeRoomStatus(GrindRoomState.NoStaffAssigned);
        }
        else if (!HasEnoughStaffEnergyForWorkingState())
        {
            ChangeRoomStatus(GrindRoomState.LowEnergyStaff);
        }
    }

    private void Cycler()
    {
        ChangeRoomStatus(GrindRoomState.Cycling);
    }

    public override void OnFinishConstructionOrUpgradeEvent(int currentLevel)
    {
        base.OnFinishConstructionOrUpgradeEvent(currentLevel);
        calculateCycle(currentLevel);
    }
    #endregion

    public void ChangeRoomStatus(GrindRoomState newState)
    {
        // Because of this early return, a repeated Cycling request neither re-rolls the weight nor
        // restarts the cycle timer.
        if (_state == newState)
            return; // if the status to be set is the same as the current state, then we don't need to do anything

        _state = newState;
        // Needs GrindState to be non-null; Init creates it on first use.
        Singleton<ProfileManager>.Instance.LocalProfileData.GrindState[RoomNumber] = _state;
        if (Singleton<GrindMissionManager>.Instance.InListRoomByMissionData.ContainsKey(int.Parse(RoomNumber)))
        {
            Singleton<GrindMissionManager>.Instance.InListRoomByMissionData[int.Parse(RoomNumber)].roomState = _state;
        }
        _uiConfig.onChangeRoomAlertState(newState);
        // Each transition clears any shown warning; the LowEnergyStaff case below shows it again.
        DisableDiagnosticWarnings();
        switch (State)
        {
            case GrindRoomState.Cycling:
                {
                    bool existRandomWeight = Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle.ContainsKey(_departmentType);

                    // A positive stored weight is reused; otherwise one is rolled. Example: with
                    // _cycleTime 120, Range(1, 7200) gives 1 to 7199, and at 60 frames per second
                    // a weight of 3000 ends the cycle after about 50 seconds, before the
                    // 120-second timer.
                    _randomWeightToStart = existRandomWeight && Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle[_departmentType] > 0 ?
                        Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle[_departmentType] : UnityEngine.Random.Range(1, 60 * _cycleTime);
                    // The new weight is saved to the profile only if an entry already exists for
                    // this department type.
                    if (Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle.ContainsKey(_departmentType))
                    {
                        Singleton<ProfileManager>.Instance.RandomWeightForGrindCycle[_departmentType] = _randomWeightToStart;
                    }
                    bool exist = Singleton<ProfileManager>.Instance.RandomValueForGrindCycle.ContainsKey(_departmentType);
                    _random = exist && Singleton<ProfileManager>.Instance.RandomValueForGrindCycle[_departmentType] > 0 ?
                        Singleton<ProfileManager>.Instance.RandomValueForGrindCycle[_departmentType] : 0;

                    // The cycle timer restarts on every entry into Cycling.
                    _startCycleTime = Singleton<TimeManager>.Instance.CurrentTime;
                    if (_activeGrind != null)
                    {
                        _activeGrind.roomState = _state;
                        _activeGrind.grindMaxTimeWaiting = Singleton<TimeManager>.Instance.CurrentTime.AddSeconds(_missionwaitlapsesecs);
                        // roomState already equals _state here, so this call mainly reloads both
                        // deadlines from the record and clears _restoredData.
                        RestoreData(_activeGrind, false); 
                    }
                    
                    checkForEnergyNotifications();
                    break;
                }
            case GrindRoomState.LockedCompleted:
                break;

            case GrindRoomState.LockedFail:
                break;

            case GrindRoomState.GenerateMission:
                // WaitMissionStart moves on to WaitMissionToFinsh inside this call, so
                // GenerateMission is never the resting state and its profile entry is overwritten
                // right away.
                WaitMissionStart();
                break;

            case GrindRoomState.LowEnergyStaff:
                OnBlockedState(RoomDiagnosticWarning.StaffEnergy);
                break;

            case GrindRoomState.NoStaffAssigned:
                break;

            default:
                break;
        }
    }

    #region Mission

    private void Update()
    {
        // Only these two states are time-driven; all other states wait for callbacks or for the
        // mission manager.
        if ( State == GrindRoomState.Cycling || State == GrindRoomState.LowEnergyStaff)
        {
            if (HasEnoughStaffEnergyForWorkingState())
            {
                //Change state to cycling for waiting again
                if (State == GrindRoomState.LowEnergyStaff)
                {
                    // Regaining energy resumes cycling; ChangeRoomStatus restarts the timer and
                    // picks the weight again before the checks below run in the same frame.
                    ChangeRoomStatus(GrindRoomState.Cycling);
                }

                TimeSpan cycle = TimeSpan.FromSeconds(CycleTime);
                DateTime res = _startCycleTime.Add(cycle);

                // The cycle ends when CycleTime seconds have passed since _startCycleTime or when
                // the frame counter exceeds the weight, whichever comes first.
                if (res < Singleton<TimeManager>.Instance.CurrentTime || _random > _randomWeightToStart)
                {
                    ChangeRoomStatus(GrindRoomState.GenerateMission);
                }
                else if (_restoredData && Singleton<TimeManager>.Instance.CurrentTime > _maxTimeToGenerate)
                {
                    _restoredData = false;
                    ChangeRoomStatus(GrindRoomState.GenerateMission);
                }
                else
                {
                    _random++;
                }
            }
            else
            {
                // Losing energy throws away progress: the timer and counter restart from zero, and
                // the state changes only once.
                _startCycleTime = Singleton<TimeManager>.Instance.CurrentTime;
                _random = 0;
                if (State != GrindRoomState.LowEnergyStaff)
                {
                    ChangeRoomStatus(GrindRoomState.LowEnergyStaff);
                }
            }
        }
    }

    private void WaitMissionStart()
    {
        // Staff energy is updated before the mission request; the request passes the per-level
        // wait seconds and the numeric room number.
        UpdateStaffEnergyOnFinishedState();
        _waitTimeStart = Singleton<TimeManager>.Instance.CurrentTime;


        Singleton<GrindMissionManager>.Instance.NewMission(_roomData.DEPARTMENTTYPE, _maxTimeWaitMissionStatus, this, _roomProfileData.RoomNumber);
        ChangeRoomStatus(GrindRoomState.WaitMissionToFinsh);
    }

    #endregion

    public override void onStaffRemoved(ProfileStaffData staffRemoved)
    {
        // Only cycling rooms react to removal; other states, including LowEnergyStaff, are left as
        // they are.
        if (_state == GrindRoomState.Cycling || _state == GrindRoomState.StartCycle)
        {
            if (_roomLogic.CurrentCharacterNumber < 1)
            {
                ChangeRoomStatus(GrindRoomState.NoStaffAssigned);
            }
            else if (_roomLogic.CurrentCharacterNumber > 0 && !HasEnoughStaffEnergyForWorkingState())
            {
                ChangeRoomStatus(GrindRoomState.LowEnergyStaff);
            }
        }
    }

    public override void onStaffAdded(ProfileStaffData staffAdded, int slotInRoom)
    {
        // Adding staff to a cycling room is a no-op, because StartNewCycle ends in
        // ChangeRoomStatus(Cycling), which ignores an unchanged state.
        if(_state != GrindRoomState.LockedCompleted && _state != GrindRoomState.LockedFail && _state != GrindRoomState.WaitMissionToFinsh)
        {
            StartNewCycle();
        }
    }

    protected override void updateEnergyNotificationState(ProfileStaffData profileStaffData, int slotInRoom)
    {
        //Change icon based on the room state
        if (_state == GrindRoomState.LowEnergyStaff)
        {
            _uiConfig.efficiencyLogic.ShowStaffEnergyNotification(slotInRoom);
        }
        else
        {
            _uiConfig.efficiencyLogic.HideStaffEnergyNotification(slotInRoom);
        }
    }
}
