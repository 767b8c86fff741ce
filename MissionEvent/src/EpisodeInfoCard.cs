/*
 * Drives one episode card: title, locked overlay, select button and a row of piece images that are
 * hidden to reveal collected pieces. setEpisodeInfo reads the profile to choose the locked and
 * button states and caches the piece counts. showPiecesProgress then hides the pieces collected
 * earlier at once and the newly collected ones after a delay. A full unlock then plays either the
 * animator trigger or one-time particles, which are recorded in the profile.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class EpisodeInfoCard : MonoBehaviour {

    [Header("Information displayed on card")]
    [SerializeField] Text _title; 
    [SerializeField] Animator _animator;

    [SerializeField] GameObject _lockedPiecesContainer;
    [Tooltip("Used only in the Episode Collection menu when the episode is first unlocked")]
    [SerializeField] GameObject _unlockedParticlesContainer;
    [SerializeField] GameObject _lockedGameObj;
    [SerializeField] GameObject _episodeSelectedButton;
    [SerializeField] Image[] _piecesImgs;

    public Action<string> OnEpisodeSelectedAction;

    private string _episodeId;

    private int _lastPiecesCollected;
    private int _currentPiecesCollected;

    private bool _unlockedFullEpisode;
    private const string c_episodeCompletedAnimTrigger = "isEpisodeCompleted";

    /// <summary>
    /// Zero pieces shows the locked overlay and no button. Some pieces without a full unlock hides
    /// the overlay but still keeps the button off. Only a full unlock activates the button.
    /// </summary>
    public void setEpisodeInfo(MovieEpisodesDataEntriesData epPartConfig, Action<string> onEpisodeButtonPressed, bool debugShowAllEpisodes) {
        _episodeId = epPartConfig.Movieepisodeid;

        // Title
        setEpisodeName(epPartConfig.Episodepostertitlelockey);

        bool isButtonActive = true;

        // Locked
        int movieEpisodeTotalPiecesCollected = ProfileManager.Instance.LocalProfileData.getMovieEpisodeTotalPiecesCollected(_episodeId);
        if (movieEpisodeTotalPiecesCollected == 0) {
            setEpisodeLockedState(true);
            isButtonActive = false;
        } else {
            setEpisodeLockedState(false);
            if (!ProfileManager.Instance.LocalProfileData.isMovieEpisodeUnlockedWithPieces(_episodeId)) {
                isButtonActive = false;
            }
        }
        // Button
        setEpisodeButtonState(isButtonActive);
        OnEpisodeSelectedAction = onEpisodeButtonPressed;

        // Caches the counts that the later showPiecesProgress call uses.
        setEpisodePiecesProgress();
    }

    /// <summary>
    /// Used to Initialize the episode card to display a "Coming Soon" message 
    /// It's a special case where the card is locked, it doesn't have any collectable pieces or a title to display (it uses the episode title translation variable instead)
    /// </summary>
    public void setEpisodeInfo(string episodeTitleKey) {
        setEpisodeName(episodeTitleKey);
        _episodeId = string.Empty;
        setEpisodeButtonState(false);
    }


    /// <summary>
    /// Reads three profile values for _episodeId, so the id must be set before this runs.
    /// </summary>
    private void setEpisodePiecesProgress() {
        _lastPiecesCollected = ProfileManager.Instance.LocalProfileData.getMovieEpisodeLastPiecesCollected(_episodeId);
        _currentPiecesCollected = ProfileManager.Instance.LocalProfileData.getMovieEpisodeTotalPiecesCollected(_episodeId);
        _unlockedFullEpisode = ProfileManager.Instance.LocalProfileData.isMovieEpisodeUnlockedWithPieces(_episodeId);

        _lockedPiecesContainer.SetActive(true);
    }

    /// <summary>
    /// Hides the title and reveals at once with showAnimationOnEpisodeUnlock true, so a full unlock
    /// fires the animator trigger instead of the particles.
    /// </summary>
    public void setEpisodeInfoForRewardPopUp(string episodeID, float timeToWaitPieceAnimation, bool useDebugInfo, bool debugForceEpisodeCompleteFlow, int debugLastPiecesOwned, int debugCurrentPiecesOwned) {
        _episodeId = episodeID;
        _title.gameObject.SetActive(false);

        setEpisodePiecesProgress();
        showPiecesProgress(timeToWaitPieceAnimation, true);
    }

    private void setEpisodeName(string episodeLocKey) {
        if (_title != null) {
            _title.text = I2.Loc.ScriptLocalization.Get(episodeLocKey);
        }
    }

    private void setEpisodeButtonState(bool state) {
        if (_episodeSelectedButton != null) {
            _episodeSelectedButton.SetActive(state);
        }
    }

    private void setEpisodeLockedState(bool state) {
        if (_lockedGameObj != null) {
            _lockedGameObj.SetActive(state);
        }
    }

    /// <summary>
    /// Passes _episodeId to the callback; the "Coming Soon" card never sets a callback, so pressing
    /// it does nothing.
    /// </summary>
    public void OnEpisodeSelected() {
        if (OnEpisodeSelectedAction != null) {
            OnEpisodeSelectedAction(_episodeId);
        }
    }

    /// <summary>
    /// True only when the episode is fully unlocked and the profile has not yet recorded the unlock
    /// animation; the "Coming Soon" card keeps _unlockedFullEpisode false.
    /// </summary>
    public bool mustShowUnlockParticleAnimation() {
        return _unlockedFullEpisode && !ProfileManager.Instance.LocalProfileData.getMovieEpisodeHasShownUnlockedAnimation(_episodeId);
    }

    /// <summary>
    /// With zero pieces nothing changes. Example: with last = 2 and current = 4, images 0 and 1 are
    /// hidden now and 2 and 3 after the wait. _piecesImgs must hold at least current entries.
    /// </summary>
    public void showPiecesProgress(float timeToWaitPieceAnimation, bool showAnimationOnEpisodeUnlock) {
        if (_currentPiecesCollected == 0) return;

        for (int i = 0; i < _lastPiecesCollected; i++) {
            _piecesImgs[i].gameObject.SetActive(false);
        }

        StartCoroutine(waitAndHideLockedPieces(timeToWaitPieceAnimation, showAnimationOnEpisodeUnlock));
    }

    private IEnumerator waitAndHideLockedPieces(float timeToWaitPieceAnimation, bool showAnimationOnEpisodeUnlock) {
        yield return new WaitForSeconds(timeToWaitPieceAnimation);

        // Hides the pieces gained since the last recorded count.
        for (int i = _lastPiecesCollected; i < _currentPiecesCollected; i++) {
            _piecesImgs[i].gameObject.SetActive(false);
        }

        if (_unlockedFullEpisode) {
            if (showAnimationOnEpisodeUnlock) {
                // Show episode completed animation when the episode is unlocked right after getting the last piece
                _animator.SetTrigger(c_episodeCompletedAnimTrigger);
            } else {
                // Will only show 1 time per profile. Will simulate the 'episode completed animation' that was skipped (should be enough)
                if (mustShowUnlockParticleAnimation()) {
                    // Recording this in the profile makes the particles show once per profile.
                    _unlockedParticlesContainer.SetActive(true);
                    ProfileManager.Instance.LocalProfileData.setMovieEpisodeHasShownUnlockedAnimation(_episodeId);
                }
            }
        }
    }
}
