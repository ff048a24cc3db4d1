/*
 * Holds one crew member's state and rebuilds it from GameSparks data: unlock level, mission flag,
 * order, missions, inventory and unlock status. SetGsData overwrites only the fields whose keys
 * are present. It hands mission parsing to SetMissions, which builds Loot, Trainer or Boost
 * mission models and carries over each existing mission's isNewContent and trailID by short code.
 * Inventory parsing goes to SetInventory, which builds reward models by member type. Lookup
 * helpers search missions before extraMissions, and the new-content properties combine per-mission
 * flags with public fields.
 */
namespace Backend.Model {
    using System.Collections.Generic;
    using UnityEngine;
    using GameSparks.Core;
    using Backend.Service;

    /// <summary>
    /// This class is the main class for the Crew Member data
    /// </summary>
    [System.Serializable()]
    public class CrewMemberModel {
        public CrewMemberType memberId { get; protected set; }
        public string name { get; protected set; }
        public int unlockLevel { get; protected set; }
        public bool onMission { get; protected set; }
        public int order { get; protected set; }
        public CrewMemberMissionModel[] missions { get; protected set; }
        public CrewMemberMissionModel[] extraMissions { get; protected set; }
        public bool unlocked { get; protected set; }
        public CrewMemberRewardModel[] inventory { get; protected set; }
        public bool hidden { get; protected set; }

        public CrewMemberModel (string _name, GSData data) {
            name = _name;
			// memberId is derived from the name before SetGsData runs, because SetInventory
			// switches on it to pick the reward model.
			memberId = CrewService.GetMemberFromID (name);
            SetGsData (data);
        }

        /// <summary>
        /// Builds a member from explicit values; a null _missions leaves missions unset, and this
        /// constructor never assigns extraMissions or inventory.
        /// </summary>
        public CrewMemberModel(string _name, int _unlockLevel, bool _onMission, int _order, CrewMemberMissionModel[] _missions, bool _unlocked, bool hidden) {
            name = _name;
            memberId = CrewService.GetMemberFromID (name);
            unlockLevel = _unlockLevel;
            onMission = _onMission;
            order = _order;

            if(_missions != null) {
                missions = _missions;
            }

            unlocked = _unlocked;
            this.hidden = hidden;
            Log ();
        }

        /// <summary>
        /// Applies a full or partial update: a key that is absent leaves the existing value, so
        /// repeated calls can patch fields one at a time.
        /// </summary>
        public void SetGsData (GSData data) {
            // GetInt, GetBoolean (from GS documentation):
            // Returns the int/boolean associated with a given key, or null if the key doesn't exist or
            // the value is not a int/boolean
            if (data.ContainsKey ("unlock_level")) {
                unlockLevel = data.GetInt ("unlock_level").Value;
                Debug.Log (name + " ----- unlock_level : " + unlockLevel);
            }

            if (data.ContainsKey ("onMission")) {
                onMission = data.GetBoolean ("onMission").Value;
            }

            if (data.ContainsKey ("order")) {
                order = data.GetInt ("order").Value;
            }

            if (data.ContainsKey ("missions")) {
                // Runs while the previous missions array is still in place, which SetMissions
                // reads to keep isNewContent and trailID before replacing it.
                SetMissions ((GSData)data.GetGSData ("missions"));
            }

            if (data.ContainsKey ("inventory")) {
                // The inventory is replaced only when the key holds a non-null list; otherwise the
                // previous inventory is kept.
                if (data.GetGSDataList ("inventory") != null)
                    SetInventory (data.GetGSDataList ("inventory"));
            }

            if (data.ContainsKey ("unlocked")) {
                unlocked = data.GetBoolean ("unlocked").Value;
                Debug.Log (name + " ----- unlocked : " + unlocked);
            }

            // hidden is reset to false on every update; no key in the data sets it.
            hidden = false;

            Log ();
        }

        public void AddTokens (int amount) {
            // Adds amount of the currency that CrewService maps to this member's type to the
            // current user.
            Services.UserService.GetUser().IncreaseCurrency(CrewService.GetCurrencyFromMember (memberId), amount);
        }

