/*
 * Builds one status per mission entry in the data, merges the saved profile state into it, and
 * binds the profile's list and hidden list, so adding or removing entries here is what gets saved.
 * checkNewMissionsActivation moves Dormant missions that canActivate allows into one of those
 * lists; checkMissionsCompletion measures each active mission through getDataValue and
 * checkCompletition; giveListMissionReward claims. Every completion or claim recomputes the season
 * episode progress and runs activation and the passive missions' check again, so one finished
 * mission can start the next. Staff chosen for a listed mission are reserved in UsedStaffManager
 * from its completion until its claim or kill. Rewards for missions, level ups, store packs and
 * research all pay out through giveReward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the main missions: their state, the list the player sees (and the hidden ones that count
/// without showing), activation by condition and season episode, completion by the counted
/// objective, claiming and the rewards every mission kind pays out through here.
/// A mission goes Dormant -> InList (or ActiveHidden) -> CompletedWaitPrize -> Killed; a repeating
/// mission goes back to Dormant after its claim until its repeat time.
/// </summary>
public class MissionManager : Singleton<MissionManager>
{
    /// <summary>
    /// Marker for an empty slot in the data's id arrays. isNone and getNarratives compare it after
    /// ToUpperInvariant, so "none" and "None" count too; isNone also treats an empty or null string
    /// as empty.
    /// </summary>
    private const string c_none = "NONE";

    /// <summary>
    /// Keyed by mission id, with one entry per MissionDataMap entry. startMissionData replaces the
    /// whole dictionary, so a MissionStatus held from before that call is no longer the one updated
    /// here.
    /// </summary>
    private Dictionary<string, MissionStatus> _missionStatus = new Dictionary<string, MissionStatus>();
    /// <summary>
    /// These are empty lists of their own until startMissionData assigns the profile's ListMissions
    /// and HiddenMissions to them. Later code indexes _missionStatus by the ids they hold, so they
    /// must only hold ids present in it.
    /// </summary>
    private List<ProfileActiveMissionData> _inListMissions = new List<ProfileActiveMissionData>();
    private List<ProfileActiveMissionData> _hiddenMissions = new List<ProfileActiveMissionData>();
    private HospitalMainViewController _hospitalController;

    /// <summary>
    /// Each stays here until checkForQueuedSeasonEndPopUp or checkForQueuedRecruitmentScene shows
    /// it and clears the slot, so it is shown once. Queuing again before then replaces the earlier
    /// one.
    /// </summary>
    private MissionSeasonEndPopUpModel _queuedSeasonEndPopUp;
    private StoreRecruitmentSceneModel _queuedRecruitmentScene;
    /// <summary>
    /// Tool indices used in the running surgery, each kept once. They stay here until
    /// SetCurrentMissionsToolsUsage or SetCurrentMissionsDragToolsUsage writes them to the profile
    /// and clears the list.
    /// </summary>
    private readonly List<int> _currentToolsUsage = new List<int>();
    private readonly List<int> _currentDragToolsUsage = new List<int>();
    /// <summary>
    /// Ids of missions whose god voices are queued on the current hospital view. A false
    /// HashSet.Add in updateGodVoices, or a false Remove in removeGodVoices, keeps voices from
    /// being added or removed twice.
    /// </summary>
    private readonly HashSet<string> _godVoiceMissions = new HashSet<string>();

    public Dictionary<string, MissionStatus> MissionStatus { get { return _missionStatus; } }

    /// <summary>
    /// The profile's own list, so adding or removing here changes what gets saved.
    /// </summary>
    public List<ProfileActiveMissionData> InListMissions { get { return _inListMissions; } }

    public HospitalMainViewController HospitalController
    {
        get { return _hospitalController; }
        set
        {
            // A new hospital view holds none of the god voices queued on the old one.
            if (_hospitalController != value)
            {
                _godVoiceMissions.Clear();
            }
            _hospitalController = value;
        }
    }

    /// <summary>
    /// Null when no season's episode range holds the profile's current episode.
    /// </summary>
    public MissionSeasonsEntriesData CurrentSeasonData { get; private set; }
    /// <summary>
    /// Set only by updateSeasonEpisodeProgress, as a fraction from 0 to 1. When the episode moves
    /// on, LastSeasonEpisodeProgress keeps the bar's earlier value and HasSeasonEpisodeChanged is
    /// set, for outside code to read and clear.
    /// </summary>
    public float CurrentSeasonEpisodeProgress { get; private set; }
    public float LastSeasonEpisodeProgress { get; private set; }
    public bool HasSeasonEpisodeChanged { get; set; }

    #region Initialization

    /// <summary>
    /// Builds every mission status from the data and the saved profile, binds the profile lists and
    /// re-reserves the staff of missions that wait for their prize.
    /// </summary>
    public void startMissionData()
    {
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        Dictionary<string, ConditionDataEntriesData> conditions = Singleton<DataManager>.Instance.ConditionsDataMap;
        // A new dictionary rather than a cleared one, so the old statuses are dropped along with
        // flags such as hasShowNarrative, which the loop further down rebuilds from the profile.
        _missionStatus = new Dictionary<string, MissionStatus>();

        foreach (KeyValuePair<string, MissionDataEntriesData> pair in Singleton<DataManager>.Instance.MissionDataMap)
        {
            MissionStatus status = new MissionStatus();
            status.id = pair.Key;
            status.missionData = pair.Value;
            status.missionState = MissionStates.Dormant;

            ProfileMissionData saved;
            // Saved state overrides the Dormant default. A saved tick count of 0 becomes
            // DateTime.MinValue; no current time is before that, so it never holds a repeat back.
            if (profile.MissionStates.TryGetValue(pair.Key, out saved))
            {
                status.missionState = saved.missionState;
                status.repeatTimes = saved.repeatTimes;
                status.nextTimeToRepeat = new DateTime(saved.nextTimeToRepeatTicks);
            }

            ConditionDataEntriesData condition;
            // An empty condition id, or one missing from ConditionsDataMap, leaves
            // missionCondition null. canActivate then lets the mission start with only its repeat
            // time checked, and getEpisodeProgress leaves the mission out.
            if (!string.IsNullOrEmpty(pair.Value.Conditionid) && conditions.TryGetValue(pair.Value.Conditionid, out condition))
            {
                status.missionCondition = condition;
            }
            status.missionNarratives = getNarratives(pair.Value.Narrativeids);
            status.missionEndNarratives = getNarratives(pair.Value.Endnarrativeids);
            _missionStatus.Add(status.id, status);
        }

        profile.saveNewMissionData(_missionStatus);

        _inListMissions = profile.ListMissions;
        _hiddenMissions = profile.HiddenMissions;
        // Saved entries whose mission no longer exists in the data are dropped here. The rest of
        // the class reads _missionStatus[id] with the indexer, which throws KeyNotFoundException
        // for an unknown id.
        _inListMissions.RemoveAll(m => !_missionStatus.ContainsKey(m.id));
        _hiddenMissions.RemoveAll(m => !_missionStatus.ContainsKey(m.id));

        foreach (MissionStatus status in _missionStatus.Values)
        {
            // A mission waiting for its prize must be in the list, or it could never be claimed.
            if (status.missionState == MissionStates.CompletedWaitPrize && !_inListMissions.Exists(m => m.id == status.id))
            {
                ProfileActiveMissionData activeData = new ProfileActiveMissionData();
                activeData.id = status.id;
                _inListMissions.Add(activeData);
            }
        }

        // This pass also covers the entries just added above. Staff of a mission waiting for its
        // prize are reserved again under MainMission with the mission id, as completeListMission
        // does, so they stay busy until the claim. Negative ids are empty slots.
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            ProfileActiveMissionData activeData = _inListMissions[i];
            MissionStatus status = _missionStatus[activeData.id];
            // hasShowNarrative lives on the rebuilt status, so it is restored from the saved
            // count; any showing at all counts.
            status.hasShowNarrative = activeData.narrativeShowCount > 0;
            if (status.missionState == MissionStates.CompletedWaitPrize)
            {
                for (int j = 0; j < activeData.staffIds.Length; j++)
                {
                    if (activeData.staffIds[j] >= 0)
                    {
                        UsedStaffManager.Instance.Add(activeData.staffIds[j], StaffAssignationType.MainMission, activeData.id);
                    }
                }
            }
        }

        // Only the current season is looked up here; CurrentSeasonEpisodeProgress is not computed
        // until updateSeasonEpisodeProgress runs.
        updateCurrentSeason();
    }

    public void ResetMissions()
    {
        startMissionData();
        // The forced save writes the profile even when no mission is activated.
        checkNewMissionsActivation(true);
    }

    /// <summary>
    /// Narrative ids map to narrative entries; an empty list, or one holding only "NONE" or unknown
    /// ids, gives null (no narrative).
    /// </summary>
    private static NarrativeDataEntriesData[] getNarratives(string[] ids)
    {
        if (ids == null)
        {
            return null;
        }
        List<NarrativeDataEntriesData> narratives = new List<NarrativeDataEntriesData>();
        for (int i = 0; i < ids.Length; i++)
        {
            NarrativeDataEntriesData narrative;
            // Ids are looked up in NarrativeDataMap exactly as written; only the NONE test ignores
            // case.
            if (!string.IsNullOrEmpty(ids[i]) && ids[i].ToUpperInvariant() != c_none
                && Singleton<DataManager>.Instance.NarrativeDataMap.TryGetValue(ids[i], out narrative))
            {
                narratives.Add(narrative);
            }
        }
        // An empty result becomes null, so callers test for null rather than for length zero.
        // Example: {"NONE"} and an id missing from NarrativeDataMap both give null.
        return narratives.Count > 0 ? narratives.ToArray() : null;
    }

    #endregion

    #region Activation

    /// <summary>
    /// Puts in the list (or the hidden list) every dormant mission whose condition, episode and
    /// repeat time allow it, but the one sitting out, then saves when anything changed or a save is forced.
    /// </summary>
    public void checkNewMissionsActivation(bool forceSave, MissionStatus sittingOut = null)
    {
        bool changed = false;
        // Each mission's state is read when the loop reaches it. A mission killed by an earlier
        // activation in the same pass is no longer Dormant and is skipped. A mission activated
        // earlier can satisfy a later mission's in-progress condition, so the result depends on
        // the dictionary's order.
        foreach (MissionStatus status in new List<MissionStatus>(_missionStatus.Values))
        {
            // sittingOut is compared by reference, so it must be the MissionStatus object held in
            // _missionStatus.
            if (status != sittingOut && status.missionState == MissionStates.Dormant && canActivate(status))
            {
                activateMission(status);
                changed = true;
            }
        }

        // God voices and the HUD count are refreshed only when some mission moved; the save below
        // also happens when forceSave is set on its own.
        if (changed)
        {
            updateGodVoices();
            if (_hospitalController != null)
            {
                _hospitalController.HudLogic.updateListMissionCount();
            }
        }
        if (changed || forceSave)
        {
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
    }

    /// <summary>
    /// Run when the mission list opens: brings in missions whose repeat time has come and any other
    /// dormant mission now allowed.
    /// </summary>
    public void checkListedForActivation(bool forceSave)
    {
        checkNewMissionsActivation(forceSave);
    }

    /// <summary>
    /// On a level up: missions locked by level may now start, and conditions on the level may pass.
    /// </summary>
    public void checkMissionActivationByPlayerLevel(int level)
    {
        checkNewMissionsActivation(false);
        if (_hospitalController != null)
        {
            _hospitalController.HudLogic.updateReadyToClaimIcons();
        }
    }

    private bool canActivate(MissionStatus status)
    {
        // Repeat gate, applied only after a first claim (repeatTimes above 0). Example: a mission
        // claimed with Daystorepeat 2 stays Dormant until two days after the claim, by
        // TimeManager's clock.
        if (status.repeatTimes > 0 && Singleton<TimeManager>.Instance.CurrentTime < status.nextTimeToRepeat)
        {
            return false;
        }
        ConditionDataEntriesData condition = status.missionCondition;
        if (condition == null)
        {
            return true;
        }
        // Episode gate: a Containerepisode of 0 or less, or a mission flagged Ignorecontainer,
        // skips it. Example: a condition for episode 3 keeps the mission Dormant while the profile
        // is on episode 2.
        if (!status.missionData.Ignorecontainer && condition.Containerepisode > 0
            && condition.Containerepisode != Singleton<ProfileManager>.Instance.LocalProfileData.CurrentMissionContainerEpisode)
        {
            return false;
        }
        return isConditionMet(condition);
    }

    /// <summary>
    /// Every part must hold: the main narrative thread reached (a mission at thread N needs N-1
    /// thread missions claimed), the missions that must have succeeded or be in progress, and each
    /// counted value against its amount (Over: at least; Less: below). A family named by a
    /// ConditionTypes member tests the last surgery instead.
    /// </summary>
    public bool isConditionMet(ConditionDataEntriesData condition)
    {
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        // Thread check: a condition with Mainnarrativethread 5 needs the profile's thread at 4 or
        // more; a value of 0 or less skips the check.
        if (condition.Mainnarrativethread > 0 && profile.MainNarrativeThread < condition.Mainnarrativethread - 1)
        {
            return false;
        }
        // NONE or empty entries are skipped, so an empty array, or one holding only such entries,
        // passes.
        for (int i = 0; i < condition.Missionidssucceed.Length; i++)
        {
            if (!isNone(condition.Missionidssucceed[i]) && !hasMissionSucceeded(condition.Missionidssucceed[i]))
            {
                return false;
            }
        }
        for (int i = 0; i < condition.Missionidsinprogress.Length; i++)
        {
            string inProgress = condition.Missionidsinprogress[i];
            // An in-progress id passes when either this manager or the passive mission manager has
            // it active. With no passive manager, only main missions count.
            if (!isNone(inProgress) && !isMissionActive(inProgress)
                && !(Singleton<PassiveMissionManager>.Instance != null && Singleton<PassiveMissionManager>.Instance.isMissionActive(inProgress)))
            {
                return false;
            }
        }
        for (int i = 0; i < condition.Conditionfamily.Length; i++)
        {
            string familyName = condition.Conditionfamily[i];
            if (isNone(familyName))
            {
                continue;
            }
            ConditionTypes conditionType;
            // The name is tried against ConditionTypes before ObjectiveFamily. Only
            // FailedLastOperation asks for a failed last surgery; any other ConditionTypes member
            // asks for a successful one. With no surgeries on record, the condition fails either
            // way.
            if (Enum.TryParse(familyName, out conditionType))
            {
                List<ProfileSurgeryData> surgeries = profile.LastSurgeries;
                if (surgeries.Count == 0)
                {
                    return false;
                }
                bool lastFailed = surgeries[surgeries.Count - 1].failed;
                if ((conditionType == ConditionTypes.FailedLastOperation) != lastFailed)
                {
                    return false;
                }
                continue;
            }
            ObjectiveFamily family;
            if (!Enum.TryParse(familyName, out family))
            {
                // A family name that parses as neither enum fails the whole condition instead of
                // being ignored.
                GameLog.LogError("[MissionManager] Unknown condition family " + familyName + " in condition " + condition.Entryid);
                return false;
            }
            // Id, amount and direction are parallel arrays read at the family's index. Where one
            // array is shorter, the defaults are an empty id, an amount of 0 and Over.
            string id = i < condition.Conditionid.Length ? condition.Conditionid[i] : string.Empty;
            int amount = i < condition.Conditionamount.Length ? condition.Conditionamount[i] : 0;
            ConditionDirection direction = ConditionDirection.Over;
            if (i < condition.Conditiondirection.Length)
            {
                Enum.TryParse(condition.Conditiondirection[i], out direction);
            }
            int value = getDataValue(family, id);
            // Over needs value >= amount; Less needs value < amount. Example: with value 4 and
            // amount 5, Over fails and Less passes; with value 5, Less fails. Over with amount 0
            // passes for any value of 0 or more.
            if (direction == ConditionDirection.Over ? value < amount : value >= amount)
            {
                return false;
            }
        }
        return true;
    }

    private static bool isNone(string value)
    {
        return string.IsNullOrEmpty(value) || value.ToUpperInvariant() == c_none;
    }

    /// <summary>
    /// A main mission done (waiting for its prize, completed, claimed or claimed once before), or a
    /// passive mission of that id done.
    /// </summary>
    private bool hasMissionSucceeded(string missionId)
    {
        MissionStatus status;
        if (!_missionStatus.TryGetValue(missionId, out status))
        {
            PassiveMissionStatus passiveStatus;
            return Singleton<PassiveMissionManager>.Instance != null
                && Singleton<PassiveMissionManager>.Instance.PassiveMissionStatus.TryGetValue(missionId, out passiveStatus)
                && (passiveStatus.passiveMissionState == PassiveMissionStates.CompletedWaitPrize || passiveStatus.passiveMissionState == PassiveMissionStates.Killed);
        }
        // repeatTimes above 0 means the mission was claimed at least once, so a repeating mission
        // back in Dormant still counts as succeeded.
        return status.missionState == MissionStates.CompletedWaitPrize || status.missionState == MissionStates.Completed
            || status.missionState == MissionStates.Killed || status.repeatTimes > 0;
    }

    private void activateMission(MissionStatus status)
    {
        // Missions named to end when this one starts are killed first, which releases their staff
        // and god voices.
        killMissions(status.missionData.Missionstokillonstart);

        ProfileActiveMissionData activeData = new ProfileActiveMissionData();
        activeData.id = status.id;
        // A Local objective records the counted value now, so checkCompletition measures only the
        // change from this moment. A Global objective leaves initialAmount unset here.
        if (status.missionData.OBJECTIVEAMOUNTTYPE == ObjectiveAmountType.Local)
        {
            activeData.initialAmount = getDataValue(status.missionData.OBJECTIVEFAMILY, status.missionData.Objectiveid);
        }
        status.hasShowNarrative = false;

        // Appearsinlist alone picks the list: shown missions become InList; the others become
        // ActiveHidden and count without being shown.
        if (status.missionData.Appearsinlist)
        {
            status.missionState = MissionStates.InList;
            _inListMissions.Add(activeData);
        }
        else
        {
            status.missionState = MissionStates.ActiveHidden;
            _hiddenMissions.Add(activeData);
        }
        Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(status.id, status);

        Singleton<AnalyticsManager>.Instance.GameMissionStarted(status.id, status.missionData.Eventtrackingid, AnalyticsManager.MissionTypeIdentifier.Main,
            status.missionData.OBJECTIVEFAMILY, status.missionData.Objectiveid);
    }

    /// <summary>
    /// Ends the named missions at once wherever they are, without rewards.
    /// </summary>
    private void killMissions(string[] missionIds)
    {
        if (missionIds == null)
        {
            return;
        }
        for (int i = 0; i < missionIds.Length; i++)
        {
            MissionStatus status;
            if (isNone(missionIds[i]) || !_missionStatus.TryGetValue(missionIds[i], out status) || status.missionState == MissionStates.Killed)
            {
                continue;
            }
            // Staff are released only for a listed entry.
            ProfileActiveMissionData activeData = _inListMissions.Find(m => m.id == status.id);
            if (activeData != null)
            {
                releaseStaff(activeData);
                _inListMissions.Remove(activeData);
            }
            // This class never reserves staff for hidden entries, so they are only removed.
            _hiddenMissions.RemoveAll(m => m.id == status.id);
            removeGodVoices(status.missionData);
            // Later kills skip a Killed mission through the check above, and
            // checkNewMissionsActivation, which only looks at Dormant missions, never picks it.
            status.missionState = MissionStates.Killed;
            Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(status.id, status);
        }
    }

    #endregion

    #region Completion

    /// <summary>
    /// Counts progress of every listed and hidden mission. A listed mission that reaches its
    /// objective waits for its prize; a hidden one pays at once and is Completed.
    /// </summary>
    public bool checkMissionsCompletion(bool forceSave)
    {
        bool completed = false;
        // Walking from the end lets RemoveAt(i) in the hidden loop drop an entry without shifting
        // the ones still to be visited. In the listed loop only InList entries are measured;
        // entries already waiting for their prize stay in the list and are passed over.
        for (int i = _inListMissions.Count - 1; i >= 0; i--)
        {
            ProfileActiveMissionData activeData = _inListMissions[i];
            MissionStatus status = _missionStatus[activeData.id];
            if (status.missionState != MissionStates.InList)
            {
                continue;
            }
            // forceSave is passed by reference, so a progress change in any mission turns it on
            // for the save decision at the end.
            if (checkCompletion(status.missionData, activeData, ref forceSave))
            {
                completeListMission(status, activeData);
                completed = true;
            }
        }
        for (int i = _hiddenMissions.Count - 1; i >= 0; i--)
        {
            ProfileActiveMissionData activeData = _hiddenMissions[i];
            MissionStatus status = _missionStatus[activeData.id];
            // Hidden missions are measured without a state check. One that completes leaves the
            // hidden list at once, pays out with no staff bonus and becomes Completed without
            // waiting for a claim.
            if (checkCompletion(status.missionData, activeData, ref forceSave))
            {
                _hiddenMissions.RemoveAt(i);
                if (status.missionData.Hasaward)
                {
                    giveMissionRewards(status.missionData.Missionrewardtype, status.missionData.Missionrewardamount, status.id, 0f);
                }
                status.missionState = MissionStates.Completed;
                Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(status.id, status);
                // Missions that this one ends on finishing are killed after its own state is
                // stored as Completed.
                killMissions(status.missionData.Missionstokillonfinish);
                completed = true;
            }
        }

        // The HUD's ready-to-claim icons are refreshed on every call, whether or not anything
        // completed.
        if (_hospitalController != null)
        {
            _hospitalController.HudLogic.updateReadyToClaimIcons();
        }
        // A completion starts a chain. The episode progress may move the episode on, activation
        // then runs with a forced save that writes the profile, and passive missions get their
        // check. Without a completion, the profile is saved only when forced or when some progress
        // changed.
        if (completed)
        {
            updateSeasonEpisodeProgress();
            checkNewMissionsActivation(true);
            checkPassiveActivation();
        }
        else if (forceSave)
        {
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
        return completed;
    }

    /// <summary>
    /// Passive missions may wait on main missions, so they are checked when one is done.
    /// </summary>
    private static void checkPassiveActivation()
    {
        if (Singleton<PassiveMissionManager>.Instance != null)
        {
            Singleton<PassiveMissionManager>.Instance.checkForActivation();
        }
    }

    private bool checkCompletion(MissionDataEntriesData data, ProfileActiveMissionData activeData, ref bool forceSave)
    {
        // The progress fields of activeData are passed by reference, so checkCompletition writes
        // the new progress straight into the profile entry.
        return checkCompletition(data.Entryid, data.OBJECTIVEFAMILY, data.Objectiveid, data.OBJECTIVEAMOUNTTYPE, data.OBJECTIVEAMOUNTDIRECTION,
            data.Objectiveamount, ref activeData.initialAmount, ref activeData.objectiveProgress, ref forceSave);
    }

    /// <summary>
    /// The objective rule shared by every mission kind. Local counts the change since the mission
    /// was taken (initialAmount), Global the value itself; Up needs the amount reached, Down a drop
    /// by the amount (Local) or a value at or below it (Global). Progress is stored, and a change asks
    /// for a save. Donation missions complete only through their call to action.
    /// </summary>
    public bool checkCompletition(string id, ObjectiveFamily family, string objectiveId, ObjectiveAmountType amountType, ObjectiveAmountDirection direction,
        int amount, ref int initialAmount, ref int objectiveProgress, ref bool forceSave)
    {
        // Donation missions never complete by counting; only the donation call to action completes
        // them, through forceCompleteListMission.
        if (family == ObjectiveFamily.Donation)
        {
            return false;
        }
        int value = getDataValue(family, objectiveId);
        int progress;
        bool done;
        if (amountType == ObjectiveAmountType.Local)
        {
            // Local Up counts the rise since activation, Local Down the fall. Example: Local Up
            // with initial 3, now 8 and amount 5 gives progress 5, so done. Local Down with
            // initial 10, now 6 and amount 5 gives 4, so not done.
            progress = direction == ObjectiveAmountDirection.Up ? value - initialAmount : initialAmount - value;
            done = progress >= amount;
        }
        else
        {
            // Global compares the value itself. Example: Global Down with value 2 and amount 3 is
            // done, and the stored progress is the value, 2, not a drop.
            progress = value;
            done = direction == ObjectiveAmountDirection.Up ? value >= amount : value <= amount;
        }
        // Progress is kept between 0 and the amount, or at 0 when the amount is negative. Example:
        // Local Up with initial 3, now 20 and amount 5 gives 17, stored as 5. A value under the
        // initial one gives a negative number, stored as 0.
        progress = Mathf.Clamp(progress, 0, Mathf.Max(amount, 0));
        // Only a changed number raises forceSave; this method never lowers it.
        if (progress != objectiveProgress)
        {
            objectiveProgress = progress;
            forceSave = true;
        }
        return done;
    }

    /// <summary>
    /// The mission waits for its prize; its staff stay reserved and out of their departments until
    /// the claim.
    /// </summary>
    private void completeListMission(MissionStatus status, ProfileActiveMissionData activeData)
    {
        status.missionState = MissionStates.CompletedWaitPrize;
        Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(status.id, status);
        // Negative ids are empty slots. Each chosen staff member is reserved under MainMission
        // with the mission id. With a hospital view, they are also taken out of the room they were
        // assigned to and reported to the energy regenerator as on a task.
        for (int i = 0; i < activeData.staffIds.Length; i++)
        {
            int staffId = activeData.staffIds[i];
            if (staffId < 0)
            {
                continue;
            }
            UsedStaffManager.Instance.Add(staffId, StaffAssignationType.MainMission, activeData.id);
            // These steps need a hospital view. Without one, the reservation above is still made
            // but the staff member stays in their room.
            if (_hospitalController != null)
            {
                ProfileDepartmentData department = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(staffId);
                if (department != null)
                {
                    _hospitalController.RemoveStaffFromDepartment(department.WingId, department.RoomNumber, staffId);
                }
                _hospitalController.StaffEnergyRegenerator.onStaffAssignedToTask(Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId));
            }
        }
    }

    private void releaseStaff(ProfileActiveMissionData activeData)
    {
        for (int i = 0; i < activeData.staffIds.Length; i++)
        {
            int staffId = activeData.staffIds[i];
            // The energy regenerator is told only when Remove reports that the MainMission
            // reservation was dropped and a hospital view exists.
            if (staffId >= 0 && UsedStaffManager.Instance.Remove(staffId, StaffAssignationType.MainMission) && _hospitalController != null)
            {
                _hospitalController.StaffEnergyRegenerator.onStaffUnassignedFromTask(Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId));
            }
        }
    }

    /// <summary>
    /// Claims a mission waiting for its prize: it leaves the list, its staff are freed, the rewards
    /// are paid (money with the staff skill bonus), the missions it ends are killed, the main thread
    /// moves on, and the mission is Killed, or Dormant until its repeat time while repeats remain.
    /// onDone runs once all of that is saved.
    /// </summary>
    public void giveListMissionReward(ProfileActiveMissionData missionData, Action onDone)
    {
        MissionStatus status = _missionStatus[missionData.id];
        MissionDataEntriesData data = status.missionData;
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;

        // By the time activation runs at the end of this method, the claimed entry is out of the
        // list and its staff are free for other missions.
        _inListMissions.Remove(missionData);
        releaseStaff(missionData);
        removeGodVoices(data);

        Singleton<AnalyticsManager>.Instance.GameMissionClaim(data.Entryid, data.Eventtrackingid, data.GROUPTYPE, data.Missionrewardtype, data.Missionrewardamount,
            AnalyticsManager.MissionTypeIdentifier.Main, true, data.OBJECTIVEFAMILY, data.Objectiveid);
        if (data.Hasaward)
        {
            // Only this path passes the staff skill bonus, and giveMissionRewards applies it to
            // soft currency alone.
            giveMissionRewards(data.Missionrewardtype, data.Missionrewardamount, data.Entryid, missionData.totalStaffSkillBonusFactor);
        }

        // Kills named for the finish also run on a claim, after payment and before the thread
        // moves.
        killMissions(data.Missionstokillonfinish);
        // The main narrative thread only moves forward; a claimed mission's thread at or below the
        // profile's is ignored.
        if (status.missionCondition != null && status.missionCondition.Mainnarrativethread > profile.MainNarrativeThread)
        {
            Singleton<ProfileManager>.Instance.JumpToMainNarrativeThread(status.missionCondition.Mainnarrativethread);
        }

        // Repeatetimes counts the runs after the first. Example: with 2, the first claim takes
        // repeatTimes from 0 to 1 and the second from 1 to 2, both back to Dormant. The third
        // claim finds 2 not below 2 and kills the mission, so it is claimed three times in all.
        if (status.repeatTimes < data.Repeatetimes)
        {
            status.repeatTimes++;
            // The wait starts at the claim, on TimeManager's clock. Daystorepeat 0 lets the repeat
            // start at the first activation check after this claim's own.
            status.nextTimeToRepeat = Singleton<TimeManager>.Instance.CurrentTime.AddDays(data.Daystorepeat);
            status.missionState = MissionStates.Dormant;
        }
        else
        {
            status.missionState = MissionStates.Killed;
        }
        profile.changeMissionState(status.id, status);

        if (_hospitalController != null)
        {
            _hospitalController.HudLogic.updateListMissionCount();
        }
        // Episode progress is recomputed before the save, so an episode change caused by this
        // claim is saved with it.
        updateSeasonEpisodeProgress();
        Singleton<ProfileManager>.Instance.SaveProfile(true);
        // The claimed mission sits this check out: a repeat comes at the next one (the list opening), once
        // what the claim sets off, such as an expansion's floor, counts for its condition.
        checkNewMissionsActivation(false, status);
        checkPassiveActivation();

        // onDone runs at the end of this call, after the save and the activation checks.
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Completes a listed mission now, whatever its objective says (a donation that went through).
    /// </summary>
    public void forceCompleteListMission(string missionId)
    {
        // Only a mission found in the list and still InList in the status map can be forced;
        // anything else is logged and left as it is.
        ProfileActiveMissionData activeData = _inListMissions.Find(m => m.id == missionId);
        MissionStatus status;
        if (activeData == null || !_missionStatus.TryGetValue(missionId, out status) || status.missionState != MissionStates.InList)
        {
            GameLog.LogError("Can't find mission to complete in the list, missionId: " + missionId);
            return;
        }
        // Stored progress is set to the full amount, matching what getProgress shows for a mission
        // waiting for its prize.
        activeData.objectiveProgress = status.missionData.Objectiveamount;
        completeListMission(status, activeData);
        if (_hospitalController != null)
        {
            _hospitalController.HudLogic.updateReadyToClaimIcons();
        }
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    public int missionsReadyToClaim()
    {
        int count = 0;
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            if (_missionStatus[_inListMissions[i].id].missionState == MissionStates.CompletedWaitPrize)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Fraction 0..1 for the progress bar; a mission waiting for its prize reads full.
    /// </summary>
    public float getProgress(ProfileActiveMissionData missionData)
    {
        MissionStatus status;
        if (!_missionStatus.TryGetValue(missionData.id, out status))
        {
            return 0f;
        }
        // An amount of 0 or less reads full, which also keeps the division below from dividing by
        // zero.
        if (status.missionState == MissionStates.CompletedWaitPrize || status.missionData.Objectiveamount <= 0)
        {
            return 1f;
        }
        // Example: 3 of 4 reads 0.75; progress above the amount still reads 1.
        return Mathf.Clamp01((float)missionData.objectiveProgress / status.missionData.Objectiveamount);
    }

    #endregion

    #region Queries

    public bool isMissionActive(string missionId)
    {
        MissionStatus status;
        if (missionId == null || !_missionStatus.TryGetValue(missionId, out status))
        {
            return false;
        }
        // A mission waiting for its prize still counts as active here; Dormant, Completed and
        // Killed do not.
        return status.missionState == MissionStates.InList || status.missionState == MissionStates.ActiveHidden
            || status.missionState == MissionStates.CompletedWaitPrize;
    }

    public bool MissionHasBeenCompleted(string missionID)
    {
        MissionStatus status;
        if (missionID == null || !_missionStatus.TryGetValue(missionID, out status))
        {
            return false;
        }
        // Counts Completed missions and those waiting for their prize. A claimed mission, now
        // Killed or back in Dormant, does not count here, unlike in hasMissionSucceeded.
        return status.missionState == MissionStates.Completed || status.missionState == MissionStates.CompletedWaitPrize;
    }

    public bool MissionHasBeenKilled(string missionID)
    {
        MissionStatus status;
        if (missionID == null || !_missionStatus.TryGetValue(missionID, out status))
        {
            return false;
        }
        return status.missionState == MissionStates.Killed;
    }

    public bool isMissionBlockedByPlayerLevel(MissionStatus status)
    {
        // canActivate does not use Playerlevelrequired; this is the only place in the class that
        // reads it.
        return Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level < status.missionData.Playerlevelrequired;
    }

    public bool isEpisodePieceMission(MissionDataEntriesData data)
    {
        // The reward type column holds enum names, so the search compares against the name string;
        // any other spelling or case does not match.
        return data != null && Array.IndexOf(data.Missionrewardtype, MissionRewardType.EpisodePiece.ToString()) >= 0;
    }

    /// <summary>
    /// A mission whose reward unlocks an expansion floor; the floor is added when its end
    /// narrative closes.
    /// </summary>
    public bool isHospitalExpansionMission(MissionDataEntriesData data)
    {
        if (data == null)
        {
            return false;
        }
        // Types and amounts are paired by index and read up to the shorter array. For a
        // DepartmentUnlock, the amount column holds the department type name.
        for (int i = 0; i < data.Missionrewardtype.Length && i < data.Missionrewardamount.Length; i++)
        {
            if (data.Missionrewardtype[i] == MissionRewardType.DepartmentUnlock.ToString()
                && data.Missionrewardamount[i] == DepartmentType.EXPANSION_FLOOR.ToString())
            {
                return true;
            }
        }
        return false;
    }

    public void ShowHospitalExpansionTutorial()
    {
        Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(GodBoxID.HospitalExpansion);
    }

    public MissionDataEntriesData getMissionDataOfStaff(int staffId)
    {
        // Only a MainMission reservation leads to mission data; staff busy with anything else give
        // null.
        if (!UsedStaffManager.Instance.IsBusy(staffId, StaffAssignationType.MainMission))
        {
            return null;
        }
        // Looked up by the assignation's id, which for MainMission reservations made in this class
        // is the mission id.
        StaffAssignationData assignation = UsedStaffManager.Instance.GetStaffAsignationData(staffId);
        MissionStatus status;
        return _missionStatus.TryGetValue(assignation.id, out status) ? status.missionData : null;
    }

    /// <summary>
    /// The listed mission whose start narrative the hospital should open by itself: the one flagged
    /// to force its narrative with the highest priority. Start narratives only, so isEnd is false.
    /// </summary>
    public MissionStatus getBestNarrativeMission(out ProfileActiveMissionData activeMissionData, out bool isEnd)
    {
        activeMissionData = null;
        isEnd = false;
        MissionStatus best = null;
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            MissionStatus status = _missionStatus[_inListMissions[i].id];
            // Only InList missions with Forcenarrative are candidates. A strictly greater Priority
            // is needed to win, so on a tie the one earlier in the list stays.
            if (status.missionState == MissionStates.InList && status.missionData.Forcenarrative
                && (best == null || status.missionData.Priority > best.missionData.Priority))
            {
                best = status;
                activeMissionData = _inListMissions[i];
            }
        }
        return best;
    }

    public void countNarrativeShow(ProfileActiveMissionData missionData)
    {
        MissionStatus status;
        if (_missionStatus.TryGetValue(missionData.id, out status))
        {
            status.hasShowNarrative = true;
        }
        // The saved count grows with every showing, and startMissionData rebuilds hasShowNarrative
        // from it.
        missionData.narrativeShowCount++;
    }

    #endregion

    #region Objectives

    public static bool isOperationMission(ObjectiveFamily family)
    {
        return family == ObjectiveFamily.Surgeries || family == ObjectiveFamily.SurgeriesNotGrind || family == ObjectiveFamily.SurgeriesSucceed;
    }

    public static bool isResearchMission(ObjectiveFamily family)
    {
        return family == ObjectiveFamily.ResearchTreeLevel;
    }

    public static CallToActionType getCallToActionType(ObjectiveFamily family, string objectiveId)
    {
        // Families without a case of their own, such as DepartmentLevel, CyclesPerDepartment or
        // PatientsDischarged, lead to Manage.
        switch (family)
        {
            case ObjectiveFamily.Departments:
                return CallToActionType.BuildShop;
            case ObjectiveFamily.Staff:
            case ObjectiveFamily.RecruitPurchased:
                return CallToActionType.RecluitmentShop;
            case ObjectiveFamily.StaffInBreakRoom:
            case ObjectiveFamily.TrainingUsed:
                return CallToActionType.StaffCollection;
            case ObjectiveFamily.Surgeries:
            case ObjectiveFamily.SurgeriesNotGrind:
            case ObjectiveFamily.SurgeriesSucceed:
                return CallToActionType.Operate;
            case ObjectiveFamily.ResearchTreeLevel:
                return CallToActionType.Research;
            case ObjectiveFamily.Donation:
                return CallToActionType.Donation;
            case ObjectiveFamily.None:
                return CallToActionType.Info;
            default:
                return CallToActionType.Manage;
        }
    }

    /// <summary>
    /// The value a family counts now, for the subject named by objectiveId (a DepartmentType,
    /// StaffCategory, OperationTypes or research topic id; an unknown or "ANY" subject counts all).
    /// </summary>
    public static int getDataValue(ObjectiveFamily family, string objectiveId)
    {
        ProfileManager profileManager = Singleton<ProfileManager>.Instance;
        LocalProfileData profile = profileManager.LocalProfileData;
        switch (family)
        {
            case ObjectiveFamily.Departments:
            {
                DepartmentType type;
                // An id that parses as a DepartmentType counts departments of that type; any other
                // id counts every department owned.
                return Enum.TryParse(objectiveId, out type) ? profileManager.GetTotalDepartmentsOfType(type) : profile.DepartmentsOwned.Count;
            }
            case ObjectiveFamily.DepartmentLevel:
            {
                DepartmentType type;
                // Unlike Departments, an id that does not parse gives 0 here, not a count over all
                // types.
                return Enum.TryParse(objectiveId, out type) ? profileManager.GetHighestLevelForDepartmentsOfType(type) : 0;
            }
            case ObjectiveFamily.Staff:
            {
                StaffCategory category;
                return Enum.TryParse(objectiveId, out category) ? profileManager.GetTotalStaffOfCategory(category) : profile.StaffOwned.Count;
            }
            case ObjectiveFamily.StaffInBreakRoom:
            {
                StaffCategory category;
                // Counts staff ids in break rooms. Negative ids are empty slots, and ids with no
                // staff data are skipped.
                bool anyCategory = !Enum.TryParse(objectiveId, out category);
                int count = 0;
                foreach (ProfileDepartmentData department in profile.DepartmentsOwned)
                {
                    if (department.Type != DepartmentType.BREAK_ROOM || department.StaffData == null)
                    {
                        continue;
                    }
                    foreach (int staffId in department.StaffData)
                    {
                        StaffDataEntriesData staffData = staffId >= 0 ? profile.GetStaffDataById(staffId) : null;
                        if (staffData != null && (anyCategory || staffData.STAFFCATEGORY == category))
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
            case ObjectiveFamily.Surgeries:
            case ObjectiveFamily.SurgeriesNotGrind:
            case ObjectiveFamily.SurgeriesSucceed:
            {
                OperationTypes type;
                // NONE and Max also stand for any operation type.
                bool anyType = !Enum.TryParse(objectiveId, out type) || type == OperationTypes.NONE || type == OperationTypes.Max;
                int count = 0;
                foreach (KeyValuePair<OperationTypes, ProfileSurgeryStatistics> pair in profile.SurgeriesStatistics)
                {
                    if (!anyType && pair.Key != type)
                    {
                        continue;
                    }
                    ProfileSurgeryStatistics stats = pair.Value;
                    // Example: 10 completed, 3 of them grinding and 2 failed, give Surgeries 10,
                    // SurgeriesNotGrind 7 and SurgeriesSucceed 8, summed over the matching types.
                    if (family == ObjectiveFamily.Surgeries)
                        count += stats.completed;
                    else if (family == ObjectiveFamily.SurgeriesNotGrind)
                        count += stats.completed - stats.completedGrinding;
                    else
                        count += stats.completed - stats.failed;
                }
                return count;
            }
            case ObjectiveFamily.CyclesPerDepartment:
            {
                DepartmentType type;
                // A named department type with no cycles on record gives 0; an id that does not
                // parse sums the cycles of every type.
                if (Enum.TryParse(objectiveId, out type))
                {
                    int cycles;
                    return profile.CyclesStatistic.TryGetValue(type, out cycles) ? cycles : 0;
                }
                int total = 0;
                foreach (int cycles in profile.CyclesStatistic.Values)
                {
                    total += cycles;
                }
                return total;
            }
            case ObjectiveFamily.PatientsDischarged:
                return profile.PatientsDischarged;
            case ObjectiveFamily.CashFromDepartments:
                return profile.CashFromDepartments;
            case ObjectiveFamily.RecruitPurchased:
                return profile.RecruitPurchased;
            case ObjectiveFamily.RushConstructions:
                return profile.RushConstructions;
            case ObjectiveFamily.RushUpgrades:
                return profile.RushUpgrades;
            case ObjectiveFamily.TrainingUsed:
                return profile.TrainingUsed;
            case ObjectiveFamily.PlayerLevel:
                return profile.PlayerRankAndLevel.Level;
            case ObjectiveFamily.ResearchTreeLevel:
            {
                ProfileResearchTopicData topic;
                // A null id, or a topic not on record, gives 0.
                return objectiveId != null && profile.ListResearchTopics.TryGetValue(objectiveId, out topic) ? topic.treeLevel : 0;
            }
            default:
                return 0;
        }
    }

    #endregion

    #region Staff

    /// <summary>
    /// True while the staff member is held by any mission, research node or event mission.
    /// </summary>
    public static bool isStaffAssigned(int staffId)
    {
        // Any assignation type counts here, unlike the MainMission-only check in
        // getMissionDataOfStaff.
        return staffId >= 0 && UsedStaffManager.Instance.IsBusy(staffId);
    }

    /// <summary>
    /// The slots needed are those before the first "NONE" in staff. Each must hold a staff member
    /// with the slot's energy and, when the slot names a training stat, at least that stat level.
    /// </summary>
    public static bool hasStaffAndEnergy(int[] staffIds, string[] staff, int[] energyRequired, string[] skillRequired, int[] skillLevelRequired)
    {
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        // Slots end at the first NONE. With staff {"A", "NONE", "B"}, only slot 0 is checked,
        // whatever staffIds holds after it. A null staffIds fails as soon as any slot is needed.
        for (int i = 0; i < staff.Length; i++)
        {
            if (isNone(staff[i]))
            {
                break;
            }
            if (staffIds == null || i >= staffIds.Length || staffIds[i] < 0)
            {
                return false;
            }
            ProfileStaffData staffData = profile.GetStaffProfileDataByID(staffIds[i]);
            if (staffData == null)
            {
                return false;
            }
            // A missing energy entry counts as 0 required.
            int energy = i < energyRequired.Length ? energyRequired[i] : 0;
            if (!staffData.hasEnoughEnergyToBeAssigned(-energy, true))
            {
                return false;
            }
            TrainingItemTypes stat;
            // The skill check runs only when both skill arrays reach the slot, the name parses as
            // a TrainingItemTypes member and that member is not Max.
            if (i < skillRequired.Length && i < skillLevelRequired.Length && Enum.TryParse(skillRequired[i], out stat) && stat != TrainingItemTypes.Max
                && staffData.getCurrentLevelForTrainingStat(stat) < skillLevelRequired[i])
            {
                return false;
            }
        }
        return true;
    }

    public static bool needsStaffEnergy(string[] staff, int[] energyRequired)
    {
        // Stops at the first NONE slot or at the end of the shorter array, and returns true as
        // soon as a needed slot asks for energy above 0.
        for (int i = 0; i < staff.Length && i < energyRequired.Length; i++)
        {
            if (isNone(staff[i]))
            {
                break;
            }
            if (energyRequired[i] > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Spends each chosen staff member's energy for the mission; true when anyone paid.
    /// </summary>
    public bool useEnergyForMission(ProfileActiveMissionData missionData)
    {
        MissionDataEntriesData data = _missionStatus[missionData.id].missionData;
        bool used = false;
        // Staff and energy are paired by index; a negative id or an energy of 0 or less costs
        // nothing. The profile is saved only when someone paid.
        for (int i = 0; i < missionData.staffIds.Length && i < data.Staffenergyrequired.Length; i++)
        {
            if (missionData.staffIds[i] >= 0 && data.Staffenergyrequired[i] > 0)
            {
                ProfileStaffData staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(missionData.staffIds[i]);
                staffData.updateEnergy(-1 * data.Staffenergyrequired[i]);
                used = true;
            }
        }
        if (used)
        {
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
        return used;
    }

    #endregion

    #region Rewards

    /// <summary>
    /// The number a reward gives: training cards give their configured points, staff, episode
    /// pieces and unlocks give one, the rest are the amount itself.
    /// </summary>
    public static int ParseRewardAmount(MissionRewardType type, string amount)
    {
        switch (type)
        {
            // A training card's reward amount is the card's configured Amount, found by the id
            // held in amount; an unknown card or a null id gives 0.
            case MissionRewardType.TrainingCardEntry:
            {
                TrainingCardEntriesData card;
                return amount != null && Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(amount, out card) ? card.Amount : 0;
            }
            case MissionRewardType.Staff:
            case MissionRewardType.EpisodePiece:
            case MissionRewardType.DepartmentUnlock:
                return 1;
            default:
            {
                int value;
                // Counted rewards parse the text as an integer; text that does not parse gives 0.
                return int.TryParse(amount, out value) ? value : 0;
            }
        }
    }

    /// <summary>
    /// The id a reward names (training card, staff or gacha, episode reward, department type);
    /// empty for counted rewards.
    /// </summary>
    public static string ParseRewardId(MissionRewardType type, string amount)
    {
        switch (type)
        {
            case MissionRewardType.TrainingCardEntry:
            case MissionRewardType.Staff:
            case MissionRewardType.EpisodePiece:
            case MissionRewardType.DepartmentUnlock:
                return amount;
            default:
                return string.Empty;
        }
    }

    private void giveMissionRewards(string[] rewardTypes, string[] rewardAmounts, string sourceId, float skillBonusFactor)
    {
        for (int i = 0; i < rewardTypes.Length && i < rewardAmounts.Length; i++)
        {
            MissionRewardType type = Constants.ParseEnum<MissionRewardType>(rewardTypes[i]);
            int amount = ParseRewardAmount(type, rewardAmounts[i]);
            if (type == MissionRewardType.SoftCurrency)
            {
                // The bonus adds the rounded product. Example: 100 soft currency with a factor of
                // 0.25 pays 125; hidden missions pass 0 and pay 100.
                amount += Constants.RoundToClosestInt(amount * skillBonusFactor);
            }
            giveReward(ref amount, type, ParseRewardId(type, rewardAmounts[i]), sourceId, null, Constants.REASON_REWARD_MISSION);
        }
    }

    /// <summary>
    /// Pays one reward into the wallet, inventory, consumables, staff or episodes. Reputation is
    /// raised by an active campaign, and amount returns what was paid. onGiven runs after.
    /// </summary>
    public void giveReward(ref int amount, MissionRewardType type, string rewardId, string sourceId, Action onGiven, string reasonDetails)
    {
        // Calls through this public overload, including mission and research rewards, report
        // Collection as the reason; level ups and store packs pass their own.
        giveReward(ref amount, type, rewardId, sourceId, onGiven, reasonDetails, PlayerDataUpdateReasons.Collection);
    }

    private void giveReward(ref int amount, MissionRewardType type, string rewardId, string sourceId, Action onGiven, string reasonDetails, string reason)
    {
        SlotManager slots = Singleton<SlotManager>.Instance;
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        switch (type)
        {
            case MissionRewardType.SoftCurrency:
                // Currencies, consumables and inventory items go through SlotManager or
                // ConsumableManager with the amount as given; only Reputation changes the amount
                // first.
                slots.giveCurrency(amount, CurrencyTypes.SoftCurrency, reason, sourceId, true, reasonDetails);
                break;
            case MissionRewardType.HardCurrency:
                slots.giveCurrency(amount, CurrencyTypes.HardCurrency, reason, sourceId, true, reasonDetails);
                break;
            case MissionRewardType.Reputation:
                // Example: 50 reputation with a campaign amount of 1.5 becomes 75. amount is
                // passed by reference, so the caller sees 75 too.
                if (Singleton<ConsumableManager>.Instance.IsCampaignEffectActive())
                {
                    amount = Constants.RoundToClosestInt(amount * Singleton<ConsumableManager>.Instance.GetCampaignEffectAmount());
                }
                Singleton<ProfileManager>.Instance.UpdateReputation(amount, true, sourceId, reasonDetails);
                break;
            case MissionRewardType.ConsumableHypothermy:
                Singleton<ConsumableManager>.Instance.onConsumableRewardReceived(amount, ConsumableType.Hypothermy, sourceId, reasonDetails);
                break;
            case MissionRewardType.ConsumableInsurance:
                Singleton<ConsumableManager>.Instance.onConsumableRewardReceived(amount, ConsumableType.Insurance, sourceId, reasonDetails);
                break;
            case MissionRewardType.ConsumableCampaign:
                Singleton<ConsumableManager>.Instance.onConsumableRewardReceived(amount, ConsumableType.Campaign, sourceId, reasonDetails);
                break;
            case MissionRewardType.ConsumableEnergyNormal:
                Singleton<ConsumableManager>.Instance.onConsumableRewardReceived(amount, ConsumableType.EnergyNormal, sourceId, reasonDetails);
                break;
            case MissionRewardType.ConsumableEnergySilver:
                Singleton<ConsumableManager>.Instance.onConsumableRewardReceived(amount, ConsumableType.EnergySilver, sourceId, reasonDetails);
                break;
            case MissionRewardType.ConsumableEnergyGold:
                Singleton<ConsumableManager>.Instance.onConsumableRewardReceived(amount, ConsumableType.EnergyGold, sourceId, reasonDetails);
                break;
            case MissionRewardType.TrainingCardEntry:
            {
                TrainingCardEntriesData card;
                if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(rewardId, out card))
                {
                    // The card's points go into the inventory slot named after its
                    // TRAININGITEMTYPES value. The id names the card, and amount, from
                    // ParseRewardAmount, holds its points.
                    slots.changeInventory(card.TRAININGITEMTYPES.ToString(), amount, reason, sourceId, true, reasonDetails);
                }
                else
                {
                    GameLog.LogError("[MissionManager] Unknown training card reward " + rewardId);
                }
                break;
            }
            case MissionRewardType.ResearchResourceStethoscope:
                // Each of the three research resources goes to its own inventory slot id from
                // SlotManager.researchItemId.
                slots.changeInventory(SlotManager.researchItemId(ResearchResourceType.Stethoscope), amount, reason, sourceId, true, reasonDetails);
                break;
            case MissionRewardType.ResearchResourceBloodbag:
                slots.changeInventory(SlotManager.researchItemId(ResearchResourceType.Bloodbag), amount, reason, sourceId, true, reasonDetails);
                break;
            case MissionRewardType.ResearchResourceVaccine:
                slots.changeInventory(SlotManager.researchItemId(ResearchResourceType.Vaccine), amount, reason, sourceId, true, reasonDetails);
                break;
            case MissionRewardType.Staff:
                // A staff reward pays one staff member or one gacha draw; amount is not used.
                giveStaffReward(rewardId, sourceId, reason);
                break;
            case MissionRewardType.EpisodePiece:
            {
                MovieEpisodesRewardsEntriesData episodeReward;
                if (Singleton<DataManager>.Instance.MovieEpisodesRewardsDataMap.TryGetValue(rewardId, out episodeReward))
                {
                    string episodeId = episodeReward.Movieepisodeid;
                    // Pieces are added to those already collected for the episode that the reward
                    // points to.
                    profile.updateMovieEpisodeUnlockProgress(episodeId, profile.getMovieEpisodeTotalPiecesCollected(episodeId) + amount);
                }
                else
                {
                    GameLog.LogError("[MissionManager] Unknown episode piece reward " + rewardId);
                }
                break;
            }
            case MissionRewardType.DepartmentUnlock:
            {
                // The expansion floor itself is added when the mission's end narrative closes.
                DepartmentType department;
                // Any other department type named by the id is unlocked; EXPANSION_FLOOR, or an id
                // that does not parse, does nothing here.
                if (Enum.TryParse(rewardId, out department) && department != DepartmentType.EXPANSION_FLOOR)
                {
                    profile.DepartmentLock(department, false);
                }
                break;
            }
            default:
                GameLog.LogWarning("[MissionManager] Reward type " + type + " is not paid here");
                break;
        }

        // onGiven runs for every type, including those logged as unknown or not paid.
        if (onGiven != null)
        {
            onGiven();
        }
    }

    /// <summary>
    /// A gacha id draws from that gacha and queues its recruitment scene; a staff type id adds that
    /// staff member.
    /// </summary>
    private void giveStaffReward(string rewardId, string sourceId, string reason)
    {
        // The gacha table is checked first, so an id found in both tables draws from the gacha.
        if (Singleton<DataManager>.Instance.GachaInstancesData.ContainsKey(rewardId))
        {
            StoreRecruitmentSceneModel model;
            // The draw happens now; only the scene that shows it waits.
            RecruitmentRewardFlowHandler.GiveRandomGachaReward(rewardId, _hospitalController, out model);
            // A second gacha reward before the scene is shown replaces the queued model.
            _queuedRecruitmentScene = model;
            return;
        }
        StaffDataEntriesData staffData;
        if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(rewardId, out staffData))
        {
            Singleton<ProfileManager>.Instance.LocalProfileData.AddNewStaff(staffData.Stafftypeid, staffData.Skill, staffData.Empathy, staffData.Dedication, reason, sourceId, true);
        }
        else
        {
            GameLog.LogError("[MissionManager] Unknown staff reward " + rewardId);
        }
    }

    public void checkForQueuedRecruitmentScene()
    {
        if (_queuedRecruitmentScene == null)
        {
            return;
        }
        // The slot is cleared before the scene starts, so a second call does nothing.
        StoreRecruitmentSceneModel model = _queuedRecruitmentScene;
        _queuedRecruitmentScene = null;
        // The gacha scene is added over what is on screen, in a coroutine run by this manager.
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.GachaScene, model));
    }

    public void giveLevelUpRewards(int level)
    {
        PlayerLevelEntriesData levelData;
        // A level with no entry pays nothing and skips the save.
        if (!Singleton<DataManager>.Instance.PlayerLevelDataMap.TryGetValue(level, out levelData))
        {
            return;
        }
        for (int i = 0; i < levelData.Rewardtypes.Length && i < levelData.Rewards.Length; i++)
        {
            MissionRewardType type = Constants.ParseEnum<MissionRewardType>(levelData.Rewardtypes[i]);
            int amount = ParseRewardAmount(type, levelData.Rewards[i]);
            // The source id is "level_" plus the level, such as level_7.
            giveReward(ref amount, type, ParseRewardId(type, levelData.Rewards[i]), "level_" + level, null, Constants.REASON_REWARD_MISSION, PlayerDataUpdateReasons.PlayerLevelUp);
        }
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    public void giveStorePackRewards(string[] rewardTypes, string[] rewardAmounts)
    {
        for (int i = 0; i < rewardTypes.Length && i < rewardAmounts.Length; i++)
        {
            MissionRewardType type = Constants.ParseEnum<MissionRewardType>(rewardTypes[i]);
            // Max entries are skipped here; giveMissionRewards has no such skip and sends them on
            // to giveReward's default case.
            if (type == MissionRewardType.Max)
            {
                continue;
            }
            int amount = ParseRewardAmount(type, rewardAmounts[i]);
            giveReward(ref amount, type, ParseRewardId(type, rewardAmounts[i]), Constants.SLOT_STORE, null, Constants.SLOT_STORE, PlayerDataUpdateReasons.IAP);
        }
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    public void GiveResearchTreeLevelUpReward(MissionRewardType type, string rewardAmount, string topicId, string nodeId)
    {
        if (type == MissionRewardType.Max)
        {
            return;
        }
        int amount = ParseRewardAmount(type, rewardAmount);
        // The source id joins topic and node with an underscore.
        giveReward(ref amount, type, ParseRewardId(type, rewardAmount), topicId + "_" + nodeId, null, Constants.REASON_RESEARCH);
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    #endregion

    #region Call to action

    /// <summary>
    /// Where a mission's button leads: an operation (its operations from OperationsForMissions), a
    /// store tab, the staff, research or episode screens, a donation, or back to the hospital.
    /// </summary>
    public void TriggerCallToActionMethod(CallToActionType type, bool fromNarrative, string objectiveId, MissionDataEntriesData data = null)
    {
        SceneTransitionManager transitions = Singleton<SceneTransitionManager>.Instance;
        switch (type)
        {
            case CallToActionType.Operate:
                // Operate loads the operation scene in place of the current one, while the other
                // cases add scenes on top.
                startOperation(fromNarrative, objectiveId, data);
                break;
            case CallToActionType.BuildShop:
                openStore(StoreTabsType.Departments);
                break;
            case CallToActionType.RecluitmentShop:
                openStore(StoreTabsType.Recruitment);
                break;
            case CallToActionType.HardCurrencyShop:
                openStore(StoreTabsType.Currencies);
                break;
            case CallToActionType.ItemShop:
                openStore(StoreTabsType.Consumables);
                break;
            case CallToActionType.StaffCollection:
            {
                StaffCollectionSceneModel model = new StaffCollectionSceneModel();
                model.hospitalController = _hospitalController;
                StartCoroutine(transitions.AddSceneAsync(SceneIndexEnum.StaffCollectionScene, model));
                break;
            }
            case CallToActionType.Research:
                Singleton<ProfileManager>.Instance.LocalProfileData.StartedResearchTutorialMission = true;
                // Opening research also marks the research tutorial mission as started in the
                // profile.
                StartCoroutine(transitions.AddSceneAsync(new ResearchTopicsWindowSceneModel(_hospitalController), false, false, false));
                break;
            case CallToActionType.Watch:
            case CallToActionType.EpisodePiecePopUp:
            {
                EpisodeCollectionSceneModel model = new EpisodeCollectionSceneModel();
                model.HospitalController = _hospitalController;
                StartCoroutine(transitions.AddSceneAsync(SceneIndexEnum.EpisodeCollectionScene, model));
                break;
            }
            case CallToActionType.Donation:
                // The mission completes only if the donation went through; without mission data
                // nothing happens.
                if (data != null && donationCallToAction(objectiveId, data.Objectiveamount))
                {
                    forceCompleteListMission(data.Entryid);
                }
                break;
            case CallToActionType.GoToEventWorld:
                // Switches to the mission event's world through its manager.
                Singleton<MissionEvent.MissionEventManager>.Instance.ChangeGameWorld(true);
                break;
            default:
                // Manage, Info and the other types without a case close the top additive scene, if
                // one is open, to go back to the hospital.
                if (transitions.IsAnyAdditiveSceneActive())
                {
                    transitions.CloseCurrentAdditiveScene();
                }
                break;
        }
    }

    private void startOperation(bool fromNarrative, string objectiveId, MissionDataEntriesData data)
    {
        OperationTypes operationType;
        // An objective id that is not an operation type opens the operation scene with NONE.
        if (!Enum.TryParse(objectiveId, out operationType))
        {
            operationType = OperationTypes.NONE;
        }
        OperationMainViewModel viewModel = new OperationMainViewModel();
        viewModel.operationType = operationType;
        viewModel.missionTypeIdentifier = AnalyticsManager.MissionTypeIdentifier.Main;
        // The unlocked content fields start as a single "None" and are replaced only when
        // OperationsForMissions has an entry for the mission.
        string[] noneValues = new[] { "None" };
        viewModel.unlockedRewardsImgPath = noneValues;
        viewModel.unlockedRewardsImgBundles = noneValues;
        viewModel.unlockedRewardsDescLocKey = noneValues;
        viewModel.unlockedContentType = noneValues;
        if (data != null)
        {
            viewModel.difficulty = data.Difficulty;
            viewModel.reputation = GetMissionReputation(data);
            viewModel.operationEntryId = data.Entryid;
            // The brief is told whether any needed staff slot asks for energy.
            viewModel.needsStaffEnergy = needsStaffEnergy(data.Staff, data.Staffenergyrequired);
            // Without operations listed for the mission, the brief picks surgeries of its type.
            OperationsForMissionDataEntriesData operations;
            if (Singleton<DataManager>.Instance.OperationsForMissionsDataMap.TryGetValue(data.Entryid, out operations))
            {
                viewModel.requiredOperationsID = operations.Opentriesid;
                viewModel.requiredOperationsDescriptions = operations.Briefdescription;
                viewModel.unlockedRewardsImgPath = operations.Unlockedcontentimgpath;
                viewModel.unlockedRewardsImgBundles = operations.Unlockedcontentimgbundle;
                viewModel.unlockedRewardsDescLocKey = operations.Unlockedcontentdesckey;
                viewModel.unlockedContentType = operations.Unlockedcontenttype;
            }
        }
        // Records where the operation was started from, the narrative or the mission list, before
        // the scene loads.
        Singleton<SceneTransitionManager>.Instance.menuBeforeOperation = fromNarrative ? MenuBeforeOperationEnum.Narrative : MenuBeforeOperationEnum.Missions;
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.OperationScene, viewModel));
    }

    private int GetMissionReputation(MissionDataEntriesData data)
    {
        // Shows the first Reputation reward's amount, without the campaign raise that giveReward
        // may apply; 0 when there is none.
        for (int i = 0; i < data.Missionrewardtype.Length && i < data.Missionrewardamount.Length; i++)
        {
            if (Constants.ParseEnum<MissionRewardType>(data.Missionrewardtype[i]) == MissionRewardType.Reputation)
            {
                return ParseRewardAmount(MissionRewardType.Reputation, data.Missionrewardamount[i]);
            }
        }
        return 0;
    }

    private void openStore(StoreTabsType tab)
    {
        StoreSceneModel model = new StoreSceneModel();
        model.storeInitTab = tab;
        model.hospitalController = _hospitalController;
        // The store opens in a coroutine, so this method returns before the store is up.
        StartCoroutine(openStoreOverHospital(model));
    }

    // The store opens over the hospital alone: once it is up, the list and the narrative that led to it close.
    private IEnumerator openStoreOverHospital(StoreSceneModel model)
    {
        SceneTransitionManager transitions = Singleton<SceneTransitionManager>.Instance;
        SceneController narrative = transitions.GetLastSceneControllerOnScreenOfType(SceneIndexEnum.MissionNarrativeScene);
        SceneController list = transitions.GetLastSceneControllerOnScreenOfType(SceneIndexEnum.MissionMainScene);
        yield return StartCoroutine(transitions.AddSceneAsync(SceneIndexEnum.StoreScene, model));
        transitions.CloseAdditiveScene(narrative);
        transitions.CloseAdditiveScene(list);
    }

    /// <summary>
    /// A donation names the currency (DonationTypes) and the amount; it goes through only when the
    /// wallet holds enough, and then the amount is taken.
    /// </summary>
    public bool donationCallToAction(string donationType, int amount)
    {
        DonationTypes type;
        // Max is rejected like an unknown name.
        if (!Enum.TryParse(donationType, out type) || type == DonationTypes.Max)
        {
            GameLog.LogError("[MissionManager] Unknown donation type " + donationType);
            return false;
        }
        // Every DonationTypes member other than HardCurrency is paid in soft currency.
        CurrencyTypes currency = type == DonationTypes.HardCurrency ? CurrencyTypes.HardCurrency : CurrencyTypes.SoftCurrency;
        // Example: 90 in the wallet against a donation of 100 returns false and takes nothing.
        if (Singleton<SlotManager>.Instance.getCurrencyAmount(currency) < amount)
        {
            return false;
        }
        // The amount is taken only after the balance check above.
        Singleton<SlotManager>.Instance.removeCurrency(amount, currency, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_MISSIONSCREEN, Constants.REASON_REWARD_MISSION);
        return true;
    }

    /// <summary>
    /// Points the hospital camera at the room the first listed mission targets; false when no
    /// listed mission targets a room (or there is no hospital view).
    /// </summary>
    public bool CheckInListMissionsForCameraFocus()
    {
        if (_hospitalController == null)
        {
            return false;
        }
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            MissionStatus status = _missionStatus[_inListMissions[i].id];
            int[] rooms = status.missionData.Targethospitalroom;
            // The first InList mission whose first target room is 0 or more wins. Missions waiting
            // for their prize, and entries after the winner, are not looked at.
            if (status.missionState == MissionStates.InList && rooms.Length > 0 && rooms[0] >= 0)
            {
                _hospitalController.GridLogic.SetTargetRoomForCameraPosition(rooms[0], false);
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Tools and god voices

    /// <summary>
    /// Tool helpers shown during the current surgery; they reach the profile only when the surgery
    /// ends (SetCurrentMissionsToolsUsage), so an abandoned surgery shows them again.
    /// </summary>
    public void RegisterToolUsage(int toolIdx)
    {
        if (!_currentToolsUsage.Contains(toolIdx))
        {
            _currentToolsUsage.Add(toolIdx);
        }
    }

    public void RegisterDragToolUsage(int toolIdx)
    {
        if (!_currentDragToolsUsage.Contains(toolIdx))
        {
            _currentDragToolsUsage.Add(toolIdx);
        }
    }

    public void SetCurrentMissionsToolsUsage()
    {
        for (int i = 0; i < _currentToolsUsage.Count; i++)
        {
            // Each index goes to the profile once, then the list empties for the next surgery.
            Singleton<ProfileManager>.Instance.LocalProfileData.SetToolUsage(_currentToolsUsage[i]);
        }
        _currentToolsUsage.Clear();
    }

    public void SetCurrentMissionsDragToolsUsage()
    {
        for (int i = 0; i < _currentDragToolsUsage.Count; i++)
        {
            Singleton<ProfileManager>.Instance.LocalProfileData.SetDragToolUsage(_currentDragToolsUsage[i]);
        }
        _currentDragToolsUsage.Clear();
    }

    /// <summary>
    /// Queues on the hospital the god voices of every listed mission not queued yet.
    /// </summary>
    public void updateGodVoices()
    {
        // Without a hospital view nothing is queued and _godVoiceMissions stays as it is, so the
        // voices are queued when a view is set and this runs again.
        if (_hospitalController == null)
        {
            return;
        }
        for (int i = 0; i < _inListMissions.Count; i++)
        {
            MissionStatus status = _missionStatus[_inListMissions[i].id];
            // Only InList missions are queued. The voices of a mission waiting for its prize stay
            // on the hospital until removeGodVoices runs at its claim or kill.
            if (status.missionState == MissionStates.InList && _godVoiceMissions.Add(status.id))
            {
                _hospitalController.GodVoiceControlerLogic.addGodVoices(getGodVoices(status.missionData));
            }
        }
    }

    private void removeGodVoices(MissionDataEntriesData data)
    {
        if (_godVoiceMissions.Remove(data.Entryid) && _hospitalController != null)
        {
            _hospitalController.GodVoiceControlerLogic.removeGodVoices(getGodVoices(data));
        }
    }

    private static GodVoiceDataEntriesData[] getGodVoices(MissionDataEntriesData data)
    {
        List<GodVoiceDataEntriesData> voices = new List<GodVoiceDataEntriesData>();
        // NONE and unknown ids are skipped, so the array can be empty.
        for (int i = 0; i < data.Godvoiceids.Length; i++)
        {
            GodVoiceDataEntriesData voice;
            if (!isNone(data.Godvoiceids[i]) && Singleton<DataManager>.Instance.GodVoiceDataMap.TryGetValue(data.Godvoiceids[i], out voice))
            {
                voices.Add(voice);
            }
        }
        return voices.ToArray();
    }

    #endregion

    #region Seasons

    private void updateCurrentSeason()
    {
        int episode = Singleton<ProfileManager>.Instance.LocalProfileData.CurrentMissionContainerEpisode;
        CurrentSeasonData = getSeasonOfEpisode(episode);
    }

    private static MissionSeasonsEntriesData getSeasonOfEpisode(int episode)
    {
        // The first season in the map whose inclusive range holds the episode is taken. Example: a
        // season from 1 to 5 holds episodes 1 and 5.
        foreach (MissionSeasonsEntriesData season in Singleton<DataManager>.Instance.MissionSeasonsDataMap.Values)
        {
            if (season.Minimumepisodenumber <= episode && episode <= season.Maximumepisodenumber)
            {
                return season;
            }
        }
        return null;
    }

    /// <summary>
    /// Progress of the current episode = share of its missions finished (claimed or completed).
    /// When all are finished and a next episode exists, the episode moves on: the bar's last value is
    /// kept for the change animation, and leaving a season queues the season end pop-up.
    /// </summary>
    public void updateSeasonEpisodeProgress()
    {
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        int episode = profile.CurrentMissionContainerEpisode;
        float progress = getEpisodeProgress(episode);
        // The episode moves on only when every counted mission is finished and episode + 1 exists;
        // on the last episode, progress stays at 1.
        if (progress >= 1f && hasEpisode(episode + 1))
        {
            MissionSeasonsEntriesData finishedSeason = getSeasonOfEpisode(episode);
            // Example: with 4 of 5 missions finished, the bar read 0.8. Finishing the fifth keeps
            // 0.8 in LastSeasonEpisodeProgress, moves the profile to the next episode and sets the
            // bar to that episode's share, such as 0.
            LastSeasonEpisodeProgress = CurrentSeasonEpisodeProgress;
            HasSeasonEpisodeChanged = true;
            // Once the profile's episode changes here, canActivate's episode gate lets the next
            // episode's missions start in the activation that both callers run afterwards.
            profile.updateCurrentMissionContainerEpisode(episode + 1);
            GameLog.MissionSeasonLog("Season episode " + episode + " finished, now " + (episode + 1));

            MissionSeasonsEntriesData nextSeason = getSeasonOfEpisode(episode + 1);
            // Seasons are compared by reference. A next episode outside every season still queues
            // the pop-up, with NewSeason null.
            if (finishedSeason != null && finishedSeason != nextSeason)
            {
                MissionSeasonEndPopUpModel model = new MissionSeasonEndPopUpModel();
                model.FinishedSeason = finishedSeason;
                model.NewSeason = nextSeason;
                _queuedSeasonEndPopUp = model;
            }
            // Only one episode is entered per call; if the next one is already finished too, it
            // moves on at the next call.
            progress = getEpisodeProgress(episode + 1);
        }
        CurrentSeasonEpisodeProgress = progress;
        updateCurrentSeason();
    }

    private float getEpisodeProgress(int episode)
    {
        int total = 0;
        int finished = 0;
        foreach (MissionStatus status in _missionStatus.Values)
        {
            // Only missions whose condition names this episode count, and not those with
            // Ignorecontainer. Killed and Completed count as finished; a mission waiting for its
            // prize does not yet. Example: 3 of 4 gives 0.75; no missions at all gives 0, which
            // never moves the episode on.
            if (status.missionCondition == null || status.missionData.Ignorecontainer || status.missionCondition.Containerepisode != episode)
            {
                continue;
            }
            total++;
            if (status.missionState == MissionStates.Killed || status.missionState == MissionStates.Completed)
            {
                finished++;
            }
        }
        return total == 0 ? 0f : (float)finished / total;
    }

    private bool hasEpisode(int episode)
    {
        // A next episode exists when a season covers it or when any counted mission's condition
        // names it.
        if (getSeasonOfEpisode(episode) != null)
        {
            return true;
        }
        foreach (MissionStatus status in _missionStatus.Values)
        {
            if (status.missionCondition != null && !status.missionData.Ignorecontainer && status.missionCondition.Containerepisode == episode)
            {
                return true;
            }
        }
        return false;
    }

    public void checkForQueuedSeasonEndPopUp()
    {
        if (_queuedSeasonEndPopUp == null)
        {
            return;
        }
        MissionSeasonEndPopUpModel model = _queuedSeasonEndPopUp;
        // Cleared before showing, so the pop-up is shown once.
        _queuedSeasonEndPopUp = null;
        Singleton<PopUpManager>.Instance.ShowPopUp(model);
    }

    #endregion
}
