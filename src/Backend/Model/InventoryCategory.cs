/*
 * Summarises one inventory category by scanning StoreService.inventory for items whose category
 * equals this shortCode. It tracks the item count and enabled flag, the owned count and unlocked
 * flag, and whether any item is equipped. Whether any item is new or purchasable is computed on
 * every read. The JSON constructor fills the counters once, so the inventory list must already be
 * loaded. Later changes to that list need the Refresh methods to be called again.
 */
using Backend.Model.Inventory;
using static Backend.Services;

namespace Backend.Model {
	public class InventoryCategory  {
        public string shortCode;
        public Backend.Model.Inventory.InventoryItem.ItemTypes itemType;
        public Backend.Model.Inventory.InventoryItem.ItemRarities rarity;
        public string imageID;
        public bool unlocked;
        public int unlockedCount;
        public int numberOfItemsInCategory;
        public bool equiped;
        public bool enabled;
        public int sort;
        
        public InventoryCategory() {
        }

        public InventoryCategory(JSONObject data) {

            shortCode = data.GetField("shortCode").str;

            switch (data.GetField("type").str) {
                default: break;
                case ("Suit"): itemType = Backend.Model.Inventory.InventoryItem.ItemTypes.Suit; break;
                case ("Ball"): itemType = Backend.Model.Inventory.InventoryItem.ItemTypes.Ball; break;
                case ("Emote"): itemType = Backend.Model.Inventory.InventoryItem.ItemTypes.Emote; break;
                case ("Trail"): itemType = Backend.Model.Inventory.InventoryItem.ItemTypes.Trail; break;
            }

            // Matching is case-sensitive, and an unmatched string leaves rarity at Common.
            switch (data.GetField("rarity").str) {
                default: break;
                case ("Common"): rarity = Backend.Model.Inventory.InventoryItem.ItemRarities.Common; break;
                case ("Rare"): rarity = Backend.Model.Inventory.InventoryItem.ItemRarities.Rare; break;
                case ("Epic"): rarity = Backend.Model.Inventory.InventoryItem.ItemRarities.Epic; break;
                case ("Legendary"): rarity = Backend.Model.Inventory.InventoryItem.ItemRarities.Legendary; break;
                case ("Special"): rarity = Backend.Model.Inventory.InventoryItem.ItemRarities.Special; break;
            }

            sort = (int)data.GetField("sort").i;
            // Both refresh calls end by calling RefreshUnlocked, so construction fills every
            // counter.
            this.RefreshEnabled();
            this.RefreshEquiped();
        }

        /// <summary>
        /// Reads each item's equiped flag as stored, so InventoryItem.RefreshEquiped must have run
        /// on the items for this to be current.
        /// </summary>
        public void RefreshEquiped() {
            var eqaipedItems = StoreService.inventory.FindAll(x => x.category == this.shortCode && x.equiped == true);
            this.equiped = eqaipedItems.Count > 0;
            this.RefreshUnlocked();
        }

        /// <summary>
        /// A category with no items is disabled and reports 0 items.
        /// </summary>
        public void RefreshEnabled() {
            var list = StoreService.inventory.FindAll(x => x.category == this.shortCode);
            this.enabled = list.Count > 0;
            this.numberOfItemsInCategory = list.Count;
            this.RefreshUnlocked();
        }

        public void RefreshUnlocked()
        {
	        var list = StoreService.inventory.FindAll(x => x.category == this.shortCode && x.ownedByUser == true);
            this.unlocked = list.Count > 0;
            this.unlockedCount = list.Count;
        }
        
        public string GetNameKey()
	    {
	        return "ID_ITEM_" + this.shortCode + "_NAME";
	    }
        
        public string GetLocalizedName()
	    {
	        return Localization.GetLocalizedString(GetNameKey());
	    }

        /// <summary>
        /// Recomputed on every access by scanning the whole inventory list.
        /// </summary>
        public bool haveNewContent {
            get {
                var list = StoreService.inventory.FindAll(x => x.category == this.shortCode && x.newContent == true);
                return list.Count > 0;
            }
        }

        public bool HavePurchasableItem {
            get
            {
	            var list = StoreService.inventory.FindAll(x => x.category == this.shortCode && x.purchasable == true);
                return list.Count > 0;
            }
        }
    }
}