        protected void SetMissions (GSData missionData) {
            // Missions are split into two lists: the regular missions, and extraMissions for
            // Trainer entries flagged isGetMission.
            List<CrewMemberMissionModel> misDataList = new List<CrewMemberMissionModel>();
            List<CrewMemberMissionModel> extraMisDataList = new List<CrewMemberMissionModel>();

            foreach (string shortCode in missionData.BaseData.Keys) {
                // Each value in the missions object is itself a GSData; its type field picks the
                // model class and its own shortCode field identifies the mission.
                GSData data = missionData.BaseData[shortCode] as GSData;
                // Casting the nullable GetInt result to int throws InvalidOperationException when
                // the type key is missing.
                int type = (int)data.GetInt("type");
                string mShortCode = data.GetString("shortCode");

                bool isGetMission = false;
                if (data.ContainsKey("isGetMission")) {
                    isGetMission = (bool)data.GetBoolean("isGetMission");
                }

               
                // Don't update the new content if the missions reference is null and length is 0, i.e. first loading.
                bool newContent = false;
                string trailID = string.Empty;
                // A mission that keeps its short code across reloads keeps its new-content flag
                // and trail ID; a short code not found in the current arrays starts with false and
                // an empty ID.
                if(missions != null && missions.Length > 0) {
                    CrewMemberMissionModel mission = GetMissionByShortCode(mShortCode);
                    if (mission != null) {
                        newContent = mission.isNewContent;
                        trailID = mission.trailID;
                    }
                }

                CrewMemberMissionModel dataModel = null;
                // Example: type 1 with isGetMission true goes to extraMissions, while type 1
                // without the key or with false goes to missions, as do types 0 and 2.
                switch (type) {
                    case 0: // Loot
                        dataModel = new LootMissionModel(mShortCode, "loot", data);
                        misDataList.Add(dataModel);
                        break;

                    case 1: // Trainer
                        dataModel = new TrainerMissionModel(mShortCode, "trainer", data);
                        if(isGetMission == false) {
                            misDataList.Add(dataModel);
                        }
                        else {
                            extraMisDataList.Add(dataModel);
                        }
                        break;

                    case 2: // Boost
                        dataModel = new BoostMissionModel(mShortCode, "boost", data);
                        misDataList.Add(dataModel);
                        break;
                }

                // The carried-over values are set on the new model, which takes the old one's
                // place when the arrays are swapped below.
                dataModel.isNewContent = newContent;
                dataModel.trailID = trailID;
            }

            // Both arrays are replaced together, so after this call neither is null, even if the
            // data held no missions.
            missions = misDataList.ToArray();
            extraMissions = extraMisDataList.ToArray();
        }

