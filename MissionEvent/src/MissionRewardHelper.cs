/*
 * Drives one reward slot in the mission UI: each showReward overload sets the icon and text and
 * then fires the animator's Restart trigger, and claimReward fires the Claim trigger.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class MissionRewardHelper : MonoBehaviour {

    public Image rewardIcon;
    public Text  rewardText;
    public Animator animator;
    public UnityEngine.UI.Extensions.Gradient boostGradient;


    public void showReward(Sprite rewardIconImage, int value, bool isTimeBasedReward,bool showBoostGradient)
    {
        rewardIcon.sprite = rewardIconImage;
        // A time-based value counts minutes: 90 becomes a TimeSpan of 1 hour 30 minutes before
        // formatting.
        if (isTimeBasedReward)
        {
            TimeSpan ts = new TimeSpan(0, value, 0);
            Constants.formatTimeAndSetText(rewardText, ts, false);
        }
        else
        {
            rewardText.text = Constants.GetCultureLocalizedAmount(value);
        }
        // Only this overload sets the gradient; the range overload leaves it as the last call set
        // it.
        boostGradient.enabled = showBoostGradient;

        animator.SetTrigger("Restart");
    }

    public void showReward(Sprite rewardIconImage, int minValue, int maxValue)
    {
        rewardIcon.sprite = rewardIconImage;
        // Shows a range such as "5-10", with each end localized separately.
        rewardText.text = Constants.GetCultureLocalizedAmount(minValue) + "-" + Constants.GetCultureLocalizedAmount(maxValue);

        animator.SetTrigger("Restart");
    }

    public void claimReward()
    {
        animator.SetTrigger("Claim");
    }
}
