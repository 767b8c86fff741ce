// Stand-in for the maker's SDK player data: wallet balances and inventory amounts, kept in the save folder (persistentDataPath/playerdata.json) on each change and loaded at start (the first start from Resources/SelriNex/defaultPlayerData.json); each change is answered with OnPlayerDataUpdated on the frame loop.
using System.Collections.Generic;
using SelriNex.Unity.Base.SDK;
using SelriNex.Unity.Helpers.GameData;
using SelriNex.Unity.Helpers.Serialization;
using UnityEngine;

namespace SelriNex.Unity.Helpers.PlayerData
{
    public static class PlayerDataUpdateReasons
    {
        public const string Collection = "Collection";
        public const string EventEnded = "Event Ended";
        public const string IAP = "IAP";
        public const string ItemBought = "Item Bought";
        public const string ItemUpgrade = "Item Upgrade";
        public const string Rush = "Rush";
    }

    public class PlayerDataHelper
    {
        readonly Dictionary<int, int> balances = new Dictionary<int, int>();
        readonly Dictionary<int, int> amounts = new Dictionary<int, int>();
        public Wallet Wallet { get; }
        public Inventory Inventory { get; }

        internal PlayerDataHelper(GameDataHelper gameData, System.Action<string, PlayerDataUpdatedData> updated)
        {
            System.Action<string, PlayerDataUpdatedData> kept = (reason, data) => { PlayerDataFile.Save(gameData, this); updated(reason, data); };
            Wallet = new Wallet(gameData, balances, kept);
            Inventory = new Inventory(gameData, amounts, kept);
        }

        internal void SetStart(int currencyOrItemId, int amount, bool isCurrency) => (isCurrency ? balances : amounts)[currencyOrItemId] = amount;

        public int GetCurrencyBalance(int currencyId) => balances.TryGetValue(currencyId, out var v) ? v : 0;
        public int GetItemAmount(int itemId) => amounts.TryGetValue(itemId, out var v) ? v : 0;
        public bool InventoryHasItem(int itemId) => GetItemAmount(itemId) > 0;
    }

    // Shared rules of the wallet and the inventory: known ids only, no negative amounts, no balance below zero.
    public abstract class PlayerDataStore
    {
        readonly Dictionary<int, int> values;
        readonly System.Action<string, PlayerDataUpdatedData> updated;
        readonly System.Func<int, string> nameOf;

        internal PlayerDataStore(Dictionary<int, int> values, System.Func<int, string> nameOf, System.Action<string, PlayerDataUpdatedData> updated)
        {
            this.values = values; this.nameOf = nameOf; this.updated = updated;
        }

        protected abstract bool IsItem { get; }

        protected void Change(int id, int amount, bool subtract, string reason)
        {
            string name = nameOf(id);
            if (name == null || amount < 0)
            {
                Debug.LogWarning("SDK player data: refused " + (subtract ? "subtracting " : "adding ") + amount + " of id " + id);
                return;
            }
            values.TryGetValue(id, out var current);
            if (subtract && current < amount)
            {
                Debug.LogWarning("SDK player data: not enough " + name + " (" + current + ") to subtract " + amount);
                return;
            }
            int delta = subtract ? -amount : amount;
            values[id] = current + delta;
            var data = new PlayerDataUpdatedData();
            if (IsItem) data.items.Add(new PlayerDataUpdatedData.UpdatedItem { name = name, delta = delta });
            updated(reason, data);
        }
    }

    public class Wallet : PlayerDataStore
    {
        internal Wallet(GameDataHelper gameData, Dictionary<int, int> balances, System.Action<string, PlayerDataUpdatedData> updated)
            : base(balances, id => gameData.Currencies.Find(c => c.Id == id)?.Name, updated) { }
        protected override bool IsItem => false;

        public void Add(int currencyId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null) => Change(currencyId, amount, false, reason);
        public void Subtract(int currencyId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null) => Change(currencyId, amount, true, reason);
    }

    public class Inventory : PlayerDataStore
    {
        internal Inventory(GameDataHelper gameData, Dictionary<int, int> amounts, System.Action<string, PlayerDataUpdatedData> updated)
            : base(amounts, id => gameData.Items.Find(i => i.Id == id)?.Name, updated) { }
        protected override bool IsItem => true;

        public void Add(int itemId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null) => Change(itemId, amount, false, reason);
        public void Subtract(int itemId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null) => Change(itemId, amount, true, reason);
    }
}
