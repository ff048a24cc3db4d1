using System.Linq;
using com.adjust.sdk;
using Game.Tests.Support;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Settings, localization, codes, story, tutorials, ads, push, analytics, asset bundles, debug.</summary>
    public class SystemTests
    {
        private static PlayerState Server => StandInServer.Instance.Player;

        private static SettingsScreen OpenSettings()
        {
            UIManager.instance.topBarScreen.OnShowSettings();
            Start.Frames(5);
            // The locker room screen's Hide clip ends in this animation event (the stand-in animator plays no clips).
            UIManager.instance.lockerRoomScreen.HideAnimComplete();
            return UIManager.instance.settingsScreen;
        }

        private static void NoExceptions() => Assert.True(Start.Exceptions().Count == 0, string.Join("\n", Start.Exceptions()));

        private static bool Recorded(string name) => AnalyticsEvent.RecordedEvents.Any(e => e.Name == name);

        [Fact]
        public void Settings_are_saved_applied_and_links_opened() => Isolated.Run(typeof(SystemTests), nameof(Settings));

        internal static void Settings()
        {
            Start.ReturningPlayer();
            SettingsScreen settings = OpenSettings();
            SettingsTabPanel panel = settings.settingsPanel;
            Assert.True(panel.showing);

            // Sound, music and inverted navigation: saved, and applied to the mixer and the player's aim.
            panel.OnToggleSoundMuted();
            panel.OnToggleMusicMuted();
            panel.OnSetInvertedNav(true);
            Assert.Equal(1, PlayerPrefs.GetInt("soundMuted"));
            Assert.Equal(1, PlayerPrefs.GetInt("musicMuted"));
            Assert.Equal(1, PlayerPrefs.GetInt("invertedControls"));
            Object.FindObjectOfType<AudioManager>().mixer.GetFloat("SFXVolume", out float sfx);
            Object.FindObjectOfType<AudioManager>().mixer.GetFloat("MusicVolume", out float music);
            Assert.Equal(-80f, sfx);
            Assert.Equal(-80f, music);
            Assert.False(GameManager.Player.settings.invertAim);

            // Facebook connect, then the name change the name popup offers.
            panel.ToggleFacebookConnection();
            Start.Until(() => Backend.Services.AuthService.HasFacebookAuthentication);
            Assert.True(Server.ExternalIds.ContainsKey("FB"));
            string oldName = Server.DisplayName;
            panel.OnOpenNameSelectorPopup();
            NameSelectRow row = Object.FindObjectsOfType<NameSelectRow>().First();
            row.OnChangeName();
            Start.Until(() => Server.DisplayName != oldName);
            Start.Frames(2);
            Assert.Equal(Server.DisplayName, Backend.Services.UserService.User.displayName);
            Assert.Equal(Server.DisplayName, panel.playerNameLabel.text);

            // Support and legal links, then the credits rows.
            settings.tabHolder.OnClick("about");
            settings.aboutPanel.OnOpenSupport();
            settings.aboutPanel.OnOpenPrivacyPolicy();
            settings.aboutPanel.OnOpenTerms();
            SettingsModel model = Backend.Services.SettingsService.Settings;
            Assert.Equal(new[] { model.contactLink, model.privacyLink, model.termsLink }, Application.OpenedUrls);
            settings.tabHolder.OnClick("credits");
            Start.Frames(5);
            Assert.True(settings.creditsPanel.showing);
            Assert.NotEmpty(settings.creditsPanel.adapterParams.credits);
            NoExceptions();
        }

        /// <summary>
        /// A device's first start: it signs in with Google Play and keeps its session. The next start on the device is
        /// signed in, with a player new to the stand-in server, so linked to nothing.
        /// </summary>
        internal static void FirstStart() => Start.ToLockerRoom();

        [Fact]
        public void Google_play_button_links_the_account() => Isolated.Run(typeof(SystemTests), nameof(FirstStart), nameof(GooglePlayLink));

        /// <summary>The settings tab's Google Play button links the account; the Facebook button beside it keeps its own label.</summary>
        internal static void GooglePlayLink()
        {
            Start.ReturningPlayer();
            SettingsTabPanel panel = OpenSettings().settingsPanel;
            Assert.Equal("ID_SIGN_IN", panel.gameServiceConnectBtn.m_label.key);
            Assert.Equal("ID_FACEBOOK_CONNECT", panel.facebookConnectButton.m_label.key);

            panel.ToggleSocialConnection();
            Start.Until(() => Server.ExternalIds.ContainsKey("GY") && !panel.gameServiceConnectBtn.disabled);
            Assert.True(Backend.Services.AuthService.HasSocialConnection);
            Assert.Equal("ID_SIGN_OUT", panel.gameServiceConnectBtn.m_label.key);
            Assert.Equal("ID_FACEBOOK_CONNECT", panel.facebookConnectButton.m_label.key);
            NoExceptions();
        }

        [Theory]
        [InlineData(nameof(FacebookUnlinkRefused))]
        [InlineData(nameof(FacebookUnlinkAllowed))]
        public void Facebook_unlinks_only_while_another_login_stays(string scenario) => Isolated.Run(typeof(SystemTests), nameof(FirstStart), scenario);

        internal static void FacebookUnlinkRefused()
        {
            Start.ReturningPlayer();
            SettingsTabPanel panel = OpenSettings().settingsPanel;
            panel.ToggleFacebookConnection();
            Start.Until(() => Backend.Services.AuthService.HasFacebookAuthentication);

            // Facebook is the only social login: unlinking it is refused with a warning.
            panel.ToggleFacebookConnection();
            Assert.True(PopupShown("ID_POPUP_SERVICE_DISCONNECT_DESCRIPTION"));
            Start.Frames(10);
            Assert.True(Server.ExternalIds.ContainsKey("FB"));
            NoExceptions();
        }

        /// <summary>A player linked to Google Play: unlinking Facebook is offered, and done once confirmed.</summary>
        internal static void FacebookUnlinkAllowed()
        {
            Start.ReturningPlayer(server => server.ExternalIds["GY"] = "local-GY-" + server.UserId);
            SettingsTabPanel panel = OpenSettings().settingsPanel;
            panel.ToggleFacebookConnection();
            Start.Until(() => Backend.Services.AuthService.HasFacebookAuthentication);
            panel.ToggleFacebookConnection();
            Taps.PressPopupButton("ID_POPUP_DISCONNECT_FACEBOOK_DESCRIPTION", 0);
            Start.Until(() => !Server.ExternalIds.ContainsKey("FB") && !Backend.Services.AuthService.HasFacebookAuthentication);
            Assert.True(Server.ExternalIds.ContainsKey("GY"));
            NoExceptions();
        }

        [Fact]
        public void Language_switch_downloads_and_relocalizes() => Isolated.Run(typeof(SystemTests), nameof(Language));

        internal static void Language()
        {
            Start.ReturningPlayer();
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
        public void Cached_translations_and_timers_follow_the_language() => Isolated.Run(typeof(SystemTests), nameof(LanguageCache));

        private static int Downloads() => Start.Log.Count(l => l.Contains("Localization: Successfully updated localization"));

        internal static void LanguageCache()
        {
            Start.ReturningPlayer(server => server.Currencies["currency3"] = 4);
            // The ticket refill timer shows its time in the language's format.
            Assert.Matches(@"^\d+m \d+s$", UIManager.instance.topBarScreen.ticketOverlay.ticketTimer.text);

            // Saving the language already in use closes the popup without a download.
            LanguagePopup popup = OpenSettings().settingsPanel.languagePopup;
            int downloads = Downloads();
            popup.Show();
            popup.OnLanguageChanged("en");
            popup.OnSaveLanguage();
            Start.Frames(5);
            Assert.False(popup.showing);
            Assert.Equal(downloads, Downloads());

            // A language the server has no translations for gets the default one, and the game stays in English.
            popup.Show();
            popup.OnLanguageChanged("it");
            popup.OnSaveLanguage();
            Start.Until(() => !popup.showing);
            Assert.Equal(downloads + 1, Downloads());
            Assert.Equal("English", Localization.language);
            Assert.Equal("{0}m {1}s", Localization.GetLocalizedString("ID_TIME_M_S"));
            NoExceptions();
        }

        [Fact]
        public void A_valid_code_shows_its_rewards() => Isolated.Run(typeof(SystemTests), nameof(RedeemCode));

        /// <summary>Types the code into the redeem popup as the player does, then ends the input.</summary>
        private static void TypeCode(string code)
        {
            RedeemCodePopup popup = PopupManager.instance.redeemCodePopup;
            popup.inputField.text = code;
            popup.OnInputChanged(code);
            popup.OnInputComplete(code);
        }

        private static bool PopupShown(string messageKey) => Object.FindObjectsOfType<DefaultPopup>().Any(p => p.m_message.key == messageKey);

        internal static void RedeemCode()
        {
            Start.ReturningPlayer();
            long coins = Server.Balance("currency2");
            OpenSettings().settingsPanel.OnRedeemCode();
            Assert.True(PopupManager.instance.redeemCodePopup.showing);
            TypeCode("coins1");
            Start.Until(() => PopupManager.instance.redeemCodeRewardPopup.showing);
            Assert.False(PopupManager.instance.redeemCodePopup.showing);
            Assert.Equal(coins + 1000, Server.Balance("currency2"));
            Assert.Equal("You got 1000 coins!", PopupManager.instance.redeemCodeRewardPopup.description.text);

            // A code of two rewards (gems and a rare crate) reads them both in one sentence.
            PopupManager.instance.redeemCodeRewardPopup.OnClose();
            OpenSettings().settingsPanel.OnRedeemCode();
            TypeCode("gift25");
            Start.Until(() => PopupManager.instance.redeemCodeRewardPopup.description.text.StartsWith("You got 25 "));
            Assert.Contains(" and 1 ", PopupManager.instance.redeemCodeRewardPopup.description.text);
            NoExceptions();
        }

        [Fact]
        public void Short_unknown_and_used_codes_show_their_errors() => Isolated.Run(typeof(SystemTests), nameof(RedeemCodeErrors));

        internal static void RedeemCodeErrors()
        {
            Start.ReturningPlayer();
            OpenSettings().settingsPanel.OnRedeemCode();
            RedeemCodePopup popup = PopupManager.instance.redeemCodePopup;

            // Fewer than six letters: submit stays off and the popup shows the error without asking the server.
            TypeCode("gift");
            Assert.True(popup.submitButton.disabled);
            Assert.True(popup.errorMessage.gameObject.activeSelf);
            Assert.Equal("ID_REDEEM_CODE_INVALID", popup.errorMessage.key);

            TypeCode("nope12");
            Start.Until(() => PopupShown("ID_REDEEM_CODE_INVALID"));
            Assert.True(popup.showing);

            int crates = Server.Crates.Count;
            TypeCode("gift25");
            Start.Until(() => PopupManager.instance.redeemCodeRewardPopup.showing);
            Assert.Equal(crates + 1, Server.Crates.Count);
            PopupManager.instance.redeemCodeRewardPopup.OnClose();
            OpenSettings().settingsPanel.OnRedeemCode();
            TypeCode("GIFT25");
            Start.Until(() => PopupShown("ID_REDEEM_CODE_USED"));
            Assert.Equal(crates + 1, Server.Crates.Count);
            NoExceptions();
        }

        [Fact]
        public void First_launch_plays_the_intro_then_the_locker_room() => Isolated.Run(typeof(SystemTests), nameof(Intro));

        private static bool IntroShowing() => UIEvents.currScreen == UIEvents.UIScreen.Intro && SceneManager.GetSceneByName(LevelManager.INTRO_SCENE).isLoaded;

        private static bool BackInLockerRoom() => !SceneManager.GetSceneByName(LevelManager.INTRO_SCENE).isLoaded && UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen;

        internal static void Intro()
        {
            Start.ToLockerRoom();
            Start.Until(IntroShowing);
            Assert.True(Server.Flags.TryGetValue("watchedIntro", out bool watched) && watched);
            StoryManager story = Object.FindObjectOfType<StoryManager>();
            Start.Frames(60);
            UIManager.instance.introScreen.OnFullScreenClicked();
            Start.Until(() => story.storyFrames[0].showing && story.storyFrames[0].storyElements[0].showing);
            StoryFrameBase first = story.storyFrames[0];
            Start.Until(() => first.imageLoaders[0].GetComponent<Image>().sprite != null);
            Start.Frames(1);
            Assert.Equal("Far out in the launch bay...", first.storyElements[0].GetComponent<StoryCaption>().label.text);
            for (int i = 0; i < 20 && UIEvents.currScreen == UIEvents.UIScreen.Intro; i++)
            {
                Start.Frames(90);
                UIManager.instance.introScreen.OnFullScreenClicked();
            }
            Start.Until(BackInLockerRoom);
            // Next comes the endless tutorial: its button flashes.
            Assert.False(Backend.Services.UserService.User.tutorialModel.endlessTutorial);
            Assert.True(UiButtonHelper.GetRegisteredButton("PlayEndlessButton").Flashing);
            NoExceptions();
        }

        [Fact]
        public void Intro_skipped_then_replayed_and_tutorial_restarted_from_the_codex() => Isolated.Run(typeof(SystemTests), nameof(IntroSkipAndCodex));

        internal static void IntroSkipAndCodex()
        {
            Start.ToLockerRoom();
            Start.Until(IntroShowing);
            Start.Frames(30);
            UIManager.instance.introScreen.OnClose();
            Start.Until(BackInLockerRoom);
            RecordedAnalyticsEvent skip = AnalyticsEvent.RecordedEvents.Single(e => e.Name == "cutscene_skip");
            Assert.Equal("intro", skip.Parameters["scene_name"]);
            Assert.Equal(0, skip.Parameters["step"]);

            SettingsScreen settings = OpenSettings();
            settings.tabHolder.OnClick("codex");
            settings.codexPanel.OnPlayIntro();
            Start.Until(IntroShowing);
            UIManager.instance.introScreen.OnClose();
            Start.Until(BackInLockerRoom);

            // Replaying the tutorial clears its flag and starts an endless run.
            Backend.Services.UserService.User.tutorialModel.endlessTutorial = true;
            settings = OpenSettings();
            settings.tabHolder.OnClick("codex");
            settings.codexPanel.OnPlayTutorial();
            Assert.False(Backend.Services.UserService.User.tutorialModel.endlessTutorial);
            Assert.Equal(GameManager.GameModes.Endless, GameManager.CurrentGameMode);
            Start.Until(() => GameData.currLevelID == LevelManager.PROCEDURAL);
            NoExceptions();
        }

        [Fact]
        public void Menu_tutorial_flashes_the_next_button_and_trainer_dialogue_blocks_the_others() => Isolated.Run(typeof(SystemTests), nameof(MenuTutorial));

        internal static void MenuTutorial()
        {
            Start.ReturningPlayer();
            // Before the first race the endless button flashes; the crew button flashes for the unseen trainer; the shop waits for level 2.
            UIButtonBase endless = UiButtonHelper.GetRegisteredButton("PlayEndlessButton");
            UIButtonBase crew = UiButtonHelper.GetRegisteredButton("crewButton");
            Assert.True(endless.Flashing);
            Assert.True(crew.Flashing && crew.gameObject.activeSelf);
            Assert.False(UiButtonHelper.GetRegisteredButton("shopButton").gameObject.activeSelf);

            // The first visit to the play menu opens the trainer's dialogue, and no button takes a press until it is read.
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            Start.Frames(5);
            Assert.Equal(UIEvents.UIScreen.PlayMenu, UIEvents.currScreen);
            Assert.True(UIManager.instance.dialogueManager.showing);
            Assert.True(UIManager.blocked);
            crew.OnPointerDown(null);
            Assert.False(crew.button.interactable);
            Start.Until(() => Server.Flag("playMenuTutorialViewed_v2"));

            UIManager.instance.dialogueManager.OnClick();
            Start.Frames(60);
            Assert.False(UIManager.instance.dialogueManager.showing);
            Assert.False(UIManager.blocked);
            crew.OnPointerDown(null);
            Assert.True(crew.button.interactable);

            // A second visit shows no dialogue.
            UIManager.instance.playMenu.OnClose();
            Start.Frames(5);
            UIManager.instance.lockerRoomScreen.HideAnimComplete();
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            Start.Frames(5);
            Assert.False(UIManager.instance.dialogueManager.showing);
            NoExceptions();
        }

        [Fact]
        public void Codex_tutorial_popup_closes_at_once_a_race_one_after_its_delay() => Isolated.Run(typeof(SystemTests), nameof(TutorialPopupDelay));

        internal static void TutorialPopupDelay()
        {
            Defines.DebugMode = true;
            Start.ReturningPlayer();
            SettingsScreen settings = OpenSettings();
            settings.tabHolder.OnClick("codex");
            settings.codexPanel.OnShowChargingInfo();
            TutorialPopup popup = PopupManager.instance.tutorialPopup;
            Assert.True(popup.showing);
            Assert.Equal("ID_TUTORIAL_CHARGING_HEADER", popup.header.key);
            Assert.True(popup.okButton.gameObject.activeSelf);
            popup.OnContinue();
            Assert.False(popup.showing);

            // Shown outside the codex (the debug build's popup test panel shows it as a race does), continue waits for its delay.
            settings.tabHolder.OnClick("settings");
            PopupTestPanel tests = Object.FindObjectOfType<PopupTestPanel>();
            tests.OnTestChargeTutorialPopup();
            Assert.False(tests.holder.activeSelf);
            Assert.True(popup.continueButton.disabled);
            Start.Frames(70);
            Assert.False(popup.continueButton.disabled);
            popup.OnContinue();
            Assert.False(popup.showing);
            Assert.True(tests.holder.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void Watched_ads_grant_a_ticket_and_the_energizer() => Isolated.Run(typeof(SystemTests), nameof(Ads));

        internal static void Ads()
        {
            Start.ReturningPlayer(server => server.Currencies["currency3"] = 0);

            // Out of tickets, the endless button offers a video: watched to the end, it gives a ticket.
            UIManager.instance.lockerRoomScreen.OnPlayEndless();
            Taps.PressPopupButton("ID_POPUP_OUT_OF_LIVETICKETS_MESSAGE_V2", 0);
            Start.Until(() => Server.Balance("currency3") == 1 && Backend.Services.UserService.User.GetEnergy() == 1);
            Assert.True(Recorded("ad_start") && Recorded("ad_complete"));
            Start.Until(() => PopupShown("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION"));

            // The energizer video turns the energizer bonus on for its time.
            UIManager.instance.topBarScreen.OnWatchEnergizerAd();
            Start.Until(() => Backend.Services.BonusesService.bonuses.Any(b => b.active && b.bonus == 2));
            Assert.True(Server.EnergizerEnd > StandInServer.Instance.Now);
            NoExceptions();
        }

        [Theory]
        [InlineData(nameof(EndlessAds))]
        [InlineData(nameof(BossResumeByAd))]
        public void Race_ads_continue_endless_double_the_rewards_and_resume_a_boss_duel(string scenario) => Isolated.Run(typeof(SystemTests), scenario);

        /// <summary>
        /// An endless run: a coin picked up; caught, the first continue is a video (free, the same race goes on); at
        /// the result screen the double-rewards video credits the race's coins and XP once more on the server.
        /// </summary>
        internal static void EndlessAds()
        {
            Start.ReturningPlayer(server => server.Flags["endlessTutorial"] = true);
            long gems = Server.Balance("currency1");
            UIManager.instance.playMenu.OnLoadEndless();
            MIMPlayer player = InRace.UntilRunning();
            StandardPickup coin = InRace.Place<StandardPickup>(player.Position);
            player.OnHitPickup(coin, InRace.Hit(coin, coin.transform.position, Vector3.down));
            ContinueEndlessPopup popup = PopupManager.instance.continueEndlessPopup;
            Start.Until(() => popup.showing, 4000);
            Taps.Click(Taps.PopupButtons(popup)[0]);
            Start.Until(() => GameMode.Current.State == GameMode.GameModeState.Running && !popup.showing, 60);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Continues);

            UIManager.HUDScreen.OnShowPauseMenu();
            UIManager.instance.pauseScreen.OnBackToMainMenu();
            CareerRace.UntilResults();
            ResultScreen results = CareerRace.ShowScores();
            Assert.Equal(1, Server.EndlessRaceCount);
            Assert.Equal(gems, Server.Balance("currency1"));

            ScoreResultSubScreen scores = results.scoreResultScreen;
            long coins = Server.Balance("currency2"), xp = Server.Xp, shown = UIManager.instance.topBarScreen.currencyOverlay.softCurrency;
            int raceCoins = scores.rewardDrawer.sc, raceXp = scores.rewardDrawer.fame;
            Assert.Equal(1, raceCoins);
            Assert.True(raceXp > 0);
            Assert.True(scores.rewardDrawer.doubleRewardCnvsGrp.gameObject.activeSelf);
            scores.OnWatchAd();
            Start.Until(() => Server.Balance("currency2") == coins + raceCoins, 60);
            Start.Frames(120);
            Assert.Equal(xp + raceXp, Server.Xp);
            Assert.Equal(2 * raceCoins, scores.rewardDrawer.sc);
            Assert.Equal(2 * raceXp, scores.rewardDrawer.fame);
            Assert.Equal(shown + raceCoins, UIManager.instance.topBarScreen.currencyOverlay.softCurrency);
            Assert.False(scores.doubleRewardButton.gameObject.activeSelf);
            Assert.True(Recorded("ad_complete"));
            NoExceptions();
        }

        /// <summary>A lost boss race: the streak-fail popup's video resumes the duel for free (the server clears its cool-down).</summary>
        internal static void BossResumeByAd()
        {
            CareerTests.LoseBossRace();
            CareerRace.ShowScores();
            StreakFailPopup popup = PopupManager.instance.streakFailPopup;
            Assert.True(popup.showing);
            long gems = Server.Balance("currency1");
            popup.OnWatchAd();
            Start.Until(() => UIManager.instance.resultScreen.scoreResultScreen.restartLevel, 60);
            Assert.False(popup.showing);
            Assert.False(Server.Timers.ContainsKey("A1_REGULAR_ARN_0003_BOSS"));
            Assert.Equal(gems, Server.Balance("currency1"));
            Assert.Equal(gems, Backend.Services.UserService.User.GetBalance(Backend.Currency.Hard));
            NoExceptions();
        }

        [Fact]
        public void Device_registered_for_push_and_rate_prompt_once() => Isolated.Run(typeof(SystemTests), nameof(Push));

        /// <summary>A returning player of the level (the server counts levels from 0, the game from 1).</summary>
        private static void PlayerOfLevel(int level) => Start.ReturningPlayer(server =>
        {
            server.Level = level - 1;
            server.Xp = server.LevelLimit(level - 1);
        });

        private static int RatePrompts() => Start.Log.Count(l => l.StartsWith("[Log] Request Rate popup"));

        internal static void Push()
        {
            PlayerOfLevel(3);
            // The device's id is registered for pushes once services are up.
            Start.Until(() => Server.PushIds.Contains(SystemInfo.deviceUniqueIdentifier));
            Start.Frames(2);
            Assert.True(Backend.Services.UserService.User.PushKeyRegistered(SystemInfo.deviceUniqueIdentifier));

            // A level 3 player is asked for a rating on the locker room, once.
            Assert.Equal(1, RatePrompts());
            Assert.Equal(1, PlayerPrefs.GetInt("ratePopupShown"));
            OpenSettings();
            UIManager.instance.settingsScreen.OnClose();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen);
            Assert.Equal(1, RatePrompts());

            // Notifications are on, so the about tab's push button unregisters: the push asks are reset.
            PlayerPrefs.SetInt("ticketsPushAsked", 1);
            SettingsScreen settings = OpenSettings();
            settings.tabHolder.OnClick("about");
            settings.aboutPanel.OnStartPushNotifications();
            Assert.Equal(0, PlayerPrefs.GetInt("ticketsPushAsked"));
            NoExceptions();
        }

        [Fact]
        public void No_rate_prompt_before_level_3() => Isolated.Run(typeof(SystemTests), nameof(NoRatePrompt));

        internal static void NoRatePrompt()
        {
            PlayerOfLevel(2);
            Start.Frames(30);
            Assert.Equal(0, RatePrompts());
            Assert.Equal(0, PlayerPrefs.GetInt("ratePopupShown"));
            NoExceptions();
        }

        [Fact]
        public void Game_events_reach_analytics_and_purchases_reach_adjust() => Isolated.Run(typeof(SystemTests), nameof(Analytics));

        internal static void Analytics()
        {
            Start.ReturningPlayer();
            Assert.True(Recorded("game_start"));
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            Assert.Contains(AnalyticsEvent.RecordedEvents, e => e.Name == "screen_visit" && (string)e.Parameters["screen_name"] == "PlayMenu");
            NoExceptions();
            // An unpaid purchase fails in the store and reaches no attribution; a paid one does.
            long gems = Server.Balance("currency1");
            IAPManager.BuyProductID("GEMS_100");
            Start.Frames(30);
            Assert.Empty(Adjust.TrackedEvents);
            Assert.Equal(gems, Server.Balance("currency1"));
            StandardPurchasingModule.TestApprovePurchase("GEMS_100");
            IAPManager.BuyProductID("GEMS_100");
            Start.Until(() => Adjust.TrackedEvents.Count > 0);
            Assert.True(Recorded("iap_transaction"));
            AdjustEvent purchase = Adjust.TrackedEvents.Single();
            Assert.Equal("ADJUST_IAP_EVENT_TOKEN", purchase.eventToken);
            Assert.True(purchase.revenue > 0 && purchase.transactionId != null, purchase.ToString());
        }

        [Fact]
        public void Manifest_and_equipped_customization_come_from_asset_bundles() => Isolated.Run(typeof(SystemTests), nameof(AssetBundles));

        internal static void AssetBundles()
        {
            Start.ReturningPlayer();
            Lorviro.AssetBundles.AssetBundleLoader loader = Backend.Service.AssetBundleService.Loader;
            Assert.True(Backend.Services.AssetBundleService.IsReady);
            Assert.True(loader.HasManifest);
            // The player wears the items the server has equipped, each loaded from its own bundle.
            CharacterCustomization worn = GameManager.Player.rig.customization;
            foreach (string id in new[] { "SM001_V001", "HM001_V001", "TM001_V001", "EM001_V001", "PM001_V001" })
            {
                Assert.True(loader.IsLoaded(CustomizationHelper.GetBundleForId(id).ToLower() + id.ToLower()), id);
                Assert.True(worn.IsEquipped(id), id);
            }
            Assert.IsType<SuitCustomizationData>(worn.Suit);
            NoExceptions();
        }

        [Fact]
        public void Debug_build_panel_rows_shortcuts_log_and_test_panels() => Isolated.Run(typeof(SystemTests), nameof(DebugTools));

        private static string DebugOverlayText()
        {
            Object overlay = Object.FindObjectOfType(typeof(DebugDraw).GetNestedType("Overlay", System.Reflection.BindingFlags.NonPublic));
            return (string)overlay.GetType().GetField("text").GetValue(overlay);
        }

        internal static void DebugTools()
        {
            Defines.DebugMode = true;
            Start.ReturningPlayer();
            Start.Frames(1);
            Assert.Contains("Version: " + Defines.FullVersion, DebugOverlayText());
            Assert.Contains("GameState: LockerRoom", DebugOverlayText());

            // The settings tab shows the debug holder; its test panel opens the debug panel with a row per debug setting.
            SettingsScreen settings = OpenSettings();
            Assert.True(settings.settingsPanel.debugHolder.activeInHierarchy);
            Object.FindObjectOfType<PopupTestPanel>().OnTestDefaultPopupWithOneButton();
            Assert.True(PopupShown("ID_POPUP_RATE_GAME_MESSAGE"));
            settings.testPanel.OnOpenDebugPanel();
            Start.Frames(5);
            DebugPanel panel = UIManager.instance.debugPanel;
            Assert.True(panel.showing);
            ToggleRow stealth = panel.rowHolder.GetComponentsInChildren<ToggleRow>().Single();
            stealth.ToggleValue();
            Assert.True(Defines.stealthMode);
            stealth.ToggleValue();
            Assert.False(Defines.stealthMode);
            // Rows come in group order: the debug settings' button clears the custom presets.
            panel.rowHolder.GetComponentsInChildren<ButtonRow>().First().ButtonClick();
            Assert.Contains("[Log] Deleting all settings data", Start.Log);

            // Shortcuts of debug builds: C toggles the cutscene state.
            Input.SimulateKeyDown(KeyCode.C);
            Start.Frames(1);
            Input.SimulateKeyUp(KeyCode.C);
            Assert.Equal(GameManager.State.Cutscene, GameManager.GameState);
            Input.SimulateKeyDown(KeyCode.C);
            Start.Frames(1);
            Input.SimulateKeyUp(KeyCode.C);
            Assert.NotEqual(GameManager.State.Cutscene, GameManager.GameState);

            // Back to the settings, replay the intro: its debug panel tunes the story camera.
            panel.OnClose();
            Start.Frames(2);
            settings.tabHolder.OnClick("codex");
            settings.codexPanel.OnPlayIntro();
            Start.Until(IntroShowing);
            StoryDebugPanel storyPanel = Object.FindObjectOfType<StoryDebugPanel>();
            float x = storyPanel.storyCam.xMultiplier;
            storyPanel.OnToggleDebugButtons();
            storyPanel.OnIncreaseXMultipler();
            Assert.Equal(x + 10, Object.FindObjectOfType<StoryManager>().storyCam.xMultiplier);
            Assert.Equal((x + 10).ToString(), storyPanel.xMultiplierLabel.text);
            NoExceptions();
        }

        [Fact]
        public void Debug_panel_in_a_race_tunes_the_camera_and_closing_it_resumes() => Isolated.Run(typeof(SystemTests), nameof(DebugPanelInRace));

        internal static void DebugPanelInRace()
        {
            Defines.DebugMode = true;
            InRace.Start();
            UIManager.instance.hudScreen.ShowDebugPanel();
            Start.Frames(5);
            Assert.Equal(GameManager.State.Paused, GameManager.GameState);
            DebugPanel panel = UIManager.instance.debugPanel;
            FloatRow tracking = panel.rowHolder.GetComponentsInChildren<FloatRow>().Single(r => r.headerLabel.text == "trackingSpeed");
            float speed = Lorviro.IBCamera.current.trackingSpeed;
            tracking.IncreaseValue();
            Assert.Equal(speed + 0.1f, Lorviro.IBCamera.current.trackingSpeed);
            Assert.Equal((speed + 0.1f).ToString(), tracking.valueLabel.text);

            panel.OnClose();
            Start.Frames(2);
            Assert.Equal(GameManager.State.Playing, GameManager.GameState);
            Assert.False(panel.showing);
            NoExceptions();
        }
    }
}
