/*
 * Drives one timed button element. startQte shows a ring that shrinks over _reduceCircleTime while
 * its colour and inner fill change, followed by a glow window of _clickTime in which a click
 * counts as correct. A click during the shrink, or no click before the window ends, is a failure.
 * Either outcome hides the visuals, plays a Success or Failed animation and sound, and reports
 * back to the owning QteBlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class QteButton : QteElementBase
{
	public GameObject ClickColliderObject;

	public RectTransform circle;

	public Image circleImage;

	public RectTransform innerCircle;

	public GameObject perfectCircle;

	public Image innerCircleImage;

	public RectTransform glow;

	public AudioEventsType sfx;

	public float circleMaxScale = 1.4f;

	public float circleMinScale = 0.5f;

	private Color _circlesColor;

	private Color _innerCircleColor;

	private QteButtonStates _state;

	private float _timer;

	private float _reduceCircleTime = 2f;

	private float _clickTime = 0.5f;

	private float circleScaleDelta;

	public override void init(QteBlock qteB, int difficulty)
	{
		base.init(qteB, difficulty);
		ClickColliderObject.SetActive(false);
		circle.gameObject.SetActive(false);
		innerCircle.gameObject.SetActive(false);
		glow.gameObject.SetActive(false);
		perfectCircle.SetActive(false);
		_state = QteButtonStates.Idle;
		// Difficulty 0–2 picks the reduction and click times from config; any other value keeps
		// the defaults of 2 and 0.5 seconds.
		switch (difficulty)
		{
		case 0:
			_reduceCircleTime = Singleton<DataManager>.Instance.QteConfigMap["QteCircleReductionTimeEasy"];
			_clickTime = Singleton<DataManager>.Instance.QteConfigMap["QteCircleClickTimeEasy"];
			break;
		case 1:
			_reduceCircleTime = Singleton<DataManager>.Instance.QteConfigMap["QteCircleReductionTimeMedium"];
			_clickTime = Singleton<DataManager>.Instance.QteConfigMap["QteCircleClickTimeMedium"];
			break;
		case 2:
			_reduceCircleTime = Singleton<DataManager>.Instance.QteConfigMap["QteCircleReductionTimeHard"];
			_clickTime = Singleton<DataManager>.Instance.QteConfigMap["QteCircleClickTimeHard"];
			break;
		}
	}

	public override void startQte(int qteNumber)
	{
		base.startQte(qteNumber);
		perfectCircle.SetActive(false);
		circle.gameObject.SetActive(true);
		innerCircle.gameObject.SetActive(true);
		circle.localScale = Vector3.one * circleMaxScale;
		_circlesColor = _qteBlock.circleStartColor;
		_innerCircleColor = _circlesColor;
		_innerCircleColor.a = 0f;
		innerCircleImage.color = _innerCircleColor;
		circleImage.color = _circlesColor;
		_state = QteButtonStates.ReduceCircle;
		_timer = 0f;
		ClickColliderObject.SetActive(true);
		// With the default scales of 1.4 and 0.5, the delta is 0.9.
		circleScaleDelta = circleMaxScale - circleMinScale;
	}

	public override void internalUpdate(float dt)
	{
		switch (_state)
		{
		case QteButtonStates.ReduceCircle:
		{
			_timer += dt;
			// Fraction of the shrink phase elapsed, so 1 second of a 2-second reduction gives 0.5.
			float fillPercentage = _timer / _reduceCircleTime;
			// Reaching the end switches to the click window, with a full-size glow and a reset
			// timer; the break skips the colour and scale updates.
			if (fillPercentage >= 1f)
			{
				circle.gameObject.SetActive(false);
				innerCircle.gameObject.SetActive(false);
				glow.gameObject.SetActive(true);
				glow.localScale = Vector3.one;
				_state = QteButtonStates.ClickTime;
				if (buttonAnimator != null)
				{
					buttonAnimator.SetTrigger("Alert");
				}
				_timer = 0f;
				perfectCircle.SetActive(true);
				break;
			}
			if (fillPercentage < _qteBlock.circleColorChangeThreshold)
			{
				_circlesColor = _qteBlock.circleStartColor;
			}
			else
			{
				// Blends from the start to the end colour past the threshold. With a threshold of
				// 0.66, a fill of 0.83 gives 0.17 / 0.34 = 0.5, an even mix.
				float inverse = (fillPercentage - _qteBlock.circleColorChangeThreshold) / (1f - _qteBlock.circleColorChangeThreshold);
				_circlesColor = (1f - inverse) * _qteBlock.circleStartColor + inverse * _qteBlock.circleEndColor;
			}
			_innerCircleColor = _circlesColor;
			// The inner circle becomes opaque halfway through, and a fill of 0.25 gives alpha 0.5.
			_innerCircleColor.a = Mathf.Min(fillPercentage * 2f, 1f);
			innerCircleImage.color = _innerCircleColor;
			circleImage.color = _circlesColor;
			// A fill of 0.5 with the default scales gives 1.4 − 0.45 = 0.95.
			circle.localScale = Vector3.one * (circleMaxScale - fillPercentage * circleScaleDelta);
			break;
		}
		case QteButtonStates.ClickTime:
		{
			_timer += dt;
			float clickTimePercentage = _timer / _clickTime;
			if (clickTimePercentage >= 1f)
			{
				failedClick();
			}
			else
			{
				// The glow shrinks linearly from 1 to 0 across the click window.
				glow.localScale = Vector3.one * (1f - clickTimePercentage);
			}
			break;
		}
		}
	}

	private void failedClick()
	{
		perfectCircle.SetActive(false);
		ClickColliderObject.SetActive(false);
		circle.gameObject.SetActive(false);
		innerCircle.gameObject.SetActive(false);
		glow.gameObject.SetActive(false);
		_state = QteButtonStates.End;
		if (buttonAnimator != null)
		{
			buttonAnimator.SetTrigger("End");
		}
		_timer = 0f;
		myAnimator.enabled = true;
		myAnimator.SetTrigger("Failed");
		_qteBlock.ShowBadFeedback();
		// Life damage is applied before onEndQte, so a Stopped state set there is already in place
		// when the part's end effects run.
		_qteBlock.InflictLifeDamange();
		_qteBlock.onEndQte(_qteNumber, false);
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.QteFailed);
		if (sfx != AudioEventsType.None)
		{
			Singleton<AudioManager>.Instance.PlaySFX(sfx);
		}
	}

	private void correctClick()
	{
		perfectCircle.SetActive(false);
		ClickColliderObject.SetActive(false);
		circle.gameObject.SetActive(false);
		innerCircle.gameObject.SetActive(false);
		glow.gameObject.SetActive(false);
		_state = QteButtonStates.End;
		if (buttonAnimator != null)
		{
			buttonAnimator.SetTrigger("End");
		}
		_timer = 0f;
		myAnimator.enabled = true;
		myAnimator.SetTrigger("Success");
		_qteBlock.ShowGoodFeedback();
		_qteBlock.onEndQte(_qteNumber, true);
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.QteSuccess);
		if (sfx != AudioEventsType.None)
		{
			Singleton<AudioManager>.Instance.PlaySFX(sfx);
		}
	}

	public void onClickButton()
	{
		if (_state == QteButtonStates.ClickTime)
		{
			correctClick();
		}
		else
		{
			failedClick();
		}
	}
}
