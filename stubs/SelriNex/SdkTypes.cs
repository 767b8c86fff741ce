// Stand-in for the maker's SDK: the answer and data types its callbacks hand to the game (errors, ads, player data updates, rewards).
using System.Collections.Generic;

namespace SelriNex.Unity.Base
{
    public class SpilErrorMessage
    {
        public int id;
        public string name;
        public string message;
    }
}

namespace SelriNex.Unity.Base.SDK
{
    // VIDEO and VIDEO_FULLSCREEN are other names callers use for the rewarded video.
    public enum enumAdType { Unknown, RewardedVideo, MoreApps, VIDEO = RewardedVideo, VIDEO_FULLSCREEN = RewardedVideo }

    // Present when an ad was watched to its end and earned its reward.
    public class SpilReward
    {
    }

    public class SpilAdFinishedResponse
    {
        public string type;
        public string reason;
        public SpilReward reward;

        public enumAdType GetTypeAsEnum()
        {
            switch (type)
            {
                case "rewardVideo": return enumAdType.RewardedVideo;
                case "moreApps": return enumAdType.MoreApps;
                default: return enumAdType.Unknown;
            }
        }
    }

    public class PlayerDataUpdatedData
    {
        public class UpdatedItem
        {
            public string name;
            public int delta;
        }

        public List<UpdatedItem> items = new List<UpdatedItem>();
    }

    public class NotificationRewardData
    {
        public int reward;
        public int currencyId;
    }

    public class PushNotificationRewardResponse
    {
        public class Data { public NotificationRewardData eventData; }
        public Data data;
    }

    // One reward of a reward token; the stand-in hands out no tokens.
    public class RewardObject
    {
    }
}
