/*
 * Builds and shows the screen of content unlocked by a surgery. Init hides the canvas, then
 * creates one UnlockRewardItem per reward from four parallel arrays. Each item is placed under
 * _unlockedContentContainer and loads its image through the shared loader. HasUnlockedContent
 * reports whether any item was created. ShowUnlockedRewardScreen enables the canvas and animator
 * and plays each item's intro. The continue button returns to the hospital.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnlockRewardScreenLogic : MonoBehaviour
{
	[SerializeField] private Canvas _unlockRewardCanvas;
	[SerializeField] private Animator _unlockRewardAnimator;

	[SerializeField] private Transform _unlockedContentContainer;
	[SerializeField] private GameObject _unlockedContentPrefab;
	[SerializeField] private AssetLoaderAsyncOperation loader;

	[SerializeField] private GameObject _lineParticle;
	[SerializeField] private GameObject _extraParticle;

	public Canvas UnlockRewardCanvas
	{
		get { return _unlockRewardCanvas; }
	}

	/// <summary>
	/// Filled by Init in array order. ShowRewardItems plays these items and HasUnlockedContent
	/// counts them.
	/// </summary>
	private List<UnlockRewardItem> _availableRewards = new List<UnlockRewardItem>();

	public void Init(string[] rewardImgsPath, string[] rewardImgBundleNames, string[] rewardsLocKey, string[] unlockedContentType)
	{
		ToggleCanvasMenu(false);

		// Nothing is built when the path array is null or the first content type is "None", so
		// HasUnlockedContent stays false.
		if (rewardImgsPath == null || unlockedContentType.Length > 0 && string.Equals(unlockedContentType[0], "None")) return;

		// All four arrays must have the same length. Otherwise an error is logged and no item is
		// built.
		if (rewardImgsPath.Length != rewardImgBundleNames.Length || rewardImgsPath.Length != rewardsLocKey.Length || rewardImgsPath.Length != unlockedContentType.Length)
		{
			GameLog.LogError("UnlockRewardScreen: the configuration of rewards is not the same size for all fields. rewardImgsPath = " 
				+ rewardImgsPath.Length + "rewardImgBundleNames = " + rewardImgBundleNames.Length + " rewardsLocKey = " + rewardsLocKey.Length + " unlockedContentType = " + unlockedContentType.Length);
			return;
		}

		for (int i = 0; i < rewardImgsPath.Length; i++) 
		{
			InitializeContentToUnlock(rewardImgsPath[i], rewardImgBundleNames[i], rewardsLocKey[i], unlockedContentType[i]);
		}
	}

	private void InitializeContentToUnlock(string rewardImgPath, string rewardImgBundleName, string rewardsLocKey, string unlockedContentType)
	{
		GameObject content = Instantiate(_unlockedContentPrefab);

		content.transform.SetParent(_unlockedContentContainer);
		content.transform.localPosition = new Vector3(content.transform.position.x, content.transform.position.y, content.transform.position.z);
		// The scale is reset to one after reparenting, so the container's scale does not change
		// the item's size.
		content.transform.localScale = Vector3.one;

		UnlockRewardItem unlockedContent = content.GetComponent<UnlockRewardItem>();
		unlockedContent.Init(loader, rewardImgPath, rewardImgBundleName, rewardsLocKey, unlockedContentType);

		_availableRewards.Add(unlockedContent);
	}

	public void ShowUnlockedRewardScreen()
	{
		ToggleCanvasMenu(true);

		ShowRewardItems();
	}

	public void OnContinueButton()
	{
		AudioManager _am = Singleton<AudioManager>.Instance;
		_am.StopCurrentMusic();
		_am.PlaySFX(AudioEventsType.ButtonSelectSurgery);
		HospitalMainViewController.GoToHospital();
	}

	public bool HasUnlockedContent()
	{
		return (_availableRewards.Count > 0);
	}

	/// <summary>
	/// Hiding also turns both particle objects off, but showing does not turn them back on.
	/// </summary>
	private void ToggleCanvasMenu(bool value)
	{
		_unlockRewardCanvas.enabled = value;
		_unlockRewardAnimator.enabled = value;
		if(!value)
		{
			_lineParticle.SetActive(false);
			_extraParticle.SetActive(false);
		}
	}

	public void ShowRewardItems()
	{
		for (int i = 0; i < _availableRewards.Count; i++)
		{
			_availableRewards[i].PlayIntroAnimation();
		}
	}

}
