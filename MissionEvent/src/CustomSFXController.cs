using UnityEngine;

public class CustomSFXController : MonoBehaviour {

    [SerializeField] private AudioEventsType _audioEventsType;
    [SerializeField] private bool oneShot = false;
    [SerializeField] private bool autoPlayOnEnable = false;
    /// <summary>
    /// Counts only completed plays; the early returns don't increment it, so a failed attempt
    /// doesn't use up oneShot.
    /// </summary>
    private int playCount = 0;

    #region MonoBehaviour Callbacks
    /// <summary>
    /// Runs on every activation, and playCount is never reset, so with oneShot a re-enabled object
    /// stays silent.
    /// </summary>
    void OnEnable() {
        if(autoPlayOnEnable) {
            PlaySFX();
        }
    }
    #endregion MonoBehaviour Callbacks

    #region Public Methods
    /// <summary>
    /// Also callable from the inspector; outside play mode it only logs a warning.
    /// </summary>
    [ContextMenu("Play")]
    public void PlaySFX() {
        // Check for debugging reasons
        if(!Application.isPlaying || AudioManager.Instance == null) {
            Debug.LogWarningFormat(this, "Unable to play SFX because we are not in playmode [{0}], or audiomanager is not present [{1}]", Application.isPlaying, AudioManager.Instance != null);
            return;
        }

        // if the flag of one shot is true and, we have already played this SFX once, just return
        if((oneShot) && (playCount > 0)) {
            Debug.LogFormat("Unable to play SFX because oneShot option is active and playCount is greater than one", this);
            return;
        }

        // this flag means that there is already an SFX playing that should be paused before we start this one,
        // for example, ship engine thrusters.  Most cases should
        // be handled with an independent audio source, this is for pausing used for the sprint sounds
        AudioEventsType _audioEventFollowupToPause = AudioEventsType.None;

        // Play the SFX
        AudioManager.Instance.PlaySFX(_audioEventsType, false, _audioEventFollowupToPause, false, false);

        // increment play count
        playCount++;
    }
    #endregion Public Methods

    #region Private Methods
    #endregion Private Methods

}
