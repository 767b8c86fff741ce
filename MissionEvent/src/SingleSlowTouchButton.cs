/*
 * A SingleTouchButton that drops any click arriving within 0.5 seconds of real time after the last
 * accepted click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SingleSlowTouchButton : SingleTouchButton
{
	private const float INTERNAL_TIME_BETWEEN_CLICKS = 0.5f;
	/// <summary>
	/// Static, so the throttle is shared: a click on any SingleSlowTouchButton blocks clicks on all
	/// of them for 0.5 s.
	/// </summary>
	static float lastClickTime = 0f;

	public override void OnPointerClick(PointerEventData data)
	{
		// realtimeSinceStartup ignores Time.timeScale, so the throttle still works while the game
		// is paused.
		float now = Time.realtimeSinceStartup;

		if (lastClickTime + INTERNAL_TIME_BETWEEN_CLICKS > now)
		{
			return;
		}

		lastClickTime = now;

		base.OnPointerClick(data);
	}
}
