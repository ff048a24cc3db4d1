using System.Collections.Generic;
using Backend;
using GameSparks.Core;
using GameSparks.Platforms;
using GameSparks.StandIn;
using Game.Tests.Support;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>From the bootstrap scene to the locker room, and the menu shell around it.</summary>
    public class StartTests
    {
        [Fact]
        public void Boot_loads_main_then_ui_and_locker_room() => Isolated.Run(typeof(StartTests), nameof(BootLoadsScenes));

        internal static void BootLoadsScenes()
        {
            Start.Boot();
            Start.Until(() => SceneManager.GetSceneByName(LevelManager.LOCKER_ROOM).isLoaded);

            Assert.False(SceneManager.GetSceneByName("Bootstrap").isLoaded);
            Assert.True(SceneManager.GetSceneByName(LevelManager.MAIN_SCENE).isLoaded);
            Assert.True(SceneManager.GetSceneByName(LevelManager.UI_SCENE).isLoaded);
            Assert.True(GameManager.Initialized);
            Assert.True(UIManager.isReady);
            Assert.False(GameManager.isAdHocMode);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Services_load_in_order_and_show_the_locker_room() => Isolated.Run(typeof(StartTests), nameof(ServicesLoad));

        internal static void ServicesLoad()
        {
            var ready = new List<bool>();
            Start.Boot();
            Services.servicesReadyEvent += ready.Add;
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen, 900);

            Assert.Equal(new[] { true }, ready);
            Assert.True(Services.ServicesReady);
            Assert.Equal(ConnectionStatusType.Connected, Services.ConnectionStatus);
            Assert.True(UIManager.instance.lockerRoomScreen.showing);
            // The connection screen fades out, then hides itself.
            Start.Until(() => !UIManager.instance.connectionScreen.showing, 120);
            Assert.Equal(0f, UIManager.instance.connectionScreen.canvasGroup.alpha);
            int auth = Start.Log.FindIndex(l => l.Contains("processed \"Backend.Service.AuthService\""));
            int timers = Start.Log.FindIndex(l => l.Contains("processed \"Backend.Service.TimerService\""));
            Assert.InRange(auth, 0, timers);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void The_lost_connection_marker_is_hidden_while_connected_also_after_a_refresh() => Isolated.Run(typeof(StartTests), nameof(ConnectionMarker));

        internal static void ConnectionMarker()
        {
            Start.ToLockerRoom();
            Assert.Equal(ConnectionStatusType.Connected, Services.ConnectionStatus);
            Assert.False(UIManager.instance.connectionIndicator.connectionLostIndicator.activeSelf);

            // Refreshing the services while connected, as an account switch does, ends connected again.
            Services.RefreshServices();
            Start.Until(() => Services.ServicesReady, 900);
            Assert.Equal(ConnectionStatusType.Connected, Services.ConnectionStatus);
            Assert.True(Services.IsConnected);
        }

        [Fact]
        public void A_lost_connection_times_out_and_reconnects() => Isolated.Run(typeof(StartTests), nameof(LostConnection));

        internal static void LostConnection()
        {
            Start.ToLockerRoom();
            var ready = new List<bool>();
            Services.servicesReadyEvent += ready.Add;

            DefaultPlatform.DropConnection();
            Assert.Equal(new[] { false }, ready);
            Assert.Equal(ConnectionStatusType.Disconnected, Services.ConnectionStatus);
            Assert.False(Services.ServicesReady);

            // The status change starts the connection timeout.
            Start.Until(() => ServiceErrorManager.connectionPopup != null, (Defines.connectionTimeout + 1) * 60);
            Assert.Equal("ID_ERROR_CONNECTION_LOST", ((DefaultPopup)ServiceErrorManager.connectionPopup).m_header.key);

            // The SDK connects again once the network is back.
            DefaultPlatform.RestoreConnection();
            Start.Until(() => ready.Count == 2, 900);
            Assert.True(ready[1]);
            Assert.True(Services.ServicesReady);
            Assert.Equal(ConnectionStatusType.Connected, Services.ConnectionStatus);
            Assert.False(ServiceErrorManager.connectionPopup.showing);
        }

        [Fact]
        public void A_fresh_install_signs_in_with_google_play_and_the_next_start_is_signed_in() => Isolated.Run(typeof(StartTests), nameof(FirstStart), nameof(NextStart));

        internal static void FirstStart()
        {
            Start.ToLockerRoom();
            Assert.Contains(Start.Log, l => l.StartsWith("[Log] AuthService: Successfully connected account to Google Play"));
            Assert.True(StandInServer.Instance.Player.ExternalIds.ContainsKey("GY"));
            Assert.Contains(AnalyticsEvent.RecordedEvents, e => e.Name == "user_signup");
        }

        /// <summary>The same device (data folder) starts again: its session was kept.</summary>
        internal static void NextStart()
        {
            Start.ToLockerRoom();
            Assert.Contains("[Log] AuthService: GameSparks authenticated...", Start.Log);
            Assert.DoesNotContain(AnalyticsEvent.RecordedEvents, e => e.Name == "user_signup");
        }

        [Fact]
        public void The_device_signs_in_and_links_facebook_from_settings() => Isolated.Run(typeof(StartTests), nameof(SignIn));

        internal static void SignIn()
        {
            Start.ToLockerRoom();
            Assert.True(Services.AuthService.IsAuthenticated);
            Assert.Equal(StandInServer.Instance.Player.DisplayName, Services.UserService.User.displayName);
            Assert.False(Services.AuthService.HasFacebookAuthentication);

            UIManager.instance.settingsScreen.settingsPanel.ToggleFacebookConnection();
            Start.Until(() => Services.AuthService.HasFacebookAuthentication);

            Assert.True(StandInServer.Instance.Player.ExternalIds.ContainsKey("FB"));
        }

        [Fact]
        public void A_pushed_message_updates_the_balance_and_the_top_bar() => Isolated.Run(typeof(StartTests), nameof(PushedBalance));

        internal static void PushedBalance()
        {
            Start.ToLockerRoom();
            long before = Services.UserService.User.GetBalance(Currency.Soft);

            StandInServer.Instance.Player.Credit("SC", 250);
            Start.Until(() => Services.UserService.User.GetBalance(Currency.Soft) == before + 250);
            Start.Frames(2);

            Assert.Equal(before + 250, UIManager.instance.topBarScreen.currencyOverlay.softCurrency);
        }

        [Fact]
        public void Settings_come_from_the_property_set_and_maintenance_blocks_the_shop() => Isolated.Run(typeof(StartTests), nameof(Maintenance));

        internal static void Maintenance()
        {
            Start.ToLockerRoom();
            Assert.False(Services.SettingsService.IsGameFunctionInMaintenance("shop"));
            Assert.True(Services.SettingsService.HaveLatestVersion);

            var shop = new GSData();
            shop.Set("type", "shop");
            shop.Set("enabled", true);
            shop.Set("header", "ID_MAINTENANCE_HEADER");
            shop.Set("message", "ID_MAINTENANCE_SHOP");
            var data = new GSData();
            data.Set("subSystems", new List<object> { shop });
            StandInServer.PushScriptMessage("MSG_MAINTENANCE", data);
            Start.Until(() => Services.SettingsService.IsGameFunctionInMaintenance("shop"));

            UIEvents.InvokeGoToStoreEvent();
            Start.Frames(2);
            Assert.False(UIManager.instance.shopPanel.showing);
            Assert.Contains(PopupManager.instance.GetComponentsInChildren<DefaultPopup>(true), p => p.m_message.key == "ID_MAINTENANCE_SHOP");
        }

        [Fact]
        public void The_top_bar_shows_its_settings_button_on_the_locker_room() => Isolated.Run(typeof(StartTests), nameof(TopBarButtons));

        /// <summary>The locker room's top bar: the settings button shows; share and profile do not (no endless race yet).
        /// Tickets pushed past their limit while the refill countdown runs show the full marker.</summary>
        internal static void TopBarButtons()
        {
            Start.ReturningPlayer(server => server.Currencies["currency3"] = 4);
            MenuTopBarScreen topBar = UIManager.instance.topBarScreen;
            Assert.True(topBar.settingsButton.gameObject.activeSelf);
            Assert.False(topBar.shareButton.gameObject.activeSelf);
            Assert.False(topBar.profileButton.gameObject.activeSelf);

            TicketOverlay tickets = topBar.ticketOverlay;
            Assert.True(tickets.ticketTimerHolder.activeSelf);
            StandInServer.Instance.Player.Credit("currency3", 2);
            Start.Until(() => tickets.ticketsFullHolder.activeSelf);
            Assert.False(tickets.ticketTimerHolder.activeSelf);
        }

        [Fact]
        public void Screens_show_one_at_a_time_with_a_way_back() => Isolated.Run(typeof(StartTests), nameof(Navigation));

        internal static void Navigation()
        {
            Start.ReturningPlayer();

            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.SettingsScreen);
            Start.Frames(2);
            Assert.True(UIManager.instance.settingsScreen.showing);
            Assert.Equal(UIEvents.UIScreen.LockerRoomScreen, UIEvents.previousScreen);

            UIManager.instance.settingsScreen.OnClose();
            Start.Frames(2);
            Assert.Equal(UIEvents.UIScreen.LockerRoomScreen, UIEvents.currScreen);
            Assert.False(UIManager.instance.settingsScreen.showing);

            PopupBase popup = PopupManager.Show("ID_HEADER", "ID_MESSAGE");
            Assert.IsType<DefaultPopup>(popup);
            Assert.True(popup.showing);
            Assert.Empty(Start.Exceptions());
        }
    }
}
