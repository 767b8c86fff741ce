/*
 * Shows one card per movie episode, plus an optional "Coming Soon" card, and starts the video
 * scene when an episode is picked. InitSequence builds everything once: it instantiates the cards
 * under _contentAnchor, deactivates the FTUE elements and the previous scene's camera, then starts
 * each card's piece-reveal animation. A card press reaches OnEpisodeButtonPressed, which calls
 * OnEpisodePartSelected. That marks the episode as watched in the profile and loads the video
 * scene with a new VideoSceneModel. Input is turned off in OnPostLoading and turned back on in
 * OnDispose.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class EpisodeCollectionSceneController : SceneController {

    /// <summary>
    /// Loading indicator that stays visible while the cards are being built.
    /// </summary>
    [SerializeField] private GameObject _contentLoading;
    /// <summary>
    /// Optional prefab; when unassigned, no "Coming Soon" card is added.
    /// </summary>
    [SerializeField] private UnityEngine.Object _comingSoonEpisodePrefab;
    [SerializeField] private Transform _contentAnchor;
    [SerializeField] private GameObject _backButtonObj;
    [SerializeField] private Animator _sceneAnimator;

    [Header("FTUE Management")]
    [SerializeField] private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;

    private EpisodeCollectionSceneModel _episodeCollectionModel;
    private const string c_comingSoonTitleKey = "VideoMenus/Episode_ComingSoon";

    [SerializeField] private float _timeToWaitPieceAnimation = 0.5f;
    /// <summary>
    /// Holds only the cards built from episode data, not the "Coming Soon" card, so only those run
    /// the piece animation.
    /// </summary>
    private List<EpisodeInfoCard> _episodeCardsCreated = new List<EpisodeInfoCard>();


    /// <summary>
    /// Runs its work only on the first call; once _isInitialized is set at the end, later calls end
    /// at once. The cards must be built before initializeEpisodesPieces runs, because it walks
    /// _episodeCardsCreated.
    /// </summary>
    public override IEnumerator InitSequence(SceneModel model) {

        if(!_isInitialized) {
            InitializationManager.Instance.HideServerLoadingOverlay();
            _contentLoading.SetActive(true);
            // The animator stays off while the cards are created and is enabled again before the
            // pieces start animating.
            _sceneAnimator.enabled = false;

            // Keeps the first model given; the "as" cast yields null when the model is another
            // SceneModel type.
            if (_episodeCollectionModel == null) {
                _episodeCollectionModel = model as EpisodeCollectionSceneModel;
            }
            _sceneModel = model;

            // Initialize all of the episodes
            yield return StartCoroutine(InitializeAllEpisodes());

            for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++) {
                _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
            }

            SceneTransitionManager.Instance.ToggleLastSceneCamera(this, false);

            _sceneAnimator.enabled = true;
            // Also relies on the cast model to reach the hospital grid.
            _episodeCollectionModel.HospitalController.GridLogic.ZoomOutInstantly();

            initializeEpisodesPieces();
            _contentLoading.SetActive(false);
            _sceneAnimator.enabled = true;
            _isInitialized = true;
        } else {
            yield break;
        }
    }

    /// <summary>
    /// Asks for the episode collection tutorial first, then deactivates input; OnDispose turns
    /// input back on.
    /// </summary>
    public override IEnumerator OnPostLoading() {
        TutorialManager.Instance.RequestTutorialOnScreenLoad(TutorialId.EpisodeCollection);
        InputManager.Instance.DeactivateInput(true);
        return base.OnPostLoading();
    }

    public override IEnumerator OnDispose() {
        InputManager.Instance.ActivateInput();
        yield break;
    }

    /// <summary>
    /// There are three cases. With the back button visible, it plays the click sound, goes back and
    /// logs the UI event. With no pop-up open, it asks the hospital controller for the exit-game
    /// pop-up. Otherwise it falls through to the base back transition.
    /// </summary>
    public override void OnBackTransition() {
        if (_backButtonObj.activeSelf) {
            AudioManager.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
            base.OnBackTransition();
            AnalyticsManager.Instance.UiElement("ECOL_001");
        } else if (!PopUpManager.Instance.IsAnyActivePopUp()) {
            _episodeCollectionModel.HospitalController.DisplayExitGamePopUp();
        } else {
            base.OnBackTransition();
        }
    }

    public override void OnFocus() {
        _episodeCollectionModel.HospitalController.PlayerHudLogic.toggleTrainingCardsInfo(false);
        base.OnFocus();
    }

    /// <summary>
    /// Builds all cards in one frame, in the map's iteration order, then yields once.
    /// </summary>
    private IEnumerator InitializeAllEpisodes() {
        foreach(KeyValuePair<string, MovieEpisodesDataEntriesData> episodes in DataManager.Instance.MovieEpisodesDataMap) {
            InitializeEpisode(episodes.Value);
        }
        initializeEpisodeComingSoon();
        yield return null;
    }

    /// <summary>
    /// Loads the card prefab from the path in the episode config and parents it to the anchor with
    /// position and scale reset. It wires the card to OnEpisodeButtonPressed and keeps it for the
    /// piece animation.
    /// </summary>
    private void InitializeEpisode(MovieEpisodesDataEntriesData episodeConfiguration) {

        GameObject episodeCardInfoObject = Instantiate(Resources.Load(episodeConfiguration.Episodeassetpath, typeof(GameObject))) as GameObject;
        episodeCardInfoObject.transform.SetParent(_contentAnchor);
        episodeCardInfoObject.transform.localPosition = Vector3.zero;
        episodeCardInfoObject.transform.localScale = Vector3.one;

        EpisodeInfoCard episodeCard = episodeCardInfoObject.GetComponent<EpisodeInfoCard>();
        episodeCard.setEpisodeInfo(episodeConfiguration, OnEpisodeButtonPressed, _episodeCollectionModel.DebugShowAllEpisodes);
        _episodeCardsCreated.Add(episodeCard);               
    }

    private void initializeEpisodeComingSoon() {
        if (_comingSoonEpisodePrefab == null) return;

        GameObject episodeCardInfoObject = Instantiate(_comingSoonEpisodePrefab) as GameObject;
        episodeCardInfoObject.transform.SetParent(_contentAnchor);
        episodeCardInfoObject.transform.localPosition = Vector3.zero;
        episodeCardInfoObject.transform.localScale = Vector3.one;

        EpisodeInfoCard episodeCard = episodeCardInfoObject.GetComponent<EpisodeInfoCard>();
        episodeCard.setEpisodeInfo(c_comingSoonTitleKey);
    }

    /// <summary>
    /// Cards that still owe their one-time unlock particles wait _timeToWaitPieceAnimation (0.5 s
    /// by default) before revealing new pieces; the others reveal at once. Passing false selects
    /// the particle path rather than the animator trigger.
    /// </summary>
    private void initializeEpisodesPieces() {
        foreach(EpisodeInfoCard episodeCard in _episodeCardsCreated) {
            if (episodeCard.mustShowUnlockParticleAnimation()) {
                episodeCard.showPiecesProgress(_timeToWaitPieceAnimation, false);
            } else {
                episodeCard.showPiecesProgress(0, false);
            }
        }
    }

    public void OnEpisodeButtonPressed(string episodeID) {
        AudioManager.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        OnEpisodePartSelected(episodeID);
    }

    /// <summary>
    /// The profile is saved only the first time a given id is watched, so replays do no save. The
    /// video file name comes from DataManager; the other VideoSceneModel fields keep their
    /// defaults.
    /// </summary>
    public void OnEpisodePartSelected(string episodePartId) {
        GameLog.Log("[EpisodeTitleSceneController] Episode part selected " + episodePartId); 

        // Save profile
        if (!ProfileManager.Instance.LocalProfileData.HasWatchedMovieEpisode(episodePartId)) {
            ProfileManager.Instance.LocalProfileData.SetMovieEpisodeAsWatched(episodePartId);
            ProfileManager.Instance.SaveProfile(true);
        }

        VideoSceneModel model = new VideoSceneModel();
        model.VideoToPlay = DataManager.Instance.GetVideofilenameFromMovieEpisodeId(episodePartId);
        model.episodePartID = episodePartId;
        model.HospitalController = this._episodeCollectionModel.HospitalController;

        StartCoroutine(SceneTransitionManager.Instance.LoadSceneAsync(SceneIndexEnum.VideoScene, model));
    }
}
