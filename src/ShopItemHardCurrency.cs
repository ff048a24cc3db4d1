/*
 * Runs one hard-currency store row. SetData fills the price, header, icon and badges from the item
 * and its IAP product data. It also works out how much more currency per unit of price the item
 * gives than the base offer. The purchase button starts an IAP purchase, and the row then listens
 * once to the UI start and complete purchase events to disable and re-enable the button.
 */
using System;
using Backend.Service;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopItemHardCurrency : MonoBehaviour
{
    public LocalizedText       header;
    public LocalizedText       buttonLabel;
    public TextButton          purchaseButton;
    public ImagePivotAligner   image;
    public IAPManager          iapManager;
    public GameObject          moreBG;
    public LocalizedText       moreLabel;

    public GameObject          bestValue;
	public GameObject          mostPopular;
	public GameObject          newContentIcon;

    private Backend.Model.Inventory.InventoryItem   data;
    private Backend.Model.Inventory.InventoryItem   baseOfferReward;

    private ProductMetadata storeProduct;
    /// <summary>
    /// Product data for the item and for the base offer. The base one is null when no base offer
    /// was passed.
    /// </summary>
    private ProductMetadata baseStoreProduct;

    public void SetData(Backend.Model.Inventory.InventoryItem _data, Backend.Model.Inventory.InventoryItem _baseOfferReward)
    {
        data = _data;
        baseOfferReward = _baseOfferReward;
        
        storeProduct = IAPManager.GetProductData(data.shortCode);
        baseStoreProduct = _baseOfferReward != null ? IAPManager.GetProductData(_baseOfferReward.shortCode) : null;

        // If the reward of the item is the same as the base offer DONT show the more text and bg
        if( baseOfferReward == null || baseOfferReward.currency1 == data.currency1 )
        {
            moreBG.SetActive(false);
        }
        else
        {
            moreBG.SetActive(true);

            // Both rates are currency per unit of local price. Example: a base of 100 for 1.00
            // gives 100, and an item of 1200 for 10.00 gives 120. Then 120/100 = 1.2, minus 1,
            // times 100, floored, shows 20.
            float baseScPerDollar = baseOfferReward.currency1 / (float)baseStoreProduct.localizedPrice;
            float itemScPerDollar = data.currency1 / (float)storeProduct.localizedPrice;
            float more = Mathf.Floor( ( (itemScPerDollar / baseScPerDollar) - 1 ) * 100 );

            moreLabel.ClearParams();
            moreLabel.key = "ID_STORE_PERCENTAGE_MORE";
            moreLabel.AddParam( more, true );
        }

        // add tags
        mostPopular.SetActive(false);
        // Badges are switched off before the tag checks so a row filled again doesn't keep earlier
        // badges.
        if( data.tags.Contains("most_popular") )
        {
            mostPopular.SetActive(true);
        }

        bestValue.SetActive(false);
        if( data.tags.Contains("best_value") )
        {
            bestValue.SetActive(true);
        }

        image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, data.shortCode);

		// Price and header are written only when IAP product data exists. Otherwise the labels
		// keep their previous text.
		if( storeProduct != null )
		{
			buttonLabel.text = storeProduct.localizedPriceString;
			header.text = Localization.GetLocalizedString("ID_"+data.shortCode+"_HEADER");
		}
		else
		{
			Debug.Log("couldn't get product data");
		}

		if(newContentIcon)
		{
			newContentIcon.SetActive(_data.newContent);
		}
		// For a new-content item with a trail id, the seen notification is sent once and both
		// fields are cleared on the item itself. The icon set just above therefore shows only for
		// this fill.
		if(_data.newContent && !string.IsNullOrEmpty(_data.trailID))
		{
			_data.newContent = false;
			Backend.Services.HighlightTrailService.SetHaveSeenNotification(_data.trailID);
			_data.trailID = string.Empty;
		}

        // Listeners are cleared first because SetData can run again on the same row, and one click
        // would otherwise start several purchases.
        purchaseButton.button.onClick.RemoveAllListeners();
        purchaseButton.button.onClick.AddListener( Purchase );
    }

    void Purchase()
    {
        Debug.Log("ShopItemHardCurrency :: Purchase 1");

        // Both handlers remove themselves when they fire, so each subscription lasts for one
        // purchase.
        UIEvents.startPurchaseEvent += OnStartPurchaseEvent;
        UIEvents.purchaseCompleteEvent += OnPurchaseCompleteEvent;
		Debug.Log("ShopItemHardCurrency :: Purchase 2 :: data : " + data);
		Debug.Log("ShopItemHardCurrency :: Purchase 2 :: shortcode " + data.shortCode);
		IAPManager.BuyProductID(data.shortCode);
		Debug.Log("ShopItemHardCurrency :: Purchase 4");
		AnalyticsManager.StoreItemClick(StoreType.Premium, data.shortCode);
        Debug.Log("ShopItemHardCurrency :: Purchase 5");
    }

    void OnStartPurchaseEvent()
    {
        UIEvents.startPurchaseEvent -= OnStartPurchaseEvent;

        purchaseButton.disabled = true;
    }

    void OnPurchaseCompleteEvent( StoreService.BoughtItem boughtItem )
    {
        UIEvents.purchaseCompleteEvent -= OnPurchaseCompleteEvent;

        purchaseButton.disabled = false;
    }
}
