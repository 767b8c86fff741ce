/*
 * Drives one department on the event map. From the local profile, the event's missions and the
 * clock, it decides a state, then updates labels, timers, the evo model and which canvas-group set
 * is shown. Init is the single entry point and reruns on event start and end, score changes,
 * mission completion checks, timer callbacks, and on itself after changing upgrade flags in the
 * profile. Everything except the one-time subscriptions therefore has to tolerate repeated runs.
 * Clicks open the mission scene when the department is available or has a reward to claim, and
 * highlighting goes through the grid registry.
 */
using BranoVex.Unity;
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MissionEvent
{
    [ExecuteInEditMode]
    public class EventDepartmentLogic : MonoBehaviour
    {
        /// <summary>
        /// None hides all state UI and makes the container non-interactive. Each of the other five
        /// maps to one inspector array of canvas-group configs in UpdateVisualState.
        /// </summary>
        public enum State { None, Locked, Available, ReadyToClaim, Upgrading, Ended }

        const string DEPARTMENT_LOCKED_LOC_KEY = "Event/General/New_Cases_In";
        const string DEPARTMENT_UPGRADING_LOC_KEY = "DepartmentMenus/Building_Progress_Title";

        #region Inspector fields

        [SerializeField]
        string _departmentId;
        [SerializeField]
        EventDepartmentAssetLogic _departmentAssetController;

        [SerializeField]
        CanvasGroup _uiContainer;
        [SerializeField]
        CanvasGroup _highlightContainer;

        [Header("Timer Config")]
        [SerializeField]
        Text _timerLabel;
        [SerializeField]
        TimeLabelLogic _timerController;

        [Header("Department Progress Config")]
        [SerializeField]
        Text _missionsCompleted;
        [SerializeField]
        Text _levelLabel;
        [SerializeField]
        Slider _progressSlider;

        [Header("State Config")]
        [SerializeField]
        State _state;
        [SerializeField]
        CanvasGroupConfig[] _lockedStateConfig;
        [SerializeField]
        CanvasGroupConfig[] _availableStateConfig;
        [SerializeField]
        CanvasGroupConfig[] _readyToClaimStateConfig;
        [SerializeField]
        CanvasGroupConfig[] _upgrading;
        [SerializeField]
        CanvasGroupConfig[] _ended;

        #endregion

        #region Fields

        /// <summary>
        /// Rebuilt on every Init. It holds the profile entry for this department, which Init edits
        /// directly when an upgrade starts or finishes.
        /// </summary>
        EventDepartmentRuntimeStatus departmentStatus;

        /// <summary>
        /// Both mission fields persist between Init runs and feed OnClick, which prefers the
        /// current mission and falls back to the next one.
        /// </summary>
        MissionStatus currentMissionStatus;
        MissionStatus nextMissionStatus;

        /// <summary>
        /// x holds the count of missions in the Killed state and y the department's total mission
        /// count; 2 of 5 shows as 2/5.
        /// </summary>
        Vector2 missionsProgress;

        /// <summary>
        /// Set once the event handlers are attached, so repeated Init calls do not subscribe again.
        /// </summary>
        bool _eventsReady;

        #endregion

        /********************/
        /*      Methods     */
        /********************/
        #region Setup

        IEnumerator Start()
        {
            // Waits for the event manager to exist and finish initializing, since Init returns
            // early without it.
            while (Singleton<MissionEventManager>.Instance == null || !Singleton<MissionEventManager>.Instance.Initialized)
            {
                yield return null;
            }
            Init();
        }

        /// <summary>
        /// The ContextMenu attribute lets Init be run by hand from the inspector.
        /// </summary>
        [ContextMenu("DoInit")]
        void Init()
        {
            // Registration happens before any early return, so the grid knows this department even
            // when no event is active.
            Singleton<EventDepartmentGridLogic>.Instance.SubscribeDepartment(_departmentId, this);

            if (Singleton<MissionEventManager>.Instance == null || !Singleton<MissionEventManager>.Instance.Initialized)
            {
                GameLog.LogWarning("Unable to initialize EventDepartmentLogic. EventManager is null or is not initialized");
                return;
            }

            if (!_eventsReady)
            {
                Singleton<MissionEventManager>.Instance.OnEventStart += MissionEventManager_HandleOnEventStateChange;
                Singleton<MissionEventManager>.Instance.OnEventEnd += MissionEventManager_HandleOnEventStateChange;
                Singleton<MissionEventManager>.Instance.OnEventScoreChange += MissionEventManager_HandleOnEventScoreChange;
                // Init itself is the handler here, so every global mission completion check
                // re-evaluates this department.
                Singleton<MissionEventMissionManager>.Instance.OnGlobalEventMissionCompletitionCheck += Init;
                _eventsReady = true;
            }

            var eventData = Singleton<MissionEventManager>.Instance.CurrentEvent;
            if (eventData == null)
            {
                GameLog.LogWarning("Unable to initialize EventDepartmentLogic. There is no event active");
                return;
            }

            // A missing id puts the department in None with evo 0. The asset controller never
            // received an id, so it shows its placeholder model.
            if (string.IsNullOrEmpty(_departmentId))
            {
                GameLog.LogWarning("Unable to initialize department. DepartmentId is null");
                _state = State.None;
                UpdateVisualState();
                SafeSetDepartmentEvo(0);
                return;
            }

            if (_departmentAssetController != null)
            {
                _departmentAssetController.Init(_departmentId);
            }

            departmentStatus = GetDepartmentStatus(eventData.status.Id, _departmentId);

            DateTime currentTime = Singleton<TimeManager>.Instance.CurrentTime;
            DateTime eventStartTime = eventData.status.StartTime;

            missionsProgress = GetCompletedMissions(_departmentId);

            if (_missionsCompleted != null)
                _missionsCompleted.text = string.Format("{0}/{1}", missionsProgress.x, missionsProgress.y);

            // Shows the current evo over the total evo count, for example 2/4.
            if (_levelLabel != null)
                _levelLabel.text = string.Format("{0}/{1}", departmentStatus.profileStatus.currentEvo, departmentStatus.evosAmount);

            // Upgrading branch: the stored start time is a UTC file time, and adding Buildingdelay
            // seconds gives the end. A delay of 3600 ends an hour after the upgrade began.
            if (departmentStatus.profileStatus.upgrading)
            {
                DateTime upgradeStartTime = DateTime.FromFileTimeUtc(departmentStatus.profileStatus.upgradeStartTime);
                DateTime upgradeEndTime = upgradeStartTime.AddSeconds(departmentStatus.departmentData.Buildingdelay);

                // Still building: show the timer from start to end with Init as the timer
                // callback, and keep the pre-upgrade evo model.
                if (upgradeEndTime > currentTime)
                {
                    _state = State.Upgrading;

                    _timerController.Init(upgradeStartTime, upgradeEndTime, null, Init, false);
                    _timerLabel.text = Zallezo.GetString(DEPARTMENT_UPGRADING_LOC_KEY, DEPARTMENT_UPGRADING_LOC_KEY);
                    UpdateVisualState();
                    SafeSetDepartmentEvo(departmentStatus.profileStatus.currentEvo);
                    return;
                }
                else
                {
                    // Finished: clear the flag and bump the evo in the profile entry, then rerun
                    // Init so the non-upgrading branch picks the state for the new evo.
                    departmentStatus.profileStatus.upgrading = false;
                    departmentStatus.profileStatus.currentEvo++;

                    Init();
                    return;
                }
            }
            else
            {
                // A current mission waiting for its prize wins over every other state, including
                // the locked and upgrade checks.
                currentMissionStatus = GetCurrentActiveMission(_departmentId);

                if (currentMissionStatus != null && currentMissionStatus.missionState == MissionStates.CompletedWaitPrize)
                {
                    _state = State.ReadyToClaim;
                }
                else
                {
                    nextMissionStatus = GetNextAvailableMission(_departmentId);

                    // With no InList or Dormant mission left, the department has run out of
                    // missions.
                    if (nextMissionStatus == null)
                    {
                        _state = State.Ended;
                    }
                    else if (!departmentStatus.IsMissionAvailable(nextMissionStatus, eventStartTime, currentTime))
                    {
                        // Next mission not yet released: count down from now to its delivery date,
                        // again with Init as the callback.
                        _state = State.Locked;

                        _timerController.Init(currentTime, departmentStatus.GetMissionDeliveryDate(nextMissionStatus, eventStartTime), null, Init, false);
                        _timerLabel.text = Zallezo.GetString(DEPARTMENT_LOCKED_LOC_KEY, DEPARTMENT_LOCKED_LOC_KEY);
                    }
                    else if (departmentStatus.hasNextEvo && departmentStatus.missionsToNextEvo <= missionsProgress.x)
                    {
                        // Enough killed missions for the next evo (for example missionsToNextEvo 3
                        // with 3 killed) starts an upgrade stamped with the current time. The
                        // nested Init then takes the Upgrading branch and sets state, timer and
                        // visuals.
                        departmentStatus.profileStatus.upgrading = true;
                        departmentStatus.profileStatus.upgradeStartTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();
                        Init();
                    }
                    else
                    {
                        // Otherwise the department is open for play.
                        _state = State.Available;
                    }
                }
            }

            // Runs for ReadyToClaim, Ended, Locked and Available, and after the nested upgrade
            // Init, where it repeats the evo and visual update.
            SafeSetDepartmentEvo(departmentStatus.profileStatus.currentEvo);
            UpdateVisualState();
        }

        void SafeSetDepartmentEvo(int evoNumber)
        {
            if (_departmentAssetController != null)
            {
                _departmentAssetController.SetEvo(evoNumber);
            }
        }

        void MissionEventManager_HandleOnEventScoreChange(RuntimeEventPlayerProgress playerProgress)
        {
            Init();
        }

        void MissionEventManager_HandleOnEventStateChange(RuntimeEventStatus eventStatus)
        {
            // Only an active event triggers a refresh; end notifications for an inactive event are
            // ignored.
            if (eventStatus.IsActive)
                Init();
        }

        #endregion

        public void OnClick()
        {
            // Clicks are ignored entirely, including selection, while native input is off.
            if (!Singleton<InputManager>.Instance.NativeInputIsActive)
                return;

            if (_state == State.Available || _state == State.ReadyToClaim)
            {
                // Prefers the current mission. nextMissionStatus is used only when no InList,
                // CompletedWaitPrize or Completed mission was found on the last Init.
                MissionStatus clickedDepartmentMissionStatus = currentMissionStatus ?? nextMissionStatus;
                EventMissionSceneModel eventMissionSceneModel = new EventMissionSceneModel(Singleton<MissionEventManager>.Instance.CurrentEvent.status.Id, _departmentId, clickedDepartmentMissionStatus.id);
                StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(eventMissionSceneModel, true, false, false));
                Singleton<AnalyticsManager>.Instance.UiElement("Event Mission Button");
                Singleton<EventDepartmentGridLogic>.Instance.TargetCameraToDepartment(this);
            }

            // Runs for every accepted click, so locked, upgrading and ended departments still get
            // highlighted.
            Singleton<EventDepartmentGridLogic>.Instance.TriggerDepartmentSelect(_departmentId);
        }

        public void OnSelect(bool state)
        {
            _highlightContainer.alpha = state ? 1 : 0;
        }

        #region Helper Methods

        /// <summary>
        /// Returns null when the profile has no data for this event. A department missing from the
        /// profile gets a new entry at evo 1, added to the profile dictionary so later edits to it
        /// are seen through the profile.
        /// </summary>
        EventDepartmentRuntimeStatus GetDepartmentStatus(string eventId, string departmentId)
        {
            EventDepartmentRuntimeStatus departmentRuntimeStatus = new EventDepartmentRuntimeStatus();

            MissionEventProfileData eventProfileData = Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.TryGetValueWithDefaultReturn(eventId);

            if (eventProfileData == null)
            {
                return null;
            }

            departmentRuntimeStatus.profileStatus = eventProfileData.EventDepartments.TryGetValueWithDefaultReturn(departmentId);

            if (departmentRuntimeStatus.profileStatus == null)
            {
                departmentRuntimeStatus.profileStatus = new EventDepartmentProfileStatus { id = departmentId, currentEvo = 1 };
                
                eventProfileData.EventDepartments.Add(departmentRuntimeStatus.profileStatus.id, departmentRuntimeStatus.profileStatus);
            }

            var departmentsData = Singleton<DataManager>.Instance.EventDepartmentsDataMap.TryGetValueWithDefaultReturn(eventId);
            departmentRuntimeStatus.departmentsData = departmentsData.TryGetValueWithDefaultReturn(departmentId);

            return departmentRuntimeStatus;
        }

        MissionStatus GetNextAvailableMission(string departmentId)
        {
            // Returns the first mission in list order that is InList or Dormant, or null when none
            // remains.
            IndexedList<MissionStatus> missionsStatus = Singleton<MissionEventMissionManager>.Instance.MissionsByDepartment.TryGetValueWithDefaultReturn(departmentId);

            for (int i = 0; i < missionsStatus.Count; i++)
            {
                MissionStates missionState = missionsStatus[i].missionState;

                if (missionState != MissionStates.InList && missionState != MissionStates.Dormant)
                    continue;

                return missionsStatus[i];
            }

            GameLog.LogError(string.Format("All missions completed for event [{0}] department [{1}]. Returning last one", missionsStatus[0].missionData.Eventid, departmentId));
            return null;
        }

        MissionStatus GetCurrentActiveMission(string departmentId)
        {
            IndexedList<MissionStatus> missionsStatus = Singleton<MissionEventMissionManager>.Instance.MissionsByDepartment.TryGetValueWithDefaultReturn(departmentId);

            // Returns the first mission in list order that is InList, CompletedWaitPrize or
            // Completed; Dormant and Killed missions are skipped.
            for (int i = 0; i < missionsStatus.Count; i++)
            {
                switch (missionsStatus[i].missionState)
                {
                    case MissionStates.InList:
                    case MissionStates.CompletedWaitPrize:
                    case MissionStates.Completed:
                        return missionsStatus[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Only Killed counts as done here; CompletedWaitPrize and Completed missions are not
        /// counted.
        /// </summary>
        public Vector2 GetCompletedMissions(string departmentId)
        {
            Vector2 completedMissions = Vector2.zero;

            IndexedList<MissionStatus> totalMissions = Singleton<MissionEventMissionManager>.Instance.MissionsByDepartment.TryGetValueWithDefaultReturn(departmentId);
            completedMissions.y = totalMissions.Count;

            for (int i = 0; i < totalMissions.Count; i++)
            {
                if (totalMissions[i].missionState == MissionStates.Killed)
                    completedMissions.x++;
            }

            return completedMissions;
        }

        #endregion

        #region Visual State

        void UpdateVisualState()
        {
            // Everything is forced off first, so only the current state's configs end up active.
            HideAll();

            switch (_state)
            {
                case State.None:
                    break;

                case State.Locked:
                    {
                        SetConfigState(_lockedStateConfig, true);
                    }
                    break;

                case State.Available:
                    {
                        SetConfigState(_availableStateConfig, true);
                    }
                    break;

                case State.ReadyToClaim:
                    {
                        SetConfigState(_readyToClaimStateConfig, true);
                    }
                    break;

                case State.Upgrading:
                    {
                        SetConfigState(_upgrading, true);
                    }
                    break;
                case State.Ended:
                    {
                        SetConfigState(_ended, true);
                    }
                    break;
            }

            // The container is optional. None makes it invisible and blocks interaction; any other
            // state restores it.
            if (_uiContainer != null)
            {
                _uiContainer.alpha = _state == State.None ? 0 : 1;
                _uiContainer.interactable = _state == State.None ? false : true;
            }
                
        }

        void HideAll()
        {
            // force is required here, because SetConfigState skips already-active items when
            // turning off without it.
            SetConfigState(_lockedStateConfig, false, true);
            SetConfigState(_availableStateConfig, false, true);
            SetConfigState(_readyToClaimStateConfig, false, true);
            SetConfigState(_upgrading, false, true);
            SetConfigState(_ended, false, true);
        }

        void SetConfigState(CanvasGroupConfig[] items, bool state, bool force = false)
        {
            if (items == null || items.Length == 0)
                return;

            foreach (CanvasGroupConfig item in items)
            {
                // Without force, a false state leaves active items on and only reapplies false to
                // inactive ones. True activates every item.
                if (item.IsActive && !state && !force)
                {
                    continue;
                }
                item.SetActive(state);
            }
        }

        #endregion

        void OnDestroy()
        {
            // Detaches the same four handlers Init attached; the null check skips this when the
            // manager no longer exists.
            if (Singleton<MissionEventManager>.Instance != null)
            {
                Singleton<MissionEventManager>.Instance.OnEventStart -= MissionEventManager_HandleOnEventStateChange;
                Singleton<MissionEventManager>.Instance.OnEventEnd -= MissionEventManager_HandleOnEventStateChange;
                Singleton<MissionEventManager>.Instance.OnEventScoreChange -= MissionEventManager_HandleOnEventScoreChange;
                Singleton<MissionEventMissionManager>.Instance.OnGlobalEventMissionCompletitionCheck -= Init;
            }
        }
    }
}
