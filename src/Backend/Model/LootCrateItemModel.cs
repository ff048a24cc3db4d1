/*
 * Describes one reward inside a loot crate: its kind, rarity, amount and shortCode. It can be
 * built from explicit values, an inventory item, an inventory category, or GameSparks data. The
 * private converters map inventory and server values onto the crate's own enums. Rarities the
 * crate model has no case for become Common, and types it cannot map become None.
 */
using GameSparks.Core;
using System;
using UnityEngine;

namespace Backend.Model
{
	public class LootCrateItemModel
	{
	    public enum ItemType
		{
            None,
            HardCurrency,
            SoftCurrency,
            EnergyTicket,
            Suit,
            Ball,
            Expression,
            Trail,
            TrainerCrewToken,
            EnergyCrewToken,
            LootCrewToken,
            BoosterCrewToken,
            VanityCrewToken,
            ItemCategory,
            LootKeys,
		};

        public int collectionPointsDiffence;
        public int collectionPointsBonus;

		public LootCrateModel.Rarity rarity { get; protected set; }
		public ItemType type { get; protected set; }
		public int amount { get; protected set; }
		public string shortCode { get; protected set; }

	    /// <summary>
	    /// Defaults are Common rarity, amount 0 and a null shortCode.
	    /// </summary>
	    public LootCrateItemModel(ItemType _type, LootCrateModel.Rarity _rarity = LootCrateModel.Rarity.Common,
	        int _amount = 0, string _shortCode = null) {
	        this.type = _type;
	        this.rarity = _rarity;
	        this.amount = _amount;
	        this.shortCode = _shortCode;
	    }

	    /// <summary>
	    /// A Special item comes out Common, and an item of type None gets ItemType.None.
	    /// </summary>
	    public LootCrateItemModel(Inventory.InventoryItem inventoryItem, int _amount) {
		    this.type = ConvertInventoryType(inventoryItem.type);
	        this.rarity = ConvertInventoryRarity(inventoryItem.rarity);
	        this.amount = _amount;
	        this.shortCode = inventoryItem.shortCode;
	    }

	    /// <summary>
	    /// A category entry always has type ItemCategory and amount 1.
	    /// </summary>
	    public LootCrateItemModel(InventoryCategory category) {
	        this.type = ItemType.ItemCategory;
	        this.rarity = ConvertInventoryRarity(category.rarity);
	        this.amount = 1;
	        this.shortCode = category.shortCode;
	    }


	    /// <summary>
	    /// A null result from GetInt for rarity or amount makes the int cast throw. A missing
	    /// shortCode becomes an empty string here, not null as in the first constructor.
	    /// </summary>
	    public LootCrateItemModel(GSData data)
		{
			SetType(data.GetString("type"));
			SetRarity( (int)data.GetInt("rarity"));
			this.amount = (int)data.GetInt("amount");
			if(data.ContainsKey("shortCode")) {
				this.shortCode = data.GetString("shortCode");
			} else {
				this.shortCode = string.Empty;
			}
		}

        /// <summary>
        /// Set the item rarity
        /// </summary>
        /// <param name="n">Rarity index</param>
        private void SetRarity(int n)
		{
			// 0 to 3 map to Common, Rare, Epic and Legendary. Any other number leaves rarity
			// unchanged.
			switch(n){
				case 0:
					this.rarity = LootCrateModel.Rarity.Common;
					break;
				case 1:
					this.rarity = LootCrateModel.Rarity.Rare;
					break;
				case 2:
					this.rarity = LootCrateModel.Rarity.Epic;
					break;
				case 3:
					this.rarity = LootCrateModel.Rarity.Legendary;
					break;
			}
		}

		private void SetType(string t)
		{
			// Case-insensitive, so "Emote" and "expression" both give Expression, and
			// "boost_token" equals "booster_token". Unknown strings leave type at None. LootKeys
			// and ItemCategory are never produced from strings, and a null string throws on
			// ToLower.
			switch (t.ToLower())
			{
				case "hard_currency":
					this.type = ItemType.HardCurrency;
					break;
				case "soft_currency":
					this.type = ItemType.SoftCurrency;
					break;
				case "energy_ticket":
					this.type = ItemType.EnergyTicket;
					break;
				case "suit":
					this.type = ItemType.Suit;
					break;
				case "ball":
					this.type = ItemType.Ball;
					break;
				case "expression":
				case "emote":
					this.type = ItemType.Expression;
					break;
				case "trail":
					this.type = ItemType.Trail;
					break;
				case "trainer_token":
					this.type = ItemType.TrainerCrewToken;
					break;
                case "energy_token":
                    this.type = ItemType.EnergyCrewToken;
                    break;
                case "loot_token":
                    this.type = ItemType.LootCrewToken;
                    break;
                case "booster_token":
                case "boost_token":
                    this.type = ItemType.BoosterCrewToken;
                    break;
                case "vanity_token":
                    this.type = ItemType.VanityCrewToken;
                    break;
                default: break;
			}
		}
		
	    private ItemType ConvertInventoryType(Inventory.InventoryItem.ItemTypes type) {
	        switch (type) {
	            case Inventory.InventoryItem.ItemTypes.Suit: return ItemType.Suit;
	            case Inventory.InventoryItem.ItemTypes.Ball: return ItemType.Ball;
	            case Inventory.InventoryItem.ItemTypes.Emote: return ItemType.Expression;
	            case Inventory.InventoryItem.ItemTypes.Trail: return ItemType.Trail;

	        }
	        return ItemType.None;
	    }

	    /// <summary>
	    /// Special and any other unmapped rarity fall back to Common.
	    /// </summary>
	    private LootCrateModel.Rarity ConvertInventoryRarity(Inventory.InventoryItem.ItemRarities rarity) {
	        switch (rarity) {
	            case Inventory.InventoryItem.ItemRarities.Common:
	                return LootCrateModel.Rarity.Common;
	            case Inventory.InventoryItem.ItemRarities.Rare:
	                return LootCrateModel.Rarity.Rare;
	            case Inventory.InventoryItem.ItemRarities.Epic:
	                return LootCrateModel.Rarity.Epic;
	            case Inventory.InventoryItem.ItemRarities.Legendary:
	                return LootCrateModel.Rarity.Legendary;
	            default: return LootCrateModel.Rarity.Common;
	        }
	    }




    }
}
