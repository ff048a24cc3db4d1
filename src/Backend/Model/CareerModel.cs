/*
 * A static career layout of arenas, each holding tiers, each holding levels. It is kept in the
 * public arenas array, with lookups that turn string ids into array indices. Most lookups catch
 * any exception, such as a null array or an index out of range, log it, and return null or -1.
 * GetLevelsForArena flattens an arena's levels in tier order and, as a side effect, writes each
 * tier's firstLevelIdx and lastLevelIdx. Those fields are meaningful only after it has run for
 * that arena. GetLevelIndexForArena's global count uses the same flattening order.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Model
{
    public class CareerModel
    {
        public CareerModel()
        {

        }

        /// <summary>
        /// This stays null until assigned from outside. The lookups below turn the resulting
        /// exception into null or -1 through their catch blocks.
        /// </summary>
        public Arena[] arenas = null;

        public Arena[] GetArenas()
        {
            return arenas;
        }
        
        public Tier[] GetTiersForArena(int arenaIndex)
        {
            try
            {
                // A bad index or null arena is caught and logged, and null is returned.
                return arenas[arenaIndex].tiers;
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to get tiers for arena " + arenaIndex + ": " + ex.Message);
            }
            return null;
        }

        public Level[] GetLevelsForTier(int arenaIndex, Service.CareerService.Tier tier)
        {
            // The enum is cast straight to an int, so the order of its members must match the
            // order of the tiers array.
            return GetLevelsForTier(arenaIndex, (int)tier);
        }

        public Level[] GetLevelsForTier(int arenaIndex, int tierIndex)
        {
            try
            {
                return arenas[arenaIndex].tiers[tierIndex].levels;
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to get levels for arena " + arenaIndex + ", tier: " + tierIndex + ": " + ex.Message);
            }
            return null;
        }

        public Level[] GetLevelsForArena(int arenaIndex)
        {
            List<Level> levels = new List<Level>();
            // If the tiers lookup fails, it returns null and the result is an empty array, not
            // null.
            Tier[] tierArray = GetTiersForArena(arenaIndex);
            if (tierArray != null && tierArray.Length > 0)
            {
                for (int i = 0; i < tierArray.Length; i++)
                {
                    Tier thisTier = tierArray[i];
                    if (thisTier != null && thisTier.levels != null && thisTier.levels.Length > 0)
                    {
                        // Example: tiers with 3 and 2 levels give tier 0 the range 0 to 2 and tier
                        // 1 the range 3 to 4. Null or empty tiers are skipped and keep their
                        // earlier values, -1 by default.
                        thisTier.firstLevelIdx = levels.Count;
                        for (int j = 0; j < thisTier.levels.Length; j++)
                        {
                            levels.Add(thisTier.levels[j]);
                        }
                        thisTier.lastLevelIdx = levels.Count - 1;
                    }
                }
            }
            return levels.ToArray();
        }

        public int GetArenaIndexById(string arenaId)
        {
            try
            {
                // This is a linear search with ordinal string equality, and the first arena with a
                // matching id wins. A null arenas array or a null entry is caught and gives -1.
                for (int i = 0; i < arenas.Length; i++)
                {
                    if (arenas[i].id == arenaId)
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to get arena index for arena " + arenaId + ": " + ex.Message);
            }
            return -1;
        }

        public int GetArenaIndexByLevelId(string levelId)
        {
            try
            {
                int numArena = arenas.Length;

                    // Every level of every tier of every arena is scanned in order. A null tiers
                    // or levels array anywhere before the match throws, so the catch returns -1.
                    for (int arenaLoop = 0; arenaLoop < numArena; arenaLoop++)
                    {
                        int numTiers = arenas[arenaLoop].tiers.Length;

                        for (int i = 0; i < arenas[arenaLoop].tiers.Length; i++)
                        {
                            int numLevels = arenas[arenaLoop].tiers[i].levels.Length;

                            for (int j = 0; j < numLevels; j++)
                        {
                            if (arenas[arenaLoop].tiers[i].levels[j].id == levelId)
                            {
                                return arenaLoop;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to get arena index for level Id " + levelId + ": " + ex.Message);
            }
            return -1;
        }

        public int GetTierIndexById(string arenaId, string tierId)
        {
            // An unknown arena id gives -1. Indexing arenas with -1 then throws inside the
            // overload, so that call logs and also returns -1.
            int arenaIndex = GetArenaIndexById(arenaId);
            return GetTierIndexById(arenaIndex, tierId);
        }

        public int GetTierIndexById(int arenaIndex, string tierId)
        {
            try
            {
                Tier[] tierArray = arenas[arenaIndex].tiers;
                for (int i = 0; i < tierArray.Length; i++)
                {
                    if (tierArray[i].id == tierId)
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to get tier index for arena " + arenaIndex + ", tier: " + tierId + ": " + ex.Message);
            }
            return -1;
        }

        public int GetLevelIndexForArena(string arenaId, string tierId, string levelId, bool globalCount = true)
        {
            int arenaIndex = GetArenaIndexById(arenaId);
            int tierIndex = GetTierIndexById(arenaIndex, tierId);
            return GetLevelIndexForArena(arenaIndex, tierIndex, levelId, globalCount);
        }

        /// <summary>
        /// Example: with tiers of 3 and 2 levels, a matching level at position 1 of tier 1 returns
        /// 4 globally (3 + 1) or 1 locally. The id must match inside tierIndex, so the same id in
        /// another tier is not found.
        /// </summary>
        public int GetLevelIndexForArena(int arenaIndex, int tierIndex, string levelId, bool globalCount = true)
        {
            try
            {
                Tier[] tierArray = GetTiersForArena(arenaIndex);
                int count = 0;
                for (int i = 0; i < tierArray.Length; i++)
                {
                    Tier tier = tierArray[i];
                    if (tier != null && tier.levels != null && tier.levels.Length > 0)
                    {
                        for (int j = 0; j < tier.levels.Length; j++)
                        {
                            if (i == tierIndex && tier.levels[j].id == levelId)
                            {
                                if (globalCount)
                                {
                                    // global index (used for switch to scroll to right level)
                                    return count;
                                }
                                else
                                {
                                    // return local index for each tier (used for progression marker etc.)
                                    return j;
                                }
                            }
                            // The count only advances through non-null, non-empty tiers, which
                            // matches the order GetLevelsForArena uses to flatten.
                            count++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to get level index for arena " + arenaIndex + ", tier: " + tierIndex + ", level: " + levelId + ": " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// One arena in the layout, matched by id through ordinal string comparison.
        /// </summary>
        public class Arena
        {
            public Arena() { }

            public string id = string.Empty;

            public int levelRequired;

            public float arenaBonus;

            public Tier[] tiers;
        }

        /// <summary>
        /// One tier of an arena. bonusMultiplier defaults to 1.0 when not set.
        /// </summary>
        public class Tier
        {
            public Tier() { }

            public float tierBonus;

            public Level[] levels;

            public string id = string.Empty;

            public string arenaId = string.Empty;

            public float bonusMultiplier = 1.0f;

            //fields recieved at runtime 
            public string bossReward = string.Empty;
            /// <summary>
            /// Both fields stay -1 until GetLevelsForArena has flattened this tier's arena.
            /// </summary>
            public int firstLevelIdx = -1;
            public int lastLevelIdx = -1;
        }

        /// <summary>
        /// One level of a tier, which also records its arena id and tier id.
        /// </summary>
        public class Level
        {
            public Level() { }

            public string id = string.Empty;

            public string arenaId = string.Empty;

            public string tierId = string.Empty;

            public Type type;

            public int minSpeed;

            public int maxSpeed;

            public string reward = string.Empty;

            public int streak;

            public int speedLevel;

            /// <summary>
            /// A level's type is Normal by default, since Normal is the enum's first member.
            /// </summary>
            public enum Type
            {
                Normal,
                Boss,
                Streak,
            }
        }
    }
}
