// Stand-in for the Google Play Games plugin: Activate makes it the Social platform; sign-in answers no, as the engine's local platform does.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : LocalSocialPlatform
    {
        public static PlayGamesPlatform Activate()
        {
            var platform = new PlayGamesPlatform();
            Social.Active = platform;
            return platform;
        }
    }
}
