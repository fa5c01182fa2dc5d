// Stand-in for the publisher's SDK store data: the item and IAP config tables (the rows that the
// game's StoreConfigData.GetDBItemData/GetDBIAPData write), read from the game's Resources as
// DB/ItemConfig.json and DB/IAPConfig.json (a JSON array of rows, or one row per line), and the
// player's inventory, kept like any StateModel in the save folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace TabTale
{
    public class ItemConfigData
    {
        public string id { get; set; }
        public string name { get; set; }
        public string iapConfigId { get; set; }
        public string category { get; set; }
    }

    public class IAPConfigData
    {
        public string id { get; set; }
        public string iapId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string store { get; set; }
        public bool consumable { get; set; }
        public bool noAdsIap { get; set; }
    }

    public class ItemConfigModel
    {
        /// <summary>The item row with this id, or null.</summary>
        public ItemConfigData GetItem(string id) { return ConfigDB.Items.FirstOrDefault(i => i.id == id); }

        /// <summary>The item rows carry no asset tags, so every item answers none.</summary>
        public IList<string> GetAssetDataTags(string id) { return new List<string>(); }
    }

    public class IAPConfigModel
    {
        /// <summary>The store IAP id for an IAP config id, or for an item id through the item's
        /// iapConfigId; null when the tables have neither.</summary>
        public string GetIAPId(string id) { return ConfigDB.IAPIdOf(id); }
    }

    internal static class ConfigDB
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        static List<ItemConfigData> s_Items;
        static List<IAPConfigData> s_IAPs;

        internal static List<ItemConfigData> Items { get { return s_Items ?? (s_Items = Read<ItemConfigData>("DB/ItemConfig")); } }

        internal static List<IAPConfigData> IAPs { get { return s_IAPs ?? (s_IAPs = Read<IAPConfigData>("DB/IAPConfig")); } }

        internal static string IAPIdOf(string id)
        {
            if (id == null) return null;
            IAPConfigData iap = IAPs.FirstOrDefault(r => r.id == id);
            if (iap == null)
            {
                ItemConfigData item = Items.FirstOrDefault(r => r.id == id);
                if (item != null) iap = IAPs.FirstOrDefault(r => r.id == item.iapConfigId);
            }
            return iap == null ? null : iap.iapId;
        }

        static List<T> Read<T>(string path)
        {
            var asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            string text = asset == null ? string.Empty : asset.text.Trim();
            var rows = new List<T>();
            if (text.StartsWith("[")) rows.AddRange(JsonSerializer.Deserialize<List<T>>(text, s_Options));
            else
                foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                    rows.Add(JsonSerializer.Deserialize<T>(line, s_Options));
            if (rows.Count == 0) Debug.LogWarning("Store config: no rows in Resources/" + path + ".json");
            return rows;
        }
    }

    /// <summary>The quantities of the items the player owns, saved on every change.</summary>
    public class InventoryStateModel : StateModel<InventoryStateModel.Data>
    {
        public class Data
        {
            public Dictionary<string, int> quantities = new Dictionary<string, int>();
        }

        public bool HasItem(string itemId)
        {
            int quantity;
            return itemId != null && _data.quantities.TryGetValue(itemId, out quantity) && quantity > 0;
        }

        public void SetQuantity(string itemId, int quantity)
        {
            _data.quantities[itemId] = quantity;
            Save();
        }
    }
}
