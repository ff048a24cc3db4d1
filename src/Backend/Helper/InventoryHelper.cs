/*
 * Builds InventoryItem objects from GameSparks virtual goods responses and converts between stat
 * ids and stat types. MapToInventoryItem and MapToStoreItem both create a new item and fill it
 * through SetItemVirtualGoodsData. Only MapToInventoryItem then applies the extra JSON item data
 * through SetItemData. The remaining helpers convert string-valued dictionaries to integers, look
 * items up in the store service's inventory, and translate stat ids to and from StatsType in both
 * directions.
 */
using System;
using System.Collections.Generic;
using Backend.Model.Inventory;
using GameSparks.Api.Responses;
using UnityEngine;

namespace Backend.Helper
{
    public static class InventoryHelper
    {

        /// <summary>
        /// Maps the virtual goods data on a Inventory item.
        /// </summary>
        /// <param name="good">Good.</param>
        /// <param name="isOwned">If set to <c>true</c> is owned.</param>
        /// <param name="amountOwned">The amount of units owned</param>
        /// <param name="itemData">A JSON object that can contain any item-specific data(not set in GS)</param>
        public static InventoryItem MapToInventoryItem(ListVirtualGoodsResponse._VirtualGood good, bool isOwned, long amountOwned, JSONObject itemData)
        {
            var item = new InventoryItem();
            // Goods data goes in first. SetItemData then adds the JSON fields and finishes with
            // RefreshEquiped.
            SetItemVirtualGoodsData(item, good, isOwned, amountOwned);
            SetItemData(item, good, itemData);
            return item;
        }

        /// <summary>
        /// Maps the virtual goods data on a Store item.
        /// </summary>
        /// <param name="good">Good.</param>
        /// <param name="isOwned">If set to <c>true</c> is owned.</param>
        /// <param name="amountOwned">The amount of units owned</param>
        public static InventoryItem MapToStoreItem(ListVirtualGoodsResponse._VirtualGood good, bool isOwned, long amountOwned)
        {
            // Store items get only the virtual goods fields, so rarity, category, stats and sort
            // stay at their defaults and RefreshEquiped is not called.
            var item = new InventoryItem();
            SetItemVirtualGoodsData(item, good, isOwned, amountOwned);
            return item;
        }

