/*
 * One entry on the unlock rewards screen. Init hides both images, sets the localized description,
 * and picks the department or operation image and title by content type. It then starts a
 * coroutine that loads the reward image through the shared loader, shows that image and
 * deactivates the whole item. PlayIntroAnimation later enables the animator and activates the item
 * again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;

public class UnlockRewardItem : MonoBehaviour
{
	[SerializeField] private Animator unlockedContentAnimator;

	[SerializeField] private Image unlockedDepartmentImg;
	[SerializeField] private Image unlockedOperationImg;

	[SerializeField] private Text unlockedContentTypeTitle;
	[SerializeField] private Text unlockedContentDescription;

	private const string c_unlockRewardTypeDept = "Department";
	private const string c_unlockRewardTypeOp = "Operation";

	private const string c_unlockRewardTypeDeptTitle = "SurgeryMenus/Menu_Unlock_Reward_Dept_Title";
	private const string c_unlockRewardTypeOpTitle = "SurgeryMenus/Menu_Unlock_Reward_Op_Title";

	public void Init(AssetLoaderAsyncOperation screenLoader, string rewardImgPath, string rewardImgBundleName, string rewardLocKey, string unlockedContentType)
	{
		unlockedDepartmentImg.gameObject.SetActive(false);
		unlockedOperationImg.gameObject.SetActive(false);

		unlockedContentDescription.text = ScriptLocalization.Get(rewardLocKey);

		Image unlockedContentImgIcon = null;

		// Only "Department" and "Operation" match. Any other type leaves the icon null and the
		// title unchanged.
		switch (unlockedContentType)
		{
			case c_unlockRewardTypeDept:
				unlockedContentImgIcon = unlockedDepartmentImg;
				unlockedContentTypeTitle.text = ScriptLocalization.Get(c_unlockRewardTypeDeptTitle);
				break;
			case c_unlockRewardTypeOp:
				unlockedContentImgIcon = unlockedOperationImg;
				unlockedContentTypeTitle.text = ScriptLocalization.Get(c_unlockRewardTypeOpTitle);
				break;
		}

		StartCoroutine(DoInitialization(screenLoader, unlockedContentImgIcon, rewardImgPath, rewardImgBundleName));
	}

	private IEnumerator DoInitialization(AssetLoaderAsyncOperation screenLoader, Image targetImg, string rewardImgPath, string rewardImgBundleName)
	{
		// The loading coroutine runs on this component and is given the screen's shared loader.
		yield return StartCoroutine(screenLoader.DoLoadAssetIntoImage(targetImg, rewardImgPath, rewardImgBundleName));

		targetImg.gameObject.SetActive(true);

		// The item stays hidden after loading until PlayIntroAnimation shows it.
		gameObject.SetActive(false);
	}

	public void PlayIntroAnimation()
	{
		unlockedContentAnimator.enabled = true;
		this.gameObject.SetActive(true);
	}
	
}
