/*
 * Counts down to an end time in a UI text label and an optional shadow label. Init checks the
 * range and shows the initial span. Update then recomputes the remaining time each frame against
 * DateTime.UtcNow or TimeManager's current time. It rewrites the text only when it changes and
 * invokes the update callback whenever the seconds component changes. Once the end is reached,
 * Finish stops updates and invokes the end callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TimeLabelLogic : MonoBehaviour {
    private bool _isInitialized = false;
    private bool _isPaused = false;
    private DateTime _startTime;
    private DateTime _endTime;
    private TimeSpan _timeLeft;

    private Action _updateSecondsAction;
    private Action _endLapseAction;

    private int _currentCountdownSecond;

    [SerializeField]
    private Text _textLabel;

    [SerializeField]
    private Text _textLabelShadow;

    private string _currentTimeText;

    public bool showHours = true;
    public bool showMinutes = true;
    public bool showSeconds = true;

    private bool _useLocalTime;

    public Text TextLabel { get { return _textLabel; } set { _textLabel = value; }}

    /// <summary>
    /// Returns without changing anything when the label is missing or start is not before end. The
    /// initial text uses the TimeSpan Hours component, so days are dropped: 1 day, 2 hours and 5
    /// seconds shows 02:00:05 with all parts enabled.
    /// </summary>
    public void Init(DateTime start, DateTime end, Action updateAction, Action endAction, bool useLocalTime = false) {
        if (_textLabel == null) {
            GameLog.LogError("Missing text label reference in "+gameObject.name);
            return;
        }

        if (start >= end) {
            GameLog.LogError("Invalid time setting for Time Label Logic! " + gameObject.name);
            return;
        }

        _useLocalTime = useLocalTime;
        _startTime = start;
        _endTime = end;

        _updateSecondsAction = updateAction;
        _endLapseAction = endAction;

        _timeLeft = _endTime - _startTime;
        _currentTimeText = (showHours ? _timeLeft.Hours.ToString("D2") + ":" : string.Empty) +
            (showMinutes ? _timeLeft.Minutes.ToString("D2") + ":" : string.Empty) +
            (showSeconds ? _timeLeft.Seconds.ToString("D2") : string.Empty);

        _textLabel.text = _currentTimeText;

        if (_textLabelShadow != null) {
            _textLabelShadow.text = _currentTimeText;
        }

        // Holds the seconds component (0 to 59), not total seconds, so Update fires the callback
        // each time that value changes.
        _currentCountdownSecond = (_endTime - _startTime).Seconds;
        GameLog.Log("Timer Label initialized, countdown: " + _currentCountdownSecond);

        _isInitialized = true;
    }
    
    void Update() {
        if (_isInitialized && !_isPaused) {
            // With useLocalTime the clock is UTC, so in that mode the end time must be given in
            // UTC.
            DateTime now = _useLocalTime ? DateTime.UtcNow : Singleton<TimeManager>.Instance.CurrentTime;
            if (now < _endTime) {
                _timeLeft = _endTime - now;
                _currentTimeText = Constants.formatTime(_timeLeft, true);
                if (_textLabel.text != _currentTimeText) {
                    _textLabel.text = _currentTimeText;
                    if(_textLabelShadow != null) {
                        _textLabelShadow.text = _currentTimeText;
                    }
                }

                if (_currentCountdownSecond != _timeLeft.Seconds) {
                    if (_updateSecondsAction != null) {
                        _updateSecondsAction();
                    }
                    _currentCountdownSecond = _timeLeft.Seconds;
                }
            }
            else {
                Finish();
            }
        }
    }

    /// <summary>
    /// Pausing only stops refreshing. The end time stays fixed, so after Resume the label jumps to
    /// the true remaining time.
    /// </summary>
    public void Pause() {
        _isPaused = true;
    }

    public void Resume() {
        _isPaused = false;
    }

    /// <summary>
    /// Clears the initialized flag, so Update stops until Init runs again. withoutAction suppresses
    /// the end callback.
    /// </summary>
    public void Finish(bool withoutAction = false) {
        _isInitialized = false;
        if (_endLapseAction != null && !withoutAction) {
            _endLapseAction();
        }
    }
}
