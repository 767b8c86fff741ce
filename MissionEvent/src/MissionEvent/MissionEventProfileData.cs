/*
 * Plain data saved in the player profile for one mission event: narrative and dialog flags, score,
 * ids of claimed milestone rewards, mission states, active missions and event department progress.
 * Collections start empty rather than null.
 */
using System.Collections.Generic;


namespace MissionEvent
{
    public class MissionEventProfileData
    {
        public bool SeenCurrentEventNarrative;
        public bool SeenEventEndDialog;
        public long EventScore;
        public List<string> EventEarnedRewards = new List<string>();
        public Dictionary<int, bool> SeenTodayEventStartPopUp = new Dictionary<int, bool>();
        public Dictionary<string, ProfileMissionData> EventMissionStates = new Dictionary<string, ProfileMissionData>();
        public List<ProfileActiveMissionData> ListMissions = new List<ProfileActiveMissionData>();
        public Dictionary<string, EventDepartmentProfileStatus> EventDepartments = new Dictionary<string, EventDepartmentProfileStatus>();
    }

    /// <summary>
    /// currentEvo selects the matching configuration entry in EventDepartmentRuntimeStatus.
    /// </summary>
    public class EventDepartmentProfileStatus
    {
        public string id;
        public int currentEvo;
        public bool upgrading;
        public long upgradeStartTime;
    }
}
