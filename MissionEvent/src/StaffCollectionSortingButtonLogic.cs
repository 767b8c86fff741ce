/*
 * Switches the button's Animator between a highlighted and a normal state on each click, tracking
 * the state in a pressed flag.
 */
using UnityEngine;

public class StaffCollectionSortingButtonLogic : MonoBehaviour 
{

	private Animator 			_anim			= null;

	private bool 				_isPressed		= false;
	
	/// <summary>
	/// Must run before any click, since it fetches the Animator the other methods use.
	/// </summary>
	public void init()
	{
		_anim 			                        = gameObject.GetComponent<Animator>();

		_anim.SetTrigger("Normal");
	}

	public void onButtonClick()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		if (!_isPressed)
		{
			_isPressed = true;

			_anim.SetTrigger("Highlighted");
		}
		else
		{
			cancelHighlightedState(true);
		}
	}

	/// <summary>
	/// Clears the pressed flag; false sends the trigger that skips the transition.
	/// </summary>
	public void cancelHighlightedState(bool useTransition)
	{
        _isPressed										= false;

		if (useTransition)
		{
			_anim.SetTrigger("Normal");
		}
		else
		{
			_anim.SetTrigger("NormalNoTransition");
		}
	}
}
