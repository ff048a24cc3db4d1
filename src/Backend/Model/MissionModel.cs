/*
 * Holds a player's mission tier and the missions in it, filled from GameSparks GSData and advanced
 * by gameplay events. SetData reads the tier id, level, per-mission data and the next tier's level
 * and reward. Gameplay code calls Track with a tracker string and a verb. Each mission whose
 * tracker and verb match, that is not completed and whose requirement passes, adds the value to
 * its local increment. When a mission reaches its target, an update event is sent at once.
 * SendMissionUpdates later reports the unsent increments of missions that are still open.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using System;
using GameSparks.Core;
using Backend.Model;
using UnityEngine;
using Backend.Model.Inventory;
using Backend.Service;
using DG.Tweening;
using System.Text;

namespace Backend.Model
{
    public class MissionModel
    {
        #region Action Types

        /// <summary>
        /// Tracker keys, compared with each mission's missionTracker in Mission.Track. Some also
        /// serve as requirement values: TRACK_GAMEMODE is a requirement type, and the powerup keys
        /// are values for the "noPowerup" requirement.
        /// </summary>
        public const string TRACK_COINS = "coins";
        public const string TRACK_POWERUPS = "powerups";
        public const string TRACK_POWERUP_SHIELD = "shieldPowerups";
        public const string TRACK_POWERUP_SUPER_KICK = "zKickPowerups";
        public const string TRACK_POWERUP_SUPER_MAGNET = "superMagnetPowerups";
        public const string TRACK_POWERUP_COIN_MULTIPLIER = "coinMultiplierPowerups";
        public const string TRACK_POWERUP_SCORE_MULTIPLIER = "scoreMultiplierPowerups";
        public const string TRACK_ZLETTERS = "zLetters";
        public const string TRACK_BARRIERS = "barriers";
        public const string TRACK_BOOSTLANES = "boostlanes";
        public const string TRACK_SCORE = "score";
        public const string TRACK_CHECKPOINTS = "checkpoints";
        public const string TRACK_ENDLESS_CONTINUE = "endlessContinue";
        public const string TRACK_GAMEMODE = "gameMode";
        public const string TRACK_BOUNCES = "yellowWalls";
        public const string TRACK_POWERUP_DURATION = "powerupDuration";
        public const string TRACK_AD = "ad";
        public const string TRACK_FACEBOOK_SHARE = "facebookShare";
        public const string TRACK_MINES = "mines";
        public const string TRACK_LASERS = "disruptorFields";
        public const string TRACK_BOOST_TOKEN = "boostTokens";
        public const string TRACK_TRAINER_TOKEN = "trainerTokens";
        public const string TRACK_VANITY_TOKEN = "vanityTokens";
        public const string TRACK_LOOT_TOKEN = "lootTokens";
        public const string TRACK_CREW_TOKEN = "crewTokens";

        #endregion

        #region Verb Types

        /// <summary>
        /// Verb keys, compared with each mission's missionVerb. VERB_DURATION is also accepted as a
        /// requirement type that always passes.
        /// </summary>
        public const string VERB_COLLECT = "collect";
        public const string VERB_BREAK = "break";
        public const string VERB_USE = "use";
        public const string VERB_GET = "get";
        public const string VERB_REACH = "reach";
        public const string VERB_OPEN = "open";
        public const string VERB_PLAY = "play";
        public const string VERB_BOUNCE = "bounce";
        public const string VERB_BUY = "buy";
        public const string VERB_UPGRADE = "upgrade";
        public const string VERB_TRIGGER = "trigger";
        public const string VERB_SEND = "send";
        public const string VERB_EARN = "earn";
        public const string VERB_BEAT = "beat";
        public const string VERB_DEFEAT = "defeat";
        public const string VERB_LOGIN = "login";
        public const string VERB_UNLOCK = "unlock";
        public const string VERB_START_RACE_WITH = "startRaceWith";
        public const string VERB_DURATION = "duration";

        #endregion


        /// <summary>
        /// Tier id. SetData compares it with the incoming id to decide whether to resize the
        /// mission array, and falls back to the level's text when it is empty.
        /// </summary>
        public string id = string.Empty;
        public int level = -1;
        public int nextLevel = -1;
        /// <summary>
        /// Starts with three null slots. Every loop here skips null entries, so a slot that SetData
        /// never fills is ignored.
        /// </summary>
        public Mission[] missions = new Mission[3];
        /// <summary>
        /// Set only when SetData sees a "nextTier" block, which decides true or false from whether
        /// that block has "rewards".
        /// </summary>
        public bool haveReward = false;
        /// <summary>
        /// Taken from the first reward's short code. It keeps its previous value when the next tier
        /// has no rewards.
        /// </summary>
        public LootCrateModel.Rarity lootCrateRarity;

        public MissionModel()
        {

        }

        /// <summary>
        /// Applies only the keys present in data, so a partial payload leaves the other fields as
        /// they were. The steps run in this order: id, then level, then missions, then next tier.
        /// </summary>
        public void SetData(GSData data)
        {
            if (data.ContainsKey("id"))
            {
                var currentId = id;
                id = data.GetString("id");

                // Update the number of missions if the id has changed
                if (id != currentId)
                {
                    // When the id changes, the array is sized from the incoming "missions" block.
                    // The "missions" step below builds it again anyway when that key is present.
                    var missionLength = data.GetGSData("missions").BaseData.Count;
                    missions = new Mission[missionLength];
                }
            }

            if (data.ContainsKey("level"))
            {
                level = data.GetInt("level").Value;

                // If we de not have an id, set it to the level
                if (string.IsNullOrEmpty(id))
                {
                    // The id fallback uses the level just read. For example, level 7 with no id
                    // gives id "7".
                    id = level.ToString();
                }
            }

            if (data.ContainsKey("missions"))
            {
                var missionData = data.GetGSData("missions");
                // The array is rebuilt from scratch, so missions that are not in the payload are
                // dropped. Slot order follows the key order of the GSData dictionary.
                missions = new Mission[missionData.BaseData.Count];
                int index = 0;
                foreach (var missionName in missionData.BaseData.Keys)
                {
                    missions[index] = new Mission(missionName, missionData.GetGSData(missionName));
                    ++index;
                }
            }

            if (data.ContainsKey("nextTier"))
            {
                var nextTierData = data.GetGSData("nextTier");

                // When the "nextTier" block is present, nextLevel comes from the server and is not
                // derived.
                nextLevel = nextTierData.GetInt("level").Value;

                if (nextTierData.ContainsKey("rewards"))
                {
                    haveReward = true;
                    var rewardDataList = nextTierData.GetGSDataList("rewards");
                    lootCrateRarity = LootCrateModel.ConvertRarityString(rewardDataList[0].GetString("shortCode"));
                }
                else
                {
                    haveReward = false;
                }
            }
            else
            {
                // With no next tier, the next level is assumed to be one more than the current
                // level, for example 4 → 5. If no level was ever read, this gives -1 + 1 = 0.
                nextLevel = level + 1;
            }
        }

        /// <summary>
        /// Linear search that returns the first non-null mission with this id, or null. If two
        /// missions share an id, only the first can ever be found.
        /// </summary>
        public Mission GetMission(string missionId)
        {
            for (int i = 0; i < missions.Length; i++)
            {
                var mission = missions[i];
                if (mission != null && mission.id == missionId)
                {
                    return mission;
                }
            }
            return null;
        }

        /// <summary>
        /// Refreshes one existing mission in place. An unknown id only logs an error and does not
        /// add a mission.
        /// </summary>
        public void SetMissionData(string missionId, GSData data)
        {
            var mission = GetMission(missionId);
            if (mission == null)
            {
                Debug.LogError("MissionModel :: SetMissionData :: Don't have mission data");
                return;
            }

            mission.SetData(missionId, data);
        }

        /// <summary>
        /// Marks the mission completed locally without sending an event. Returns false if no
        /// mission has that id.
        /// </summary>
        public bool SetMissionComplete(string missionId)
        {
            var mission = GetMission(missionId);
            if (mission != null)
            {
                mission.completed = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the tries and the unsent increment of one mission. An unknown id is ignored.
        /// </summary>
        public void ResetMission(string missionId)
        {
            var mission = GetMission(missionId);
            if (mission != null)
            {
                mission.Reset();
            }
        }

        /// <summary>
        /// Counts the non-null missions whose completed flag is set. The value is recomputed on
        /// every read.
        /// </summary>
        public int CompletedMissionCount
        {
            get
            {
                int completedMissionCount = 0;
                for (int i = 0; i < missions.Length; i++)
                {
                    if (missions[i] != null && missions[i].completed)
                    {
                        completedMissionCount++;
                    }
                }
                return completedMissionCount;
            }
        }

        /// <summary>
        /// Sends one update for each open mission that has progress not yet reported. Completed
        /// missions are skipped because Track already sent their update when they completed.
        /// Missions with an increment of zero or less are skipped so that no empty event is sent.
        /// </summary>
        public void SendMissionUpdates()
        {
            for (int i = 0; i < missions.Length; i++)
            {
                var mission = missions[i];
                if (mission == null)
                {
                    continue;
                }

                if (mission.completed)
                {
                    continue;
                }

                if (mission.increment <= 0)
                {
                    continue;
                }

                OnMissionUpdate(mission);
            }
        }

        /// <summary>
        /// Reports progress to the backend as a PLAYER_MISSION_UPDATE event. The event carries the
        /// mission id and the local increment, plus COMPLETED = 1 only when the mission is done.
        /// The log line is written in every case.
        /// </summary>
        private void OnMissionUpdate(Mission mission)
        {
            Debug.Log("Mission with id " + mission.id + " was completed!");
            Dictionary<string, object> eventAttributes;
            eventAttributes = new Dictionary<string, object>(){{"MID", mission.id}, {"INCREMENT", mission.increment}};
            if (mission.completed)
            {
                eventAttributes.Add("COMPLETED", 1);
            }
            ServiceHelper.SendEventData("PLAYER_MISSION_UPDATE", eventAttributes);

        }

        /// <summary>
        /// Shorthand for a single occurrence, with a value of 1.
        /// </summary>
        public bool Track(string tracker, string verb)
        {
            return Track(tracker, verb, 1);
        }

        /// <summary>
        /// Offers one event to every mission, so a single event can advance several missions.
        /// Returns true if at least one mission accepted it.
        /// </summary>
        public bool Track(string tracker, string verb, int value)
        {
            bool updated = false;
            for (int i = 0; i < missions.Length; ++i)
            {
                var mission = missions[i];
                if (mission == null)
                {
                    continue;
                }
                if (mission.Track(tracker, verb, value))
                {
                    updated = true;

                    // If the mission was just completed, fire off an update
                    if (mission.completed)
                    {
                        // Mission.Track refuses missions that are already completed, so this
                        // update fires only once, on the call that completes the mission.
                        OnMissionUpdate(mission);
                    }
                }
            }
            return updated;
        }


        // Class used for storing each mini mission.

        public class Mission
        {
            /// <summary>
            /// The mission's key in the tier's "missions" data. MissionModel looks missions up by
            /// this key.
            /// </summary>
            public string id;
            public string missionVerb;           // What to find in the mission tracker
            public string missionType;           // Describes the type of mission this one is
            public string requirementType;       // Does this mission have a special requirement
            public string requirementValue;      // The data needed to fulfil the requirement
            public string missionTracker;        // What is being tracked
            public int maxTries = -1;             // How many times can you attempt this mission
            public int tries;                    // How many times you have attempted to complete this
            public int target;                   // For repeated actions, e.g. collect 100 coins
            public int count;                    // How much have you done so far this attempt
            public int increment;               // How much has been done since the last send
            public int costToSkip;               // How much to buy the mission complete instantly
            public bool completed;               // Is this one done 


            public Mission()
            {

            }

            public Mission(string id, GSData data)
            {
                SetData(id, data);
            }

            /// <summary>
            /// Like MissionModel.SetData, this overwrites only the fields whose keys are present.
            /// The increment is never read from data, because it holds local progress not yet sent.
            /// </summary>
            public void SetData(string id, GSData data)
            {
                this.id = id;
                if (data.ContainsKey("verb"))
                {
                    missionVerb = data.GetString("verb");
                }
                if (data.ContainsKey("type"))
                {
                    missionType = data.GetString("type");
                }
                if (data.ContainsKey("requirement"))
                {
                    var requirement = data.GetGSData("requirement");
                    if (requirement != null)
                    {
                        if (requirement.ContainsKey("type"))
                        {
                            requirementType = requirement.GetString("type");
                        }
                        if (requirement.ContainsKey("value"))
                        {
                            requirementValue = requirement.GetString("value");
                        }
                    }
                }
                if (data.ContainsKey("tracker"))
                {
                    missionTracker = data.GetString("tracker");
                }
                if (data.ContainsKey("maxTries"))
                {
                    maxTries = data.GetInt("maxTries").Value;
                }
                if (data.ContainsKey("target"))
                {
                    target = data.GetInt("target").Value;
                }
                if (data.ContainsKey("costToSkip"))
                {
                    costToSkip = data.GetInt("costToSkip").Value;
                }
                if (data.ContainsKey("tries"))
                {
                    tries = data.GetInt("tries").Value;
                }
                if (data.ContainsKey("count"))
                {
                    count = data.GetInt("count").Value;
                }
                if (data.ContainsKey("completed"))
                {
                    completed = data.GetBoolean("completed").Value;
                }
            }

            /// <summary>
            /// Leaves count and completed as they are, so progress already confirmed by the server
            /// survives a reset.
            /// </summary>
            public void Reset()
            {
                if (Defines.VerboseLogging)
                {
                    Debug.Log("MissionModel.Mission Reset mission with id " + id);
                }
                tries = 0;
                increment = 0;
            }

            /// <summary>
            /// Uses the same tracker and verb match as Track, but does not check completion or
            /// requirements.
            /// </summary>
            public bool IsValid(string tracker, string verb)
            {
                return missionTracker == tracker && missionVerb == verb;
            }

            /// <summary>
            /// Guarded by four checks: completion, tracker, verb and requirement. Any failure
            /// returns false with no change. Progress goes into increment rather than count, so
            /// SendMissionUpdates can report just the delta.
            /// </summary>
            public bool Track(string tracker, string verb, int value)
            {
                if (completed || missionTracker != tracker || missionVerb != verb || !RequirementsMet)
                {
                    return false;
                }

                if (Defines.VerboseLogging)
                {
                    Debug.Log("TRACKING MISSION: \"" + tracker + "\", with verb: \"" + verb + "\" value: " + value + " (Previous value: " + TotalCount + ")");
                }
                increment += value;
                // For example, count 40, increment 0, target 50: tracking a value of 10 makes
                // TotalCount 50, which is at least 50, so the mission completes. A target of 0
                // completes on the first accepted event.
                if (TotalCount >= target)
                {
                    completed = true;
                }
                return true;
            }

            /// <summary>
            /// Evaluated against live game state on every Track call, so the same mission can
            /// accept one event and refuse the next.
            /// </summary>
            public bool RequirementsMet
            {
                get
                {
                    // A mission with no requirement type or no requirement value has no
                    // requirement and always passes.
                    if (string.IsNullOrEmpty(requirementType) || string.IsNullOrEmpty(requirementValue))
                    {
                        return true;
                    }

                    switch (requirementType)
                    {
                        case TRACK_GAMEMODE:
                            // Passes only while the current game mode's id equals the required
                            // value.
                            return GameMode.Current.GameModeID == requirementValue;
                        case "suit":
                        case "ball":
                        case "trail":
                        case "emote":
                        case "head":
                            // For these item slots, the required value is an item identifier that
                            // must currently be equipped.
                            return CustomizationHelper.IsEquipped(requirementValue);
                        case "suitRarity":
                        case "projectileRarity":
                        case "trailRarity":
                        case "emoteRarity":
                        case "headRarity":
                            {
                                // Common is only the default here; each listed requirement type
                                // overwrites it with the rarity of the matching equipped item.
                                var rarity = InventoryItem.ItemRarities.Common;
                                switch (requirementType)
                                {
                                    case "suitRarity":
                                        rarity = GameManager.Player.rig.customization.Suit.Rarity;
                                        break;
                                    case "projectileRarity":
                                        rarity = GameManager.Player.rig.customization.Projectile.Rarity;
                                        break;
                                    case "trailRarity":
                                        rarity = GameManager.Player.rig.customization.Trail.Rarity;
                                        break;
                                    case "emoteRarity":
                                        rarity = GameManager.Player.rig.customization.Emote.Rarity;
                                        break;
                                    case "headRarity":
                                        rarity = GameManager.Player.rig.customization.Head.Rarity;
                                        break;
                                }

                                int rarityValueRequ = 0;
                                // If the value does not parse, rarityValueRequ stays 0. Every
                                // rarity listed below then passes.
                                int.TryParse(requirementValue, out rarityValueRequ);

                                // Rarities are ranked Common 0 to Special 4, and the equipped item
                                // must be at or above the required rank. For example, a required
                                // value of "2" fails with a Rare item (2 > 1) and passes with an
                                // Epic item (2 <= 2).
                                switch (rarity)
                                {
                                    case InventoryItem.ItemRarities.Common:
                                        return rarityValueRequ <= 0;
                                    case InventoryItem.ItemRarities.Rare:
                                        return rarityValueRequ <= 1;
                                    case InventoryItem.ItemRarities.Epic:
                                        return rarityValueRequ <= 2;
                                    case InventoryItem.ItemRarities.Legendary:
                                        return rarityValueRequ <= 3;
                                    case InventoryItem.ItemRarities.Special:
                                        return rarityValueRequ <= 4;
                                    default:
                                        return false;
                                }
                            }
                        case "noPowerup":
                            // The value names one powerup tracker key, or "any" to check all five.
                            // Any recorded use of a checked powerup in the current tracking data
                            // fails the requirement. For the shield, activations are counted
                            // instead of pickups.
                            if (requirementValue == MissionModel.TRACK_POWERUP_SUPER_KICK || requirementValue == "any")
                            {
                                if (TrackingManager.CurrentTrackingData.SuperKickPickups > 0)
                                {
                                    return false;
                                }
                            }

                            if (requirementValue == MissionModel.TRACK_POWERUP_SHIELD || requirementValue == "any")
                            {
                                if (TrackingManager.CurrentTrackingData.ShieldActivations > 0)
                                {
                                    return false;
                                }
                            }

                            if (requirementValue == MissionModel.TRACK_POWERUP_SUPER_MAGNET || requirementValue == "any")
                            {
                                if (TrackingManager.CurrentTrackingData.SuperMagnetPickups > 0)
                                {
                                    return false;
                                }
                            }

                            if (requirementValue == MissionModel.TRACK_POWERUP_COIN_MULTIPLIER || requirementValue == "any")
                            {
                                if (TrackingManager.CurrentTrackingData.CoinMultiplierPickups > 0)
                                {
                                    return false;
                                }
                            }

                            if (requirementValue == MissionModel.TRACK_POWERUP_SCORE_MULTIPLIER || requirementValue == "any")
                            {
                                if (TrackingManager.CurrentTrackingData.ScoreMutliplierPickups > 0)
                                {
                                    return false;
                                }
                            }
                            break;
                        // A duration requirement never blocks tracking here.
                        case MissionModel.VERB_DURATION:
                            break;
                    }
                    // Requirement types not listed above also pass.
                    return true;
                }
            }

            /// <summary>
            /// Confirmed server count plus local unsent progress. Track compares this sum with the
            /// target.
            /// </summary>
            public int TotalCount
            {
                get
                {
                    return count + increment;
                }
            }
        }
    }
}
