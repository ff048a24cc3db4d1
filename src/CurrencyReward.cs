/*
 * Fills one reward slot with a currency icon and amount. Token currencies show a tinted token
 * image instead of the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyReward : MonoBehaviour
{
    public Image image;
    public LocalizedText label;
    public Image tokenImage;
    public Image tokenImageFg;

    public void SetData(Backend.Currency currency, int? amount)
    {
        // A null amount hides the icon and label and stops here, leaving the token image as it
        // was.
        if(!amount.HasValue)
        {
            image.gameObject.SetActive(false);
            label.gameObject.SetActive(false);
            return;
        }

        // The token image is hidden by default and turned back on below only for token currencies.
        tokenImage.gameObject.SetActive(false);
        image.gameObject.SetActive(true);
        label.gameObject.SetActive(true);
        // The coin icon is the fallback for any currency the switch does not name.
        var sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, 
                                        "CURRENCY_COINS_SMALL");
        switch(currency)
        {
            case Backend.Currency.Hard:
                sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, 
                                        "CURRENCY_GEMS_SMALL");
                break;
            case Backend.Currency.Soft:
                sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, 
                                        "CURRENCY_COINS_SMALL");
                break;
            case Backend.Currency.Tickets:
                sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, 
                                        "CURRENCY_LIVE_TICKETS_SMALL");
                break;
            case Backend.Currency.LootKeys:
                sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, 
                                        "CURRENCY_LOOT_KEYS_SMALL");
                break;
            case Backend.Currency.LeagueTickets:
                sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, 
                                        "CURRENCY_LEAGUE_TICKETS_SMALL");
                break;
            case Backend.Currency.TrainerTokens:
                // Token currencies keep the default sprite and instead tint the token image with
                // the color of the matching crew member.
                tokenImage.color = CrewStyleDataModel.GetDataByMemberID("trainer").memberColor;
                break;
            case Backend.Currency.LootTokens:
                tokenImage.color = CrewStyleDataModel.GetDataByMemberID("loot").memberColor;
                break;
            case Backend.Currency.VanityTokens:
                tokenImage.color = CrewStyleDataModel.GetDataByMemberID("vanity").memberColor;
                break;
            case Backend.Currency.EnergyTokens:
                tokenImage.color = CrewStyleDataModel.GetDataByMemberID("energy").memberColor;
                break;
            case Backend.Currency.SponsorTokens:
                tokenImage.color = CrewStyleDataModel.GetDataByMemberID("sponsor").memberColor;
                break;
        }

        // A second pass swaps the plain icon for the tinted token image on the five token
        // currencies.
        switch(currency)
        {
            case Backend.Currency.TrainerTokens:
            case Backend.Currency.VanityTokens:
            case Backend.Currency.EnergyTokens:
            case Backend.Currency.LootTokens:
            case Backend.Currency.SponsorTokens:
                image.gameObject.SetActive(false);
                tokenImage.gameObject.SetActive(true);
                break;
        }

        // This still runs for token currencies, so the hidden image gets the coin sprite.
        image.sprite = sprite;
        image.SetNativeSize();
        // The nullable amount has a value here, so 250 becomes the text "250".
        label.text = amount.ToString();
    }
}
