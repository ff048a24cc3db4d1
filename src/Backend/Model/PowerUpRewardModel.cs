/*
 * Represents a power-up reward, which SetInventory fills from Trainer entries. It holds the
 * power-up type, the isGetMission flag passed in as isGetPowerUp, and an amount, and it logs
 * through the base GetLog.
 */
namespace Backend.Model {
    /// <summary>
    /// This is the model for the power up reward
    /// </summary>
    public class PowerUpRewardModel : CrewMemberRewardModel {
        public PowerUpModel.Powerups powerUpType;
        public bool isGetPowerUp;
        public int value;

        public PowerUpRewardModel(CrewMemberType member, string rewardID, PowerUpModel.Powerups powerUpType, bool isGetPowerUp, int value) : base(member, rewardID) {
            type = CrewMemberRewardType.PowerUp;
            this.powerUpType = powerUpType;
            this.isGetPowerUp = isGetPowerUp;
            this.value = value;
        }
    }
}
