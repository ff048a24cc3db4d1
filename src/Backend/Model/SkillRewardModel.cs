/*
 * Represents a skill reward: a skill type and a level, tagged with the Skill reward type.
 */
namespace Backend.Model {

    /// <summary>
    /// This is the model for the skill reward
    /// </summary>
    public class SkillRewardModel : CrewMemberRewardModel {
        /// <summary>
        /// None is 0, so an unassigned skillType reads as None.
        /// </summary>
        public enum SkillType {
            None = 0,
            KickForce = 1,
            Recovery = 2,
            AimAssist = 3,
            PickupMagnet = 4,
            ZKick = 5,
            OverCharge = 6
        };

        public SkillType skillType;
        public int skillLevel;

        public SkillRewardModel(CrewMemberType member, string rewardID, int skillLevel, SkillType skillType) : base(member, rewardID) {
            type = CrewMemberRewardType.Skill;
            this.skillLevel = skillLevel;
            this.skillType = skillType;
        }

        /// <summary>
        /// Adds the level and skill type lines after the base fields, each prefixed by extra.
        /// </summary>
        public override string GetLog(string extra) {
            string strLog = base.GetLog(extra);
            strLog += extra + "skill Level : " + skillLevel + "\n";
            strLog += extra + "skill Type : " + skillType.ToString() + "\n";

            return strLog;
        }
    }
}
