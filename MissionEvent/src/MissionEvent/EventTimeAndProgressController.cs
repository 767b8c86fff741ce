/*
 * Serializable struct that fills an event's timer, progress slider, percentage label and milestone
 * separators from RuntimeEventData. It keeps the slider and label current by subscribing to
 * MissionEventManager's event-start and score-change events. Subscription happens once, guarded by
 * _eventsReady, and Dispose removes it using the stored delegates. Because this is a struct, the
 * handlers run on a boxed copy, but that copy holds the same UI object references, so it updates
 * the same on-screen elements.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace MissionEvent
{
    [Serializable]
    public struct EventTimeAndProgressController : IDisposable
    {
        [SerializeField] private CanvasGroupConfig _container;
        [SerializeField] private TimeLabelLogic  _timer;
        [SerializeField] private AnimatedSlider _playerProgress;
        [SerializeField] private GameObject _separatorPrefab;
        [SerializeField] private RectTransform _separatorsContainer;
        [SerializeField] private Text _playerProgressValue;

        /// <summary>
        /// True while the handlers are subscribed.
        /// </summary>
        private bool _eventsReady;
        // The subscribed delegates, kept so that the same boxed copy is unsubscribed.
        private Action<RuntimeEventStatus> _onEventStart;
        private Action<RuntimeEventPlayerProgress> _onEventScoreChange;

        public void Initialize()
        {
            var currentEventData = Singleton<MissionEventManager>.Instance.CurrentEvent;
            Initialize(currentEventData);
        }

        public void Initialize(RuntimeEventData currentEventData)
        {
            if (null != currentEventData)
            {
                if (_timer != null)
                {
                    _timer.Init(currentEventData.status.StartTime, currentEventData.status.EndTime, null, null);
                }

                if (_playerProgress != null)
                {
                    // ProgressPercent is a fraction: the slider takes it directly and "P0" formats
                    // 0.42 as 42 percent in the current culture's style.
                    _playerProgress.SetValue(currentEventData.playerProgress.ProgressPercent);

                    if (_separatorsContainer != null && _separatorPrefab != null)
                    {
                        // Separators are drawn only when the slider, the container and the prefab
                        // are all assigned.
                        DistributeSeparatorsUsingRewardsData(currentEventData.playerProgress.Scores, currentEventData.playerProgress.MaxScore);
                    }
                }

                if (_playerProgressValue != null)
                {
                    _playerProgressValue.text = currentEventData.playerProgress.ProgressPercent.ToString("P0");
                }

                _container.SetActive(true);
            }
            else
            {
                GameLog.LogWarning("Unable to start EvemtTimeAndProgressInitialization because event data is null");
                _container.SetActive(false);
            }

            // Only the first Initialize subscribes; later calls just refresh the UI.
            if (!_eventsReady)
            {
                // Set first, so the copy that the handlers run on does not subscribe again.
                _eventsReady = true;
                _onEventStart = this.HandleOnEventStart;
                _onEventScoreChange = this.HandleOnEventScoreChange;
                Singleton<MissionEventManager>.Instance.OnEventStart += _onEventStart;
                Singleton<MissionEventManager>.Instance.OnEventScoreChange += _onEventScoreChange;
            }
        }

        /// <summary>
        /// Separators are placed along the container's local x axis. Example: width 400, maxScore
        /// 1000, scores 250 and 500 give x = 100 and 200. With maxScore 0 the float division gives
        /// infinity or NaN instead of throwing.
        /// </summary>
        public void DistributeSeparatorsUsingRewardsData(List<long> scoresData, long maxScore)
        {
            Transform container = _separatorsContainer;
            container.DestroyAllChildren();

            var totalWidth = _separatorsContainer.rect.width;
            _separatorsContainer.position = _separatorsContainer.transform.position;
            foreach (var score in scoresData)
            {
                // Calculate normalized position
                var normalizedPosition = (float) score / maxScore;

                // Calculate local position
                var localPosition = Vector3.zero;
                localPosition.x = normalizedPosition * totalWidth;

                var newSeparator = GameObject.Instantiate(_separatorPrefab, container, false);
                newSeparator.transform.localPosition = localPosition;
            }
        }

        public void Hide()
        {
            _container.SetActive(false);
            _timer.Finish(true);
        }

        /// <summary>
        /// Re-reads CurrentEvent so a newly started event refreshes timer, slider and separators.
        /// </summary>
        private void HandleOnEventStart(RuntimeEventStatus eventStatus)
        {
            this.Initialize();
        }

        /// <summary>
        /// A score change updates only the slider and the label; the timer and separators stay as
        /// they are.
        /// </summary>
        private void HandleOnEventScoreChange(RuntimeEventPlayerProgress playerProgressStatus)
        {
            if (_playerProgress != null)
            {
                _playerProgress.value = playerProgressStatus.ProgressPercent;
            }

            if (_playerProgressValue != null)
            {
                _playerProgressValue.text = playerProgressStatus.ProgressPercent.ToString("P0");
            }
        }

		/// <summary>
		/// Calling it again does nothing until Initialize subscribes again.
		/// </summary>
		public void Dispose()
		{
            if (_eventsReady)
            {
                Singleton<MissionEventManager>.Instance.OnEventStart -= _onEventStart;
                Singleton<MissionEventManager>.Instance.OnEventScoreChange -= _onEventScoreChange;

                _eventsReady = false;
            }
		}
    }
}
