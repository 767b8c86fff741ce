/*
 * A Unity Slider whose value setter tweens to the new value with LeanTween, except on the first
 * assignment when _animateFirstTime is off; SetValue skips the tween and assigns immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedSlider : Slider
{
	[Tooltip("Animation Easing Type")]
	[SerializeField] LeanTweenType _animTweenType;

	[Tooltip("Animation Time in Seconds")]
	[SerializeField] float _animTweenDelay;

	[SerializeField] bool _animateFirstTime;

	bool _firstTime = true;

	public override float value
	{
		set
		{
			if(_firstTime && !_animateFirstTime)
			{
				SetValue(value);
			}
			else
			{
				UpdateValueAnimated(value);
			}

			// Cleared after any assignment, so only the very first set can skip the animation.
			_firstTime = false;
		}

		get
		{
			return base.value;
		}
	}

	public void SetValue(float newValue)
	{
		base.value = newValue;
	}

	private void UpdateValueAnimated(float newValue)
	{
		if(!Application.isPlaying)
		{
			base.value = newValue;
			return;
		}

		LeanTween.value(base.value, newValue, _animTweenDelay)
			.setEase(_animTweenType)
			.setOnUpdate((float currentVal) => 
			{
				// Writing base.value rather than value keeps each tween step from re-entering the
				// overriding setter and starting another tween.
				base.value = currentVal;
			});
	}
}
