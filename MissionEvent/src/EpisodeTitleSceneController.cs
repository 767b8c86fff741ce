/*
 * Builds an episode's title screen. InitSequence looks up the episode and its part records in the
 * DataManager tables, then fills in the title, the artwork and one button per part. It waits until
 * every asset bundle image has loaded, then requests a reward video. Every part button after the
 * first shows the part's state from the profile: unlocked, timed unlock with a countdown, or
 * locked. A finished reward video force-unlocks the episode, refreshes the buttons and stores the
 * episode ID on the collection scene's model. The scene camera stays off until loading ends, and
 * OnDestroy removes the ad callbacks added here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using SelriNex.Unity;
using SelriNex.Unity.Base.Implementations;
using SelriNex.Unity.Base.SDK;
using System;

/// <summary>
/// Carries the data this scene is loaded with: the hospital controller, the episode collection
/// controller, and the episode ID used as the lookup key in SetEpisodeConfigData.
/// </summary>
public class EpisodeTitleSceneModel : SceneModel
{
    // references
    public HospitalMainViewController HospitalController;
    public EpisodeCollectionSceneController episodeController;

    // data
    public string EpisodeID = System.String.Empty;

    public EpisodeTitleSceneModel() : base()
    {
        this.sceneIndex = SceneIndexEnum.EpisodeTitleScene;
    }
}

public class EpisodeTitleSceneController : SceneController
{
    [SerializeField] private Text _episodeTitle;
    [SerializeField] private Image _episodeCharacter;
    [SerializeField] private Image _episodeBackground;
    [SerializeField] private GameObject _backButtonObj;
    /// <summary>
    /// Slot i receives the i-th resolved part, so the array needs at least as many entries as the
    /// episode has resolved parts.
    /// </summary>
    [SerializeField] [Tooltip("The buttons should be referenced in the same order as each episode part (1, 2, 3).")]
    private EpisodeButtonConfig[] _episodeButtonsConfiguration;

    /// <summary>
    /// Each entry gets TryToDeactivate once initialisation has finished loading.
    /// </summary>
    [SerializeField][Header("FTUE Management")]
    private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;

    private EpisodeTitleSceneModel _episodeTitleModel;

    /// <summary>
    /// Filled by SetEpisodeConfigData and read by every later step, so that method must run first.
    /// </summary>
    private MovieEpisodesConfigEntriesData _episodeConfigData;
    /// <summary>
    /// Holds only the part IDs found in MovieEpisodesDataMap, in Episodeparts order. A missing ID
    /// moves every later part down one button slot, e.g. parts A, missing B, C fill slots 0 and 1.
    /// </summary>
    private List<MovieEpisodesDataEntriesData> _episodePartsConfigData = new List<MovieEpisodesDataEntriesData>();

    /// <summary>
    /// One loader component per image is added to this GameObject, and InitializeEpisodeData waits
    /// on all of them.
    /// </summary>
    private List<AssetLoaderAsyncOperation> _assetLoaders = new List<AssetLoaderAsyncOperation>();

    public override IEnumerator InitSequence(SceneModel model)
    {
        // Runs only once; the camera stays disabled until data and images are ready, so a
        // half-built screen is never rendered.
        if (!_isInitialized)
        {
            _UICameraForScene.enabled = false;

            if (_episodeTitleModel == null)
                _episodeTitleModel = model as EpisodeTitleSceneModel;

            this._sceneModel = model;
            _episodeTitleModel.HospitalController.ToggleHospitalCamera(false);

            SetEpisodeConfigData();

            // Resumes only after every queued image loader reports ImageIsLoaded.
            yield return StartCoroutine(InitializeEpisodeData());
            // Called after the buttons are configured: it hides every ad badge, and OnAdAvailable
            // later decides from ButtonPlayUnavailable which badges to show again.
            InitializeAds();

            for (int index = 0, len = this._gameObjectsToDeactivateByMainThread.Length; index < len; index++)
            {
                this._gameObjectsToDeactivateByMainThread[index].TryToDeactivate();
            }

            _UICameraForScene.enabled = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Removes all three Spil handlers; removing a handler that was never added leaves a C# event
    /// unchanged.
    /// </summary>
    private void OnDestroy ()
    {
        Spil.Instance.OnAdAvailable -= OnAdAvailable;
        Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;
        Spil.Instance.OnAdFinished -= this.AdFinished;
    }

    /// <summary>
    /// With the back button visible, the collection scene's camera is re-enabled before the base
    /// transition. Otherwise an exit popup is offered only when no popup is open, and any open
    /// popup is left to the base transition.
    /// </summary>
    public override void OnBackTransition ()
    {
        if (_backButtonObj.activeSelf)
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
            if (_episodeTitleModel.episodeController != null)
                _episodeTitleModel.episodeController.UICameraForScene.enabled = true;
            base.OnBackTransition();

            Singleton<AnalyticsManager>.Instance.UiElement("ECOL_002");
        }
        else
        {
            if (! Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
                _episodeTitleModel.HospitalController.DisplayExitGamePopUp();
            else
                base.OnBackTransition();
        }
    }

    #region View-Model Init
    private void SetEpisodeConfigData()
    {
        // Resolves the episode first, then each part ID in order; unknown part IDs are skipped
        // silently.
        if (Singleton<DataManager>.Instance.MovieEpisodesConfigurationData.TryGetValue(_episodeTitleModel.EpisodeID,
            out _episodeConfigData))
        {
            foreach (string episodePartID in _episodeConfigData.Episodeparts)
            {
                MovieEpisodesDataEntriesData episodePartData;
                if (Singleton<DataManager>.Instance.MovieEpisodesDataMap.TryGetValue(episodePartID, out episodePartData))
                {
                    _episodePartsConfigData.Add(episodePartData);
                }
            }
        }
    }

    private IEnumerator InitializeEpisodeData()
    {
        _episodeTitle.text = ScriptLocalization.Get(_episodeConfigData.Episodetitlelockey);

        // Load episode background image from AssetBundle
        if (_episodeBackground != null)
        {
            // Each new loader is appended and then addressed through the last index of the list.
            _assetLoaders.Add(this.gameObject.AddComponent<AssetLoaderAsyncOperation> ());
            _assetLoaders[_assetLoaders.Count - 1].LoadAssetIntoImage
            (_episodeBackground, _episodeConfigData.Episodetitlebackgroundassetname, _episodeConfigData.Episodeabname);
        }

        // Load episode character image from AssetBundle
        if (_episodeCharacter != null)
        {
            _assetLoaders.Add(this.gameObject.AddComponent<AssetLoaderAsyncOperation>());
            _assetLoaders[_assetLoaders.Count - 1].LoadAssetIntoImage
            (_episodeCharacter, _episodeConfigData.Episodetitlecharacterassetname, _episodeConfigData.Episodeabname);
        }

        // All slots are hidden first so unused ones stay hidden, e.g. three slots and two parts
        // leave slot 2 hidden.
        for (int buttonPartIdx = 0; buttonPartIdx < _episodeButtonsConfiguration.Length; buttonPartIdx++)
        {
            _episodeButtonsConfiguration[buttonPartIdx].Container.SetActive(false);
        }
        
        int totalParts = _episodePartsConfigData.Count;
        MovieEpisodesDataEntriesData currentPart = null;
        for (int episodePartIdx = 0; episodePartIdx < totalParts; episodePartIdx++)
        {
            currentPart = _episodePartsConfigData[episodePartIdx];

            _episodeButtonsConfiguration[episodePartIdx].EpisodePartID = currentPart.Movieepisodeid;
            _episodeButtonsConfiguration[episodePartIdx].Container.SetActive(true);

            // The first part is always treated as open, with no lock or countdown; its play button
            // toggles are left as set up in the scene.
            if (episodePartIdx == 0)
            {
                _episodeButtonsConfiguration[episodePartIdx].ContainerLocked.SetActive(false);
                _episodeButtonsConfiguration[episodePartIdx].ButtonTimeLeftContainer.SetActive(false);
            }
            else
            {
                ConfigureButtonsForPart(_episodeButtonsConfiguration[episodePartIdx], currentPart);
            }

            // Load all episode part buttons background image from AssetBundle
            _assetLoaders.Add(this.gameObject.AddComponent<AssetLoaderAsyncOperation>());
            _assetLoaders[_assetLoaders.Count - 1].LoadAssetIntoImage
            (_episodeButtonsConfiguration[episodePartIdx].Background, currentPart.Episodetitlescenebuttonbgassetname, _episodeConfigData.Episodeabname);
        }
        
        // Waits for the loaders one after another, polling once per frame; a loader that never
        // finishes keeps this coroutine, and so the camera, waiting.
        for (int assetLoaderIdx = 0, assetCount = _assetLoaders.Count; assetLoaderIdx < assetCount; assetLoaderIdx++)
        {
            while (!_assetLoaders[assetLoaderIdx].ImageIsLoaded)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Sets a slot to one of three states: unlocked and playable, unlock in progress with a
    /// countdown and ad badge, or fully locked.
    /// </summary>
    private void ConfigureButtonsForPart(EpisodeButtonConfig episodeButtonConfiguration, MovieEpisodesDataEntriesData currentPart)
    {
        bool isMovieEpisodeUnlocked = Singleton<ProfileManager>.Instance.LocalProfileData.IsMovieEpisodeUnlocked(currentPart.Movieepisodeid);
        if (isMovieEpisodeUnlocked)
        {
            episodeButtonConfiguration.ContainerLocked.SetActive(false);
            episodeButtonConfiguration.ButtonTimeLeftContainer.SetActive(false);
            episodeButtonConfiguration.ToggleButtonPlay(true, false, false);
        }
        else
        {
            bool isMovieEpisodeInProgress = Singleton<ProfileManager>.Instance.LocalProfileData.GetMovieEpisodeUnlockInProgress(currentPart.Movieepisodeid);
            if (isMovieEpisodeInProgress)
            {
                // The stored start value is read as a Windows file time (100-nanosecond ticks
                // since 1601 UTC).
                long startTimestamp = Singleton<ProfileManager>.Instance.LocalProfileData.GetMovieEpisodeUnlockStartTime(currentPart.Movieepisodeid);
                float secondsUnlock = currentPart.Timeuntilunlockedsecs;
                DateTime startTimestampDate = DateTime.FromFileTimeUtc(startTimestamp);
                // The end is the start plus the part's unlock duration, e.g. 3600 seconds gives
                // one hour after the start.
                DateTime endDate = DateTime.FromFileTimeUtc(startTimestamp).AddSeconds(secondsUnlock);
                episodeButtonConfiguration.ContainerLocked.SetActive(false);
                episodeButtonConfiguration.ButtonTimeLeftContainer.SetActive(true);
                // Shows the unavailable look and the ad badge; InitializeAds hides the badge again
                // during InitSequence until a video is reported available.
                episodeButtonConfiguration.ToggleButtonPlay(false, true, true);
                // OnUnlockPartEnd is passed as the countdown's callback so the slots can be
                // re-evaluated.
                episodeButtonConfiguration.ButtonTimeLeft.Init(startTimestampDate, endDate, null, OnUnlockPartEnd, false);
            }
            else
            {
                episodeButtonConfiguration.ContainerLocked.SetActive(true);
                episodeButtonConfiguration.ButtonTimeLeftContainer.SetActive(false);
                episodeButtonConfiguration.ToggleButtonPlay(false, false, false);
            }
        }
    }
    #endregion

    #region Unity Events
    /// <summary>
    /// buttonPartIdx is the slot index wired to the button and must match the slot order of
    /// _episodeButtonsConfiguration.
    /// </summary>
    public void OnEpisodePartSelected(int buttonPartIdx)
    {
        GameLog.Log("[EpisodeTitleSceneController] Episode part selected " + _episodeButtonsConfiguration[buttonPartIdx].EpisodePartID);

        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        VideoSceneModel videoSceneModel = new VideoSceneModel();
        videoSceneModel.VideoToPlay = Singleton<DataManager>.Instance.GetVideofilenameFromMovieEpisodeId(_episodeButtonsConfiguration[buttonPartIdx].EpisodePartID);
        videoSceneModel.episodeID = _episodeConfigData.Episodeid;
        videoSceneModel.episodePartID = _episodeButtonsConfiguration[buttonPartIdx].EpisodePartID;
        videoSceneModel.HospitalController = this._episodeTitleModel.HospitalController;
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.VideoScene, videoSceneModel));
    }

    /// <summary>
    /// Re-applies profile state to every resolved part except the first, which is always open.
    /// </summary>
    private void OnUnlockPartEnd()
    {
        for (int episodePartIdx = 0, len = _episodePartsConfigData.Count; episodePartIdx < len; episodePartIdx++)
        {
            if (episodePartIdx == 0)
            {
                continue;
            }

            ConfigureButtonsForPart(_episodeButtonsConfiguration[episodePartIdx], _episodePartsConfigData[episodePartIdx]);
        }
    }

    [System.Serializable]
    private class EpisodeButtonConfig
    {
        public GameObject Container;
        public GameObject ContainerLocked;
        public Image Background;

        public GameObject ButtonTimeLeftContainer;
        public TimeLabelLogic ButtonTimeLeft;

        public Button ButtonPlay;
        public GameObject ButtonPlayAvailable;
        public GameObject ButtonPlayUnavailable;
        public GameObject ButtonPlayWithAD;
        public Animator ButtonPlayAnimator;
        public string EpisodePartID { get; set; }

        /// <summary>
        /// The Animator runs when the button is playable or shows the unavailable state, and is
        /// disabled only when both are false.
        /// </summary>
        public void ToggleButtonPlay (bool isAvailable, bool canShowUnavailable, bool canShowAd)
        {
            this.ButtonPlay.interactable = isAvailable;
            this.ButtonPlayAvailable.SetActive(isAvailable);
            this.ButtonPlayUnavailable.SetActive(canShowUnavailable);
            this.ButtonPlayWithAD.SetActive(canShowAd);

            // If its locked, only deactivate the animator if doesn't fit in the categories specified
            if (isAvailable || canShowUnavailable)
            {
                this.ButtonPlayAnimator.enabled = true;
            }
            else if (! isAvailable && ! canShowUnavailable)
            {
                this.ButtonPlayAnimator.enabled = false;
            }
        }
    }
    #endregion

    #region Watch Video AD Unlock
    /// <summary>
    /// Sends the video request before subscribing, then hides every ad badge until availability is
    /// reported.
    /// </summary>
    private void InitializeAds ()
    {
        GameLog.Log("Requested AD video");
        Spil.Instance.SendRequestRewardVideoEvent();

        Spil.Instance.OnAdAvailable += OnAdAvailable;
        Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
        for (int episodePartidx = 0, len = this._episodeButtonsConfiguration.Length; episodePartidx < len; episodePartidx++)
        {
            this._episodeButtonsConfiguration[episodePartidx].ButtonPlayWithAD.SetActive(false);
        }
    }

    /// <summary>
    /// Acts on VIDEO only and unsubscribes after the first one, so later availability events are
    /// ignored on this screen.
    /// </summary>
    private void OnAdAvailable(enumAdType adType)
    {
        if (adType == enumAdType.VIDEO)
        {
            GameLog.Log("[EpisodeTitleSceneController] Video Ad Available!");
            Spil.Instance.OnAdAvailable -= OnAdAvailable;
            for (int buttonPartIdx = 0, len = this._episodeButtonsConfiguration.Length; buttonPartIdx < len; buttonPartIdx++)
            {
                // Only show buttons that are lock (unavailable activated)
                if (this._episodeButtonsConfiguration[buttonPartIdx].ButtonPlayUnavailable.activeSelf)
                {
                    this._episodeButtonsConfiguration[buttonPartIdx].ButtonPlayWithAD.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// After the first unavailable VIDEO report, it unsubscribes and records the ad as closed in
    /// analytics with -1.
    /// </summary>
    private void OnAdNotAvailable(enumAdType adType)
    {
        if (adType == enumAdType.VIDEO)
        {
            GameLog.LogWarning("[EpisodeTitleSceneController] Video Ad Not Available!");
            Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;

            // Track Ad not closed/available
            AnalyticsManager.VideoAdIdentifier identifier = AnalyticsManager.VideoAdIdentifier.videoCollection;
            AnalyticsManager.VideoAdState state = AnalyticsManager.VideoAdState.didClose;
            Singleton<AnalyticsManager>.Instance.GeneralVideoAd(identifier, state, -1, "EpisodeTitle");
        }
    }

    /// <summary>
    /// Removing before adding keeps a single AdFinished subscription even if the button is pressed
    /// several times.
    /// </summary>
    public void OnWatchNowButtonSelected ()
    {
        Spil.Instance.PlayVideo();
        Spil.Instance.OnAdFinished -= AdFinished;
        Spil.Instance.OnAdFinished += AdFinished;
    }

    /// <summary>
    /// Analytics state stays max for non-video responses. A video counts as rewarded only when the
    /// reason is "close" and a reward is present; anything else is logged as dismissed and keeps
    /// the subscription for another try.
    /// </summary>
    private void AdFinished (SpilAdFinishedResponse response)
    {
        AnalyticsManager.VideoAdIdentifier identifier = AnalyticsManager.VideoAdIdentifier.videoCollection;
        AnalyticsManager.VideoAdState state = AnalyticsManager.VideoAdState.max;

        if (response.GetTypeAsEnum() == enumAdType.VIDEO)
        {
            if (response.reason.Equals("close") &&  response.reward != null)
            {
                GameLog.LogWarning("[EpisodeTitleSceneController] Video Ad Finished. Watched complete Ad.");

                // Unlock episode in view case
                Singleton<ProfileManager>.Instance.LocalProfileData.ForceMovieEpisodeUnlock(this._episodeTitleModel.EpisodeID);
                OnUnlockPartEnd();

                // Unlock episode in main menu
                EpisodeCollectionSceneModel sceneModel = this._episodeTitleModel.episodeController.SceneModel as EpisodeCollectionSceneModel;
                // Stored on the collection scene's model, which makes that scene's controller a
                // requirement on this path.
                sceneModel.EpisodeIDUnlockedByAD = this._episodeTitleModel.EpisodeID;
                Spil.Instance.OnAdFinished -= AdFinished;
                state = AnalyticsManager.VideoAdState.didDisplay;
            }
            else
            {
                GameLog.LogWarning("[EpisodeTitleSceneController] Video Ad Finished. Dismissed Ad.");
                state = AnalyticsManager.VideoAdState.didDismiss;
            }
        }
        Singleton<AnalyticsManager>.Instance.GeneralVideoAd(identifier, state, -1, "EpisodeTitle");
    }
    #endregion
}
