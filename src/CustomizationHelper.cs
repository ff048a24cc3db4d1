/*
 * Maps customization item ids to asset bundle paths, loads or applies or unloads those bundles
 * through the asset bundle service, and copies rarity and stat values from the inventory onto the
 * player's equipped items. Ids take the form of a two-letter type prefix and a category before an
 * underscore, then a variant after it. GetBundleForId turns the prefix into a folder under
 * customization/ and appends the category, and the bundle name is that path followed by the full
 * id. The apply methods load CustomizationData and hand it to the character before reporting
 * completion. The unload methods check the player's CharacterCustomization so that equipped items
 * are not unloaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Backend.Model.Inventory;

public class CustomizationHelper : MonoBehaviour
{  
    /// <summary>
    /// Each regular prefix and its special counterpart map to the same folder index in
    /// GetBundleForId, so both kinds of item share one folder.
    /// </summary>
    public const string SUIT_IDENTIFIER = "SM";
    public const string SUIT_IDENTIFIER_SPECIAL = "SS";
    public const string HEAD_IDENTIFIER = "HM";
    public const string HEAD_IDENTIFIER_SPECIAL = "SH";
    public const string EMOTE_IDENTIFIER = "EM";
    public const string EMOTE_IDENTIFIER_SPECIAL = "SE";
    public const string TRAIL_IDENTIFIER = "TM";
    public const string TRAIL_IDENTIFIER_SPECIAL = "ST";
    public const string PROJECTILE_IDENTIFIER = "PM";
    public const string PROJECTILE_IDENTIFIER_SPECIAL = "SP";
  
    public const string SUIT_FOLDER = "suits/";
    public const string HEAD_FOLDER = "heads/";
    public const string EMOTE_FOLDER = "emotes/";
    public const string TRAIL_FOLDER = "trails/";
    public const string PROJECTILE_FOLDER = "projectiles/";
    public const string CUSTOMIZATION_FOLDER = "customization/";
    
#region ApplyCustomization

    /// <summary>
    /// Resolves the character's rig customization component and forwards everything to the overload
    /// below.
    /// </summary>
    public static void ApplyCustomizationTo(string id, MIMCharacterBase character, Action<float> onProgress, Action<bool, CustomizationData> onComplete)
    {
        ApplyCustomizationTo(id, character.rig.customization, onProgress, onComplete);
    }
    
    /// <summary>
    /// onComplete receives (true, data) only after ApplyCustomization has run, and (false, null)
    /// when loading fails. onProgress is passed through untouched, and a null onComplete is
    /// tolerated.
    /// </summary>
    public static void ApplyCustomizationTo(string id, CharacterCustomization character, Action<float> onProgress, Action<bool, CustomizationData> onComplete)
    {
        LoadCustomizationAsset(id, onProgress, (success, data) => {
            if (success)
            {                
                character.ApplyCustomization(data);

                onComplete?.Invoke(true, data);
            }
            else
            {
                onComplete?.Invoke(false, null);
            }
        });
    }
    #endregion
    
#region LoadCustomization
    public static void LoadCustomizationAsset(string id, Action<float> onProgress, Action<bool, CustomizationData> onComplete)
    {       
        // For id "SM001_V002", GetBundleForId gives "customization/suits/SM001/", the combined
        // name is lowercased to "customization/suits/sm001/sm001_v002", and the asset name stays
        // "SM001_V002". An unknown prefix yields null, so the bundle name falls back to just the
        // lowercased id.
        string bundleId = GetBundleForId(id) + id;

        string bundle = bundleId.ToLower();
        LoadCustomizationAsset<CustomizationData>(bundle, id, onProgress, onComplete);
    }
    
    public static void LoadCustomizationIcon(string id, Action<float> onProgress, Action<bool, Texture2D> onComplete)
    {
        // Unlike the loader above, this bundle name is not lowercased. The asset looked up is the
        // id with "_Icon" appended.
        string bundle = GetBundleForId(id) + id;
        LoadCustomizationAsset<Texture2D>(bundle, id+"_Icon", onProgress, onComplete);
    }

    /// <summary>
    /// Uses the id both as the bundle suffix and as the asset name, with no lowercasing.
    /// </summary>
    public static void LoadCustomizationAsset<T>(string id, Action<float> onProgress, Action<bool, T> onComplete) where T : UnityEngine.Object
    {
        string bundle = GetBundleForId(id) + id;
        Backend.Service.AssetBundleService.Loader.LoadAssetAsync(bundle, id, onProgress, onComplete);
    }
    
    /// <summary>
    /// Passes the given bundle path through unchanged, so the caller decides its casing and layout.
    /// </summary>
    public static void LoadCustomizationAsset<T>(string bundle, string id, Action<float> onProgress, Action<bool, T> onComplete) where T : UnityEngine.Object
    {        
        Backend.Service.AssetBundleService.Loader.LoadAssetAsync(bundle, id, onProgress, onComplete);
    }
#endregion


#region Unloading
    public static void UnloadCustomizationBundle(string id, bool force = false)
    {
        // Leaves the bundle loaded while the id is equipped on the player, unless force is set.
        // The bundle name is built without lowercasing, and true is always passed as the second
        // argument.
        if(!GameManager.Player.rig.customization.IsEquipped(id) || force)
        {
            string folder = GetBundleForId(id);
            string bundleId = folder + id;

            Backend.Service.AssetBundleService.Loader.UnloadBundleAndDependencies(bundleId, true);
        }
    }

    public static void UnloadUnusedCustomizationBundles()
    {
        Debug.Log("CustomizationHelper.UnloadUnusedCustomizationBundles");
        
        CharacterCustomization customization = GameManager.Player.rig.customization;
        
        List<InventoryItem> localCustomizationInventory = Backend.Services.StoreService.inventory;
        
        for (int i = 0; i < localCustomizationInventory.Count; i++)
        {
            InventoryItem item = localCustomizationInventory[i];
            
            // Only owned items that are not equipped are considered. The name is built and
            // lowercased the same way as in LoadCustomizationAsset(string, ...), so IsLoaded is
            // checked against the name the loader used.
            if(!customization.IsEquipped(item.shortCode))
            {
                string folder = GetBundleForId(item.shortCode);
                string bundle = (folder + item.shortCode).ToLower();

                // check if that bundle is loaded
                if(Backend.Service.AssetBundleService.Loader.IsLoaded(bundle))
                {
                    UnloadCustomizationBundle(bundle);
                }
            }
        }
    }
#endregion
    
#region Specific Getters
    /// <summary>
    /// Returns "HM001_V001" unless stealth mode is on. In stealth mode the variant of the given id
    /// picks the head, so "SM001_V003" gives "HM002_V003". An empty variant, as from "SM001_",
    /// falls back to "HM002_V001". An id with no underscore throws from GetVariantFromID.
    /// </summary>
    public static string GetHeadCustomizationForId(string id)
    {            
        string reactorId = "HM001_V001";
                
        if (Defines.stealthMode)
        {
            string requested = GetVariantFromID(id);
            Debug.Log("- Stealth mode: Trying to get head customization for suit variant: " + requested + " (" + id + ")");
                        
            if (!string.IsNullOrEmpty(requested))
            {
                reactorId = "HM002_" + requested; 
            }
            else
            {
                Debug.Log ("No variant found, using default");
                reactorId = "HM002_V001";
            }                      
        }

        return reactorId;
    }

    /// <summary>
    /// Checks all five slots, including Head, with exact case-sensitive string equality, and skips
    /// any slot that is empty.
    /// </summary>
    public static bool IsEquipped(string id)
    {
        CharacterCustomization customization = GameManager.Player.rig.customization;

        if ((customization.Suit != null && customization.Suit.id == id) || 
            (customization.Projectile != null && customization.Projectile.id == id) || 
            (customization.Trail != null && customization.Trail.id == id) || 
            (customization.Emote != null && customization.Emote.id == id) ||
            (customization.Head != null && customization.Head.id == id))
        {
            return true;
        }

        return false;
    }
#endregion
    
#region RaritySTuff

    /// <summary>
    /// Covers the Suit, Projectile, Trail and Emote slots. Each rarity is looked up again by id, so
    /// it reflects the current inventory.
    /// </summary>
    public static void UpdateCustomizationRarities()
    {
        CharacterCustomization customization = GameManager.Player.rig.customization;
        // Unity's object truth test is false for a missing or destroyed component, so nothing runs
        // in that case.
        if(customization)
        {
            if(customization.Suit != null)			
                customization.Suit.Rarity = GetCustomizationRarity(customization.Suit.id);

            if(customization.Projectile != null)					
                customization.Projectile.Rarity = GetCustomizationRarity(customization.Projectile.id);

            if(customization.Trail != null)			
                customization.Trail.Rarity = GetCustomizationRarity(customization.Trail.id);

            if(customization.Emote != null)			
                customization.Emote.Rarity = GetCustomizationRarity(customization.Emote.id);
        }		
	}

    /// <summary>
    /// Returns Common when InventoryHelper has no item for the id.
    /// </summary>
    public static InventoryItem.ItemRarities GetCustomizationRarity(string id)
    {
        InventoryItem item = Backend.Helper.InventoryHelper.GetInventoryItem(id);
        
        if(item != null)
        {
            return (item).rarity;
        }
        
        return InventoryItem.ItemRarities.Common;
    }
#endregion

#region Stats
    /// <summary>
    /// Calls the stat setter once for each equipped Suit, Projectile, Trail and Emote, in that
    /// order. If two items share a stats type, the setter is called twice and the later item's
    /// value is the last one passed.
    /// </summary>
    public static void UpdateCustomizationStats()
    {
        CharacterCustomization customization = GameManager.Player.rig.customization;
        if(customization)
        {
            if(customization.Suit != null)			
                UpdateCustomizationStat(customization.Suit.id);

            if(customization.Projectile != null)					
                UpdateCustomizationStat(customization.Projectile.id);

            if(customization.Trail != null)			
                UpdateCustomizationStat(customization.Trail.id);

            if(customization.Emote != null)			
                UpdateCustomizationStat( customization.Emote.id);
        }		
    }
        
    /// <summary>
    /// Looks the item up through StoreService rather than InventoryHelper. Its statsType selects
    /// one upgrade setter, which receives statsValue. None, a missing item, or a type not listed
    /// leaves the upgrades unchanged.
    /// </summary>
    public static void UpdateCustomizationStat(string id)
    {
        InventoryItem item = Backend.Services.StoreService.GetInventoryItem(id);
        
        if(item != null)
        {
            switch (item.statsType)
            {
                case InventoryItem.StatsType.None:
                    break;
                case InventoryItem.StatsType.ChargeSpeed:
                    Backend.Services.UserService.User.Upgrades.SetChargeBuildSpeed(item.statsValue);
                    break;
                case InventoryItem.StatsType.PickupMagnet:
                    Backend.Services.UserService.User.Upgrades.SetPickupMagnetRadius(item.statsValue);
                    break;
                case InventoryItem.StatsType.BounceSpeed:
                    Backend.Services.UserService.User.Upgrades.SetBounceSpeed(item.statsValue);
                    break;
                case InventoryItem.StatsType.Overcharge:
                    Backend.Services.UserService.User.Upgrades.SetOverchargeDuration(item.statsValue);
                    break;
            }
            
        }
    }
#endregion

#region Extract Values
    /// <summary>
    /// Returns the text before the first underscore, so "TM004_V001" gives "TM004", and an id with
    /// no underscore comes back whole. A null id throws.
    /// </summary>
    public static string GetCategoryFromID(string id)
    {
        string ret = null;
        
        try 
        {
            string[] splits = id.Split('_');
            
            ret = splits[0];
            
        }
        catch(Exception ex)
        {
            throw ex;
        }

        return ret;
    }
        
    /// <summary>
    /// Returns the second underscore-separated segment, so "TM004_V001" gives "V001". It throws
    /// when the id has no underscore, because splits then has only one element.
    /// </summary>
    public static string GetVariantFromID(string id)
    {
        string ret = null;
        
        try 
        {
            string[] splits = id.Split('_');
            
            ret = splits[1];
            
        }
        catch(Exception ex)
        {
            throw ex;
        }

        return ret;
    }
#endregion
    
#region ComputedValues

    /// <summary>
    /// Built lazily on the first GetBundleForId call. It maps each two-letter prefix to a folder
    /// index from 0 to 4.
    /// </summary>
    static System.Collections.Generic.Dictionary<string, int> _prefixToBundle;

    public static string GetBundleForId(string id)
    {
        if (string.IsNullOrEmpty(id)) return null;
        string path = CUSTOMIZATION_FOLDER;
        // The prefix is uppercased, so an id such as "sm001_v001" still resolves. An id of a
        // single character makes Substring throw.
        string prefix = id.Substring(0, 2).ToUpper();

        if (_prefixToBundle == null)
        {
            _prefixToBundle = new System.Collections.Generic.Dictionary<string, int>(10)
            {
                { EMOTE_IDENTIFIER, 0 },
                { EMOTE_IDENTIFIER_SPECIAL, 0 },
                { SUIT_IDENTIFIER, 1 },
                { SUIT_IDENTIFIER_SPECIAL, 1 },
                { HEAD_IDENTIFIER, 2 },
                { HEAD_IDENTIFIER_SPECIAL, 2 },
                { TRAIL_IDENTIFIER, 3 },
                { TRAIL_IDENTIFIER_SPECIAL, 3 },
                { PROJECTILE_IDENTIFIER, 4 },
                { PROJECTILE_IDENTIFIER_SPECIAL, 4 },
            };
        }

        if (_prefixToBundle.TryGetValue(prefix, out int category))
        {
            switch (category)
            {
                case 0:
                    path += EMOTE_FOLDER;
                    break;
                case 1:
                    path += SUIT_FOLDER;
                    break;
                case 2:
                    path += HEAD_FOLDER;
                    break;
                case 3:
                    path += TRAIL_FOLDER;
                    break;
                case 4:
                    path += PROJECTILE_FOLDER;
                    break;
                default:
                    return null;
            }
            // The category segment keeps the id's original case, so "SS010_V001" gives
            // "customization/suits/SS010/".
            return path + GetCategoryFromID(id) + "/";
        }

        // An unrecognised prefix returns null, which callers then concatenate with the id.
        return null;
    }
#endregion

    #region Shaders

    /// <summary>
    /// Hands each renderer to the single-renderer overload in array order. A null array throws.
    /// </summary>
    public static void ReapplyShaders(Renderer[] renderers)
    {
        foreach (Renderer rend in renderers)
        {
            ReapplyShaders(rend);
        }
    }

    public static void ReapplyShaders(Renderer renderer)
    {

    }

    #endregion
}
