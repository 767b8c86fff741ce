/*
 * Scene controller for the event start screen. Awake hides both the first-time and current-status
 * containers. InitSequence waits until MissionEventManager exists and is Initialized, enables the
 * intro animator, runs the base scene initialization, then shows the first-time container if the
 * current event's narrative is unseen and the status container otherwise. GoToEventWorld chooses
 * between leaving the scene, showing the narrative and switching the game world.
 */
using System.Collections;
using UnityEngine;


namespace MissionEvent
{
    public class EventStartSceneController : SceneController
    {
        #region Inspector

        [SerializeField] private Animator _introAnimator;
        [SerializeField] private CustomSFXController _closeSfx;
        [SerializeField] private GameObject _firstTimeContainer;
        [SerializeField] private GameObject _currentStatusController;
        #endregion

		private void Awake()
		{
            _firstTimeContainer.SetActive(false);
            _currentStatusController.SetActive(false);
		}

		public override IEnumerator InitSequence(SceneModel sceneModel)
		{
			this._sceneModel = sceneModel;
			
			// Polls once per frame until the manager is ready.
			while (null == Singleton<MissionEventManager>.Instance || !Singleton<MissionEventManager>.Instance.Initialized)
			{
				yield return null;
			}
            // Captured before the base initialization. It must be non-null here, because
            // SeenCurrentEventNarrative is read from it at the end.
            RuntimeEventData currentEventData = Singleton<MissionEventManager>.Instance.CurrentEvent;

			_introAnimator.enabled = true;

			yield return null;

			yield return StartCoroutine(base.InitSequence(sceneModel));

			yield return null;

            // Exactly one of the two containers ends up active.
            _firstTimeContainer.SetActive(!currentEventData.SeenCurrentEventNarrative);
            _currentStatusController.SetActive(currentEventData.SeenCurrentEventNarrative);
        }

        /// <summary>
        /// Three cases. Already in the event world: transition back. Not in it, with a current
        /// event whose narrative is unseen: transition back and show the narrative. Otherwise:
        /// switch the game world.
        /// </summary>
        public void GoToEventWorld()
        {
            if (Singleton<MissionEventManager>.Instance.IsInEventWorld)
            {
                this.OnBackTransition();
            }
            else
            {
                RuntimeEventData data = Singleton<MissionEventManager>.Instance.CurrentEvent;

                if(!Singleton<MissionEventManager>.Instance.IsInEventWorld && data != null && data.SeenCurrentEventNarrative == false)
                {
                    this.OnBackTransition();
                    Singleton<MissionEventManager>.Instance.ShowNarrative(true);
                }
                else
                {
                    Singleton<MissionEventManager>.Instance.ChangeGameWorld(true);
                }
            }
        }

        /// <summary>
        /// Turns this scene's cameras and the last scene camera off before asking the manager to
        /// show the narrative.
        /// </summary>
        public void ShowNarrative()
        {
            ToggleCamerasOnOff (false);
            Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);
            Singleton<MissionEventManager>.Instance.ShowNarrative(false);
        }

        /// <summary>
        /// Deactivates input, turns the last scene camera back on and, when in the event world,
        /// reactivates the department group if the current scene is a HospitalMainViewController.
        /// </summary>
        public override void OnFocus()
		{
			Singleton<InputManager>.Instance.DeactivateInput(true);
			Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, true);
            if (Singleton<MissionEventManager>.Instance.IsInEventWorld)
            {
                HospitalMainViewController hmvc = (Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController);
                if (hmvc != null)
                {
                    hmvc.DepartmentGroupLogic.gameObject.SetActive(true);
                }
            }
            base.OnFocus();
		}

		public override IEnumerator OnPostLoading()
		{
			Singleton<InputManager>.Instance.DeactivateInput(true);
			yield return StartCoroutine(base.OnPostLoading());
		}

		/// <summary>
		/// Plays the close sound before the base transition runs.
		/// </summary>
		public override void OnBackTransition()
		{
            _closeSfx.PlaySFX();
			base.OnBackTransition();
		}
    }
}
