/*
 * Fills one offer card from an inventory item and runs its purchase. SetData rebuilds the
 * bundled-goods rows, picks the price display, binds the buy button and switches between the
 * buyable and owned layouts. Purchase goes through the backend store for virtual-currency prices,
 * or through the IAP manager for real-money products. isPurchasing marks which card started the
 * buy, so RefreshOffersItemData updates ownership only for that card. The data field set by
 * SetData is read by every later call.
 */
using Backend.Model.Inventory;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Backend.Services;
using System.Collections.Generic;
using UnityEngine.Analytics.Experimental;

public class ShopItemOffer : MonoBehaviour
{
    public LocalizedText header;
    public LocalizedText description;
    public LocalizedText buttonLabel;
    public LocalizedText disabledButtonLabel;
    public LocalizedText discountLabel;
    public LocalizedTimer discountTimer;
    public GameObject discountTimerIcon;

    public GameObject bundledGoodsPrefab;
    public GameObject itemList;

    public TextButton purchaseButton;
    public TextButton purchaseButtonDisabled;
    public IAPManager iapManager;

    public GameObject expires;
    public GameObject alreadyPurchased;

    public GameObject purchaseHolder;

    public GameObject iconHC;
    public GameObject iconSC;

    public GameObject disabledIconHC;
    public GameObject disabledIconSC;

    public RectTransform newContentIcon;

    /// <summary>
    /// Rows created for the current item's bundled goods, kept so the next SetData can destroy
    /// them.
    /// </summary>
    private List<GameObject> bundledGoods = new List<GameObject>();
    private InventoryItem data;
    private ProductMetadata storeProduct;
    /// <summary>
    /// True from Purchase until RefreshOffersItemData, marking this card as the one whose purchase
    /// is in flight.
    /// </summary>
    private bool isPurchasing;

    public void SetData(InventoryItem _data)
    {
        data = _data;

        iconHC.SetActive(false);
        iconSC.SetActive(false);

        disabledIconHC.SetActive(false);
        disabledIconSC.SetActive(false);

        // Old rows are destroyed before new ones are built; otherwise a reused card would also
        // list goods of earlier offers.
        for (int i = 0; i < bundledGoods.Count; i++)
        {
            Destroy(bundledGoods[i]);
        }
        bundledGoods.Clear();

        // Real-money store data for the same short code; used for the price only when both virtual
        // prices are 0.
        storeProduct = IAPManager.GetProductData(data.shortCode);

        // Set bundled goods list
        foreach (KeyValuePair<string, int> entry in data.bundledGoods)
        {
            GameObject go = GameObject.Instantiate(bundledGoodsPrefab, itemList.transform, false);
            bundledGoods.Add(go);

            ShopItemOfferBundledGoods item = go.GetComponent<ShopItemOfferBundledGoods>();
            item.SetData(entry.Key, entry.Value);
        }

        // Set price
        if (data.currency1 != 0)
        {
            // Price order is currency1 with the HC icon, then currency2 with the SC icon, then the
            // store's localized price. If none applies, the labels keep their previous text and no
            // icon shows, since all four icons were hidden above.
            buttonLabel.text = data.currency1.ToString();
            disabledButtonLabel.text = data.currency1.ToString();
            iconHC.SetActive(true);
            disabledIconHC.SetActive(true);
        }
        else if (data.currency2 != 0)
        {
            buttonLabel.text = data.currency2.ToString();
            disabledButtonLabel.text = data.currency2.ToString();
            iconSC.SetActive(true);
            disabledIconSC.SetActive(true);
        }
        else if (storeProduct != null)
        {
            buttonLabel.text = storeProduct.localizedPriceString;
            disabledButtonLabel.text = storeProduct.localizedPriceString;
        }
        else
        {
            Debug.Log("couldn't get product data");
        }

        // Set texts
        header.key = "ID_ITEM_" + data.shortCode + "_NAME";
        description.key = "ID_ITEM_" + data.shortCode + "_DESCRIPTION";
        discountLabel.key = "ID_ITEM_" + data.shortCode + "_DISCOUNT";

        // The discount countdown shows only when a timer named after the short code plus "_TIMER"
        // exists and is active.
        if (TimerService.GetTimer(data.shortCode + "_TIMER") != null && TimerService.GetTimer(data.shortCode + "_TIMER").active)
        {
            discountTimer.timerID = data.shortCode + "_TIMER";
            discountTimer.gameObject.SetActive(true);
            discountTimerIcon.SetActive(true);
        }
        else
        {
            discountTimer.gameObject.SetActive(false);
            discountTimerIcon.SetActive(false);
        }

        // Clearing listeners first keeps a single Purchase handler per click when SetData runs
        // again on the same card.
        purchaseButton.button.onClick.RemoveAllListeners();
        purchaseButton.button.onClick.AddListener(Purchase);



        // Owned by user
        if (data.ownedByUser)
        {
            // Owned offers swap the live button, expiry and price holder for the disabled button
            // and the purchased marker. The else branch reverses each of these.
            purchaseButton.gameObject.SetActive(false);

            expires.gameObject.SetActive(false);
            purchaseHolder.gameObject.SetActive(false);
            alreadyPurchased.gameObject.SetActive(true);
            purchaseButtonDisabled.gameObject.SetActive(true);
        }
        else
        {
            alreadyPurchased.gameObject.SetActive(false);

            purchaseButton.gameObject.SetActive(true);
            expires.gameObject.SetActive(true);
            purchaseHolder.gameObject.SetActive(true);
            purchaseButtonDisabled.gameObject.SetActive(false);
        }

        // New content icon
        if (newContentIcon)
        {
            // Places the icon left of the header's center: a header 200 wide gives x = -(100 + 36)
            // = -136, at y = -12.
            newContentIcon.anchoredPosition = new Vector2(-(Mathf.Round(header.preferredWidth * 0.5f) + 36), -12);
            newContentIcon.gameObject.SetActive(_data.newContent);
        }

        // Once shown, the notification is reported as seen and the trail id is cleared, so later
        // SetData calls on this item do not report it again.
        if (_data.newContent && !string.IsNullOrEmpty(_data.trailID))
        {
            _data.newContent = false;
            HighlightTrailService.SetHaveSeenNotification(_data.trailID);
            _data.trailID = string.Empty;
        }
    }

