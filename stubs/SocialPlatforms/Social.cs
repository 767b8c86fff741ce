// Stand-in for the engine's social platform API (Social, UnityEngine.SocialPlatforms): sign-in answers no on the frame loop; reports are recorded and answered as failed.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    // The platform in use when none other is activated: no one can sign in.
    public class LocalSocialPlatform : ISocialPlatform
    {
        sealed class User : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool, string> callback)
            {
                if (callback != null) FrameRunner.Later(() => callback(false, "Sign-in is not available"));
            }
        }

        // Achievement reports and UI requests, in order.
        public readonly List<string> Calls = new List<string>();
        public ILocalUser localUser { get; } = new User();

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Calls.Add("ReportProgress " + achievementID + " " + progress);
            if (callback != null) FrameRunner.Later(() => callback(false));
        }

        public void ShowAchievementsUI() => Calls.Add("ShowAchievementsUI");
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;
        static Social() { EngineLoop.OnReset += () => active = null; }

        public static ISocialPlatform Active
        {
            get => active ??= new LocalSocialPlatform();
            set => active = value;
        }
        public static ILocalUser localUser => Active.localUser;
    }
}
