/*
 * Runs a room whose work cycle follows the research node that ResearchNodeManager reports as
 * running or waiting for claim. A four-value state (StartCycle, Cycling, EndCycle, Idle) is saved
 * through SaveSpecialState and advanced mostly inside OnCheckBlockCondition. That check runs again
 * after init, boost start and end, construction or upgrade finish, finished state, and node
 * claims. IsAnyBoostActive re-reads the node data, node status and boost into fields, and the
 * other methods read those fields afterwards. SetForWorkingCycle sets the cycle length from the
 * boost's time span and shows the node's staff in the room's slots.
 */
using System;
using UnityEngine;

/// <summary>
/// Research department room behaviour
/// </summary>
public class ResearchDepartmentRoom : RoomBehaviourBase
{
    /// <summary>
    /// These three caches are written only by IsAnyBoostActive, and only as far as its lookups get,
    /// so after an early return the later fields still hold values from an earlier call.
    /// </summary>
    ProfileResearchNodeData _nodeData;
    ResearchNodeStatus _nodeStatus;
    GameBoostStatus _currentBoost;
    /// <summary>
    /// The int value of each member is what SaveSpecialState stores and Init casts back from
    /// SpecialState, so reordering the members changes how saved profiles load.
    /// </summary>
    protected enum ResearchDepartmentState { StartCycle, Cycling, EndCycle, Idle}
    protected ResearchDepartmentState _state;

    public ProfileResearchNodeData NodeData { get { return _nodeData; } }

    public ResearchNodeStatus NodeStatus { get { return _nodeStatus; } }

    public GameBoostStatus CurrentBoost { get { return _currentBoost; } }

    /// <summary>
    /// Entry point to initialize your room behaviour logic.    
    /// </summary>
    public override void Init(DepartmentObjectLogic roomLogic, DepartmentDataEntriesData roomData, float efficiency, int currentLevel, DepartmentUiConfig uiConfig)
    {
        base.Init(roomLogic, roomData, efficiency, currentLevel, uiConfig);

        // A one-second default lapse, which SetForWorkingCycle replaces with the boost's length
        // once a cycle starts.
        BaseRoomLapseInSecs = 1f;

        calculateCycle(currentLevel);

        if (_roomProfileData != null)
        {
            _state = (ResearchDepartmentState)_roomProfileData.SpecialState;

            // A saved Cycling state gets its timer and staff rebuilt only when
            // ConstructionStartTime is below zero.
            if (_state == ResearchDepartmentState.Cycling && _roomProfileData.ConstructionStartTime < 0)
            {
                SetForWorkingCycle();
            }

            OnCheckBlockCondition();
        }

        // The matching unsubscribe is in OnDestroy.
        Singleton<ResearchNodeManager>.Instance.OnResearchNodeClaim += OnResearchNodeClaim;

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // This guards against the singleton being gone when the room is destroyed.
        if (Singleton<ResearchNodeManager>.Instance != null)
        {
            Singleton<ResearchNodeManager>.Instance.OnResearchNodeClaim -= OnResearchNodeClaim;
        }
    }


