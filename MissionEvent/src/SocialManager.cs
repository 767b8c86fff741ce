using UnityEngine;
using System.Linq;

/// <summary>
/// Routes all achievement work through activeSocialManager. Init must run before login or
/// showAchievements, since neither checks it for null.
/// </summary>
public class SocialManager : Singleton<SocialManager>
{
	public static readonly string c_achRechargeID = "Ach_Recharge";
	public static readonly string c_achWoodenID = "Ach_Wooden";

	SocialInterface activeSocialManager = null;

	public void Init()
	{
		activeSocialManager = new AndroidSocialManager();
		GameLog.Log("Initializing target activeSocialManager");
		activeSocialManager.init();
	}

	public void login()
	{
		GameLog.Log("SocialManager: trying to login with shown = " + Singleton<ProfileManager>.Instance.LocalProfileData.SocialSignInShown);

		// Try to grant missing achievements
		// Don't log when there is a user already logged, but only do it once! When already shown, we dont do it because we know that getting achievements is failing :(
		if(!activeSocialManager.isAuthenticated() && !Singleton<ProfileManager>.Instance.LocalProfileData.SocialSignInShown)
		{
			// Missed achievements are granted only from this callback, so only after a sign-in
			// made here.
			activeSocialManager.authenticate(
				TryToGrantMissingAchievements, null
			);
		}
	}

	public void showAchievements()
	{
		activeSocialManager.showAchievementsPopUp();
	}

	// Send achievement
	public void OnMissionAchievement(string missionID)
	{
		GameLog.Log("<color=yellow>Trying to give achievement for mission " + missionID + "</color>");

		// Get achievement based on triggermission.
		// This could be a bit more efficient, but it should not really matter.
		AchievementEntriesData achievementData = Singleton<DataManager>.Instance.AchievementDataMap.FirstOrDefault((a) => { return a.Value.Triggermission == missionID; }).Value;
		if (achievementData != null)
		{
			OnAchievement(achievementData);
		}
		else
		{
			GameLog.LogWarning("There is no achievement for mission " + missionID);
		}
	}

	public void OnAchievement(string achievID)
	{
		// Try to get achievement data. Done here to simplify clients.
		AchievementEntriesData achievData = null;
		if(Singleton<DataManager>.Instance.AchievementDataMap.TryGetValue(achievID, out achievData))
		{
			OnAchievement(achievData);
		}
		else
		{
			GameLog.LogError("Failed to give achievement for ID " + achievID);
		}
	}

	void OnAchievement(AchievementEntriesData data)
	{
		if (activeSocialManager != null)
		{
			activeSocialManager.onAchievementDone(data);
		}
		else
		{
			GameLog.LogError("Unable to trigger achievement done. activeSocialManager is null");
		}
	}

	//------------------------------------------------------------
	// Handling missed achievements from old versions
	void TryToGrantMissingAchievements()
	{
		GameLog.Log("Trying to grant old mission achievements");

		// Go through all achievements
		foreach(var achievementData in Singleton<DataManager>.Instance.AchievementDataMap)
		{
			// Query if the target mission was completed
			ProfileMissionData profileMissionData = null;
			// Achievements whose trigger mission has no profile entry are skipped.
			if(!Singleton<ProfileManager>.Instance.LocalProfileData.MissionStates.TryGetValue(
				achievementData.Value.Triggermission, out profileMissionData))
			{
				continue;
			}

			// Send achievemnts for triggered missions
			if(profileMissionData.missionState == MissionStates.Killed)
			{
				OnAchievement(achievementData.Value);
			}
		}
	}
}
