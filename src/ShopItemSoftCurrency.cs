/*
 * Fills one soft-currency pack card and buys it through the backend store. SetData stores the pack
 * and the base offer's reward and cost entries, and shows the price in currency1. It also computes
 * how much more this pack gives than the base offer. The buy button calls PurchaseItem, whose
 * response handler re-enables the button and raises the purchase-complete event.
 */
using Backend.Model.Inventory;
using static Backend.Services;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemSoftCurrency : MonoBehaviour
{
    public LocalizedText header;
    public LocalizedText buttonLabel;
    public TextButton purchaseButton;
    public ImagePivotAligner image;

    public ShopPanel shopPanel;

    public GameObject moreBG;
    public LocalizedText moreLabel;

    public GameObject bestValue;
    public GameObject mostPopular;

    InventoryItem data;
    InventoryItem baseOfferReward;
    InventoryItem baseOfferCost;

    public GameObject newContentIcon;

    public void SetData(InventoryItem _data, InventoryItem _baseOfferReward, InventoryItem _baseOfferCost)
    {
        data = _data;
        baseOfferReward = _baseOfferReward;
        baseOfferCost = _baseOfferCost;

        // The first bundled good is taken as what the pack grants; First throws if the pack has no
        // bundled goods.
        KeyValuePair<string, int> kvp = data.bundledGoods.First();
        InventoryItem itemData = StoreService.storeInventory.Find(oFind => oFind.shortCode == kvp.Key);

        image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, data.shortCode);

        buttonLabel.text = data.currency1.ToString();

        header.key = "ID_ITEM_" + data.shortCode + "_NAME";

        // The bonus label is hidden when there is no base offer, or when this pack costs the same
        // currency1 as the base cost entry.
        if (baseOfferReward == null || _baseOfferCost.currency1 == data.currency1)
        {
            moreBG.SetActive(false);
        }
        else
        {            
            moreBG.SetActive(true);

            // Bonus as a percentage over the base rate. For example, a base of 1000 for 10 gives
            // 100 per unit, and a pack worth 1000 × 3 for 25 gives 120. So (120 / 100 − 1) × 100
            // gives 20 percent more.
            float pricePerItem = (float)baseOfferReward.currency2 / baseOfferCost.currency1;
            // Uses the currency2 of the granted item's inventory entry, not of this pack, times the
            // granted amount.
            float priceCurrent = (float)itemData.currency2 * kvp.Value / data.currency1;
            float percentage = Mathf.Round(((priceCurrent / pricePerItem) - 1) * 100);

            
            moreLabel.ClearParams();
            moreLabel.key = "ID_STORE_PERCENTAGE_MORE";
            moreLabel.AddParam(percentage);
        }

        // Badges are reset before the tag checks so a reused card does not keep one from a
        // previous pack.
        mostPopular.SetActive(false);
        if (data.tags.Contains("most_popular"))
        {
            mostPopular.SetActive(true);
        }

        bestValue.SetActive(false);
        if (data.tags.Contains("best_value"))
        {
            bestValue.SetActive(true);
        }

        if (newContentIcon)
        {
            newContentIcon.SetActive(_data.newContent);
        }

        // Reports the highlight as seen once and clears the trail id so it is not reported again.
        if (_data.newContent && !string.IsNullOrEmpty(_data.trailID))
        {
            _data.newContent = false;
            HighlightTrailService.SetHaveSeenNotification(_data.trailID);
            _data.trailID = string.Empty;
        }

        // Clearing first keeps a single PurchaseItem handler when SetData runs again.
        purchaseButton.button.onClick.RemoveAllListeners();
        purchaseButton.button.onClick.AddListener(PurchaseItem);
    }

    private void PurchaseItem()
    {
        // The button stays disabled until the buy response arrives; the handler is attached before
        // the request is sent.
        purchaseButton.disabled = true;
        Backend.Service.StoreService.buyVirtualGoodsEvent += PurchaseCallback;        
        StoreService.PurchaseVirtualGoods(data.shortCode, "softCurrency");

        AnalyticsManager.StoreItemClick(UnityEngine.Analytics.Experimental.StoreType.Soft, data.shortCode);
    }

    private void PurchaseCallback(BuyVirtualGoodResponse response)
    {
        // Detaches first so this handler runs once per request, then re-enables the button whether
        // or not the purchase failed.
        Backend.Service.StoreService.buyVirtualGoodsEvent -= PurchaseCallback;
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

    
}
