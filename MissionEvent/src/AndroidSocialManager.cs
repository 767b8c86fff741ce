/// <summary>
/// Google Play social manager: activates Play Games on init, reports achievements by their Google
/// Play ids, and signs in before reopening the achievements screen.
/// </summary>
public class AndroidSocialManager : MobileSocialManager
{
	protected override string getAchievementID(AchievementEntriesData data)
	{
		return data.Googleplayid;
	}

	protected override void onInit()
	{
		base.onInit();
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	protected override void onShowAchievementsFail()
	{
		authenticate(delegate
		{
			UnityEngine.Social.Active.ShowAchievementsUI();
		}, null);
	}
}
