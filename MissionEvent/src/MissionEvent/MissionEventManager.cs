/*
 * Tracks timed mission events from the schedule data, picks the one that is running and passes its
 * start, end, score, milestone and world-switch notifications on to listeners. Initialize builds
 * one RuntimeEventData per schedule entry, remembers the most recently expired one, then starts a
 * one-second coroutine. Each tick, that coroutine either ends the current event once its window
 * closes or starts the first entry whose unlock mission is Killed and whose window is open. Each
 * event's score and seen flags live in the local profile's entry for its Id, which the timer
 * creates when it starts the event. The score and flag setters index that entry directly, so it
 * must exist before they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace MissionEvent
{
    /// <summary>
    /// It starts coroutines, so it runs as a Unity component reached through
    /// Singleton&lt;MissionEventManager&gt;.Instance.
    /// </summary>
    public class MissionEventManager : Singleton<MissionEventManager>
    {
        /// <summary>
        /// Set only by the timer when an event starts, and cleared to null when its window closes.
        /// ShowNarrative and both AddEventScore overloads dereference it without a null check.
        /// </summary>
        public RuntimeEventData CurrentEvent { get; private set; }
        /// <summary>
        /// Holds the expired event with the latest EndTime, taken from the schedule at startup or
        /// from events that end during play.
        /// </summary>
        public RuntimeEventData PreviousEvent { get; private set; }
        /// <summary>
        /// Reads the clock directly, so it can turn false up to a second before the timer clears
        /// CurrentEvent.
        /// </summary>
        public bool IsAnyEventActive { get { return (CurrentEvent != null && CurrentEvent.status.IsActive); } }
        public bool Initialized { get; private set; }
        public int HoursInMinutes { get; private set; }
        public bool IsInEventWorld { get; private set; }

        /// <summary>
        /// These start as empty delegates so Invoke never meets null. Subscribe with +=, because
        /// assigning with = replaces every other listener.
        /// </summary>
        public Action<RuntimeEventStatus> OnEventStart = delegate { };
        public Action<RuntimeEventPlayerProgress> OnEventScoreChange = delegate { };
        public Action<RuntimeEventReward> OnMilestoneReached = delegate { };
        public Action<bool> OnGameWorldChange = delegate { };
        public Action<RuntimeEventStatus> OnEventEnd = delegate { };

        private bool _eventScheduleUsingHours = true;
        /// <summary>
        /// Keyed by schedule Id and read by position in the timer loop, so when event windows
        /// overlap, the lowest-positioned entry that qualifies wins.
        /// </summary>
        private IndexedList<RuntimeEventData> _eventsSchedule;

        /// <summary>
        /// This handle lets a repeated Initialize stop the old timer, so two polling loops never
        /// run at once.
        /// </summary>
        private Coroutine eventTimerCoroutine;

        public void Initialize()
        {
            // Returning here leaves Initialized false and starts no timer.
            if (Singleton<DataManager>.Instance.EventScheduleDataMap == null || Singleton<DataManager>.Instance.EventScheduleDataMap.Count == 0)
            {
                GameLog.LogWarning("There are no events in list. Unable to initialize MissionEventManager");
                return;
            }

            _eventScheduleUsingHours = true;
            HoursInMinutes = 60;

            _eventsSchedule = new IndexedList<RuntimeEventData>();
            // One change-day time from general data is shared by every event and joined to each
            // start and end date when they are parsed.
            var timeString = Singleton<DataManager>.Instance.GeneralDataMap.TryGetValueWithDefaultReturn(GeneralDataEntriesId.ChangeDayTime, new GeneralDataData() { Stringvalue = string.Empty }).Stringvalue;

            foreach (var schedule in Singleton<DataManager>.Instance.EventScheduleDataMap.Values)
            {
                var eventStatus = new RuntimeEventData(schedule, timeString);

                // Because every entry passes through here, PreviousEvent ends up as the expired
                // entry with the latest end time. Entries that have not expired are ignored.
                SetPreviousEvent(eventStatus);

                _eventsSchedule.Add(schedule.Id, eventStatus);
            }

            // An event that ended while the game was closed still pays its pending milestones on
            // the end screen, so its rewards are read from the profile here.
            if (PreviousEvent != null)
                PreviousEvent.rewardsManager.Initialize(PreviousEvent.status, PreviousEvent.playerProgress);

            // Stops any previous timer before starting a new one.
            if (eventTimerCoroutine != null)
                StopCoroutine(eventTimerCoroutine);

            eventTimerCoroutine = StartCoroutine(EventTimer());

            Initialized = true;
        }

        /// <summary>
        /// Sets the lates finished event as the PreviousEvent
        /// </summary>
        private void SetPreviousEvent(RuntimeEventData eventStatus)
        {
            // When PreviousEvent is null and this entry has not expired, the second test fails on
            // HasExpired first and never dereferences PreviousEvent. With expired events ending
            // after 40 and 90 hours, the one at 90 is kept. Ties keep the earlier one because the
            // comparison is strict.
            if (PreviousEvent == null && eventStatus.status.HasExpired)
                PreviousEvent = eventStatus;
            else if (eventStatus.status.HasExpired && PreviousEvent.status.EndTime < eventStatus.status.EndTime)
                PreviousEvent = eventStatus;
        }

        /// <summary>
        /// Polls once per second for as long as this component runs.
        /// </summary>
        private IEnumerator EventTimer()
        {
            // A single WaitForSeconds is reused on every pass instead of allocating one each
            // second.
            YieldInstruction wait = new WaitForSeconds(1);

            while (true)
            {
                // Each tick either ends an event or looks for a new one, so a replacement event
                // starts at the earliest one tick after the old one ends.
                if (CurrentEvent != null)
                {
                    //  Time is up
                    if (!CurrentEvent.status.IsActive)
                    {
                        // Unsubscribing before the event is dropped stops its rewards manager from
                        // forwarding milestones after it has ended.
                        CurrentEvent.rewardsManager.OnMilestoneReached -= RewardsManager_OnMilestoneReached;

                        OnEventEnd.Invoke(CurrentEvent.status);

                        // The ended event replaces PreviousEvent only if it ended later than the
                        // one already stored.
                        SetPreviousEvent(CurrentEvent);

                        CurrentEvent = null;
                    }
                }
                else
                {
                    //  Find a new event if current event is over or does not exist
                    for (int i = 0, l = _eventsSchedule.Count; i < l; i++)
                    {
                        // Both the unlock mission and the time window must be satisfied. An event
                        // whose window passes without its mission being Killed is never started.
                        if (_eventsSchedule[i].status.CanBeStarted && _eventsSchedule[i].status.IsActive)
                        {
                            CurrentEvent = _eventsSchedule[i];
                            CurrentEvent.rewardsManager.Initialize(CurrentEvent.status, CurrentEvent.playerProgress);

                            //  Create Event data key in the profile on the first time
                            if (!Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(CurrentEvent.status.Id))
                            {
                                // Created on first start so that the score and seen-flag setters,
                                // which index this entry without checking, have somewhere to
                                // write.
                                Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.Add(CurrentEvent.status.Id, new MissionEventProfileData());
                            }

                            // Paired with the removal when the event ends, so only the current
                            // event's milestones reach OnMilestoneReached.
                            CurrentEvent.rewardsManager.OnMilestoneReached += RewardsManager_OnMilestoneReached;

                            OnEventStart.Invoke(CurrentEvent.status);

                            // Only one event runs at a time.
                            break;
                        }
                    }
                }

                yield return wait;
            }
        }

        /// <summary>
        /// Relays milestones through a single public delegate, so listeners need not resubscribe
        /// whenever CurrentEvent changes.
        /// </summary>
        private void RewardsManager_OnMilestoneReached(RuntimeEventReward rewardData)
        {
            OnMilestoneReached.Invoke(rewardData);
        }

        /// <summary>
        /// Needs CurrentEvent and its profile entry. With goToEventWorld true the scene gets
        /// GoToEventWorld and its call to action enabled; with false it gets EventStart and no call
        /// to action.
        /// </summary>
        public void ShowNarrative(bool goToEventWorld)
        {
            MissionNarrativeSceneModel model = new MissionNarrativeSceneModel();
            model.sceneIndex = SceneIndexEnum.MissionNarrativeScene;
            model.narrativeDataArray = CurrentEvent.status.eventNarrativesArray;
            model.callToActionType = goToEventWorld ? CallToActionType.GoToEventWorld : CallToActionType.EventStart;
            model.missionEntryData = new MissionDataEntriesData();
            model.passiveMissionEntryData = null;
            model.missionId = null;
            model.useCallToAction = goToEventWorld;
            model.isStartNarrative = true;

            StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(model, false, false, true));

            // Both flags are written right after the scene load begins, not when the narrative
            // finishes. The setters throw if the profile entry is missing.
            CurrentEvent.SeenCurrentEventNarrative = true;
            CurrentEvent.SeenTodayEventStartPopUp = true;
        }

        /// <summary>
        /// Only adds the scene and records no seen flag, as does ShowEventEndPopUp.
        /// </summary>
        public void ShowEventStartPopUp()
        {
            var model = new SceneModel();
            model.sceneIndex = SceneIndexEnum.EventStart;
            StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(model, false, false, false));
        }

        public void ShowEventEndPopUp()
        {
            var model = new SceneModel();
            model.sceneIndex = SceneIndexEnum.EventEnd;
            StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(model, false, false, false));
        }

        public bool ChangeGameWorld(bool changeCurrentScene = false)
        {
            // Entering the event world needs an active event, but leaving it is still allowed
            // after the event expires, because IsInEventWorld alone passes this check.
            if (!IsAnyEventActive && !IsInEventWorld)
            {
                GameLog.LogWarning("Unable to go to Event World because there is no event active");
                return false;
            }

            if (changeCurrentScene)
            {
                // The destination is picked from the state before the flip below: from the event
                // world it goes to MainGameScene, otherwise to EventMapScene.
                var sceneIndex = Singleton<MissionEventManager>.Instance.IsInEventWorld ? SceneIndexEnum.MainGameScene : SceneIndexEnum.EventMapScene;
                StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(sceneIndex, new HospitalMainViewModel { sceneIndex = sceneIndex }));
            }

            // The flag flips and listeners are told even when changeCurrentScene is false, leaving
            // the scene change to the caller.
            IsInEventWorld = !IsInEventWorld;
            OnGameWorldChange.Invoke(IsInEventWorld);

            return true;
        }

        /// <summary>
        /// Nothing here recreates the profile entry. The timer adds one only when it next starts
        /// that event, so Score reads 0 and its setters fail until then.
        /// </summary>
        public void ResetEventProgress(string eventId)
        {
            Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.Remove(eventId);
            Singleton<ProfileManager>.Instance.LocalProfileData.RemoveGodBoxSeenData(GodBoxID.EventFirstMissionStart);
            Singleton<ProfileManager>.Instance.LocalProfileData.RemoveGodBoxSeenData(GodBoxID.EventFirstMissionComplete);
            // Removes the whole event-currency balance, read just before the removal.
            Singleton<SlotManager>.Instance.removeCurrency(Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.EventCurrency), CurrencyTypes.EventCurrency, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.EventEnded, Constants.SLOT_EVENT_SCREEN, null);
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }

        /// <summary>
        /// Matches reward types case-insensitively and adds only the first EventReputation match,
        /// parsed from the amount at the same index. For example, types "Coins" and
        /// "eventreputation" with amounts "50" and "20" add the parsed "20". With no match it
        /// returns the score unchanged.
        /// </summary>
        public long AddEventScore(MissionStatus missionStatus)
        {
            for (int i = 0, l = missionStatus.missionData.Missionrewardtype.Length; i < l; i++)
            {
                var rewardType = missionStatus.missionData.Missionrewardtype[i];

                if (MissionRewardType.EventReputation.ToString().Equals(rewardType, StringComparison.OrdinalIgnoreCase))
                {
                    var amount = MissionManager.ParseRewardAmount(MissionRewardType.EventReputation, missionStatus.missionData.Missionrewardamount[i]);

                    return AddEventScore(amount);
                }
            }

            return CurrentEvent.playerProgress.Score;
        }

        private long AddEventScore(int amount)
        {
            // Writes straight into the profile entry, so the event must have been started first.
            CurrentEvent.playerProgress.Score += amount;
            // Rewards are checked against the updated score before OnEventScoreChange is raised.
            CurrentEvent.rewardsManager.CheckForNewRewards(CurrentEvent.playerProgress);
            OnEventScoreChange.Invoke(CurrentEvent.playerProgress);

            return CurrentEvent.playerProgress.Score;
        }
    }

    [Serializable]
    public class RuntimeEventData
    {
        public RuntimeEventStatus status { get; private set; }
        public RuntimeEventPlayerProgress playerProgress { get; private set; }
        public EventRewardsManager rewardsManager { get; private set; }

        /// <summary>
        /// The getter returns false with a warning when the entry is missing, but the setter
        /// indexes the entry directly and throws in that case.
        /// </summary>
        public bool SeenCurrentEventNarrative
        {
            get
            {
                if (Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(status.Id))
                {
                    return Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[status.Id].SeenCurrentEventNarrative;
                }
                else
                {
                    GameLog.LogWarning(string.Format("Unable to retrieve SeenCurrentEventNarrative for event {0}. No data stored for profile", status.Id));

                    return false;
                }
            }
            set
            {
                Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[status.Id].SeenCurrentEventNarrative = value;
            }
        }

        public bool SeenTodayEventStartPopUp
        {
            get
            {
                // Keyed by CurrentDay, so each event day starts unseen. Only the presence of the
                // day key is tested, not its stored value.
                return Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(status.Id)
                    && Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[status.Id].SeenTodayEventStartPopUp.ContainsKey(status.CurrentDay);
            }
            set
            {
                if (Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(status.Id))
                    Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[status.Id].SeenTodayEventStartPopUp[status.CurrentDay] = value;
                else
                    GameLog.LogError(string.Format("Unable to set Seen Today's Event Start PopUp value because there is no info for eventId [{0}]", status.Id));
            }
        }

        public bool SeenEventEndDialog
        {
            get
            {
                if (Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(status.Id))
                {
                    return Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[status.Id].SeenEventEndDialog;
                }
                else
                {
                    GameLog.LogWarning(string.Format("Unable to retrieve SeenEventEndDialog for event {0}. No data stored for profile", status.Id));

                    return false;
                }
            }
            set
            {
                Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[status.Id].SeenEventEndDialog = value;
            }
        }

        /// <summary>
        /// Status is built first because the progress object needs its Id.
        /// </summary>
        public RuntimeEventData(EventScheduleDataEntriesData eventSchedule, string changeDayTimeString)
        {
            status = new RuntimeEventStatus(eventSchedule, changeDayTimeString);
            playerProgress = new RuntimeEventPlayerProgress(status.Id);
            rewardsManager = new EventRewardsManager();
        }

        public int ClaimAllPendingRewards()
        {
            int rewardsGiven = rewardsManager.ClaimAllPendingRewards();

            GameLog.Log(string.Format("Event Rewards Given: {0}", rewardsGiven));

            return rewardsGiven;
        }

        /// <summary>
        /// Replaces only the in-memory progress and rewards manager. The profile entry is
        /// untouched, so Score still reads the stored value.
        /// </summary>
        public void ClearAllData()
        {
            playerProgress = new RuntimeEventPlayerProgress(status.Id);

            rewardsManager = new EventRewardsManager();
            rewardsManager.Initialize(status, playerProgress);
        }
    }

    [Serializable]
    public class RuntimeEventPlayerProgress
    {
        public List<long> Scores { get; private set; }
        /// <summary>
        /// Backed by the profile entry: the getter returns 0 with a warning when the entry is
        /// missing, and the setter throws.
        /// </summary>
        public long Score
        {
            get
            {
                if (Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(_eventId))
                    return Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventId].EventScore;

                GameLog.LogWarning(string.Format("Unable to retrieve player´s score for event {0}. No data stored for profile", _eventId));
                return 0;
            }
            set
            {
                Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventId].EventScore = value;
            }
        }

        /// <summary>
        /// For example, a score of 300 with MaxScore 1200 gives 0.25. A score above the top tier
        /// gives more than 1.
        /// </summary>
        public float ProgressPercent { get { return ((float)Score / (float)MaxScore); } }
        /// <summary>
        /// Walks the tiers from the highest down. For tiers 100, 250 and 500, a score of 600
        /// returns 0, 300 returns 500-300=200, and 50 falls through to 100-50=50. Needs the tier
        /// list, which stays null when the event has no tier data.
        /// </summary>
        public long PointsToNextReward
        {
            get
            {
                long score = Score;
                for (int i = _rewardsByTier.Count - 1; i >= 0; i--)
                {
                    if (i == _rewardsByTier.Count - 1 && _rewardsByTier[i].Score <= score)
                    {
                        return 0;
                    }

                    if (score >= _rewardsByTier[i].Score && (i + 1) <= (_rewardsByTier.Count - 1))
                    {
                        return _rewardsByTier[i + 1].Score - score;
                    }
                }

                return _rewardsByTier[0].Score - score;
            }
        }

        /// <summary>
        /// The highest tier score, left at 0 when the event has no tier data.
        /// </summary>
        public long MaxScore;

        private string _eventId;
        private IndexedList<EventRewardsByTierDataEntriesData> _rewardsByTier;

        public RuntimeEventPlayerProgress(string eventId)
        {
            _eventId = eventId;

            var eventRewardsByTier = Singleton<DataManager>.Instance.EventRewardsByTierDataMap.TryGetValueWithDefaultReturn(_eventId, null);

            // Without tier data, Scores and the tier list stay null and MaxScore stays 0.
            if (eventRewardsByTier == null)
                return;

            _rewardsByTier = new IndexedList<EventRewardsByTierDataEntriesData>();
            Scores = new List<long>();

            foreach (var item in eventRewardsByTier)
            {
                Scores.Add(item.Value.Score);
                _rewardsByTier.Add(item.Key, item.Value);
            }

            // Sorted ascending so that index 0 is the lowest tier and the last index is the top
            // tier, which PointsToNextReward relies on.
            _rewardsByTier.Sort((a, b) => { return a.Score - b.Score; });
            Scores.Sort((a, b) => { return (int)(a - b); });

            // The last element of the ascending list is the highest tier score.
            MaxScore = Scores[Scores.Count - 1];
        }
    }

    [Serializable]
    public class RuntimeEventStatus
    {
        public string Id;
        public DateTime StartTime;
        public DateTime EndTime;
        public NarrativeDataEntriesData[] eventNarrativesArray;
        
        EventScheduleDataEntriesData _eventData;

        public RuntimeEventStatus(EventScheduleDataEntriesData eventData, string changeDayTimeString)
        {
            _eventData = eventData;
            Id = _eventData.Id;
            // DateTime.Parse uses the current culture and throws FormatException when the joined
            // date and time can't be read.
            StartTime = DateTime.Parse(string.Format("{0} {1}", _eventData.Startdate, changeDayTimeString));
            EndTime = DateTime.Parse(string.Format("{0} {1}", _eventData.Enddate, changeDayTimeString));
            
            eventNarrativesArray = new NarrativeDataEntriesData[_eventData.Narrativeids.Length];
            for (int i = 0; i < eventNarrativesArray.Length; i++)
            {
                // A narrative id missing from the data leaves null at that index rather than
                // shrinking the array.
                eventNarrativesArray[i] = Singleton<DataManager>.Instance.NarrativeDataMap.TryGetValueWithDefaultReturn(_eventData.Narrativeids[i], null);
            }
        }

        /// <summary>
        /// Both comparisons are strict: at exactly StartTime the event has not started, and at
        /// exactly EndTime it has not expired, so it is still active.
        /// </summary>
        public bool HasStarted { get { return StartTime < Singleton<TimeManager>.Instance.CurrentTime; } }
        public bool HasExpired { get { return EndTime < Singleton<TimeManager>.Instance.CurrentTime; } }
        public bool IsActive { get { return HasStarted && !HasExpired; } }
        public bool CanBeStarted
        {
            get
            {
                // True only when the profile records the unlock mission as Killed. A missing state
                // counts as false.
                var missionState = Singleton<ProfileManager>.Instance.LocalProfileData.MissionStates.TryGetValueWithDefaultReturn(_eventData.Missionidtostart, null);
                return missionState != null && missionState.missionState == MissionStates.Killed;
            }
        }
        public TimeSpan ElapsedTime
        {
            get
            {
                // Before the start this is negative, while active it is the time since StartTime,
                // and after expiry it is TimeSpan.MaxValue.
                return (IsActive || !HasStarted) ? (Singleton<TimeManager>.Instance.CurrentTime - StartTime) : TimeSpan.MaxValue;
            }
        }
        public TimeSpan RemainingTime
        {
            get
            {
                // Positive while active and negative after expiry. Before the start it is
                // TimeSpan.MinValue.
                return (IsActive || HasExpired) ? EndTime - Singleton<TimeManager>.Instance.CurrentTime : TimeSpan.MinValue;
            }
        }
        public int CurrentDay
        {
            get
            {
                // Counts whole days since the start: 50 hours elapsed gives day 2, and the first
                // 24 hours give day 0. After expiry it becomes TimeSpan.MaxValue.Days.
                return ElapsedTime.Days;
            }
        }
    }
}