        /// <summary>
        /// Linear search of missions, then extraMissions; the first match wins and null means no
        /// match. Both arrays must be non-null, which holds after SetMissions.
        /// </summary>
        public CrewMemberMissionModel GetMissionByShortCode(string shortCode) {
            int len = missions.Length;
            for(int i = 0; i < len; ++i) {
                if(missions[i].shortCode == shortCode) {
                    return missions[i];
                }
            }

            int extraLen = extraMissions.Length;
            for (int i = 0; i < extraLen; ++i) {
                if (extraMissions[i].shortCode == shortCode) {
                    return extraMissions[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first mission with isActive set, checking missions before extraMissions, or
        /// null when none is active.
        /// </summary>
        public CrewMemberMissionModel GetActiveMission() {
            int len = missions.Length;
            for (int i = 0; i < len; ++i) {
                if (missions [i].isActive) {
                    return missions [i];
                }
            }

            int extraLen = extraMissions.Length;
            for (int i = 0; i < extraLen; ++i) {
                if (extraMissions [i].isActive) {
                    return extraMissions [i];
                }
            }

            return null;
        }

        public void SetInventory(List<GSData> data) {
            int len = data.Count;
            // The array has one slot per entry; a slot stays null when the entry lacks content or
            // memberId is not Trainer, Loot or Boost.
            inventory = new CrewMemberRewardModel[len];

            for(int i = 0; i < len; ++i) {
                GSData invData = data[i];

                string rewardID = invData.GetString("rewardID");
                switch(memberId) {
                    case CrewMemberType.Trainer:
                        if(invData.ContainsKey("content")) {
                            string content = invData.GetString("content");

                            // Trainer entries must also carry isGetMission and value; the casts
                            // throw if either is missing.
                            bool isGetMission = (bool)invData.GetBoolean("isGetMission");
                            int value = (int)invData.GetInt("value");

                            // For the Trainer, content is a power-up short code, converted to a
                            // power-up type by PowerUpsModelMapper.
                            PowerUpModel.Powerups powerUpType = PowerUpsModelMapper.ConvertPuShortCode(content);
                            PowerUpRewardModel dataModel = new PowerUpRewardModel(memberId, rewardID, powerUpType, isGetMission, value);
                            inventory[i] = dataModel;
                        }
                        break;

                    case CrewMemberType.Loot:
                        if (invData.ContainsKey("content")) {
                            // For Loot, content is the numeric rarity passed on to
                            // LootCrateRewardModel.
                            int rarity = (int)invData.GetInt("content");

                            LootCrateRewardModel dataModel = new LootCrateRewardModel(memberId, rewardID, rarity);
                            inventory[i] = dataModel;
                        }
                        break;

                    case CrewMemberType.Boost:
                        if (invData.ContainsKey("content")) {
                            int rarity = (int)invData.GetInt("content");
                            // Boost rewards default to a value of 0.5 and a time of 1200 when the
                            // entry has no boostValue or boostTime; for example, an entry with
                            // only rewardID and content 2 yields an Epic booster with 0.5 and
                            // 1200.
                            float boostValue = 0.5f;
                            int boostTime = 1200;

                            if (invData.ContainsKey("boostValue")) {
                                boostValue = (float)invData.GetFloat("boostValue");
                            }

                            if (invData.ContainsKey("boostTime")) {
                                boostTime = (int)invData.GetInt("boostTime");
                            }

                            BoostRewardModel dataModel = new BoostRewardModel(memberId, rewardID, rarity, boostValue, boostTime);
                            inventory[i] = dataModel;
                        }
                        break;
                }
            }
        }

        public void Log() {
            // Builds and prints a multi-line report only when Defines.VerboseLogging is true; the
            // header is coloured with the member's style colour from CrewStyleDataModel.
            if (Defines.VerboseLogging == false) {
                return;
            }

            string log = "<color=" + ColorUtil.ToRGBHex(CrewStyleDataModel.GetDataByMemberID(memberId).memberColor) + ">Crew Member : " + memberId + " Data Model:</color>\n\n";
            log += "member ID : " + memberId + "\n";
            log += "unlock Level : " + unlockLevel + "\n";
            log += "on Mission : " + onMission + "\n";
            log += "unlocked : " + unlocked + "\n";
            log += "hidden : " + hidden + "\n";

            if (missions != null) {
                int len = missions.Length;
                log += "  missions.length : " + len + "\n";
                for (int i = 0; i < len; ++i) {
                    // Each mission and inventory entry appends its own GetLog block, indented by
                    // four spaces.
                    log += missions[i].GetLog("    ") + "\n";
                }
            }

            if (inventory != null) {
                int len = inventory.Length;
                log += "  inventory.length : " + len + "\n";
                for (int i = 0; i < len; ++i) {
                    log += inventory[i].GetLog("    ") + "\n";
                }
            }

            Debug.Log(log);
        }

        public void SetOnMission (bool _onMission) {

        }

        public bool haveNewLevelUpContent = false;
        /// <summary>
        /// True when any regular mission is flagged as new content; a null missions array counts as
        /// none.
        /// </summary>
        public bool haveNewMissionContent {
            get {
                if (missions != null) {
                    int len = missions.Length;
                    for (int i = 0; i < len; ++i) {
                        if (missions[i].isNewContent == true) {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// The same check over extraMissions.
        /// </summary>
        public bool haveNewExtraMissionContent {
            get {
                if (extraMissions != null) {
                    int len = extraMissions.Length;
                    for (int i = 0; i < len; ++i) {
                        if (extraMissions[i].isNewContent == true) {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
        public bool haveNewMissionRewardContent = false;
        public bool isRecentlyUnlockedContent = false;
        /// <summary>
        /// Combines the five new-content signals; any one of them marks the member as having new
        /// content.
        /// </summary>
        public bool haveNewContent {
            get {
                return haveNewLevelUpContent || haveNewExtraMissionContent || haveNewMissionContent || haveNewMissionRewardContent || isRecentlyUnlockedContent;
            }
        }

        public string trailLevelUpID = string.Empty;
        public string trailNewMissionRewardID = string.Empty;
        public string trailUnlockedID = string.Empty;

        public void SetUnlocked(bool _unlocked) {
            unlocked = _unlocked;
        }
    }
}
