/*
 * Drives the event entry button: its progress widget, a notification icon for unclaimed rewards,
 * and the start, end and first-mission prompts. Awake hides both widgets, and Start waits for the
 * mission event manager to finish initializing before filling them in. Start then hooks event
 * start and end so that any change reruns the whole Start pass. It also hooks the hospital view's
 * edit and selection toggles, which hide or restore the progress widget. ChangeEventWorld is the
 * button's action: it shows the event narrative first if needed, and otherwise asks the manager
 * once to switch worlds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace MissionEvent
{
  public class EventIconIndicatorController : MonoBehaviour
  {
    [SerializeField]
    private EventTimeAndProgressController _eventProgressController;
    [SerializeField]
    private CanvasGroupConfig _notificationIcon;
    [SerializeField]
    private HospitalMainViewController _hospitalMainView;

    /// <summary>
    /// Set after the first subscription pass, so reruns of Start from event handlers do not
    /// subscribe the handlers twice.
    /// </summary>
    private bool _eventsReady;
    /// <summary>
    /// Set after the first world change request; every later call to ChangeEventWorld on this
    /// instance returns before reaching the switch.
    /// </summary>
    private bool _changingWorld;

    private void Awake()
    {
      // Both widgets stay hidden until Start has manager data to show.
      this._eventProgressController.Hide();

      this._notificationIcon.SetActive(false);
    }

    private IEnumerator Start()
    {
      // Polls once per frame until the manager reports it is initialized.
      while (!Singleton<MissionEventManager>.Instance.Initialized){
        yield return null;
      }

      this._eventProgressController.Initialize();

      this.CheckNotificationIcon();

      // Outside the event world, the start pop-up is shown at most once, guarded by its seen flag.
      // Inside the event world, the first-mission god box is offered if it can execute.
      if (Singleton<MissionEventManager>.Instance.IsAnyEventActive) {
        bool isInEventWorld = Singleton<MissionEventManager>.Instance.IsInEventWorld;

        var eventData = Singleton<MissionEventManager>.Instance.CurrentEvent;

        if (!isInEventWorld) {
          if (!eventData.SeenTodayEventStartPopUp){
            // Waits in one-second steps, plus one frame per failed check, until no additive scene
            // is active.
            while (true)
            {
              yield return new WaitForSeconds(1f);
              if (!Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive())
                break;
              yield return null;
            }

            // The flag is set before the pop-up opens, so a rerun of Start triggered by an event
            // change skips it.
            eventData.SeenTodayEventStartPopUp = true;

            this.ShowEventStartPopUp();
          }
        }
        else if (Singleton<GodBoxManager>.Instance.CanExecuteGodBox(GodBoxID.EventFirstMissionStart, string.Empty, null)){
          while (true)
          {
            yield return new WaitForSeconds(1f);
            if (!Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive())
              break;
            yield return null;
          }

          // The lambda clicks department 0, and the camera is aimed at that same department right
          // after the request.
          Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(GodBoxID.EventFirstMissionStart, null, () => Singleton<EventDepartmentGridLogic>.Instance.ClickOnDepartment(0), null);

          Singleton<EventDepartmentGridLogic>.Instance.TargetCameraToDepartment(0);
        }
      }

      // Subscriptions happen only on the first pass, even though Start reruns on every event start
      // or end.
      if (!this._eventsReady){
        Singleton<MissionEventManager>.Instance.OnEventStart += this.MissionEventManager_HandleOnEventStateChange;
        Singleton<MissionEventManager>.Instance.OnEventEnd += this.MissionEventManager_HandleOnEventStateChange;

        if (this._hospitalMainView != null){
          this._hospitalMainView.OnToggleEditMode += this.HideEventButton;
          this._hospitalMainView.OnToggleSelectionMode += this.HideEventButton;
        }

        this._eventsReady = true;
      }

      yield break;
    }

    /// <summary>
    /// True (edit or selection mode entered) hides the progress widget; false re-initializes it.
    /// </summary>
    private void HideEventButton(bool editingMode){
      if (editingMode) {
        this._eventProgressController.Hide();
      }
      else{
        this._eventProgressController.Initialize();
      }
    }

    /// <summary>
    /// Starts a fresh run of Start, which re-initializes progress, rechecks the icon and may show
    /// prompts again.
    /// </summary>
    private void MissionEventManager_HandleOnEventStateChange(RuntimeEventStatus eventStatus){
      this.StartCoroutine(this.Start());
    }

    /// <summary>
    /// Falls back to the previous event when there is no current one. An active event with pending
    /// rewards shows the icon outside the event world; inside it, the icon is hidden and all
    /// rewards are claimed. A null or inactive event hides the icon. For an ended event stored in
    /// the local profile whose end dialog is unseen, input is disabled, the flag is set and the end
    /// pop-up is shown. An active event without pending rewards leaves the icon as it is.
    /// </summary>
    private void CheckNotificationIcon()
    {
      var isInEventWorld = Singleton<MissionEventManager>.Instance.IsInEventWorld;

      var eventData = Singleton<MissionEventManager>.Instance.CurrentEvent ?? Singleton<MissionEventManager>.Instance.PreviousEvent;

      if (eventData != null && eventData.status.IsActive && eventData.rewardsManager.HasPendingRewards){
        if (!isInEventWorld) {
          this._notificationIcon.SetActive(true);
        }
        else{
          this._notificationIcon.SetActive(false);
          eventData.rewardsManager.ClaimAllPendingRewards();
        }
      }
      else if (eventData == null || !eventData.status.IsActive){
        this._notificationIcon.SetActive(false);

        if (eventData != null && !eventData.status.IsActive && Singleton<ProfileManager>.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(eventData.status.Id) && !eventData.SeenEventEndDialog){
          Singleton<InputManager>.Instance.DeactivateInput(true);
          eventData.SeenEventEndDialog = true;
          Singleton<MissionEventManager>.Instance.ShowEventEndPopUp();
        }
      }
    }

    public void ChangeEventWorld()
    {
      var eventData = Singleton<MissionEventManager>.Instance.CurrentEvent ?? Singleton<MissionEventManager>.Instance.PreviousEvent;

      // The first press outside the event world, before the narrative is seen, shows the narrative
      // instead of switching.
      if (!Singleton<MissionEventManager>.Instance.IsInEventWorld && !eventData.SeenCurrentEventNarrative){
        Singleton<MissionEventManager>.Instance.ShowNarrative(true);

        return;
      }

      if (this._changingWorld)
        return;

      // The analytics label records the direction: outside the event world it reads "Go To Event
      // Hospital".
      string screen = string.Format("Event Button {0}", !Singleton<MissionEventManager>.Instance.IsInEventWorld ? "Go To Event Hospital" : "Go To Main Hospital");
      Singleton<AnalyticsManager>.Instance.UiElement(screen);
      Singleton<MissionEventManager>.Instance.ChangeGameWorld(true);
      this._changingWorld = true;
    }

    public void ShowEventStartPopUp()
    {
      Singleton<MissionEventManager>.Instance.ShowEventStartPopUp();
    }

    private void OnDestroy()
    {
      // The manager may already be gone during teardown, so unsubscribing is skipped then.
      if (Singleton<MissionEventManager>.Instance != null){
        Singleton<MissionEventManager>.Instance.OnEventStart -= this.MissionEventManager_HandleOnEventStateChange;
        Singleton<MissionEventManager>.Instance.OnEventEnd -= this.MissionEventManager_HandleOnEventStateChange;
      }

      if (this._hospitalMainView != null){
        this._hospitalMainView.OnToggleEditMode -= this.HideEventButton;
        this._hospitalMainView.OnToggleSelectionMode -= this.HideEventButton;
      }
    }
  }
}
