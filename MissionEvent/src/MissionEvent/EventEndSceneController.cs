/*
 * Runs the scene shown after an event ends. Its init sequence starts the intro animation, reveals
 * the canvas, runs the base scene setup, and shows the end content only when the manager still
 * holds the previous event. Back navigation is disabled. The scene closes only through
 * ClaimAllPendingRewards, which claims leftover rewards, waits for any reward pop-ups to close,
 * resets the finished event's progress, and then either switches game world or plays a close sound
 * and goes back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MissionEvent
{
    public class EventEndSceneController : SceneController
    {
        #region Inspector fields
        
        [SerializeField]
        Canvas _mainCanvas;

        [SerializeField]
        Animator _introAnimator;

        [SerializeField]
        EventStartFirstTimeController _eventEndContent;

        [SerializeField]
        CustomSFXController _closeSfx;

        #endregion


        void Awake()
        {
            // Canvas and content start hidden so nothing shows before InitSequence runs.
            _mainCanvas.enabled = false;
            _eventEndContent.gameObject.SetActive(false);
        }

        public override IEnumerator InitSequence(SceneModel sceneModel)
        {
            _sceneModel = sceneModel;
            var lastEventData = Singleton<MissionEventManager>.Instance.PreviousEvent;

            _introAnimator.enabled = true;
            yield return null;
            _mainCanvas.enabled = true;
            yield return StartCoroutine(base.InitSequence(sceneModel));
            yield return null;
            if (lastEventData == null)
            {
                GameLog.LogError("Unable to start event end scene because there is no info about last event");
                yield break;
            }
            _eventEndContent.gameObject.SetActive(true);
        }

        public override void OnFocus()
        {
            Singleton<InputManager>.Instance.DeactivateInput(true);
            Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, true);
            base.OnFocus();
        }

        public override void OnBackTransition()
        {
            //do nothing
        }

        public void ClaimAllPendingRewards()
        {
            StartCoroutine(GiveRewardsAndCloseScene());
        }

        IEnumerator GiveRewardsAndCloseScene()
        {
            int rewardsToGive = Singleton<MissionEventManager>.Instance.PreviousEvent.ClaimAllPendingRewards();
            if (rewardsToGive > 0)
            {
                // When rewards were granted, first wait for a pop-up controller to appear, then
                // for every pop-up to close, then pause 0.1 s before the scene changes.
                while (Singleton<PopUpManager>.Instance.CurrentPopUpController == null)
                {
                    yield return null;
                }

                while (Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.1f);
            }

            // Progress is reset for the previous event's id whether or not any rewards were
            // claimed.
            Singleton<MissionEventManager>.Instance.ResetEventProgress(Singleton<MissionEventManager>.Instance.PreviousEvent.status.Id);

            if (Singleton<MissionEventManager>.Instance.IsInEventWorld)
            {
                Singleton<MissionEventManager>.Instance.ChangeGameWorld(true);
            }
            else
            {
                _closeSfx.PlaySFX();
                // Calls the base back transition directly, because this class's own override does
                // nothing.
                base.OnBackTransition();
            }
        }
    }
}
