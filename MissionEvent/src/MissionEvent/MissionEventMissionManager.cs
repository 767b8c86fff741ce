/*
 * Tracks the missions of the currently active event. Initialize builds one status per configured
 * mission, merges states saved in the local profile, groups the statuses by department in Orderid
 * order, and restores the profile's active list. checkMissionsCompletion polls in-list missions
 * and marks finished ones CompletedWaitPrize, keeping their staff reserved. giveListMissionReward
 * then pays the rewards, marks the mission Killed, saves the profile and releases the staff.
 * Initialize must run before any other call, since the other methods index MissionStatus,
 * InListMissions and _missionsData, and it reruns on every event start.
 */
using MissionEvent;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace MissionEvent
{
    /// <summary>
    /// Inside this class the name MissionStatus means the property in member access such as
    /// MissionStatus.Add or MissionStatus[id], and means the type in declarations such as new
    /// MissionStatus.
    /// </summary>
    public class MissionEventMissionManager : Singleton<MissionEventMissionManager>
    {

        /// <summary>
        /// Every mission of the current event, keyed by mission id and also read by position in the
        /// loops below; each Initialize rebuilds it from scratch.
        /// </summary>
        public IndexedList<MissionStatus> MissionStatus { 
            get;
            private set; 
        }

        /// <summary>
        /// The same status objects grouped by Departmentid, each inner list sorted ascending by
        /// Orderid, so a change to a status shows through both collections.
        /// </summary>
        public IndexedList<IndexedList<MissionStatus>> MissionsByDepartment { 
            get; 
            private set; 
        }

        /// <summary>
        /// Missions the player currently has in the list, including ones completed and waiting for
        /// their prize; Initialize takes it from the profile's ListMissions for the event.
        /// </summary>
        public List<ProfileActiveMissionData> InListMissions{  get; private set; }

        /// <summary>
        /// Optional view controller; wherever it is null-checked below, the HUD refresh, department
        /// removal and energy notifications are skipped while it is unset.
        /// </summary>
        public HospitalMainViewController HospitalController { get; set; }

        /// <summary>
        /// Raised after a check finds at least one newly completed mission, or after a forced
        /// completion; the empty default delegate lets it be invoked with no subscribers.
        /// </summary>
        public event Action OnGlobalEventMissionCompletitionCheck =
             delegate { return; };

        /// <summary>
        /// Event mission configuration for _eventId, keyed by mission id, which are the same keys
        /// used by MissionStatus and by the ids of InListMissions entries.
        /// </summary>
        private Dictionary<string, EventMissionDataEntriesData> _missionsData;

        /// <summary>
        /// Id of the event that was active at the last Initialize, or empty when none was; it is
        /// the key into the profile's per-event data.
        /// </summary>
        private string _eventId;
        /// <summary>
        /// Guards the OnEventStart subscription so that repeated Initialize calls, including those
        /// from HandleOnEventStart itself, add the handler only once.
        /// </summary>
        private bool _eventsReady;

        /// <summary>
        /// Set at the end of Initialize, also when no event is active; the early return for an
        /// event without mission data leaves it unchanged.
        /// </summary>
        public bool Initialized { get; private set; }
        /// <summary>
        /// Replaces all three collections with new empty instances before loading, so any
        /// references taken to the old collections earlier keep pointing at those old instances.
        /// </summary>
        public void Initialize()
        {
            MissionStatus = new IndexedList<MissionStatus>();
            MissionsByDepartment = new IndexedList<IndexedList<MissionStatus>>();
            InListMissions = new List<ProfileActiveMissionData>();

            // An empty id means no event is active: the loading block is skipped, the collections
            // stay empty, and Initialized still becomes true.
            _eventId = Singleton<MissionEventManager>.Instance.IsAnyEventActive ? Singleton<MissionEventManager>.Instance.CurrentEvent.status.Id : string.Empty;

            if(string.IsNullOrEmpty(_eventId))
            {
                GameLog.LogWarning("Skipping MissionEventManager Initialization");
            }
            else
            {
                _missionsData = Singleton<DataManager>.Instance.EventMissionDataMap.TryGetValueWithDefaultReturn(_eventId, null);
                // Returning here also skips the OnEventStart subscription below and leaves
                // Initialized unset.
                if(_missionsData == null || _missionsData.Count == 0)
                {
                    GameLog.LogError("Unable to finish MissionEventManager. There are no missions");
                    return;
                }

                Dictionary<string, EventConditionDataEntriesData> conditionsMap = Singleton<DataManager>.Instance.EventMissionConditionDataMap;


                // A null map means this event has never been stored for the profile, so an empty
                // state map and an empty active list are created and attached to the profile.
                Dictionary<string, ProfileMissionData> profileMissionStates = Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventId].EventMissionStates;
                //if the mission has beens saves int the player profile data, use this first
                if (profileMissionStates == null)
                {
                    profileMissionStates = new Dictionary<string, ProfileMissionData>();
                    //save the new event missions for the current profile

                    Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventId].EventMissionStates = profileMissionStates;
                    Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventId].ListMissions = new List<ProfileActiveMissionData>();
                }

                //First fill the list of missions
                foreach(KeyValuePair<string, EventMissionDataEntriesData> missionItem in _missionsData)
                {
                    // Every configured mission starts Dormant unless the profile holds a saved
                    // state for its id.
                    MissionStatus status = new MissionStatus {
                        id = missionItem.Key,
                        missionState = MissionStates.Dormant
                    };
                    if(profileMissionStates.ContainsKey(status.id))
                    {
                        status.missionState = profileMissionStates[status.id].missionState;
                    }
                    status.missionData = missionItem.Value;

                    string conditionId = status.missionData.Conditionid;
                    // A mission without a condition id keeps a null missionCondition; an id that
                    // is missing from the condition map only logs a warning.
                    if(!string.IsNullOrEmpty(conditionId))
                    {
                        if(conditionsMap.ContainsKey(conditionId))
                        {
                            status.missionCondition = conditionsMap[conditionId];
                        }
                        else
                        {
                            GameLog.LogWarning($"Condition id [{conditionId}] doesn't exists for missionId: [{status.id}]");
                        }
                    }
                    if (!MissionStatus.ContainsKey(status.id))
                    {
                        MissionStatus.Add(status.id, status);
                    }
                    else
                    {
                        GameLog.LogError($"[EventMissionManager] - Unable to add mission with id [{status.id}] ot MissionStatus list. Duplicated ID");
                    }
                    // Department buckets are created on first use, keyed by Departmentid.
                    if (!MissionsByDepartment.ContainsKey(status.missionData.Departmentid))
                    {
                        MissionsByDepartment.Add(status.missionData.Departmentid, new IndexedList<MissionStatus>());
                    }
                    if (!MissionsByDepartment[status.missionData.Departmentid].ContainsKey(status.id))
                    {
                        MissionsByDepartment[status.missionData.Departmentid].Add(status.id, status);
                    }
                    else
                    {
                        GameLog.LogError($"[EventMissionManager] - Unable to add Mission with id [{status.id}] to missionsByDepartment. Duplicated ID");
                    }

                }

                //Sort the missions
                for (int i = 0; i < MissionsByDepartment.Count; i++)
                {
                    // Comparing by subtraction sorts ascending: Orderid 3 against 5 gives -2, so
                    // the mission with 3 comes first.
                    MissionsByDepartment[i].Sort((MissionStatus a, MissionStatus b) =>
                    {
                        return a.missionData.Orderid - b.missionData.Orderid;
                    });
                }

                //save the new event missions for the current profile
                Singleton<ProfileManager>.Instance.LocalProfileData.saveNewEventMissionData(_eventId, MissionStatus);

                //load the active missions for this profile
                InListMissions = Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventId].ListMissions;

                //for ready to claim missions
                for (int a = 0; a < MissionStatus.Count; a++)
                {
                    // Missions saved as CompletedWaitPrize must appear in the active list to be
                    // claimable; any missing one gets a new entry holding just its id, which is
                    // also stored on the status as profileData.
                    if (MissionStatus[a].missionState == MissionStates.CompletedWaitPrize)
                    {
                        if (!InListMissions.Exists(p => p.id == MissionStatus[a].id))
                        {
                            //WARNING if the missions is ready to claim, shouldn't be in any list
                            MissionStatus[a].profileData = new ProfileActiveMissionData();
                            MissionStatus[a].profileData.id = MissionStatus[a].id;
                            InListMissions.Add(MissionStatus[a].profileData);
                        }
                    }
                }

                //Initialize in list missions
                for (int i = 0; i < InListMissions.Count; i++)
                {
                    ProfileActiveMissionData profileData = InListMissions[i];
                    MissionStatus missionStatus = MissionStatus[profileData.id];
                    // Staff on missions awaiting their prize are registered as used again,
                    // matching the reservation made by completeListMission until
                    // giveListMissionReward releases them; negative ids mark empty slots and are
                    // skipped.
                    if (missionStatus.missionState == MissionStates.CompletedWaitPrize)
                    {
                        for (int j = 0; j < profileData.staffIds.Length; j++)
                        {
                            if (profileData.staffIds[j] >= 0)
                            {
                                UsedStaffManager.Instance.Add(profileData.staffIds[j], StaffAssignationType.EventMission, profileData.id);
                            }
                        }
                    }

                }
            }

            if (!_eventsReady)
            {
                Singleton<MissionEventManager>.Instance.OnEventStart += HandleOnEventStart;

                _eventsReady = true;
            }

            Initialized = true;
        }

        /// <summary>
        /// Clears only MissionStatus; MissionsByDepartment, InListMissions and _missionsData keep
        /// their contents until the next Initialize.
        /// </summary>
        public void ResetMissions()
        {
            MissionStatus.Clear();
        }

        /// <summary>
        /// Polls each in-list mission once and returns true only if at least one moved to
        /// CompletedWaitPrize during this call; missions already awaiting their prize or killed are
        /// just written back to the profile.
        /// </summary>
        public bool checkMissionsCompletion()
        {
            bool forceSave = false;
            bool newMissionCompleted = false;
            //iterate over the mission list to check the completion of all of them
            for (int i = InListMissions.Count - 1; i >= 0; i--)
            {
                ProfileActiveMissionData activeMissionData = InListMissions[i];
                MissionStatus missionStatus = MissionStatus[activeMissionData.id];
                EventMissionDataEntriesData missionConfig = _missionsData[activeMissionData.id];

                //if it's already completed or killed, save this information in the profile
                if (missionStatus.missionState == MissionStates.CompletedWaitPrize || missionStatus.missionState == MissionStates.Killed)
                {
                    Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(_eventId, missionStatus.id, missionStatus);
                    continue;
                }
                //verify the mission
                if(checkCompletion(missionConfig, ref activeMissionData.initialAmount, ref activeMissionData.objectiveProgress, ref forceSave))
                {
                    newMissionCompleted = true;
                    completeListMission(missionStatus, activeMissionData);
                }

               
            }
            // The HUD's ready-to-claim icons are refreshed on every call, whether or not anything
            // completed.
            if(HospitalController != null)
            { 
                HospitalController.HudLogic.updateReadyToClaimIcons();
            }

            if (newMissionCompleted)
            {
                OnGlobalEventMissionCompletitionCheck();
            }

            return newMissionCompleted;
        }

        /// <summary>
        /// Marks the mission as waiting for its prize and reserves each assigned staff member,
        /// skipping negative ids as empty slots. Each one is registered as used for this event
        /// mission, taken out of any department room it occupies, and reported to the energy
        /// regenerator. The staff stay reserved until giveListMissionReward releases them.
        /// </summary>
        private void completeListMission(MissionStatus missionStatus, ProfileActiveMissionData activeMissionData)
        {
            //move the mission to the completed status
            missionStatus.missionState = MissionStates.CompletedWaitPrize;

            for (int k = 0; k < activeMissionData.staffIds.Length; k++)
            {
                if (activeMissionData.staffIds[k] >= 0)
                {
                    UsedStaffManager.Instance.Add(activeMissionData.staffIds[k], StaffAssignationType.EventMission, activeMissionData.id);

                    ProfileStaffData assignedStaf = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(activeMissionData.staffIds[k]);
                    ProfileDepartmentData assignedDepartment = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(activeMissionData.staffIds[k]);
                    if (assignedDepartment != null && HospitalController != null)
                    {
                        HospitalController.RemoveStaffFromDepartment(assignedDepartment.WingId, assignedDepartment.RoomNumber, activeMissionData.staffIds[k]);
                    }
                    if (HospitalController != null)
                    {
                        HospitalController.StaffEnergyRegenerator.onStaffAssignedToTask(assignedStaf);
                    }
                }
            }
        }
        
        /// <summary>
        /// Forwards the config's objective fields to MissionManager.checkCompletition and passes
        /// the progress counters and save flag through by ref.
        /// </summary>
        private bool checkCompletion(EventMissionDataEntriesData missionConfig, ref int initialAmount, ref int objectiveProgress, ref bool forceSave)
        {
            return Singleton<MissionManager>.Instance.checkCompletition(
                missionConfig.Entryid,
                missionConfig.OBJECTIVEFAMILY,
                missionConfig.Objectiveid,
                missionConfig.OBJECTIVEAMOUNTTYPE,
                missionConfig.OBJECTIVEAMOUNTDIRECTION,
                missionConfig.Objectiveamount,
                ref initialAmount,
                ref objectiveProgress,
                ref forceSave);
        }

        /// <summary>
        /// Missionrewardtype and Missionrewardamount are parallel arrays read at the same index.
        /// Only SoftCurrency gets the bonus: 100 with a factor of 0.25 becomes 100 + 25 = 125, with
        /// the bonus rounded by RoundToClosestInt. The amount goes to MissionManager.giveReward by
        /// ref, tagged eventMission_ plus the entry id.
        /// </summary>
        private void giveReward(EventMissionDataEntriesData missionConfig, float rewardAmountBonusFactor)
        {
            for (int i = 0; i < missionConfig.Missionrewardtype.Length; i++)
            {
                
                MissionRewardType rewardTypeParsed = Constants.ParseEnum<MissionRewardType>(missionConfig.Missionrewardtype[i]);
                int rewardAmount = MissionManager.ParseRewardAmount(rewardTypeParsed, missionConfig.Missionrewardamount[i]);
                string assetBundleId = MissionManager.ParseRewardId(rewardTypeParsed, missionConfig.Missionrewardamount[i]);


                if (rewardTypeParsed == MissionRewardType.SoftCurrency)
                {
                    rewardAmount += Constants.RoundToClosestInt(rewardAmount * rewardAmountBonusFactor);
                }
                
                Singleton<MissionManager>.Instance.giveReward(
                    ref rewardAmount,
                    rewardTypeParsed,
                    assetBundleId,
                    $"eventMission_{missionConfig.Entryid}",
                    null,
                    Constants.REASON_EVENT_MISSION_REWARD);
            }
        }

        /// <summary>
        /// Claims a mission in a fixed order: it logs the analytics claim, pays the rewards, marks
        /// the mission Killed, writes that state to the profile, and only then saves the profile so
        /// the save includes the new state.
        /// </summary>
        private void completeMission(MissionStatus missionStatus, float rewardAmountBonusFactor)
        {
            Singleton<AnalyticsManager>.Instance.GameMissionClaim(
                missionStatus.missionData.Entryid,
                missionStatus.missionData.Eventtrackingid,
                GroupType.Event,
                missionStatus.missionData.Missionrewardtype,
                missionStatus.missionData.Missionrewardamount,
                AnalyticsManager.MissionTypeIdentifier.Event,
                true,
                missionStatus.missionData.OBJECTIVEFAMILY,
                missionStatus.missionData.Objectiveid);
            
            giveReward(missionStatus.missionData, rewardAmountBonusFactor);

            missionStatus.missionState = MissionStates.Killed;

            Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(_eventId, missionStatus.id, missionStatus);

            //save player data
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }

        /// <summary>
        /// Give the reward for completing the mission and delete it from the list
        /// </summary>
        public void giveListMissionReward(ProfileActiveMissionData missionData)
        {
            // The entry leaves InListMissions before the claim, so a claimed mission no longer
            // counts in missionsReadyToClaim.
            MissionStatus missionStatus = MissionStatus[missionData.id];

            InListMissions.Remove(missionData);

            completeMission(missionStatus, missionData.totalStaffSkillBonusFactor);


            // Releases the staff that completeListMission reserved: each filled slot is removed
            // from the used-staff registry as an event mission and reported to the energy
            // regenerator as unassigned.
            for (int j = 0; j < missionData.staffIds.Length; j++)
            {
                int staffId = missionData.staffIds[j];
                if (staffId >=  0)
                {
                    UsedStaffManager.Instance.Remove(staffId, StaffAssignationType.EventMission);

                    ProfileStaffData assignedStaf = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
                    HospitalController.StaffEnergyRegenerator.onStaffUnassignedFromTask(assignedStaf);
                }
            }
            
        }

        /// <summary>
        /// Delegates to MissionManager using the mission's objective family and objective id.
        /// </summary>
        public CallToActionType getCallToActionType(EventMissionDataEntriesData missionData)
        {
            return MissionManager.getCallToActionType(missionData.OBJECTIVEFAMILY, missionData.Objectiveid);
        }

        /// <summary>
        /// Returns the amount of the first reward entry whose type parses as Reputation, or 0 when
        /// there is none; any later Reputation entries are ignored.
        /// </summary>
        public int GetMissionReputation(EventMissionDataEntriesData data)
        {
            for(int i = 0; i < data.Missionrewardtype.Length; i++)
            {
                string rewardType = data.Missionrewardtype[i];
                MissionRewardType parsed = Constants.ParseEnum<MissionRewardType>(rewardType);
                if(parsed == MissionRewardType.Reputation)
                {
                    return MissionManager.ParseRewardAmount(parsed, data.Missionrewardamount[i]);
                }
            }
            
            return 0;
        }

        /// <summary>
        /// Formats progress as current/target, so 3 of 10 gives 3/10; a mission awaiting its prize
        /// shows the target on both sides, 10/10, whatever progress was stored.
        /// </summary>
        public string getProgressText(ProfileActiveMissionData missionData)
        {
            MissionStatus missionState = MissionStatus[missionData.id];
            int progress = missionData.objectiveProgress; 
            int target = missionState.missionData.Objectiveamount;
            if (missionState.missionState == MissionStates.CompletedWaitPrize)
            {
                progress = target;
            }

            return progress.ToString() + "/" + target.ToString();
        }

        /// <summary>
        /// An unknown id gives 0, a mission awaiting its prize gives 1, and otherwise progress is
        /// divided by target, so 3 of 10 gives 0.3. The result is not clamped: progress beyond the
        /// target exceeds 1, and a target of 0 makes the float division yield infinity or NaN
        /// rather than throw.
        /// </summary>
        public float getProgress(ProfileActiveMissionData missionData)
        {
            if(!MissionStatus.ContainsKey(missionData.id))
            {
                return 0f;
            }
            MissionStatus missionState = MissionStatus[missionData.id];
            int progress = missionData.objectiveProgress;
            int target = missionState.missionData.Objectiveamount;
            if (missionState.missionState == MissionStates.CompletedWaitPrize)
            {
                return 1f;
            }

            return (float)progress / (float)target;
        }

        /// <summary>
        /// Counts in-list entries whose status is CompletedWaitPrize; claimed missions have already
        /// left the list and are not counted.
        /// </summary>
        public int missionsReadyToClaim()
        {
            int count = 0;
            for (int i = InListMissions.Count - 1; i >= 0; i--)
            {
                ProfileActiveMissionData activeMissionData = InListMissions[i];
                MissionStatus missionStatus = MissionStatus[activeMissionData.id];

                if (missionStatus.missionState == MissionStates.CompletedWaitPrize)
                {
                    count++;
                }
            }
            return count;
        }


        /// <summary>
        /// Dispatches a call to action: Operate opens the operation scene for this mission,
        /// Donation attempts a donation and force-completes the mission on success, and every other
        /// type goes to MissionManager.
        /// </summary>
        public void TriggerCallToActionMethod(CallToActionType type, ProfileActiveMissionData missionData, bool fromNarrative, string Objectiveid)
        {
            if (type == CallToActionType.Operate)
            {
                //WARNING if the call to action is operate, the objective id is the operation type name by enum
                EventMissionDataEntriesData missionConfig = _missionsData[missionData.id];


                //Trigger the start operation logic of the OperationManager
                //the only paramenters needed for the operation are the operation type, difficulty and the reputation that will give
                string operationName = Objectiveid;
                // Objectiveid must be an exact OperationTypes member name; otherwise Enum.Parse
                // throws ArgumentException.
                OperationTypes parsedOpType = (OperationTypes)Enum.Parse(typeof(OperationTypes), operationName);

                OperationMainViewModel viewModel = new OperationMainViewModel();
                OperationsForMissionDataEntriesData opForMissionData = null;
                // The view model is filled only when operation data exists for the entry id;
                // otherwise the error is logged and the scene below is still loaded with a default
                // view model.
                if (Singleton<DataManager>.Instance.OperationsForMissionsDataMap.TryGetValue(missionConfig.Entryid, out opForMissionData))
                {
                    viewModel.operationType = parsedOpType;
                    viewModel.difficulty = missionConfig.Difficulty;
                    viewModel.reputation = GetMissionReputation(missionConfig);
                    viewModel.operationEntryId = missionConfig.Entryid;
                    viewModel.missionTypeIdentifier = AnalyticsManager.MissionTypeIdentifier.Event;
                    viewModel.requiredOperationsID = opForMissionData.Opentriesid;
                    viewModel.requiredOperationsDescriptions = opForMissionData.Briefdescription;
                    viewModel.needsStaffEnergy = needsStaffEnergy(missionConfig);
                    viewModel.unlockedRewardsImgPath = opForMissionData.Unlockedcontentimgpath;
                    viewModel.unlockedRewardsImgBundles = opForMissionData.Unlockedcontentimgbundle;
                    viewModel.unlockedRewardsDescLocKey = opForMissionData.Unlockedcontentdesckey;
                    viewModel.unlockedContentType = opForMissionData.Unlockedcontenttype;
                }
                else
                {
                    GameLog.LogError("Critical error, couldn't find data for mission: " + missionConfig.Entryid);
                }

                // StartCoroutine runs the asynchronous scene load on this component.
                StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.OperationScene, viewModel));
            }
            else if (type == CallToActionType.Donation)
            {
                //WARNING if the call to acton is donation, the objective id is the money amount
                EventMissionDataEntriesData missionConfig = _missionsData[missionData.id];

                // The amount here comes from the mission config's Objectiveid, not from the
                // Objectiveid parameter that the Operate branch uses.
                string moneyNeeded = missionConfig.Objectiveid;
                // MissionManager decides whether the donation can be made; only a true result
                // completes the mission.
                bool possibleDonation = Singleton<MissionManager>.Instance.donationCallToAction(moneyNeeded, missionConfig.Objectiveamount);
                if (possibleDonation)
                {
                    forceCompleteListMission(missionConfig.Entryid);
                }
            }
            else
            {
                Singleton<MissionManager>.Instance.TriggerCallToActionMethod(type, fromNarrative, Objectiveid, null);
            }

        }

        /// <summary>
        /// Force complete mission
        /// </summary>
        /// <param name="missionId"></param>
        public void forceCompleteListMission(string missionId)
        {
            //iterate over the mission list to find the mission to complete
            bool missionFound = false;
            // Matches on the config's Entryid rather than the list key, completes only the first
            // match found scanning from the end, and fires the completion event for it before
            // stopping.
            for (int i = InListMissions.Count - 1; i >= 0; i--)
            {
                ProfileActiveMissionData activeMissionData = InListMissions[i];
                MissionStatus missionStatus = MissionStatus[activeMissionData.id];
                EventMissionDataEntriesData missionConfig = _missionsData[activeMissionData.id];


                if (missionConfig.Entryid == missionId)
                {
                    completeListMission(missionStatus, activeMissionData);
                    missionFound = true;
                    OnGlobalEventMissionCompletitionCheck();
                    break;
                }
            }

            if (!missionFound)
            {
                GameLog.LogError("Can't find mission to complete in the list, missionId: " + missionId);
            }
        }


        #region ListMissions

        /// <summary>
        /// True only when MissionManager confirms the chosen staff meet the configured staff,
        /// energy and skill requirements.
        /// </summary>
        public bool canStartMission(ProfileActiveMissionData missionData)
        {
            EventMissionDataEntriesData missionConfig = _missionsData[missionData.id];
            if (!MissionManager.hasStaffAndEnergy(missionData.staffIds, missionConfig.Staff, missionConfig.Staffenergyrequired, missionConfig.Staffskillrequired, missionConfig.Staffskilllevelrequired))
            {
                return false;
            }
           
            return true;
        }

        /// <summary>
        /// Charges energy slot by slot, since Staffenergyrequired[j] is the cost for the staff in
        /// slot j; a staff member in slot 1 with a requirement of 5 gets updateEnergy(-5). The
        /// profile is saved on every call, and the result says whether any filled slot was charged.
        /// </summary>
        public bool useEnergyForMission(ProfileActiveMissionData missionData)
        {
            bool changeMade = false;
            MissionStatus missionState = MissionStatus[missionData.id];

            for (int j = 0; j < missionData.staffIds.Length; j++)
            {
                if (missionData.staffIds[j] >= 0)
                {
                    ProfileStaffData assignedStaf = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(missionData.staffIds[j]);
                    assignedStaf.updateEnergy(-1 * missionState.missionData.Staffenergyrequired[j]);
                    changeMade = true;
                }
            }

            Singleton<ProfileManager>.Instance.SaveProfile(true);
            return changeMade;
        }

        /// <summary>
        /// Delegates to MissionManager with the configured staff and energy-required arrays.
        /// </summary>
        bool needsStaffEnergy(EventMissionDataEntriesData missionData)
        {
            return MissionManager.needsStaffEnergy(missionData.Staff, missionData.Staffenergyrequired);
        }

        /// <summary>
        /// Sets the state to InList, writes it to the profile, and adds an active entry unless one
        /// already exists for the id. For ANYTIME objectives the current data value is stored as
        /// initialAmount, which checkMissionsCompletion later passes to MissionManager. The started
        /// analytics event is sent and true returned on every call, even when the entry already
        /// existed.
        /// </summary>
        public bool AddOneMissionToAvailable(MissionStatus status)
        {
            status.missionState = MissionStates.InList;

            //save data
            Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(_eventId, status.id, status);
            if (!InListMissions.Exists(w => w.id == status.id))
            {
                
                ProfileActiveMissionData activeMissionData = new ProfileActiveMissionData();
                activeMissionData.id = status.id;
                if(status.missionData.OBJECTIVEAMOUNTTYPE == Constants.ObjectiveAmountType.ANYTIME)
                {
                    activeMissionData.initialAmount = MissionManager.getDataValue(status.missionData.OBJECTIVEFAMILY, status.missionData.Objectiveid);
                }
                
                InListMissions.Add(activeMissionData);
            }
            Singleton<AnalyticsManager>.Instance.GameMissionStarted(
                status.id, 
                status.missionData.Eventtrackingid,
                AnalyticsManager.MissionTypeIdentifier.Event,
                status.missionData.OBJECTIVEFAMILY,
                status.missionData.Objectiveid);

            return true;
        }

        #endregion

        /// <summary>
        /// Returns false for an unknown id and counts both Completed and CompletedWaitPrize; a
        /// claimed mission in Killed state returns false here and true from MissionHasBeenKilled.
        /// </summary>
        public bool MissionHasBeenCompleted(string missionID)
        {
            MissionStatus currentMissionStatus;
            if(!MissionStatus.TryGetValue(missionID, out currentMissionStatus) )
            {
                return false;
            }
            return currentMissionStatus.missionState == MissionStates.Completed || currentMissionStatus.missionState == MissionStates.CompletedWaitPrize;
        }

        public bool MissionHasBeenKilled(string missionID)
        {
            MissionStatus currentMissionStatus;
            if(!MissionStatus.TryGetValue(missionID, out currentMissionStatus) )
            {
                return false;
            }
            return currentMissionStatus.missionState == MissionStates.Killed;
        }

        /// <summary>
        /// Rebuilds all mission state by rerunning Initialize, which reads the new event id from
        /// MissionEventManager.
        /// </summary>
        void HandleOnEventStart(RuntimeEventStatus eventStatus)
        {
            Initialize();
        }
    }
}
