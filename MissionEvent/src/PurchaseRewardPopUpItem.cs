/*
 * Shows one reward row, setting its icon and a culture-formatted amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseRewardPopUpItem : MonoBehaviour
{
	public Image rewardIcon;
	public Text rewardText;

	public void init(Sprite rewardIconImage, int value)
	{
		rewardIcon.sprite = rewardIconImage;
		rewardText.text = Constants.GetCultureLocalizedAmount(value);
	}
}
