/*
 * Drives one loot crate card in the shop for the rarity set in the inspector. Init must run first,
 * because it builds the rarity string that the purchase calls reuse; that string also names the
 * store item, text keys and icons. Currency prices come from the store inventory, and loot key
 * prices come from a fixed table. Either purchase path disables both buttons and waits for the
 * store's buy response. On success it fetches the loot crates again, then re-enables the buttons.
 */
using Backend;
using Backend.Model.Inventory;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;
using static Backend.Services;

[ExecuteInEditMode]
public class ShopItemLoot : MonoBehaviour
{
    [Header("References")]
    public LocalizedText header;
    public LocalizedText description;
    public LocalizedText buttonLabel;

    public LocalizedText buttonLabelKey;

    public Image image;

    public Image currencyIcon;

    public TextButton purchaseButton;

    public TextButton purchaseButtonKey;

    public ShopPanel shopPanel;

	public InventoryItem.ItemRarities rarity;

    private string rarityString;

    public void Init()
    {
        // Upper-case form used in store short codes and text keys; Epic gives "EPIC", so the crate
        // short code is "LOOT_CRATE_EPIC".
        rarityString = rarity.ToString().ToUpper();

        InventoryItem itemData = StoreService.storeInventory.Find(oFind => oFind.shortCode == "LOOT_CRATE_" + rarityString);

        if (itemData != null)
        {
            // currency1 takes priority and shows the HC icon, and currency2 shows the SC icon. A
            // crate with neither has its currency button hidden. If no inventory entry matches,
            // the label and icon keep their previous state.
            if (itemData.currency1 != 0)
            {
                buttonLabel.text = itemData.currency1.ToString();
                currencyIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "HC_SMALL");
                currencyIcon.SetNativeSize();
            }
            else if (itemData.currency2 != 0)
            {
                buttonLabel.text = itemData.currency2.ToString();
                currencyIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "SC_SMALL");
                currencyIcon.SetNativeSize();
            }
            else
            {
                purchaseButton.gameObject.SetActive(false);                
            }
        }

        header.key = "ID_STORE_HEADER_LOOT_" + rarityString;
        // The color key uses the lower-case name, e.g. "rarity_epic_color", while the sprite name
        // below keeps the enum spelling, e.g. "LootCrate_Epic_BIG".
        header.color = ColorSettings.GetColorForKey("rarity_" + rarity.ToString().ToLower() + "_color");

        description.key = "ID_STORE_DESCRIPTION_LOOT_" + rarityString;

        image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_" + rarity.ToString() + "_BIG");               

        // Shown by default; only the token rarities hide it again in the switch below.
        purchaseButtonKey.gameObject.SetActive(true);
        int itemKeysPrice = 0;
        // Key price per rarity. Rarities without a price case, including both token ones, keep a
        // price of 0.
        switch (rarity)
        {
            case InventoryItem.ItemRarities.Common:
           
                itemKeysPrice = 10;
              break;
            case InventoryItem.ItemRarities.Rare:
                itemKeysPrice = 30;
                
                break;
            case InventoryItem.ItemRarities.Epic:              
                itemKeysPrice = 100;
                break;
            case InventoryItem.ItemRarities.Legendary:
                itemKeysPrice = 300;
                break;
            case InventoryItem.ItemRarities.Tokens:
            case InventoryItem.ItemRarities.SuperTokens:
                purchaseButtonKey.gameObject.SetActive(false);
                break;
        }

        buttonLabelKey.text = itemKeysPrice.ToString();
        // Disabled when the balance is below the price: with 25 keys, a Rare crate at 30 is
        // disabled. A price of 0 leaves it enabled for any balance of zero or more.
        purchaseButtonKey.disabled = UserService.User.GetBalance(Currency.LootKeys) < itemKeysPrice;
    }   

    public void PurchaseItemKeys()
    {
        // Both buttons stay disabled until the response arrives, so the card cannot start a second
        // purchase meanwhile. The handler is attached before the request, so a response raised
        // during the call still reaches it.
        purchaseButtonKey.disabled = true;
        purchaseButton.disabled = true;
        Backend.Service.StoreService.buyVirtualGoodsEvent += PurchaseCallback;
        StoreService.PurchaseVirtualGoods("LOOT_CRATE_KEYS_" + rarityString, "lootKeys", true);
    }

    public void PurchaseItem()
    {
        purchaseButtonKey.disabled = true;
        purchaseButton.disabled = true;
        Backend.Service.StoreService.buyVirtualGoodsEvent += PurchaseCallback;
        StoreService.PurchaseVirtualGoods("LOOT_CRATE_" + rarityString, "lootCrate");
    }

    private void PurchaseCallback(BuyVirtualGoodResponse response)
    {
        // Detaches first so this handler runs once per request.
        Backend.Service.StoreService.buyVirtualGoodsEvent -= PurchaseCallback;  

        if (!response.HasErrors)
        {
            UIEvents.purchaseCompleteEvent += EnableButtons;
            // The completion event and the screen change wait until the crate list has been
            // fetched again. On the locker room screen the player is sent to the loot crate
            // screen. Anywhere else a confirmation popup shows, unless the player is already on
            // that screen or popups are suppressed.
            LootService.GetLootCrates(delegate (List<Backend.Model.LootCrateModel> crates) 
            {
                UIEvents.InvokePurchaseCompleteEvent(Backend.Service.StoreService.GetBoughtItem(response));

                if (UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen)
                {
                    UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LootCrateScreen, true);
                }
                else if (UIEvents.currScreen != UIEvents.UIScreen.LootCrateScreen && !ShopPanel.suppressPurchaseCompletePopup)
                {  
                    PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER", Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", Localization.GetLocalizedString("ID_STORE_HEADER_LOOT_" + rarityString)), PopupManager.PopupTypes.Default);
                }

            });                   
        }

        // Runs whatever the response, so the buttons are re-enabled after a failed purchase too.
        EnableButtons();
    }

    /// <summary>
    /// Overload matching the purchase-complete event's handler signature; the item type is ignored.
    /// </summary>
    private void EnableButtons(Backend.Service.StoreService.BoughtItem boughtItem)
    {
        EnableButtons();
    }

    private void EnableButtons()
    {
        // Removing a handler that is not attached does nothing, so calling this more than once has
        // no further effect on the event.
        UIEvents.purchaseCompleteEvent -= EnableButtons;
        purchaseButton.disabled = false;
        purchaseButtonKey.disabled = false;
    }
}
