/*
 * Shows or hides a set of GameObjects depending on whether a mission event is active and whether
 * the player is in the event world. Awake applies the state for "no event, not in event world"
 * until the manager is ready. Start waits for MissionEventManager to initialize, applies the real
 * state and subscribes to event start and end. OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using UnityEngine;


namespace MissionEvent
{
    public class HideShowOnMissionEventState : MonoBehaviour
    {
        [SerializeField, TextArea] private string _label;
        /// <summary>
        /// Only exact values 0.5 and 1 are special. Any other value, such as 0.3, behaves like 0
        /// and shows only when the condition is false.
        /// </summary>
        [SerializeField, Range(0f, 1f), Tooltip("0 means False, 1 means True, 0.5 means both")] private float _onEventActive;
        [SerializeField, Range(0f, 1f), Tooltip("0 means False, 1 means True, 0.5 means both")] private float _onEventWorld;
        [SerializeField] private GameObject[] _containers;

        private void Awake()
        {
            UpdateAllElements(false, false);
        }

        private IEnumerator Start()
        {
            // Expects the manager instance to exist; only its Initialized flag is waited on.
            while (!Singleton<MissionEventManager>.Instance.Initialized)
            {
                yield return null;
            }

            var isAnyEventActive = Singleton<MissionEventManager>.Instance.IsAnyEventActive;
            var isInEventWorld = Singleton<MissionEventManager>.Instance.IsInEventWorld;

            UpdateAllElements(isAnyEventActive, isInEventWorld);

            Singleton<MissionEventManager>.Instance.OnEventStart += HandleMissionEventManager_OnEventStateUpdate;
            Singleton<MissionEventManager>.Instance.OnEventEnd += HandleMissionEventManager_OnEventStateUpdate;
        }

        private void HandleMissionEventManager_OnEventStateUpdate(RuntimeEventStatus eventStatus)
        {
            // Uses the IsActive flag of the event that changed, not IsAnyEventActive.
            UpdateAllElements(eventStatus.IsActive, Singleton<MissionEventManager>.Instance.IsInEventWorld);
        }

        private void UpdateAllElements(bool isEventActive, bool isInEventWorld)
        {
            // Both settings must pass. Example: _onEventActive 1 and _onEventWorld 0, with an
            // active event while in the event world, gives true && !true = false, so the objects
            // are hidden.
            var newState = (_onEventActive == 0.5f ? true : (_onEventActive == 1f ? isEventActive : !isEventActive));
            newState = newState && (_onEventWorld == 0.5f ? true : (_onEventWorld == 1f ? isInEventWorld : !isInEventWorld));
            
            foreach (var container in _containers)
            {
                container.SetActive(newState);
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing is skipped when the manager instance is already gone.
            if(Singleton<MissionEventManager>.Instance != null)
            {
                Singleton<MissionEventManager>.Instance.OnEventStart -= HandleMissionEventManager_OnEventStateUpdate;
                Singleton<MissionEventManager>.Instance.OnEventEnd -= HandleMissionEventManager_OnEventStateUpdate;
            }
        }
    }
}
