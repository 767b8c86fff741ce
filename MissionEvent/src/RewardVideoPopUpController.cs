/*
 * Offers a gacha reward for watching a rewarded video ad. Init subscribes to the ad SDK's events,
 * requests a video and then picks one of three panels. A cooldown timer shows while the saved
 * billboard cooldown is non-zero. Otherwise a "no ad" panel shows until an ad becomes available,
 * and then the watch panel replaces it. A finished rewarded video grants a random reward from a
 * fixed gacha entry, opens the gacha scene, records the finish time and closes the popup. Every
 * closing path unsubscribes from the SDK events.
 */
using SelriNex.Unity.Metrics;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SelriNex.Unity.Helpers;

public class RewardVideoPopUpModel : PopUpModel
{
    public HospitalMainViewController SceneController;

    public RewardVideoPopUpModel()
    {
        popUpIndex = PopUpSceneIndex.RewardVideoPopUp;
    }
}

public class RewardVideoPopUpController : PopUpController
{
	RewardVideoPopUpModel _rewardVideoPopUpModel;
	
	[SerializeField] 
	GameObject _viewVideoGroup;
	[SerializeField] 
	GameObject _timerGroup;
	[SerializeField] 
	GameObject _noAdAvailableGroup;
	[SerializeField] 
	Text _timerText;
	
	bool _isVideoAvailable;
	bool _isInitialized;
	bool _isInColdown;

	/// <summary>
	/// This fixed gacha entry id is the source of every video reward.
	/// </summary>
	string _gachaEntryID = "GEntry0010";

	/// <summary>
	/// Seconds to wait before asking the SDK for another video after a not-available event.
	/// </summary>
	private float _onAdRequestFailWait = 2f;
	
	/// <summary>
	/// Created once and reused for every tick of the cooldown timer.
	/// </summary>
	YieldInstruction _waitOneSecond = new WaitForSeconds(1);
	
	public override void Init(PopUpModel model)
	{
		popUpIndex = model.popUpIndex;
		_rewardVideoPopUpModel = model as RewardVideoPopUpModel;

        // Events are bound before the presentation starts, so an availability event raised by the
        // request inside BindEvents sets _isVideoAvailable.
        BindEvents();
		RefreshPresentation();
	}
	
	public override void OnAcceptButton()
	{
		// Taps during cooldown or before an ad is ready do nothing.
		if (_isInColdown || !_isVideoAvailable)
		{
			return;			
		}
		ShowRewardVideoAd();
	}

	public override void OnOutsideTap()
	{
	    UnbindEvents();
	    Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}

	/// <summary>
	/// The back key's close unbinds as well, as the outside tap does.
	/// </summary>
	public override bool OnForcedClose()
	{
	    UnbindEvents();
	    return base.OnForcedClose();
	}
	
	/// <summary>
	/// Polls every frame until OnAdAvailable sets the flag, and only then shows the watch panel.
	/// </summary>
	IEnumerator WaitForVideoAvailable()
	{
		_timerGroup.SetActive(false);
		_viewVideoGroup.SetActive(false);
		_noAdAvailableGroup.SetActive(true);
		while (!_isVideoAvailable)
		{
			yield return null;
		}
		_timerGroup.SetActive(false);
		_noAdAvailableGroup.SetActive(false);
		_viewVideoGroup.SetActive(true);
	}
	
	/// <summary>
	/// The saved cooldown is read again each second and shown as remaining time built from its
	/// ticks. When it reaches zero ticks, RefreshPresentation switches to waiting for an ad.
	/// </summary>
	IEnumerator UpdateCooldownTimer()
	{
		DateTime time = Singleton<ProfileManager>.Instance.LocalProfileData.GetBillboardVideoAdsCooldown();
		while (time.Ticks != 0)
		{
			time = Singleton<ProfileManager>.Instance.LocalProfileData.GetBillboardVideoAdsCooldown();
			_timerGroup.SetActive(true);
			_viewVideoGroup.SetActive(false);
			_noAdAvailableGroup.SetActive(false);
			Constants.formatTimeAndSetText(_timerText, TimeSpan.FromTicks(time.Ticks), true);
			yield return _waitOneSecond;
		}
		RefreshPresentation();
	}
	
	/// <summary>
	/// A zero-tick cooldown means no cooldown is running.
	/// </summary>
	void RefreshPresentation()
	{
		if (Singleton<ProfileManager>.Instance.LocalProfileData.GetBillboardVideoAdsCooldown().Ticks == 0)
		{
			_isInColdown = false;
			StartCoroutine(WaitForVideoAvailable());
		}
		else
		{
			_isInColdown = true;
			StartCoroutine(UpdateCooldownTimer());
		}
	}

