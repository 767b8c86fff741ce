/*
 * Shows the local player's level and rank as a badge image, level text and up to three sliders,
 * animated with LeanTween. Init sets the asset loader and snapshots level, rank and reputation,
 * and that snapshot is the starting point for later animations. RefreshAppareance compares the
 * snapshot with the profile and then chooses a plain redraw or AnimatedPlayerProgression, which
 * tweens the bar for a reputation loss, a gain within the level, or a level-up. A level-up grants
 * rewards and requests a rank-up popup. The popup is shown at once only while the Operation Scene
 * is last on screen; otherwise it waits for checkForQueuedRankUpPopUp.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerRankView : MonoBehaviour
{
    #region Fields / General 
    /// <summary>
    /// Chooses the big rank asset path over the regular one when SetCurrentPlayerLevelAndRank loads
    /// the badge.
    /// </summary>
    [SerializeField]
    private bool _useBigLogo;

    [SerializeField]
    private bool _inTallyScreen;

    [SerializeField]
    private Animator _rankAnimator;

    /// <summary>
    /// Delay before the follow-up tween that fills the next level's bar, and before the tween in
    /// ForceRefreshAppareanceFromStartNextRank.
    /// </summary>
    [SerializeField]
    private float _animationDelay;

    /// <summary>
    /// Duration in seconds of each reputation tween; exposed through AnimationLenght.
    /// </summary>
    [SerializeField]
    private float _animationLenght = 1f;

    /// <summary>
    /// Activated during gain and level-up animations and switched off again after
    /// _smallAnimationLenght seconds by DelayedRankAnimatorDeactivator.
    /// </summary>
    [SerializeField]
    private GameObject _smallRankAnimator;

    [SerializeField]
    private float _smallAnimationLenght = 0.5f;

    [SerializeField]
    private UnityEngine.UI.Image _rankImage;

    [SerializeField]
    private Text _levelText;

    [SerializeField]
    private Text _innerLevelText;

    [SerializeField]
    private Slider _levelSlider;

    /// <summary>
    /// When present and active, it takes the tweened progress instead of _levelSlider, so the main
    /// slider keeps showing the reputation held before a gain.
    /// </summary>
    [SerializeField]
    private Slider _secondaryLevelSlider;

    /// <summary>
    /// Shown at the old fraction on a reputation loss while the tween moves another slider down
    /// from it.
    /// </summary>
    [SerializeField]
    private Slider _negativeSlider;

    #endregion

    #region Fields / Messages

    [I2.Loc.TermsPopup, SerializeField]
    string _levelLabel;

    /// <summary>
    /// Localization term shown in the inner text once the player is at max level.
    /// </summary>
    [I2.Loc.TermsPopup, SerializeField]
    string _maxLevelLabel = "General/Max_Reputation";

    #endregion

    #region Fields / Privates

    /// <summary>
    /// Taken from the profile in InitializeBarValues; RefreshAppareance compares it with the
    /// profile's object by reference, because the class defines no equality operator.
    /// </summary>
    private PlayerRankAndLevel _currentPlayerRankAndLevel;
    /// <summary>
    /// Cached in InitializeBarValues and never updated elsewhere in this class, so animations keep
    /// starting from this value until InitializeBarValues runs again.
    /// </summary>
    private int _currentReputation;
    private bool _useBigIcon;
    /// <summary>
    /// Set true only when AnimatedPlayerProgression takes the level-up branch; cleared by Init and
    /// at the start of each RefreshAppareance.
    /// </summary>
    public bool _lastRequestDisplayedRankUp = false;

    /// <summary>
    /// Loads the rank badge images; it must be set by Init before SetCurrentPlayerLevelAndRank
    /// runs.
    /// </summary>
    private AssetLoaderAsyncOperation _loader;

    // Rank up popup held back while the Operation Scene isn't the last scene on screen
    private RankPopUpModel _queuedRankUpModel;

    public float AnimationLenght => _animationLenght;

    #endregion 

    #region PlayerRankAndLevel Subclass

    /// <summary>
    /// Level and rank pair, both starting at 1; Clear puts them back to 1.
    /// </summary>
    public class PlayerRankAndLevel
    {
        public int Level;
        public int Rank;

        public PlayerRankAndLevel()
        {
            Level = 1;
            Rank = 1;
        }

        public void Clear()
        {
            Level = 1;
            Rank = 1;
        }
    }

    #endregion

    #region Methods / Init

    /// <summary>
    /// Must be called before any refresh, since it sets the loader and takes the snapshot that
    /// later animations start from.
    /// </summary>
    public void Init(AssetLoaderAsyncOperation loader, bool useBigIcon = false)
    {
        _loader = loader;
        _useBigIcon = useBigIcon;
        _lastRequestDisplayedRankUp = false;
        InitializeBarValues();
    }

    public void InitializeBarValues()
    {
        _currentPlayerRankAndLevel = ProfileManager.Instance.LocalProfileData.PlayerRankAndLevel;
        _currentReputation = ProfileManager.Instance.GetReputation();
        Debug.Log("Initializing with level and reputation: " + _currentPlayerRankAndLevel.Level + " - " + _currentPlayerRankAndLevel.Rank + " , rep: " + _currentReputation);
    }

    #endregion

    #region Method / RankUpIcon

    /// <summary>
    /// Enabling the Animator lets it play; nothing in this class disables it again.
    /// </summary>
    public void ExecuteRankUpIconAnimation()
    {
        if (_rankAnimator != null)
        {
            _rankAnimator.enabled = true;
        }
    }

    #endregion

    #region Methods / Level Reward

    /// <summary>
    /// Below max level, it redraws the badge and text and then refills the bar from 0 to the
    /// current reputation against the next level's requirement, after _animationDelay. If the next
    /// level has no entry in the level map, nothing happens.
    /// </summary>
    public void ForceRefreshAppareanceFromStartNextRank()
    {
        if (ProfileManager.Instance.PlayerIsAtMaxLevel())
        {
            _levelSlider.value = 0;
            if (_secondaryLevelSlider != null)
            {
                _secondaryLevelSlider.value = 0;
            }
            if (_negativeSlider != null)
            {
                _negativeSlider.value = 0;
            }
            SetCurrentPlayerLevelAndRank();
            UpdateProgressText();
        }
        else
        {
            PlayerLevelEntriesData _playerLevelData;
            if (DataManager.Instance.PlayerLevelDataMap.TryGetValue(_currentPlayerRankAndLevel.Level + 1, out _playerLevelData))
            {
                SetCurrentPlayerLevelAndRank();
                LeanTween.value(this.gameObject, (float value) => UpdateCurrentLevelProgress(value, _playerLevelData), 0f, (float)ProfileManager.Instance.GetReputation(), _animationLenght).setDelay(_animationDelay);
            }
        }
    }

    /// <summary>
    /// Max level gives full bars. An unchanged snapshot gives a plain redraw. Any other case runs
    /// an animated progression, where newAmount is the reputation change and delayPreScreen delays
    /// the tween.
    /// </summary>
    public void RefreshAppareance(int newAmount = 0, float delayPreScreen = 0)
    {
        _lastRequestDisplayedRankUp = false;

        if (ProfileManager.Instance.PlayerIsAtMaxLevel())
        {
            _levelSlider.value = 1;
            if (_secondaryLevelSlider != null)
            {
                _secondaryLevelSlider.value = 1;
            }
            if (_negativeSlider != null)
            {
                _negativeSlider.value = 0;
            }
            SetCurrentPlayerLevelAndRank();
            UpdateProgressText();
        }
        else
        {
            // The same profile object and the same reputation mean there is no change to animate.
            if (_currentPlayerRankAndLevel == ProfileManager.Instance.LocalProfileData.PlayerRankAndLevel &&
                _currentReputation == ProfileManager.Instance.GetReputation())
            {
                SetCurrentPlayerLevelAndRank();
            }
            else
            {
                AnimatedPlayerProgression(newAmount, delayPreScreen);
            }
        }
    }

    /// <summary>
    /// Stops the LeanTween tweens running on this gameObject; the Invoke that hides
    /// _smallRankAnimator is not cancelled.
    /// </summary>
    public void CancelAnimation()
    {
        LeanTween.cancel(this.gameObject);
    }

    /// <summary>
    /// Picks one of three animations against the next level's reputation requirement, and draws
    /// nothing if that level has no entry. Example with a requirement of 200 and a cached
    /// reputation of 150: newAmount -40 tweens 150 to 110, newAmount 30 gives 180 and tweens toward
    /// the profile's reputation, and newAmount 60 reaches 210 and takes the level-up branch.
    /// </summary>
    private void AnimatedPlayerProgression(int newAmount, float delayPreScreen = 0)
    {
        PlayerLevelEntriesData _playerLevelData;
        if (DataManager.Instance.PlayerLevelDataMap.TryGetValue(_currentPlayerRankAndLevel.Level + 1, out _playerLevelData))
        {
            if (newAmount < 0)
            {
                GameLog.Log("Level Decrease. Animating from: " + _currentReputation + " TO " + _currentReputation + newAmount);
	            if (_negativeSlider != null)
	            {
		            _negativeSlider.gameObject.SetActive(true);
		            _negativeSlider.value = ((float)_currentReputation) / ((float)_playerLevelData.Levelreputationrequirement);
		            _levelSlider.value = ((float)_currentReputation) / ((float)_playerLevelData.Levelreputationrequirement);
	            }

				// The target is clamped at 0, so a cached 20 with newAmount -50 tweens to 0 rather
				// than -30.
				LeanTween.value(this.gameObject, (float value) => UpdateCurrentLevelProgress(value, _playerLevelData), (float)_currentReputation, (float)Mathf.Max(_currentReputation + newAmount,0), _animationLenght).setDelay(delayPreScreen);
            }
            else if (_currentReputation + newAmount < _playerLevelData.Levelreputationrequirement)
            {
                GameLog.Log("Level Up");
                if (_secondaryLevelSlider != null)
                {
                    _secondaryLevelSlider.gameObject.SetActive(true);
                    _secondaryLevelSlider.value = ((float)_currentReputation) / ((float)_playerLevelData.Levelreputationrequirement);
                    _levelSlider.value = ((float)_currentReputation) / ((float)_playerLevelData.Levelreputationrequirement);
                }

                // The tween ends at the profile's current reputation, not at the cached value plus
                // newAmount; on completion it redraws the badge and text.
                LeanTween.value(this.gameObject, (float value) => UpdateCurrentLevelProgress(value, _playerLevelData), (float)_currentReputation, ((float)ProfileManager.Instance.GetReputation()), _animationLenght).setDelay(delayPreScreen)
                    .setOnComplete(() =>
                    {
                        SetCurrentPlayerLevelAndRank();
                    });

                // SMALL ICON RECOLOR ANIMATION
                if (_smallRankAnimator != null)
                {
                    _smallRankAnimator.SetActive(true);
                    // Invoke finds the method by name, so renaming DelayedRankAnimatorDeactivator
                    // breaks this call.
                    Invoke("DelayedRankAnimatorDeactivator", _smallAnimationLenght);
                }
                // END OF SMALL ICON RECOLOR ANIMATION
            }
            else
            {
				_lastRequestDisplayedRankUp = true;
                // Rewards for the new level are granted before the fill animation starts.
                Singleton<MissionManager>.Instance.giveLevelUpRewards(_playerLevelData.Level);
                if (_secondaryLevelSlider != null)
                {
                    _secondaryLevelSlider.value = ((float)_currentReputation) / ((float)_playerLevelData.Levelreputationrequirement);
                    _levelSlider.value = ((float)_currentReputation) / ((float)_playerLevelData.Levelreputationrequirement);
                }
                bool rankedUp = false;
                // A rank-up counts if any rank above the current one needs a level no higher than
                // the next level. For example, at level 9 and rank 2, a rank 3 that requires level
                // 10 sets rankedUp.
                foreach (var item in DataManager.Instance.PlayerRankDataMap)
                {
                    if (_currentPlayerRankAndLevel.Level + 1 >= item.Value.Ranklevelrequirement && item.Key > _currentPlayerRankAndLevel.Rank)
                    {
                        rankedUp = true;
                        break;
                    }
                }

                // Fills the bar to exactly the requirement. On completion it requests the popup
                // and redraws. Then, if the level after the cached one has an entry, it empties
                // the bar and fills it from 0 to the current reputation against that level's
                // requirement.
                LeanTween.value(this.gameObject, (float value) => UpdateCurrentLevelProgress(value, _playerLevelData), (float)_currentReputation, ((float)_playerLevelData.Levelreputationrequirement), _animationLenght).setDelay(delayPreScreen)
                    .setOnComplete(() =>
                    {
                        RequestRankUpPopUp(rankedUp, _inTallyScreen);

                        SetCurrentPlayerLevelAndRank();
                        PlayerLevelEntriesData _playerNextLevelData;
                        if (DataManager.Instance.PlayerLevelDataMap.TryGetValue(_currentPlayerRankAndLevel.Level + 1, out _playerNextLevelData))
                        {
                            _levelSlider.value = 0f;

                            LeanTween.value(this.gameObject, (float value) => UpdateCurrentLevelProgress(value, _playerNextLevelData), 0f, (float)ProfileManager.Instance.GetReputation(), _animationLenght).setDelay(_animationDelay);
                        }
                    });

                // SMALL ICON RECOLOR ANIMATION
                if (_smallRankAnimator != null)
                {
                    _smallRankAnimator.SetActive(true);
                    Invoke("DelayedRankAnimatorDeactivator", _smallAnimationLenght);
                }
                // END OF SMALL ICON RECOLOR ANIMATION
            }
        }
    }

    private void DelayedRankAnimatorDeactivator()
    {
        _smallRankAnimator.SetActive(false);
    }

    #endregion

    #region Method / PopUp

    /// <summary>
    /// Builds the model from the cached level-and-rank object and the cached reputation. With no
    /// delay, the popup is shown only while the Operation Scene is last on screen; otherwise the
    /// model is held, and a later request replaces a held one. With a delay, the coroutine shows it
    /// without this scene check.
    /// </summary>
    public void RequestRankUpPopUp(bool rankedUP, bool fromTallyScreen, float delayPreScreen = 0f)
    {
        if (delayPreScreen > 0f)
        {
            StartCoroutine(DelayedPopUp(rankedUP, fromTallyScreen, delayPreScreen));
        }
        else
        {
            var newModel = new RankPopUpModel();
            newModel.CurrentPlayerRankAndLevel = this._currentPlayerRankAndLevel;
            newModel.CurrentReputation = this._currentReputation;
            newModel.HasRankUp = rankedUP;
            newModel.FromTallyScreen = fromTallyScreen;

            if (SceneTransitionManager.Instance.GetLastSceneIndexOnScreen() == SceneIndexEnum.OperationScene)
            {
                PopUpManager.Instance.ShowPopUp(newModel);
            }
            else
            {
                _queuedRankUpModel = newModel;
            }
        }
    }

    /// <summary>
    /// Shows the held popup once and clears it; returns true only if one was waiting.
    /// </summary>
    public bool checkForQueuedRankUpPopUp()
    {
        if (_queuedRankUpModel != null)
        {
            PopUpManager.Instance.ShowPopUp(_queuedRankUpModel);
            _queuedRankUpModel = null;
            return true;
        }
        return false;
    }

    #endregion

    #region Method / Coroutine
    System.Collections.IEnumerator DelayedPopUp(bool rankedUP, bool fromTallyScreen, float delayPreScreen = 0f)
    {
        yield return new WaitForSeconds(delayPreScreen);

        var popUpModel = new RankPopUpModel();
        popUpModel.CurrentPlayerRankAndLevel = this._currentPlayerRankAndLevel;
        popUpModel.CurrentReputation = this._currentReputation;
        popUpModel.HasRankUp = rankedUP;
        popUpModel.FromTallyScreen = fromTallyScreen;

        PopUpManager.Instance.ShowPopUp(popUpModel);
    }

    #endregion

    #region Methods / Set Level and Rank

    /// <summary>
    /// rankModifier shifts only the rank used for the badge lookup; the level text and bars use the
    /// cached level. A missing rank entry logs an error, but everything else still updates. Below
    /// max level, progress is the profile's reputation over the next level's requirement, so 150 of
    /// 200 gives 0.75.
    /// </summary>
    public void SetCurrentPlayerLevelAndRank(int rankModifier = 0)
    {
        PlayerRankEntriesData _playerRankData;
        if (DataManager.Instance.PlayerRankDataMap.TryGetValue(_currentPlayerRankAndLevel.Rank + rankModifier, out _playerRankData))
        {
            if (_useBigLogo)
            {
                GameLog.Log("Loading rank asset: " + _playerRankData.Rankassetpath + " , Current Rank: " + _currentPlayerRankAndLevel.Rank + " - Modifier: " + rankModifier);
                _loader.LoadAssetIntoImage(_rankImage, _playerRankData.Rankbigassetpath);
            }
            else
            {
                GameLog.Log("Loading rank asset: " + _playerRankData.Rankassetpath + " , Current Rank: " + _currentPlayerRankAndLevel.Rank + " - Modifier: " + rankModifier);
                _loader.LoadAssetIntoImage(_rankImage, _playerRankData.Rankassetpath);
            }
        }
        else
        {
            GameLog.LogError("There is no rank logo assigned for Rank " + _currentPlayerRankAndLevel.Rank + "!");
        }

        _levelText.text = Constants.GetCultureLocalizedAmount(_currentPlayerRankAndLevel.Level);

        if (!ProfileManager.Instance.PlayerIsAtMaxLevel())
        {
            PlayerLevelEntriesData _playerLevelData;
            if (DataManager.Instance.PlayerLevelDataMap.TryGetValue(_currentPlayerRankAndLevel.Level + 1, out _playerLevelData))
            {
                float levelProgress = ((float)ProfileManager.Instance.GetReputation()) / ((float)_playerLevelData.Levelreputationrequirement);
                // This check uses activeSelf, while UpdateCurrentLevelProgress uses
                // activeInHierarchy.
                if (_secondaryLevelSlider == null || !_secondaryLevelSlider.gameObject.activeSelf)
                {
                    _levelSlider.value = levelProgress;
                }
                else
                {
                    _secondaryLevelSlider.value = levelProgress;
                }
                UpdateProgressText(_playerLevelData);
            }
        }
        else
        {
            _levelSlider.value = 1;
            if (_secondaryLevelSlider != null)
            {
                _secondaryLevelSlider.value = 1;
            }
            if (_negativeSlider != null)
            {
                _negativeSlider.value = 0;
            }
            UpdateProgressText();
        }

    }

    /// <summary>
    /// With level data it writes reputation over requirement, such as 150/200; at max level without
    /// data it writes the localized max-level label.
    /// </summary>
    private void UpdateProgressText(PlayerLevelEntriesData _playerLevelData = null)
    {
        if (_innerLevelText != null)
        {
            if (!ProfileManager.Instance.PlayerIsAtMaxLevel() || _playerLevelData != null)
            {
                _innerLevelText.text = ProfileManager.Instance.GetReputation() + "/" + _playerLevelData.Levelreputationrequirement;
            }
            else
            {
                _innerLevelText.text = I2.Loc.ScriptLocalization.Get(_maxLevelLabel);
            }
        }
    }

    /// <summary>
    /// Tween callback that receives the interpolated reputation, so 175 against a requirement of
    /// 200 gives 0.875 on whichever slider is active.
    /// </summary>
    private void UpdateCurrentLevelProgress(float currentReputation, PlayerLevelEntriesData _playerLevelData)
    {
        float levelProgress = currentReputation / _playerLevelData.Levelreputationrequirement;
        if (_secondaryLevelSlider == null || !_secondaryLevelSlider.gameObject.activeInHierarchy)
        {
            _levelSlider.value = levelProgress;
        }
        else if (_secondaryLevelSlider != null && _secondaryLevelSlider.gameObject.activeInHierarchy)
        {
            _secondaryLevelSlider.value = levelProgress;
        }
        UpdateProgressText(_playerLevelData);
    }

    #endregion

}
