/*
 * Holds client settings sent by the server: store versions and links, social and legal links,
 * league bonuses and speed levels, customization stat ranges and raw GSData lists. SetData(GSData)
 * first passes the payload to UpgradeModelMapper for the user's upgrades, then converts it to a
 * JSONObject and parses it. Fields guarded by HasField keep their earlier values when absent.
 * Every other field is read directly and must be in each payload. The colors map is handed on to
 * ColorSettings.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;

public class SettingsModel 
{
    /// <summary>
    /// This default shows until SetData replaces it from the payload.
    /// </summary>
    public string iOSVersion = "0.0.0.0";
    public string iOSAppStoreLink = string.Empty;

    public string androidVersion = "0.0.0.0";
    public string androidAppStoreLink = string.Empty;

    public string contactLink = string.Empty;

    public string privacyLink = string.Empty;
    public string termsLink = string.Empty;

    public string facebookLink_ios = string.Empty;
    public string facebookLink_android = string.Empty;
    public string facebookLink_web = string.Empty;

    public string twitterLink_ios = string.Empty;
    public string twitterLink_android = string.Empty;
    public string twitterLink_web = string.Empty;

    public string translationVersion = "0";

    public Dictionary<string, float> leagueBonuses = new Dictionary<string, float>();

    public int facebookConnectRewardAmount;

    /// <summary>
    /// Stays null until a payload contains leagueSpeedLevels.
    /// </summary>
    public int[] leagueSpeedLevels;

    public List<GSData> credits;

    public List<GSData> endlessContinueCosts;

    /// <summary>
    /// Holds the range for one customization stat. min and max stay 0 when the JSON lacks them.
    /// </summary>
    public class CustomizationStats
    {
        public Backend.Model.Inventory.InventoryItem.StatsType type;

        public float min;
        public float max;

        public CustomizationStats()
        {

        }

        public CustomizationStats(Backend.Model.Inventory.InventoryItem.StatsType type, JSONObject data)
        {
            this.type = type;
            if (data.HasField("min"))
                min = data.GetField("min").f;
            if (data.HasField("max"))
                max = data.GetField("max").f;
        }
    }

    public SettingsModel()
    {
     
    }

    public void SetData(GSData data)
    {
        // The user's upgrades are updated from the same payload before any settings field is
        // parsed.
        Backend.Model.UpgradeModelMapper.UpdateValues(Backend.Services.UserService.User.Upgrades, data);
        SetData(new JSONObject(data.JSON));
    }

    public void SetData(JSONObject data)
    {
        // Clearing first means keys the server dropped disappear, and Add below cannot meet a key
        // left from an earlier call.
        this.leagueBonuses.Clear();

        // translationsV, the store versions and links, colors and leagueBonuses have no HasField
        // check, so every payload must carry them.
        translationVersion = data.GetField("translationsV").str;

        iOSVersion = data.GetField("iOSVersion").str;
        iOSAppStoreLink = data.GetField("iOSAppStoreLink").str;

        androidVersion = data.GetField("androidVersion").str;
        androidAppStoreLink = data.GetField("androidAppStoreLink").str;

        if (data.HasField("contactFormLink"))
        {
            contactLink = data.GetField("contactFormLink").str;
        }

        if (data.HasField("privacyPolicyLink"))
        {
            privacyLink = data.GetField("privacyPolicyLink").str;
        }
        if (data.HasField("termsAndConditionsLink"))
        {
            termsLink = data.GetField("termsAndConditionsLink").str;
        }

        if (data.HasField("facebookLink_ios"))
        {
            facebookLink_ios = data.GetField("facebookLink_ios").str;
        }
        // The Android link fields are read from payload keys spelled "andriod".
        if (data.HasField("facebookLink_andriod"))
        {
            facebookLink_android = data.GetField("facebookLink_andriod").str;
        }
        if (data.HasField("facebookLink_web"))
        {
            facebookLink_web = data.GetField("facebookLink_web").str;
        }

        if (data.HasField("twitterLink_ios"))
        {
            twitterLink_ios = data.GetField("twitterLink_ios").str;
        }
        if (data.HasField("twitterLink_andriod"))
        {
            twitterLink_android = data.GetField("twitterLink_andriod").str;
        }
        if (data.HasField("twitterLink_web"))
        {
            twitterLink_web = data.GetField("twitterLink_web").str;
        }

        // The number is read through .i and cast to int.
        if (data.HasField("facebookConnectRewardAmount"))
            facebookConnectRewardAmount = (int)data.GetField("facebookConnectRewardAmount").i;

        // LatestVersion is the Android version, so this logs that version on every platform.
        Debug.Log("Got version: " + LatestVersion);

        ColorSettings.SetData(data.GetField("colors").ToDictionary());
        Dictionary<string, string> leagueBonuses = data.GetField("leagueBonuses").ToDictionary();

        foreach (string key in leagueBonuses.Keys)
        {
            // Bonus values arrive as strings; for example "1.5" becomes 1.5f. float.Parse uses the
            // invariant culture and throws on text it cannot parse.
            this.leagueBonuses.Add(key, float.Parse(leagueBonuses[key], System.Globalization.CultureInfo.InvariantCulture));
        }

        if (data.HasField("customizationStats"))
        {
            var keys = data.GetField("customizationStats").keys;
            for (int i = 0, n = keys.Count; i < n; i++)
            {
                var key = keys[i];
                // Each key maps to a StatsType. Only the four types in the switch are stored, and
                // others are parsed and dropped. A later key of the same type overwrites an
                // earlier one, and the stored stats are not reset when customizationStats is
                // absent.
                var type = Backend.Helper.InventoryHelper.ConvertSkillIdToType(key);

                var stats = new CustomizationStats(type, data.GetField("customizationStats").GetField(key));

                switch(type)
                {
                    case Backend.Model.Inventory.InventoryItem.StatsType.ChargeSpeed:
                        chargeSpeedStats = stats;
                        break;
                    case Backend.Model.Inventory.InventoryItem.StatsType.PickupMagnet:
                        pickupMagnetStats = stats;
                        break;
                    case Backend.Model.Inventory.InventoryItem.StatsType.BounceSpeed:
                        bounceSpeedStats = stats;
                        break;
                    case Backend.Model.Inventory.InventoryItem.StatsType.Overcharge:
                        overchargeStats = stats;
                        break;
                }
            }
        }

        // The array is rebuilt at the payload's length each time the key appears.
        if(data.HasField("leagueSpeedLevels"))
        {
            var jsonSpeedLevels = data.GetField("leagueSpeedLevels").list;
            var n = jsonSpeedLevels.Count;
            leagueSpeedLevels = new int[n];
            for (int i = 0; i < n; i++)
            {
                leagueSpeedLevels[i] = (int)jsonSpeedLevels[i].i;
            }
        }
    }

    public CustomizationStats chargeSpeedStats;
    public CustomizationStats pickupMagnetStats;
    public CustomizationStats bounceSpeedStats;
    public CustomizationStats overchargeStats;

    public string LatestVersion
    {
        get
        {
            // Returns androidVersion whatever the platform; iOSVersion is not consulted.
            return androidVersion;
        }
    }

    public bool HaveFacebookLink
    {
        get
        {
            // The iOS links are not considered here or in HaveTwitterLink.
            return (!string.IsNullOrEmpty(facebookLink_android) || !string.IsNullOrEmpty(facebookLink_web));
        }
    }
    public bool HaveTwitterLink
    {
        get
        {
            return (!string.IsNullOrEmpty(twitterLink_android) || !string.IsNullOrEmpty(twitterLink_web));
        }
    }
}
