/*
 * Represents a loot crate reward in a crew member's inventory, converting the server's numeric
 * rarity into LootCrateModel.Rarity and adding it to the base log.
 */
namespace Backend.Model {

    /// <summary>
    /// This is the model for the loot create reward
    /// </summary>
    public class LootCrateRewardModel : CrewMemberRewardModel {
        public LootCrateModel.Rarity rarity;

        public LootCrateRewardModel(CrewMemberType member, string rewardID, int rarity) : base(member, rewardID) {
            type = CrewMemberRewardType.LootCrate;

            // The values 0 to 3 map to Common, Rare, Epic and Legendary; for example, content 3 in
            // SetInventory gives Legendary, and other numbers leave the enum default.
            switch (rarity) {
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

        public override string GetLog(string extra) {
            string strLog = base.GetLog(extra);
            strLog += extra + "rarity : " + rarity.ToString() + "\n";

            return strLog;
        }
    }
}