	private int GiveRandomGachaReward()
	{
		StoreRecruitmentSceneModel storeModel;

		// Returns the rarity of the granted item, which AdFinished passes to analytics.
		int rarity = RecruitmentRewardFlowHandler.GiveRandomGachaReward(_gachaEntryID, _rewardVideoPopUpModel.SceneController, out storeModel);
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.GachaScene, storeModel));

		return rarity;
	}
	private void OnAdAvailable(SelriNex.Unity.Base.SDK.enumAdType adType)
    {
        GameLog.Log("Video Ad Available!");
		if (adType == SelriNex.Unity.Base.SDK.enumAdType.RewardedVideo)
		{
			_isVideoAvailable = true;
		}
    }

	private void OnAdNotAvailable(SelriNex.Unity.Base.SDK.enumAdType adType)
	{
		GameLog.LogWarning("Video Ad Not Available!");
		
		// Stopping by name cancels a retry still waiting, so repeated failures keep only one
		// pending request. This works because the coroutine is started by the same string name.
		StopCoroutine("DelayedVideoRequest");
		
		StartCoroutine("DelayedVideoRequest", _onAdRequestFailWait);

		_isVideoAvailable = false;
	}
	
	private void AdOpened()
	{
		// The loading overlay stays up until AdFinished hides it.
		Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
	    Singleton<ProfileManager>.Instance.LocalProfileData.SaveBillboardVideoAdsStart();
		_timerGroup.SetActive(false);
		_viewVideoGroup.SetActive(false);
		_noAdAvailableGroup.SetActive(true);
	}

	private void AdFinished(SelriNex.Unity.Base.SDK.SpilAdFinishedResponse response)
	{
		var videoAdIdentifier = AnalyticsManager.VideoAdIdentifier.store;
		
		var videoAdState = AnalyticsManager.VideoAdState.didClose;

		if (response.GetTypeAsEnum() == SelriNex.Unity.Base.SDK.enumAdType.RewardedVideo)
		{
			// A reward is granted only for a rewarded-video response closed with a non-null
			// reward. Any other outcome logs an error and still hides the overlay, unbinds and
			// closes the popup.
			if (response.reason.Equals("close") && response.reward != null)
			{
				videoAdState = AnalyticsManager.VideoAdState.didDisplay;
				
				int rewardEntryItemRarity = GiveRandomGachaReward();
				
				Singleton<AnalyticsManager>.Instance.GeneralVideoAd(videoAdIdentifier, videoAdState, rewardEntryItemRarity, "Hospital");
				Singleton<ProfileManager>.Instance.LocalProfileData.SaveBillboardVideoAdsFinish();

				RefreshPresentation();
			}
			else
			{
				GameLog.LogError("Video reward was null!! reason: " + response.reason);
			}
		}
		else
		{
			GameLog.LogError("Response not the correct type: " + response.reason);
		}

		Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
        UnbindEvents();
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}

	public void ShowRewardVideoAd()
	{
		// Availability and cooldown are checked by OnAcceptButton, not here.
		SelriNex.Unity.Spil.Instance.PlayVideo();
	}

	IEnumerator DelayedVideoRequest(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		SelriNex.Unity.Spil.Instance.RequestRewardVideo();
	}

    private void BindEvents()
    {
        // Without a SpilConfig no handlers are bound and no video is requested, so the popup stays
        // on its "no ad" panel.
        if (Singleton<InitializationManager>.Instance.SpilConfig != null)
        {
            SelriNex.Unity.Spil.Instance.OnAdAvailable += OnAdAvailable;
            SelriNex.Unity.Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
            SelriNex.Unity.Spil.Instance.OnAdStarted += AdOpened;
            SelriNex.Unity.Spil.Instance.OnAdFinished += AdFinished;
			SelriNex.Unity.Spil.Instance.RequestRewardVideo();
        }
        else
        {
            GameLog.LogError("[StoreAdsOfferLogic] There was an error in the initialization of the SpilConfig. Please check its initialization by searching for the phrase Spil GameConfig:.");
        }
    }

    /// <summary>
    /// Called on outside tap, forced close and ad finish, so handlers cannot fire on a closed
    /// popup.
    /// </summary>
    private void UnbindEvents()
    {
        SelriNex.Unity.Spil.Instance.OnAdAvailable -= OnAdAvailable;
        SelriNex.Unity.Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;
        SelriNex.Unity.Spil.Instance.OnAdStarted -= AdOpened;
        SelriNex.Unity.Spil.Instance.OnAdFinished -= AdFinished;
    }
}
