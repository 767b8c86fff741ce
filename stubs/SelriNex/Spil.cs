// Stand-in for the maker's SDK component (placed in the first scene): game data, private game state and config from data files kept in memory; wallet and inventory kept in the save folder; analytics recorded; its callbacks raised on the frame loop; ads answer 'not available' unless a test's own call (TestAds) lets one play.
using System;
using System.Collections.Generic;
using SelriNex.Unity.ABSystem;
using SelriNex.Unity.Base;
using SelriNex.Unity.Base.Implementations;
using SelriNex.Unity.Base.SDK;
using SelriNex.Unity.Core;
using SelriNex.Unity.Helpers.GameData;
using SelriNex.Unity.Helpers.PlayerData;
using SelriNex.Unity.Helpers.Serialization;
using SelriNex.Unity.Metrics.Events;
using UnityEngine;

namespace SelriNex.Unity
{
    public class Spil : MonoBehaviour
    {
        const string UserIdKey = "SelriNex.UserId";

        public static Spil Instance { get; private set; }
        public static GameDataHelper GameData { get; private set; }
        public static PlayerDataHelper PlayerData { get; private set; }

        public event Action OnPlayerDataAvailable;
        public event Action<string> OnGameStateUpdated;
        public event Action<SpilErrorMessage> OnGameStateError;
        public event Action<string, List<RewardObject>, string> OnRewardTokenReceived;
        public event Action<string, SpilErrorMessage> OnRewardTokenClaimFailed;
        public event Action<PushNotificationRewardResponse> OnReward;
        public event Action<long> OnServerTimeRequestSuccess;
        public event Action<SpilErrorMessage> OnServerTimeRequestFailed;
        public event Action<string, PlayerDataUpdatedData> OnPlayerDataUpdated;
        public event Action<string> OnIAPRequestPurchase;
        public event Action<enumAdType> OnAdAvailable;
        public event Action<enumAdType> OnAdNotAvailable;
        public event Action OnAdStarted;
        public event Action<SpilAdFinishedResponse> OnAdFinished;
        public event Action OnDailyBonusClosed;
        public event Action OnLiveEventStageClosed;

        // Analytics events sent (custom and tracked), in order.
        public readonly List<SpilEvent> Events = new List<SpilEvent>();
        // Other requests made (daily bonus, splash screen, more apps, help center, ads), in order.
        public readonly List<string> Requests = new List<string>();

        readonly List<Action> pending = new List<Action>();
        GameConfig config;
        string privateGameState;

        void Awake()
        {
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            GameData = SdkData.Load<GameDataHelper>("defaultGameData") ?? new GameDataHelper();
            PlayerData = new PlayerDataHelper(GameData, (reason, data) => Raise(() => OnPlayerDataUpdated?.Invoke(reason, data)));
            PlayerDataFile.Apply(PlayerDataFile.Saved() ?? SdkData.Load<PlayerDataFile>("defaultPlayerData"), GameData, PlayerData);
            config = new GameConfig(SdkData.Load<Newtonsoft.Json.Linq.JObject>("defaultGameConfig"));
        }

        // The player data and the private game state are ready at once: both are announced in the first frame.
        void Start()
        {
            OnPlayerDataAvailable?.Invoke();
            OnGameStateUpdated?.Invoke("private");
        }

        void Update()
        {
            var now = pending.ToArray();
            pending.Clear();
            foreach (var a in now)
                try { a(); } catch (Exception e) { EngineLoop.Report(e, this); }
        }

        void OnDestroy()
        {
            if (Instance != this) return;
            Instance = null;
            GameData = null;
            PlayerData = null;
        }

        // The answer reaches the game in the next frame.
        void Raise(Action answer) => pending.Add(answer);

        public string GetConfigValue(string key) => config.Get(key);

        public string GetSpilUserId()
        {
            if (!PlayerPrefs.HasKey(UserIdKey)) { PlayerPrefs.SetString(UserIdKey, Guid.NewGuid().ToString()); PlayerPrefs.Save(); }
            return PlayerPrefs.GetString(UserIdKey);
        }

        public void RequestServerTime()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Raise(() => OnServerTimeRequestSuccess?.Invoke(now));
        }

