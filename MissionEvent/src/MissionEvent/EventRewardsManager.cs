/*
 * Tracks the milestone rewards of one mission event, each as not earned, earned but not yet
 * claimed, or claimed. Initialize rebuilds this from the reward data for the event id, the reward
 * ids already saved in the local profile and the player's score. CheckForNewRewards then moves
 * rewards whose score threshold has been reached into the pending set and raises
 * OnMilestoneReached. ClaimAllPendingRewards grants every pending reward, saves its id in the
 * profile and shows one pop-up listing them. The two id sets and each reward's state field are
 * updated together so they stay in agreement.
 */
using System;
using System.Collections.Generic;


namespace MissionEvent
{
    public class EventRewardsManager : IDisposable
    {
        /// <summary>
        /// Reached both by position and by reward id. After Initialize it is sorted by ascending
        /// score, so position i is milestone i + 1.
        /// </summary>
        public IndexedList<RuntimeEventReward> EventRewards { get; private set; }

        /// <summary>
        /// A reward id is in at most one of these two sets: Initialize adds it to one of them,
        /// CheckForNewRewards adds only ids found in neither, and ClaimReward moves an id from
        /// pending to claimed.
        /// </summary>
        private HashSet<string> _alreadyClaimedRewards;
        private HashSet<string> _earnedRewardsButPendingForClaim;
        /// <summary>
        /// Set by Initialize, and CheckForNewRewards and ClaimReward read its Id, so Initialize
        /// must run before either of them.
        /// </summary>
        private RuntimeEventStatus _eventStatus;

        public EventRewardsManager()
        {
            EventRewards = new IndexedList<RuntimeEventReward>();
            _alreadyClaimedRewards = new HashSet<string>();
            _earnedRewardsButPendingForClaim = new HashSet<string>();
        }

        /// <summary>
        /// The empty default handler lets the event be raised with no subscribers without a null
        /// check.
        /// </summary>
        public event Action<RuntimeEventReward> OnMilestoneReached = (RuntimeEventReward RuntimeReward) => { };

        /// <summary>
        /// The clearing runs before the early return, so an event with no reward data leaves the
        /// manager empty and HasPendingRewards false.
        /// </summary>
        public void Initialize(RuntimeEventStatus currentEvent, RuntimeEventPlayerProgress playerProgress)
        {
            _eventStatus = currentEvent;
            // Clean internal lists and rewards just in case it already had data from another event
            EventRewards.Clear();
            _alreadyClaimedRewards.Clear();
            _earnedRewardsButPendingForClaim.Clear();

            // Check if there is reward data
            var eventRewardsMap = Singleton<DataManager>.Instance.EventRewardsByTierDataMap.TryGetValueWithDefaultReturn(currentEvent.Id);
            if (eventRewardsMap == null || eventRewardsMap.Count == 0)
            {
                return;
            }

            // Stays empty when the profile has no entry for this event, so no reward counts as
            // claimed.
            var claimedRewards = new List<string>();

            if (Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(_eventStatus.Id))
            {
                var data = Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventStatus.Id];
                claimedRewards = data.EventEarnedRewards;
            }

            foreach (var rewardMapEntry in eventRewardsMap)
            {
                var reward = new RuntimeEventReward(rewardMapEntry.Value);
                var alreadyClaimed = claimedRewards.IndexOf(reward.Id) != -1;

                var pointsCondition = playerProgress.Score >= reward.Score;

                var triggerCompleted = pointsCondition && !alreadyClaimed;

                // Example with score 150: reward A (100, not in profile) becomes NotClaimed,
                // reward B (100, in profile) becomes Claimed, reward C (200) becomes NotEarned. A
                // saved reward stays Claimed even if the score is now below its threshold.
                reward.state = triggerCompleted ? EventRewardState.NotClaimed : (alreadyClaimed ? EventRewardState.Claimed : EventRewardState.NotEarned);
                EventRewards.Add(reward.Id, reward);

                switch (reward.state)
                {
                    case EventRewardState.NotClaimed:
                        _earnedRewardsButPendingForClaim.Add(reward.Id);
                        break;
                    case EventRewardState.Claimed:
                        _alreadyClaimedRewards.Add(reward.Id);
                        break;
                }
            }

            // Sorted after the loop so that the positions used for analytics milestones and for
            // the tier in ClaimReward follow ascending score.
            EventRewards.Sort((a, b) => a.Score - b.Score);
        }

        public bool HasPendingRewards { get { return _earnedRewardsButPendingForClaim.Count > 0; } }

