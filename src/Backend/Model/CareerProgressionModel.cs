/*
 * The player's career progress, held as nested dictionaries keyed by id: arenas, then tiers, then
 * levels. Having a key is what counts as unlocked, so every Unlocked check is just a key lookup.
 * The TryGet methods walk down the levels in turn and stop at the first missing key, setting the
 * out value to null and returning false. The counting members sum from the levels up:
 * GetPositionCount counts levels with a given position, and FinishedLevelCount counts levels whose
 * position is not 0.
 */
using System.Collections.Generic;
using Backend.Service;

namespace Backend.Model
{
    public class CareerProgressionModel
    {
        public Dictionary<string, Arena> arenas = new Dictionary<string, Arena>();

        public bool TryGetArena(string arenaId, out Arena arena)
        {
            return arenas.TryGetValue(arenaId, out arena);
        }

        /// <summary>
        /// The out parameter is named league but holds a Tier from this model.
        /// </summary>
        public bool TryGetTier(string arenaId, string tierId, out Tier league)
        {
            Arena arena;
            if (TryGetArena(arenaId, out arena))
            {
                return arena.TryGetTier(tierId, out league);
            }
            // Out parameters must be assigned on every path, so a missing arena gives null.
            league = null;
            return false;
        }

        public bool TryGetLevel(string arenaId, string tierId, string levelId, out Level level)
        {
            Tier league;
            if (TryGetTier(arenaId, tierId, out league))
            {
                return league.TryGetLevel(levelId, out level);
            }
            level = null;
            return false;
        }

        public bool ArenaUnlocked(string arenaId)
        {
            return arenas.ContainsKey(arenaId);
        }

        public bool TierUnlocked(string arenaId, string tierId)
        {
            Arena arena;
            return TryGetArena(arenaId, out arena) && arena.tiers.ContainsKey(tierId);
        }

        public bool LevelUnlocked(string arenaId, string tierId, string levelId)
        {
            Tier league;
            return TryGetTier(arenaId, tierId, out league) && league.levels.ContainsKey(levelId);
        }

        /// <summary>
        /// This counts levels with exactly this position across all arenas. Position 0 is also what
        /// the finished counts treat as not finished.
        /// </summary>
        public int GetPositionCount(int position)
        {
            int count = 0;
            foreach (KeyValuePair<string, Arena> pair in arenas)
            {
                count += pair.Value.GetPositionCount(position);
            }
            return count;
        }

        public int FinishedLevelCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<string, Arena> pair in arenas)
                {
                    count += pair.Value.FinishedLevels;
                }
                return count;
            }
        }

        public class Arena
        {
            public Dictionary<string, Tier> tiers = new Dictionary<string, Tier>();

            /// <summary>
            /// The enum member's name is upper-cased before the lookup, so an enum member named Abc
            /// looks up "ABC". Tier keys must be stored in upper case for this overload to match.
            /// </summary>
            public bool TryGetTier(CareerService.Tier tierId, out Tier tier)
            {
                return TryGetTier(tierId.ToString().ToUpper(), out tier);
            }

            public bool TryGetTier(string tierId, out Tier tier)
            {
                // The dictionary uses the default string comparer, which is case-sensitive.
                return tiers.TryGetValue(tierId, out tier);
            }

            public int GetPositionCount(int position)
            {
                int count = 0;
                foreach (KeyValuePair<string, Tier> pair in tiers)
                {
                    count += pair.Value.GetPositionCount(position);
                }
                return count;
            }

            public int FinishedLevels
            {
                get
                {
                    int count = 0;
                    foreach (KeyValuePair<string, Tier> pair in tiers)
                    {
                        count += pair.Value.FinishedLevelCount;
                    }
                    return count;
                }
            }
        }

        public class Tier
        {
            public Dictionary<string, Level> levels = new Dictionary<string, Level>();

            public bool TryGetLevel(string levelId, out Level level)
            {
                return levels.TryGetValue(levelId, out level);
            }

            public bool Unlocked(string levelId)
            {
                return levels.ContainsKey(levelId);
            }

            public int GetPositionCount(int position)
            {
                int count = 0;
                foreach (KeyValuePair<string, Level> pair in levels)
                {
                    if (pair.Value.position == position)
                    {
                        ++count;
                    }
                }
                return count;
            }

            /// <summary>
            /// A level counts as finished when its position is not 0, and unlocked levels still at
            /// position 0 are left out.
            /// </summary>
            public int FinishedLevelCount
            {
                get
                {
                    int count = 0;
                    if (levels.Count > 0)
                    {
                        foreach (KeyValuePair<string, Level> pair in levels)
                        {
                            if (pair.Value.position != 0)
                            {
                                ++count;
                            }
                        }
                    }
                    return count;
                }
            }
        }

        public class Level
        {
            /// <summary>
            /// 0 counts as not finished in FinishedLevelCount.
            /// </summary>
            public int position;

            public int plays;

            public long time;

            public string timerId = string.Empty;

            /// <summary>
            /// The default of -1 stays until a cost is assigned.
            /// </summary>
            public int resumeCost = -1;

            public int rank = 0;

            public int currentStreak = 0;

            public string[] currentLevels;

            /// <summary>
            /// currentStreak is used as an index into currentLevels. With ["a","b","c"] and a
            /// streak of 1 this gives "b". An empty or missing array, or a streak at or past the
            /// end, logs a warning and gives an empty string.
            /// </summary>
            public string currentLevelId
            {
                get
                {
                    if (currentLevels != null && currentLevels.Length > 0 && currentStreak < currentLevels.Length)
                    {
                        return currentLevels[currentStreak];
                    }
                    UnityEngine.Debug.LogWarning("Trying to get current level for boss level progression. But levels don't contain any");
                    return string.Empty;
                }
            }
        }
    }
}
