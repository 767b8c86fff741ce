/*
 * Shows a staff boost as a whole-number percentage and hides the container when the boost is not
 * positive. An optional highlight is toggled separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaffBoostHUDHandler : MonoBehaviour
{
	[SerializeField] private Text _boostRewardValue;
	[SerializeField] private GameObject _boostRewardContainer;
	[SerializeField] private GameObject _extraBoostHighlightContainer;
	private const string c_rewardValueSuffix = "%";

	public void set(float rewardValue)
	{
		// float.Epsilon is the smallest positive float, so any positive boost is shown.
		bool boostIsGreaterThanZero = rewardValue > float.Epsilon;

		if (boostIsGreaterThanZero)
		{
			_boostRewardContainer.SetActive(true);
			// The fraction is turned into a percentage, so 0.157 becomes 15.7, rounds to 16 and is
			// shown as "16%".
			int rewardValueDisplay = Mathf.RoundToInt(rewardValue * 100);
			string rewardValueStr = rewardValueDisplay.ToString();
			_boostRewardValue.text = rewardValueStr + c_rewardValueSuffix;
		}
		else
		{
			hide();
		}
	}

	public void ShowExtraBoostHighlightContainer(bool state)
	{
		// The highlight is optional, and a missing one is ignored.
		if(_extraBoostHighlightContainer != null)
		{
			_extraBoostHighlightContainer.SetActive(state);
		}
	}

	public void hide()
	{
		_boostRewardContainer.SetActive(false);
	}
}
