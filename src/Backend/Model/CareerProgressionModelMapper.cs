/*
 * Merges a player's career progress from server data into nested dictionaries of arenas, tiers and
 * levels keyed by the data's own keys. Each overload walks the entries of its GSData, reuses an
 * existing child when the lookup finds one or adds a new one, then passes the entry's value down
 * to the next overload. Entries are only added or updated, never removed, so children missing from
 * later data keep their old state.
 */
using Backend.Model;
using Backend.Service;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Model
{
    static class CareerProgressionModelMapper
    {
        public static CareerProgressionModel UpdateData(this CareerProgressionModel career, GSData data)
        {
            if (data != null)
            {
                // A value that is not a GSData reaches the arena overload as null, so the arena is
                // still added but left empty.
                foreach (var item in data.BaseData)
                {
                    CareerProgressionModel.Arena arena;
                    if (!career.TryGetArena(item.Key, out arena))
                    {
                        arena = new CareerProgressionModel.Arena();
                        career.arenas.Add(item.Key, arena);
                    }
                    arena.UpdateData(item.Value as GSData);
                }
            }

            return career;
        }

        public static CareerProgressionModel.Arena UpdateData(this CareerProgressionModel.Arena arena, GSData data)
        {
            if (data != null)
            {
                foreach (var item in data.BaseData)
                {
                    CareerProgressionModel.Tier tier;
                    if(!arena.TryGetTier(CareerService.GetTier(item.Key), out tier))
                    {
                        tier = new CareerProgressionModel.Tier();
                        arena.tiers.Add(item.Key, tier);
                    }
                    tier.UpdateData(item.Value as GSData);
                }
            }

            return arena;
        }

        public static CareerProgressionModel.Tier UpdateData(this CareerProgressionModel.Tier tier, GSData data)
        {
            if (data != null)
            {
                foreach (var item in data.BaseData)
                {
                    CareerProgressionModel.Level level;
                    // A key seen in an earlier update reuses the stored level, so repeated updates
                    // merge into it.
                    if (!tier.TryGetLevel(item.Key, out level))
                    {
                        level = new CareerProgressionModel.Level();
                        tier.levels.Add(item.Key, level);
                    }
                    if (Defines.VerboseLogging)
                    {
                        Debug.Log("Updating level progression for " + item.Key);
                    }
                    level.UpdateData(item.Value as GSData);
                }
            }

            return tier;
        }

        /// <summary>
        /// Counters and time keep their previous values when missing, but timerId is reset to an
        /// empty string, so a level without a timer entry ends with no timer id. rank is read
        /// through Value, so a present rank must be an int.
        /// </summary>
        public static CareerProgressionModel.Level UpdateData(this CareerProgressionModel.Level level, GSData data)
        {
            if (data != null)
            {
                int value;
                if (data.TryGetInt("position", out value))
                {
                    level.position = value;
                }

                if (data.TryGetInt("plays", out value))
                {
                    level.plays = value;
                }

                // time is a long; through MapperUtils.TryGetLong it falls back to parsing a string
                // form.
                long timeValue = 0;
                if (data.TryGetLong("time", out timeValue))
                {
                    level.time = timeValue;
                }

                if (data.TryGetInt("currentStreak", out value))
                {
                    level.currentStreak = value;
                }

                if (data.ContainsKey("levels"))
                {
                    // The list is replaced wholesale by the strings under levels.
                    level.currentLevels = data.GetStringList("levels").ToArray();
                }

                if (data.ContainsKey("timer"))
                {
                    level.timerId = data.GetString("timer");
                }
                else
                {
                    level.timerId = string.Empty;
                }

                if (data.ContainsKey("rank"))
                {
                    level.rank = data.GetInt("rank").Value;
                }

                if (Defines.VerboseLogging)
                {
                    Debug.Log("- position: " + level.position + "\n" +
                              "- plays: " + level.plays + "\n" +
                              "- time: " + level.time + "\n" +
                              "- currentStreak: " + level.currentStreak + "\n" +
                              "- currentLevels: " + level.currentLevels);
                }
            }

            return level;
        }
    }
}
