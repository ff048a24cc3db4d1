/*
 * Describes a store or inventory item that is built in one of two ways. Either the empty
 * constructor is followed by the setters, or the JSON constructor reads the catalogue fields.
 * Costs are kept in numbered currency slots that the Currency enum maps to. The item also holds
 * ownership, and an equipped flag that RefreshEquiped recomputes against the current user's
 * customization. It builds localization keys from shortCode and category. InventoryItemData at the
 * end is a separate plain data holder.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Backend.Helper;

namespace Backend.Model.Inventory
{
    public class InventoryItem
    {
        #region Fields

		/// <summary>
		/// Tokens and SuperTokens are never produced by the string parsing in this class, which
		/// only maps Common, Rare, Epic, Legendary and Special.
		/// </summary>
		public enum ItemRarities{
			Common,
			Rare,
			Epic,
			Legendary,
			Tokens,
			SuperTokens,
			Special

		
		}

		/// <summary>
		/// Suit is the first member, so it is the value any item has when its type string matches
		/// nothing. None is never assigned here.
		/// </summary>
		public enum ItemTypes{
			Suit,
			Emote,
			Ball,
			Trail,
			None
		}
		
		public enum StatsType {
			None,
			ChargeSpeed,
			PickupMagnet,
			BounceSpeed,
			Overcharge
		}

        public string shortCode { get; protected set; }
        public string name { get; protected set; }
        public string description { get; protected set; }
        /// <summary>
        /// The Currency enum maps to slots 1 to 4 only. Slots 5 and 6 are set only to zero by the
        /// empty constructor.
        /// </summary>
        public long currency1 { get; protected set; }
        public long currency2 { get; protected set; }
        public long currency3 { get; protected set; }
        public long currency4 { get; protected set; }
        public long currency5 { get; protected set; }
        public long currency6 { get; protected set; }
        public string IOSProductId { get; protected set; }
        public string googleProductId { get; protected set; }
        public List<string> tags { get; protected set; }
        public JSONObject propertySet { get; protected set; }
        public bool disabled { get; protected set; }
        public bool ownedByUser { get; protected set; }
        public long amountOwnedByUser { get; protected set; }
        public Dictionary<string, int> bundledGoods { get; protected set; }

        public ItemRarities rarity;
        public ItemTypes type;
        
        public StatsType statsType;
        public int statsValue;
        
        public bool equiped;
        public int sort;
        public bool rewardItem;
        public bool storeItem;
        public bool purchasable;
        public string category;
        public string trailID = string.Empty;

        public string imageID;
        public bool newContent;
        
        public CustomizationData customizationData;
      
        GameObject[] player;

        #endregion
        #region Methods

        /// <summary>
        /// Only this constructor creates bundledGoods. Items built from JSON keep it null, so
        /// AddBundledGoods needs an item made here.
        /// </summary>
        public InventoryItem() {
            this.shortCode = null;
            this.name = null;
            this.description = null;
            this.currency1 = 0;
			this.currency2 = 0;
			this.currency3 = 0;
			this.currency4 = 0;
			this.currency5 = 0;
			this.currency6 = 0;
			this.IOSProductId = null;
			this.googleProductId = null;
			this.tags = null;
			this.propertySet = null;
			this.disabled = false;
			this.ownedByUser = false;
			this.amountOwnedByUser = 0;
			this.bundledGoods = new Dictionary<string, int>();
        }

        /// <summary>
        /// storeItem, purchasable, statsType and statsValue are optional and keep false,
        /// StatsType.None and 0 when absent. The other fields are read without a presence check.
        /// </summary>
        public InventoryItem( JSONObject data ) {
            this.shortCode = data.GetField( "shortCode" ).str;
            
            // An unmatched or differently cased type string leaves type at its default, Suit.
            switch( data.GetField( "type" ).str ) {
                default: break;
                case( "Suit" ): this.type = ItemTypes.Suit; break;
                case( "Ball" ): this.type = ItemTypes.Ball; break;
                case( "Emote" ): this.type = ItemTypes.Emote; break;
                case ("Trail"): this.type = ItemTypes.Trail; break;
            }

            // Matching is case-sensitive, unlike SetRarity. An unmatched string leaves the
            // default, Common.
            switch( data.GetField( "rarity" ).str ) {
                default: break;
                case( "Common" ): this.rarity = ItemRarities.Common; break;
                case( "Rare" ): this.rarity = ItemRarities.Rare; break;
                case( "Epic" ): this.rarity = ItemRarities.Epic; break;
                case( "Legendary" ): this.rarity = ItemRarities.Legendary; break;
				case( "Special" ): this.rarity = ItemRarities.Special; break;
            }


            this.rewardItem = data.GetField("rewardItem").b;
            if( data.HasField( "storeItem" ) ) {
                this.storeItem = data.GetField( "storeItem" ).b;
            }
            if( data.HasField( "purchasable" ) ) {
                this.purchasable = data.GetField( "purchasable" ).b;
            }
          
            if (data.HasField("statsType")) {
	            this.statsType = InventoryHelper.ConvertSkillIdToType(data.GetField( "statsType").str);
            }

            if (data.HasField("statsValue")) {
	            this.statsValue = (int)data.GetField( "statsValue").i;
            }

            this.category = data.GetField( "category" ).str;
            this.sort = (int)data.GetField( "sort" ).i;

        }
        
        public void SetShortCode(string shortCode) {
	        this.shortCode = shortCode;
        }

        public void SetName(string name) {
	        this.name = name;
        }

        public void SetDescription(string description) {
	        this.description = description;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same shortCode is added twice.
        /// </summary>
        public void AddBundledGoods(string shortCode, int amount) {
	        bundledGoods.Add(shortCode, amount);
        }

        /// <summary>
        /// Hard goes to slot 1, Soft to 2, Tickets to 3 and LootKeys to 4. Any other Currency value
        /// is ignored.
        /// </summary>
        public void SetCurrencyCost(Currency currency, long cost) {
	        switch (currency) {
		        case Currency.Hard:
			        this.currency1 = cost;
			        break;
		        case Currency.Soft:
			        this.currency2 = cost;
			        break;
		        case Currency.Tickets:
			        this.currency3 = cost;
			        break;
		        case Currency.LootKeys:
			        this.currency4 = cost;
			        break;
	        }
        }

        public void SetIOSProductId(string id) {
	        this.IOSProductId = id;
        }

        public void SetGoogleProductId(string id) {
	        this.googleProductId = id;
        }

        public void SetTags(List<string> tags) {
	        this.tags = tags;
        }

        public void SetPropertySet(JSONObject propertySet) {
	        this.propertySet = propertySet;
        }

        public void SetDisabled(bool disabled) {
	        this.disabled = disabled;
        }
        
        public void SetType(ItemTypes _type){
	        type = _type;
        }

        /// <summary>
        /// When owned is false the amount is forced to 0, whatever amount is passed.
        /// </summary>
        public void SetIsOwned(bool owned, long amount) {
	        if(owned) {
		        this.ownedByUser = true;
		        this.amountOwnedByUser = amount;
	        } else {
		        this.ownedByUser = false;
		        this.amountOwnedByUser = 0;
	        }
        }

        public bool IsOwnedByUser() {
	        return this.ownedByUser;
        }

        public long GetAmountOwnedByUser() {
		    return this.amountOwnedByUser;
	    }

        /// <summary>
        /// Uses the same slot mapping as SetCurrencyCost. Unmapped currencies cost 0.
        /// </summary>
        public long GetCurrencyCost(Currency currency) {
	        switch(currency) {
		        default: return 0;
		        case Currency.Hard: return currency1;
		        case Currency.Soft: return currency2;
		        case Currency.Tickets: return currency3;
		        case Currency.LootKeys: return currency4;
	        }
        }
        
        /// <summary>
        /// Picks the first slot with a positive cost, checked in the order Hard, Soft, Tickets,
        /// LootKeys. For example, currency1=0, currency2=500 and currency3=10 give Soft. None is
        /// returned when all four are 0 or less.
        /// </summary>
        public Currency GetCurrency {
	        get {
				return (currency1 > 0 ? Currency.Hard : (currency2 > 0 ? Currency.Soft : (currency3 > 0 ? Currency.Tickets : (currency4 > 0 ? Currency.LootKeys : Currency.None))));
	        }
        }
        
        /// <summary>
        /// Case-insensitive, so "RARE" gives Rare. An unknown string leaves rarity unchanged, and a
        /// null string throws on ToLower.
        /// </summary>
        public void SetRarity(string _rarity) {
	        switch (_rarity.ToLower()) {
		        default: break;
		        case "common":
			        this.rarity = ItemRarities.Common;
			        break;
		        case "rare":
			        this.rarity = ItemRarities.Rare;
			        break;
		        case "epic":
			        this.rarity = ItemRarities.Epic;
			        break;
		        case "legendary":
			        this.rarity = ItemRarities.Legendary;
			        break;
				case "special":
					this.rarity = ItemRarities.Special;
					break;
	        }
        }
        
         /// <summary>
         /// Clears the flag first, then sets it only when the user's slot for this type equals
         /// shortCode: suitId for Suit, emoteId for Emote, projectileId for Ball, trailId for
         /// Trail. Items of type None always end unequipped.
         /// </summary>
         public void RefreshEquiped() {
	        this.equiped = false;
	        UserModel user = Services.UserService.GetUser();
	        switch (this.type) {
		        case ItemTypes.Suit:
			        if(user.customization.suitId == this.shortCode)
				        this.equiped = true;
			        break;
		        default: break;
		        case ItemTypes.Emote:
			        if (user.customization.emoteId == this.shortCode)
				        this.equiped = true;
			        break;
		        case ItemTypes.Ball:
			        if (user.customization.projectileId == this.shortCode)
				        this.equiped = true;
			        break;
		        case ItemTypes.Trail:
			        if (user.customization.trailId == this.shortCode)
				        this.equiped = true;
			        break;
	        }
        }

	    /// <summary>
	    /// Without a category, the text before the first underscore of shortCode is used. For
	    /// example, "suit_red_01" splits at most into ["suit", "red_01"] and gives
	    /// "ID_ITEM_suit_NAME". An empty shortCode leaves no entries and key[0] throws.
	    /// </summary>
	    public string GetCategoryKey() {
		    if (string.IsNullOrEmpty(this.category)) {
			    string[] key = this.shortCode.Split(new char[] { '_' }, 2, StringSplitOptions.RemoveEmptyEntries);
			    return "ID_ITEM_" + key[0] + "_NAME";
		    }
		    return "ID_ITEM_" + category + "_NAME";
	    }

	    public string GetLocalizedCategory() {
		    return Localization.GetLocalizedString(GetCategoryKey());
	    }
	    
	    public string GetNameKey()
	    {
		    return "ID_ITEM_" + this.shortCode + "_NAME";
	    }

	    public string GetLocalizedName()
	    {
		    return Localization.GetLocalizedString(GetNameKey());
	    }
	    
	    public string GetLocalizedType()
	    {
		    // The enum name is upper-cased, so Emote gives "ID_ITEM_TYPE_EMOTE".
		    return Localization.GetLocalizedString("ID_ITEM_TYPE_" + this.type.ToString().ToUpper());
	    }

		#endregion
    }
}

/// <summary>
/// Lives outside the namespace. Its ItemRarities enum is separate from InventoryItem.ItemRarities,
/// and its rarity field is a string, not either enum.
/// </summary>
public class InventoryItemData {

    public enum ItemRarities {
        Common,
        Rare,
        Epic,
        Legendary,
    }

    public string rarity;
    public string itemID;
    public bool unlocked;
    public bool equiped;
    public int collectionPoints;
    public string name;
    public string description;
    public int requiredStarLevel;
    public bool starCard;
    public string suitArchetype;
    public string imageID;
    public bool newContent;
}
