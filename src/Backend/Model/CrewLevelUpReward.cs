/*
 * Parses a crew level-up response into reward descriptions. SetGsData treats a missing
 * "unlockedMissionLevels" block as the maximum level and stops there. Otherwise it reads an
 * optional unlocked-mission reward and a list of mission-level rewards. GetReward picks a
 * LevelUpReward subclass from the "type" string, and any unknown type becomes a plain
 * LevelUpReward of type None. GetLog builds a multi-line text dump, prefixing each line with
 * extra, and each reward appends its own lines.
 */
using System;
using System.Collections.Generic;            
using UnityEngine;
using GameSparks.Api;
using GameSparks.Core;
using Random=UnityEngine.Random;

namespace Backend.Model
{	
    public class CrewLevelUpReward
    {
        public bool maxLevelReached;

        public int nextLevel;

        public int cost;

        public bool purchaseable;
        
        public CrewLevelUpReward.LevelUpReward[] missionLevelsReward;

        public string missionLevelsMessage;

        public bool containsUnlockMissionReward;

        public CrewLevelUpReward.LevelUpReward unlockedMissionReward;

        public string unlockedMissionMessage;

        public CrewLevelUpReward()
        {

        }

        public void SetGsData(GSData data)
        {
            // On this early return all other fields keep whatever values they had before.
            if (!data.ContainsKey("unlockedMissionLevels"))
            {
                maxLevelReached = true;
                return;
            }

            // The raw JSON is logged only when verbose logging is on.
            if (Defines.VerboseLogging)
                Debug.Log(data.JSON);
            
            if (data.ContainsKey("unlockedMission"))
            {
                GSData currentReward = data.GetGSData("unlockedMission");
                // The reward is read from the nested "reward" object, while the message sits next
                // to it.
                unlockedMissionReward = GetReward(currentReward.GetGSData("reward"));
                unlockedMissionMessage = currentReward.GetString("message");
                containsUnlockMissionReward = true;
            }
            else {
                // This flag decides whether GetLog reads unlockedMissionReward, which stays unset
                // when the block is absent.
                containsUnlockMissionReward = false;
            }


            GSData missionLevelsData = data.GetGSData("unlockedMissionLevels");
            missionLevelsMessage = missionLevelsData.GetString("message");

            // Each list entry becomes one reward, in the same order as the response.
            List<GSData> missionItemsData = missionLevelsData.GetGSDataList("rewards");
            int count = missionItemsData.Count;
            missionLevelsReward = new CrewLevelUpReward.LevelUpReward[count];
            for(int i = 0; i < count; i++)
            {
                GSData missionItemData = missionItemsData[i] as GSData;
                missionLevelsReward[i] = GetReward(missionItemData);
            }
        }

        private CrewLevelUpReward.LevelUpReward GetReward(GSData data)
        {
            string rewardType = data.GetString("type");
            switch(rewardType)
            {
                case "image":
                    return GetImageReward(data);

                case "lootCrateRarityChance":
                    // The loot-crate and booster chance rewards carry nothing but their type, so
                    // the data is not passed on.
                    return GetLootCrateChanceReward();

                case "boosterRarityChance":
                    return GetBoosterChanceReward();
            }

            // An unknown or missing type falls back to a base reward whose type defaults to None.
            return new CrewLevelUpReward.LevelUpReward();
        }

        private CrewLevelUpReward.LevelUpReward GetImageReward(GSData data)
        {
            CrewLevelUpReward.LevelUpImageReward returnValue = new CrewLevelUpReward.LevelUpImageReward();
            returnValue.imageId = data.GetString("imageId");
            // Missing optional strings stay null. Without "param", param stays 0 and containsParam
            // is false.
            if (data.ContainsKey("iconId"))
                returnValue.iconId = data.GetString("iconId");

            if (data.ContainsKey("sid"))
                returnValue.sid = data.GetString("sid");

            if (data.ContainsKey("param"))
            {
                returnValue.containsParam = true;
                returnValue.param = (int)data.GetInt("param");
            }
            else {
                returnValue.containsParam = false;
            }
            return returnValue;
        }

