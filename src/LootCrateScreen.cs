/*
 * Runs the loot crate screen and the flow of opening engrams from a crate. Init and Show subscribe
 * to UI events. In test mode, CamAtLootCrate also listens for engram clicks and crate pops and
 * then shows the screen. A crate pop records which item keys the user already holds, and a later
 * engram click checks that record to mark the item as previously owned. The click then raises the
 * show-loot-item event and waits on engramCollected, where AllScreensDone removes its handlers and
 * reports that every engram was collected. Hide removes the purchase, click and star-item
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using Backend.Model;
using Models.Customization;
using Backend.Model.Inventory;
using Backend;

public class LootCrateScreen : ScreenBase
{
	public LootCrateBottomBar bottomBar;

	public EngramPanel engramPanel;

	[Header("Debug")] public Image testOrbButtonImage;

    /// <summary>
    /// Set by UnlockedStarItemHandler to the short code of the first star item unlocked after a
    /// crate pop.
    /// </summary>
    private string receivedStarItem; 

	/// <summary>
	/// Keys of the inventory captured at the last crate pop; later code only tests whether a key is
	/// present.
	/// </summary>
	public Dictionary<string, int> previousInventory = new Dictionary<string, int>();

	public override void Init ()
	{
		base.Init ();

		engramPanel.Init();

		UIEvents.showLootItemEvent += ShowLootItemEvent;
        UIEvents.engramOpened += OnEngramOpened;
	}

	public override void Show(bool instant = false)
	{
		// Outside test mode this override calls neither CamAtLootCrate nor base.Show, so it only
		// subscribes to purchase completion.
		if (UIManager.isTestMode)
		{
			CamAtLootCrate ();
		}

		UIEvents.purchaseCompleteEvent += PurchaseComplete;
	}

	public void CamAtLootCrate()
	{
		testOrbButtonImage.gameObject.SetActive (UIManager.isTestMode);
		ItemOrb.engramClickedEvent += OnEngramClickedEvent;

		LootCrateController.lootCratePopEvent += OnLootCratePopedEvent;

		base.Show (false);

		engramPanel.Hide (false);

		bottomBar.gameObject.SetActive (true);
	}

	public override void Hide (bool instant = false)
	{
		base.Hide (instant);

		UIEvents.purchaseCompleteEvent -= PurchaseComplete;

		ItemOrb.engramClickedEvent -= OnEngramClickedEvent;

		Backend.Services.MessageService.starItemUnlockMessage-= UnlockedStarItemHandler;
	}

	private void OnLootCratePopedEvent()
	{
		Dictionary<string, int> InventoryCopy = UserService.GetUser ().GetInventory ();

		// A fresh dictionary each pop, so keys from earlier crates are dropped; every key present
		// now gets the value 1.
		previousInventory = new Dictionary<string, int> ();

		foreach (string key in InventoryCopy.Keys){
			if (previousInventory.ContainsKey (key)) {
				previousInventory[key] += InventoryCopy[key];
			} else {
				previousInventory.Add (key, 1);
			}
		}

		// Subscribes only after the snapshot is taken, so an unlock message is paired with this
		// crate.
		Backend.Services.MessageService.starItemUnlockMessage += UnlockedStarItemHandler;
	}

    private void UnlockedStarItemHandler(string shortCode)
    {
        // The handler removes itself, so only one unlock message per crate pop is stored.
        Backend.Services.MessageService.starItemUnlockMessage -= UnlockedStarItemHandler; 
        receivedStarItem = shortCode;
    }

    private void OnEngramOpened()
    {
        engramPanel.DisableCloseButtonTime(3);
    }

    public void ClearAllEvents()
	{	

		// Removing a delegate that is not subscribed does nothing, so this is harmless to call
		// from any state.
		UIEvents.engramCollected -= ShowItemCategory;
		UIEvents.engramCollected -= AllScreensDone;
	}

	private void OnEngramClickedEvent (LootCrateItemModel item)
	{
		bool previouslyOwned = false;

			if (item.shortCode != null) {
				// A null short code leaves the item counted as new.
				previouslyOwned = previousInventory.ContainsKey (item.shortCode);
			}

		bool haveNextScreen = false;

		InventoryItem inInventory = StoreService.inventory.Find (x => x.shortCode == item.shortCode);

		if (inInventory != null) {
			InventoryCategory category = ItemCategoriesData.data.Find (oFind => (oFind.shortCode == inInventory.category && oFind.enabled == true));
			UIEvents.engramCollected += AllScreensDone;
			Debug.Log ("OnEngramClickedEvent inventoryItem :: not null");
		} else {
			UIEvents.engramCollected += AllScreensDone;
			Debug.Log ("OnEngramClickedEvent inventoryItem :: null");
		}

		// No reward label, tier or arena label is passed, so ShowLootItemEvent takes its first
		// branch and only shows the bottom bar.
		UIEvents.InvokeShowLootItemEvent (item, previouslyOwned, null, Backend.Service.CareerService.Tier.None, null, haveNextScreen);
    }

	public void ShowItemCategory(LootCrateItemModel item, bool haveNextScreen = false)
	{
		ClearAllEvents ();

        InventoryItem inInventory = StoreService.inventory.Find(x => x.shortCode == item.shortCode);

        InventoryCategory category = ItemCategoriesData.data.Find(oFind => (oFind.shortCode == inInventory.category && oFind.enabled == true));
		engramPanel.ShowItemCategory (category);

			// ClearAllEvents ran first, so AllScreensDone is the only one of these two handlers
			// subscribed afterwards.
			UIEvents.engramCollected += AllScreensDone;
	}



	public void AllScreensDone(LootCrateItemModel item = null, bool haveNextScreen = false)
	{
		ClearAllEvents ();
		UIEvents.EngramAllCollected ();
	}

	public void ShowLootItemEvent(LootCrateItemModel item, bool previouslyOwned = false, string rewardLabel = null, Backend.Service.CareerService.Tier tier = Backend.Service.CareerService.Tier.None, string arenaLabel = null, bool haveNextScreen = false)
	{
		// A plain crate item keeps the bottom bar. Any label or tier instead activates this
		// object, opens the engram panel and hides the bottom bar.
		if(rewardLabel == null && tier == Backend.Service.CareerService.Tier.None && arenaLabel == null)
		{
			bottomBar.gameObject.SetActive (true);
		} else {
			base.gameObject.SetActive(true);

			engramPanel.Show (false);

			bottomBar.gameObject.SetActive (false);
		}
	}

	public void OnTestEngram()
	{
	}

	public void ShowInfo()
	{
        AnalyticsManager.ScreenVisit("InfoPopup_LootCrate");

        PopupManager.Show ("ID_POPUP_LOOT_CRATES_HEDER", "ID_POPUP_LOOT_CRATES_INFO", PopupManager.PopupTypes.Information, 710f);
	}

	public void GetLootCrates()
	{
		// While the shop is in maintenance, the maintenance popup replaces the trip to the store.
		if(SettingsService.IsGameFunctionInMaintenance("shop"))
		{
			MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("shop");
			
			PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1);
			return;
		}
		UIEvents.InvokeGoToStoreEvent (Backend.Service.StoreService.BoughtItem.LootCrate);
	}

	void PurchaseComplete(Backend.Service.StoreService.BoughtItem boughtItem)
	{
		if(boughtItem == Backend.Service.StoreService.BoughtItem.LootCrate)
		{
			// Only a completed loot crate purchase advances to the next crate; other purchase
			// types are ignored.
			LockerRoomManger.InvokeShowNextLootcrateEvent();
		}
	}

	public override void OnClose ()
	{
		// Closing goes through only while the bottom bar is both marked visible and active in the
		// hierarchy; otherwise the close request is dropped.
		if (bottomBar.isVisible && bottomBar.gameObject.activeInHierarchy) {
			base.OnClose ();
		}
	}
}
