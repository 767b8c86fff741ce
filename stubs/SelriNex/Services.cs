// Stand-in for the maker's SDK internals: the data files it starts from, the wallet and inventory it keeps in the save folder, its config values, recorded events, the ad test hook, and the SDK namespaces the game imports without taking anything from them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelriNex.Unity.Helpers.GameData;
using SelriNex.Unity.Helpers.PlayerData;
using UnityEngine;

namespace SelriNex.Unity.Core
{
    internal static class SdkData
    {
        // Reads Resources/SelriNex/<name>.json; null (logged) when the file is missing.
        internal static T Load<T>(string name) where T : class
        {
            var asset = Resources.Load<TextAsset>("SelriNex/" + name);
            if (asset == null) { Debug.LogError("SDK stand-in: data file SelriNex/" + name + " missing from Resources"); return null; }
            return JsonConvert.DeserializeObject<T>(asset.text);
        }
    }
}

namespace SelriNex.Unity.Helpers.Serialization
{
    // defaultPlayerData.json: starting balances and item amounts by name; playerdata.json in the save folder: the ones the player left.
    internal class PlayerDataFile
    {
        public Dictionary<string, int> wallet = new Dictionary<string, int>();
        public Dictionary<string, int> inventory = new Dictionary<string, int>();

        static string SavedPath => Path.Combine(Application.persistentDataPath, "playerdata.json");

        internal static PlayerDataFile Saved() => File.Exists(SavedPath) ? JsonConvert.DeserializeObject<PlayerDataFile>(File.ReadAllText(SavedPath)) : null;

        internal static void Save(GameDataHelper gameData, PlayerDataHelper playerData) => File.WriteAllText(SavedPath, JsonConvert.SerializeObject(new PlayerDataFile
        {
            wallet = gameData.Currencies.ToDictionary(c => c.Name, c => playerData.GetCurrencyBalance(c.Id)),
            inventory = gameData.Items.ToDictionary(i => i.Name, i => playerData.GetItemAmount(i.Id)),
        }));

        internal static void Apply(PlayerDataFile file, GameDataHelper gameData, PlayerDataHelper playerData)
        {
            if (file == null) return;
            foreach (var pair in file.wallet)
            {
                var currency = gameData.Currencies.FirstOrDefault(c => c.Name == pair.Key);
                if (currency != null) playerData.SetStart(currency.Id, pair.Value, true);
                else Debug.LogWarning("SDK stand-in: no currency named " + pair.Key);
            }
            foreach (var pair in file.inventory)
            {
                var item = gameData.Items.FirstOrDefault(i => i.Name == pair.Key);
                if (item != null) playerData.SetStart(item.Id, pair.Value, false);
                else Debug.LogWarning("SDK stand-in: no item named " + pair.Key);
            }
        }
    }
}

namespace SelriNex.Unity.ABSystem
{
    // defaultGameConfig.json: config values by key; an object value is handed out as its JSON text.
    internal class GameConfig
    {
        readonly JObject values;
        internal GameConfig(JObject values = null) { this.values = values ?? new JObject(); }

        internal string Get(string key) =>
            key != null && values.TryGetValue(key, out var v) ? (v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None)) : null;
    }
}

namespace SelriNex.Unity.Metrics.Events
{
    public class SpilEvent
    {
        public string name;
        public Dictionary<string, object> data = new Dictionary<string, object>();
    }
}

namespace SelriNex.Unity.Base.Implementations
{
    // Test hook: ads are 'not available' until a test's own call allows one.
    public static class TestAds
    {
        static int allowed;
        static TestAds() { EngineLoop.OnReset += () => allowed = 0; }

        // The next rewarded video asked for is available and, once played, plays to its end.
        public static void AllowNextAd() => allowed++;

        internal static bool Available => allowed > 0;
        internal static bool Take() { if (allowed == 0) return false; allowed--; return true; }
    }
}

// Namespaces the game imports but takes nothing from.
namespace SelriNex.Unity.Json { internal static class NamespaceMarker { } }
namespace SelriNex.Unity.Helpers { internal static class NamespaceMarker { } }
namespace SelriNex.Unity.Helpers.CloudStorageHelpers { internal static class NamespaceMarker { } }
namespace SelriNex.Unity.Helpers.PrefabPools { internal static class NamespaceMarker { } }
namespace SelriNex.Unity.Helpers.I2Localization { internal static class NamespaceMarker { } }
namespace SelriNex.Unity.Metrics { internal static class NamespaceMarker { } }
namespace SelriNex.Unity.Analytics { internal static class NamespaceMarker { } }
namespace SelriNex.Unity.Annotations { internal static class NamespaceMarker { } }
