/*
 * Builds a Boost crew mission either from a GameSparks data object or from explicit values. The
 * data constructor resolves a currency, falling back to a name built from the mission type. It
 * then copies the display, timing, cost and state fields, while the value constructor copies its
 * arguments directly.
 */
namespace Backend.Model {
    using GameSparks.Core;

    /// <summary>
    /// This is the model for the boost mission
    /// </summary>
    [System.Serializable]
    public class BoostMissionModel : CrewMemberMissionModel {

        public BoostMissionModel(string mShortCode, string name, GSData data) {
            type = SendCrewOnMissionRow.SendOnMissionRowType.Boost;
            shortCode = mShortCode;
            memberID = name;

            // Get the currency type. If the data doesn't have the 'currencyType' key, 
            if (data.ContainsKey("currencyType")) {
                // An explicit currencyType key wins; otherwise the fallback below lowercases the
                // Boost type to "boost" and asks ServiceHelper for "boostCrewTokens".
                currencyType = ServiceHelper.GetCurrency(data.GetString("currencyType"));
            }
            else {
                // Construct the currencyType with the crew member type + 'CrewTokens'.
                // e.g. trainerCrewTokens, lootCrewTokens
                currencyType = ServiceHelper.GetCurrency(type.ToString().ToLower() + "CrewTokens");
            }

            headerSID = data.GetString ("headerSID");
			descriptionSID = data.GetString ("descriptionSID");
			// GetInt and GetBoolean return nullable values, so each .Value here throws
			// InvalidOperationException when its key is missing or mistyped; only
			// requiredPlayerLevel is guarded, and without its key it is left unassigned.
			timeToComplete = data.GetInt("timeToComplete").Value;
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
        /// This constructor assigns no currencyType or isActive.
        /// </summary>
        public BoostMissionModel(string mShortCode, string name, string _headerSID, string _descriptionSID, int _timeToComplete, int _requiredPlayerLevel, int _cost, string _imageID, bool _enabled, bool _unlocked) {
            type = SendCrewOnMissionRow.SendOnMissionRowType.Boost;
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
