/*
 * Fills one daily bonus tile from a DailyBonus record. It picks the title key and icon from the
 * reward type and crate, and picks the background, check mark and fade from the claim state. It
 * then fills the amount and day parameters of the localized texts. The bonus panel creates one
 * tile per record and calls SetData on each.
 */
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusItem : MonoBehaviour
{
    public LocalizedText header;
    public LocalizedText days;
    public Image icon;
    public CanvasGroup canvasGroup;
    public GameObject crewToken;
    public Image crewTokenImage;
    public GameObject ItemBackground;
    public GameObject ItemBackgroundDisabled;
    public GameObject ItemBackgroundClaimed;
    public GameObject claimedCheck;
    /// <summary>
    /// Copied from the record in SetData; the panel looks for the tile with this flag set when it
    /// needs today's tile.
    /// </summary>
    public bool today;

    public void SetData(DailyBonus item)
    {
        // Params are cleared first so that a second SetData on the same tile does not add to the
        // old ones. The token graphic is reset to hidden and the icon to shown, so only the token
        // types below need to swap them.
        header.ClearParams();
        crewToken.SetActive(false);
        icon.gameObject.SetActive(true);

        today = item.today;
        
        // A tile counts as claimed if the record says so, or if it is today's tile and the service
        // marks today as claimed, e.g. claimedToday true, item.today true, item.claimed false →
        // claimed.
        var claimed = item.claimed || (DailyBonusesService.claimedToday && item.today);
        
        // The three conditions cannot overlap, so exactly one background is active: today and
        // unclaimed, not today and unclaimed, or claimed.
        ItemBackground.SetActive(item.today && !claimed);
        ItemBackgroundDisabled.SetActive(!item.today && !claimed);
        ItemBackgroundClaimed.SetActive(claimed);
        claimedCheck.SetActive(claimed);
        
        if (item.type == "sc") {
            icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "SC_100_COST");
            header.key = "ID_DAILY_BONUS_ITEM_COINS";
        }
        else if (item.type == "hc") {
            header.key = "ID_DAILY_BONUS_ITEM_GEMS";
            icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "HC_600");
        }
        else if (item.type == "loot") {
            // A crate value that matches none of these branches leaves the header key and sprite
            // unchanged and logs nothing.
            if (item.crate == "common") {
                header.key = "ID_DAILY_BONUS_LOOT_COMMON";
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Common_BIG");
            }
            else if (item.crate == "rare") {
                header.key = "ID_DAILY_BONUS_LOOT_RARE";
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Rare_BIG");
            }
            else if (item.crate == "epic") {
                header.key = "ID_DAILY_BONUS_LOOT_EPIC";
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Epic_BIG");
            }
            else if (item.crate == "legendary") {
                header.key = "ID_DAILY_BONUS_LOOT_LEGENDARY";
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Legendary_BIG");
            }
            else if (item.crate == "tokens") {
                header.key = "ID_DAILY_BONUS_TOKEN_CRATE";
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Tokens_BIG");
            }
            else if (item.crate == "supertokens") {
                header.key = "ID_DAILY_BONUS_SUPER_TOKEN_CRATE";
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_SuperTokens_BIG");
            }
        }
        else if (item.type == "trainer_tokens") {
            // The token types hide the icon and show the crew token instead, tinted by a per-type
            // color setting.
            header.key = "ID_DAILY_BONUS_TRAINER_TOKENS";
            crewToken.SetActive(true);
            icon.gameObject.SetActive(false);
            crewTokenImage.color = ColorSettings.GetColorForKey("crew_trainer_main_color");
        }
        else if (item.type == "loot_tokens") {
            header.key = "ID_DAILY_BONUS_LOOT_TOKENS";
            crewToken.SetActive(true);
            icon.gameObject.SetActive(false);
            crewTokenImage.color = ColorSettings.GetColorForKey("crew_loot_main_color");
        }
        else if (item.type == "booster_tokens") {
            header.key = "ID_DAILY_BONUS_BOOST_TOKENS";
            crewToken.SetActive(true);
            icon.gameObject.SetActive(false);
            crewTokenImage.color = ColorSettings.GetColorForKey("crew_boost_main_color");
        }
        else {
            // An unknown type only logs; the header key and icon keep whatever they already held.
            Debug.Log("couldn't find " + item.type);
        }

        // Today's unclaimed tile is fully opaque, a claimed tile from another day gets 0.4, and
        // every other case gets 0.35, including today after claiming and unclaimed tiles from
        // other days.
        if (item.today && !claimed) {
            canvasGroup.alpha = 1f;
        }
        else if (!item.today && claimed) {
            canvasGroup.alpha = 0.4f;
        }
        else {
            canvasGroup.alpha = 0.35f;
        }
        
        // Runs after the sprite is chosen so the icon takes that sprite's own size.
        icon.SetNativeSize();
        
        // A single loot crate gets an empty parameter so no count is shown; every other reward
        // shows its amount.
        if(item.amount == 1 && item.type == "loot")
            header.AddParam(string.Empty, true, true);
        else
            header.AddParam(item.amount, true);

        days.ClearParams();
        days.AddParam(item.day, true);
    }
}
