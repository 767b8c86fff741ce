using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A countdown in game time: shows the time left on its label and as the fill of a bar, calls the
/// time-out action once when the warning time is reached and the end action when time runs out.
/// Pause stops it until Resume.
/// </summary>
public class GameTimeLabelLogic : MonoBehaviour
{
    [SerializeField]
    private Text _timeLabel;
    [SerializeField]
    private float _timeOutWarningSeconds = 10f;

    private float _totalTime;
    private float _remainingTime;
    private Image _timeBar;
    private Action _updateAction;
    private Action _endAction;
    private Action _timeOutAction;
    private bool _running;
    private bool _timeOutRaised;

    public void Init(float totalTime, Image timeBar, Action updateAction, Action endAction, Action timeOutAction)
    {
        _totalTime = totalTime;
        _remainingTime = totalTime;
        _timeBar = timeBar;
        _updateAction = updateAction;
        _endAction = endAction;
        _timeOutAction = timeOutAction;
        _timeOutRaised = false;
        _running = true;
        Refresh();
    }

    public void Pause()
    {
        _running = false;
    }

    public void Resume()
    {
        _running = _remainingTime > 0f;
    }

    public float getRemainingTime()
    {
        return _remainingTime;
    }

    private void Update()
    {
        if (!_running)
        {
            return;
        }

        _remainingTime = Mathf.Max(0f, _remainingTime - Time.deltaTime);
        Refresh();
        if (_updateAction != null)
        {
            _updateAction();
        }

        if (!_timeOutRaised && _remainingTime <= _timeOutWarningSeconds)
        {
            _timeOutRaised = true;
            if (_timeOutAction != null)
            {
                _timeOutAction();
            }
        }

        if (_remainingTime <= 0f)
        {
            _running = false;
            if (_endAction != null)
            {
                _endAction();
            }
        }
    }

    private void Refresh()
    {
        if (_timeLabel != null)
        {
            Constants.formatTimeAndSetText(_timeLabel, TimeSpan.FromSeconds(Mathf.Ceil(_remainingTime)), true);
        }
        if (_timeBar != null)
        {
            _timeBar.fillAmount = _totalTime > 0f ? _remainingTime / _totalTime : 0f;
        }
    }
}
