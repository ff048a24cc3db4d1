/*
 * Holds the player's powerup state: inventory amounts, upgrade levels, costs and currencies, and
 * which powerups are active in the current run. Shield, magnet and multipliers are timed. Setting
 * a positive time turns a powerup's flag on, and setting zero or below turns it off. Turning a
 * flag off also clears its timer, and the flag getters report false whenever the current game mode
 * disallows powerups. Super kick has no countdown; it is a flag with a one-shot distance override.
 * Purchases go to the store service, and the response event adds to the local amounts. Consumption
 * lowers an amount locally and reports a debit, and the response may overwrite the amount through
 * PowerUpsModelMapper.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using System;
using DG.Tweening;
using GameSparks.Core;
using Backend.Service;
using UnityEngine;

namespace Backend.Model
{
    [Serializable]
    public class PowerUpModel
    {
        /// <summary>
        /// Each value is a distinct bit, so several powerups can be active together in
        /// enabledPowerups; for example, Shield | SuperMagnet = 5. The per-type lookups below match
        /// single values only.
        /// </summary>
        [Flags]
        public enum Powerups
        {
            Shield              = 1,
            SuperKick           = 2,
            SuperMagnet         = 4,
            CoinMultiplier      = 8,
            ScoreMultiplier     = 16
        }

        /// <summary>
        /// Raw active set. Always read it through the *Enabled getters, which also apply
        /// GameMode.Current.AllowPowerups.
        /// </summary>
        [EnumFlags]
        public Powerups enabledPowerups;
        /// <summary>
        /// Seconds used as the countdown start when the shield is triggered. The other *Duration
        /// fields play the same role for their powerups.
        /// </summary>
        public float shieldDuration = 5f;
        public int shieldAmount = 0;
        public int shieldLevel = 0;
        public int shieldCost = 0;
        public Currency shieldCurrencyType = Currency.None;
        public float superKickDistance = 150f;
        public int superKickAmount = 0;
        public int superKickLevel = 0;
        /// <summary>
        /// One-shot replacement for superKickDistance. Values of 0 or below mean no override.
        /// </summary>
        public float superKickDistanceOverride;
        public int superKickCost = 0;
        public Currency superKickCurrencyType = Currency.None;
        public float superMagnetDuration = 5f;
        public int superMagnetAmount = 0;
        public int superMagnetLevel = 0;
        public int superMagnetCost = 0;
        public Currency superMagnetCurrencyType = Currency.None;
        public float coinMultiplierDuration = 5f;
        public int coinMultiplierAmount = 0;
        public int coinMultiplierLevel = 0;
        public int coinMultiplierCost = 0;
        public Currency coinMultiplierCurrencyType = Currency.None;
        public float scoreMultiplierDuration = 5f;
        public int scoreMultiplierAmount = 0;
        public int scoreMultiplierLevel = 0;
        public int scoreMultiplierCost = 0;
        public Currency scoreMultiplierCurrencyType = Currency.None;

        /// <summary>
        /// Each one records the full duration at the moment of triggering, so a caller can compare
        /// it with the remaining time.
        /// </summary>
        float shieldMaxTime = 0f;
        float superKickMaxTime = 0f;
        float superMagnetMaxTime = 0f;
        float coinMultiplierMaxTime = 0f;
        float scoreMultiplierMaxTime = 0f;

        /// <summary>
        /// Remaining time per powerup. Writes should go through the properties so the enabled flags
        /// follow.
        /// </summary>
        private float shieldTime;
        private float superKickTime = 1f;
        private float superMagnetTime;
        private float coinMultiplierTime;
        private float scoreMultiplierTime;
        /// <summary>
        /// Holds the last non-null callback passed to PurchasePowerUp, and is shared by every
        /// purchase still in the queue.
        /// </summary>
        private Action<Powerups> purchaseCompleteCallback;
        /// <summary>
        /// Number of purchases still awaiting a store response. The event handler stays subscribed
        /// while this is above zero.
        /// </summary>
        private int queuedPurcases;

        public PowerUpModel()
        {
        }

        /// <summary>
        /// Starts the shield at full duration; the ShieldTime setter enables the flag. Also records
        /// a ShieldActivations tracking event. The mission "noPowerup" requirement reads a
        /// ShieldActivations counter from TrackingManager.
        /// </summary>
        public void TriggerShield()
        {
            ShieldTime = shieldDuration;
            shieldMaxTime = ShieldTime;
            AudioManager.PlaySFXClip("shieldPowerupOn", 1f);
            TrackingManager.Track(TrackingManager.Type.ShieldActivations);
        }

        /// <summary>
        /// Enables the kick flag directly, because this powerup has no countdown. An overrideValue
        /// of 0 keeps the default distance.
        /// </summary>
        public void TriggerSuperKick(float overrideValue = 0f)
        {
            superKickDistanceOverride = overrideValue;
            SuperKickEnabled = true;
            superKickMaxTime = 1f;
        }

        /// <summary>
        /// Same pattern as the shield: set the countdown, which enables the flag through the
        /// setter, then record the full time.
        /// </summary>
        public void TriggerSuperMagnet()
        {
            SuperMagnetTime = superMagnetDuration;
            superMagnetMaxTime = SuperMagnetTime;
        }

        public void TriggerCoinMultiplier()
        {
            CoinMultiplierTime = coinMultiplierDuration;
            coinMultiplierMaxTime = CoinMultiplierTime;
        }

        public void TriggerScoreMultiplier()
        {
            ScoreMultiplierTime = scoreMultiplierDuration;
            scoreMultiplierMaxTime = ScoreMultiplierTime;
        }

		/// <summary>
		/// Each setter below clears its bit. Every flag except super kick also zeroes its timer,
		/// and the super kick setter clears the distance override.
		/// </summary>
		public void Reset()
		{
			Debug.Log ("Reset Powerups");

			ShieldEnabled = false;
			SuperMagnetEnabled = false;
			SuperKickEnabled = false;
			CoinMultiplierEnabled = false;
			ScoreMultiplierEnabled = false;
		}

        public bool ShieldEnabled
        {
            get
            {
                return GameMode.Current.AllowPowerups && (enabledPowerups & Powerups.Shield) != 0;
            }
            set
            {
                // Setting true only sets the bit; it neither starts nor changes shieldTime.
                if (value)
                {
                    enabledPowerups |= Powerups.Shield;
                }
                else
                {
                    // The "off" sound plays only if the bit was actually set, so a repeated
                    // disable stays silent.
                    if ((enabledPowerups & Powerups.Shield) != 0)
                    {
                        AudioManager.PlaySFXClip("shieldPowerupOff", 1f);
                    }

                    enabledPowerups &= ~Powerups.Shield;
                    shieldTime = 0f;
                }
                Debug.Log("ShieldEnabled: " + ShieldEnabled);
            }
        }

        public float ShieldTime
        {
            get
            {
                return shieldTime;
            }

            set
            {
                shieldTime = value;

                // The sign of the new time drives the flag. For example, if the shield is enabled
                // and ShieldTime is set to -0.02, the flag is cleared and the disable path stores
                // shieldTime as 0.
                if (shieldTime > 0 && !ShieldEnabled)
                {
                    ShieldEnabled = true;
                }
                else if (shieldTime <= 0 && ShieldEnabled)
                {
                    ShieldEnabled = false;
                }
            }
        }

        public float ShieldMaxTime
        {
            get
            {
                return shieldMaxTime;
            }
        }

        public bool SuperKickEnabled
        {
            get
            {
                return GameMode.Current.AllowPowerups && (enabledPowerups & Powerups.SuperKick) != 0;
            }
            set
            {
                if (value)
                {
                    enabledPowerups |= Powerups.SuperKick;
                }
                else
                {
                    enabledPowerups &= ~Powerups.SuperKick;
                    // Turning the kick off also discards an override that was never used.
                    superKickDistanceOverride = 0f;
                }
                Debug.Log("SuperKickEnabled: " + SuperKickEnabled);
            }
        }

        /// <summary>
        /// Reading has a side effect: an override is returned once and then cleared. For example,
        /// after TriggerSuperKick(300), the first read gives 300 and the next gives 150 with the
        /// default field.
        /// </summary>
        public float SuperKickDistance
        {
            get
            {
                float distance = superKickDistance;
                if (superKickDistanceOverride > 0f)
                {
                    distance = superKickDistanceOverride;
                    superKickDistanceOverride = 0f;
                }
                return distance;
            }
            set
            {
                superKickDistance = value;
            }
        }

        /// <summary>
        /// Plain storage that starts at 1. Nothing in this class counts it down.
        /// </summary>
        public float SuperKickTime
        {
            get
            {
                return superKickTime;
            }

            set
            {
                superKickTime = value;
            }
        }

        public float SuperKickMaxTime
        {
            get
            {
                return superKickMaxTime;
            }
        }

        /// <summary>
        /// Same on/off and timer coupling as ShieldEnabled, without a sound.
        /// </summary>
        public bool SuperMagnetEnabled
        {
            get
            {
                return GameMode.Current.AllowPowerups && (enabledPowerups & Powerups.SuperMagnet) != 0;
            }
            set
            {
                if (value)
                {
                    enabledPowerups |= Powerups.SuperMagnet;
                }
                else
                {
                    enabledPowerups &= ~Powerups.SuperMagnet;
                    superMagnetTime = 0f;
                }

                Debug.Log("SuperMagnetEnabled: " + SuperMagnetEnabled);
            }
        }

        public float SuperMagnetTime
        {
            get
            {
                return superMagnetTime;
            }

            set
            {
                superMagnetTime = value;

                if (superMagnetTime > 0 && !SuperMagnetEnabled)
                {
                    SuperMagnetEnabled = true;
                }
                else if (superMagnetTime <= 0 && SuperMagnetEnabled)
                {
                    SuperMagnetEnabled = false;
                }
            }
        }

        public float SuperMagnetMaxTime
        {
            get
            {
                return superMagnetMaxTime;
            }
        }

        /// <summary>
        /// Same on/off and timer coupling as ShieldEnabled, without a sound.
        /// </summary>
        public bool CoinMultiplierEnabled
        {
            get
            {
                return GameMode.Current.AllowPowerups && (enabledPowerups & Powerups.CoinMultiplier) != 0;
            }
            set
            {
                if (value)
                {
                    enabledPowerups |= Powerups.CoinMultiplier;
                }
                else
                {
                    enabledPowerups &= ~Powerups.CoinMultiplier;
                    coinMultiplierTime = 0f;
                }
                Debug.Log("CoinMultiplierEnabled: " + CoinMultiplierEnabled);
            }
        }

        public float CoinMultiplierTime
        {
            get
            {
                return coinMultiplierTime;
            }

            set
            {
                coinMultiplierTime = value;

                if (coinMultiplierTime > 0 && !CoinMultiplierEnabled)
                {
                    CoinMultiplierEnabled = true;
                }
                else if (coinMultiplierTime <= 0 && CoinMultiplierEnabled)
                {
                    CoinMultiplierEnabled = false;
                }
            }
        }

        public float CoinMultiplierMaxTime
        {
            get
            {
                return coinMultiplierMaxTime;
            }
        }

        /// <summary>
        /// Same on/off and timer coupling as ShieldEnabled, without a sound.
        /// </summary>
        public bool ScoreMultiplierEnabled
        {
            get
            {
                return GameMode.Current.AllowPowerups && (enabledPowerups & Powerups.ScoreMultiplier) != 0;
            }
            set
            {
                if (value)
                {
                    enabledPowerups |= Powerups.ScoreMultiplier;
                }
                else
                {
                    enabledPowerups &= ~Powerups.ScoreMultiplier;
                    scoreMultiplierTime = 0f;
                }
                Debug.Log("ScoreMultiplierEnabled: " + ScoreMultiplierEnabled);
            }
        }

        public float ScoreMultiplierTime
        {
            get
            {
                return scoreMultiplierTime;
            }

            set
            {
                scoreMultiplierTime = value;

                if (scoreMultiplierTime > 0 && !ScoreMultiplierEnabled)
                {
                    ScoreMultiplierEnabled = true;
                }
                else if (scoreMultiplierTime <= 0 && ScoreMultiplierEnabled)
                {
                    ScoreMultiplierEnabled = false;
                }
            }
        }

        public float ScoreMultiplierMaxTime
        {
            get
            {
                return scoreMultiplierMaxTime;
            }
        }

        /// <summary>
        /// Owned inventory count for one powerup. A combined flag value such as Shield | SuperKick
        /// (3) falls through to 0.
        /// </summary>
        public int GetAmount(Powerups powerUpType)
        {
            switch (powerUpType)
            {
                case Powerups.Shield:
                    return shieldAmount;
                case Powerups.SuperKick:
                    return superKickAmount;
                case Powerups.SuperMagnet:
                    return superMagnetAmount;
                case Powerups.CoinMultiplier:
                    return coinMultiplierAmount;
                case Powerups.ScoreMultiplier:
                    return scoreMultiplierAmount;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Price of one unit in the currency given by GetCurrencyType. Combined or unknown values
        /// give 0.
        /// </summary>
        public int GetCost(Powerups powerUpType)
        {
            switch (powerUpType)
            {
                case Powerups.Shield:
                    return shieldCost;
                case Powerups.SuperKick:
                    return superKickCost;
                case Powerups.SuperMagnet:
                    return superMagnetCost;
                case Powerups.CoinMultiplier:
                    return coinMultiplierCost;
                case Powerups.ScoreMultiplier:
                    return scoreMultiplierCost;
                default:
                    return 0;
            }
        }

        public Currency GetCurrencyType(Powerups powerUpType)
        {
            switch (powerUpType)
            {
                case Powerups.Shield:
                    return shieldCurrencyType;
                case Powerups.SuperKick:
                    return superKickCurrencyType;
                case Powerups.SuperMagnet:
                    return superMagnetCurrencyType;
                case Powerups.CoinMultiplier:
                    return coinMultiplierCurrencyType;
                case Powerups.ScoreMultiplier:
                    return scoreMultiplierCurrencyType;
                default:
                    return Currency.None;
            }
        }

        /// <summary>
        /// Timed powerups are tested by remaining time alone, ignoring AllowPowerups. Super kick
        /// uses its enabled flag, because it has no timer.
        /// </summary>
        public bool GetIsActivated(Powerups powerUpType)
        {
            switch (powerUpType)
            {
                case Powerups.Shield:
                    return ShieldTime > 0;
                case Powerups.SuperKick:
                    return SuperKickEnabled;
                case Powerups.SuperMagnet:
                    return superMagnetTime > 0;
                case Powerups.CoinMultiplier:
                    return coinMultiplierTime > 0;
                case Powerups.ScoreMultiplier:
                    return scoreMultiplierTime > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps a single powerup to the short code used for store purchases and debit events.
        /// Combined or unknown values give an empty string.
        /// </summary>
        public static string GetShortCode(Powerups powerUpType)
        {
            switch (powerUpType)
            {
                case Powerups.Shield:
                    return "PU_SHIELD";
                case Powerups.SuperKick:
                    return "PU_SUPER_KICK";
                case Powerups.SuperMagnet:
                    return "PU_SUPER_MAGNET";
                case Powerups.CoinMultiplier:
                    return "PU_COIN_MULTIPLIER";
                case Powerups.ScoreMultiplier:
                    return "PU_SCORE_MULTIPLIER";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Can be called again before a response arrives; each call adds one to the queue count.
        /// </summary>
        public void PurchasePowerUp(Powerups powerUpType, Action<Powerups> purchaseCompleteCallback = null)
        {
            queuedPurcases++;
            // Removing before adding keeps exactly one subscription, however many purchases are
            // queued.
            StoreService.buyVirtualGoodsEvent -= PurchaseCallback;
            StoreService.buyVirtualGoodsEvent += PurchaseCallback;

            // A null callback leaves the previously stored one in place, so it may still be called
            // for this purchase.
            if (purchaseCompleteCallback != null)
            {
                this.purchaseCompleteCallback = purchaseCompleteCallback;
            }

            // The item name sent to the store is built from the enum name, for example
            // "powerUp_Shield".
            Services.StoreService.PurchaseVirtualGoods(GetShortCode(powerUpType), "powerUp_" + powerUpType.ToString(), false);
            // Currency is deducted locally as soon as the request is sent, without waiting for the
            // response.
            Services.UserService.User.DecreaseCurrency(GetCurrencyType(powerUpType), GetCost(powerUpType));
        }

        /// <summary>
        /// Handles every buyVirtualGoodsEvent raised while subscribed. Each event lowers the queue
        /// count by one, whatever was bought.
        /// </summary>
        private void PurchaseCallback(BuyVirtualGoodResponse response)
        {
            queuedPurcases--;
            Debug.Log("Power Ups :: Purchase Callback :: queuedPurcases : " + queuedPurcases);
            // Each bought item adds its quantity, cast to int, to the matching amount. Unknown
            // short codes change nothing and skip the callback.
            foreach (var item in response.BoughtItems)
            {                
                Debug.Log("Power Ups :: shortCode " + item.ShortCode + " :: quantity " + item.Quantity);
                bool itemFound = false;
                var powerUpType = Powerups.Shield;
                switch (item.ShortCode)
                {
                    case "PU_SHIELD":
                        itemFound = true;
                        powerUpType = Powerups.Shield;
                        shieldAmount += (int)item.Quantity;
                        break;
                    case "PU_SUPER_KICK":
                        itemFound = true;
                        powerUpType = Powerups.SuperKick;
                        superKickAmount += (int)item.Quantity;
                        break;
                    case "PU_SUPER_MAGNET":
                        itemFound = true;
                        powerUpType = Powerups.SuperMagnet;
                        superMagnetAmount += (int)item.Quantity;
                        break;
                    case "PU_COIN_MULTIPLIER":
                        itemFound = true;
                        powerUpType = Powerups.CoinMultiplier;
                        coinMultiplierAmount += (int)item.Quantity;
                        break;
                    case "PU_SCORE_MULTIPLIER":
                        itemFound = true;
                        powerUpType = Powerups.ScoreMultiplier;
                        scoreMultiplierAmount += (int)item.Quantity;
                        break;
                }
                if (itemFound && purchaseCompleteCallback != null)
                {
                    purchaseCompleteCallback(powerUpType);
                }
            }

            // Unsubscribes only once the queue is empty. For example, with two queued purchases,
            // the first response leaves 1 and the handler stays; the second leaves 0 and the
            // handler is removed.
            if (queuedPurcases == 0)
            {
                StoreService.buyVirtualGoodsEvent -= PurchaseCallback;
            }
        }

        /// <summary>
        /// Lowers the local amount at once, then reports a debit of one unit. Unknown values change
        /// no amount, but still send an event with an empty short code.
        /// </summary>
        public void ConsumePowerUp(Powerups powerUpType)
        {
            switch (powerUpType)
            {
                case Powerups.Shield:
                    shieldAmount--;
                    break;
                case Powerups.SuperKick:
                    superKickAmount--;
                    break;
                case Powerups.SuperMagnet:
                    superMagnetAmount--;
                    break;
                case Powerups.CoinMultiplier:
                    coinMultiplierAmount--;
                    break;
                case Powerups.ScoreMultiplier:
                    scoreMultiplierAmount--;
                    break;
            }

            var logData = new Dictionary<string, object>
            {
                { "POWERUP",  GetShortCode(powerUpType) },
                { "AMOUNT",  1 }
            };

            ServiceHelper.SendEventData("POWERUP_DEBIT", logData, delegate(bool success, LogEventResponse response)
            {
                // The local amount is replaced with the server's value only when the response
                // includes a "powerUp" block.
                if (response.ScriptData.ContainsKey("powerUp"))
                {
                    if (response.ScriptData.ContainsKey("shortCode"))
                    {
                        var type = PowerUpsModelMapper.ConvertPuShortCode(response.ScriptData.GetString("shortCode"));
                        // don't update shield amount - we're doing this manually in PowerUpModel
                        if (type == Powerups.Shield)
                        {
                            return;
                        }
                    }

                    PowerUpsModelMapper.UpdatePowerUp(this, response.ScriptData.GetGSData("powerUp"));
                }
            });
        }

        /// <summary>
        /// Only the shield sends a credit event here, and this method changes no local amount.
        /// Other powerup types do nothing.
        /// </summary>
        public void AddPowerup(Powerups powerup)
        {
            if (powerup == Powerups.Shield)
            {
                var logData = new Dictionary<string, object>
                {
                    { "POWERUP",  Backend.Model.PowerUpModel.GetShortCode(powerup) },
                    { "AMOUNT",  1 }
                };

                ServiceHelper.SendEventData("POWERUP_CREDIT", logData);
            }
        }
    }
}
