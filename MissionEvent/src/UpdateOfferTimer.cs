/*
 * Shows the local profile's remaining offer time in a text field, refreshed every frame once init
 * has been called.
 */
using System;
using UnityEngine;

public class UpdateOfferTimer : MonoBehaviour
{
    public UnityEngine.UI.Text timeText;
    private bool _isInitialized;

    public void init()
    {
        _isInitialized = true;
    }

    private void Update()
    {
        // Before init, the text is not written.
        if (_isInitialized)
        {
            TimeSpan remainingTime = Singleton<ProfileManager>.Instance.LocalProfileData.getRemainingOfferTime();
            Constants.formatTimeAndSetText(timeText, remainingTime, true);
        }
    }
}
