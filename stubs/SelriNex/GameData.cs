// Stand-in for the maker's SDK game data (currencies, items, bundles with prices) read from Resources/SelriNex/defaultGameData.json, and its tracking types.
using System.Collections.Generic;
using System.Linq;

namespace SelriNex.Unity.Helpers.GameData
{
    public class Currency
    {
        public int Id;
        public string Name;
    }

    public class Item
    {
        public int Id;
        public string Name;
    }

    public class BundlePrice
    {
        public int CurrencyId;
        public int Value;
    }

    public class Bundle
    {
        public int Id;
        public string Name;
        public List<BundlePrice> Prices = new List<BundlePrice>();
    }

    public class GameDataHelper
    {
        public List<Currency> Currencies = new List<Currency>();
        public List<Item> Items = new List<Item>();
        public List<Bundle> Bundles = new List<Bundle>();

        public Bundle GetBundle(int bundleId) => Bundles.FirstOrDefault(b => b.Id == bundleId);
    }

    public enum SlotCurrencyType { CurrencyType_SOFTCURRENCY, CurrencyType_CASH }
    public enum TrackingItemType { TRACKING_ITEM_CONSUMABLE }

    public class TrackingCurrency
    {
        public string name;
        public int currentBalance;
        public int delta;
        public int type;
    }

    public class TrackingItem
    {
        public string name;
        public int amount;
        public int delta;
        public int type;
    }
}
