using UnityEngine;
using GameSparks.Core;
using Backend.Model;

namespace Backend.Model {
	public class DailyMission {
		public string shortCode;		// shortCode, full version with tier
        // LETTER_DO_X_RACE_TIER_1 -> MISSION_LETTER_DO_X_RACE
        public string shortCodeBase;
        public string name;
		public string description;
		public float progressPercentage;
        // value used to compare to the goal
		public int progressCurrent;
        // what to shoot for to have the mission completed
		public int progressMax;
        // unique identifier for the tiers
		public int level;
		public bool completed;
		public bool claimed;
        public int? rewardHC = null;
        public int? rewardSC = null;
        public bool newContent = false;
        public string trailID = string.Empty;

        // set data by respencting the actual data
        public DailyMission(GSData data) {
            shortCode = data.GetString("shortCode");
            // The shortCode must contain "_TIER"; otherwise IndexOf returns -1 and Substring
            // throws.
            shortCodeBase = "MISSION_" + shortCode.Substring(0, shortCode.IndexOf("_TIER"));

            progressCurrent = (int)data.GetInt ("current");
            progressMax = (int)data.GetInt ("max");
            level = (int)data.GetInt ("level");
            completed = data.GetBoolean ("completed") == true;
            claimed = data.GetBoolean ("claimed") == true;

            // A max of 0 gives Infinity or NaN rather than an exception, because this is float
            // division.
            progressPercentage = (float)progressCurrent / (float)progressMax;

            // Only "HC" or "SC" set a reward; any other currency leaves both null.
            if (data.GetString ("rewardCurrency") == "HC") {
                rewardHC = (int)data.GetInt ("rewardAmount");
			} else if (data.GetString ("rewardCurrency") == "SC") {
                rewardSC = (int)data.GetInt ("rewardAmount");
			}
		}
	}
}