        public void UpdatePlayerData() => Raise(() => OnPlayerDataAvailable?.Invoke());
        public void RequestMyGameState() => Raise(() => OnGameStateUpdated?.Invoke("private"));
        public void SetPrivateGameState(string privateData) => privateGameState = privateData;
        public string GetPrivateGameState() => privateGameState;

        // No reward token is ever handed out, so every claim fails.
        public void ClaimToken(string token, string rewardType)
        {
            var error = new SpilErrorMessage { id = 1, name = "TokenClaimFailed", message = "Unknown reward token: " + token };
            Raise(() => OnRewardTokenClaimFailed?.Invoke(rewardType, error));
        }

        // Ads
        public void RequestRewardVideo(string location = null, string rewardType = null)
        {
            Requests.Add("RequestRewardVideo");
            bool available = TestAds.Available;
            Raise(() => { if (available) OnAdAvailable?.Invoke(enumAdType.RewardedVideo); else OnAdNotAvailable?.Invoke(enumAdType.RewardedVideo); });
        }

        public void SendRequestRewardVideoEvent() => RequestRewardVideo();

        public void PlayVideo()
        {
            Requests.Add("PlayVideo");
            if (!TestAds.Take()) { Raise(() => OnAdNotAvailable?.Invoke(enumAdType.RewardedVideo)); return; }
            Raise(() =>
            {
                OnAdStarted?.Invoke();
                Raise(() => OnAdFinished?.Invoke(new SpilAdFinishedResponse { type = "rewardVideo", reason = "close", reward = new SpilReward() }));
            });
        }

        public void RequestMoreApps()
        {
            Requests.Add("RequestMoreApps");
            Raise(() => OnAdNotAvailable?.Invoke(enumAdType.MoreApps));
        }

        public void PlayMoreApps() => Requests.Add("PlayMoreApps");

        // The daily bonus draws nothing and closes in the next frame.
        public void RequestDailyBonus()
        {
            Requests.Add("RequestDailyBonus");
            Raise(() => OnDailyBonusClosed?.Invoke());
        }

        public void RequestSplashScreen() => Requests.Add("RequestSplashScreen");
        public void ShowHelpCenterWebview(string url) => Requests.Add("ShowHelpCenterWebview " + url);

        // Analytics
        void Track(string name, params (string key, object value)[] data)
        {
            var e = new SpilEvent { name = name };
            foreach (var (key, value) in data) e.data[key] = value;
            Events.Add(e);
        }

        public void SendCustomEvent(string eventName, Dictionary<string, object> dict = null) =>
            Events.Add(new SpilEvent { name = eventName, data = dict != null ? new Dictionary<string, object>(dict) : new Dictionary<string, object>() });

        public void TrackMilestoneAchievedEvent(string name) => Track("milestoneAchieved", ("name", name));
        public void TrackLevelUpEvent(string level, string objectId, string skillId) => Track("levelUp", ("level", level), ("objectId", objectId), ("skillId", skillId));
        public void TrackUpgradeEvent(string upgradeId, string level, string reason, int iteration) =>
            Track("itemUpgraded", ("upgradeId", upgradeId), ("level", level), ("reason", reason), ("iteration", iteration));
        public void TrackWalletInventoryEvent(string reason, string location, List<TrackingCurrency> currencyList, List<TrackingItem> itemsList, string reasonDetails = null, string transactionId = null) =>
            Track("walletInventoryEvent", ("reason", reason), ("location", location), ("currencies", currencyList), ("items", itemsList), ("reasonDetails", reasonDetails), ("transactionId", transactionId));
        public void TrackRegisterEvent(string platform) => Track("register", ("platform", platform));
        public void TrackShareEvent(string platform) => Track("share", ("platform", platform));
        public void TrackIAPPurchasedEvent(string skuId, string transactionId, string purchaseToken) =>
            Track("iapPurchased", ("skuId", skuId), ("transactionId", transactionId), ("purchaseToken", purchaseToken));
        public void TrackIAPFailedEvent(string error, string skuId) => Track("iapFailed", ("error", error), ("skuId", skuId));
    }
}
