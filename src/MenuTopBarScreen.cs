/*
 * Keeps the menu top bar in step with the player's data and the current screen. Init subscribes
 * the currency, ticket and XP overlays to UserService change events and listens for the store
 * opening and closing, and CleanUp removes those handlers. Show refreshes the overlays once,
 * either at once or when the services report ready. It also sets which buttons appear for the
 * current screen and follows later screen changes and bonus changes until Hide. Button handlers
 * check a maintenance flag for their feature before opening a screen, and a group of handlers pass
 * straight through to Everyplay recording and sharing.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;
using Backend.Model.Message;
using Backend.Model;
using Backend.Model.Inventory;
using UnityEngine.Events;
using GameSparks.Core;
using GameSparks.Api.Responses;

public class MenuTopBarScreen : ScreenBase
{
	[Header("Top Bar")] public EndlessStatsHolder endlessStatsHolder;

    public UIButtonBase settingsButton;
    public UIButtonBase shareButton;

    public UIButtonBase friendsButton;
    public UIButtonBase profileButton;

    public TextButton energizerButton;

    public GameObject bgGradient;

    public CurrencyOverlay currencyOverlay;
	public TicketOverlay ticketOverlay;
	public LevelBarOverlay levelbarOverlay;

	/// <summary>
	/// Set by UpdateOverlays, so after the first full refresh later Shows skip it and the change
	/// events keep the overlays current.
	/// </summary>
	private bool updatedAndInitialized;

	/// <summary>
	/// When true, coin, gem and ticket events no longer refresh their overlays; XP changes still
	/// do.
	/// </summary>
	public bool disableCurrencyEvents;

	public float updateInterval = 0.02f;
	public float maxUpdateTime = 4.0f;

	public override void Init()
	{
		base.Init();
		currencyOverlay.Init();
		ticketOverlay.Init();
		levelbarOverlay.Init();
        endlessStatsHolder.Init();

		UserService.userCoinChangedEvent += OnPlayerCoinChanged;
		UserService.userGemsChangedEvent += OnPlayerGemsChanged;
		UserService.userEnergyTicketsChangedEvent += OnPlayerEnergyTicketsChanged;
		// League ticket changes go to the same handler as energy tickets, so either one refreshes
		// the ticket overlay.
		UserService.userLeagueTicketsChangedEvent += OnPlayerEnergyTicketsChanged;
		UserService.userXPChangedEvent += OnPlayerXPChanged;

		UIEvents.goToStoreEvent += OnGoToStoreEvent;
		UIEvents.closeStoreEvent += CloseStoreEvent;
	}

	public override void CleanUp ()
	{
		base.CleanUp ();

		UserService.userCoinChangedEvent -= OnPlayerCoinChanged;
		UserService.userGemsChangedEvent -= OnPlayerGemsChanged;
		UserService.userEnergyTicketsChangedEvent -= OnPlayerEnergyTicketsChanged;
		UserService.userLeagueTicketsChangedEvent -= OnPlayerEnergyTicketsChanged;
		UserService.userXPChangedEvent -= OnPlayerXPChanged;

		UIEvents.goToStoreEvent -= OnGoToStoreEvent;
		UIEvents.closeStoreEvent -= CloseStoreEvent;

		BonusesService.userBonusesChanged -= OnUserBonusesChanged;
	}

	public override void Show(bool instant = false)
	{
		base.Show (instant);

		if(!ServicesReady)
		{
			// Until the services are ready, the overlays are not refreshed here; OnServicesReady
			// does it when ready.
			servicesReadyEvent += OnServicesReady;
		} else {
			if(!updatedAndInitialized)
				UpdateOverlays();
		}

		SetButtonVisibility (UIEvents.currScreen);

		UIEvents.showUIScreenEvent += OnShowUIScreenEvent;

		// Removing before adding keeps a single subscription when Show runs again without a Hide
		// in between.
		BonusesService.userBonusesChanged -= OnUserBonusesChanged;
		BonusesService.userBonusesChanged += OnUserBonusesChanged;
	}

	void OnServicesReady(bool available)
	{
		// A false report is ignored and the handler stays subscribed until a true one arrives.
		if(!available)
			return;

		servicesReadyEvent -= OnServicesReady;
		UpdateOverlays ();
	}

	void OnPlayerUpdatedEvent(Message msg)
	{
		UpdateOverlays();
	}

	void OnPlayerCoinChanged(long debit, long credit, long balance)
	{
		if (disableCurrencyEvents == false) {
			currencyOverlay.UpdateData ();
		}
	}

	void OnPlayerGemsChanged(long debit, long credit, long balance)
	{
		if (disableCurrencyEvents == false) {
			Debug.Log ("Menu Top Bar :: Got Gem");
			currencyOverlay.UpdateData ();
		}
	}

	void OnPlayerEnergyTicketsChanged(int debit, int credit, int balance)
	{
		if (disableCurrencyEvents == false) {
			ticketOverlay.UpdateData ();
		}
	}

	void OnPlayerXPChanged(long oldXP, long newXP)
	{
		levelbarOverlay.UpdateData (false);
	}

	void OnGoToStoreEvent(Backend.Service.StoreService.BoughtItem type, UnityAction<Backend.Service.StoreService.BoughtItem> callback = null)
	{
		// Passing None takes the default branch, which hides every top-bar button while the store
		// is open.
		SetButtonVisibility (UIEvents.UIScreen.None);
	}

	void CloseStoreEvent()
	{
		// Restores the buttons for whichever screen is current once the store closes.
		SetButtonVisibility (UIEvents.currScreen);
	}
	
	public override void Hide(bool instant = false)
	{
		base.Hide(instant);

		UIEvents.showUIScreenEvent -= OnShowUIScreenEvent;

		servicesReadyEvent -= OnServicesReady;
	}

	void OnShowUIScreenEvent(UIEvents.UIScreen screen)
	{
		SetButtonVisibility (screen);
	}

	public void UpdateOverlays()
	{
		updatedAndInitialized = true;
		Debug.Log ("Update Top bar");
		currencyOverlay.UpdateData ();
		ticketOverlay.UpdateData ();
		levelbarOverlay.UpdateData (false);
	}

	public void UpdateOverlays(LootCrateItemModel item)
	{
		// Only hard currency, soft currency and energy tickets change an overlay; any other item
		// type is ignored.
		switch (item.type) {
		case LootCrateItemModel.ItemType.HardCurrency:
			currencyOverlay.AddHardCurrency (item.amount);
			break;
		case LootCrateItemModel.ItemType.SoftCurrency:
			currencyOverlay.AddSoftCurrency (item.amount);
			break;
		case LootCrateItemModel.ItemType.EnergyTicket:
			ticketOverlay.AddTicket (item.amount);
			break;
		}
	}

	public void OnShowSettings()
	{
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.SettingsScreen, true);
	}

    public void OnShowFriends()
    {
        // Each of these handlers follows the same pattern: if its feature is flagged for
        // maintenance, show the feature's maintenance header and message as a warning popup and
        // return without opening anything.
        if(SettingsService.IsGameFunctionInMaintenance("friends"))
        {
            MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("friends");
			
            PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1);
            return;
        }
        UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.PlayWithFriendsScreen, true);
	}

    public void OnShowShareScreen()
    {
        if(SettingsService.IsGameFunctionInMaintenance("share"))
        {
            MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("share");
			
            PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1);
            return;
        }
        UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.ShareScreen, true);
    }

	public void OnShowProfile()
	{
        if(SettingsService.IsGameFunctionInMaintenance("profile"))
        {
            MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("profile");
			
            PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1);
            return;
        }
		// Opens the profile of the signed-in user.
		UIEvents.InvokeShowProfileEvent (UserService.User.id);
	}

    public void OnShowAchievements()
    {
        if(SettingsService.IsGameFunctionInMaintenance("missions"))
        {
            MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("missions");
			
            PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1);
            return;
        }
            UIEvents.InvokeShowProfileSubPageEvent ("achievements");
    }

	public void OnShowInbox()
	{
        if(SettingsService.IsGameFunctionInMaintenance("inbox"))
        {
            MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("inbox");
			
            PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1);
            return;
        }
		// The inbox opens as a profile sub-page, like achievements.
		UIEvents.InvokeShowProfileSubPageEvent ("inbox");
	}

	public void OnShowEveryplay()
	{
		Debug.Log ("OnShowEveryplay");

		Debug.Log ("Everyplay.IsSupported(): " + Everyplay.IsSupported());

		Debug.Log ("Everyplay.IsRecordingSupported(): " + Everyplay.IsRecordingSupported());

		// The Everyplay handlers only log and forward the call; the support checks above are
		// logged, not enforced.
		Everyplay.Show ();
	}

	public void  OnStartRecording()
	{
		Debug.Log ("OnStartRecording");
		Everyplay.StartRecording();
	}

	public void OnStopRecording()
	{
		Debug.Log ("OnStopRecording");
		Everyplay.StopRecording();
	}

	public void OnPlayLastRecording()
	{
		Debug.Log ("PlayLastRecording");
		Everyplay.PlayLastRecording();
	}

	public void OnShowSharingModal()
	{
		Debug.Log ("ShowSharingModal");
		Everyplay.ShowSharingModal();
	}

    private void SetButtonVisibility(UIEvents.UIScreen screen)
	{
        Debug.Log ("SetButtonVisibility " + screen);
		bool settings = false;
		bool share = false;
		bool friends = false;
		bool profile = false;
		bool energizer = false;
        bool bgGradientOn = false;

        bool endlessStatsOn = false;

		// Only the locker room shows anything. There, settings and the gradient are on, while
		// share and the endless stats need a race count above zero: with 0 races both stay hidden,
		// and with 1 or more both show. Friends, profile and energizer are false in both branches;
		// OnUserBonusesChanged can later turn the energizer on.
		switch(screen)
		{
            case UIEvents.UIScreen.LockerRoomScreen:
			{
				settings = true;
				share = EndlessService.EndlessModel.raceCount > 0;
                energizer = false;
				profile = false;

                bgGradientOn = true;

                endlessStatsOn = EndlessService.EndlessModel.raceCount > 0;
                break;
			}

			default:
			{
				settings = false;
				share = false;
				friends = false;
				profile = false;
				energizer = false;

                bgGradientOn = false;

                endlessStatsOn = false;
                    break;
			}
		}

        // Each button is optional and is skipped when not assigned.
        if (settingsButton != null)
        {
            settingsButton.gameObject.SetActive(settings);
        }
		if(shareButton != null)
		{
			shareButton.gameObject.SetActive (share);
		}

		if(friendsButton != null)
		{
			friendsButton.gameObject.SetActive (friends);
		}

		if(profileButton != null)
		{
			profileButton.gameObject.SetActive (profile);
		}

		if(energizerButton != null) {
			energizerButton.gameObject.SetActive (energizer);
		}

        if (bgGradient != null)
        {
            bgGradient.SetActive(bgGradientOn);
        }

        // The endless stats holder is shown or hidden through its own methods rather than by
        // toggling its GameObject.
        if (endlessStatsOn)
        {
            endlessStatsHolder.Show();
        }
        else
        {
            endlessStatsHolder.Hide();
        }
	}

    void OnUserBonusesChanged()
    {
        // Bonus changes update the energizer only on the locker room while the shop panel is not
        // showing; elsewhere the button keeps what SetButtonVisibility set.
        if (UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen && !UIManager.instance.shopPanel.showing)
        {
            Debug.Log("Top Bar Screen :: OnUserBonusesChanged");
            bool energizer = false;

            BonusModel bonusModel = BonusesService.bonuses.Find(oFind => (oFind.shortCode == "ID_BD_SUPER_CHARGED_HEADER"));
            // Find returns null when the bonus is missing, which counts as zero here. The button
            // shows only while the bonus is zero or below.
            if (bonusModel != null && bonusModel.bonus > 0)
            {
                energizer = false;
            } else
            {
                energizer = true;
            }

            if (energizerButton != null)
            {
                energizerButton.gameObject.SetActive(energizer);
            }
        }
    }

    public void OnWatchEnergizerAd()
    {
        BonusesService.ShowEnergizerAd();
    }
}
