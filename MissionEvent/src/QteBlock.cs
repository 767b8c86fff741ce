/*
 * Runs one quick-time-event block. init sets the difficulty, initialises each distinct element
 * once and starts a fade-in; after the fade the block either waits in Countdown for resume or goes
 * straight to Playing. In Playing, Update steps through qteParts on a timer, starting each part's
 * element and ticking every distinct element each frame. Elements report back through
 * ShowGoodFeedback, ShowBadFeedback, InflictLifeDamange and onEndQte. After the last step, fadeOut
 * darkens the screen and calls the surgery controller's onFinishQteBlock, while the paused flag
 * freezes both Update and the fade timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QteBlock : MonoBehaviour
{
	[Serializable]
	public class QtePart
	{
		public QteElementBase qte;

		public float[] timePerDifficulty;

		public Animator[] endQteAnimator;

		public string[] endQteAnimationName;

		public float endAnimationTime;

		public AudioEventsType endQteSfx;

		public string endCorrectMessage;

		public string endFailedMessage;

		public GodBoxID startGodBox;
	}

	public float startWaitTime = 2f;

	public float endWaitTime = 2f;

	public Animator[] startAnimators;

	public string[] startAnimationNames;

	public AudioEventsType startSfx;

	public string startMessage;

	public Animator[] endAnimators;

	public string[] endAnimationNames;

	public AudioEventsType endSfx;

	public string endMessage;

	public Color circleStartColor;

	public Color circleEndColor;

	public float circleColorChangeThreshold = 0.66f;

	public QtePart[] qteParts;

	/// <summary>
	/// Holds each distinct element once, so an element reused by several parts is initialised once
	/// and ticked once per frame.
	/// </summary>
	private List<QteElementBase> _uniqueQte = new List<QteElementBase>();

	[Header("Testing Area")]
	public int difficulty;

	private QteStates _state;

	private SurgeryController _surgeryController;

	private BriefSceneController _sceneController;

	private bool _isFirstQte;

	private int _currentQteStep;

	private float _timerForNextStep;

	private bool _paused;

	public QteStates State
	{
		get
		{
			return _state;
		}
	}

	public bool Paused
	{
		get
		{
			return _paused;
		}
	}

	public void init(SurgeryController sc, BriefSceneController sceneController, bool isFirstQte)
	{
		_surgeryController = sc;
		_sceneController = sceneController;
		_state = QteStates.FadeIn;
		_isFirstQte = isFirstQte;
		// The screen starts fully black and fadeIn lifts it to transparent.
		_sceneController.QteHud.setBlackOutAlpha(1f);
		_paused = false;
		StartCoroutine(fadeIn());
		int doctorCardBonusLevel = sceneController.getDifficulty();
		// Maps levels 1–6 in pairs to difficulty 0–2, so a level of 4 gives 1. Any other level
		// leaves the inspector value of difficulty, which later indexes timePerDifficulty.
		switch (doctorCardBonusLevel)
		{
		case 1:
		case 2:
			difficulty = 0;
			break;
		case 3:
		case 4:
			difficulty = 1;
			break;
		case 5:
		case 6:
			difficulty = 2;
			break;
		}
		for (int i = 0; i < qteParts.Length; i++)
		{
			if (!_uniqueQte.Contains(qteParts[i].qte))
			{
				_uniqueQte.Add(qteParts[i].qte);
				qteParts[i].qte.gameObject.SetActive(true);
				qteParts[i].qte.init(this, difficulty);
			}
		}
		// startAnimationNames is indexed in parallel with startAnimators, so it needs at least as
		// many entries.
		for (int j = 0; j < startAnimators.Length; j++)
		{
			startAnimators[j].Play(startAnimationNames[j], 0, 0f);
		}
		if (startSfx != AudioEventsType.None)
		{
			Singleton<AudioManager>.Instance.PlaySFX(startSfx);
		}
		_surgeryController.showMessage(startMessage);
	}

	public IEnumerator fadeIn()
	{
		float timer = 0f;
		float fadeTime = _sceneController.QteFadeTime;
		// With the ease-out curve, alpha at the midpoint is 1 − 0.75 = 0.25. Paused frames still
		// redraw but do not advance the timer.
		while (timer < fadeTime)
		{
			_sceneController.QteHud.setBlackOutAlpha(1f - fadeCalculation(timer, fadeTime));
			if (!_paused)
			{
				timer += Time.deltaTime;
			}
			yield return null;
		}
		// Sets the exact end value, since the loop exits on an overshoot rather than at fadeTime
		// itself.
		_sceneController.QteHud.setBlackOutAlpha(0f);
		changeToStartState();
	}

	public IEnumerator fadeOut()
	{
		yield return new WaitForSeconds(endWaitTime);
		float timer = 0f;
		float fadeTime = _sceneController.QteFadeTime;
		while (timer < fadeTime)
		{
			_sceneController.QteHud.setBlackOutAlpha(fadeCalculation(timer, fadeTime));
			if (!_paused)
			{
				timer += Time.deltaTime;
			}
			yield return null;
		}
		_sceneController.QteHud.setBlackOutAlpha(1f);
		_surgeryController.onFinishQteBlock();
	}

	/// <summary>
	/// Quadratic ease-out from 0 to 1, so t/T = 0.5 gives 1 − 0.5² = 0.75.
	/// </summary>
	private float fadeCalculation(float currentTime, float totalTime)
	{
		return 1f - Mathf.Pow(1f - currentTime / totalTime, 2f);
	}

	private void changeToStartState()
	{
		// The first block pauses in Countdown, and a later resume call starts play.
		if (_isFirstQte)
		{
			_state = QteStates.Countdown;
			_sceneController.showCountdown();
			pause();
		}
		else
		{
			startPlaying();
		}
	}

	private void startPlaying()
	{
		_state = QteStates.Playing;
		// Starts at -1 so that the first timer expiry, after startWaitTime, advances to part 0.
		_currentQteStep = -1;
		_timerForNextStep = startWaitTime;
	}

	public void onTestButtonPress()
	{
		if (_state == QteStates.Countdown || _state == QteStates.Playing)
		{
			_state = QteStates.FadeOut;
			StartCoroutine(fadeOut());
		}
	}

	private void Update()
	{
		if (_paused)
		{
			return;
		}
		if (_state == QteStates.Playing)
		{
			float dTime = Time.deltaTime;
			_timerForNextStep -= dTime;
			// Each expiry advances one part. The new timer comes from timePerDifficulty, but
			// onEndQte can replace it with endAnimationTime once that part ends. With 3 parts, the
			// steps are 0, 1 and 2, and step 3 starts the fade-out.
			if (_timerForNextStep <= 0f)
			{
				_currentQteStep++;
				if (_currentQteStep >= qteParts.Length)
				{
					_state = QteStates.FadeOut;
					StartCoroutine(fadeOut());
				}
				else
				{
					qteParts[_currentQteStep].qte.startQte(_currentQteStep);
					_timerForNextStep = qteParts[_currentQteStep].timePerDifficulty[difficulty];
					GodBoxDataData godBox;
					// If the part names a god box that exists in the data and may run, it is shown
					// and the block pauses until resume.
					if (qteParts[_currentQteStep].startGodBox != GodBoxID.None && Singleton<DataManager>.Instance.GodboxDataMap.TryGetValue(qteParts[_currentQteStep].startGodBox, out godBox) && Singleton<GodBoxManager>.Instance.CanExecuteGodBox(qteParts[_currentQteStep].startGodBox, string.Empty, godBox))
					{
						Singleton<GodBoxManager>.Instance.DisplayGodBox(godBox);
						pause();
					}
				}
			}
			// Element ticks still run on the frame a god box pauses the block, but later frames
			// skip them.
			for (int i = 0; i < _uniqueQte.Count; i++)
			{
				_uniqueQte[i].internalUpdate(dTime);
			}
		}
	}

	public void ShowGoodFeedback()
	{
		_surgeryController.QteHudLogic.ShowGoodFeedback();
	}

	public void ShowBadFeedback()
	{
		_surgeryController.QteHudLogic.ShowBadFeedback();
	}

	public void InflictLifeDamange()
	{
		// When the QTE HUD reports a forced remaining life, the main HUD's life and errors are
		// copied from it. State then moves to Stopped, which ends both stepping and element ticks
		// in Update.
		bool forceRemainingLife = _surgeryController.QteHudLogic.InflictLifeDamage();
		if (forceRemainingLife)
		{
			_surgeryController.HudLogic.LifeLabelLogic.forceCurrentLife(_surgeryController.QteHudLogic.LifeLabelLogic.getRemainingLife());
			_surgeryController.HudLogic.LifeLabelLogic.forceErrorCount(_surgeryController.QteHudLogic.LifeLabelLogic.getErrors());
			_state = QteStates.Stopped;
		}
	}

	public void onEndQte(int qteNumber, bool correctClick)
	{
		// Only the current part shortens the wait; a report from an earlier part still plays its
		// end effects.
		if (_currentQteStep == qteNumber)
		{
			_timerForNextStep = qteParts[qteNumber].endAnimationTime;
		}
		for (int i = 0; i < qteParts[qteNumber].endQteAnimator.Length; i++)
		{
			qteParts[qteNumber].endQteAnimator[i].Play(qteParts[qteNumber].endQteAnimationName[i], 0, 0f);
		}
		if (qteParts[qteNumber].endQteSfx != AudioEventsType.None)
		{
			Singleton<AudioManager>.Instance.PlaySFX(qteParts[qteNumber].endQteSfx);
		}
		_surgeryController.showMessage((!correctClick) ? qteParts[qteNumber].endFailedMessage : qteParts[qteNumber].endCorrectMessage);
		// The last part also plays the block-wide end animations, sound and message, after the
		// part's own message.
		if (qteNumber == qteParts.Length - 1)
		{
			for (int j = 0; j < endAnimators.Length; j++)
			{
				endAnimators[j].Play(endAnimationNames[j], 0, 0f);
			}
			if (endSfx != AudioEventsType.None)
			{
				Singleton<AudioManager>.Instance.PlaySFX(endSfx);
			}
			_surgeryController.showMessage(endMessage);
		}
	}

	public void pause()
	{
		_paused = true;
	}

	public void resume()
	{
		_paused = false;
		// Resuming from Countdown starts play, while resuming from a god-box pause simply
		// continues.
		if (_state == QteStates.Countdown)
		{
			startPlaying();
		}
	}
}
