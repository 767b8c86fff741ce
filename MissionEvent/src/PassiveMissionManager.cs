/*
 * Builds the run-time status of every passive mission from the data map and the saved profile, and
 * moves each one through listing, starting, timing, rushing and claiming. startPassiveMissionData
 * must run first: it fills _passiveMissionStatus, and most other methods look ids up with the
 * dictionary indexer. It also adopts the profile's own list as _inListMissions. The hospital view
 * is attached later through onInitHospitalController. Until then, view updates are skipped, but
 * state changes and saves still happen. Claiming a mission re-runs activation for main and passive
 * missions, since a claim can satisfy new conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the passive missions: timed jobs that run in a free department of the mission's type.
/// A passive mission goes Dormant -> InList (its condition holds) -> Processing (started with its
/// staff in a room, the timer runs) -> CompletedWaitPrize (time is up, or rushed) -> Killed (claimed).
/// The timer is the mission's Time in minutes, shortened by the chosen staff's empathy bonus.
/// </summary>
public class PassiveMissionManager : Singleton<PassiveMissionManager>
{
    /// <summary>
    /// Ids are upper-cased before this comparison, so "none", "None" and "NONE" in a narrative list
    /// are all skipped.
    /// </summary>
    private const string c_none = "NONE";

    /// <summary>
    /// Keyed by passive mission id and replaced by a new dictionary on each load, so a reference
    /// taken from PassiveMissionStatus before ResetMissions keeps pointing at the old one.
    /// </summary>
    private Dictionary<string, PassiveMissionStatus> _passiveMissionStatus = new Dictionary<string, PassiveMissionStatus>();
    /// <summary>
    /// After loading, this is the same object as the profile's ListPassiveMissions. Entries are
    /// added when a mission is listed and removed when it is claimed, or on load when their id has
    /// left the data.
    /// </summary>
    private List<ProfileProcessingPassiveMissionData> _inListMissions = new List<ProfileProcessingPassiveMissionData>();
    /// <summary>
    /// Null until onInitHospitalController; every later use checks for null first.
    /// </summary>
    private HospitalMainViewController _hospitalController;

    public Dictionary<string, PassiveMissionStatus> PassiveMissionStatus { get { return _passiveMissionStatus; } }

    /// <summary>
    /// The profile's own list, so adding or removing here changes what gets saved.
    /// </summary>
    public List<ProfileProcessingPassiveMissionData> InListMissions { get { return _inListMissions; } }

    public void startPassiveMissionData()
    {
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        Dictionary<string, ConditionDataEntriesData> conditions = Singleton<DataManager>.Instance.ConditionsDataMap;
        // A fresh dictionary on each call, so in-memory states are dropped and re-read from the
        // profile.
        _passiveMissionStatus = new Dictionary<string, PassiveMissionStatus>();

        foreach (KeyValuePair<string, PassiveMissionEntriesData> pair in Singleton<DataManager>.Instance.PassiveMissionDataMap)
        {
            PassiveMissionStatus status = new PassiveMissionStatus();
            status.id = pair.Key;
            status.passiveMissionData = pair.Value;
            ProfilePassiveMissionData saved;
            // A mission with no saved state, such as one new to the data, starts Dormant.
            status.passiveMissionState = profile.PassiveMissionStates.TryGetValue(pair.Key, out saved) ? saved.passiveMissionState : PassiveMissionStates.Dormant;
            ConditionDataEntriesData condition;
            // A missing or unknown Conditionid leaves the condition null, which checkForActivation
            // treats as met, so such a mission is listed on the first check.
            if (!string.IsNullOrEmpty(pair.Value.Conditionid) && conditions.TryGetValue(pair.Value.Conditionid, out condition))
            {
                status.passiveMissionCondition = condition;
            }
            status.startNarratives = getNarratives(pair.Value.Startnarrative);
            status.endNarratives = getNarratives(pair.Value.Endnarrative);
            _passiveMissionStatus.Add(status.id, status);
        }
        profile.saveNewPassiveMissionData(_passiveMissionStatus);

        // Takes the profile's list itself rather than a copy, then drops entries whose id is no
        // longer in the data, so the indexer lookups below and elsewhere cannot fail on them.
        _inListMissions = profile.ListPassiveMissions;
        _inListMissions.RemoveAll(m => !_passiveMissionStatus.ContainsKey(m.id));
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            ProfileProcessingPassiveMissionData missionData = _inListMissions[i];
            PassiveMissionStates state = _passiveMissionStatus[missionData.id].passiveMissionState;
            // Missions that were running or waiting for their prize when saved get their staff
            // marked busy again with UsedStaffManager.
            if (state == PassiveMissionStates.Processing || state == PassiveMissionStates.CompletedWaitPrize)
            {
                reserveStaff(missionData);
            }
        }
    }

    public void ResetMissions()
    {
        // Reloads from the profile first, so the activation check sees the saved states.
        startPassiveMissionData();
        checkForActivation();
    }

    private static NarrativeDataEntriesData[] getNarratives(string[] ids)
    {
        List<NarrativeDataEntriesData> narratives = new List<NarrativeDataEntriesData>();
        // A null id array gives no iterations, and ids with no narrative in the map are skipped
        // without a warning.
        for (int i = 0; ids != null && i < ids.Length; i++)
        {
            NarrativeDataEntriesData narrative;
            if (!string.IsNullOrEmpty(ids[i]) && ids[i].ToUpperInvariant() != c_none
                && Singleton<DataManager>.Instance.NarrativeDataMap.TryGetValue(ids[i], out narrative))
            {
                narratives.Add(narrative);
            }
        }
        // Returns null instead of an empty array when nothing matched, so callers test for null.
        return narratives.Count > 0 ? narratives.ToArray() : null;
    }

    /// <summary>
    /// Puts the running passive missions back in their rooms when the hospital view opens.
    /// </summary>
    public void onInitHospitalController(HospitalMainViewController hospitalController)
    {
        _hospitalController = hospitalController;
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            ProfileProcessingPassiveMissionData missionData = _inListMissions[i];
            PassiveMissionStates state = _passiveMissionStatus[missionData.id].passiveMissionState;
            // Only missions that are running or waiting for their prize and have a room number of
            // zero or more are put back into a room.
            if ((state == PassiveMissionStates.Processing || state == PassiveMissionStates.CompletedWaitPrize) && missionData.roomNumber >= 0)
            {
                _hospitalController.startPassiveMission(missionData.wingId, missionData);
            }
        }
    }

    /// <summary>
    /// Lists every dormant passive mission whose condition holds (the same rule as main missions).
    /// </summary>
    public void checkForActivation()
    {
        // Collects changes so the HUD update and the save happen once per call, not once per
        // mission.
        bool changed = false;
        foreach (PassiveMissionStatus status in _passiveMissionStatus.Values)
        {
            if (status.passiveMissionState != PassiveMissionStates.Dormant)
            {
                continue;
            }
            ConditionDataEntriesData condition = status.passiveMissionCondition;
            if (condition != null)
            {
                // The episode gate: with Containerepisode 3 while the profile is on episode 2, the
                // mission stays Dormant. A Containerepisode of 0 or an Ignorecontainer flag skips
                // this gate.
                if (!status.passiveMissionData.Ignorecontainer && condition.Containerepisode > 0
                    && condition.Containerepisode != Singleton<ProfileManager>.Instance.LocalProfileData.CurrentMissionContainerEpisode)
                {
                    continue;
                }
                if (!Singleton<MissionManager>.Instance.isConditionMet(condition))
                {
                    continue;
                }
            }
            status.passiveMissionState = PassiveMissionStates.InList;
            // The new list entry carries only the id; wing, room, start time and staff are filled
            // in by startPassiveMission.
            ProfileProcessingPassiveMissionData missionData = new ProfileProcessingPassiveMissionData();
            missionData.id = status.id;
            _inListMissions.Add(missionData);
            Singleton<ProfileManager>.Instance.LocalProfileData.changePassiveMissionState(status.id, status);
            // Analytics reports the mission as started when it is listed, not when its timer
            // starts.
            Singleton<AnalyticsManager>.Instance.GameMissionStarted(status.id, status.passiveMissionData.Eventtrackingid);
            changed = true;
        }
        if (changed)
        {
            if (_hospitalController != null)
            {
                _hospitalController.HudLogic.updateListMissionCount();
            }
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
    }

    /// <summary>
    /// Elapsed and total time of a mission: zero elapsed until it starts; elapsed never passes the
    /// total.
    /// </summary>
    public void updatePassiveMissionData(ProfileProcessingPassiveMissionData missionData, out TimeSpan timePassed, out TimeSpan timeTotal)
    {
        PassiveMissionStatus status = _passiveMissionStatus[missionData.id];
        // Worked example: Time 60 with a bonus of 0.25 gives a factor of 0.75 and a total of 45
        // minutes. A bonus of 1 or more clamps to a zero total, and a negative bonus clamps to the
        // full Time.
        float factor = Mathf.Clamp01(1f - missionData.totalEmpathySkillBonusFactor);
        timeTotal = TimeSpan.FromMinutes(status.passiveMissionData.Time * factor);
        timePassed = TimeSpan.Zero;
        // Finished missions always report the full duration, whatever their start time.
        if (status.passiveMissionState == PassiveMissionStates.CompletedWaitPrize || status.passiveMissionState == PassiveMissionStates.Killed)
        {
            timePassed = timeTotal;
        }
        else if (status.passiveMissionState == PassiveMissionStates.Processing && missionData.startTimeTicks > 0)
        {
            // If the clock reads earlier than the start, the result is negative and is raised to
            // one tick below.
            timePassed = Singleton<TimeManager>.Instance.CurrentTime - new DateTime(missionData.startTimeTicks);
            if (timePassed > timeTotal)
            {
                timePassed = timeTotal;
            }
            if (timePassed <= TimeSpan.Zero)
            {
                // A started mission never reads as "not started".
                timePassed = TimeSpan.FromTicks(1);
            }
        }
    }

    /// <summary>
    /// A department of the mission's type, built, at the minimum level and not running another
    /// passive mission.
    /// </summary>
    public bool hasEmptyDepartment(PassiveMissionEntriesData data)
    {
        return findEmptyDepartment(data) != null;
    }

    private ProfileDepartmentData findEmptyDepartment(PassiveMissionEntriesData data)
    {
        foreach (ProfileDepartmentData department in Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned)
        {
            // Skips departments of another type, those with a ConstructionStartTime above -1, and
            // those below Mindepartmentlevel.
            if (department.Type != data.DEPARTMENTTYPE || department.ConstructionStartTime > -1 || department.Level < data.Mindepartmentlevel)
            {
                continue;
            }
            // Only a Processing mission makes a room busy, so a room whose mission waits for its
            // prize can take another. The first free department in DepartmentsOwned order is
            // returned.
            bool busy = _inListMissions.Exists(m => m.roomNumber == department.RoomNumber && m.wingId == department.WingId
                && _passiveMissionStatus[m.id].passiveMissionState == PassiveMissionStates.Processing);
            if (!busy)
            {
                return department;
            }
        }
        return null;
    }

    /// <summary>
    /// Starts a listed mission: it takes a free room of its type, spends and reserves its staff, and
    /// its timer starts now. Refused (false) without staff and energy or a free room.
    /// </summary>
    public bool startPassiveMission(ProfileProcessingPassiveMissionData missionData)
    {
        PassiveMissionStatus status = _passiveMissionStatus[missionData.id];
        PassiveMissionEntriesData data = status.passiveMissionData;
        // Only InList missions start, so a second call after a successful start returns false.
        if (status.passiveMissionState != PassiveMissionStates.InList)
        {
            return false;
        }
        ProfileDepartmentData department = findEmptyDepartment(data);
        // The caller must have filled missionData.staffIds before calling; they are checked
        // against the mission's staff, energy and skill requirements.
        if (department == null
            || !MissionManager.hasStaffAndEnergy(missionData.staffIds, data.Staff, data.Staffenergyrequired, data.Staffskillrequired, data.Staffskilllevelrequired))
        {
            GameLog.LogWarning("[PassiveMissionManager] Can't start " + missionData.id + ": missing staff, energy or a free department");
            return false;
        }

        missionData.wingId = department.WingId;
        missionData.roomNumber = department.RoomNumber;
        missionData.startTimeTicks = Singleton<TimeManager>.Instance.CurrentTime.Ticks;
        // Slots are paired by index with Staffenergyrequired, and a negative id marks an empty
        // slot. Extra slots beyond either array are ignored.
        for (int i = 0; i < missionData.staffIds.Length && i < data.Staffenergyrequired.Length; i++)
        {
            if (missionData.staffIds[i] >= 0)
            {
                ProfileStaffData staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(missionData.staffIds[i]);
                // Energy is spent even when no hospital view is attached; only the room removal
                // and regenerator calls need the view.
                staffData.updateEnergy(-1 * data.Staffenergyrequired[i]);
                if (_hospitalController != null)
                {
                    ProfileDepartmentData staffDepartment = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(staffData.StaffID);
                    if (staffDepartment != null)
                    {
                        _hospitalController.RemoveStaffFromDepartment(staffDepartment.WingId, staffDepartment.RoomNumber, staffData.StaffID);
                    }
                    _hospitalController.StaffEnergyRegenerator.onStaffAssignedToTask(staffData);
                }
            }
        }
        // Reserves staff only after energy is taken, so the same staff list drives both steps.
        reserveStaff(missionData);

        status.passiveMissionState = PassiveMissionStates.Processing;
        Singleton<ProfileManager>.Instance.LocalProfileData.changePassiveMissionState(status.id, status);
        if (_hospitalController != null)
        {
            _hospitalController.startPassiveMission(missionData.wingId, missionData);
        }
        Singleton<ProfileManager>.Instance.SaveProfile(true);
        return true;
    }

    /// <summary>
    /// Moves every running mission whose time is up to waiting for its prize.
    /// </summary>
    public bool checkMissionsCompletion()
    {
        bool completed = false;
        // Uses the same time rule as the display, so a mission completes exactly when its bar
        // reads full. A zero total completes on the next check.
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            ProfileProcessingPassiveMissionData missionData = _inListMissions[i];
            PassiveMissionStatus status = _passiveMissionStatus[missionData.id];
            if (status.passiveMissionState != PassiveMissionStates.Processing)
            {
                continue;
            }
            TimeSpan passed;
            TimeSpan total;
            updatePassiveMissionData(missionData, out passed, out total);
            if (passed >= total)
            {
                status.passiveMissionState = PassiveMissionStates.CompletedWaitPrize;
                Singleton<ProfileManager>.Instance.LocalProfileData.changePassiveMissionState(status.id, status);
                completed = true;
            }
        }
        if (completed)
        {
            if (_hospitalController != null)
            {
                _hospitalController.HudLogic.updateReadyToClaimIcons();
            }
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
        // True when at least one mission moved to CompletedWaitPrize on this call.
        return completed;
    }

    /// <summary>
    /// Ends a running mission now; the price was already taken by the rush pop-up.
    /// </summary>
    public void rushPassiveMission(ProfileProcessingPassiveMissionData missionData, int cost, CurrencyTypes currencyType)
    {
        PassiveMissionStatus status = _passiveMissionStatus[missionData.id];
        // Does nothing unless the mission is Processing; cost and currency are only written to the
        // log here.
        if (status.passiveMissionState != PassiveMissionStates.Processing)
        {
            return;
        }
        GameLog.Log("[PassiveMissionManager] Rushed " + missionData.id + " for " + cost + " " + currencyType);
        status.passiveMissionState = PassiveMissionStates.CompletedWaitPrize;
        Singleton<ProfileManager>.Instance.LocalProfileData.changePassiveMissionState(status.id, status);
        if (_hospitalController != null)
        {
            _hospitalController.HudLogic.updateReadyToClaimIcons();
        }
    }

    /// <summary>
    /// Claims a finished mission: it leaves the list and its room, its staff are freed, its rewards
    /// are paid (money with the staff skill bonus) and it is Killed.
    /// </summary>
    public void giveListMissionReward(ProfileProcessingPassiveMissionData missionData)
    {
        PassiveMissionStatus status = _passiveMissionStatus[missionData.id];
        if (status.passiveMissionState != PassiveMissionStates.CompletedWaitPrize)
        {
            GameLog.LogError("[PassiveMissionManager] Passive mission " + missionData.id + " is not ready to claim");
            return;
        }
        PassiveMissionEntriesData data = status.passiveMissionData;
        // Removed from the list before payout, so the HUD count updated below no longer includes
        // it.
        _inListMissions.Remove(missionData);
        for (int i = 0; i < missionData.staffIds.Length; i++)
        {
            int staffId = missionData.staffIds[i];
            // The regenerator is told only when UsedStaffManager actually held a passive-mission
            // reservation for this id.
            if (staffId >= 0 && UsedStaffManager.Instance.Remove(staffId, StaffAssignationType.PassiveMission) && _hospitalController != null)
            {
                _hospitalController.StaffEnergyRegenerator.onStaffUnassignedFromTask(Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId));
            }
        }
        if (_hospitalController != null && missionData.roomNumber >= 0)
        {
            _hospitalController.endPassiveMission(missionData.wingId, missionData);
            _hospitalController.HudLogic.updateListMissionCount();
        }

        // Reward types and amounts are paired by index; entries past the shorter array are
        // ignored.
        for (int i = 0; i < data.Rewardstype.Length && i < data.Rewardsamount.Length; i++)
        {
            MissionRewardType type = Constants.ParseEnum<MissionRewardType>(data.Rewardstype[i]);
            int amount = MissionManager.ParseRewardAmount(type, data.Rewardsamount[i]);
            if (type == MissionRewardType.SoftCurrency)
            {
                // Only soft currency gets the staff skill bonus: 200 with a factor of 0.15 becomes
                // 200 plus 30, so 230.
                amount += Constants.RoundToClosestInt(amount * missionData.totalStaffSkillBonusFactor);
            }
            // The amount is passed by reference, so giveReward may change it.
            Singleton<MissionManager>.Instance.giveReward(ref amount, type, MissionManager.ParseRewardId(type, data.Rewardsamount[i]), data.Entryid, null, Constants.REASON_REWARD_MISSION);
        }

        // Marked Killed only after payout. Main missions are then checked before passive ones, so
        // both see the claim.
        status.passiveMissionState = PassiveMissionStates.Killed;
        Singleton<ProfileManager>.Instance.LocalProfileData.changePassiveMissionState(status.id, status);
        Singleton<ProfileManager>.Instance.SaveProfile(true);
        Singleton<MissionManager>.Instance.checkNewMissionsActivation(false);
        checkForActivation();
    }

    /// <summary>
    /// Used on load and on start; negative ids are empty slots and are skipped.
    /// </summary>
    private void reserveStaff(ProfileProcessingPassiveMissionData missionData)
    {
        for (int i = 0; i < missionData.staffIds.Length; i++)
        {
            if (missionData.staffIds[i] >= 0)
            {
                UsedStaffManager.Instance.Add(missionData.staffIds[i], StaffAssignationType.PassiveMission, missionData.id);
            }
        }
    }

    public int missionsReadyToClaim()
    {
        int count = 0;
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            // Counts only listed missions, so a Killed mission never counts.
            if (_passiveMissionStatus[_inListMissions[i].id].passiveMissionState == PassiveMissionStates.CompletedWaitPrize)
            {
                count++;
            }
        }
        return count;
    }

    public bool isMissionBlockedByPlayerLevel(PassiveMissionStatus status)
    {
        // True when the player's level is strictly below Playerlevelrequired; a requirement of 0
        // never blocks.
        return Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level < status.passiveMissionData.Playerlevelrequired;
    }

    public bool isEpisodePieceMission(PassiveMissionEntriesData data)
    {
        // Matches reward types by the exact enum name string stored in the data.
        return data != null && Array.IndexOf(data.Rewardstype, MissionRewardType.EpisodePiece.ToString()) >= 0;
    }

    /// <summary>
    /// Listed and not yet started, or running.
    /// </summary>
    public bool isMissionActive(string missionId)
    {
        PassiveMissionStatus status;
        if (missionId == null || !_passiveMissionStatus.TryGetValue(missionId, out status))
        {
            return false;
        }
        return status.passiveMissionState == PassiveMissionStates.InList || status.passiveMissionState == PassiveMissionStates.Processing;
    }

    public bool isMissionInList(string missionId)
    {
        // True in any state, as long as the mission is still listed, including while waiting for
        // its prize.
        return _inListMissions.Exists(m => m.id == missionId);
    }

    public PassiveMissionEntriesData getPassiveMissionDataOfStaff(int staffId)
    {
        // Only staff reserved for a passive mission are looked up; the reservation's id names the
        // mission, and an id not in the data gives null.
        if (!UsedStaffManager.Instance.IsBusy(staffId, StaffAssignationType.PassiveMission))
        {
            return null;
        }
        PassiveMissionStatus status;
        return _passiveMissionStatus.TryGetValue(UsedStaffManager.Instance.GetStaffAsignationData(staffId).id, out status) ? status.passiveMissionData : null;
    }
}
