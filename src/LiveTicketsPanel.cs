/*
 * Runs the ticket store panel. Show rebuilds one row for each store item tagged "tickets", ordered
 * by short code, and fills two headers with the player's energy and league ticket counts against
 * their limits. While shown, it listens to the user service's energy and league ticket change
 * events so the headers follow balance changes. Hide and CleanUp remove those handlers. Both
 * headers use one localisation key, switched to an over-max variant when the amount exceeds the
 * limit.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;

public class LiveTicketsPanel : ScreenBase
{
    public GameObject          storeList;
    public GameObject          storePrefabHC;
	public ScrollRect		   scrollRect;

	public LocalizedText liveTicketHeader;
	public LocalizedText leagueTicketHeader;

    /// <summary>
    /// Rows and their components from the previous Show, destroyed and cleared at the start of the
    /// next one.
    /// </summary>
    private List<GameObject>                offers                  = new List<GameObject>();
	private List<ShopItemLiveTickets> shopItemLiveTickets = new List<ShopItemLiveTickets>();

	/// <summary>
	/// Last values read by UpdateLabels, used only to build the header text.
	/// </summary>
	private long energyAmount;
	private long energyLimit;
	private long leagueAmount;
	private long leagueLimit;

    public override void Init()
    {
        base.Init();

        Hide();
    }

	public void Show()
	{
		// reset existing offers
		for( int i = 0; i < offers.Count; i++ )
		{
			Destroy( offers[i] as Object );
		}

		offers.Clear();

		for( int i = 0; i < shopItemLiveTickets.Count; i++ )
		{
			Destroy( shopItemLiveTickets[i] as Object );
		}

		shopItemLiveTickets.Clear();

		// Subscribed on Show and removed in Hide and CleanUp. OnTicketsUpdated ignores the event
		// arguments and rereads the user model.
		Backend.Services.UserService.userEnergyTicketsChangedEvent += OnTicketsUpdated;
		Backend.Services.UserService.userLeagueTicketsChangedEvent += OnTicketsUpdated;

		// FindAll keeps only items tagged "tickets", and the OrderBy below sorts them by shortCode
		// so the row order does not follow inventory order.
		Backend.Model.Inventory.InventoryItem[] items = Backend.Services.StoreService.storeInventory.FindAll(item => item.tags.Contains("tickets")).ToArray();

		// create new offers
		items = items.OrderBy(item => item.shortCode).ToArray();
		foreach (Backend.Model.Inventory.InventoryItem item in items)
		{
			if (item.tags.Contains("tickets"))
			{
				GameObject newStoreItem = GameObject.Instantiate(storePrefabHC, storeList.transform, false) as GameObject;
				offers.Add(newStoreItem);

				ShopItemLiveTickets shopItem = newStoreItem.GetComponent<ShopItemLiveTickets>();
				shopItem.SetData(item);
				shopItemLiveTickets.Add(shopItem);
			}
		}

		UpdateLabels();

		foreach (ShopItemLiveTickets shopItem in shopItemLiveTickets)
		{
		    shopItem.RefreshLiveTickets();
		}

		base.Show(false);
	}

    public override void Hide(bool instant = false)
    {
		base.Hide(instant);

		Backend.Services.UserService.userEnergyTicketsChangedEvent -= OnTicketsUpdated;
		Backend.Services.UserService.userLeagueTicketsChangedEvent -= OnTicketsUpdated;
	}

	public override void CleanUp()
	{
		base.CleanUp();

		Backend.Services.UserService.userEnergyTicketsChangedEvent -= OnTicketsUpdated;
		Backend.Services.UserService.userLeagueTicketsChangedEvent -= OnTicketsUpdated;
	}

	private void OnTicketsUpdated( int debit, int credit, int balance )
	{
		UpdateLabels();
	}

	private void UpdateLabels()
	{
		Backend.Model.UserModel userModel = Backend.Services.UserService.GetUser();
		energyAmount = userModel.GetEnergy();
		energyLimit = userModel.GetStats().energyLimit;
		leagueAmount = userModel.GetLeagueTickets();
		leagueLimit = userModel.GetStats().leagueTicketLimit;

		// Example: 7 energy with a limit of 5 fails 7 <= 5 and selects ID_TICKET_AMOUNT_OVER_MAX,
		// while 5 of 5 still uses ID_TICKET_AMOUNT. Params are cleared before adding so repeated
		// updates don't pile up values.
		liveTicketHeader.silentKey = (energyAmount <= energyLimit) ? "ID_TICKET_AMOUNT" : "ID_TICKET_AMOUNT_OVER_MAX";
		liveTicketHeader.ClearParams();
		liveTicketHeader.AddParam(energyAmount, false);
		liveTicketHeader.AddParam(energyLimit, true);

		// League tickets follow the same rule with their own amount and limit.
		leagueTicketHeader.silentKey = (leagueAmount <= leagueLimit) ? "ID_TICKET_AMOUNT" : "ID_TICKET_AMOUNT_OVER_MAX";
		leagueTicketHeader.ClearParams();
		leagueTicketHeader.AddParam(leagueAmount, false);
		leagueTicketHeader.AddParam(leagueLimit, true);
	}
}
