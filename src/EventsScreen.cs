/*
 * Runs the events menu. It loads event metadata and shows one card per event. For the selected
 * event it sets the requirement icon, glow, "new" callout and play button. Pressing play compares
 * the first entry fee with the player's balance. A shortfall opens a currency store, or a
 * watch-an-ad popup for a one-ticket fee, and a later purchase, ad reward or balance change
 * resumes the launch. A launch fades a black overlay in, switches to the locker room, fades out,
 * then loads the selected event's level. currentEventIdx and playCurrencyType are shared by all
 * these paths and always follow the latest selection.
 */
using System.Collections.Generic;
using Backend;
using Backend.Model;
using static Backend.Model.EventsMetaDataModel;
using Backend.Service;
using DG.Tweening;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EventsScreen : ScreenBase 
{
	[Header("Events Screen")]
	public Image blackFader;
	public EventsCardHolder cardHolder;
	public EventsInfoPanel infoPanel;
	public Image glow;
	public CalloutHolder callOutHolder;
	public Color callOutColor;
	public Image infoButtonIcon;
	public LocalizedText noActiveEventsLabel;

	[Header("Event Popups")]

	public EventInfoPopup infoPopup;
	public EventRewardsPopup rewardsPopup;
	public EventLeaderboardsPopup leaderboardsPopup;

	[Header("Buttons")]
	public TextButton playButton;
	public TextButton doubleTextButton;
	public LocalizedText doubleButtonHeader;
	public Image doubleButtonIcon;
	public TextButton infoButton;
	public TextButton rewardsButton;
	public IconButton leaderboardButton;

	[Header("Audio")]
	public AudioClip levelChangedClip;
	public AudioClip newLevelClip;

	[Header("Sprites")]
	public Sprite reqMetIcon;
	public Sprite reqNotMetIcon;
	public Sprite reqAdjustedIcon;

	/// <summary>
	/// Index into MetaData.events of the last selected card; every fee check and the final launch
	/// read it.
	/// </summary>
	int currentEventIdx;
	/// <summary>
	/// Non-null while the launch fade runs, so GoBackToLockerRoom ignores repeated launch requests.
	/// </summary>
	Tween fadeTween;
	/// <summary>
	/// Set by LoadLevel and cleared at the end of AtLockerRoom, so a fade not started by a launch
	/// only returns to the locker room.
	/// </summary>
	bool loadLevel;
	/// <summary>
	/// Currency of the selected event's first entry fee, or None when the event is locked; it picks
	/// the store, ad placement and balance events used.
	/// </summary>
	Currency playCurrencyType;


	public override void Init()
	{
		base.Init();

		showing = false;

		cardHolder.Init(OnSelectionChanged);
		infoPanel.Init();
		callOutHolder.Init();

		infoPopup.Init();
		rewardsPopup.Init();
		leaderboardsPopup.Init();

		// Opening any of these popups disables card dragging, so each one hands dragging back when
		// it closes.
		infoPopup.closeCallback = OnEnableCardHolder;
		rewardsPopup.closeCallback = OnEnableCardHolder;
		leaderboardsPopup.closeCallback = OnEnableCardHolder;

		noActiveEventsLabel.gameObject.SetActive(false);
	}

	public override void Show(bool instant = false)
	{
		base.Show (instant);

		// The second argument is true only when metadata has not been loaded yet; DataLoaded is
		// the callback in both cases.
		if(Services.EventsService.MetaDataLoaded)
		{
			Services.EventsService.LoadEventData(DataLoaded, false, true);
		}
		else
		{
			Services.EventsService.LoadEventData(DataLoaded, true, true);
		}

		// Both subscriptions are removed again in Hide.
		Services.EventsService.eventUpdatedEvent += OnEventUpdatedEvent;
		Services.UserService.userSkillsUpdatedEvent += OnSkillsUpdated;
	}

	void OnEventUpdatedEvent(string eventId)
	{
		cardHolder.UpdateData(currentEventIdx, Services.EventsService.MetaData.events.Count);
	}

	void DataLoaded(bool success)
	{
		UnFade();

		// Restores the card saved at the last launch; an empty string is looked up when nothing
		// was saved.
		int eventIdx = Services.EventsService.MetaData.GetEventIdxFromId(PlayerPrefs.GetString("lastSelectedEventId", string.Empty));

		// With zero events every card control is hidden and only the "no active events" label
		// remains.
		if(Services.EventsService.MetaData.events.Count > 0)
		{
			cardHolder.UpdateData(eventIdx, Services.EventsService.MetaData.events.Count);
			cardHolder.gameObject.SetActive(true);
			infoPanel.Show();
			infoButton.gameObject.SetActive(true);
			rewardsButton.gameObject.SetActive(true);
			leaderboardButton.gameObject.SetActive(true);
			noActiveEventsLabel.gameObject.SetActive(false);
		}
		else 
		{
			infoPanel.Hide();
			cardHolder.gameObject.SetActive(false);
			infoButton.gameObject.SetActive(false);
			rewardsButton.gameObject.SetActive(false);
			leaderboardButton.gameObject.SetActive(false);
			playButton.gameObject.SetActive(false);
			doubleTextButton.gameObject.SetActive(false);
			noActiveEventsLabel.gameObject.SetActive(true);
		}

		//first time entering event screen
		if(!Services.UserService.User.tutorialModel.eventsTutorialViewed_v2)
		{
			// The flag is set right after the dialogue so it appears only once, and the Events
			// button stops flashing.
			UIManager.instance.menuTutorialManager.ShowDialogue(CrewMemberType.Trainer, "ID_DIALOG_T02_M14_V2", (System.Action)null);
			Services.UserService.User.tutorialModel.SetFlag("eventsTutorialViewed_v2", true);
			UiButtonHelper.SetButtonIsFlashing("EventsButton", false);
		}
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
		// Also drops the store and balance listeners a purchase may have added, so no launch
		// starts after leaving the screen.
		callOutHolder.HideMessage(true);
		Services.EventsService.eventUpdatedEvent -= OnEventUpdatedEvent;
		Services.UserService.userCoinChangedEvent -= OnCurrencyUpdated;
		Services.UserService.userGemsChangedEvent -= OnCurrencyUpdated;
		Services.UserService.userEnergyTicketsChangedEvent -= OnTicketsUpdated;
		Services.UserService.userLeagueTicketsChangedEvent -= OnTicketsUpdated;
		UIEvents.closeStoreEvent -= OnCloseStoreEvent;
		Services.UserService.userSkillsUpdatedEvent -= OnSkillsUpdated;
	}

	void UnFade()
	{
		// Fades out only when a launch fade left the overlay visible.
		if(blackFader.gameObject.activeInHierarchy)
		{
			blackFader.DOFade(0, 0.6f).OnComplete(FaderFaded);
		}
	}

	void FaderFaded()
	{

	}

	void OnSkillsUpdated(SkillModel skillModel)
	{
		// Re-runs the selection logic so requirement icons and play buttons reflect the changed
		// skills.
		OnSelectionChanged(currentEventIdx);
	}

	void OnSelectionChanged(int index)
	{
		currentEventIdx = index;
		Services.EventsService.SetSelectedEventIdx(index);
		EventsMetaDataModel.EventData data = Services.EventsService.MetaData.events[index];
		// A highlighted event plays a sound, shows the "new" callout and is marked seen, so the
		// callout appears once per event.
		if(Services.EventsService.HaveHighlight(data.id))
		{
			AudioManager.PlayUIClip(newLevelClip);
			callOutHolder.ShowMessage("ID_CUSTOMIZATION_NEW_ITEM", callOutColor, false, 0f);
			Services.EventsService.HaveSeenEvent(data.id);
		}
		else
		{
			callOutHolder.HideMessage();
		}

		if(data.containsColor)
		{
			glow.color = data.color;
			glow.gameObject.SetActive(true);
		}
		else
			glow.gameObject.SetActive(false);

		infoPanel.EventChanged(index);

		// Starts true; only a requirement state or the one-try rule below can lock the event.
		bool reqsMet = true;
		int reqCount = data.requirements.Count;
		if(reqCount > 0)
		{
			RequirementBase.RequirementState highestState = RequirementBase.RequirementState.None;
			infoButtonIcon.gameObject.SetActive(true);
			// The shown state is the one with the largest enum value, so the enum's declaration
			// order decides which icon wins.
			for(int i = 0; i < reqCount; i++)
			{
				if(data.requirements[i].requirementState > highestState)
					highestState = data.requirements[i].requirementState;
			}

			// ReqAdjusted and ReqNotMet both lock the event, ReqMet keeps it playable, and None
			// hides the icon.
			switch(highestState)
			{
			case RequirementBase.RequirementState.None:
				infoButtonIcon.gameObject.SetActive(false);
				break;
			case RequirementBase.RequirementState.ReqMet:
				infoButtonIcon.sprite = reqMetIcon;
				break;
			case RequirementBase.RequirementState.ReqAdjusted:
				reqsMet = false;
				infoButtonIcon.sprite = reqAdjustedIcon;
				break;
			case RequirementBase.RequirementState.ReqNotMet:
				reqsMet = false;
				infoButtonIcon.sprite = reqNotMetIcon;
				break;
			}

			infoButtonIcon.SetNativeSize();
		}
		else
			infoButtonIcon.gameObject.SetActive(false);

		// An event with the one-try modifier locks once its progress records at least one try.
		if(data.GetGamePlaySettingsOfType(EventsMetaDataModel.GamePlaySettings.GPSettingsTypes.OneTryModifier) != null && Services.EventsService.Progression.GetProgressData(data.id).numTries > 0)
			reqsMet = false;

		if(reqsMet && data.active)
		{
			// Only the first entry fee is shown and charged; a fee of 5 Soft shows "5" with the
			// soft currency icon.
			doubleTextButton.SetText(data.entryFees[0].amount.ToString());
			doubleButtonHeader.key = "ID_PLAY_UC";
			playCurrencyType = data.entryFees[0].type;
			doubleButtonIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, ServiceHelper.GetCurrencyIconId(playCurrencyType));
			doubleButtonIcon.gameObject.SetActive(true);
			playButton.gameObject.SetActive(false);
			doubleTextButton.gameObject.SetActive(true);
		}
		else
		{
			playCurrencyType = Currency.None;
			// The locked button stays clickable only when level locks are ignored.
			playButton.disabled = !Defines.ignoreLevelLock;
			playButton.SetText("ID_LOCKED");
			playButton.gameObject.SetActive(true);
			doubleTextButton.gameObject.SetActive(false);
		}
		AudioManager.PlayUIClip(levelChangedClip);
	}

	public void OnBackToMainMenu()
	{
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);
	}

	public void OnPlayButtonClicked()
	{
		int cost = Services.EventsService.MetaData.events[currentEventIdx].entryFees[0].amount;
		long balance = Services.UserService.User.GetBalance(playCurrencyType);
		// Example: a fee of 3 Tickets with a balance of 1 goes to the ticket store, since only a
		// fee of exactly 1 offers the ad.
		if(balance < cost)
		{
			switch(playCurrencyType)
			{
			case Currency.Soft: 
				OnShowSCStore();
				break;
			case Currency.Hard: 
				OnShowHCStore();
				break;
			case Currency.Tickets: 
			case Currency.LeagueTickets: 
				//if need an amount equal of a lot of tickets, direct to store not ad anymore

				if(cost == 1)
				{
					ShowTicketsPopup();
				}
				else
				{
					OnShowTicketStore();
				}
				break;
			// These currencies have no store route, so a shortfall does nothing.
			case Currency.None: 
			case Currency.LootKeys: 
			case Currency.TrainerTokens: 
			case Currency.VanityTokens: 
			case Currency.EnergyTokens:
			case Currency.LootTokens: 
			case Currency.SponsorTokens: 
			case Currency.Experience:
				break;
			}
		}
		else
		{
			LoadLevel();
		}
	}

	void ShowTicketsPopup()
	{
		bool showAd = true;
		bool showPurchase = true;

		string playButtonKey = "ID_POPUP_OUT_OF_TICKETS_PLAY_BUTTON";
		string ticketButtonKey = "ID_POPUP_OUT_OF_TICKETS_GETTICKETS_BUTTON";

		string headerKey = "ID_POPUP_OUT_OF_LIVETICKETS_HEADER_V2";
		string messageKey = "ID_POPUP_OUT_OF_LIVETICKETS_MESSAGE_V2";

		// League tickets change only the header and message keys; the button keys are the same.
		if(playCurrencyType == Currency.LeagueTickets)
		{
			playButtonKey =	  "ID_POPUP_OUT_OF_TICKETS_PLAY_BUTTON";
			ticketButtonKey = "ID_POPUP_OUT_OF_TICKETS_GETTICKETS_BUTTON";

			headerKey =		  "ID_POPUP_OUT_OF_LEAGUETICKETS_HEADER_V2";
			messageKey=	 	  "ID_POPUP_OUT_OF_LEAGUETICKETS_MESSAGE_V2";
		}

		List<PopupManager.PopupButtonData> buttonDataList = new List<PopupManager.PopupButtonData>();

		if(showAd)
		{
			PopupManager.PopupButtonData button = new PopupManager.PopupButtonData(playButtonKey, OnShowTicketAd);
			button.iconId = "adIcon";
			buttonDataList.Add(button);
		}
		if(showPurchase)
		{
			buttonDataList.Add(new PopupManager.PopupButtonData(ticketButtonKey, OnShowTicketStore));

		}

		PopupManager.PopupOptions popupOptions = new PopupManager.PopupOptions();
		popupOptions.showCloseButton = true;
		// Closing the popup with its close button hands dragging back to the cards.
		popupOptions.closeAction = TicketPopupClosed;

		PopupManager.Show(headerKey, messageKey, buttonDataList.ToArray(), PopupManager.PopupTypes.Information, popupOptions);
	}

	void TicketPopupClosed()
	{
		cardHolder.dragEnabled = true;
	}

	void OnShowTicketAd()
	{
		if(playCurrencyType == Currency.Tickets)
		{
			// The ad placement depends on the ticket type; other currencies show no ad.
			AdManager.ShowVideo("oneTicketVideo", HandleShowAdResult);
		}
		else if(playCurrencyType == Currency.LeagueTickets)
		{
			AdManager.ShowVideo("oneLeagueTicketVideo", HandleShowAdResult);
		}
	}

	private void HandleShowAdResult(AdManager.AdResult result) 
	{
		switch (result) 
		{
		case AdManager.AdResult.Finished:
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			// Tells the server which ticket type the ad rewarded, "career" for Tickets and
			// "league" otherwise.
			eventData.Add("TICKET_TYPE", playCurrencyType == Currency.Tickets ? "career" : "league");

			ServiceHelper.SendEventData("GET_TICKET_FOR_AD", eventData, (success, response) =>
				{
					string ticketKey = "TICKETS_1_COST";
					if(playCurrencyType == Currency.LeagueTickets)
					{
						ticketKey = "TICKETS_LEAGUE_1";
					}
					// Once the server replies, a confirmation names the granted ticket and its OK
					// button starts the launch.
					PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER", Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", Localization.GetLocalizedString("ID_ITEM_" + ticketKey + "_NAME")), "ID_POPUP_OK", LoadLevel);
				});

			break;
		case AdManager.AdResult.Skipped:

			Debug.Log("The ad was skipped before reaching the end.");
			// Skipped or failed ads grant nothing and only hand dragging back.
			cardHolder.dragEnabled = true;
			break;
		case AdManager.AdResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			cardHolder.dragEnabled = true;
			break;
		}
	}

	void OnShowTicketStore()
	{
		// Each store route registers the close listener; OnCloseStoreEvent or OnBoughtItem removes
		// it.
		UIEvents.closeStoreEvent += OnCloseStoreEvent;
		UIEvents.InvokeGoToStoreEvent(StoreService.BoughtItem.LiveTickets, OnBoughtItem);
	}

	void OnShowHCStore()
	{
		UIEvents.closeStoreEvent += OnCloseStoreEvent;
		UIEvents.InvokeGoToStoreEvent(StoreService.BoughtItem.HardCurrency, OnBoughtItem);
	}

	void OnShowSCStore()
	{
		UIEvents.closeStoreEvent += OnCloseStoreEvent;
		UIEvents.InvokeGoToStoreEvent(StoreService.BoughtItem.SoftCurrency, OnBoughtItem);
	}

	void OnCloseStoreEvent()
	{
		UIEvents.closeStoreEvent -= OnCloseStoreEvent;
		// Leaving the store without buying only re-enables dragging.
		cardHolder.dragEnabled = true;
	}

	void OnBoughtItem(StoreService.BoughtItem item)
	{
		Debug.Log("OnBoughtItem : " + item);
		// A purchase ends the store visit, so the close listener is removed before the shop panel
		// closes.
		UIEvents.closeStoreEvent -= OnCloseStoreEvent;

		bool correctItemBought = false;
		// Only a purchase that matches the fee currency can continue the launch; any other item
		// just closes the shop.
		if(playCurrencyType == Currency.Tickets || playCurrencyType == Currency.LeagueTickets)
		{
			if(item == StoreService.BoughtItem.LiveTickets)
			{
				correctItemBought = true;
			}
		}
		else if(playCurrencyType == Currency.Hard && item == StoreService.BoughtItem.HardCurrency)
		{
			correctItemBought = true;
		}
		else if(playCurrencyType == Currency.Soft && item == StoreService.BoughtItem.SoftCurrency)
		{
			correctItemBought = true;
		}

		UIManager.instance.shopPanel.OnClose();

		if(correctItemBought)
		{

			// If the balance already covers the fee, the launch starts; otherwise it waits for the
			// balance events to report the credit.
			if(Services.UserService.User.GetBalance(playCurrencyType) >= Services.EventsService.MetaData.events[currentEventIdx].entryFees[0].amount)
			{
				LoadLevel();
			}
			else
			{
				if(playCurrencyType == Currency.Tickets || playCurrencyType == Currency.LeagueTickets)
				{
					Services.UserService.userEnergyTicketsChangedEvent += OnTicketsUpdated;
					Services.UserService.userLeagueTicketsChangedEvent += OnTicketsUpdated;
				}
				else if(playCurrencyType == Currency.Hard || playCurrencyType == Currency.Soft)
				{
					Services.UserService.userCoinChangedEvent += OnCurrencyUpdated;
					Services.UserService.userGemsChangedEvent += OnCurrencyUpdated;
				}
			}
		}
	}

	void OnCurrencyUpdated(long debit, long credit, long balance)
	{
		// Runs on each coin or gem change; once the balance covers the fee it launches and
		// unsubscribes both events, so it fires only once.
		if(Services.UserService.User.GetBalance(playCurrencyType) >= Services.EventsService.MetaData.events[currentEventIdx].entryFees[0].amount)
		{
			LoadLevel();
			Services.UserService.userCoinChangedEvent -= OnCurrencyUpdated;
			Services.UserService.userGemsChangedEvent -= OnCurrencyUpdated;
		}
	}

	void OnTicketsUpdated(int debit, int credit, int balance)
	{
		// Same as OnCurrencyUpdated, for live and league ticket changes.
		if(Services.UserService.User.GetBalance(playCurrencyType) >= Services.EventsService.MetaData.events[currentEventIdx].entryFees[0].amount)
		{
			LoadLevel();
			Services.UserService.userEnergyTicketsChangedEvent -= OnTicketsUpdated;
			Services.UserService.userLeagueTicketsChangedEvent -= OnTicketsUpdated;
		}
	}

	public void OnShowInfo()
	{
		AnalyticsManager.ScreenVisit("InfoPopup_Events", null);
		PopupManager.Show("ID_POPUP_EVENTS_HEADER", "ID_POPUP_EVENTS_INFO", PopupManager.PopupTypes.Information, 710);
	}

	public void OnShowLeaderboards()
	{
		// Dragging stays off while a popup is open; the popup's closeCallback turns it back on.
		cardHolder.dragEnabled = false;
		leaderboardsPopup.Show();
	}

	public void OnShowEventInfoPanel()
	{
		cardHolder.dragEnabled = false;
		infoPopup.Show();
	}

	public void OnShowEventRewardsPanel()
	{
		cardHolder.dragEnabled = false;
		rewardsPopup.Show();
	}

	void OnEnableCardHolder()
	{
		cardHolder.dragEnabled = true;
	}

	void LoadLevel()
	{
		NotificationManager.DismissAllNotifications();
		// Both flags are set before the fade, so AtLockerRoom knows to load a level once the
		// screen switch ends.
		loadLevel = true;
		UIManager.willLoadLevel = true;
		GoBackToLockerRoom();
	}

	void GoBackToLockerRoom()
	{
		// A second launch request during a running fade is ignored.
		if(fadeTween == null)
		{
			blackFader.gameObject.SetActive(true);
			fadeTween = blackFader.DOFade(1f, 1f).OnComplete(TurnOnLockerRoom);
		}
	}
	void TurnOnLockerRoom()
	{
		UIEvents.LeftArena();
		// The locker room screen is requested while the overlay fades out over 0.6 seconds, so the
		// switch is hidden behind it.
		fadeTween = blackFader.DOFade(0, 0.6f).OnComplete(AtLockerRoom);
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);
	}

	void AtLockerRoom()
	{
		blackFader.gameObject.SetActive(false);
		fadeTween = null;

		// In test mode the fade still finishes, but no level is loaded.
		if(loadLevel && !UIManager.isTestMode)
		{
			GameManager.CurrentGameMode = GameManager.GameModes.Events;

			// The selection and the event's gameplay settings are applied to the events game mode
			// before the level id is read.
			Services.EventsService.SetSelectedEventIdx(currentEventIdx);
			EventsMetaDataModel.EventData data = Services.EventsService.MetaData.events[currentEventIdx];
			((EventsMode)GameManager.GameMode).ParseEventSettings(data.gamePlaySettings);

			string levelId = Services.EventsService.CurrentLevelId;

			// Saving the id lets DataLoaded restore this card the next time the screen opens.
			PlayerPrefs.SetString("lastSelectedEventId", Services.EventsService.CurrentEventId);
			PlayerPrefs.Save();

			// With no level id for the event, an error popup shows and its OK button goes to
			// LoadFailedPopupCallback.
			if(!string.IsNullOrEmpty(levelId))
				UIManager.LoadLevel(levelId, 0.4f);
			else
			{
				PopupManager.Show("ID_ERROR_LOAD_LEVEL_HEADER", "ID_ERROR_LOAD_LEVEL_MESSAGE", "ID_POPUP_OK", LoadFailedPopupCallback, PopupManager.PopupTypes.Warning);
			}
		}
		// Cleared so the next fade, such as the one after a failed load, does not launch again.
		loadLevel = false;
	}

	void LoadFailedPopupCallback()
	{
		// Clears the pending-load flag and replays the locker room transition, this time without a
		// launch.
		UIManager.willLoadLevel = false;
		TurnOnLockerRoom();
	}
}
