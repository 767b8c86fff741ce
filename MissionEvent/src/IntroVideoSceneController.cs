/*
 * Plays the intro video, then fades an intro text in and out, reports two tutorial analytics steps
 * with their durations, and loads the hospital main view. InitSequence loads the clip and waits
 * until the player is ready or reports an error. Both the error callback and the end-of-video
 * callback start the same after-video coroutine. While the video plays, screen sleep and
 * connection checks are turned off, and the coroutine turns them back on.
 */
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IntroVideoSceneController : SceneController
{
    [SerializeField] private MediaPlayerCtrl _mediaPlayerController;
    [SerializeField] private GameObject _introTextContainer;
    [SerializeField] private Text _introText;
    [SerializeField] private RectTransform _introTextRectTransform;

    /// <summary>
    /// Used for both the fade-in and the fade-out tweens.
    /// </summary>
    [TooltipAttribute("This is the time for only the fadein. The fadeout will use the same amount of seconds.")]
    [SerializeField]
    private float _introTextFadeTime = 2f;
    [SerializeField]
    private float _introTextFadeWaitStartTime = 2f;
    [SerializeField]
    private float _introTextFadeWaitEndTime = 2f;

    private const string c_introVideoPath = "Intro_960x540_v6.mp4";

    /// <summary>
    /// Start of the tutorial step being timed. onAfterVideoEnd resets it, so the second step
    /// measures only the text phase.
    /// </summary>
    private DateTime _tutorialStepStartTime = DateTime.MinValue;

    private bool _videoFailed = false;

    public override IEnumerator InitSequence(SceneModel model)
    {
        // Later calls do nothing once the scene is initialized.
        if (!_isInitialized)
        {
            _sceneModel = model;

            _introTextContainer.SetActive(false);

            _tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;

            // Alpha starts at 0 so the first tween fades the text in from invisible.
            _introText.color = new Color(_introText.color.r, _introText.color.g, _introText.color.b, 0f);

            _mediaPlayerController.OnVideoError += this.onError;
            _mediaPlayerController.Load(c_introVideoPath);

            // onError sets _videoFailed, so a load failure also ends this wait instead of blocking
            // forever.
            yield return new WaitUntil(() => (_videoFailed || _mediaPlayerController.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY));

            // onError has already started onAfterVideoEnd, so this only marks the scene as
            // initialized.
            if (_videoFailed)
            {
                _isInitialized = true;
                yield break;
            }

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Singleton<TimeManager>.Instance.CanCheckConnection = false;

            // Volume is 1 when music is enabled in the local profile and 0 when it is muted.
            float volumeForVideo = Singleton<ProfileManager>.Instance.LocalProfileData.IsMusicEnabled ? 1.0f : 0.0f;
            _mediaPlayerController.SetVolume(volumeForVideo);

            GameLog.Log("[VideoSceneController] After load. Video Player Current state " + _mediaPlayerController.GetCurrentState());

            // Assigned rather than added, so this replaces any previous end handler.
            _mediaPlayerController.OnEnd = this.onVideoFinished;
            _mediaPlayerController.Play();

            _isInitialized = true;
        }
    }

    public override void OnBackTransition()
    {
        // This module doesn't have a back transition
    }

    void onError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        GameLog.LogError("On error in media play, errorCode: " + errorCode.ToString() + " errorCodeExtra: " + errorCodeExtra);
        _videoFailed = true;
        StartCoroutine(onAfterVideoEnd());
    }

    void onVideoFinished()
    {
        TimeSpan tutorialStepSpan = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
        // Step "000" spans from InitSequence to the end of the video, so it includes the load
        // time. The error path never reports this step.
        Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("000", "Video", string.Empty, string.Empty, tutorialStepSpan);
        StartCoroutine(onAfterVideoEnd());
    }

    IEnumerator onAfterVideoEnd()
    {
        _tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        Singleton<TimeManager>.Instance.CanCheckConnection = true;
        _introTextContainer.SetActive(true);

        LeanTween.alphaText(_introTextRectTransform, 1f, _introTextFadeTime).setEaseInOutSine();
        // With the defaults (2, 2, 2), the fade-in has 2 s to finish. The fade-out then gets 2 +
        // 0.1 = 2.1 s before analytics and the scene load, about 4.1 s in all.
        yield return new WaitForSeconds(_introTextFadeWaitStartTime);
        LeanTween.alphaText(_introTextRectTransform, 0f, _introTextFadeTime).setEaseInOutSine();
        float totalTimeToWait = _introTextFadeWaitEndTime + 0.1f;
        yield return new WaitForSeconds(totalTimeToWait);

        TimeSpan tutorialStepSpan = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
        // Step "001" names "000"/"Video" as its previous step, even when the video failed.
        Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("001", "Introduction", "000", "Video", tutorialStepSpan);

        StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.HospitalMainView, new HospitalMainViewModel()));
    }
}