        /// <summary>
        /// True only for ids that are in neither set, i.e. NotEarned rewards. This keeps
        /// CheckForNewRewards from reporting the same milestone twice.
        /// </summary>
        private bool IsNewReward(string rewardId)
        {
            return !_earnedRewardsButPendingForClaim.Contains(rewardId) && !_alreadyClaimedRewards.Contains(rewardId);
        }

        /// <summary>
        /// Example: thresholds 100 (claimed), 200 and 300, score rises to 250. Only the 200 reward
        /// becomes NotClaimed; analytics gets milestone 2 and OnMilestoneReached fires once.
        /// </summary>
        internal void CheckForNewRewards(RuntimeEventPlayerProgress playerProgress)
        {
            // Get a list with pending rewards
            for (var i = 0; i < EventRewards.Count; i++)
            {
                if (EventRewards[i].Score <= playerProgress.Score && IsNewReward(EventRewards[i].Id))
                {
                    _earnedRewardsButPendingForClaim.Add(EventRewards[i].Id);
                    EventRewards[i].state = EventRewardState.NotClaimed;
                    // Analytics receives a 1-based milestone number: the position in the sorted
                    // list plus one.
                    Singleton<AnalyticsManager>.Instance.MilestoneAchieved(_eventStatus.Id, i + 1);
                    OnMilestoneReached(EventRewards[i]);
                }
            }
        }

        /// <summary>
        /// Returns how many rewards were claimed. If none are pending it logs a warning, returns 0
        /// and shows no pop-up.
        /// </summary>
        internal int ClaimAllPendingRewards()
        {
            // Claim final rewards
            var pendingRewards = new string[_earnedRewardsButPendingForClaim.Count];
            if (pendingRewards.Length == 0)
            {
                GameLog.LogWarning ("EventRewardsManager - There is no pending reward to give");
                return 0;
            }

            // Copied to an array first because ClaimReward removes ids from the set inside the
            // loop, and changing a HashSet while enumerating it throws.
            _earnedRewardsButPendingForClaim.CopyTo(pendingRewards);

            var rewardsToGive = new List<RuntimeEventReward>();

            foreach (var rewardId in pendingRewards)
            {
                ClaimReward(rewardId);
                // Pop-up order follows the HashSet copy order, which is not guaranteed to match
                // score order.
                rewardsToGive.Add(EventRewards[rewardId]);
            }

            var rewardsPopUp = new EventRewardsPopUpModel(rewardsToGive);
            Singleton<PopUpManager>.Instance.ShowPopUp(rewardsPopUp);

            return pendingRewards.Length;
        }

        /// <summary>
        /// Does nothing but log an error for ids that are not pending. Otherwise it moves the id to
        /// the claimed set, grants the reward through MissionManager, marks the reward Claimed and
        /// adds its id to the profile.
        /// </summary>
        private void ClaimReward(string rewardId)
        {
            if (_earnedRewardsButPendingForClaim.Contains(rewardId))
            {
                _earnedRewardsButPendingForClaim.Remove(rewardId);
                _alreadyClaimedRewards.Add(rewardId);
                // The tier is the 0-based sorted position. The second reward gives the reason
                // "eventMission_<id>_Milestone_1", while analytics reported it as milestone 2.
                var tierLevel = EventRewards.IndexOf(EventRewards[rewardId]);
                var rewardType = Constants.ParseEnum<MissionRewardType>(EventRewards[rewardId].Missionrewardtype);
                var rewardAmount = MissionManager.ParseRewardAmount(rewardType, EventRewards[rewardId].Missionrewardamount);
                var rewardIdString = MissionManager.ParseRewardId(rewardType, EventRewards[rewardId].Missionrewardamount);
                var reason = string.Format("eventMission_{0}_Milestone_{1}", _eventStatus.Id, tierLevel);

                Singleton<MissionManager>.Instance.giveReward(ref rewardAmount, rewardType, rewardIdString, reason, null, Constants.REASON_EVENT_REWARD_GIVEN);

                EventRewards[rewardId].state = EventRewardState.Claimed;
                // Reads the profile entry for this event directly, so one must exist by the time a
                // reward is claimed.
                Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData[_eventStatus.Id].EventEarnedRewards.Add(rewardId);
            }
            else
            {
                GameLog.LogError(string.Format("Unable to give reward with id [{0}] because was not marked as ReadyToClaim", rewardId));
            }
        }

        /// <summary>
        /// Explicit implementation, so it can only be called through an IDisposable reference. It
        /// empties the reward list and both sets but leaves _eventStatus and event subscribers
        /// unchanged.
        /// </summary>
        void IDisposable.Dispose()
        {
            EventRewards.Clear();
            _earnedRewardsButPendingForClaim.Clear();
            _alreadyClaimedRewards.Clear();
        }
    }
}