        private CrewLevelUpReward.LevelUpReward GetLootCrateChanceReward()
        {
            CrewLevelUpReward.LevelUpLootCrateChanceReward returnValue = new CrewLevelUpReward.LevelUpLootCrateChanceReward();
            return returnValue;
        }

        private CrewLevelUpReward.LevelUpReward GetBoosterChanceReward()
        {
            CrewLevelUpReward.LevelUpBoosterChanceReward returnValue = new CrewLevelUpReward.LevelUpBoosterChanceReward();
            return returnValue;
        }


        /// <summary>
        /// extra is added to the front of every line, for example a tab for indentation. The dump
        /// starts with a newline so that it begins on a fresh line in a log.
        /// </summary>
        public virtual string GetLog(string extra)
        {
            string returnValue = "\n";
            returnValue += extra + "Mission Level up Reward Data\n";
            returnValue += extra + "mission Levels Message : " + missionLevelsMessage + "\n";
            if (missionLevelsReward != null)
            {
                int count = missionLevelsReward.Length;
                for(int i = 0; i < count; i++)
                {
                    CrewLevelUpReward.LevelUpReward reward = missionLevelsReward[i];
                    returnValue += reward.GetLog(extra);
                }

            }
            returnValue += extra + "contains Unlock Mission Reward : " + containsUnlockMissionReward + "\n";

            // The unlocked-mission reward is only read when the flag is set, since it is not
            // assigned otherwise.
            if (containsUnlockMissionReward)
            {
                returnValue += extra + "unlocked Mission Message : " + unlockedMissionMessage + "\n";
                returnValue += unlockedMissionReward.GetLog(extra);
            }

            return returnValue;
        }


        /*
        MISSION LEVEL UP RESPONSE ITEMS BELOW
        */
        public class LevelUpReward
        {
            /// <summary>
            /// This defaults to None, the enum's first member. Each subclass sets it in its
            /// constructor.
            /// </summary>
            public Types type;
            public LevelUpReward()
            {

            }
            public virtual string GetLog(string extra)
            {
                string returnValue = extra + "type : " + type + "\n";
                return returnValue;
            }

            public enum Types
            {
                None,
                Image,
                LootCrateRarityChance,
                BoostRarityChance
            }
        }

        /// <summary>
        /// An image reward, with optional icon, sid and integer parameter.
        /// </summary>
        public class LevelUpImageReward : CrewLevelUpReward.LevelUpReward
        {
            public string imageId;

            public string iconId;

            public string sid;

            public bool containsParam;

            public int param;

            public LevelUpImageReward()
            {
                type = Types.Image;
            }

            /// <summary>
            /// This repeats the base type line, then adds the image fields. param is printed as 0
            /// even when containsParam is false.
            /// </summary>
            public override string GetLog(string extra)
            {
                string returnValue = extra + "type : " + type + "\n";
                returnValue += extra + "image Id : " + imageId + "\n";
                returnValue += extra + "icon Id : " + iconId + "\n";
                returnValue += extra + "sid : " + sid + "\n";
                returnValue += extra + "param : " + param + "\n";
                return returnValue;
            }
        }

        /// <summary>
        /// Its only meaning comes from the type it sets.
        /// </summary>
        public class LevelUpLootCrateChanceReward : CrewLevelUpReward.LevelUpReward
        {
            public LevelUpLootCrateChanceReward()
            {
                type = Types.LootCrateRarityChance;
            }
        }

        /// <summary>
        /// Its only meaning comes from the type it sets.
        /// </summary>
        public class LevelUpBoosterChanceReward : CrewLevelUpReward.LevelUpReward
        {
            public LevelUpBoosterChanceReward()
            {
                type = Types.BoostRarityChance;
            }
        }
    }
	
}
