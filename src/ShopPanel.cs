/*
 * Runs the shop screen: four tab panels, the loot key counter, and what happens after a purchase.
 * Init must run before anything else, since it subscribes to the purchase-complete, go-to-store
 * and loot-key events that CleanUp later removes. Other screens open the shop through the
 * go-to-store event, passing a tab and an optional callback. ChangeTab shows one panel and does
 * nothing when that tab is already active. After a purchase the shop either closes or redraws a
 * tab, then hands the result to the stored callback.
 */
using Backend;
using Backend.Service;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Analytics.Experimental;

public class ShopPanel : ScreenBase
{
    [Header("Panels Screen")]

    public OffersPanel offersPanel;

    public CurrencyPanel currencyPanel;

    public LiveTicketsPanel ticketsPanel;

    public LootBoxPanel lootPanel;

    public LocalizedText lootKeysLabel;

    public GameObject debugButton;

    public TabHolder tabHolder;

    public IAPManager iapManager;

    /// <summary>
    /// Set by the go-to-store event and cleared on close; told of each completed purchase until
    /// then.
    /// </summary>
    private UnityAction<StoreService.BoughtItem> purchaseCompleteCallback;

    /// <summary>
    /// Tab currently shown; None means no tab, so the next ChangeTab to a real tab always redraws.
    /// </summary>
    StoreService.BoughtItem activeTab = StoreService.BoughtItem.None;

    private StoreType screenType;
    /// <summary>
    /// Read by the shop item cards, which skip their purchase confirmation popup while it is true.
    /// </summary>
    public static bool suppressPurchaseCompletePopup = false;

    #region Public API

    public override void Init()
    {
        base.Init();

        // Starts hidden; the shop becomes visible only through Show.
        Hide();
        iapManager.Init();
        tabHolder.Init();
        tabHolder.selectionCallback = OnTabChanged;

        UIEvents.purchaseCompleteEvent += OnPurchaseCompleteEvent;
        UIEvents.goToStoreEvent += OnGoToStoreEvent;
        Backend.Services.UserService.userLootKeysChanged += UserLootKeysChanged;

        debugButton.SetActive(Defines.enableShopDebugButton);
        
    }

    void OnGoToStoreEvent(StoreService.BoughtItem type, UnityAction<StoreService.BoughtItem> callback)
    {
        // Stored so OnPurchaseCompleteEvent can report the purchase back to the screen that opened
        // the shop.
        purchaseCompleteCallback = callback;
        Show();
        ChangeTab(type);
    }


    public override void CleanUp()
    {
        base.CleanUp();

        UIEvents.purchaseCompleteEvent -= OnPurchaseCompleteEvent;
        UIEvents.goToStoreEvent -= OnGoToStoreEvent;
        UIEvents.closeStoreEvent -= OnClose;
        Backend.Services.UserService.userLootKeysChanged -= UserLootKeysChanged;
    }

    void OnPurchaseCompleteEvent(StoreService.BoughtItem boughtItem)
    {

        // A bought loot crate closes the shop and resets the tab so the next opening redraws it.
        if (boughtItem == StoreService.BoughtItem.LootCrate)
        {
            Hide();
            activeTab = StoreService.BoughtItem.None;
        }
        else if (boughtItem == StoreService.BoughtItem.Offer)
        {
            offersPanel.RefreshOffersItemData(boughtItem);

            // Switching to None first gets past ChangeTab's same-tab check. The bought item's
            // panel is then hidden and shown again with fresh data.
            ChangeTab(StoreService.BoughtItem.None);
            ChangeTab(boughtItem);
        }
        else
        {
            ChangeTab(StoreService.BoughtItem.None);
            ChangeTab(boughtItem);
        }

        if (purchaseCompleteCallback != null)
            purchaseCompleteCallback(boughtItem);
    }

    public override void OnClose()
    {
        activeTab = StoreService.BoughtItem.None;
        purchaseCompleteCallback = null;
        // The shop button's new-content badge is set from the store's flag on leaving.
        UiButtonHelper.GetRegisteredButton("shopButton").haveNewContent = Backend.Services.StoreService.haveNewStoreContent;
        Hide();
        UIEvents.InvokeCloseStoreEvent();
    }

