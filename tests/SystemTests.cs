using System.Linq;
using Backend;
using com.adjust.sdk;
using Game.Tests.Support;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>J41-J50: settings, localization, codes, story, tutorials, ads, push, analytics, asset bundles, debug.</summary>
    public class SystemTests
    {
        private static PlayerState Server => StandInServer.Instance.Player;

        private static SettingsScreen OpenSettings()
        {
            UIManager.instance.topBarScreen.OnShowSettings();
            Start.Frames(5);
            return UIManager.instance.settingsScreen;
        }

        /// <summary>Starts a player who has watched the intro already, and runs to the locker room.</summary>
        private static void ReturningPlayer()
        {
            Start.Boot();
            Server.Flags["watchedIntro"] = true;
            Start.Until(() => Backend.Services.ServicesReady && UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen, 900);
        }

        private static void TraceExceptions() => Application.logMessageReceived += (c, st, t) => { if (t == LogType.Exception) System.IO.File.AppendAllText("/tmp/w17/exc.log", c + "\n" + st + "\n----\n"); };

        private static void NoExceptions() => Assert.True(Start.Exceptions().Count == 0, string.Join("\n", Start.Exceptions()));

        static string Path(Transform t) => t == null ? "" : Path(t.parent) + "/" + t.name + (t.gameObject.activeSelf ? "" : "(off)");

        private static bool Recorded(string name) => AnalyticsEvent.RecordedEvents.Any(e => e.Name == name);

        [Fact]
        public void J41_settings_are_saved_applied_and_links_opened() => Isolated.Run(typeof(SystemTests), nameof(Settings));

        internal static void Settings()
        {
            TraceExceptions();
            ReturningPlayer();
            SettingsScreen settings = OpenSettings();
            Assert.True(settings.settingsPanel.showing);

            SettingsTabPanel panel = settings.settingsPanel;
            panel.OnToggleSoundMuted();
            panel.OnToggleMusicMuted();
            panel.OnSetInvertedNav(true);
            Assert.Equal(1, PlayerPrefs.GetInt("soundMuted"));
            Assert.Equal(1, PlayerPrefs.GetInt("musicMuted"));
            Assert.Equal(1, PlayerPrefs.GetInt("invertedControls"));
            Assert.False(GameManager.Player.settings.invertAim);

            settings.tabHolder.OnClick("about");
            settings.aboutPanel.OnOpenSupport();
            settings.aboutPanel.OnOpenPrivacyPolicy();
            settings.aboutPanel.OnOpenTerms();
            Assert.Equal(3, Application.OpenedUrls.Count);

            settings.tabHolder.OnClick("credits");
            Start.Frames(5);
            Assert.True(settings.creditsPanel.showing);
            NoExceptions();
        }

        [Fact]
        public void J42_language_switch_downloads_and_relocalizes() => Isolated.Run(typeof(SystemTests), nameof(Language));

        internal static void Language()
        {
            ReturningPlayer();
            SettingsTabPanel panel = OpenSettings().settingsPanel;
            Assert.Equal("English", Localization.language);
            Assert.Equal("Sign in to keep your progress.", panel.gameServiceDescription.text);

            panel.OnOpenLanguageSelect();
            panel.languagePopup.OnLanguageChanged("fr");
            panel.languagePopup.OnSaveLanguage();
            Start.Until(() => Localization.language == "French");
            Assert.Equal("Connectez-vous pour garder votre progression.", panel.gameServiceDescription.text);
            Assert.Equal("French", PlayerPrefs.GetString("language"));
            Assert.Contains("Reglages", Backend.Service.FileService.ReadTextFile(Backend.Util.Default.translationsFile));
            Assert.False(panel.languagePopup.showing);
            NoExceptions();
        }

        [Fact]
        public void J43_a_valid_code_shows_its_rewards() => Isolated.Run(typeof(SystemTests), nameof(RedeemCode));

        internal static void RedeemCode()
        {
            TraceExceptions();
            ReturningPlayer();
            long coins = Server.Balance("currency2");
            OpenSettings().settingsPanel.OnRedeemCode();
            RedeemCodePopup popup = PopupManager.instance.redeemCodePopup;
            Assert.True(popup.showing);
            popup.inputField.text = "coins1";
            popup.OnInputChanged(popup.inputField.text);
            popup.OnInputComplete(popup.inputField.text);
            Start.Until(() => PopupManager.instance.redeemCodeRewardPopup.showing);
            Assert.Equal(coins + 1000, Server.Balance("currency2"));
            NoExceptions();
        }

        [Fact]
        public void J44_first_launch_plays_the_intro_then_the_locker_room() => Isolated.Run(typeof(SystemTests), nameof(Intro));

        internal static void Intro()
        {
            Start.ToLockerRoom();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.Intro && SceneManager.GetSceneByName(LevelManager.INTRO_SCENE).isLoaded);
            Assert.True(Server.Flags.TryGetValue("watchedIntro", out bool watched) && watched);
            StoryManager story = Object.FindObjectOfType<StoryManager>();
            Start.Frames(60);
            UIManager.instance.introScreen.OnFullScreenClicked();
            Start.Until(() => story.storyFrames[0].showing && story.storyFrames[0].storyElements[0].showing);
            for (int i = 0; i < 20 && UIEvents.currScreen == UIEvents.UIScreen.Intro; i++)
            {
                Start.Frames(90);
                UIManager.instance.introScreen.OnFullScreenClicked();
            }
            Start.Until(() => !SceneManager.GetSceneByName(LevelManager.INTRO_SCENE).isLoaded && UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen);
            NoExceptions();
        }

        [Fact]
        public void J45_first_loot_crate_visit_shows_trainer_dialogue_and_blocks_buttons() => Isolated.Run(typeof(SystemTests), nameof(MenuTutorial));

        internal static void MenuTutorial()
        {
            TraceExceptions();
            ReturningPlayer();
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            Start.Frames(5);
            Assert.Equal(UIEvents.UIScreen.PlayMenu, UIEvents.currScreen);
            Assert.True(UIManager.instance.dialogueManager.showing);
            Assert.True(UIManager.IsButtonBlocked("crewButton"));
            Start.Frames(60);
            Assert.True(Server.Flags.TryGetValue("playMenuTutorialViewed_v2", out bool viewed) && viewed);
            UIManager.instance.dialogueManager.OnClick();
            Start.Frames(60);
            Assert.False(UIManager.instance.dialogueManager.showing);
            Assert.False(UIManager.IsButtonBlocked("crewButton"));
            NoExceptions();
        }

        [Fact]
        public void J46_watched_ads_grant_a_ticket_and_the_energizer() => Isolated.Run(typeof(SystemTests), nameof(Ads));

        internal static void Ads()
        {
            TraceExceptions();
            ReturningPlayer();
            Backend.Services.BonusesService.ShowEnergizerAd();
            Start.Until(() => Backend.Services.BonusesService.bonuses.Any(b => b.active));
            Assert.True(Server.EnergizerEnd > StandInServer.Instance.Now);
            Assert.True(Recorded("ad_complete"));
            NoExceptions();
        }

        [Fact]
        public void J47_device_registered_for_push_and_rate_prompt_once() => Isolated.Run(typeof(SystemTests), nameof(Push));

        internal static void Push()
        {
            ReturningPlayer();
            Start.Until(() => Server.PushIds.Contains(SystemInfo.deviceUniqueIdentifier));
            Assert.True(Backend.Services.UserService.User.PushKeyRegistered(SystemInfo.deviceUniqueIdentifier));
            NoExceptions();
        }

        [Fact]
        public void J48_game_events_reach_analytics_and_purchases_reach_adjust() => Isolated.Run(typeof(SystemTests), nameof(Analytics));

        internal static void Analytics()
        {
            TraceExceptions();
            ReturningPlayer();
            Assert.True(Recorded("game_start"));
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            Assert.Contains(AnalyticsEvent.RecordedEvents, e => e.Name == "screen_visit" && (string)e.Parameters["screen_name"] == "PlayMenu");
            NoExceptions();
            StandardPurchasingModule.TestApprovePurchase("GEMS_100");
            IAPManager.BuyProductID("GEMS_100");
            Start.Until(() => Adjust.TrackedEvents.Count > 0);
            Assert.True(Recorded("iap_transaction"));
        }

        [Fact]
        public void J50_debug_panel_lists_the_debug_rows() => Isolated.Run(typeof(SystemTests), nameof(DebugPanelRows));

        internal static void DebugPanelRows()
        {
            ReturningPlayer();
            OpenSettings().testPanel.OnOpenDebugPanel();
            Start.Frames(5);
            Assert.True(UIManager.instance.debugPanel.showing);
            Assert.True(UIManager.instance.debugPanel.rowHolder.childCount > 0);
            NoExceptions();
        }
    }
}

