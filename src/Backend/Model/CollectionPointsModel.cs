/*
 * A static store of the collection-point settings received from the server. It holds a table of
 * points per item rarity and category, and a map from tier number to required points. SetData must
 * run before getCollectionPointsForItem, since points is null until then.
 */
using GameSparks.Core;
using System.Collections.Generic;
using Backend.Model.Inventory; 

namespace Backend.Model
{
    public static class CollectionPointsModel
    {
        public static Dictionary<int, int> collectionPointsTiers = new Dictionary<int, int>();
        private static GSData points;

        public static void SetData(GSData data)
        {
            // Clearing first lets a repeated SetData replace the tiers instead of adding to them.
            collectionPointsTiers.Clear();
            points = data.GetGSData("points");

            foreach (string key in data.GetGSData("levels").BaseData.Keys)
            {
                // Keys are tier numbers stored as strings. A key that is not a number throws
                // FormatException, and two keys that parse to the same number, such as "3" and
                // "03", make Add throw.
                int tier = int.Parse(key);
                int requiredPoints = (int)data.GetGSData("levels").GetInt(key);

                collectionPointsTiers.Add(tier, requiredPoints);
            }
        }

        /// <summary>
        /// rewardItem takes precedence over the star level. Star levels other than 1, 2 and 3,
        /// including the default 0, use "normal". Example: Rare with star level 2 reads
        /// points.rare.star2.
        /// </summary>
        public static int getCollectionPointsForItem(InventoryItem.ItemRarities rarity, int requiredStarLevel = 0, bool rewardItem = false)
        {
            string parameter = "";
            if (rewardItem)
            {
                parameter = "special";
            }
            else if (requiredStarLevel == 1)
            {
                parameter = "star1";
            }
            else if (requiredStarLevel == 2)
            {
                parameter = "star2";
            }
            else if (requiredStarLevel == 3)
            {
                parameter = "star3";
            }
            else
            {
                parameter = "normal";
            }

            switch (rarity)
            {
                case InventoryItem.ItemRarities.Common:
                     return (int)points.GetGSData("common").GetInt(parameter);


                case InventoryItem.ItemRarities.Rare:
                    return (int)points.GetGSData("rare").GetInt(parameter);

                case InventoryItem.ItemRarities.Epic:
                    return (int)points.GetGSData("epic").GetInt(parameter);

                case InventoryItem.ItemRarities.Legendary:
                    return (int)points.GetGSData("legendary").GetInt(parameter);

                // SuperTokens and any other rarity give no points without touching the table.
                case InventoryItem.ItemRarities.SuperTokens:
                    return 0;

                default:
                     return 0;
            }
        }
    }
}
