/*
 * Unity component that initializes its serialized time-and-progress struct for the current event,
 * on Start or whenever Init is called.
 */
using UnityEngine;


namespace MissionEvent
{
    public class EventStartCurrentStatusController : MonoBehaviour
    {
        [SerializeField] private EventTimeAndProgressController _eventProgressController;

        private void Start()
        {
            Init();
        }

        public void Init()
        {
            _eventProgressController.Initialize();
        }
    }
}
