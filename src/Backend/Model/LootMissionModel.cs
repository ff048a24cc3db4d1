namespace Backend.Model {
    using GameSparks.Core;

    /// <summary>
    /// This is the model for the loot mission
    /// </summary>
    [System.Serializable]
    public class LootMissionModel : CrewMemberMissionModel {

        /// <summary>
        /// Reads a loot mission from backend data; here "cost" is required and throws if absent,
        /// unlike the trainer mission.
        /// </summary>
        public LootMissionModel(string mShortCode, string name, GSData data) {
            type = SendCrewOnMissionRow.SendOnMissionRowType.Loot;
            shortCode = mShortCode;
            memberID = name;

            // Get the currency type. If the data doesn't have the 'currencyType' key, 
            if (data.ContainsKey("currencyType")) {
                currencyType = ServiceHelper.GetCurrency(data.GetString("currencyType"));
            }
            else {
                // Construct the currencyType with the crew member type + 'CrewTokens'.
                // e.g. trainerCrewTokens, lootCrewTokens
                currencyType = ServiceHelper.GetCurrency(type.ToString().ToLower() + "CrewTokens");
            }

            // GetString (from GS documentation):
            // Returns the string associated with a given key, or null if the key doesn't exist
            headerSID = data.GetString ("headerSID");
			descriptionSID = data.GetString ("descriptionSID");

			// GetInt (from GS documentation):
			// Returns the int associated with a given key, or null if the key doesn't exist or
			// the value is not an int
          	timeToComplete = data.GetInt("timeToComplete").Value;
            // When absent, requiredPlayerLevel keeps its default rather than being reset.
            if (data.ContainsKey("requiredPlayerLevel")) {
                requiredPlayerLevel = data.GetInt("requiredPlayerLevel").Value;
            }
            cost = data.GetInt("cost").Value;
            imageID = data.GetString("imageID");
            enabled = data.GetBoolean("enabled").Value;
            unlocked = data.GetBoolean("unlocked").Value;
            isActive = data.GetBoolean("isActive").Value;
        }

        /// <summary>
        /// Builds a loot mission from explicit values; isActive and currencyType are left at their
        /// defaults.
        /// </summary>
        public LootMissionModel(string mShortCode, string name, string _headerSID, string _descriptionSID, int _timeToComplete, int _requiredPlayerLevel, int _cost, string _imageID, bool _enabled, bool _unlocked) {
            type = SendCrewOnMissionRow.SendOnMissionRowType.Loot;
            shortCode = mShortCode;
            memberID = name;
            headerSID = _headerSID;
            descriptionSID = _descriptionSID;
            timeToComplete = _timeToComplete;
            requiredPlayerLevel = _requiredPlayerLevel;
            cost = _cost;
            imageID = _imageID;
            enabled = _enabled;
            unlocked = _unlocked;
        }
    }
}
