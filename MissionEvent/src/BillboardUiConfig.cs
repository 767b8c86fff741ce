/*
 * Shows either an active billboard or a cooldown panel, depending on the profile's video-ad
 * availability and cooldown. After Init stores the scene controller, the display is refreshed
 * right away and then once per second by a coroutine that loops while the component runs. A click
 * opens a reward-video popup tied to that controller.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class BillboardUiConfig : MonoBehaviour
{
	[SerializeField] private GameObject _activeBillboardUiGroup;
	[SerializeField] private GameObject _inColdownBillboardUiGroup;
	[SerializeField] private Text _adColdownText;
	[TermsPopup, SerializeField] private string _noAdAvailable;

	private long _coldownStartTime;
	private bool _isInColdown = false;
    private bool _canShowMoreVideoAds = false;
	private bool _isInitialized = false;
	private HospitalMainViewController _sceneController;

	/// <summary>
	/// Cached and reused by each loop pass, so no new wait object is made every second.
	/// </summary>
	private YieldInstruction _waitOneSecond = new WaitForSeconds(1f);


	public void Init(HospitalMainViewController controller)
	{
		_sceneController = controller;
        RefreshPresentation();
		StartCoroutine(UpdateTimer());
    }

	private IEnumerator UpdateTimer()
	{
		while (true)
		{
			RefreshPresentation();
			yield return _waitOneSecond;
		}
	}

	private void RefreshPresentation()
	{
		// Both values are read fresh on every pass, so the panel follows profile changes within
		// about a second.
		_canShowMoreVideoAds = Singleton<ProfileManager>.Instance.LocalProfileData.IsBillboardVideoAdAvailable();
		DateTime coldown = Singleton<ProfileManager>.Instance.LocalProfileData.GetBillboardVideoAdsCooldown();

		// The active panel needs both no cooldown (zero ticks) and ads left; failing either shows
		// the cooldown panel.
		if (coldown.Ticks == 0 && _canShowMoreVideoAds)
		{
			// Active button
			_isInColdown = false;
			_activeBillboardUiGroup.SetActive(true);
			_inColdownBillboardUiGroup.SetActive(false);
		}
		else
		{
			_activeBillboardUiGroup.SetActive(false);
			_inColdownBillboardUiGroup.SetActive(true);

			if (coldown.Ticks > 0)
			{
				// Normal Time Cooldown
				_isInColdown = true;
                // The cooldown DateTime's tick count is read as a duration.
                Constants.formatTimeAndSetText(_adColdownText, TimeSpan.FromTicks(coldown.Ticks), true);
			}
			else if(!_canShowMoreVideoAds)
			{
				// No Ads left cooldown
				_adColdownText.text = ScriptLocalization.Get(_noAdAvailable);
			}
		}
	}

	public void OnBillboardClick()
	{
		RewardVideoPopUpModel rewardVideoPopUpModel = new RewardVideoPopUpModel();
		rewardVideoPopUpModel.SceneController = _sceneController;
		Singleton<PopUpManager>.Instance.ShowPopUp(rewardVideoPopUpModel);
	}
}
