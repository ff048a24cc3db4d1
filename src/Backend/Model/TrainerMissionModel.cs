namespace Backend.Model {
    using System;
    using GameSparks.Core;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// This is the model for the trainer mission
    /// </summary>
    [System.Serializable]
    public class TrainerMissionModel : CrewMemberMissionModel {
        /// <summary>
        /// Set from the data constructor only when "currentMissionLevel" is present; otherwise it
        /// stays 0, which the tutorial requirement walk below then treats as level 0.
        /// </summary>
        public int currentMissionLevel { get; protected set; }
        public int maxMissionLevel { get; protected set; }
        public bool isGetMission { get; protected set; }
        public int currentPowerUpAmount { get; protected set; }

        /// <summary>
        /// Keys read with .Value and no ContainsKey check ("timeToComplete", "isGetMission",
        /// "maxMissionLevel", "enabled", "unlocked", "isActive") are required; a missing one throws
        /// InvalidOperationException from the nullable.
        /// </summary>
        public TrainerMissionModel(string mShortCode, string name, GSData data) {
            type = SendCrewOnMissionRow.SendOnMissionRowType.Trainer;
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

            // GetBoolean (from GS documentation):
			// Returns the boolean associated with a given key, or null if the key doesn't exist or
			// the value is not a boolean
             isGetMission = data.GetBoolean("isGetMission").Value;

            if (data.ContainsKey("requiredPlayerLevel")) {
                requiredPlayerLevel = data.GetInt("requiredPlayerLevel").Value;
            }

            if (data.ContainsKey("currentMissionLevel")) {
                currentMissionLevel = data.GetInt("currentMissionLevel").Value;
            }

            maxMissionLevel = data.GetInt("maxMissionLevel").Value;

            if (data.ContainsKey("cost")) {
                cost = data.GetInt("cost").Value;
            }
            else {
                // A missing cost means a free mission, not an error.
                cost = 0;
            }

            if (data.ContainsKey("currentPowerUpAmount")) {
                currentPowerUpAmount = data.GetInt("currentPowerUpAmount").Value;
            }
            else {
                currentPowerUpAmount = 0;
            }

            imageID = data.GetString("imageID");
            enabled = data.GetBoolean("enabled").Value;
            unlocked = data.GetBoolean("unlocked").Value;
            isActive = data.GetBoolean("isActive").Value;

            #region Tutorial Data Setting
            // Only locked missions take their required level from the requirement table; an
            // unlocked one keeps the value read from "requiredPlayerLevel".
            if (unlocked == false) {
                if (data.ContainsKey("trainerMissionRequirements")) {
                    List<GSData> requirementList = data.GetGSDataList("trainerMissionRequirements");
                    int len = requirementList.Count;

                    // The list is expected in ascending "lvl" order: the last entry whose lvl is
                    // at most the next mission level wins, and the first higher one stops the
                    // walk. E.g. currentMissionLevel 2 with lvl 1,3,4 (req 5,8,12) gives
                    // requiredPlayerLevel 8.
                    for(int i = 0; i < len; ++i) {
                        int level = requirementList[i].GetInt("lvl").Value;
                        int requirement = requirementList[i].GetInt("req").Value;

                        if (currentMissionLevel + 1 >= level) {
                            requiredPlayerLevel = requirement;
                        }
                        else {
                            break;
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds a trainer mission from explicit values; isActive, isGetMission, currencyType and
        /// currentPowerUpAmount keep their defaults.
        /// </summary>
        public TrainerMissionModel(string mShortCode, string name, string _headerSID, string _descriptionSID, int _timeToComplete, int _requiredPlayerLevel, int _currentMissionLevel, int _maxMissionLevel, int _cost, string _imageID, bool _enabled, bool _unlocked) {
            type = SendCrewOnMissionRow.SendOnMissionRowType.Trainer;
            shortCode = mShortCode;
            memberID = name;
            headerSID = _headerSID;
            descriptionSID = _descriptionSID;
            timeToComplete = _timeToComplete;
            requiredPlayerLevel = _requiredPlayerLevel;
            currentMissionLevel = _currentMissionLevel;
            maxMissionLevel = _maxMissionLevel;
            cost = _cost;
            imageID = _imageID;
            enabled = _enabled;
            unlocked = _unlocked;
        }

        public override void Log(string extra) {
            Debug.Log(GetLog(extra));
        }

        /// <summary>
        /// Adds the two level fields after the base log lines, each prefixed by extra for
        /// indentation.
        /// </summary>
        public override string GetLog(string extra) {
            string strLog = base.GetLog(extra);
            strLog += extra + "currentMissionLevel : " + currentMissionLevel + "\n";
            strLog += extra + "maxMissionLevel : " + maxMissionLevel;
            return strLog;
        }
    }
}
