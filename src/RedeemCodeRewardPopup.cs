/*
 * Builds a localized reward summary for a redeemed code and shows the popup. With a non-empty
 * reward list, the text key is chosen by item count and filled with a description and quantity per
 * item. Otherwise the `descriptionSid` from the server is shown as the key. Closing runs the
 * manager's close action, then the base `Hide`.
 */
using System.Collections.Generic;
using Backend;
using Backend.Model;
using Backend.Model.Inventory;
using static Backend.Services;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RedeemCodeRewardPopup : PopupBase
{
    [Header("Redeem Code Reward Popup")]
    public LocalizedText description;
    
    private UnityAction closeAction;

    public void ShowRedeemRewardPopup(string descriptionSid, List<GSData> items, UnityAction closeAction)
    {
        if (items != null && items.Count > 0)
        {
            int itemCount = items.Count;

            // Example: two items select `ID_REDEEM_PROMO_CODE_2_ITEMS` with parameters in the
            // order description 1, quantity 1, description 2, quantity 2.
            description.silentKey = "ID_REDEEM_PROMO_CODE_" + itemCount + "_ITEMS";
            List<object> prams = new List<object>();
            for (int i = 0; i < itemCount; i++)
            {
                string itemType = items[i].GetString("type");
                string itemDescription = string.Empty;
                int quantity = items[i].GetInt("quantity").Value;
                switch (itemType)
                {
                    case "LOOT_CRATE":
                        // Example: rarity `RARE` yields `ID_CREW_LOOT_RARE_HEADER`.
                        itemDescription = "ID_CREW_LOOT_" + items[i].GetString("rarity") + "_HEADER";
                        break;
                    case "CUSTOMIZATION_ITEM":
                        // Finds the item in the store inventory by short code, then joins its
                        // localized model, category and name, with the model wrapped in a white
                        // color tag.
                        string itemSC = items[i].GetString("code");
                        InventoryItem item =
                            StoreService.inventory.Find(oFind => oFind.shortCode == itemSC);
                        string model = Localization.GetLocalizedString("ID_CUSTOMIZATION_" + item.type.ToString().ToUpper() + "_MODEL");
                        string category = Localization.GetLocalizedString(item.GetCategoryKey());
                        string format = "<color=white>{0}</color> {1} {2}";
                        string name = Localization.GetLocalizedString("ID_ITEM_" + items[i].GetString("code") + "_NAME");
                        itemDescription = string.Format(format, model, category, name);
                        break;
                    case "HC":
                        itemDescription = "ID_STORE_HARD_CURRENCY";
                        break;
                    case "SC":
                        itemDescription = "ID_STORE_SOFT_CURRENCY";
                        break;
                    default:
                        break;       
                }
                prams.Add(Localization.GetLocalizedString(itemDescription));
                prams.Add(quantity);
            }

            // The parameters are set after the key and take effect through `Refresh`.
            description.parameters = prams.ToArray();
            description.Refresh();
            
        }
        else
        {
            // `descriptionSid` is used only when there are no reward items.
            description.key = descriptionSid;
        }
        
        this.closeAction = closeAction;
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        isShowing = true;
    }

    public void OnClose()
    {
        closeAction?.Invoke();
        Hide();
    }
}
