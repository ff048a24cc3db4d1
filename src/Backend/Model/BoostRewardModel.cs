/*
 * Holds a booster reward from a crew member's inventory: a rarity, a boost value and a boost
 * duration, tagged with the Booster reward type and logged with its rarity.
 */
using UnityEngine;

namespace Backend.Model {
    /// <summary>
    /// This is the model for the boost reward
    /// </summary>
    public class BoostRewardModel : CrewMemberRewardModel {
        public BoostRewardIcon.BoostRewardType rarity;
        public float boostValue;
        public int boostTime;

        public BoostRewardModel(CrewMemberType member, string rewardID, int rarity, float boostValue, int boostTime) : base(member, rewardID) {
            type = CrewMemberRewardType.Booster;

            // Maps the server's numeric rarity: 0 is Common, 1 Rare, 2 Epic and 3 Legendary; any
            // other number leaves rarity at its enum default.
            switch (rarity) {
                case 0:
                    this.rarity = BoostRewardIcon.BoostRewardType.Common;
                    break;

                case 1:
                    this.rarity = BoostRewardIcon.BoostRewardType.Rare;
                    break;

                case 2:
                    this.rarity = BoostRewardIcon.BoostRewardType.Epic;
                    break;

                case 3:
                    this.rarity = BoostRewardIcon.BoostRewardType.Legendary;
                    break;
            }

            this.boostValue = boostValue;
            this.boostTime = boostTime;
        }

        public override string GetLog(string extra) {
            string strLog = base.GetLog(extra);
            // Appends the rarity line to the base log, using the same extra prefix for
            // indentation.
            strLog += extra + "rarity : " + rarity.ToString() + "\n";

            return strLog;
        }
    }
}