        private static void SetItemVirtualGoodsData(InventoryItem item, ListVirtualGoodsResponse._VirtualGood good, bool isOwned, long amountOwned)
        {
            item.SetShortCode(good.ShortCode);
            item.SetName(good.Name);
            item.SetDescription(good.Description);

            foreach (var goods in good.BundledGoods)
                item.AddBundledGoods(goods.ShortCode, goods.Qty.Value);

            // The four numbered currency slots map in order to Hard, Soft, Tickets and LootKeys. A
            // cost is set only for slots that have a value.
            if (good.Currency1Cost.HasValue)
                item.SetCurrencyCost(Currency.Hard, good.Currency1Cost.Value);
            if (good.Currency2Cost.HasValue)
                item.SetCurrencyCost(Currency.Soft, good.Currency2Cost.Value);
            if (good.Currency3Cost.HasValue)
                item.SetCurrencyCost(Currency.Tickets, good.Currency3Cost.Value);
            if (good.Currency4Cost.HasValue)
                item.SetCurrencyCost(Currency.LootKeys, good.Currency4Cost.Value);
            
            item.SetIOSProductId(good.IosAppStoreProductId);
            item.SetGoogleProductId(good.GooglePlayProductId);

            item.SetIsOwned(isOwned, amountOwned);
            if (good.Tags != null)
            {
                // Splits on commas and drops empty entries, so "ball,,sc" gives ["ball","sc"].
                // Entries are not trimmed, so " ball" will not match a case below.
                var tags = new List<string>(good.Tags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                item.SetTags(tags);

                // Every tag is checked, so with "suit,ball" SetType runs twice and Ball is the
                // last type set. Currency tags and unknown tags leave the type untouched.
                foreach (var tag in tags)
                {
                    switch (tag) {
                        case "suit" : item.SetType(InventoryItem.ItemTypes.Suit); break;
                        case "ball" : item.SetType(InventoryItem.ItemTypes.Ball); break;
                        case "trail" : item.SetType(InventoryItem.ItemTypes.Trail); break;
                        case "emote" : item.SetType(InventoryItem.ItemTypes.Emote); break;
                        case "hc" :
                        case "tickets" :
                        case "loot" :
                        case "sc" : break;
                    }
                }
            }
            else
            {
                Debug.LogWarning("ITEM DATABASE: " + good.ShortCode + " doesn't have any tags set up");
            }
        }

        private static void SetItemData(InventoryItem item, ListVirtualGoodsResponse._VirtualGood good, JSONObject itemData)
        {
            // Without data the method returns early, so the optional fields are skipped and
            // RefreshEquiped is not called.
            if (itemData == null)
            {
                Debug.LogWarning("ITEM DATABASE: " + good.ShortCode + " doesn't have any item data");
                return;
            }
            
            // Rarity, rewardItem and category are read without a HasField check. The later fields
            // are assigned only when present and otherwise keep their current values.
            item.SetRarity(itemData.GetField("rarity").str);
            item.rewardItem = itemData.GetField("rewardItem").b;
            item.category = itemData.GetField("category").str;

            if (itemData.HasField("storeItem"))
            {
                item.storeItem = itemData.GetField("storeItem").b;
            }

            if (itemData.HasField("purchasable"))
            {
                item.purchasable = itemData.GetField("purchasable").b;
            }

            if (itemData.HasField("statsType"))
            {
                item.statsType = ConvertSkillIdToType(itemData.GetField("statsType").str); 
            }

            if (itemData.HasField("statsValue"))
            {
                // The JSON integer is narrowed with an int cast, and sort below is handled the
                // same way.
                item.statsValue = (int)itemData.GetField("statsValue").i;
            }

            if (itemData.HasField("sort"))
            {
                item.sort = (int) itemData.GetField("sort").i;
            }

            item.RefreshEquiped();
        }

        public static Dictionary<string, int> ConvertToNumberValues(Dictionary<string, string> dict)
        {
            // Keys carry over unchanged. For example, {"gold":"25"} becomes {"gold":25}. int.Parse
            // throws on any value that is not a valid integer, so one bad entry aborts the whole
            // conversion.
            Dictionary<string, int> result = new Dictionary<string, int>();
            foreach (var val in dict)
            {
                result.Add(val.Key, int.Parse(val.Value));
            }
            return result;
        }

        public static InventoryItem GetInventoryItem(string shortcode)
        {
            var inventory = Services.StoreService.inventory;

            // A linear scan over the service inventory returns the first item whose shortCode
            // matches exactly, or null when none does.
            for (int index = 0; index < inventory.Count; index++)
            {
                if (inventory[index].shortCode == shortcode)
                {
                    return inventory[index];
                }
            }
            return null;
        }

        public static Backend.Model.Inventory.InventoryItem.StatsType ConvertSkillIdToType(string id)
        {
            // Ids are matched case-sensitively, so "ChargeSpeed" falls through to None, as does
            // any unknown id or null.
            switch (id)
            {
                case "chargeSpeed":
                    return InventoryItem.StatsType.ChargeSpeed;
                case "pickupMagnet":
                    return InventoryItem.StatsType.PickupMagnet;
                case "bounceSpeed":
                    return InventoryItem.StatsType.BounceSpeed;
                case "overcharge":
                    return InventoryItem.StatsType.Overcharge;
            }

            return InventoryItem.StatsType.None;
        }

        public static string ConvertSkillTypeToId(Backend.Model.Inventory.InventoryItem.StatsType type)
        {
            // This is the inverse of ConvertSkillIdToType. None and any unlisted value give an
            // empty string, which in turn converts back to None.
            switch(type){
                case InventoryItem.StatsType.ChargeSpeed:
                    return "chargeSpeed";
                case InventoryItem.StatsType.PickupMagnet:
                    return "pickupMagnet";
                case InventoryItem.StatsType.BounceSpeed:
                    return "bounceSpeed";
                case InventoryItem.StatsType.Overcharge:
                    return "overcharge";
            }

            return String.Empty;
        }
    }
}
