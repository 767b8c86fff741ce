/*
 * Builds a horizontal list of milestone reward cells for the current mission event, falling back
 * to the previous event when none is current, then scrolls to the last claimed milestone. Init
 * finds the event data and starts the GenerateItems coroutine. That coroutine clears the
 * container, creates one cell per reward in list order through GenerateItemForRewardById, and
 * forces a layout rebuild before setting the scroll position. Subclasses can override both virtual
 * steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


namespace MissionEvent
{
    public class EventStartFirstTimeController : MonoBehaviour
    {
        [SerializeField] private ScrollRect _tableView;
        [SerializeField] private ContentSizeFitter _contentsSizeFitter;
        [SerializeField] protected RectTransform _itemsContainer;
        
        [SerializeField] protected EventMilestoneRewardItem _cellPrefab;
        [SerializeField] protected EventMilestoneRewardItem _lastItemPrefab;

        protected IndexedList<RuntimeEventReward> _rewardsList;
        /// <summary>
        /// Never reset, so cell names keep counting up across repeated Init calls.
        /// </summary>
        protected int m_numInstancesCreated;

        
        private void Start()
        {
            Init();
        }

        /// <summary>
        /// The context menu entry lets Init be run from the Unity inspector.
        /// </summary>
        [ContextMenu("DoInit")]
        public void Init()
        {
            if (null == Singleton<MissionEventManager>.Instance)
            {
                GameLog.LogWarning("Unable to initialize EventStartFirstTImeController. EventManager is null");
                return;
            }

            var currentEventData = Singleton<MissionEventManager>.Instance.CurrentEvent;
            if (null == currentEventData)
            {
                GameLog.LogWarning("There is no info about current event. Trying to show last event data");
                currentEventData = Singleton<MissionEventManager>.Instance.PreviousEvent;
            }
            if (null == currentEventData)
            {
                GameLog.LogWarning("There is no info about previous event. Unable to continue");
                return;
            }
            StartCoroutine(GenerateItems(currentEventData));
        }
        
		protected virtual IEnumerator GenerateItems(RuntimeEventData eventData)
		{
            _rewardsList = eventData.rewardsManager.EventRewards;
		    if (_rewardsList == null || _rewardsList.Count == 0)
		    {
		        GameLog.LogWarning("Unable to generate event reward items because rewards list is empty");
		        yield break;
            }

            _itemsContainer.DestroyAllChildren();
            yield return null;

            var lastClaimedItem = 0;
            for (var index=0; index < _rewardsList.Count; index++)
            {
                GenerateItemForRewardById(index, ref lastClaimedItem);
            }

            // The layout is rebuilt before the scroll position is set so the content width is
            // final when the normalized position is applied.
            yield return null;

            // Force layout update
            _contentsSizeFitter.enabled = true;
            _contentsSizeFitter.SetLayoutHorizontal();

            LayoutRebuilder.ForceRebuildLayoutImmediate(_tableView.content);
            Canvas.ForceUpdateCanvases();

            // Example: 5 rewards with the last claimed at index 2 gives 2/5 = 0.4. The divisor is
            // Count, not Count - 1, so index 4 gives 0.8. With nothing claimed the value stays 0.
            _tableView.horizontalNormalizedPosition = (float)lastClaimedItem / (_rewardsList.Count);
        }
        
        protected virtual void GenerateItemForRewardById(int index, ref int lastClaimedItem)
		{
			// The last reward uses _lastItemPrefab only if one is assigned.
			var prefab = (index == _rewardsList.Count - 1 && _lastItemPrefab != null) ? _lastItemPrefab : _cellPrefab;
			var instance = Instantiate(prefab, _itemsContainer, false);
			instance.name = "EventMilestoneRewardItem_" + (++m_numInstancesCreated);
			instance.Initialize(_rewardsList[index]);

            if (_rewardsList[index].state == EventRewardState.Claimed)
            {
                // Indices go up, so this ends at the highest claimed index.
                lastClaimedItem = index;
            }
		}
    }
}
