/*
 * Wraps Unity's Social API for sign-in, achievement reporting and the achievements screen, and
 * logs each outcome. Subclasses supply the platform achievement id and what to do when the screen
 * is requested while signed out. init runs their onInit setup once, and a failed sign-in allows it
 * to run again.
 */
using System;
using UnityEngine;

public abstract class MobileSocialManager : SocialInterface
{
	public static bool DEBUG;

	private bool isLoggedIn;

	/// <summary>
	/// Set by init and cleared by a failed sign-in, so the next init call runs onInit again.
	/// </summary>
	private bool _firstLoading;

	public void init()
	{
		if (!_firstLoading)
		{
			_firstLoading = true;
			onInit();
		}
	}

	public void authenticate(Action onSuccess = null, Action onFailed = null)
	{
		// Records that the sign-in prompt was shown before the result is known.
		Singleton<ProfileManager>.Instance.LocalProfileData.SaveSocialSignInShown(true);
		Social.localUser.Authenticate(delegate(bool success, string msg)
		{
			if (success)
			{
				loginSucceedEvent(msg);
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				loginFailedEvent(msg);
				if (onFailed != null)
				{
					onFailed();
				}
			}
		});
	}

	private void loginSucceedEvent(string msg = "")
	{
		GameLog.Log("Mobile Social: Login Success, " + msg);
	}

	private void loginFailedEvent(string msg = null)
	{
		GameLog.LogError("Mobile Social: Login Failure, " + msg);
		_firstLoading = false;
	}

	public bool isAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	public void onAchievementDone(AchievementEntriesData data)
	{
		string achievementID = getAchievementID(data);
		GameLog.Log("Trying to report Mobile achivement: " + achievementID);
		// 100.0 means fully completed on the progress scale of Unity's Social API.
		Social.Active.ReportProgress(achievementID, 100.0, delegate(bool success)
		{
			if (success)
			{
				GameLog.Log("Report achievement: " + data.Achievementname + " Success!");
			}
			else
			{
				GameLog.LogError("Report achievement: " + data.Achievementname + " Failure!");
			}
		});
	}

	public void showAchievementsPopUp()
	{
		if (isAuthenticated())
		{
			Social.Active.ShowAchievementsUI();
		}
		else
		{
			// A signed-out user gets the subclass fallback instead of the screen.
			onShowAchievementsFail();
		}
	}

	protected abstract string getAchievementID(AchievementEntriesData data);

	protected virtual void onInit()
	{
		GameLog.Log("Trying to set up MobileSocialManager");
	}

	protected abstract void onShowAchievementsFail();
}
