/*
 * Builds the career layout from server data as a tree in which each arena's tiers and each tier's
 * levels are rebuilt as new arrays whenever the data lists them. Control runs from the career
 * overload down through the arena and tier overloads to the level overload. Each parent stamps its
 * ids onto a child before the child reads its own entry, and for tiers it also passes down the
 * speed bounds. Optional bonus data adds a per-arena bonus scaled by arena position and a per-tier
 * bonus looked up by tier id.
 */
using System.Collections.Generic;
using Backend.Model;
using Backend.Service;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Model
{
    public static class CareerModelMapper
    {
        /// <summary>
        /// Null or empty data returns the career untouched with its previous arenas; otherwise the
        /// whole arena array is replaced.
        /// </summary>
        public static CareerModel UpdateData(this CareerModel career, List<GSData> data, GSData bonuses)
        {
            if (data != null
                && data.Count > 0)
            {
                if (Defines.VerboseLogging)
                {
                    Debug.Log("Updating CareerModel");
                }

                career.arenas = new CareerModel.Arena[data.Count];
                // The bonus grows linearly with arena position: with a multiplier of 0.5 the
                // arenas get 0, 0.5, 1.0 and so on. Value is read unconditionally, so bonuses,
                // when given, must hold ARENA_BONUS_MULTIPLIER as a float.
                float multiplier = 0.0f;
                if (bonuses != null)
                    multiplier = bonuses.GetFloat("ARENA_BONUS_MULTIPLIER").Value;
                for (int i = 0; i < data.Count; i++)
                {
                    CareerModel.Arena arena = new CareerModel.Arena();
                    arena.UpdateData(data[i], bonuses);

                    if (bonuses != null)
                    {
                        arena.arenaBonus = i * multiplier;
                    }
                    career.arenas[i] = arena;
                }
            }

            return career;
        }

        public static CareerModel.Arena UpdateData(this CareerModel.Arena arena, GSData data, GSData bonuses)
        {
            if (data != null)
            {
                if (data.ContainsKey("id"))
                {
                    arena.id = data.GetString("id");
                }

                int value;

                // TryGetInt leaves levelRequired as it was when the key is absent or unreadable.
                if (data.TryGetInt("levelRequired", out value))
                {
                    arena.levelRequired = value;
                }

                if (Defines.VerboseLogging)
                {
                    Debug.Log("Updating arena " + arena.id + "\n" +
                              "- levelRequired: " + arena.levelRequired);
                }
                // The per-tier map is keyed by the upper-cased tier id and must hold every tier id
                // produced below, since its Value is read unconditionally.
                GSData multiplier = null;
                if (bonuses != null)
                    multiplier = bonuses.GetGSData("ARENA_TIER_BONUS");
                if (data.ContainsKey("tiers"))
                {
                    List<GSData> tiersData = data.GetGSDataList("tiers");
                    arena.tiers = new CareerModel.Tier[tiersData.Count];
                    for (int i = 0; i < arena.tiers.Length; i++)
                    {
                        CareerModel.Tier tier = new CareerModel.Tier();
                        // Tier ids come from list position through CareerService.GetTier, not from
                        // the data, so server order decides which tier an entry becomes. id and
                        // arenaId are set before tier.UpdateData because that call copies both
                        // onto each level.
                        tier.id = CareerService.GetTier(i).ToString();
                        if(multiplier != null)
                            tier.tierBonus = multiplier.GetFloat(tier.id.ToUpper()).Value;
                        tier.arenaId = arena.id;
                        tier.UpdateData(tiersData[i]);
                        arena.tiers[i] = tier;
                    }
                }
            }

            return arena;
        }

        public static CareerModel.Tier UpdateData(this CareerModel.Tier tier, GSData data)
        {
            if (data != null)
            {
                // Tier speed bounds are defaults for every level and are overridden by the level's
                // own keys; a missing tier key yields 0. With tier minSpeed 10 and a level
                // carrying only maxSpeed 20, the level ends with 10 and 20.
                int min = 0;
                data.TryGetInt("minSpeed", out min);
                int max = 0;
                data.TryGetInt("maxSpeed", out max);
                float value;
                if (data.TryGetFloat("bonusMultiplier", out value))
                {
                    tier.bonusMultiplier = value;
                }

                if (Defines.VerboseLogging)
                {
                    Debug.Log("Updating tier\n" +
                              "- bonusMultiplier: " + tier.bonusMultiplier);
                }
                if (data.ContainsKey("levels"))
                {
                    List<GSData> levelsData = data.GetGSDataList("levels");
                    tier.levels = new CareerModel.Level[levelsData.Count];
                    for (int i = 0; i < levelsData.Count; i++)
                    {
                        GSData levelData = levelsData[i];
                        CareerModel.Level level = new CareerModel.Level();
                        level.minSpeed = min;
                        level.maxSpeed = max;
                        level.tierId = tier.id;
                        level.arenaId = tier.arenaId;
                        level.UpdateData(levelData);
                        tier.levels[i] = level;
                    }
                }
            }

            return tier;
        }

        public static CareerModel.Level UpdateData(this CareerModel.Level level, GSData data)
        {
            if (data != null)
            {
                if (data.ContainsKey("id"))
                {
                    level.id = data.GetString("id");
                }
                
                int value;
                if (data.TryGetInt("minSpeed", out value))
                {
                    level.minSpeed = value;
                }

                if (data.TryGetInt("maxSpeed", out value))
                {
                    level.maxSpeed = value;
                }

                if (data.TryGetInt("streak", out value))
                {
                    level.streak = value;
                }
                if (data.TryGetInt("speedLevel", out value))
                {
                    level.speedLevel = value;
                }

                if (data.ContainsKey("reward"))
                {
                    level.reward = data.GetString("reward");
                }

                // A boss key, whatever its value, wins over a streak, and a positive streak gives
                // Streak: streak 3 alone gives Streak, streak 3 with boss gives Boss, and streak 0
                // without boss gives Normal.
                level.type = CareerModel.Level.Type.Normal;
                if (data.ContainsKey("boss"))
                {
                    level.type = CareerModel.Level.Type.Boss;
                }
                else if (level.streak > 0)
                {
                    level.type = CareerModel.Level.Type.Streak;
                }

                if (Defines.VerboseLogging)
                {
                    Debug.Log("Updating level " + level.id + "\n" +
                              "- type: " + level.type + "\n" +
                              "- minSpeed: " + level.minSpeed + "\n" +
                              "- maxSpeed: " + level.maxSpeed + "\n" +
                              "- streak: " + level.streak + "\n" +
                              "- reward: " + level.reward);
                }
            }

            return level;
        }
    }
}
