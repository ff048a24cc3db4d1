/*
 * Hub screen that routes button presses to other screens, panels and the store, and starts endless
 * runs. It initialises and cleans up its missions panel and booster holder, and also cleans up the
 * shop panel. Every button handler is ignored unless acceptButtonClicks is set, which Show turns
 * on and Hide turns off. Most handlers show a maintenance warning popup instead when their feature
 * is in maintenance. Playing endless without tickets leads through an ad or the ticket store back
 * to the same start path.
 */
using System;
using System.Collections.Generic;
using Backend;
using Backend.Model;
using static Backend.Services;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LockerRoomScreen : ScreenBase
{
	public MissionsPanel missionsPanel = null;
	public ShopPanel shopPanel = null;
	public Animator anim;
	public BoosterHolder boosterHolder;

	/// <summary>
	/// Gates every shortcut handler so clicks before Show or during the hide animation are dropped.
	/// </summary>
	private bool acceptButtonClicks = false;

	#region Init & Cleanup

	public override void Init()
	{
		base.Init();
		missionsPanel.Init();
		boosterHolder.Init();
	}

	public override void CleanUp()
	{
		base.CleanUp();
		missionsPanel.CleanUp();
		shopPanel.CleanUp();
		boosterHolder.CleanUp();
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);
		// The booster holder hides itself again through its own Show when no booster is active.
		boosterHolder.Show(false);
		acceptButtonClicks = true;
	}

	public override void Hide(bool instant = false)
	{
		acceptButtonClicks = false;
		Debug.Log("Hide locker Room screen");
		// Only the animator trigger runs here; the base hide and the booster holder hide wait for
		// HideAnimComplete.
		anim.SetTrigger("Hide");
	}

	public void HideAnimComplete()
	{
		// Calls the base Hide directly, since this class's Hide only starts the animation.
		base.Hide(false);
		boosterHolder.Hide(false);
	}
	#endregion

	#region Shortcut Navigation

	public void OnShowPlayMenu()
	{
		if (!acceptButtonClicks)
		{
			return;
		}
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.PlayMenu);
	}

	public void OnShowCrew()
	{
		if (!acceptButtonClicks)
		{
			return;
		}

		if (SettingsService.IsGameFunctionInMaintenance("crew"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("crew");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.CrewScreen);
		}
	}

	public void OnShowLootCrate()
	{
		if (!acceptButtonClicks)
		{
			return;
		}

		if (SettingsService.IsGameFunctionInMaintenance("lootCrate"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("lootCrate");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LootCrateScreen);
		}
	}
		
	public void OnShowCustomize()
	{
		if (!acceptButtonClicks)
		{
			return;
		}

		if (SettingsService.IsGameFunctionInMaintenance("customization"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("customization");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			Debug.Log("OnShowCustomize :: CurrScreen : "+UIEvents.currScreen);
			UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.CustomizationScreen);
		}
	}

	public void OnShowInbox()
	{
		if (!acceptButtonClicks)
		{
			return;
		}

		if (SettingsService.IsGameFunctionInMaintenance("inbox"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("inbox");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
	}

	public void OnShowMissions()
	{
		if (!acceptButtonClicks)
		{
			return;
		}

		if (SettingsService.IsGameFunctionInMaintenance("missions"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("missions");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			missionsPanel.Show();
		}
	}

	public void OnShowShop()
	{
		if (!acceptButtonClicks)
		{
			return;
		}

		if (SettingsService.IsGameFunctionInMaintenance("shop"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("shop");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.Offer);
		}
	}

	public void OnPlayEndless()
	{
		if (!acceptButtonClicks)
		{
			return;
		}

		if (SettingsService.IsGameFunctionInMaintenance("endless"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("endless");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			// Any positive energy amount starts the run straight away; zero or less opens the
			// out-of-tickets popup.
			var ticketsAmount = (UserService.User.GetEnergy());
			
			if (ticketsAmount > 0)
			{
				StartEndless();
			}
			else
			{
				var isBossRoundCheck = (CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex).type == CareerModel.Level.Type.Boss);
				var canWatchVideo = true;
				var canBuyTickets = true;

				// Both option flags are set true above, so the popup carries the ad button and the
				// store button, plus a close button whose action does nothing.
				List<PopupManager.PopupButtonData> popupButtonList = new List<PopupManager.PopupButtonData>();
				if (canWatchVideo)
				{
					var watchAdBtn = new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_TICKETS_PLAY_BUTTON", OnShowTicketAd);
					watchAdBtn.iconId = "adIcon";
					popupButtonList.Add(watchAdBtn);
				}
				if (canBuyTickets)
				{
					popupButtonList.Add(new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_TICKETS_GETTICKETS_BUTTON", OnShowTicketStore));
				}

				PopupManager.PopupOptions popupOptions = new PopupManager.PopupOptions();
				popupOptions.showCloseButton = true;
				popupOptions.closeAction = TicketPopupClosed;
				PopupManager.Show("ID_POPUP_OUT_OF_LIVETICKETS_HEADER_V2", "ID_POPUP_OUT_OF_LIVETICKETS_MESSAGE_V2", popupButtonList.ToArray(), PopupManager.PopupTypes.Information, popupOptions);
			}
		}
	}

	private void TicketPopupClosed()
	{
	}

	private void OnShowTicketAd()
	{
		AdManager.ShowVideo("oneTicketVideo", HandleShowAdResult);
	}

	private void HandleShowAdResult(AdManager.AdResult result)
	{
		switch (result)
		{
			// Only a finished ad sends the reward event; skipped and failed ads are just logged.
			case AdManager.AdResult.Finished:
				Dictionary<string, object> placementCustomData = new Dictionary<string, object>();
				placementCustomData.Add("TICKET_TYPE", "career");

				//handle ad reward
				ServiceHelper.SendEventData("GET_TICKET_FOR_AD", placementCustomData, (success, response) =>
				{
					var item = "TICKETS_1_COST";
					PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER", Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", Localization.GetLocalizedString("ID_ITEM_" + item + "_NAME")), "ID_POPUP_OK", StartEndless);
				});
				break;
			case AdManager.AdResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case AdManager.AdResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
			default:
				break;
		}
	}

	private void OnShowTicketStore()
	{
		// Both handlers are subscribed together and each one removes both, so whichever fires
		// first ends the wait and no subscription is left behind.
		UIEvents.closeStoreEvent += OnCloseStoreEvent;
		UserService.userEnergyTicketsChangedEvent += OnUserEnergyTicketsChangedEvent;
		UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.LiveTickets, null, true);
	}

	/// <summary>
	/// A ticket balance change closes the shop panel and retries OnPlayEndless, which now starts
	/// the run if energy is above zero.
	/// </summary>
	void OnUserEnergyTicketsChangedEvent(int debit, int credit, int balance)
	{
		UIEvents.closeStoreEvent -= OnCloseStoreEvent;
		UserService.userEnergyTicketsChangedEvent -= OnUserEnergyTicketsChangedEvent;
		UIManager.instance.shopPanel.OnClose();
		OnPlayEndless();
	}

	/// <summary>
	/// Closing the store without a ticket change just drops the subscriptions, so no run starts.
	/// </summary>
	void OnCloseStoreEvent()
	{
		UIEvents.closeStoreEvent -= OnCloseStoreEvent;
		UserService.userEnergyTicketsChangedEvent -= OnUserEnergyTicketsChangedEvent;
	}

	private void StartEndless()
	{
		// The game mode and willLoadLevel are set before the Endless scene load is requested.
		NotificationManager.DismissAllNotifications();
		GameManager.CurrentGameMode = GameManager.GameModes.Endless;
		UIManager.willLoadLevel = true;
		UIManager.LoadLevel("Endless", 0.4f);
	}

	#endregion
}