    public void OnResearchNodeClaim(string nodeId)
    {
        // The nodeId argument is not compared, so any claim moves the room to EndCycle while the
        // cached status reads completed.
        if (_nodeStatus != null && _nodeStatus.IsResearchCompleted)
        {
            _state = ResearchDepartmentState.EndCycle;

            Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData ,(int)_state, _onFastSimulation);

            _saveDataChanged = true;

            OnCheckBlockCondition();
        }
    }


    public override void OnChangedWardVars()
    {
        base.OnChangedWardVars();
    }
    /// <summary>
    /// Checks wether an research boost is active or not.
    /// </summary>
    /// <returns><c>true</c>, if any boost active was ised, <c>false</c> otherwise.</returns>
    public bool IsAnyBoostActive()
    {
        // Each call replaces the cached node with the first running or waiting-for-claim node, or
        // with null when there is none.
        _nodeData = Singleton<ResearchNodeManager>.Instance.GetFirstRunningOrWaitingForClaimResearchNode();

        if (_nodeData == null)
             return false;

        _nodeStatus = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus[_nodeData.id];

        if (_nodeStatus == null || _nodeStatus.researchNodeData == null)
            return false;

        _currentBoost = Singleton<GameBoostsManager>.Instance.GetGameBoostById(_nodeStatus.researchNodeData.Boostid, _nodeStatus.Level);

        // Only a Processing node with a valid boost counts as active, so a CompletedWaitPrize node
        // returns false even though the caches were refreshed.
        return (_nodeStatus.researchNodeState == ResearchNodeStates.Processing) && _currentBoost.IsValid;
    }


    public override bool canDoCollectClick()
    {
        return false;
    }

    bool CanShowCycleGroup()
    {
        return _state == ResearchDepartmentState.Cycling && CycleLeftTimeSecs > 0;
    }

    /// <summary>
    /// Update efficiency
    /// </summary>
    public override void UpdateEfficiency(float e, int currentLevel)
    {
        // Efficiency is all or nothing and the passed value is ignored: 100 while a boost is
        // active, otherwise 0.
        if (IsAnyBoostActive())
            e = 100;
        else
            e = 0;

        base.UpdateEfficiency(e, currentLevel);
        OnCheckBlockCondition();

    }

    protected override void OnGameBoostStartHandler(GameBoostStatus gameBoostStatus)
    {
        // The value passed here is overridden inside UpdateEfficiency, which decides from
        // IsAnyBoostActive.
        UpdateEfficiency(100, _roomProfileData.Level);
    }

    protected override void OnGameBoostEndHandler(GameBoostStatus gameBoostStatus)
    {
        UpdateEfficiency(0, _roomProfileData.Level);
    }


	public override void OnFinishConstructionOrUpgradeEvent(int currentLevel) 
	{
        base.OnFinishConstructionOrUpgradeEvent(currentLevel);

        _state = ResearchDepartmentState.Idle;

        Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int)_state, _onFastSimulation);

        _saveDataChanged = true;

        OnCheckBlockCondition();
	}

    public override void OnFinishedState(bool rushed = false)
    {
        base.OnFinishedState(rushed);

        _state = ResearchDepartmentState.Idle;

        Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int)_state, _onFastSimulation);

        _saveDataChanged = true;

        OnCheckBlockCondition();
    }

    /// <summary>
    /// Checks the block condition.
    /// </summary>
    public override bool OnCheckBlockCondition()
    {
        bool isBlocked = false;

        // While construction is running, the room is never blocked and its state does not change.
        if (_roomProfileData.ConstructionStartTime > 0)
            return isBlocked;

        switch (_state)
        {
            case ResearchDepartmentState.Idle:
                // From Idle, an active boost starts a cycle through StartResearchCycle, which
                // moves the state to StartCycle. Otherwise the room is blocked, and a node waiting
                // for its prize still has its staff shown.
                if (IsAnyBoostActive())
                {
                    StartResearchCycle();
                    isBlocked = false;
                }
                else
                {
                    if (_nodeStatus != null && _nodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize)
                        LinkResearchStaff();

                    OnBlockedState(RoomDiagnosticWarning.RunningResearch);
                    isBlocked = true;
                }
                break;
            case ResearchDepartmentState.StartCycle:
                // StartCycle moves to Cycling on the next check that still finds the boost active.
                // For example, Idle leads to StartCycle, and the following check sets Cycling.
                if (IsAnyBoostActive())
                {
                    _state = ResearchDepartmentState.Cycling;

                    Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData ,(int)_state, _onFastSimulation);

                    _saveDataChanged = true;

                    isBlocked = false;
                }
                else
                {
                    OnBlockedState(RoomDiagnosticWarning.RunningResearch);
                    isBlocked = true;
                }
                break;
            case ResearchDepartmentState.Cycling:                
               // Cycling is never left here. It is blocked only while the node waits for its
               // prize, and the move to EndCycle comes from OnResearchNodeClaim.
               if (_nodeStatus!=null && _nodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize)
                {
                    OnBlockedState(RoomDiagnosticWarning.RunningResearch);
                    isBlocked = true;
                }
                break;
            case ResearchDepartmentState.EndCycle:
                // EndCycle goes back to Idle once the node is completed, clearing the linked staff
                // and blocking until a new boost starts.
                if (_nodeStatus != null && _nodeStatus.IsResearchCompleted)
                {
                    _state = ResearchDepartmentState.Idle;

                    Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData ,(int)_state, _onFastSimulation);

                    _saveDataChanged = true;

                    EndResearchCycle();
                    OnBlockedState(RoomDiagnosticWarning.RunningResearch);
                    isBlocked = true;
                }
                break;
        }

        return isBlocked;
    }

    public void EndResearchCycle()
    {
        // The staff list is cleared, the slot icons are hidden, and the population handler is told
        // that no staff remain.
        _roomProfileData.StaffData.Clear();

        _uiConfig.efficiencyLogic.ToggleAllSlotIcons(false);

        _roomLogic.PopulationLogicHandler.OnStaffRemoved(0);
    }

    public void StartResearchCycle()
    {
        if (IsAnyBoostActive() == false)
            return;
        
        // The state is saved as StartCycle before the working cycle starts, so a reload resumes
        // from StartCycle.
        _state = ResearchDepartmentState.StartCycle;

        Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState( _roomProfileData, (int)_state, _onFastSimulation);

        SetForWorkingCycle();
    }

    public void LinkResearchStaff()
    {
        // This call refreshes _nodeData and _nodeStatus, which the rest of the method reads.
        bool boostActive = this.IsAnyBoostActive();

        if (_nodeStatus == null || !_nodeStatus.IsResearchRunningOrWaiting)
            return;

        _uiConfig.efficiencyLogic.ToggleAllSlotIcons(false);

        _roomProfileData.StaffData.Clear();

        // Negative ids mark empty slots and are skipped, while index i is still used, so each icon
        // stays at its slot position.
        for (int i = 0; i < _nodeData.staffIds.Length; i++)
        {
            if (_nodeData.staffIds[i] < 0)
                continue;
            
            int staffProfId = _nodeData.staffIds[i];

            // Show asigned staff to this cycle
            ProfileStaffData staffProfile = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffProfId);

            if (staffProfile == null)
                continue;

            // The rank comes from the staff definition found through the profile's StaffID, not
            // from the profile id.
            StaffRank rank = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffDataById(staffProfile.StaffID).STAFFRANK;

            _uiConfig.efficiencyLogic.ShowStaffIcon(i, staffProfile.GetEfficiencyIconPath(), _roomLogic.Container.GetNewAssetLoader(), rank);
            _roomProfileData.StaffData.Add(staffProfId);
        }

        // Add the id of staffs taking part it the algorithm
        if(_nodeStatus.IsResearchRunning && _roomLogic.PopulationLogicHandler.gameObject.activeInHierarchy)
            _roomLogic.PopulationLogicHandler.OnStaffAdded(_nodeData.staffIds.Length, _roomData);
    }

    public void SetForWorkingCycle()
    {
        if (IsAnyBoostActive() == false)
            return;

        // The cycle start is taken from the boost's start time, not from the current time.
        Singleton<ProfileManager>.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, _currentBoost.startTime, _onFastSimulation);
        // localTimeSpan is read as minutes. For example, a span of 30 gives 1800 seconds as the
        // generation cycle.
        BaseRoomLapseInSecs = (float)TimeSpan.FromMinutes(_currentBoost.localTimeSpan).TotalSeconds;
        SetGenerationCycle(BaseRoomLapseInSecs);
        _roomLogic.StartWorkingCycle(_onFastSimulation);

        // Staff are linked after the cycle is set, using the node data cached by the boost check
        // above.
        LinkResearchStaff();

        _saveDataChanged = true;
    }

}
