/*
 * Describes a loot crate as an id, a rarity and a list of item models, built either directly or
 * from server data. The data constructor maps an integer rarity code onto the enum and builds one
 * LootCrateItemModel per entry in items. ConvertRarityString maps the several string spellings of
 * a rarity onto the same enum. The properties have protected setters, so outside code changes a
 * crate only by adding items.
 */
using System.Collections.Generic;
using Backend.Helper;
using GameSparks.Core;

namespace Backend.Model
{
    public class LootCrateModel
    {
        /// <summary>
        /// Declaration order matters: SetRarity's codes 0 to 5 follow it, and Common, as value 0,
        /// is the default.
        /// </summary>
        public enum Rarity
        {
            Common,
            Rare,
            Epic,
            Legendary,
            Tokens,
            SuperTokens
        }

        public LootCrateModel(string _id, LootCrateModel.Rarity _rarity)
        {
            this.id = _id;
            this.rarity = _rarity;
            this.items = new List<LootCrateItemModel>();
        }

        /// <summary>
        /// A missing rarity counts as code 0, giving Common, and a null or empty items list leaves
        /// the crate with an empty list.
        /// </summary>
        public LootCrateModel(GSData data)
        {
            this.id = data.GetString("id");
            int tempRarity = 0;
            int? nullableRarity = data.GetInt("rarity");
            if (nullableRarity != null)
            {
                nullableRarity = data.GetInt("rarity");
                tempRarity = (int)nullableRarity;
            }
            SetRarity(tempRarity);

            this.items = new List<LootCrateItemModel>();

            List<GSData> itemList = data.GetGSDataList("items");
            if (itemList != null && itemList.Count > 0)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    AddLootCrateItem(new LootCrateItemModel(itemList[i]));
                }
            }
        }


        public string id { get; protected set; }

        public LootCrateModel.Rarity rarity { get; protected set; }

        public List<LootCrateItemModel> items { get; protected set; }

        /// <summary>
        /// Codes outside 0 to 5 leave rarity unchanged, which right after construction means
        /// Common.
        /// </summary>
        private void SetRarity(int n)
        {
            switch (n)
            {
                case 0:
                    this.rarity = Rarity.Common;
                    break;
                case 1:
                    this.rarity = Rarity.Rare;
                    break;
                case 2:
                    this.rarity = Rarity.Epic;
                    break;
                case 3:
                    this.rarity = Rarity.Legendary;
                    break;
                case 4:
                    // tokens
                    this.rarity = Rarity.Tokens;
                    break;
                case 5:
                    // super tokens
                    this.rarity = Rarity.SuperTokens;
                    break;
            }
        }

        public void AddLootCrateItem(LootCrateItemModel.ItemType _type, Rarity _rarity, int _amount, string _shortCode)
        {
            LootCrateItemModel itemModel = new LootCrateItemModel(_type, _rarity, _amount, _shortCode);
            items.Add(itemModel);
        }

        public void AddLootCrateItem(LootCrateItemModel item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Each rarity accepts its name with or without the LOOT_CRATE_ prefix; REGULAR is an alias
        /// of Common and MASTER of Legendary. Any other string, including null, gives Common, so an
        /// unrecognised name cannot be told apart from Common.
        /// </summary>
        public static Rarity ConvertRarityString(string rarity)
        {
            Rarity newRarity = LootCrateModel.Rarity.Common;
            switch (rarity)
            {
                case "LOOT_CRATE_COMMON":
                case "LOOT_CRATE_REGULAR":
                case "COMMON":
                case "REGULAR":
                    newRarity = LootCrateModel.Rarity.Common;
                    break;
                case "LOOT_CRATE_RARE":
                case "RARE":
                    newRarity = LootCrateModel.Rarity.Rare;
                    break;
                case "LOOT_CRATE_EPIC":
                case "EPIC":
                    newRarity = LootCrateModel.Rarity.Epic;
                    break;
                case "LOOT_CRATE_LEGENDARY":
                case "LOOT_CRATE_MASTER":
                case "LEGENDARY":
                case "MASTER":
                    newRarity = LootCrateModel.Rarity.Legendary;
                    break;
                case "LOOT_CRATE_TOKENS":
                case "TOKENS":
                    newRarity = Rarity.Tokens;
                    break;
                case "SUPERTOKENS":
                case "LOOT_CRATE_SUPERTOKENS":
                    newRarity = Rarity.SuperTokens;
                    break;
            }

            return newRarity;
        }

    }

}