    private void Purchase()
    {
        // Set before either path so RefreshOffersItemData can tell that this card started the
        // purchase.
        isPurchasing = true;

        if(data.currency1 != 0 || data.currency2 != 0)
        {
            // Virtual prices go to the backend and disable the button at once. Real-money products
            // disable it only when the IAP flow raises its start event.
            Backend.Service.StoreService.buyVirtualGoodsEvent += PurchaseCallback;
            StoreService.PurchaseVirtualGoods(data.shortCode, "storeOffer");
            purchaseButton.disabled = true;
        }
        else
        {
            UIEvents.startPurchaseEvent += OnStartPurchaseEvent;
            IAPManager.BuyProductID(data.shortCode);
        }

        AnalyticsManager.StoreItemClick(StoreType.Premium, data.shortCode);
    }


    private void OnStartPurchaseEvent()
    {
        // Detaches so only the first start event after this click disables the button.
        UIEvents.startPurchaseEvent -= OnStartPurchaseEvent;
        purchaseButton.disabled = true;
    }

    private void PurchaseCallback(BuyVirtualGoodResponse response)
    {
        Backend.Service.StoreService.buyVirtualGoodsEvent -= PurchaseCallback;


        // Re-enabled before the error check, so the card is usable again after a failed purchase.
        purchaseButton.disabled = false;


        if (!response.HasErrors)
        {
            UIEvents.InvokePurchaseCompleteEvent(Backend.Service.StoreService.GetBoughtItem(response));

            if (!ShopPanel.suppressPurchaseCompletePopup)
                PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER", Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", Localization.GetLocalizedString("ID_ITEM_" + data.shortCode + "_NAME")), PopupManager.PopupTypes.Default);
        }
        else
        {
            Debug.LogError(response.Errors);
        }
    }

    public void RefreshOffersItemData(Backend.Service.StoreService.BoughtItem boughtItem)
    {
        // Runs on every refresh. The owned count rises only when an item was bought and this card
        // started the purchase; for example, an owned count of 0 becomes 1 and the item is marked
        // owned.
        purchaseButton.disabled = false;


        Debug.Log("shop item offer :: RefreshOffersItemData :: boughtItem : " + boughtItem.ToString());

        if (boughtItem != Backend.Service.StoreService.BoughtItem.None)
        {
            if (isPurchasing == true)
            {
                InventoryItem oldData = StoreService.storeInventory.Find(offer => offer.shortCode == data.shortCode);
                oldData.SetIsOwned(true, oldData.amountOwnedByUser + 1);
                int idx = StoreService.storeInventory.IndexOf(oldData);
                StoreService.storeInventory[idx] = oldData;
            }
        }

        // Cleared in every case so a later refresh does not count this purchase again.
        isPurchasing = false;
    }
}
