/*
 * Runtime views that combine event configuration with saved profile data.
 * EventDepartmentRuntimeStatus finds the configuration entry for the department's current
 * evolution, adds up mission requirements, and computes from the event start time when the
 * department and its missions become available. MissionStatus groups one mission's state, profile
 * data, configuration and condition.
 */
using MissionEvent;
using System.Collections.Generic;
using System;


namespace MissionEvent
{
    // packaging the department data from configuration and player profile
    public class EventDepartmentRuntimeStatus
    {
        public EventDepartmentProfileStatus profileStatus;
        public List<EventDepartmentDataEntriesData> departmentsData;
        /// <summary>
        /// Cache for departmentData.
        /// </summary>
        EventDepartmentDataEntriesData _departmentData;

        public EventDepartmentDataEntriesData departmentData
        {
            get
            {
                // The lookup runs again when the cache is empty or the evolution has changed. Find
                // returns null when no entry matches.
                if (_departmentData == null || profileStatus.currentEvo != _departmentData.Evonumber)
                    _departmentData = departmentsData.Find(w => w.Evonumber == profileStatus.currentEvo);
                return _departmentData;
            }
        }

        public int missionsToNextEvo
        {
            get
            {
                int missions = 0;
                // Adds up Missionstonextevo for the first currentEvo entries by list position, so
                // the list is expected to be in evolution order and currentEvo must not exceed its
                // Count. Example: currentEvo 2 with entries 3 and 5 gives 8.
                for(int i = 0; i < profileStatus.currentEvo; ++i)
                {
                    missions += departmentsData[i].Missionstonextevo;
                }
                return missions;
            }
        }

        public int evosAmount
        {
            get
            {
                return departmentsData.Count;
            }
        }

        public bool hasNextEvo
        {
            get
            {
                // False once currentEvo reaches the number of configured evolutions.
                return profileStatus.currentEvo < evosAmount;
            }
        }

        public bool IsAvailable(DateTime eventStartTime, DateTime currentTime)
        {
            // Releasetime is scaled by HoursInMinutes and added as minutes. With a factor of 60,
            // Releasetime 2 means available 120 minutes after the event starts.
            return eventStartTime.AddMinutes(departmentData.Releasetime*Singleton<MissionEventManager>.Instance.HoursInMinutes) <= currentTime;
        }

        public bool IsMissionAvailable(MissionStatus missionStatus, DateTime eventStartTime, DateTime currentTime)
        {
            return GetMissionDeliveryDate(missionStatus, eventStartTime) <= currentTime;
        }

        public DateTime GetMissionDeliveryDate(MissionStatus missionStatus, DateTime eventStartTime)
        {
            // The mission's release time counts from the department's release. Example: department
            // 2 and mission 1.5 give 3.5 times the factor after event start.
            float releaseTime = departmentData.Releasetime + missionStatus.missionData.Releasetime;
            return eventStartTime.AddMinutes(releaseTime*Singleton<MissionEventManager>.Instance.HoursInMinutes);
        }
    }

    public class MissionStatus
    {
        public string id;
        
        MissionStates _missionState;
        public MissionStates missionState
        {
            get { return _missionState; }
            set { _missionState = value; }
        }
        public ProfileActiveMissionData profileData;
        public EventMissionDataEntriesData missionData;
        public EventConditionDataEntriesData missionCondition;

    }
}
