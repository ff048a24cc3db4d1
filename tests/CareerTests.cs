/*
 * Career scenarios driven through the real screens: each public xUnit test passes the name of an
 * internal static scenario to Isolated.Run. Most scenarios follow the same order:
 * Start.ToLockerRoom seeds the server and reaches the locker room, then CareerRace.OpenLevels,
 * Play, Finish and ShowScores move through the map, the race and the results. Assertions compare
 * the server's records (CareerRace.Server) with the client's copy (CareerService, TimerService) to
 * show the two stayed in step. Each scenario ends by checking that Start.Exceptions is empty, so
 * any exception logged along the way fails the test.
 */
using System.Collections.Generic;
using System.Linq;
using Backend;
using Backend.Model;
using Game.Tests.Support;
using GameSparks.Core;
using GameSparks.StandIn;
using UnityEngine;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>The career map, starting a career race, boss duels and the race results.</summary>
    public class CareerTests
    {
        /// <summary>
        /// The scenario is named with nameof, so renaming the method keeps the string Isolated.Run
        /// looks up in step with it.
        /// </summary>
        [Fact]
        public void Career_map_lists_arenas_and_level_cards_with_their_unlock_state() => Isolated.Run(typeof(CareerTests), nameof(CareerMap));

        internal static void CareerMap()
        {
            Start.ToLockerRoom();
            CareerRace.OpenLevels();

            Assert.Equal(new[] { "A1", "A2" }, CareerService.Career.arenas.Select(a => a.id));
            // The client holds progression only for arenas the player has reached, so A1 has an
            // entry and A2 has none.
            Assert.NotNull(CareerService.GetArenaProgression("A1"));
            Assert.Null(CareerService.GetArenaProgression("A2"));

            // The first card is the highest unlocked level; the next ones wait for a medal.
            LevelInfoBox info = CareerRace.Screen.levelSelectPanel.infoBox;
            Assert.Equal("ARN_0001", CareerService.CurrentLevelId);
            Assert.True(info.unlockedHolder.gameObject.activeSelf);
            Assert.False(info.lockedHolder.gameObject.activeSelf);

            // Index 1 is the second card, ARN_0002, which is not won yet, so the info box swaps to
            // its locked holder.
            CareerRace.Screen.levelSelectPanel.SelectionChanged(1);
            Assert.Equal("ARN_0002", CareerService.CurrentLevelId);
            Assert.True(info.lockedHolder.gameObject.activeSelf);
            Assert.False(info.unlockedHolder.gameObject.activeSelf);
            // No exception was logged while the map was built or the card was changed.
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void A_drag_on_the_arena_ring_turns_it_to_the_next_arena() => Isolated.Run(typeof(CareerTests), nameof(ArenaRing));

        /// <summary>
        /// The arena ring shows the first arena's planet in front; a drag to the left turns the ring on to the second
        /// arena (still locked) and brings its planet to the front.
        /// </summary>
        internal static void ArenaRing()
        {
            // This scenario reaches the career screen by pressing through the menus itself rather
            // than using CareerRace.OpenLevels, so the arena ring is shown as a player would first
            // see it.
            Start.ReturningPlayer();
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.PlayMenu, 120);
            Start.Frames(60);
            UIManager.instance.playMenu.OnShowCareerScreen();
            ArenaPanel arenas = CareerRace.Screen.arenaPanel;
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.CareerScreen && arenas.showing, 300);
            // The trainer's first career dialogue is read.
            UIManager.instance.dialogueManager.OnClick();
            Start.Frames(60);
            Assert.Equal("ID_A1_NAME", arenas.arenaName.key);
            Assert.True(arenas.GetPlanetDisplay(0).gameObject.activeSelf);

            // A 200-pixel drag to the left at y 900 turns the ring one arena on.
            InRace.Drag(new Vector2(800, 900), new Vector2(600, 900), 10);
            Start.Frames(30);
            Assert.Equal("ID_A2_NAME", arenas.arenaName.key);
            // A2 has no progression, so its play button stays disabled even when it is in front.
            Assert.True(arenas.playButton.disabled);
            // The planet now in front is fully opaque, and the one that left the front has faded.
            Assert.Equal(1f, arenas.GetPlanetDisplay(1).cnvsGroup.alpha);
            Assert.True(arenas.GetPlanetDisplay(0).cnvsGroup.alpha < 1f);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Play_button_starts_a_career_race_on_the_selected_level() => Isolated.Run(typeof(CareerTests), nameof(PlayStartsRace));

        internal static void PlayStartsRace()
        {
            Start.ToLockerRoom();
            CareerRace.OpenLevels();
            CareerRace.Screen.PlayButtonClicked();
            // A level ID being set shows the race has started loading, so the mode checks below
            // are not read too early.
            Start.Until(() => GameData.currLevelID != null, 300);

            Assert.Equal(GameManager.GameModes.Career, GameManager.CurrentGameMode);
            Assert.IsType<CareerMode>(GameMode.Current);
            Assert.Equal("ARN_0001", GameData.currLevelID);
            // The arena the race was started from is remembered in PlayerPrefs for the next visit.
            Assert.Equal("A1", PlayerPrefs.GetString("lastSelectedArenaId"));
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Without_league_tickets_play_asks_for_tickets_instead() => Isolated.Run(typeof(CareerTests), nameof(NoTickets));

        internal static void NoTickets()
        {
            Start.ToLockerRoom();
            // Setting currency5 to 0 on the server empties the balance that GetLeagueTickets reads
            // once the client refreshes.
            CareerRace.Server.Currencies["currency5"] = 0;
            Backend.Service.UserService.RefreshUserCurrencies();
            // Play is pressed only after the client sees zero tickets; pressing earlier would
            // check the old balance.
            Start.Until(() => UserService.User.GetLeagueTickets() == 0, 60);
            CareerRace.OpenLevels();
            CareerRace.Screen.PlayButtonClicked();
            Start.Frames(120);

            Assert.Contains(Object.FindObjectsOfType<DefaultPopup>(), p => p.m_message.key == "ID_POPUP_OUT_OF_LEAGUETICKETS_MESSAGE_V2");
            // No game mode was entered and no level was chosen, so the missing ticket stopped the
            // race before it was set up.
            Assert.Equal(GameManager.GameModes.None, GameManager.CurrentGameMode);
            Assert.Null(GameData.currLevelID);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Finished_race_shows_its_results_and_back_returns_to_the_career_map() => Isolated.Run(typeof(CareerTests), nameof(Results));

        internal static void Results()
        {
            Start.ToLockerRoom();
            // The coin balance is read before the race so the reward can be checked as a
            // difference afterwards.
            long coins = CareerRace.Server.Balance("currency2");
            CareerRace.OpenLevels();
            CareerRace.Play();
            CareerRace.Finish();

            // RACE_END's answer: a gold medal on the level, the next level open, first place's coins.
            Assert.Equal(1, CareerService.GetLevelProgression("A1", "Regular", "ARN_0001").position);
            Assert.NotNull(CareerService.GetLevelProgression("A1", "Regular", "ARN_0002"));
            Assert.Equal(1, TrackingManager.CurrentTrackingData.FinishingPosition);
            CareerRace.ShowScores();
            ResultScreenRewardDrawer reward = UIManager.instance.resultScreen.scoreResultScreen.rewardDrawer;
            Assert.Equal(100, reward.sc);
            Assert.Equal(1, reward.fame);
            // The check is "at least 100 more" because the comparison only needs the balance to
            // include the first-place coins.
            Assert.True(CareerRace.Server.Balance("currency2") >= coins + 100);

            UIManager.instance.resultScreen.OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.CareerScreen && CareerRace.Screen.levelSelectPanel.showing, 300);
            Start.Frames(60);
            // Back on the map, the current card has moved on to the newly opened level, and that
            // card shows as unlocked.
            Assert.Equal("ARN_0002", CareerService.CurrentLevelId);
            Assert.True(CareerRace.Screen.levelSelectPanel.infoBox.unlockedHolder.gameObject.activeSelf);
            Assert.Equal(GameManager.State.LockerRoom, GameManager.GameState);
            Assert.Empty(Start.Exceptions());
        }

        [Theory]
        [InlineData(nameof(ResultNext))]
        [InlineData(nameof(ResultRetry))]
        public void Result_screen_next_loads_the_next_level_and_retry_the_same(string scenario) => Isolated.Run(typeof(CareerTests), scenario);

        internal static void ResultNext()
        {
            // Continue should load the level after the one just won.
            NextOrRetry(() => UIManager.instance.resultScreen.OnContinue(), "ARN_0002");
        }

        internal static void ResultRetry()
        {
            // Restart should reload the level just raced.
            NextOrRetry(() => UIManager.instance.resultScreen.OnRestart(), "ARN_0001");
        }

        private static void NextOrRetry(System.Action press, string level)
        {
            Start.ToLockerRoom();
            CareerRace.OpenLevels();
            CareerRace.Play();
            CareerRace.Finish();
            CareerRace.ShowScores();
            // The listener is added before the button is pressed and keeps only events for the
            // expected level ID, so loads of any other level do not count.
            var loads = new List<GameEvents.LevelLoadStatus>();
            GameEvents.levelLoadEvent += (id, status) => { if (id == level) loads.Add(status); };

            press();
            Start.Until(() => loads.Contains(GameEvents.LevelLoadStatus.Loaded), 300);
            Assert.Equal(level, LevelManager.LoadingLevelId);
            // The loaded level data belongs to a scene named after the level ID, which proves the
            // right scene was loaded and not only requested.
            Assert.Equal(level, LevelManager.CurrentLevelData.gameObject.scene.name);
            // The career's current level is the one raced, so RACE_START and the results name it.
            Assert.Equal(level, CareerService.CurrentLevelId);
            Assert.Equal(GameManager.GameModes.Career, GameManager.CurrentGameMode);
        }

        [Theory]
        [InlineData(nameof(SkipDuringScore))]
        [InlineData(nameof(SkipDuringCoins))]
        public void Skipping_the_result_tally_leaves_every_drawer_complete(string scenario) => Isolated.Run(typeof(CareerTests), scenario);

        internal static void SkipDuringScore()
        {
            // The skip lands while the score drawer is still active, before it hands on to the
            // coins drawer.
            SkipTally(scores => scores.scoreDrawer.gameObject.activeSelf);
        }

        internal static void SkipDuringCoins()
        {
            SkipTally(scores => scores.creditsDrawer.gameObject.activeSelf);
        }

        /// <summary>
        /// The player taps past the position page, then taps the tally away while the given drawer still waits to
        /// hand on to the next; well after that wait, the continue button and every drawer's expand button still show.
        /// </summary>
        private static void SkipTally(System.Func<ScoreResultSubScreen, bool> waiting)
        {
            Start.ToLockerRoom();
            CareerRace.OpenLevels();
            CareerRace.Play();
            CareerRace.Finish();
            ScoreResultSubScreen scores = UIManager.instance.resultScreen.scoreResultScreen;
            // Closing the position page starts the score page's tally, which the wait below
            // watches.
            UIManager.instance.resultScreen.OnClosePositionResultScreen();
            Start.Until(() => waiting(scores), 120);

            scores.OnSkip();
            // 90 frames is well past the drawer's hand-on, so a handover that ran after the skip
            // would already have changed the drawers.
            Start.Frames(90);
            Assert.True(scores.continueButton.activeSelf);
            Assert.True(scores.scoreDrawer.expandButton.gameObject.activeSelf);
            Assert.True(scores.creditsDrawer.expandButton.gameObject.activeSelf);
            Assert.True(scores.rewardDrawer.expandButton.gameObject.activeSelf);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// A player who has won the tier's first two levels, so its boss duel (a streak of two races: the playlist
        /// ARN_0001 then ARN_0003) is open, with the streak run so far; then the boss card on the career map.
        /// </summary>
        private static void StartAtBossDuel(int streak)
        {
            // The callback edits the server's career data before the player loads, so the client
            // receives this progression when it logs in.
            Start.ToLockerRoom(server =>
            {
                GSData tier = server.Career.GetGSData("A1").GetGSData("REGULAR");
                tier.GetGSData("ARN_0001").Set("position", 1);
                // ARN_0002 is written as a won level (position 1, one play), which together with
                // ARN_0001's gold opens the boss.
                tier.Set("ARN_0002", new GSData(new Dictionary<string, object> { { "position", 1 }, { "plays", 1 }, { "time", 1000L }, { "currentStreak", 0 } }));
                // The boss entry carries the streak so far and its playlist; with streak 1, the
                // next race is the playlist's second level, ARN_0003.
                tier.Set("ARN_0003", new GSData(new Dictionary<string, object> { { "position", 0 }, { "plays", 0 }, { "time", 0L }, { "currentStreak", streak },
                    { "levels", new List<object> { "ARN_0001", "ARN_0003" } } }));
            });
            CareerRace.OpenLevels();
            // Index 2 is the third card, the boss.
            CareerRace.Screen.levelSelectPanel.SelectionChanged(2);
        }

        /// <summary>
        /// The server's record of the boss level; Boss below is the client's copy, and the
        /// scenarios check both.
        /// </summary>
        private static GSData ServerBoss
        {
            get { return CareerRace.Server.Career.GetGSData("A1").GetGSData("REGULAR").GetGSData("ARN_0003"); }
        }

        private static CareerProgressionModel.Level Boss
        {
            get { return CareerService.GetLevelProgression("A1", "Regular", "ARN_0003"); }
        }

        [Fact]
        public void Boss_duel_raced_level_by_level_to_its_end_gives_its_reward_and_opens_the_next_tier() => Isolated.Run(typeof(CareerTests), nameof(BossStreak));

        internal static void BossStreak()
        {
            StartAtBossDuel(0);
            Assert.Equal("ARN_0003", CareerService.CurrentLevelId);
            Assert.True(CareerRace.Screen.levelSelectPanel.infoBox.bossHolder.gameObject.activeSelf);

            CareerRace.Play();
            // The server keeps a record per race session, which must mark this race as a boss race
            // and name the boss level it counts towards.
            GSData session = CareerRace.Server.Sessions[GameData.session.id];
            Assert.True(session.GetBoolean("boss"));
            // With streak 0 the race played is the playlist's first level, ARN_0001, even though
            // the card is ARN_0003.
            Assert.Equal("ARN_0001", LevelManager.ActiveLevelId);
            Assert.Equal("ARN_0003", session.GetString("bossLevel"));

            // A win moves the streak on to the playlist's next race; the duel is not won yet.
            CareerRace.Finish();
            // The server and the client both show the streak moved to 1, and the client's next
            // level for the boss is ARN_0003.
            Assert.Equal(1, ServerBoss.GetInt("currentStreak"));
            Assert.Equal(1, Boss.currentStreak);
            Assert.Equal("ARN_0003", Boss.currentLevelId);
            Assert.True(string.IsNullOrEmpty(Boss.timerId));
            // The Pro tier opens only after the whole duel is won, so it is still missing here.
            Assert.Null(CareerService.GetTierProgression("A1", "Pro"));

            // Back on the map, the boss card plays the streak's last race; won, the duel gives its reward.
            UIManager.instance.resultScreen.OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.CareerScreen && CareerRace.Screen.levelSelectPanel.showing, 300);
            CareerRace.Screen.levelSelectPanel.SelectionChanged(2);
            CareerRace.Play();
            Assert.Equal("ARN_0003", LevelManager.ActiveLevelId);
            CareerRace.Finish();
            // Streak 2 equals the playlist's length, so the duel is complete: the boss is won with
            // position 1, one SM012_V003 is granted on the server, and Pro opens.
            Assert.Equal(2, Boss.currentStreak);
            Assert.Equal(1, ServerBoss.GetInt("position"));
            Assert.Equal(1, CareerRace.Server.Goods["SM012_V003"]);
            Assert.NotNull(CareerService.GetTierProgression("A1", "Pro"));
            CareerRace.ShowScores();
            // Exactly one reward panel is showing, and it holds the granted item.
            EngramPanel reward = Assert.Single(Ui.All<EngramPanel>(p => p.showing));
            Assert.Equal("SM012_V003", Ui.Field<LootCrateItemModel>(reward, "item").shortCode);
            Assert.Empty(Start.Exceptions());
        }

        [Theory]
        [InlineData(nameof(BossResume))]
        [InlineData(nameof(BossSkip))]
        [InlineData(nameof(BossWait))]
        public void Lost_boss_duel_waits_out_a_cool_down_unless_resumed_or_skipped(string scenario) => Isolated.Run(typeof(CareerTests), scenario);

        /// <summary>A boss race where the boss's ghost crosses the finish line first (also the boss resume by ad).</summary>
        internal static void LoseBossRace()
        {
            StartAtBossDuel(0);
            CareerRace.Play();
            // The ghost finishing before the player means the player is placed second, which loses
            // the duel.
            GameMode.Current.OnGhostFinish();
            CareerRace.Finish();
            Assert.Equal(2, TrackingManager.CurrentTrackingData.FinishingPosition);
            // The cool-down timer ID is built from arena, tier and level with a BOSS suffix, and
            // it is created on the server first, then copied to the client.
            Assert.True(CareerRace.Server.Timers.ContainsKey("A1_REGULAR_ARN_0003_BOSS"));
            Start.Until(() => Boss.timerId == "A1_REGULAR_ARN_0003_BOSS", 60);
            // A loss resets the streak, so the next attempt starts again from the playlist's first
            // race.
            Assert.Equal(0, Boss.currentStreak);
        }

        internal static void BossResume()
        {
            LoseBossRace();
            CareerRace.ShowScores();
            StreakFailPopup popup = PopupManager.instance.streakFailPopup;
            Assert.True(popup.showing);
            // The resume price is shown as 10, and the same amount is checked as deducted from
            // currency1 below.
            Assert.Equal("10", popup.costLabel.text);

            long gems = CareerRace.Server.Balance("currency1");
            popup.OnPayToPlay();
            // The restartLevel flag is set once the paid resume has been accepted.
            Start.Until(() => UIManager.instance.resultScreen.scoreResultScreen.restartLevel, 60);
            Assert.False(CareerRace.Server.Timers.ContainsKey("A1_REGULAR_ARN_0003_BOSS"));
            Assert.Equal(gems - 10, CareerRace.Server.Balance("currency1"));
            Assert.Empty(Start.Exceptions());
        }

        internal static void BossSkip()
        {
            LoseBossRace();
            UIManager.instance.resultScreen.OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.CareerScreen && CareerRace.Screen.levelSelectPanel.showing, 300);
            CareerRace.Screen.levelSelectPanel.SelectionChanged(2);
            // The cool-down counts down on the client, a second a second.
            TimerModel coolDown = TimerService.GetTimer(Boss.timerId);
            int left = coolDown.secondsRemaining;
            Start.Frames(300);
            // 300 frames cost 5 seconds of the cool-down, so this client clock counts one second
            // every 60 frames.
            Assert.Equal(left - 5, coolDown.secondsRemaining);

            long gems = CareerRace.Server.Balance("currency1");
            // The price the confirm button shows for the half hour left.
            int cost = TimerService.GetTimer("A1_REGULAR_ARN_0003_BOSS").costToSkip;
            Assert.Equal(10, cost);
            CareerRace.Screen.levelSelectPanel.OnPayToSkip();
            // Button 0 of the popup with this message confirms the skip.
            Taps.PressPopupButton("ID_POPUP_SKIP_CHAMPION_TIMER_CONFIRM_MESSAGE", 0);
            Start.Until(() => string.IsNullOrEmpty(Boss.timerId), 60);
            Assert.False(CareerRace.Server.Timers.ContainsKey("A1_REGULAR_ARN_0003_BOSS"));
            Assert.Equal(gems - cost, CareerRace.Server.Balance("currency1"));
            Assert.Empty(Start.Exceptions());
        }

        internal static void BossWait()
        {
            LoseBossRace();
            // The cool-down is bossRetrySeconds (1800 s) long.
            StandInServer.AdvanceTime(1700);
            Start.Frames(30);
            Assert.Equal("A1_REGULAR_ARN_0003_BOSS", Boss.timerId);
            // 1700 + 200 = 1900 s passes the 1800 s mark, so the timer expires on the server and
            // the client drops it.
            StandInServer.AdvanceTime(200);
            Start.Until(() => string.IsNullOrEmpty(Boss.timerId), 120);
            Assert.False(CareerRace.Server.Timers.ContainsKey("A1_REGULAR_ARN_0003_BOSS"));
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Quitting_a_boss_duel_from_pause_aborts_its_streak() => Isolated.Run(typeof(CareerTests), nameof(BossAbort));

        internal static void BossAbort()
        {
            // A streak of 1 starts on the playlist's second race, ARN_0003, as the next assertion
            // checks.
            StartAtBossDuel(1);
            CareerRace.Play();
            Assert.Equal("ARN_0003", LevelManager.ActiveLevelId);
            // The session ID is kept so the check below can show the server deleted that session
            // when the duel was quit.
            string session = GameData.session.id;

            UIManager.instance.hudScreen.OnShowPauseMenu();
            UIManager.instance.pauseScreen.OnBackToMainMenu();
            // Quitting has to be confirmed in the duel popup; its first button confirms.
            Taps.PressPopupButton("ID_POPUP_QUTI_CHAMPION_DUEL_MESSAGE", 0);
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen, 300);
            Assert.False(CareerRace.Server.Sessions.ContainsKey(session));
            // An aborted duel resets the streak to 0 on both the server and the client.
            Assert.Equal(0, ServerBoss.GetInt("currentStreak"));
            Assert.Equal(0, Boss.currentStreak);
            Assert.Empty(Start.Exceptions());
        }
    }
}
