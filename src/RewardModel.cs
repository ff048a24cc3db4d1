/*
 * Builds typed reward objects from GSData. GetTypedRewardItem picks a currency, loot crate or
 * customization subclass from a "type" field when one exists, and otherwise from the form of a
 * "shortCode". It returns null for anything it cannot classify. Each subclass sets rewardType and
 * reads its own fields in SetData, which its GSData constructor calls directly. The parameterless
 * constructors only set rewardType and leave the fields to the caller, and amount starts at 1.
 */
using UnityEngine;
using GameSparks.Core;
using Backend;

public class RewardModel 
{
    public enum rewardTypes
    {
        None,
        Currency,
        LootCrate,
        Customization
    }
    public rewardTypes rewardType;
    public int amount = 1;

    public static RewardModel GetTypedRewardItem(GSData data)
    {
        // A "type" field decides on its own: an unrecognised value returns null without falling
        // back to shortCode.
        if (data.ContainsKey("type"))
        { 
            //soft vs hard currency is not embedded in router response. this is not an problem for currency tick but for if used elsewhere
            switch (data.GetString("type"))
            {
                case ("currency"):
                    return new CurrencyRewardItem(data);
                case ("customization"):
                    return new CustomizationRewardItem(data);
                case ("lootCrate") :
                    return new LootCrateRewardItem(data);
                default:
                    return null;
            }
            
        }
        // For example, shortCode "CURRENCY_GEMS" with amount 50 gives a hard-currency reward of
        // 50. A shortCode containing "LOOT_CRATE" gives a loot crate whose rarity is the whole
        // code, and any other shortCode becomes a customization.
        if (data.ContainsKey("shortCode"))
        {
            var shortCodeData = data.GetString("shortCode");
            var amount = 1;
            if (data.ContainsKey("amount"))
            {
                amount = data.GetInt("amount").Value;
            }

            // Currency.None from the lookup is what marks a short code as not a currency, so
            // unlisted codes fall through to the loot crate and customization branches.
            if(ConvertShortCodeToCurrency(shortCodeData) != Currency.None)
            {
                var reward = new CurrencyRewardItem();
                reward.currencyType = ConvertShortCodeToCurrency(shortCodeData);
                reward.amount = amount;
                return reward;
            }
            else if (shortCodeData.Contains("LOOT_CRATE"))
            {
                var reward = new LootCrateRewardItem();
                reward.rarity = shortCodeData;
                reward.amount = amount;
                return reward;
            }
            else
            {
               return new CustomizationRewardItem(data);
            }
        }
        // This point is reached only when the data has neither "type" nor "shortCode".
        Debug.Log("Got faulty reward : " + data.JSON.ToString());
        return null;
    }

    /// <summary>
    /// Each currency accepts two spellings of short code, except energy and vanity tokens, which
    /// have one. Any other string gives Currency.None.
    /// </summary>
    static Currency ConvertShortCodeToCurrency(string shortCode)
    {
        Currency c = Currency.None;
        switch (shortCode)
        {
            case "CURRENCY_COINS": c = Currency.Soft; break;
            case "softCurrency": c = Currency.Soft; break;

            case "CURRENCY_GEMS": c = Currency.Hard; break;
            case "hardCurrency": c = Currency.Hard; break;

            case "CURRENCY_LEAGUE_TICKETS": c = Currency.LeagueTickets; break;
            case "leagueTickets": c = Currency.LeagueTickets; break;

            case "CURRENCY_LIVE_TICKETS": c = Currency.Tickets; break;
            case "liveTickets": c = Currency.Tickets; break;

            case "CURRENCY_LOOT_KEYS": c = Currency.LootKeys; break;
            case "lootKeys": c = Currency.LootKeys; break;

            case "CURRENCY_LOOT_TOKENS": c = Currency.LootTokens; break;
            case "lootCrewTokens": c = Currency.LootTokens; break;

            case "CURRENCY_TRAINER_TOKENS": c = Currency.TrainerTokens; break;
            case "trainerCrewTokens": c = Currency.TrainerTokens; break;

            case "CURRENCY_BOOSTER_TOKENS": c = Currency.SponsorTokens; break;
            case "sponsorCrewTokens": c = Currency.SponsorTokens; break;

            case "energyCrewTokens": c = Currency.EnergyTokens; break;
            case "vanityCrewTokens": c = Currency.VanityTokens; break;
        }
        return c;
    }

    public class CurrencyRewardItem : RewardModel
    {
        public Currency currencyType;

        public CurrencyRewardItem()
        {
            rewardType = RewardModel.rewardTypes.Currency;
        }

        public CurrencyRewardItem(GSData data)
        {
            SetData(data);
        }

        /// <summary>
        /// Unlike the shortCode branch above, this path resolves the currency through
        /// ServiceHelper.GetCurrency. When both keys exist, "shortCode" wins over "currencyType".
        /// </summary>
        public void SetData(GSData data)
        {
            rewardType = RewardModel.rewardTypes.Currency;
            if (data.ContainsKey("shortCode"))
            {
                this.currencyType = ServiceHelper.GetCurrency(data.GetString("shortCode"));
            }
            else if (data.ContainsKey("currencyType"))
            {
                this.currencyType = ServiceHelper.GetCurrency(data.GetString("currencyType"));
            }

            if (data.ContainsKey("amount"))
            {
                this.amount = data.GetInt("amount").Value;
            }
        }
    }

    public class CustomizationRewardItem : RewardModel
    {
        public string shortCode;

        public CustomizationRewardItem()
        {
            rewardType = RewardModel.rewardTypes.Customization;
        }

        public CustomizationRewardItem(GSData data)
        {
            SetData(data);
        }

        public void SetData(GSData data)
        {
            // With no "shortCode" in the data, the previous value is kept, which is null for a new
            // object.
            rewardType = RewardModel.rewardTypes.Customization;
            if (data.ContainsKey("shortCode"))
            {
                this.shortCode = data.GetString("shortCode");
            }
        }
    }

    public class LootCrateRewardItem : RewardModel
    {
        public string rarity;

        public LootCrateRewardItem()
        {
            rewardType = RewardModel.rewardTypes.LootCrate;
        }

        public LootCrateRewardItem(GSData data)
        {
            SetData(data);
        }

        public void SetData(GSData data)
        {
            rewardType = RewardModel.rewardTypes.LootCrate;
            // The rarity comes from "shortCode" first and from "rarity" only when "shortCode" is
            // missing.
            if (data.ContainsKey("shortCode"))
            {
                this.rarity = data.GetString("shortCode");
            }
            else if (data.ContainsKey("rarity"))
            {
                this.rarity = data.GetString("rarity");
            }

            if (data.ContainsKey("amount"))
            {
                this.amount = data.GetInt("amount").Value;
            }
        }
    }
    
}
