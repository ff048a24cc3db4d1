/*
 * Runs the customization screen's bottom bar: the four type tabs, back navigation, and the equip,
 * buy, locked and loot-crate actions for the selected item. Its state lives in static holders
 * (SelectedType, SelectedCategory, SelectedItem, SelectedDescriptionItem), which this class reads
 * and clears. While enabled, it subscribes to SelectedItem.OnChangeData, so any selection swaps
 * the navigation row for the item action row and picks one action button. Buying goes one of two
 * ways: with enough funds it calls the store service with a one-shot callback; with too little it
 * opens the store and waits for a balance change or for the store to close, and each handler
 * unsubscribes itself and re-enables the buy button.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Backend.Model.Inventory;
using Models.Customization;

[Serializable]
public class CustomizationBottomBar : MonoBehaviour
{
    public CustomizationScreen customizationScreen;
    public CustomizationHolder custommizationHolder;
    public GameObject mainNavHolder;
    public GameObject selectedItemHolder;
    public CustomizationBarButton initialPanelOpen;

    [Header("Buttons")]
    public TextButton buttonLocked;
    public TextButton buttonEquip;
    public TextButton buyButton;
    public TextButton getLootCratesButton;
    public Image buyButtonIcon;

    [Header("Audio")]
    public AudioClip equipSound;

    /// <summary>
    /// Four fixed slots, filled by RegisterButton in the order the buttons become enabled.
    /// </summary>
    private CustomizationBarButton[] bottomBarButtons = new CustomizationBarButton[4];
    
    public void Init()
    {
        gameObject.SetActive(true);
        mainNavHolder.SetActive(true);
        selectedItemHolder.SetActive(false);
    }

    private void OnEnable()
    {
        SelectedItem.OnChangeData += SelectedItemChanged;
    }

    private void OnDisable()
    {
        SelectedItem.OnChangeData -= SelectedItemChanged;
    }

    public void RegisterButton(CustomizationBarButton button)
    {
        int index = -1;
        // Scanning from the end downward leaves index at the lowest empty slot; for example, slots
        // [A, null, null, D] give index 1. When all four slots are filled, the button is not
        // stored.
        for (int i = bottomBarButtons.Length - 1; i >= 0; i--)
        {
            if (bottomBarButtons[i] == null)
                index = i;
        }

        if (index != -1)
            bottomBarButtons[index] = button;
    }

    public void SelectedItemBack()
    {
        var selectedCategory = SelectedCategory.selectedCategory;
        var selectedItem = SelectedItem.selectedItem;
        // Back moves up one level: from an item to its category, from a category to the type list,
        // and from the type list out of the screen.
        if (selectedCategory != null && selectedItem != null)
        {
            SelectedItem.selectedItem = null;
            SelectedCategory.selectedCategory = null;
            SelectedType.itemType = selectedCategory.itemType;
            // Leaving an item reapplies the user's saved customization to the player, which
            // discards the look being previewed.
            GameManager.Player.ApplyCustomization(Backend.Services.UserService.User.customization);
                UIEvents.CustomizationUpdateEvent(Backend.Services.UserService.User.customization.projectile);
        }
        else if (selectedCategory != null && selectedItem == null)
        {
            SelectedCategory.selectedCategory = null;
            SelectedType.itemType = selectedCategory.itemType;
        }
        else
        {
            // Closing the screen also turns off the projectile preview and unloads assets that are
            // no longer referenced.
            customizationScreen.OnClose();

            GameManager.Player.rig.SetBool("PreviewProjectile", false);
            GameManager.Player.rig.projectileRotator.Disable();
            GameManager.Player.rig.projectileRotator.Reset();

            Resources.UnloadUnusedAssets();
        }

        // The steps from here on run at every level.
        UIEvents.ShowTrailCustomizationPreview(false);

        mainNavHolder.SetActive(true);
        selectedItemHolder.SetActive(false);
        custommizationHolder.OnBack();
        RefreshButtonNewContentMarkers();
    }

    public void EquipItem()
    {
        AudioManager.PlayUIClip(equipSound);
        AudioManager.PlayVoiceClip(AudioLibrary.Category.CustomizationEquip);
        // EquipItem expects the selected item and category to be set. It also expects an owned,
        // equipped item and an equipped category of the same type to exist, because both Find
        // results are dereferenced.
        GameManager.Player.rig.customization.SaveCustomization();
        SelectedDescriptionItem.selectedItem = SelectedItem.selectedItem;
        InventoryItem previousEquiped = Backend.Services.StoreService.inventory.Find(
			oFind => oFind.type == SelectedDescriptionItem.selectedItem.type && oFind.ownedByUser && oFind.equiped == true);
        var category = ItemCategoriesData.data.Find(
			oFind => oFind.itemType == SelectedDescriptionItem.selectedItem.type && oFind.equiped == true);
        // The old equipped flags are cleared before the selected item and category refresh theirs;
        // the action row is then rebuilt for the new state.
        previousEquiped.equiped = false;
        category.equiped = false;
        SelectedItem.selectedItem.RefreshEquiped();
        SelectedCategory.selectedCategory.RefreshEquiped();
        SelectedItemChanged(SelectedItem.selectedItem);
        RefreshButtonNewContentMarkers();

        custommizationHolder.OnItemEquiped(SelectedItem.selectedItem);
    }

    public void SelectedItemChanged(InventoryItem selectedItem)
    {
        // All four action buttons are hidden first, so at most one ends up shown.
        buttonLocked.gameObject.SetActive(false);
        buttonEquip.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(false);
        getLootCratesButton.gameObject.SetActive(false);
        if (selectedItem != null)
        {
            // An unowned purchasable item gets a buy button with its price and currency icon. An
            // unowned item that is not purchasable, not a reward and not a store item gets the
            // loot-crate button, and any other unowned item shows the locked label. An owned item
            // shows the equipped label or the equip button.
            if (!selectedItem.ownedByUser)
            {
                if (selectedItem.purchasable)
                {
                    buyButton.gameObject.SetActive(true);
                    // The N0 format drops decimals and uses the installed UI culture's group
                    // separator; for example, 12500 becomes 12,500 in an English culture.
                    buyButton.SetText(selectedItem.GetCurrencyCost(selectedItem.GetCurrency).ToString("N0", CultureInfo.InstalledUICulture));
                    buyButtonIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, ServiceHelper.GetCurrencyIconId (selectedItem.GetCurrency));
                    buyButtonIcon.SetNativeSize();
                }
                else if (!selectedItem.purchasable && !selectedItem.rewardItem && !selectedItem.storeItem)
                {
                    getLootCratesButton.gameObject.SetActive(true);
                }
                else
                {
                    buttonLocked.gameObject.SetActive(true);
                    buttonLocked.SetText("ID_CUSTOMIZATION_BUTTON_LOCKED");
                }
            }
            else
            {
                if (selectedItem.equiped)
                {
                    buttonLocked.gameObject.SetActive(true);
                    buttonLocked.SetText("ID_CUSTOMIZATION_BUTTON_EQUIPED");
                }
                else
                {
                    buttonEquip.gameObject.SetActive(true);
                }
            }
            
            UIEvents.ShowTrailCustomizationPreview(selectedItem.type == InventoryItem.ItemTypes.Trail);
        }
        // The item row replaces the navigation row even when the item is null, and in that case no
        // action button is shown.
        mainNavHolder.SetActive(false);
        selectedItemHolder.SetActive(true);
        RefreshButtonNewContentMarkers();
    }

    public void ClickButton(CustomizationBarButton clickedButton)
    {
        // Every slot is dereferenced, so all four buttons must be registered. The clicked button's
        // sprite name picks the item type; any name other than the four listed leaves SelectedType
        // unchanged.
        SelectedCategory.selectedCategory = null;
        for (int i = 0; i < bottomBarButtons.Length; i++)
        {
            var button = bottomBarButtons[i];
            button.selected = false;
            if (clickedButton.iconImage.sprite.name == button.iconImage.sprite.name)
            {
                clickedButton.selected = true;
                switch (clickedButton.iconImage.sprite.name)
                {
                    case "Suit":
                        SelectedType.itemType = InventoryItem.ItemTypes.Suit;
                        break;
                    case "Ball":
                        SelectedType.itemType = InventoryItem.ItemTypes.Ball;
                        break;
                    case "Trail":
                        SelectedType.itemType = InventoryItem.ItemTypes.Trail;
                        break;
                    case "Emotes":
                        SelectedType.itemType = InventoryItem.ItemTypes.Emote;
                        break;
                }
            }
        }
        // For balls, the camera moves to the projectile target and the projectile rotator is
        // enabled only once that move completes. Other types return the camera to the
        // customization target and reset the projectile preview. Test mode skips all camera moves.
        if (SelectedType.itemType == InventoryItem.ItemTypes.Ball)
        {
            GameManager.Player.rig.SetBool("PreviewProjectile", true);
            UIEvents.EnableCharacterRotator(false, true);

            if (!UIManager.isTestMode)
                LockerRoomManger.Camera().MoveToProjectileCustomizationTarget(delegate {
                    GameManager.Player.rig.projectileRotator.Enable();
                });
        }
        else
        {
            if (!UIManager.isTestMode)
            {
                LockerRoomManger.Camera().MoveToCustomizationTarget(delegate {});
                GameManager.Player.rig.SetBool("PreviewProjectile", false);
                GameManager.Player.rig.projectileRotator.Disable();
                GameManager.Player.rig.projectileRotator.Reset();
            }
            UIEvents.EnableCharacterRotator(true, false);
        }
        RefreshButtonNewContentMarkers();
    }

    public void RefreshButtonNewContentMarkers()
    {
        int count = bottomBarButtons.Length;
        for (int i = 0; i < count; i++)
        {
            bottomBarButtons[i].RefreshNewContentIcon();
        }
    }

    public void OnBuyItem()
    {
        InventoryItem selectedItem = SelectedItem.selectedItem;
        // The button stays disabled until a purchase callback, a balance change or the store
        // closing re-enables it.
        buyButton.disabled = true;
        var cost = selectedItem.GetCurrencyCost(selectedItem.GetCurrency);
        if (cost <= Backend.Services.UserService.User.GetBalance(selectedItem.GetCurrency))
        {
            string sc = SelectedItem.selectedItem.shortCode;
            Debug.Log("Buy selected item : " + sc);
            Backend.Service.StoreService.buyVirtualGoodsEvent += PurchaseCallback;
            // PurchaseCallback is subscribed before the request is sent; the second argument is
            // the short code with customization_ in front of it.
            Backend.Services.StoreService.PurchaseVirtualGoods(sc, "customization_" + sc);
        }
        else
        {
            bool go = false;
            // When funds are short, a one-shot handler is subscribed for the matching currency's
            // balance change and another for the store closing, and then the store opens at its
            // hard-currency page.
            switch (selectedItem.GetCurrency)
            {
                case Backend.Currency.Hard:
                    go = true;
                    Backend.Services.UserService.userGemsChangedEvent += OnUserGemsChangedEvent;
                    break;

                case Backend.Currency.Soft:
                    go = true;
                    Backend.Services.UserService.userCoinChangedEvent += OnUserCoinsChangedEvent;
                    break;
            }

            if (go)
            {
                UIEvents.closeStoreEvent += OnCloseStoreEvent;
                UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.HardCurrency);
            }
        }
    }

    void PurchaseCallback(GameSparks.Api.Responses.BuyVirtualGoodResponse response)
    {
        bool success = false;
        string itemShortCode = SelectedItem.selectedItem.shortCode;
        // The purchase succeeds when the response lists the selected short code. Ownership and one
        // inventory unit are added only if the item was not owned yet.
        foreach (var item in response.BoughtItems)
        {
            if (item.ShortCode == itemShortCode)
            {
                success = true;
                if (!SelectedItem.selectedItem.ownedByUser)
                {
                    SelectedItem.selectedItem.SetIsOwned(true, 1);
                    Backend.Services.UserService.GetUser().AddInventoryItem(itemShortCode, 1);
                }
            }
            Debug.Log("Customization :: PurchaseCallback :: shortCode " + item.ShortCode + " :: quantity " + item.Quantity);
        }
        // The handler removes itself, so each purchase request gets a single callback.
        Backend.Service.StoreService.buyVirtualGoodsEvent -= PurchaseCallback;

        if (success)
        {
            // A bought item is equipped right away.
            EquipItem();
            custommizationHolder.OnItemBought(SelectedItem.selectedItem);
        }

        buyButton.disabled = false;
    }

    void OnUserGemsChangedEvent(long debit, long credit, long balance)
    {
        // Any gem balance change ends the wait: this handler and the close handler are removed,
        // and an open shop is closed.
        Backend.Services.UserService.userGemsChangedEvent -= OnUserGemsChangedEvent;

        UIEvents.closeStoreEvent -= OnCloseStoreEvent;
        if (UIManager.instance.shopPanel.showing)
        {
            UIManager.instance.shopPanel.OnClose();
        }
        buyButton.disabled = false;
    }

    void OnUserCoinsChangedEvent(long debit, long credit, long balance)
    {
        // The coin path mirrors the gem handler above.
        Backend.Services.UserService.userCoinChangedEvent -= OnUserCoinsChangedEvent;

        UIEvents.closeStoreEvent -= OnCloseStoreEvent;
        if (UIManager.instance.shopPanel.showing)
        {
            UIManager.instance.shopPanel.OnClose();
        }
        buyButton.disabled = false;
    }

    void OnCloseStoreEvent()
    {
        // Closing the store removes both currency handlers, because either one may still be
        // subscribed.
        Backend.Services.UserService.userGemsChangedEvent -= OnUserGemsChangedEvent;
        Backend.Services.UserService.userCoinChangedEvent -= OnUserCoinsChangedEvent;

        UIEvents.closeStoreEvent -= OnCloseStoreEvent;
        buyButton.disabled = false;
    }

    public void OnOpenLootcrateStore()
    {
        UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.LootCrate);
    }
}
