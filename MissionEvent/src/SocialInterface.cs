using System;

/// <summary>
/// What SocialManager asks of a platform's social service: sign-in and achievements.
/// </summary>
public interface SocialInterface
{
    void init();
    void authenticate(Action onSuccess = null, Action onFailed = null);
    bool isAuthenticated();
    void onAchievementDone(AchievementEntriesData data);
    void showAchievementsPopUp();
}
