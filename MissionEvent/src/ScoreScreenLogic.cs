/*
 * Drives the end-of-surgery score screen. Init stores the BriefSceneController, runs the
 * deactivation list and hides the screen. ShowScoreScreen later fills the texts from
 * ProfileSurgeryData, starts staggered number tweens through CustomTweenerManager, shows the
 * success or failure banners and particles, and enables the screen. GlobalScoreAnimationTimer
 * keeps _inAnimation set for the length of that sequence. While it is set, the hospital button
 * jumps to the final values instead of leaving. Leaving opens either the unlock rewards screen or
 * the hospital, and reports tutorial timing for two operation ids.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ScoreScreenLogic : MonoBehaviour
{
	#region public vars
	public GameObject ScoreScreenObj { get { return scoreScreenObj; } }
	public bool CanvasActive { get { return scoreScreenCanvas.enabled; } }
	#endregion

	#region private fields
	[SerializeField]
	Animator _scoreAnimator;
	[SerializeField]
	GameObject scoreScreenObj;
	[SerializeField]
	Canvas scoreScreenCanvas;
	[SerializeField]
	GameObject playAgainButtonObj;

	[Header("Initial Values")]
	[SerializeField]
	Text hrmValue;
	[SerializeField]
	Text timeValue;
	[SerializeField]
	Text mistakesValue;
	[SerializeField]
	Text scoringValue;
	[SerializeField]
	Text reputationValue;

	[Header("Final Values")]
	[SerializeField]
	Text hrmFinalValue;
	[SerializeField]
	Text timeFinalValue;
	[SerializeField]
	Text mistakesFinalValue;
	[SerializeField]
	Text scoringFinalValue;
	[SerializeField]
	Text reputationVFXValue;

	[Header("Particle Systems")]
	// Particle Systems
	[SerializeField]
	GameObject[] _successParticleSystemParent;
	[SerializeField]
	GameObject[] _failureParticleSystemParent;

	[Header("Misc")]
	[SerializeField]
	GameObject _successBanner;
	[SerializeField]
	GameObject _failureBanner;
	[SerializeField]
	Text _playerNameText;
	[SerializeField]
	Text _currentTimeText;

	[SerializeField]
	private PlayerRankView _playerRankView;

	[SerializeField, TermsPopup]
	string _difficultyTitle;
	[SerializeField]
	Text difficultyText;

	[Header("Consumable Boosts")]
	[SerializeField]
	GameObject _consumableInsuranceObj;
	[SerializeField]
	GameObject _consumableCampaignObj;
	[SerializeField]
	Shadow _reputationBoostTextEffect;

	[SerializeField]
	private SingleTouchButton _continueButton;

	[SerializeField]
	Text _difficultyValueText;
	#endregion

	#region dependencies
	private BriefSceneController _sceneController;

	#region Audio Management
	[Header("Audio Management")]
	[SerializeField]
	private bool _playSurgeryCompletedSFX = true;
	#endregion

	#region FTUE Management
	[Header("FTUE Management")]
	[SerializeField]
	private List<ElementsToDeactivateByMainThread> _elementsToDeactivate = new List<ElementsToDeactivateByMainThread>();
	#endregion
	#endregion

	/// <summary>
	/// The time tween starts after _textInitialDelay plus _timePointsDelay. Each of the other
	/// tweens adds one _textAnimationDuration to that base before its own delay. With all defaults
	/// at 1, the time tween starts at 2 s and the others at 3 s.
	/// </summary>
	[Header("Text Animation")]
	[SerializeField]
	private float _textAnimationDuration = 1f;
	[SerializeField]
	private float _textInitialDelay = 1f;
	[SerializeField]
	private float _timePointsDelay = 1f;
	[SerializeField]
	private float _lifePointsDelay = 1f;
	[SerializeField]
	private float _errorPointsDelay = 1f;
	[SerializeField]
	private float _scoringPointsDelay = 1f;
	[SerializeField]
	private float _finalScorePointsDelay = 1f;
	[SerializeField]
	private float _reputationPointsDelay = 1f;
	[SerializeField]
	private float _finalInteractionDelay = 1f;

	/// <summary>
	/// Set from hasUnlockedContent in ShowScoreScreen. It sends the hospital button to the unlock
	/// rewards screen instead.
	/// </summary>
	private bool _mustShowUnlockedScreen;
	private ProfileSurgeryData _surgeryData;
	private bool _inAnimation;
	/// <summary>
	/// Holds MinValue until ShowScoreScreen records the time for a tutorial operation.
	/// checkForTutorialStepEvent measures elapsed time from this value.
	/// </summary>
	private System.DateTime _tutorialStepStartTime = System.DateTime.MinValue;

	public void Init(BriefSceneController sceneController)
	{
		_sceneController = sceneController;

		// Each entry's TryToDeactivate runs before the screen is hidden.
		for (int i = 0; i < _elementsToDeactivate.Count; i++)
		{
			_elementsToDeactivate[i].TryToDeactivate();
		}

		ToggleMenu(false);
	}

	void Update()
	{
		if (_currentTimeText != null)
		{
			// The clock label is rewritten every frame as local 24-hour hours and minutes.
			_currentTimeText.text = System.DateTime.Now.ToString("HH:mm");
		}
	}

	void ToggleMenu(bool enable)
	{
		scoreScreenObj.SetActive(enable);
		scoreScreenCanvas.enabled = enable;

		if (enable)
		{
			// Reads OperationWon from the controller, so Init must have run before the screen is
			// enabled.
			_scoreAnimator.SetBool("OperationFailed", !_sceneController.OperationWon);
		}
	}

	public void OnPlayAgainButton()
	{
		AudioManager _am = Singleton<AudioManager>.Instance;
		_am.StopCurrentMusic();
		_am.PlaySFX(AudioEventsType.ButtonSelectSurgery);

		StartCoroutine(Singleton<SceneTransitionManager>.Instance.ResetScene());
	}

	public void OnGoToHospital()
	{
		AudioManager _am = Singleton<AudioManager>.Instance;
		_am.PlaySFX(AudioEventsType.ButtonSelectSurgery);

		// A press during the animation only completes it. A second press is needed to leave.
		if (_inAnimation)
		{
			ExecuteAnimationSkip();
			return;
		}

		if (_mustShowUnlockedScreen)
		{
			ToggleMenu(false);
			_sceneController.ShowUnlockRewardsScreen();
		}
		else
		{
			checkForTutorialStepEvent();
			_am.StopCurrentMusic();
			HospitalMainViewController.GoToHospital();
		}

		// The analytics event is sent on both exit paths, but not when the press only skipped the
		// animation.
		Singleton<AnalyticsManager>.Instance.UiElement("SCOR_001");
	}

	public void ExecuteAnimationSkip()
	{
		if (!_inAnimation)
		{
			return;
		}
		// Forces the animator to its end and stops every tween the tweener manager runs, then
		// writes the final values directly into the labels.
		_scoreAnimator.SetTrigger("ForceEnd");
		Singleton<CustomTweenerManager>.Instance.StopAllAnimations();
		scoringFinalValue.text = Constants.GetCultureLocalizedAmount(_surgeryData.finalScore);
		reputationValue.text = Constants.GetCultureLocalizedAmount(_surgeryData.reputationFinal);
		timeFinalValue.text = Constants.GetCultureLocalizedAmount(_surgeryData.timeFinalScore);
		hrmFinalValue.text = Constants.GetCultureLocalizedAmount(_surgeryData.lifePointsFinalScore);
		// On a failed surgery the mistakes and initial score labels keep the zeros written by
		// ShowScoreScreen.
		if (!_surgeryData.failed)
		{
			// Mistakes are shown negated, so a mistakesFinalScore of 150 appears as -150.
			mistakesFinalValue.text = Constants.GetCultureLocalizedAmount(-_surgeryData.mistakesFinalScore);
			scoringValue.text = Constants.GetCultureLocalizedAmount(_surgeryData.initialScore);
		}

		_playerRankView.CancelAnimation();

		_playerRankView.SetCurrentPlayerLevelAndRank(0);
		// The rank-up popup is requested again only when the rank view last showed a rank-up.
		if (_playerRankView._lastRequestDisplayedRankUp)
		{
			_playerRankView.RequestRankUpPopUp(true, true, 0f);
		}

		StopCoroutine("GlobalScoreAnimationTimer");
		_inAnimation = false;;
	}

	private void checkForTutorialStepEvent()
	{
		if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
		{
			// Only operation ids "MI000" and "MI003" send a tutorial step, timed from
			// _tutorialStepStartTime.
			if (_sceneController.GetOperationEntryId() == "MI000")
			{
				System.TimeSpan diffTime = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
				Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("006", "StitchScore", "005", "StitchSurgery", diffTime);
			}

			if (_sceneController.GetOperationEntryId() == "MI003")
			{
				System.TimeSpan diffTime = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
				Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("017", "PolypScore", "016", "LevelUp", diffTime);
			}
		}
	}

	public void ShowScoreScreen(ProfileSurgeryData surgeryData, bool hasUnlockedContent, bool isGrindingSurgery, bool insuranceEffect, bool campaignEffect, bool didRageQuit)
	{
		//Set the details of the scorescreen
		_surgeryData = surgeryData;

		// After a rage quit, the controller's failure music replaces whatever music was playing.
		if(didRageQuit)
		{
			Singleton<AudioManager>.Instance.StopCurrentMusic(false);
			Singleton<AudioManager>.Instance.PlayMusic(_sceneController._failedCompleteSurgeryMusic, false, true, false);
		}

		_mustShowUnlockedScreen = hasUnlockedContent;

		// The play-again button shows only for grinding surgeries.
		playAgainButtonObj.SetActive(isGrindingSurgery);

		_playerNameText.text = Singleton<ProfileManager>.Instance.LocalProfileData.PlayerName;
		hrmValue.text = surgeryData.finishLifePoints.ToString();
		// Time left is floored, so 12.9 seconds shows as "12".
		timeValue.text = Mathf.FloorToInt(surgeryData.timeLeft).ToString();
		mistakesValue.text = surgeryData.errors.ToString();

		// ---- animate texts -----
		timeFinalValue.text = "0";
		Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(timeFinalValue, surgeryData.timeFinalScore, _textAnimationDuration, _textInitialDelay + _timePointsDelay);

		hrmFinalValue.text = "0";
		Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(hrmFinalValue, surgeryData.lifePointsFinalScore, _textAnimationDuration, _textInitialDelay + _textAnimationDuration + _lifePointsDelay);

		// A failed surgery zeroes the mistakes, score and reputation labels and starts no mistakes
		// or score tweens.
		if (surgeryData.failed)
		{
			mistakesFinalValue.text = "0";
			reputationValue.text = "0";
			reputationVFXValue.text = "0";
			scoringFinalValue.text = "0";
			scoringValue.text = "0";
		}
		else
		{
			mistakesFinalValue.text = "0";
			Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(mistakesFinalValue, -surgeryData.mistakesFinalScore, _textAnimationDuration, _textInitialDelay + _textAnimationDuration + _errorPointsDelay);

			scoringValue.text = "0";
			Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(scoringValue, surgeryData.initialScore, _textAnimationDuration, _textInitialDelay + _textAnimationDuration + _scoringPointsDelay);

			scoringFinalValue.text = "0";
			Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(scoringFinalValue, surgeryData.finalScore, _textAnimationDuration, _textInitialDelay + _textAnimationDuration + _finalScorePointsDelay);

			// The effect label gets the final reputation at once, without a tween.
			reputationVFXValue.text = surgeryData.reputationFinal.ToString();
		}

		// When the campaign effect is active, the reputation label is tinted with the boost colour
		// and its shadow is enabled.
		if (Singleton<ConsumableManager>.Instance.IsCampaignEffectActive())
		{
			reputationValue.color = Singleton<ConsumableManager>.Instance.ReputationBoostTextColor;
			_reputationBoostTextEffect.enabled = true;
		}

		// The reputation tween runs in both outcomes, so even after a failure it counts up to
		// reputationFinal.
		reputationValue.text = "0";
		Singleton<CustomTweenerManager>.Instance.ExecuteNumericTextAnimation(reputationValue, surgeryData.reputationFinal, _textAnimationDuration, _textInitialDelay + _textAnimationDuration + _reputationPointsDelay);

		// ---- animate texts END -----

		difficultyText.text = ScriptLocalization.Get(_difficultyTitle) + ": " + ScriptLocalization.Get(_sceneController.DifficultyData.Difficultynamekey);

		_difficultyValueText.text = " x" + _sceneController.DifficultyData.Difficultylevel;

		// The rank view refresh waits until the end of the sequence, the same delay the timer
		// uses.
		_playerRankView.RefreshAppareance(surgeryData.reputationFinal, _textInitialDelay + _textAnimationDuration + _finalInteractionDelay);

		// With default values this keeps _inAnimation set for 1 + 1 + 1 = 3 seconds.
		StartCoroutine(GlobalScoreAnimationTimer(_textInitialDelay + _textAnimationDuration + _finalInteractionDelay));

		// The campaign indicator shows only on success. The shared parent shows if either
		// indicator does, so a failed run with only the campaign effect hides the whole group.
		bool shouldShowCampaignIndicator = campaignEffect && !surgeryData.failed;

		_consumableInsuranceObj.transform.parent.gameObject.SetActive(insuranceEffect ? true : shouldShowCampaignIndicator);
		_consumableInsuranceObj.SetActive(insuranceEffect);
		_consumableCampaignObj.SetActive(shouldShowCampaignIndicator);

		ToggleMenu(true);

		if(_playSurgeryCompletedSFX)
		{
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.SurgeryCompleted);
		}

		_successBanner.SetActive(!_surgeryData.failed);
		_failureBanner.SetActive(_surgeryData.failed);

		foreach (var objParticle in _successParticleSystemParent)
		{
			objParticle.SetActive(!_surgeryData.failed);
		}

		foreach (var objParticle in _failureParticleSystemParent)
		{
			objParticle.SetActive(_surgeryData.failed);
		}

		// Records when the screen appeared for the two tutorial operations, which
		// checkForTutorialStepEvent later uses to measure elapsed time.
		if(Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
		{
			if (_sceneController.GetOperationEntryId() == "MI000")
			{
				_tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
			}
			if (_sceneController.GetOperationEntryId() == "MI003")
			{
				_tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
			}
		}
    }

	IEnumerator GlobalScoreAnimationTimer(float delay)
	{
		// ExecuteAnimationSkip can clear this flag before the wait ends.
		_inAnimation = true;
		yield return new WaitForSeconds(delay);
		_inAnimation = false;
	}

    public PlayerRankView GetPlayerRankView()
    {
        return _playerRankView;
    }
}
