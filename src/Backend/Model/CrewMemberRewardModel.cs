/*
 * Base for crew inventory rewards: stores the reward ID and owning member, while each subclass
 * sets its reward type and may extend GetLog.
 */
namespace Backend.Model {

    /// <summary>
    /// This is the model for the rewards that character/crew member team gives
    /// </summary>
    public class CrewMemberRewardModel {
        public enum CrewMemberRewardType {
            None = 0,
            LootCrate = 1,
            Skill = 2,
            Energy = 3,
            Booster = 4,
            Vanity = 5,
            PowerUp = 6
        };

        /// <summary>
        /// Stays None (0) unless a subclass constructor assigns it.
        /// </summary>
        public CrewMemberRewardType type;
        public CrewMemberType member;
        public string rewardID;

        public CrewMemberRewardModel(CrewMemberType member, string rewardID) {
            this.rewardID = rewardID;
            this.member = member;
        }

        public virtual string GetLog(string extra) {
            // extra is prefixed to every line so nested logs can be indented.
            string strLog = extra + "Crew Inventory Item Data:\n";
            strLog += extra + "type : " + type.ToString() + "\n";
            strLog += extra + "member : " + member + "\n";
            strLog += extra + "reward ID : " + rewardID + "\n";

            return strLog;
        }
    }
}
