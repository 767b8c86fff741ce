/*
 * Builds the horizontal milestone reward strip and its progress bar for the current event, or for
 * the previous one if none is running. Init subscribes to manager events once, fills the bar and
 * its score separators, then restarts a coroutine that rebuilds one cell per reward. After
 * rebuilding, the coroutine scrolls to the last claimed reward. Event start, end and
 * milestone-reached notifications rerun Init in full, while a score change refreshes only the bar.
 * The nested serializable struct owns the bar texts, slider and separator placement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MissionEvent
{
	public class EventMilestoneRewardsController : MonoBehaviour {
		[SerializeField]
		private ScrollRect _tableView;
		[SerializeField]
		private ContentSizeFitter _contentsSizeFitter;
		[SerializeField]
		private RectTransform _itemsContainer;
		[SerializeField]
		private EventMilestoneRewardItem _cellPrefab;
		[SerializeField]
		private EventMilestoneRewardItem _lastRewardItem;
		[SerializeField]
		private EventMilestoneRewardsProgressBarController _eventProgressController;

		private IndexedList<RuntimeEventReward> _rewardsList;
		private List<EventMilestoneRewardItem> _generatedItems;

		/// <summary>
		/// Keeps counting across rebuilds, so cell names stay unique for the lifetime of this
		/// component.
		/// </summary>
		private int m_numInstancesCreated;

		/// <summary>
		/// Guards the one-time subscription in Init, and is also required before OnDestroy
		/// unsubscribes.
		/// </summary>
		private bool _eventsReady;

		/// <summary>
		/// Lets Init stop a build still in progress before starting a new one, so two builds never
		/// fill the container at once.
		/// </summary>
		private Coroutine _generateItemsRoutine;

		private void Start(){
			this.Init();
		}

		/// <summary>
		/// Also callable from the inspector context menu.
		/// </summary>
		[ContextMenu("DoInit")]
		public void Init(){
			if (Singleton<MissionEventManager>.Instance == null){
				GameLog.LogWarning("Unable to initialize EventMilestoneRewardsController. EventManager is null");
				return;
			}

			if (!this._eventsReady){
				Singleton<MissionEventManager>.Instance.OnEventStart += this.MissionEventManager_HandleOnEventStateChange;
				Singleton<MissionEventManager>.Instance.OnEventEnd += this.MissionEventManager_HandleOnEventStateChange;
				Singleton<MissionEventManager>.Instance.OnEventScoreChange += this.MissionEventManager_HandleOnEventScoreChange;
				Singleton<MissionEventManager>.Instance.OnMilestoneReached += this.MissionEventManager_HandleOnMilestoneReached;
				this._eventsReady = true;
			}

			var eventData = Singleton<MissionEventManager>.Instance.CurrentEvent;

			if (eventData == null){
				GameLog.LogWarning("There is no info about current event. Trying to show last event data");
				eventData = Singleton<MissionEventManager>.Instance.PreviousEvent;
			}

			if (eventData == null){
				GameLog.LogWarning("There is no info about previous event. Unable to continue");
				return;
			}

			// The bar text and value come first, then the separators are placed from the milestone
			// scores relative to the max score.
			this._eventProgressController.Init (eventData.playerProgress);
			this._eventProgressController.DistributeSeparatorsUsingRewardsData(eventData.playerProgress.Scores, eventData.playerProgress.MaxScore);

			this._rewardsList = eventData.rewardsManager.EventRewards;


			if (this._generateItemsRoutine != null)
				this.StopCoroutine(this._generateItemsRoutine);
			this._generateItemsRoutine = this.StartCoroutine(this.GenerateItems());
		}

		private IEnumerator GenerateItems(){
      // With no rewards, the existing cells are left in place.
      if (this._rewardsList == null || this._rewardsList.Count == 0){
        GameLog.LogWarning("Unable to generate event reward items because rewards list is empty");
        yield break;
      }

			this._itemsContainer.DestroyAllChildren();
      // One frame passes between clearing the container and creating new cells.
      yield return null;

			this._generatedItems = new List<EventMilestoneRewardItem>();

			var lastClaimedItem = 0;
      for (int i = 0; i < this._rewardsList.Count; i++)
      {
        // Only the final index uses the dedicated last-reward prefab, when one is assigned.
        var prefab = i >= this._rewardsList.Count - 1 && this._lastRewardItem != null ? this._lastRewardItem : this._cellPrefab;

        var uiObj = Instantiate(prefab, this._itemsContainer, false);

        // Pre-increment, so names start at _1 and keep rising across rebuilds.
        uiObj.name = "EventMilestoneRewardItem_" + ++this.m_numInstancesCreated;

        uiObj.Initialize(this._rewardsList[i]);

        // Ends as the highest claimed index, or 0 when nothing is claimed.
        if (this._rewardsList[i].state == EventRewardState.Claimed)
          lastClaimedItem = i;

        this._generatedItems.Add(uiObj);
      }
			// After a frame, the fitter is enabled and layout and canvases are forced, so the
			// content size reflects the new cells before the scroll position is set.
			yield return null;
			this._contentsSizeFitter.enabled = true;

      this._contentsSizeFitter.SetLayoutHorizontal();

      LayoutRebuilder.ForceRebuildLayoutImmediate(this._tableView.content);

      Canvas.ForceUpdateCanvases();

      // For example, with 10 rewards and index 4 the last one claimed, the position becomes 4 / 10
      // = 0.4.
      this._tableView.horizontalNormalizedPosition = (float)lastClaimedItem / (float)this._rewardsList.Count;
		}

    public void ActivateCameraDrag(bool state){
      // False disables input (passing true), and true restores it.
      if (!state)
        Singleton<InputManager>.Instance.DeactivateInput(true);
      else
        Singleton<InputManager>.Instance.ActivateInput();
    }

		private void MissionEventManager_HandleOnEventStateChange(RuntimeEventStatus eventData){
			this.Init();
		}

		/// <summary>
		/// Refreshes only the bar; the cells are rebuilt only on milestone or event state changes.
		/// </summary>
		private void MissionEventManager_HandleOnEventScoreChange(RuntimeEventPlayerProgress playerProgress)
		{
			this._eventProgressController.Init(playerProgress);
		}

		private void MissionEventManager_HandleOnMilestoneReached(RuntimeEventReward newRewardData){
			this.Init();
		}

    private void OnDestroy(){
			if (Singleton<MissionEventManager>.Instance != null && this._eventsReady){
      	Singleton<MissionEventManager>.Instance.OnEventStart -= this.MissionEventManager_HandleOnEventStateChange;
				Singleton<MissionEventManager>.Instance.OnMilestoneReached -= this.MissionEventManager_HandleOnMilestoneReached;
      	Singleton<MissionEventManager>.Instance.OnEventEnd -= this.MissionEventManager_HandleOnEventStateChange;
				Singleton<MissionEventManager>.Instance.OnEventScoreChange -= this.MissionEventManager_HandleOnEventScoreChange;
			}
    }

		[System.Serializable]
		public struct EventMilestoneRewardsProgressBarController{
			[SerializeField]
			private Text _eventPointsEarned;
			[SerializeField]
			private Text _eventPointsToNextReward;
			[SerializeField]
			private AnimatedSlider _eventProgressBar;

			[SerializeField]
			private GameObject _separatorPrefab;
			[SerializeField]
			private RectTransform _separatorsContainer;
			[SerializeField]
			private Text _eventProgresBarValue;

			[SerializeField]
			private string _eventPointsEarnedLocKey;
			[SerializeField]
			private string _eventPointsToNextRewardLocKey;

			public void Init(RuntimeEventPlayerProgress playerProgress){
				_eventPointsEarned.text = playerProgress.Score.ToString();

				_eventPointsToNextReward.text = playerProgress.PointsToNextReward.ToString();

				this._eventProgressBar.value = playerProgress.ProgressPercent;

				if (this._eventProgresBarValue != null){
					// The optional label shows, for example, "250 / 1000".
					this._eventProgresBarValue.text = string.Format("{0} / {1}", playerProgress.Score, playerProgress.MaxScore);
				}
			}

			/// <summary>
			/// Clears the container, then places one separator per score at x = score / maxScore ×
			/// container width. For example, score 250 with max 1000 in a 400-wide container lands
			/// at x = 100.
			/// </summary>
			public void DistributeSeparatorsUsingRewardsData(List<long> scoresData, long maxScore){
				var rectParent = this._separatorsContainer;

				rectParent.DestroyAllChildren();

				var totalWidth = this._separatorsContainer.rect.width;

				this._separatorsContainer.position = this._separatorsContainer.transform.position;
				foreach (var score in scoresData){
					var nPos = (float)score / (float)maxScore;

					var pos = Vector3.zero;
					pos.x = nPos * totalWidth;

					var sepObj = Object.Instantiate(this._separatorPrefab, rectParent, false);
					sepObj.transform.localPosition = pos;
				}
			}
		}
	}
}
