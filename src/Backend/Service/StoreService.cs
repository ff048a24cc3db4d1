/*
 * Builds and serves the game's item catalog from the GameSparks backend. On connect it fetches the
 * CUSTOMIZATION_ITEMS property, writes its JSON to a file and stores it in the static
 * inventoryItemData. It then lists the virtual goods and sorts them by their comma-separated tags
 * into a player inventory list and a priced store list, sorts the store list and raises the static
 * inventory-loaded event. IsReady goes false at the start and takes the last request's success
 * before onComplete runs. Purchases find the item in the store list, pay in the currency the item
 * reports, and report back through popups, a currency refresh and the static buy event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using GameSparks.Core;
using GameSparks.Api.Responses;
using Backend.Model.Inventory;

namespace Backend.Service
{
    using Models.Customization;

    public class StoreService : ServiceBase
    {
        #region Props
        //Virtual Good Keys
        public const string CURRENCY_HARD = "currency1";
        /// <summary>
        /// CURRENCY_SOFT and CURRENCY_HARD above are also the keys PurchaseCallback looks up in a
        /// purchase response's Errors.
        /// </summary>
        public const string CURRENCY_SOFT = "currency2";
        public const string CURRENCY_TICKET = "currency3";
        public const string CURRENCY_LOOT_KEY = "currency4";

        public delegate void InventoryLoaded();
        /// <summary>
        /// Static, so subscribers hear each load whichever StoreService instance mapped the goods;
        /// it is raised at the end of MapVirtualGoods.
        /// </summary>
        public static event InventoryLoaded inventoryLoadedEvent;

        public delegate void BuyVirtualGoodsEvent(BuyVirtualGoodResponse response);
        /// <summary>
        /// Raised from PurchaseCallback after each purchase request that succeeds, even when the
        /// response carries errors.
        /// </summary>
        public static event BuyVirtualGoodsEvent buyVirtualGoodsEvent;

        /// <summary>
        /// Goods the player can see in customization: only suit, ball, trail and emote goods that
        /// have an entry in the item data, owned or not.
        /// </summary>
        public List<InventoryItem> inventory       = new List<InventoryItem>();
        /// <summary>
        /// Everything offered for sale, sorted by SortStoreItems; purchases and the static
        /// GetBoughtItem lookups search this list by shortCode.
        /// </summary>
        public List<InventoryItem> storeInventory  = new List<InventoryItem>();

        /// <summary>
        /// Parsed CUSTOMIZATION_ITEMS property, shared by all instances; it stays null until
        /// SetItemData runs, and GetInventoryItemData and GetCategoryData need it set.
        /// </summary>
        public static JSONObject inventoryItemData;
        
        //Cached callbacks
        private static UnityEngine.Events.UnityAction storeContentViewedCallback = null;
        private static UnityEngine.Events.UnityAction customizationContentViewedCallback = null;

        #endregion

        #region Events

        /// <summary>
        /// Raises inventoryLoadedEvent only when someone is subscribed, because invoking a null
        /// delegate would throw.
        /// </summary>
        public static void InventoryLoadedEvent()
        {
            if (inventoryLoadedEvent != null)
            {
                Debug.Log("Sending InventoryLoadedEvent");
                inventoryLoadedEvent();
            }
        }

        public static void InvokeBuyVirtualGoodsEvent(BuyVirtualGoodResponse response)
        {
            if (buyVirtualGoodsEvent != null)
            {
                buyVirtualGoodsEvent(response);
            }
        }

        #endregion

        #region Callbacks
        /// <summary>
        /// Connecting starts the catalog load chain; onComplete is passed through and is called
        /// once, with the final readiness.
        /// </summary>
        public override void OnConnect(System.Action<bool> onComplete)
        {
            LoadCatalog(onComplete);
        }

        public override void OnDisconnect()
        {
            base.OnDisconnect();
        }


        #endregion

        #region Catalog

        /// <summary>
        /// The item data must be stored before LoadInventory runs, because mapping customization
        /// goods calls GetInventoryItemData on it. If the property request fails, the goods are
        /// never listed and onComplete gets false.
        /// </summary>
        private void LoadCatalog(Action<bool> onComplete)
        {
            IsReady = false;

            ResetInventory();
            
            ServiceHelper.SendPropertyRequest("CUSTOMIZATION_ITEMS",
                (bool success, GetPropertyResponse response) =>
                {
                    if (success)
                    {
                        FileService.WriteTextFile(Backend.Util.Default.itemsFile, response.Property.JSON);
                        SetItemData(response.Property.JSON);
                        LoadInventory(onComplete);
                    }
                    else
                    {
                        IsReady = success;
                        if (onComplete != null)
                        {
                            onComplete(IsReady);
                        }
                    }
                });
        }

        private void LoadInventory(Action<bool> onComplete)
        {
            ServiceHelper.VirtualGoodsRequest((bool success, ListVirtualGoodsResponse response) =>
                {
                    if (success)
                    {
                        // A failed listing leaves both lists as ResetInventory left them in
                        // LoadCatalog: empty.
                        MapVirtualGoods(response.VirtualGoods);
                    }

                    IsReady = success;

                    if (onComplete != null)
                    {
                        onComplete(IsReady);
                    }
                });
        }

        /// <summary>
        /// Clear also empties the old lists, so a caller still holding a reference to them sees
        /// them emptied before fresh lists replace the fields.
        /// </summary>
        public void ResetInventory()
        {
            inventory.Clear();
            inventory = new List<InventoryItem>();

            storeInventory.Clear();
            storeInventory = new List<InventoryItem>();
        }

        #endregion

        #region Item Data

        public static void SetItemData(string jsonString)
        {
            inventoryItemData = new JSONObject(jsonString);
        }

        /// <summary>
        /// Grabs the GameSparks Virtual Goods object from the Item Database (this
        /// is so we can grab strings and other values that we don't want in
        /// our codebase)
        /// </summary>
        public static JSONObject GetInventoryItemData(string shortCode)
        {
            // Linear scan of the items array for an exact shortCode match. The first match wins,
            // and null means the good has no item data, which MapVirtualGoods logs as a warning
            // and skips.
            JSONObject items = inventoryItemData.GetField("items");
            int count        = items.Count;
            for (int i = 0; i < count; i++)
            {
                JSONObject currentItem = items[i];
                if (currentItem.GetField("shortCode").str == shortCode)
                {
                    return currentItem;
                }
            }
            return null;
        }

        public InventoryItem GetInventoryItem(string shortCode)
        {
            // Returns the first inventory entry with this shortCode, or null, and logs either
            // outcome.
            if (inventory != null && inventory.Count > 0)
            {
                for(int i = 0; i < inventory.Count; i++)
                {
                    InventoryItem current = inventory[i];
                    if(current.shortCode == shortCode)
                    {
                        Debug.Log("Found inventory item with shortcode: " + shortCode);
                        return current;
                    }
                }
            }

            Debug.Log("Unable to find inventory item with shortcode: " + shortCode);
            return null;
        }

        /// <summary>
        /// Get all the categories from the category database
        /// </summary>
        public static List<Backend.Model.InventoryCategory> GetCategoryData()
        {
            // Builds a new list on each call, one InventoryCategory per entry of the categories
            // array, in array order.
            JSONObject categories = inventoryItemData.GetField("categories");
            List<Backend.Model.InventoryCategory> data = new List<Backend.Model.InventoryCategory>();
            int count = categories.Count;
            for (int i = 0; i < count; i++)
            {
                JSONObject item = categories[i];
                var inventoryCategory = new Backend.Model.InventoryCategory(item);
                data.Add(inventoryCategory);
            }
            return data;
        }

        #endregion

        #region Purchasing

        public void PurchaseVirtualGoods(string shortCode, string context, bool autoRefreshCurrencies = true)
        {
            // Only goods in the store list can be bought here. A customization good with no price
            // never entered that list, so it is rejected with an error log.
            InventoryItem existingItem = Services.StoreService.storeInventory.Find((InventoryItem offer) =>
            {
                return offer.shortCode == shortCode;
            });

            if (existingItem != null)
            {
                Currency currency = existingItem.GetCurrency;
                if (currency != Currency.None)
                {
                    // The item's cost in its currency is truncated to int and sent with a quantity
                    // of 1.
                    int cost = (int)existingItem.GetCurrencyCost(currency);
                    ServiceHelper.PurchaseItem(shortCode, 1, currency, cost, context,
                        (bool success, BuyVirtualGoodResponse response) =>
                        {
                            // A failed request is dropped: no popup, no currency refresh and no
                            // buy event.
                            if (success)
                            {
                                PurchaseCallback(response, autoRefreshCurrencies);
                            }
                        });
                }
                else
                {
                    Debug.LogError("Store Service :: Could not find item " + shortCode + " Currency type");
                }
            }
            else
            {
                Debug.LogError("Store Service :: Could not find item " + shortCode + " in StoreInventory");
            }
        }

        public static BoughtItem GetBoughtItem(BuyVirtualGoodResponse response)
        {
            var shortCode = string.Empty;
            // When several items were bought, the loop leaves the last one's shortCode. With none
            // it stays empty, matches no store item and gives None.
            foreach (var boughtItem in response.BoughtItems)
            {
                shortCode = boughtItem.ShortCode;
            }

            var resultItem = Services.StoreService.storeInventory.Find((InventoryItem oFind) =>
            {
                return oFind.shortCode == shortCode;
            });

            if (resultItem != null)
            {
                return GetBoughtItemType(resultItem);
            }

            return BoughtItem.None;
        }

        /// <summary>
        /// Same lookup for a known shortCode; a missing item yields None through GetBoughtItemType.
        /// </summary>
        public static BoughtItem GetBoughtItem(string shortCode)
        {
            var resultItem = Services.StoreService.storeInventory.Find((InventoryItem oFind) =>
            {
                return oFind.shortCode == shortCode;
            });

            return GetBoughtItemType(resultItem);
        }

        /// <summary>
        /// Tags are checked in a fixed order, so an item tagged both offer and hc reports
        /// HardCurrency. Only whole tags match, and an item with null tags or none of these tags
        /// gives None.
        /// </summary>
        private static BoughtItem GetBoughtItemType(InventoryItem inventoryItem)
        {
            if (inventoryItem == null)
            {
                return BoughtItem.None;
            }
            else if (inventoryItem != null && inventoryItem.tags != null)
            {
                if (inventoryItem.tags.Contains("hc"))
                {
                    return BoughtItem.HardCurrency;
                }
                else if (inventoryItem.tags.Contains("sc_reward") || inventoryItem.tags.Contains("sc"))
                {
                    return BoughtItem.SoftCurrency;
                }
                else if (inventoryItem.tags.Contains("offer"))
                {
                    return BoughtItem.Offer;
                }
                else if (inventoryItem.tags.Contains("loot"))
                {
                    return BoughtItem.LootCrate;
                }
                else if (inventoryItem.tags.Contains("tickets_reward") || inventoryItem.tags.Contains("tickets"))
                {
                    return BoughtItem.LiveTickets;
                }
            }

            return BoughtItem.None;
        }

        /// <summary>
        /// Handles the purchase callbacks. Defaults to refreshing the user currencies after purchase.
        /// </summary>
        private void PurchaseCallback(BuyVirtualGoodResponse response, bool autoRefreshCurrencies = true)
        {
            // The hard currency error is checked first, so if both keys report INSUFFICIENT_FUNDS
            // only the gems popup is shown. Each popup's store button raises the go-to-store event
            // for the matching currency type.
            if (response.HasErrors && response.Errors.GetString(StoreService.CURRENCY_HARD) == "INSUFFICIENT_FUNDS")
            {
                PopupManager.ShowStorePopup("ID_POPUP_OUT_OF_GEMS_HEADER", "ID_POPUP_OUT_OF_GEMS_MESSAGE", "ID_POPUP_OK", null, "ID_POPUP_GO_TO_STORE",
                    () =>
                    {
                        UIEvents.InvokeGoToStoreEvent(BoughtItem.HardCurrency, null, false);
                    }, PopupManager.PopupTypes.Default);

            }
            else if (response.HasErrors && response.Errors.GetString(StoreService.CURRENCY_SOFT) == "INSUFFICIENT_FUNDS")
            {
                PopupManager.ShowStorePopup("ID_POPUP_OUT_OF_CREDITS_HEADER", "ID_POPUP_OUT_OF_CREDITS_MESSAGE", "ID_POPUP_OK", null, "ID_POPUP_GO_TO_STORE",
                    () =>
                    {
                        UIEvents.InvokeGoToStoreEvent(BoughtItem.SoftCurrency, null, false);
                    }, PopupManager.PopupTypes.Default);
            }

            // The refresh and the buy event run even after an error popup.
            if (autoRefreshCurrencies)
            {
                UserService.RefreshUserCurrencies();
            }

            InvokeBuyVirtualGoodsEvent(response);
        }

        public void ConsumeVirtualGoods(string shortCode, Action<ConsumeVirtualGoodResponse> response)
        {
            // Consumes exactly one unit and hands the raw response to the caller's callback;
            // neither inventory list is updated here.
            var request = new GameSparks.Api.Requests.ConsumeVirtualGoodRequest();
            request.SetQuantity(1L);
            request.SetShortCode(shortCode);
            request.Send(response);
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Map virtual goods from GameSparks to Unity Inventory items.
        /// Virtual Goods need the tags field filled out appropriately or they won't show in-game
        /// </summary>
        private void MapVirtualGoods(GSEnumerable<ListVirtualGoodsResponse._VirtualGood> virtualGoods)
        {
            // A null list returns without sorting, category setup or the loaded event.
            if (virtualGoods == null)
            {
                return;
            }

            ResetInventory();
            // Ownership comes from the user's shortCode-to-quantity map; a good absent from it is
            // mapped as not owned with quantity 0.
            Dictionary<string, int> userInventory = Services.UserService.User.GetInventory();
            foreach (var item in virtualGoods)
            {
                try
                {
                    //Check if the user owns the item
                    var isOwned = false;
                    var quantity = 0;
                    if (userInventory.ContainsKey(item.ShortCode))
                    {
                        isOwned = true;
                        quantity = userInventory[item.ShortCode];
                    }

                    // Goods with null tags are skipped entirely. Tags are split on commas without
                    // trimming, so a tag written after a space, such as " suit", matches no case.
                    string[] tagsArray = new string[] { };
                    if (item.Tags != null)
                    {
                        tagsArray = item.Tags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        // These counts are taken before this good's tags are handled, so the trims
                        // after the loop can drop only entries added for this good.
                        int storeCount = storeInventory.Count;
                        int inventoryCount = inventory.Count;
                        foreach (var tag in tagsArray)
                        {
                            if (tag != null)
                            {
                                // Each matching tag adds the item again; the extra copies are
                                // removed after the loop so each list keeps one entry.
                                switch (tag)
                                {
                                    case "suit":
                                    case "ball":
                                    case "trail":
                                    case "emote":
                                        {
                                            var jsonInventoryItem = GetInventoryItemData(item.ShortCode);
                                            if (jsonInventoryItem == null)
                                            {
                                                Debug.LogWarning("ITEM DATABASE: " + item.ShortCode + " doesn't have any item data");
                                            }
                                            else
                                            {
                                                // A customization good goes into the store only if
                                                // GetCurrency finds a positive cost; it enters the
                                                // inventory either way.
                                                if (GetCurrency(item) != Currency.None)
                                                {
                                                    storeInventory.Add(Backend.Helper.InventoryHelper.MapToStoreItem(item, isOwned, quantity));
                                                }
                                                inventory.Add(Backend.Helper.InventoryHelper.MapToInventoryItem(item, isOwned, quantity, jsonInventoryItem));
                                            }
                                        }
                                        break;
                                    case "hc":
                                    case "sc":
                                    case "tickets":
                                    case "loot":
                                    case "sc_reward":
                                    case "tickets_reward":
                                    case "currency":
                                        {
                                            storeInventory.Add(Backend.Helper.InventoryHelper.MapToStoreItem(item, isOwned, quantity));
                                        }
                                        break;
                                    case "offer":
                                        {
                                            storeInventory.Add(Backend.Helper.InventoryHelper.MapToStoreItem(item, isOwned, quantity));
                                        }
                                        break;
                                    case "powerup":
                                        {
                                            storeInventory.Add(Backend.Helper.InventoryHelper.MapToStoreItem(item, isOwned, quantity));
                                        }
                                        break;
                                }
                            }
                        }
                        // Example: storeCount 10 and tags "offer,hc" add two entries, so Count is
                        // 12 and RemoveRange(11, 1) keeps only the first.
                        if (storeInventory.Count > storeCount + 1)
                        {
                            storeInventory.RemoveRange(storeCount + 1, storeInventory.Count - storeCount - 1);
                        }
                        if (inventory.Count > inventoryCount + 1)
                        {
                            inventory.RemoveRange(inventoryCount + 1, inventory.Count - inventoryCount - 1);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure while mapping one good is logged with its shortCode, and the loop
                    // moves on to the next good.
                    Debug.LogError(item.ShortCode + ": " + e.Message);
                }
            }

            // Sorting and category setup run after every good is mapped, and listeners are told
            // about the load only after both.
            SortStoreItems();
            ItemCategoriesData.Init();

            //Trigger event letting listeners know that the inventory has been loaded
            InventoryLoadedEvent();
        }

        /// <summary>
        /// The sort key is the number after the first '_' in the shortCode, e.g. "gems_500" gives
        /// 500. An item whose code fails to parse falls back to its first non-zero
        /// currency cost, then to a "sort_N" tag, then to -1.
        /// </summary>
        private void SortStoreItems()
        {
            // Keys are recomputed on every comparison. The fast path parses the part after the
            // first underscore for both items. If either item has no underscore or a non-numeric
            // suffix, the catch recomputes both keys. Example: "gems_500" against "offer_starter"
            // gives 500 for the first, and for the second its currency1, currency2 or currency3
            // cost, whichever is the first non-zero.
            storeInventory.Sort(delegate(InventoryItem i1, InventoryItem i2)
            {
                // With a count of 2, "pack_10_extra" splits into "pack" and "10_extra", and that
                // suffix does not parse.
                string[] i1Split = i1.shortCode.Split(new char[] { '_' }, 2, StringSplitOptions.RemoveEmptyEntries);
                string[] i2Split = i2.shortCode.Split(new char[] { '_' }, 2, StringSplitOptions.RemoveEmptyEntries);

                int iShortCode1 = -1;
                int iShortCode2 = -1;
                try
                {
                    // On a parse failure each item is keyed on its own, so a parsable item keeps
                    // its shortCode number and the key does not depend on the pair.
                    iShortCode1 = int.Parse(i1Split[1]);
                    iShortCode2 = int.Parse(i2Split[1]);
                }
                catch (Exception)
                {
                    int parsed;
                    if (i1Split.Length > 1 && int.TryParse(i1Split[1], out parsed))
                    {
                        iShortCode1 = parsed;
                    }
                    else if (i1.currency1 != 0)
                    {
                        iShortCode1 = (int)i1.currency1;
                    }
                    else if (i1.currency2 != 0)
                    {
                        iShortCode1 = (int)i1.currency2;
                    }
                    else if (i1.currency3 != 0)
                    {
                        iShortCode1 = (int)i1.currency3;
                    }
                    else if (i1.tags.Count > 0)
                    {
                        // A sort_ tag is used only when all three costs are zero; the text left
                        // after removing "sort_" is parsed, so "sort_3" gives 3.
                        int counter = i1.tags.Count;
                        for (int i = 0; i < counter; i++)
                        {
                            if (i1.tags[i].IndexOf("sort_") != -1)
                            {
                                string value = i1.tags[i].Replace("sort_", string.Empty);
                                iShortCode1 = int.Parse(value);
                                break;
                            }
                        }
                    }

                    if (i2Split.Length > 1 && int.TryParse(i2Split[1], out parsed))
                    {
                        iShortCode2 = parsed;
                    }
                    else if (i2.currency1 != 0)
                    {
                        iShortCode2 = (int)i2.currency1;
                    }
                    else if (i2.currency2 != 0)
                    {
                        iShortCode2 = (int)i2.currency2;
                    }
                    else if (i2.currency3 != 0)
                    {
                        iShortCode2 = (int)i2.currency3;
                    }
                    else if (i2.tags.Count > 0)
                    {
                        int counter = i2.tags.Count;
                        for (int i = 0; i < counter; i++)
                        {
                            if (i2.tags[i].IndexOf("sort_") != -1)
                            {
                                string value = i2.tags[i].Replace("sort_", string.Empty);
                                iShortCode2 = int.Parse(value);
                                break;
                            }
                        }
                    }
                }
                // Items with no key keep -1 and sort ahead of all keyed items. List.Sort is not
                // stable, so items with equal keys may come out in any order.
                return iShortCode1.CompareTo(iShortCode2);
            });
        }

        #endregion

        #region Store

        public bool haveNewStoreContent
        {
            get
            {
                // True when any store item is flagged newContent; the list is read through
                // Services.StoreService.
                return Services.StoreService.storeInventory.FindAll((InventoryItem oFind) =>
                {
                    bool compareValue = true;
                    return oFind.newContent == compareValue;
                }).Count > 0;
            }
        }

        #endregion

        #region Customization
        public bool haveNewCustomizationContent
        {
            get
            {
                // True when any category in ItemCategoriesData.data has new content; that data is
                // initialised at the end of MapVirtualGoods.
                return ItemCategoriesData.data.FindAll((Model.InventoryCategory oFind) =>
                {
                    bool compareValue = true;
                    return oFind.haveNewContent == compareValue;
                }).Count > 0;
            }
        }
        #endregion

        #region Helpers

        public Currency GetCurrency(ListVirtualGoodsResponse._VirtualGood good)
        {
            // The first currency with a positive cost wins, in the order hard, soft, tickets, loot
            // keys, and null or zero costs count as no price. Example: costs of null, 50 and 10
            // give Soft.
            if (good.Currency1Cost.HasValue && good.Currency1Cost.GetValueOrDefault(0) > 0)
            {
                return Currency.Hard;
            }
            else if (good.Currency2Cost.HasValue && good.Currency2Cost.GetValueOrDefault(0) > 0)
            {
                return Currency.Soft;
            }
            else if (good.Currency3Cost.HasValue && good.Currency3Cost.GetValueOrDefault(0) > 0)
            {
                return Currency.Tickets;
            }
            else if (good.Currency4Cost.HasValue && good.Currency4Cost.GetValueOrDefault(0) > 0)
            {
                return Currency.LootKeys;
            }
            return Currency.None;
        }

#endregion

        /// <summary>
        /// None is what GetBoughtItem and GetBoughtItemType return when the item or its tags are
        /// not recognised.
        /// </summary>
        public enum BoughtItem
        {
            HardCurrency,
            SoftCurrency,
            LiveTickets,
            LootCrate,
            Offer,
            None
        }
    }
}
