/*
 * Maps power-up data from the server onto a single PowerUpModel that holds a separate set of
 * fields for each of five power-ups. UpdatePowerUps feeds each list entry to UpdatePowerUp, which
 * turns the entry's shortCode into a power-up kind and hands the entry to the matching Map method.
 * Every Map method reads the same four things, count, level, value and a nested cost with currency
 * type and amount, into that power-up's own fields. Only keys that are present overwrite fields,
 * so entries can update a model piecemeal.
 */
using System.Collections.Generic;
using Backend.Model;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Model
{
    static class PowerUpsModelMapper
    {
        /// <summary>
        /// A null model is replaced by a new one before the loop. Entries are applied in list
        /// order, so when two entries resolve to the same power-up, the later one wins for the keys
        /// it carries.
        /// </summary>
        public static PowerUpModel UpdatePowerUps(this PowerUpModel model, List<GSData> data)
        {
            if(model == null)
                model = new PowerUpModel();
            if (data != null)
            {
                int size = data.Count;
                for (int i = 0; i < size; i++)
                {
                    GSData item = data[i];
                    model.UpdatePowerUp(item);
                }
            }
            return model;
        }

        /// <summary>
        /// data must not be null. An entry without shortCode is ignored, and because
        /// ConvertPuShortCode falls back to Shield, an entry with an unrecognised code updates the
        /// shield fields.
        /// </summary>
        public static PowerUpModel UpdatePowerUp(this PowerUpModel model, GSData data)
        {
            if (model == null)
                model = new PowerUpModel();
            if (data.ContainsKey("shortCode"))
            {
                string shortCode = data.GetString("shortCode");
                var puData         = ConvertPuShortCode(shortCode);
                switch (puData)
                {
                    case PowerUpModel.Powerups.Shield:
                        MapShield(model, data);
                        break;
                    case PowerUpModel.Powerups.SuperKick:
                        MapSuperKick(model, data);
                        break;
                    case PowerUpModel.Powerups.SuperMagnet:
                        MapSuperMagnet(model, data);
                        break;
                    case PowerUpModel.Powerups.CoinMultiplier:
                        MapCoinMultiplier(model, data);
                        break;
                    case PowerUpModel.Powerups.ScoreMultiplier:
                        MapScoreMultiplier(model, data);
                        break;
                }
            }

            return model;
        }

        /// <summary>
        /// count goes to the owned amount and value to the duration. currencyType is turned into a
        /// currency by ServiceHelper.GetCurrency, and the cost amount becomes the price. Each
        /// numeric key is read through Value, so it must hold an int.
        /// </summary>
        private static void MapShield(PowerUpModel model, GSData data)
        {
            if (data.ContainsKey("count"))
            {
                model.shieldAmount = data.GetInt("count").Value;
            }

            if (data.ContainsKey("level"))
            {
                model.shieldLevel = data.GetInt("level").Value;
            }

            if (data.ContainsKey("value"))
            {
                model.shieldDuration = data.GetInt("value").Value;
            }

            if (data.ContainsKey("cost"))
            {
                // cost is a nested object, and either of its keys may be missing on its own.
                GSData cost = data.GetGSData("cost");
                if (cost.ContainsKey("currencyType"))
                {
                    model.shieldCurrencyType = ServiceHelper.GetCurrency(cost.GetString("currencyType"));
                }

                if (cost.ContainsKey("amount"))
                {
                    model.shieldCost = cost.GetInt("amount").Value;
                }
            }
        }

        private static void MapSuperKick(PowerUpModel model, GSData data)
        {
            if (data.ContainsKey("count"))
            {
                model.superKickAmount = data.GetInt("count").Value;
            }

            if (data.ContainsKey("level"))
            {
                model.superKickLevel = data.GetInt("level").Value;
            }

            if (data.ContainsKey("value"))
            {
                // For the super kick, value is a distance rather than a duration.
                model.superKickDistance = data.GetInt("value").Value;
            }

            if (data.ContainsKey("cost"))
            {
                GSData cost = data.GetGSData("cost");
                if (cost.ContainsKey("currencyType"))
                {
                    model.superKickCurrencyType = ServiceHelper.GetCurrency(cost.GetString("currencyType"));
                }

                if (cost.ContainsKey("amount"))
                {
                    model.superKickCost = cost.GetInt("amount").Value;
                }
            }
        }

        /// <summary>
        /// Reads count, level, value and cost the same way as MapShield, writing the super magnet
        /// fields.
        /// </summary>
        private static void MapSuperMagnet(PowerUpModel model, GSData data)
        {
            if (data.ContainsKey("count"))
            {
                model.superMagnetAmount = data.GetInt("count").Value;
            }

            if (data.ContainsKey("level"))
            {
                model.superMagnetLevel = data.GetInt("level").Value;
            }

            if (data.ContainsKey("value"))
            {
                model.superMagnetDuration = data.GetInt("value").Value;
            }

            if (data.ContainsKey("cost"))
            {
                GSData cost = data.GetGSData("cost");
                if (cost.ContainsKey("currencyType"))
                {
                    model.superMagnetCurrencyType = ServiceHelper.GetCurrency(cost.GetString("currencyType"));
                }

                if (cost.ContainsKey("amount"))
                {
                    model.superMagnetCost = cost.GetInt("amount").Value;
                }
            }
        }

        /// <summary>
        /// Reads the same four keys, writing the coin multiplier fields.
        /// </summary>
        private static void MapCoinMultiplier(PowerUpModel model, GSData data)
        {
            if (data.ContainsKey("count"))
            {
                model.coinMultiplierAmount = data.GetInt("count").Value;
            }

            if (data.ContainsKey("level"))
            {
                model.coinMultiplierLevel = data.GetInt("level").Value;
            }

            if (data.ContainsKey("value"))
            {
                model.coinMultiplierDuration = data.GetInt("value").Value;
            }

            if (data.ContainsKey("cost"))
            {
                GSData cost = data.GetGSData("cost");
                if (cost.ContainsKey("currencyType"))
                {
                    model.coinMultiplierCurrencyType = ServiceHelper.GetCurrency(cost.GetString("currencyType"));
                }

                if (cost.ContainsKey("amount"))
                {
                    model.coinMultiplierCost = cost.GetInt("amount").Value;
                }
            }
        }

        /// <summary>
        /// Reads the same four keys, writing the score multiplier fields.
        /// </summary>
        private static void MapScoreMultiplier(PowerUpModel model, GSData data)
        {
            if (data.ContainsKey("count"))
            {
                model.scoreMultiplierAmount = data.GetInt("count").Value;
            }

            if (data.ContainsKey("level"))
            {
                model.scoreMultiplierLevel = data.GetInt("level").Value;
            }

            if (data.ContainsKey("value"))
            {
                model.scoreMultiplierDuration = data.GetInt("value").Value;
            }

            if (data.ContainsKey("cost"))
            {
                GSData cost = data.GetGSData("cost");
                if (cost.ContainsKey(("currencyType")))
                {
                    model.scoreMultiplierCurrencyType = ServiceHelper.GetCurrency(cost.GetString("currencyType"));
                }

                if (cost.ContainsKey("amount"))
                {
                    model.scoreMultiplierCost = cost.GetInt("amount").Value;
                }
            }
        }

        /// <summary>
        /// Accepts each power-up code with or without the _GET suffix, so both forms resolve to the
        /// same kind; for example PU_SUPER_KICK_GET and PU_SUPER_KICK both give SuperKick. Null or
        /// any other code returns Shield.
        /// </summary>
        public static PowerUpModel.Powerups ConvertPuShortCode(string shortCode)
        {
            if (shortCode != null)
            {
                switch (shortCode)
                {
                    case "PU_SHIELD_GET":
                    case "PU_SHIELD":
                        return PowerUpModel.Powerups.Shield;
                    case "PU_SUPER_KICK_GET":
                    case "PU_SUPER_KICK":
                        return PowerUpModel.Powerups.SuperKick;
                    case "PU_SUPER_MAGNET_GET":
                    case "PU_SUPER_MAGNET":
                        return PowerUpModel.Powerups.SuperMagnet;
                    case "PU_COIN_MULTIPLIER_GET":
                    case "PU_COIN_MULTIPLIER":
                        return PowerUpModel.Powerups.CoinMultiplier;
                    case "PU_SCORE_MULTIPLIER_GET":
                    case "PU_SCORE_MULTIPLIER":
                        return PowerUpModel.Powerups.ScoreMultiplier;
                }
            }

            return PowerUpModel.Powerups.Shield;
        }
    }
}