    public void Show()
    {
        // Purchasing is initialized on every opening, before the screen is shown.
        iapManager.InitializePurchasing();
        base.Show();

        lootKeysLabel.text = Backend.Services.UserService.User.GetBalance(Currency.LootKeys).ToString();

        // Store tutorial
        if (!Backend.Services.UserService.User.tutorialModel.storeTutorialViewed_v2)
        {
            // The tutorial flag is set the first time the shop opens, and the shop button stops
            // flashing.
            Backend.Services.UserService.User.tutorialModel.SetFlag("storeTutorialViewed_v2", true);
            UiButtonHelper.SetButtonIsFlashing("shopButton", false);
        }
        
        // Blocks other input under the "Shop" key while the shop is open; Hide releases the same
        // key.
        UIManager.SetInputBlocker("Shop", true);
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        UIManager.SetInputBlocker("Shop", false);
    }

    #endregion


    #region Private methods

    void OnTabChanged(string screen)
    {
        // Maps tab ids to item types; an unknown id changes nothing.
        switch (screen)
        {
            case "offers":
                ChangeTab(StoreService.BoughtItem.Offer);
                break;
            case "currencies":
                ChangeTab(StoreService.BoughtItem.HardCurrency);
                break;
            case "tickets":
                ChangeTab(StoreService.BoughtItem.LiveTickets);
                break;
            case "loot":
                ChangeTab(StoreService.BoughtItem.LootCrate);
                break;
        }
    }

    void ChangeTab(StoreService.BoughtItem type)
    {
        // Returns when the tab is unchanged, so selecting it again does not log analytics again or
        // show the panel again.
        if (activeTab == type)
            return;

        activeTab = type;

        // All four panels are hidden before one of them is shown.
        offersPanel.Hide(false);
        currencyPanel.Hide(false);
        ticketsPanel.Hide(false);
        lootPanel.Hide(false);

        RefreshButtonHaveNewContent();
        switch (type)
        {
            // Hard and soft currency share the currencies tab. None and unlisted types fall back
            // to offers without an analytics call.
            case StoreService.BoughtItem.HardCurrency:
            case StoreService.BoughtItem.SoftCurrency:
                tabHolder.SetSelected("currencies");
                AnalyticsManager.StoreOpened(StoreType.Premium);
                currencyPanel.Show();
                break;
            case StoreService.BoughtItem.LiveTickets:
                AnalyticsManager.StoreOpened(StoreType.Soft);
                tabHolder.SetSelected("tickets");
                ticketsPanel.Show();
                break;
            case StoreService.BoughtItem.LootCrate:
                AnalyticsManager.StoreOpened(StoreType.Soft);
                tabHolder.SetSelected("loot");
                lootPanel.Show();
                break;
            case StoreService.BoughtItem.Offer:
                AnalyticsManager.StoreOpened(StoreType.Premium);
                tabHolder.SetSelected("offers");
                offersPanel.Show();
                break;
            case StoreService.BoughtItem.None:
            default:
                tabHolder.SetSelected("offers");
                offersPanel.Show();
                break;
        }
    }

    void UserLootKeysChanged(long debit, long credit, long balance)
    {
        // The label shows the balance after the change.
        lootKeysLabel.text = balance.ToString();
    }

    #endregion


    private void RefreshButtonHaveNewContent()
    {
        Debug.Log("REfresh shop tab buttons");
        // A tab gets a badge when any store item marked new has one of that tab's tags: hc,
        // sc_reward or sc for currencies, tickets for tickets, offer for offers. The loot tab gets
        // no badge here.
        tabHolder.SetHaveNewContent("currencies", Backend.Services.StoreService.storeInventory.FindAll(oFind => (oFind.newContent == true && 
                                                                                            (oFind.tags.Contains("hc") || oFind.tags.Contains("sc_reward") || oFind.tags.Contains("sc")))).Count > 0);

        tabHolder.SetHaveNewContent("tickets", Backend.Services.StoreService.storeInventory.FindAll(oFind => oFind.newContent == true && oFind.tags.Contains("tickets")).Count > 0);

        tabHolder.SetHaveNewContent("offers", Backend.Services.StoreService.storeInventory.FindAll(oFind => oFind.newContent == true && oFind.tags.Contains("offer")).Count > 0);
    }


    public void OnDisplayDebugText()
    {
        PopupManager.Show("Store debug", iapManager.GetDebugText(), PopupManager.PopupTypes.Information, 710);
    }
}
