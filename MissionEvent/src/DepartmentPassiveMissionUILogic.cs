using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Holds the UI Logic for the passive mission
/// </summary>
public class DepartmentPassiveMissionUiLogic : MonoBehaviour
{
    #region Serialized fields
    /// <summary>
    /// Holds the text showing the time left
    /// </summary>
    [SerializeField]
    private Text _timer;
    /// <summary>
    /// Holds the bar showing the mission progress
    /// </summary>
    [SerializeField]
    private Slider _timerBar;
    /// <summary>
    /// Holds the group shown when the mission is ready
    /// </summary>
    [SerializeField]
    private GameObject _readyGroup;
    #endregion
    
    #region Variables
    private bool _passiveMissionCompleted;
    #endregion

    #region Public Methods
    /// <summary>
    /// Start the passive mission - show the bar and start the countdown
    /// </summary>
    public void startPassiveMission(ProfileProcessingPassiveMissionData passiveMission)
    {
        _passiveMissionCompleted = false;
        _timer.gameObject.SetActive(true);
        _readyGroup.SetActive(false);
        showPassiveMissionInfo(passiveMission);
    }
    
    public void showPassiveMissionInfo(ProfileProcessingPassiveMissionData passiveMission)
    {
        // Once the ready state is shown, later refresh calls leave the UI as it is until
        // startPassiveMission clears the flag again.
        if (_passiveMissionCompleted) return;
        
        TimeSpan elapsedSinceStart, totalDuration;
        Singleton<PassiveMissionManager>.Instance.updatePassiveMissionData(passiveMission, out elapsedSinceStart, out totalDuration);

        // At or past the full duration the countdown text is hidden, the ready group is shown and
        // the bar is filled.
        if (elapsedSinceStart >= totalDuration)
        {
            _passiveMissionCompleted = true;
            _timer.gameObject.SetActive(false);
            _readyGroup.SetActive(true);
            _timerBar.value = 1;
        }
        else
        {
            var timeLeft = totalDuration - elapsedSinceStart;
            Constants.formatTimeAndSetText(_timer, timeLeft);
            // The bar fill is elapsed over total time; 30 s into a 120 s mission gives 0.25.
            _timerBar.value = (float)(elapsedSinceStart.TotalSeconds / totalDuration.TotalSeconds);
        }
    }
    #endregion
}
