/*
 * Runs one ticket store row. SetData fills text keys, cost and icon from an inventory item, and
 * shows a watch-ad button only for the two short codes that map to an ad id. Buying goes through
 * the store service's virtual goods purchase, with a one-shot handler on its buy event. Watching
 * an ad to the end sends GET_TICKET_FOR_AD with the matching ticket type. Both paths show a
 * confirmation popup unless ShopPanel.suppressPurchaseCompletePopup is set.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using Backend.Service;

public class ShopItemLiveTickets : MonoBehaviour
{
	public LocalizedText       header;
	public LocalizedText       description;
    public LocalizedText       buttonLabel;
    public TextButton          purchaseButton;
	public TextButton          watchAdsButton;
    public ImagePivotAligner   image;
	public RectTransform newContentIcon;

	private Backend.Model.Inventory.InventoryItem data;
	/// <summary>
	/// Ad placement for this row, set in SetData. It stays empty for items without an ad, and
	/// HandleShowAdResult then sends nothing because no ticket type matches.
	/// </summary>
	private string adId = string.Empty;

    public void SetData(Backend.Model.Inventory.InventoryItem _data)
    {

        data = _data;

        // The cost is shown as the plain currency1 number, with no price formatting.
        buttonLabel.text = data.currency1.ToString();

		header.key = "ID_ITEM_" + data.shortCode + "_NAME";
 		description.key = "ID_ITEM_" + data.shortCode + "_DESCRIPTION";

		if (data.shortCode == "TICKETS_1_COST")
		{
			adId = "oneTicketVideo";
			watchAdsButton.gameObject.SetActive(true);
		}
		else if(data.shortCode == "TICKETS_LEAGUE_1")
		{
			adId = "oneLeagueTicketVideo";
			watchAdsButton.gameObject.SetActive(true);
		}
		else
		{
		watchAdsButton.gameObject.SetActive(false);
		}

		Debug.Log(data.shortCode + " " + data.type);
		image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, data.shortCode);

		// The icon sits left of centre by half the header's preferred width plus 36, so a width of
		// 200 puts it at x = -136.
		if(newContentIcon)
		{
			//new content notification
			newContentIcon.anchoredPosition = new Vector2(-(Mathf.Round( header.preferredWidth * 0.5f ) + 36), 0f);
			//active if new content
			newContentIcon.gameObject.SetActive(_data.newContent);

		}
		// Works like the hard-currency row: the trail notification is sent once, then newContent
		// and trailID are cleared on the item.
		if(_data.newContent && !string.IsNullOrEmpty(_data.trailID))
		{
			_data.newContent = false;
			Backend.Services.HighlightTrailService.SetHaveSeenNotification(_data.trailID);
			_data.trailID = string.Empty;
		}


		purchaseButton.button.onClick.RemoveAllListeners();
        purchaseButton.button.onClick.AddListener(PurchaseItem);

		RefreshLiveTickets();
	}

	public void RefreshLiveTickets()
	{

    }

    void PurchaseItem()
    {
        // The button stays disabled until PurchaseCallback runs, and that callback re-enables it
        // whether or not the purchase succeeded.
        purchaseButton.disabled = true;
		StoreService.buyVirtualGoodsEvent += PurchaseCallback;

		Backend.Services.StoreService.PurchaseVirtualGoods(data.shortCode, "liveTicket", true);
        AnalyticsManager.StoreItemClick(UnityEngine.Analytics.Experimental.StoreType.Soft, data.shortCode);
    }

    public void WatchAd()
    {
		Debug.Log("Watch Ad");
		AdManager.ShowVideo(adId, HandleShowAdResult);
    }

	private void HandleShowAdResult(AdManager.AdResult result)
	{
		switch (result)
		{
			case AdManager.AdResult.Finished:
				Debug.Log("The ad was successfully shown. :: adId : " + adId);
				string ticketType = string.Empty;

				// The ad id chosen in SetData maps to a ticket type: oneTicketVideo to career,
				// oneLeagueTicketVideo to league.
				if (adId == "oneTicketVideo")
				{
					ticketType = "career";
				}
				else if(adId == "oneLeagueTicketVideo")
				{
					ticketType = "league";
				}

				if (!string.IsNullOrEmpty(ticketType))
				{
					Dictionary<string, object> eventData = new Dictionary<string, object>();
					eventData.Add("TICKET_TYPE", ticketType);
					ServiceHelper.SendEventData("GET_TICKET_FOR_AD", eventData, (success, response) =>
					{
						// show confirm purchase
						if (!ShopPanel.suppressPurchaseCompletePopup)
						{
							// The popup names the item through the same ID_ITEM_<shortCode>_NAME
							// key pattern that SetData uses for the header.
							PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER", Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", Localization.GetLocalizedString("ID_ITEM_" + data.shortCode + "_NAME")));
						}
					});
				}
				break;
			case AdManager.AdResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case AdManager.AdResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
	}

	private void PurchaseCallback(BuyVirtualGoodResponse response)
	{
		// Unsubscribing first makes the handler fire once per click, matching the subscription in
		// PurchaseItem.
		StoreService.buyVirtualGoodsEvent -= PurchaseCallback;
		purchaseButton.disabled = false;
		// response.Errors is null on success
		if(!response.HasErrors)
		{
		    // On success the bought item goes out through UIEvents.InvokePurchaseCompleteEvent,
		    // the event that ShopItemHardCurrency subscribes to for re-enabling its button.
		    UIEvents.InvokePurchaseCompleteEvent( StoreService.GetBoughtItem(response) );

            if (!ShopPanel.suppressPurchaseCompletePopup)
            {
                PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER", Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", Localization.GetLocalizedString("ID_ITEM_" + data.shortCode + "_NAME")));
            }
		}
		else
		{
			Debug.LogError(response.Errors);
		}
	}
}
