using System.Linq;
using Backend;
using Backend.Model;
using GameSparks.Core;
using Game.Tests.Support;
using GameSparks.StandIn;
using UnityEngine.SceneManagement;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>Endless, special events and the league.</summary>
    public class ModesTests
    {
        [Fact]
        public void Endless_run_streams_chunks_continues_by_ad_and_stores_the_result() => Isolated.Run(typeof(ModesTests), nameof(EndlessRun));

        [Fact]
        public void Endless_missions_carry_progress_across_runs_skip_for_coins_and_reward_the_tier() => Isolated.Run(typeof(ModesTests), nameof(EndlessMissions));

        [Fact]
        public void Endless_power_up_and_score_missions_count_what_a_run_tracks() => Isolated.Run(typeof(ModesTests), nameof(EndlessMissionTrackers));

        [Fact]
        public void Events_tile_counts_the_live_events_and_the_events_screen_lists_live_and_upcoming_ones_and_enters_the_live_one() => Isolated.Run(typeof(ModesTests), nameof(EventsBrowse));

        [Fact]
        public void Events_screen_tap_on_the_cards_keeps_the_event_shown() => Isolated.Run(typeof(ModesTests), nameof(EventsTap));

        [Fact]
        public void Endless_mission_and_store_rows_each_show_their_own_item() => Isolated.Run(typeof(ModesTests), nameof(EndlessRows));

        [Fact]
        public void Event_countdown_fails_the_race_at_zero_and_back_from_the_results_the_event_shows_the_stage_reached() => Isolated.Run(typeof(ModesTests), nameof(EventCountdown));

        [Fact]
        public void Event_countdown_race_slower_than_the_best_keeps_the_best() => Isolated.Run(typeof(ModesTests), nameof(EventCountdownBest));

        [Fact]
        public void Event_that_ends_on_a_crash_fails_at_the_first_crash() => Isolated.Run(typeof(ModesTests), nameof(EventCrash));

        [Fact]
        public void Endless_paid_continue_costs_the_first_price_in_gems() => Isolated.Run(typeof(ModesTests), nameof(EndlessPaidContinue));

        [Fact]
        public void Endless_paid_continue_is_disabled_without_the_gems() => Isolated.Run(typeof(ModesTests), nameof(EndlessContinueWithoutGems));

        [Fact]
        public void Chunk_library_sorts_chunks_by_variation_and_chains_exits_and_a_new_player_starts_at_the_tutorial_whose_end_completes_it() => Isolated.Run(typeof(ModesTests), nameof(ChunkSelection));

        [Fact]
        public void Daily_letters_picked_up_in_a_run_complete_the_word_and_pay_its_crate_once() => Isolated.Run(typeof(ModesTests), nameof(DailyLetters));

        [Fact]
        public void A_daily_letter_appears_among_the_letter_pickups_of_an_endless_run_and_is_collected() => Isolated.Run(typeof(ModesTests), nameof(LetterInRun));

        [Fact]
        public void League_hub_shows_the_season_the_division_board_the_rank_and_the_season_timer() => Isolated.Run(typeof(ModesTests), nameof(LeagueHub));

        [Fact]
        public void League_qualification_is_free_for_a_new_player_opens_a_division_instance_and_enters_the_ghost() => Isolated.Run(typeof(ModesTests), nameof(LeagueQualification));

        [Fact]
        public void League_race_against_a_board_opponent_wins_trophies_and_its_results_replace_the_ghost_for_gems() => Isolated.Run(typeof(ModesTests), nameof(LeagueOpponentRace));

        [Fact]
        public void League_requalification_costs_gems_once_the_free_ones_are_used() => Isolated.Run(typeof(ModesTests), nameof(LeaguePaidQualification));

        [Fact]
        public void League_season_end_keeps_the_lower_ranks_in_their_division_with_coins() => Isolated.Run(typeof(ModesTests), nameof(LeagueSeasonEndLowerRank));

        [Fact]
        public void League_season_ending_in_a_race_shows_in_its_results_promotes_the_top_ranks_and_pays_the_reward() => Isolated.Run(typeof(ModesTests), nameof(LeagueSeasonEnd));

        [Fact]
        public void League_next_season_after_the_cool_down_qualifies_afresh_with_a_new_ghost() => Isolated.Run(typeof(ModesTests), nameof(LeagueNextSeason));

        /// <summary>Starts an endless run from the play menu and runs until it is on.</summary>
        private static void StartEndless()
        {
            UIManager.instance.playMenu.OnLoadEndless();
            Start.Until(() => GameMode.Current is EndlessMode && GameMode.Current.State == GameMode.GameModeState.Running, 1200);
        }

        /// <summary>Starts an endless run from the play menu and runs until the chaser catches the idle player.</summary>
        private static ContinueEndlessPopup EndlessUntilCaught()
        {
            StartEndless();
            ContinueEndlessPopup popup = PopupManager.instance.continueEndlessPopup;
            Start.Until(() => popup.showing, 3000);
            return popup;
        }

        /// <summary>Takes the ad continue the popup offers first, then quits the run from the pause menu; waits for the race end.</summary>
        private static void ContinueByAdAndQuit(ContinueEndlessPopup popup)
        {
            int races = EndlessService.EndlessModel.raceCount;
            Taps.Click(Taps.PopupButtons(popup)[0]);
            Start.Until(() => GameMode.Current.State == GameMode.GameModeState.Running && !popup.showing, 60);
            UIManager.HUDScreen.OnShowPauseMenu();
            UIManager.instance.pauseScreen.OnBackToMainMenu();
            Start.Until(() => EndlessService.EndlessModel.raceCount == races + 1, 600);
        }

        /// <summary>
        /// The play menu starts endless; the level builder streams chunks from the start exit; a coin is picked up;
        /// the chaser catches the idle player; the first continue is an ad (no server call); the player quits from the
        /// pause menu and the result reaches EndlessService; the run pays the coins collected, no position coins.
        /// </summary>
        internal static void EndlessRun()
        {
            InRace.EndlessTutorialDone();
            long gems = UserService.User.GetBalance(Currency.Hard);
            long coins = StandInServer.Instance.Player.Balance("currency2");

            StartEndless();
            StandardPickup coin = InRace.Place<StandardPickup>(GameManager.Player.Position);
            GameManager.Player.OnHitPickup(coin, InRace.Hit(coin, coin.transform.position, UnityEngine.Vector3.down));
            Start.Until(() => !coin.Enabled, 60);
            ContinueEndlessPopup popup = PopupManager.instance.continueEndlessPopup;
            Start.Until(() => popup.showing, 3000);
            Assert.True(SceneManager.GetSceneByName("START_A_01").isLoaded);
            Assert.False(SceneManager.GetSceneByName("TUTORIAL_A_01").isLoaded);
            Assert.True(UnityEngine.Object.FindObjectOfType<LevelBuilder>().ChunksLoaded >= 2);
            Assert.Equal(GameManager.State.Paused, GameManager.GameState);

            Assert.Equal(2, Taps.PopupButtons(popup).Count);
            ContinueByAdAndQuit(popup);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Continues);
            Assert.Equal(gems, UserService.User.GetBalance(Currency.Hard));
            Assert.Equal(StandInServer.Instance.Player.EndlessHighScore, EndlessService.EndlessModel.highScore);
            Assert.Equal(1, StandInServer.Instance.Player.EndlessRaceCount);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.CoinPickups);
            Assert.Equal(coins + 1, StandInServer.Instance.Player.Balance("currency2"));
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Sets the player's gems on the server and tells the client, as a balance change does.</summary>
        private static void SetGems(long gems)
        {
            PlayerState server = StandInServer.Instance.Player;
            server.Currencies["currency1"] = gems;
            GSData data = server.BalanceData("currency1", 0, 0);
            data.Set("reason", PlayerState.UpdateReason("currency1"));
            StandInServer.PushScriptMessage("MSG_USERUPDATE", data);
            Start.Until(() => UserService.User.GetBalance(Currency.Hard) == gems, 60);
        }

        /// <summary>Endless continue: the paid button of the first continue costs the first price of the settings (5 gems).</summary>
        internal static void EndlessPaidContinue()
        {
            InRace.EndlessTutorialDone();
            long gems = StandInServer.Instance.Player.Balance("currency1");
            ContinueEndlessPopup popup = EndlessUntilCaught();
            Taps.Click(Taps.PopupButtons(popup)[1]);
            Start.Until(() => StandInServer.Instance.Player.Balance("currency1") == gems - 5, 60);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Continues);
            Assert.Equal(GameMode.GameModeState.Running, GameMode.Current.State);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Endless continue without the gems: the paid button is disabled, a tap does nothing, the ad still works.</summary>
        internal static void EndlessContinueWithoutGems()
        {
            InRace.EndlessTutorialDone();
            SetGems(4);
            ContinueEndlessPopup popup = EndlessUntilCaught();
            Taps.Click(Taps.PopupButtons(popup)[1]);
            Start.Frames(30);
            Assert.True(popup.showing);
            Assert.Equal(0, TrackingManager.CurrentTrackingData.Continues);
            Assert.Equal(4, StandInServer.Instance.Player.Balance("currency1"));
            Taps.Click(Taps.PopupButtons(popup)[0]);
            Start.Until(() => TrackingManager.CurrentTrackingData.Continues == 1, 60);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// Chunk selection: checkpoint (CH), bonus (RE, FL) and landing (LA) chunks are kept apart from the
        /// regular ones, a transition chains exits to the asked one, an unknown entrance throws; a player who has
        /// not done the endless tutorial starts the run at the tutorial chunk, whose end marks the tutorial done.
        /// </summary>
        internal static void ChunkSelection()
        {
            Start.ToLockerRoom();
            var library = UnityEngine.ScriptableObject.CreateInstance<Lorviro.Procedural.ChunkLibrary>();
            foreach (string name in new[] { "START_A_01", "A_B_01", "B_A_01", "A_A_CH01", "B_B_RE01", "A_A_FL01", "A_A_LA01" })
            {
                string[] parts = name.Split('_');
                library.serializedList.Add(new Lorviro.Procedural.ChunkLibrary.Chunk(parts[0], parts[1], parts[2]));
            }
            library.Generate();
            library.Generate();
            Assert.Single(library.GetChunks("A"));
            Assert.Equal("A_B_01", library.GetChunk("A").filename);
            Assert.Equal("A_A_CH01", library.GetCheckpointChunk("A").filename);
            Assert.Equal("A_A_FL01", library.GetBonusChunk("A").filename);
            Assert.Equal("B_B_RE01", library.GetBonusChunk("B").filename);
            Assert.Equal("A_A_LA01", library.GetLandingChunk("A").filename);
            var chain = library.GetTransitionChunks("START", "B", 2);
            Assert.Equal(new[] { "START_A_01", "A_B_01" }, System.Array.ConvertAll(chain, c => c.filename));
            Assert.Throws<System.NullReferenceException>(() => library.GetChunk("C"));
            Assert.Throws<System.Exception>(() => library.GetChunks("A", "C"));

            StartEndless();
            Assert.True(SceneManager.GetSceneByName("TUTORIAL_A_01").isLoaded);
            Assert.False(SceneManager.GetSceneByName("START_A_01").isLoaded);

            // The run reaches the trigger at the tutorial chunk's end: the tutorial is done, on the server too.
            var end = SceneManager.GetSceneByName("TUTORIAL_A_01").GetRootGameObjects()[0].GetComponentInChildren<CollisionScriptingTrigger>();
            Assert.False(UserService.User.tutorialModel.endlessTutorial);
            GameManager.Player.OnHitScriptingTrigger(end, InRace.Hit(end, end.transform.position, UnityEngine.Vector3.down));
            Assert.True(UserService.User.tutorialModel.endlessTutorial);
            Start.Until(() => StandInServer.Instance.Player.Flag("endlessTutorial"), 30);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// Daily letters: each letter picked up in a run is stored by the server; the fifth completes the day's
        /// word and pays its loot crate; a letter after that changes nothing.
        /// </summary>
        internal static void DailyLetters()
        {
            InRace.EndlessTutorialDone();
            PlayerState server = StandInServer.Instance.Player;
            var letters = MissionService.DailyLettersModel;
            int crates = server.Crates.Count;
            StartEndless();
            for (int i = 1; i <= 5; i++)
            {
                // What a letter pickup reports when the ball collects it (the stand-in world has no colliders).
                TrackingManager.Track(TrackingManager.Type.LetterPickups);
                int count = i;
                Start.Until(() => server.LetterCount == count, 60);
            }
            Start.Until(() => letters.completed, 60);
            Assert.Equal(crates + 1, server.Crates.Count);
            TrackingManager.Track(TrackingManager.Type.LetterPickups);
            Start.Frames(30);
            Assert.Equal(5, server.LetterCount);
            Assert.Equal(5, letters.currentLetter);
            Assert.Equal(crates + 1, server.Crates.Count);
            Assert.Equal(6, TrackingManager.CurrentTrackingData.LetterPickups);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// A player past the letters' unlock level (3): the endless settings put the day's letter in about one in five
        /// letter pickups, so one of the first six shows it; the player collects it and the server stores it.
        /// </summary>
        internal static void LetterInRun()
        {
            PlayerState server = StandInServer.Instance.Player;
            Start.ToLockerRoom(p =>
            {
                p.Level = 3;
                p.Xp = p.LevelLimit(3);
                p.Flags["endlessTutorial"] = true;
            });
            StartEndless();
            MIMPlayer player = GameManager.Player;
            LetterPickup[] pickups = Enumerable.Range(0, 6).Select(i => InRace.Place<LetterPickup>(player.Position + UnityEngine.Vector3.up)).ToArray();
            LetterPickup letter = Assert.Single(pickups, p => p.Enabled);
            Assert.True(letter.letterPickup.activeSelf);
            player.OnHitPickup(letter, InRace.Hit(letter, letter.transform.position, UnityEngine.Vector3.down));
            Start.Until(() => server.LetterCount == 1, 60);
            Assert.False(letter.letterPickup.activeSelf);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>A player past the endless and its missions' tutorials opens the endless missions from the top bar; their rows.</summary>
        private static EndlessMissionRow[] OpenEndlessMissions()
        {
            InRace.EndlessTutorialDone();
            UserService.User.tutorialModel.SetFlag("endlessMissionsTutorialViewed_v2", true);
            UserService.User.tutorialModel.SetFlag("dailyLettersTutorialViewed_v2", true);
            UIManager.instance.topBarScreen.endlessStatsHolder.OnShowEndlessMissions();
            return UIManager.instance.endlessMissionsPanel.missionsHolder.rows;
        }

        /// <summary>
        /// The top bar opens the endless missions; a mission is skipped for its coins; the "continue twice in
        /// endless" mission counts the first run's continue at the race end; the player goes back to the menu
        /// through the result screen and plays again: the second run's continue completes the mission; skipping
        /// the last one completes the tier, which grants its loot crate and brings the next tier.
        /// </summary>
        internal static void EndlessMissions()
        {
            EndlessMissionRow[] rows = OpenEndlessMissions();
            PlayerState server = StandInServer.Instance.Player;
            var missions = MissionService.MissionModel;
            Assert.Equal("TIER_1", missions.id);
            long coins = UserService.User.GetBalance(Currency.Soft);
            SkipMission(rows[2]);
            Start.Until(() => missions.GetMission("TIER_1_3").completed, 60);
            Assert.Equal(coins - 300, server.Balance("currency2"));
            Assert.Equal(1, missions.CompletedMissionCount);

            GSData continues = server.MissionTier.GetGSData("missions").GetGSData("TIER_1_1");
            ContinueByAdAndQuit(EndlessUntilCaught());
            CareerRace.UntilResults();
            CareerRace.ShowScores().OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen && GameManager.GameState == GameManager.State.LockerRoom, 600);
            Assert.Equal(1, continues.GetInt("count"));
            Assert.Equal(1, missions.GetMission("TIER_1_1").count);
            Assert.Equal(0, missions.GetMission("TIER_1_1").increment);
            Assert.False(missions.GetMission("TIER_1_1").completed);

            ContinueByAdAndQuit(EndlessUntilCaught());
            Start.Until(() => continues.GetBoolean("completed") == true, 60);
            Assert.Equal(2, continues.GetInt("count"));
            Assert.True(missions.GetMission("TIER_1_1").completed);
            Assert.Equal(2, missions.CompletedMissionCount);

            int crates = server.Crates.Count;
            SkipMission(rows[1]);
            Start.Until(() => missions.id == "TIER_2", 60);
            Assert.Equal(crates + 1, server.Crates.Count);
            Assert.Equal(0, missions.CompletedMissionCount);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// The first tier's other two missions skipped, three power-ups picked up in a run complete its power-up
        /// mission and with it the tier; the next tier's score mission counts the run's score on.
        /// </summary>
        internal static void EndlessMissionTrackers()
        {
            EndlessMissionRow[] rows = OpenEndlessMissions();
            PlayerState server = StandInServer.Instance.Player;
            var missions = MissionService.MissionModel;
            SkipMission(rows[0]);
            Start.Until(() => missions.CompletedMissionCount == 1, 60);
            SkipMission(rows[1]);
            Start.Until(() => missions.CompletedMissionCount == 2, 60);

            StartEndless();
            for (int i = 0; i < 3; i++)
            {
                // What a shield pickup reports when the ball collects it (the stand-in world has no colliders).
                TrackingManager.Track(TrackingManager.Type.ShieldPickups);
            }
            Start.Until(() => missions.id == "TIER_2", 60);
            // What the player's climb reports as the run's score.
            TrackingManager.Track(TrackingManager.Type.Score, 5000);
            Start.Until(() => server.MissionTier.GetGSData("missions").GetGSData("TIER_2_1").GetBoolean("completed") == true, 60);
            Assert.True(missions.GetMission("TIER_2_1").completed);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// A countdown event's race time is the time left: after a race that ended with 59 s left, a slower
        /// finish leaves that best on the server and on the events screen.
        /// </summary>
        internal static void EventCountdownBest()
        {
            const long best = 59000;
            string eventId = "5e0000000000000000000e01";
            Start.ToLockerRoom(player => player.EventProgress[eventId] = new GSData(new System.Collections.Generic.Dictionary<string, object>
            {
                { "count", 1 }, { "tries", 1 }, { "stage", 0 }, { "bestTime", best },
            }));
            PlayLiveEvent();
            Start.Frames(300);
            CareerRace.Finish();
            Assert.InRange(TrackingManager.CurrentTrackingData.FinishTime, 1, best - 1);
            ResultScreen results = CareerRace.ShowScores();
            results.OnBackToMenu();
            results.OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.EventsScreen && EventsService.MetaDataLoaded, 600);
            Assert.Equal(best, StandInServer.Instance.Player.EventProgress[eventId].GetLong("bestTime"));
            Assert.Equal(best, EventsService.Progression.GetProgressData(eventId).value);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// Each endless mission row shows its mission of the tier; each row of the loading screen's store
        /// its power-up's amount (2 shields, 1 super kick, no multiplier) and price.
        /// </summary>
        internal static void EndlessRows()
        {
            EndlessMissionRow[] rows = OpenEndlessMissions();
            Assert.Equal(new[] { "ID_EM_TIER_1_1", "ID_EM_TIER_1_2", "ID_EM_TIER_1_3" }, rows.Select(r => r.label.key));
            Assert.Equal(new[] { 2, 50, 3 }, rows.Select(r => r.progressBar.Target));
            UIManager.instance.endlessMissionsPanel.OnClose();

            UIManager.instance.playMenu.OnLoadEndless();
            LSPowerUpStoreHolder store = UIManager.instance.levelLoadingScreen.powerUpStoreHolder;
            Start.Until(() => store.showing, 900);
            LSPowerUpStoreItem[] items = { store.shieldItem, store.superKickItem, store.doubleScoreItem };
            Assert.Equal(new[] { "2", "1", "0" }, items.Select(i => i.amountLabel.text));
            Assert.Equal(new[] { "150", "200", "250" }, items.Select(i => i.buyButton.m_label.text));
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Opens the events screen from the play menu and waits for the event list.</summary>
        private static EventsScreen OpenEvents()
        {
            UserService.User.tutorialModel.SetFlag("eventsTutorialViewed_v2", true);
            UIManager.instance.playMenu.OnShowEventsScreen();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.EventsScreen && EventsService.MetaDataLoaded, 300);
            return UIManager.instance.eventsScreen;
        }

        /// <summary>Swipes the card carousel to an event and waits until it is selected.</summary>
        private static void SelectEvent(EventsScreen screen, int index)
        {
            screen.cardHolder.SetSelectedIndex(index);
            Start.Until(() => EventsService.CurrentEventId == EventsService.MetaData.events[index].id, 120);
        }

        /// <summary>
        /// The play menu's events tile counts the live events; the play menu opens the events screen, which lists
        /// the live event (coin fee, level requirement met, two reward stages) and an upcoming one (gem fee, level 5
        /// required) that stays locked; playing the live event pays its fee and starts its race.
        /// </summary>
        internal static void EventsBrowse()
        {
            Start.ReturningPlayer();
            // The play menu's events tile asks for the events' info and shows the live event count.
            Assert.Equal(-1, EventsService.MetaData.activeEventCount);
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            EventsPod tile = UIManager.instance.playMenu.eventsButton.GetComponent<EventsPod>();
            Start.Until(() => EventsService.MetaData.activeEventCount == 1 && tile.eventCountLabel.gameObject.activeSelf, 120);
            EventsScreen screen = OpenEvents();
            var events = EventsService.MetaData.events;
            Assert.Equal(2, events.Count);
            Assert.True(events[0].active);
            Assert.Equal(Currency.Soft, events[0].entryFees[0].type);
            Assert.Equal(100, events[0].entryFees[0].amount);
            Assert.Equal(EventsMetaDataModel.RequirementBase.RequirementState.ReqMet, events[0].requirements[0].requirementState);
            Assert.Equal(2, events[0].progressionRewards.tiers.Count);
            Assert.Equal(10, EventsService.Progression.GetProgressData(events[0].id).numTries);
            Assert.False(events[1].active);
            Assert.False(events[1].ended);
            Assert.Equal(Currency.Hard, events[1].entryFees[0].type);
            Assert.Equal(EventsMetaDataModel.RequirementBase.RequirementState.ReqNotMet, events[1].requirements[0].requirementState);

            SelectEvent(screen, 1);
            long gems = StandInServer.Instance.Player.Balance("currency1");
            screen.OnPlayButtonClicked();
            Start.Frames(120);
            Assert.False(GameMode.Current is EventsMode);

            SelectEvent(screen, 0);
            long coins = StandInServer.Instance.Player.Balance("currency2");
            screen.OnPlayButtonClicked();
            Start.Until(() => GameMode.Current is EventsMode && GameMode.Current.State == GameMode.GameModeState.Running, 1500);
            Assert.True(SceneManager.GetSceneByName("ARN_0002").isLoaded);
            Assert.Equal(coins - 100, StandInServer.Instance.Player.Balance("currency2"));
            Assert.Equal(gems, StandInServer.Instance.Player.Balance("currency1"));
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>A tap on the event cards, without a drag, leaves the carousel on the event it shows.</summary>
        internal static void EventsTap()
        {
            Start.ReturningPlayer();
            EventsScreen screen = OpenEvents();
            Assert.Equal(EventsService.MetaData.events[0].id, EventsService.CurrentEventId);
            // The player taps the middle of the cards: finger down and up at the same point.
            InRace.Tap(screen.cardHolder.transform.position);
            Start.Frames(30);
            Assert.Equal(EventsService.MetaData.events[0].id, EventsService.CurrentEventId);
            Assert.Equal(0f, screen.cardHolder.fullPercentage);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Enters the live event from the events screen and runs until its race is on.</summary>
        private static EventsMode PlayLiveEvent()
        {
            EventsScreen screen = OpenEvents();
            SelectEvent(screen, 0);
            screen.OnPlayButtonClicked();
            Start.Until(() => GameMode.Current is EventsMode && GameMode.Current.State == GameMode.GameModeState.Running, 1500);
            return (EventsMode)GameMode.Current;
        }

        /// <summary>
        /// The live event's countdown modifier turns the race clock into a 60 s countdown; the idle player runs
        /// out of time and the race fails with "TIME"; the race still counts: the server reaches the first stage,
        /// pays its coins and tells the client, which reports the stage. The event's time runs out during the race:
        /// the result screen's back shows the events result screen once, then the events screen shows the ended
        /// event with its second stage in progress.
        /// </summary>
        internal static void EventCountdown()
        {
            Start.ToLockerRoom();
            PlayerState server = StandInServer.Instance.Player;
            EventsMode mode = PlayLiveEvent();
            string eventId = EventsService.CurrentEventId;
            Assert.Equal(GameMode.TimerMode.Countdown, mode.GameModeTimer);
            Start.Frames(600);
            Assert.InRange(mode.LevelTimerMilliseconds, 40000, 51000);
            long coins = server.Balance("currency2");
            StandInServer.AdvanceTime(604800);

            Start.Until(() => mode.State == GameMode.GameModeState.Failed, 60 * 60);
            Assert.Equal("TIME", mode.FailId);
            Assert.Equal(0, TrackingManager.CurrentTrackingData.FinishingPosition);
            Start.Until(() => server.EventProgress[eventId].GetInt("count") == 1, 600);
            Assert.Equal(0, server.EventProgress[eventId].GetInt("stage"));
            Start.Until(() => Start.Log.Exists(l => l.Contains("event_stage_increased")), 60);
            Assert.True(server.Balance("currency2") >= coins + 200);
            Assert.True(EventsService.MetaData.GetEventById(eventId).ended);

            CareerRace.UntilResults();
            ResultScreen results = CareerRace.ShowScores();
            results.OnBackToMenu();
            Assert.True(results.eventsResultScreen.showing);
            Assert.True(results.eventsResultScreen.buttonHolder.activeSelf);
            results.OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.EventsScreen && EventsService.MetaDataLoaded, 600);
            EventsInfoPanel info = UIManager.instance.eventsScreen.infoPanel;
            Assert.Equal("ID_EVENTS_EOR_EVENT_HAS_ENDED_HEADER", info.timerHeader.key);
            // The second stage is in progress: one race of its three.
            Assert.Equal(new object[] { 1, 3 }, info.progressBar.label.parameters);
            Assert.Equal(2, info.progressionInfoLabel.parameters[0]);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Event modifier: the live event ends on a crash, so the first crash fails its race.</summary>
        internal static void EventCrash()
        {
            Start.ToLockerRoom();
            EventsMode mode = PlayLiveEvent();
            Start.Frames(60);
            // What the character reports when it crashes into an obstacle (the stand-in world has no colliders).
            TrackingManager.Track(TrackingManager.Type.Crashes);
            Assert.Equal(GameMode.GameModeState.Failed, mode.State);
            Assert.Equal("CRASH", mode.FailId);
            Assert.InRange(mode.LevelTimerMilliseconds, 55000, 59500);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>The server state a qualification race leaves: an instance of this season in the new player's division (the bottom one, 2), with trophies and the entered ghost (a minute).</summary>
        private static void Qualified(int trophies)
        {
            GSData league = StandInServer.Instance.Player.League;
            league.Set("isNewPlayer", false);
            league.Set("instanceId", "INSTANCE_1");
            league.Set("qualifications", 0);
            league.Set("trophies", trophies);
            league.Set("ghostId", "GHOST_1");
            league.Set("ghostTime", 60000);
        }

        /// <summary>Opens the league from the play menu and waits until the screen has picked its state.</summary>
        private static TournamentScreen OpenLeague(TournamentScreen.TournamentState expected)
        {
            UserService.User.tutorialModel.SetFlag("leagueTutorialViewed_v2", true);
            UIManager.instance.playMenu.OnShowLeagueScreen();
            TournamentScreen screen = UIManager.instance.tournamentScreen;
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.TournamentScreen && screen.state == expected, 300);
            return screen;
        }

        /// <summary>The board rows the league list shows, top first.</summary>
        private static SOLRALIORow[] BoardRows(TournamentScreen screen)
        {
            return screen.boardScreen.listView.adapterParams.content.GetComponentsInChildren<SOLRALIORow>(true);
        }

        /// <summary>Races the top row of the league board until the race runs.</summary>
        private static void RaceTopOfBoard(TournamentScreen screen)
        {
            BoardRows(screen)[0].OnRace();
            Start.Until(() => GameMode.Current is LeagueMode && GameManager.GameState == GameManager.State.Playing, 1500);
            Start.Frames(60);
        }

        /// <summary>The league results after the finish: past the positions (and after a board race, the scores) until the drawers are done.</summary>
        private static TournamentResultScreen LeagueResults()
        {
            CareerRace.Finish();
            ResultScreen results = CareerRace.ShowScores();
            if (!TournamentService.IsQualifying)
            {
                results.OnBackToMenu();
            }
            TournamentResultScreen league = results.tournamentResultScreen;
            Start.Until(() => league.showing && league.buttonHolder.activeSelf, 600);
            return league;
        }

        /// <summary>The result screen's back button, until the league screen shows the state.</summary>
        private static void BackToLeague(TournamentScreen screen, TournamentScreen.TournamentState expected)
        {
            UIManager.instance.resultScreen.OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.TournamentScreen && screen.state == expected, 600);
        }

        /// <summary>
        /// A qualified player opens the league: the screen shows the board of the division instance (the
        /// player among the bots), the player's rank, the season with its level and the season timer.
        /// </summary>
        internal static void LeagueHub()
        {
            Start.ToLockerRoom();
            Qualified(4);
            TournamentScreen screen = OpenLeague(TournamentScreen.TournamentState.InSeason);
            var league = TournamentService;
            Assert.True(screen.boardScreen.showing);
            Assert.Equal(1, league.season.id);
            Assert.True(league.season.isActive);
            Assert.Equal("ARN_0001", league.CurrLevelId());
            Assert.Equal(2, league.CurrentDivisionIdx);
            Assert.Equal(2, league.divisions.GetDivision(2).tiers.Length);
            Assert.Equal(5, league.progression.boardPlayers.Length);
            Assert.Contains(league.progression.boardPlayers, p => p.isUser && p.trophies == 4);
            Assert.Equal(3, league.CurrentRanking);
            Assert.Equal(5, BoardRows(screen).Length);
            TimerModel season = TimerService.GetTimer("leagueSeason", false);
            Assert.True(season.active);
            Assert.InRange(season.secondsRemaining, 1209600 - 60, 1209600);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// A new player's league shows the qualification; its free entry starts the qualification race on
        /// the season's level; finishing it qualifies: the server opens a division instance and the client's
        /// progression follows from the race end; the league results show the first qualification and enter the
        /// run's uploaded ghost for free; back, the league shows the board.
        /// </summary>
        internal static void LeagueQualification()
        {
            Start.ToLockerRoom();
            PlayerState server = StandInServer.Instance.Player;
            TournamentScreen screen = OpenLeague(TournamentScreen.TournamentState.NeverStarted);
            Assert.True(screen.qualificationScreen.showing);
            long tickets = server.Balance("currency5");
            long gems = server.Balance("currency1");

            screen.bottomBar.OnMainButtonClicked();
            Start.Until(() => GameMode.Current is LeagueMode && GameManager.GameState == GameManager.State.Playing, 1500);
            Assert.True(TournamentService.IsQualifying);
            Assert.True(SceneManager.GetSceneByName("ARN_0001").isLoaded);
            Start.Frames(60);
            TournamentResultScreen results = LeagueResults();
            Assert.Equal(server.League.GetString("instanceId"), TournamentService.progression.instanceID);
            Assert.Equal(0, TournamentService.progression.qualificationsLeft);
            Assert.True(results.qualificationDrawer.showing);
            Assert.Equal("ID_SOLRALIO_EOR_FIRST_QUALIFICATION_DESCRIPTION", results.qualificationDrawer.description.key);
            Assert.Single(server.Ghosts);
            Assert.Equal(server.Ghosts[0].GetGSData("_id").GetString("$oid"), server.League.GetString("ghostId"));
            Assert.Equal(tickets, server.Balance("currency5"));
            Assert.Equal(gems, server.Balance("currency1"));

            BackToLeague(screen, TournamentScreen.TournamentState.InSeason);
            Assert.Equal(server.Ghosts[0].GetLong("finishTime"), TournamentService.progression.ghostTime);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// League race: the top row of the board is raced; the race takes a league ticket; beating the
        /// opponent adds the win trophies, records the race in the history and marks the opponent defeated; the
        /// league results show the win and the new trophy count, and the run beat the entered ghost: replacing
        /// it costs the replace price in gems and enters the run's ghost.
        /// </summary>
        internal static void LeagueOpponentRace()
        {
            Start.ToLockerRoom();
            Qualified(4);
            PlayerState server = StandInServer.Instance.Player;
            TournamentScreen screen = OpenLeague(TournamentScreen.TournamentState.InSeason);
            TournamentProgressionModel.TournamentBoardPlayer top = TournamentService.progression.boardPlayers[0];
            Assert.False(top.isUser);
            long tickets = server.Balance("currency5");

            RaceTopOfBoard(screen);
            Assert.False(TournamentService.IsQualifying);
            Assert.Equal(top.playerId, TournamentService.CurrentOpponentId);
            Assert.Equal(tickets - 1, server.Balance("currency5"));
            TournamentResultScreen results = LeagueResults();
            Assert.Equal(7, TournamentService.progression.trophies);
            Assert.Contains(top.playerId, TournamentService.progression.defeatedPlayerIds);
            Assert.True(TournamentService.progression.history.Exists(h => h.opponentId == top.playerId && h.won && h.trophiesWon == 3));
            Assert.Equal("ID_SOLRALIO_WON", results.raceDrawer.wonLostLabel.key);
            Assert.Equal("7", results.seasonRewardDrawer.tropiesLabel.text);

            SOLRALIOGhoztsDrawer ghosts = results.ghostDrawer;
            Assert.Equal("ID_SOLRALIO_EOR_BETTER_GHOZT_HEADER", ghosts.subHeader.key);
            Start.Until(() => server.Ghosts.Count == 1, 600);
            long gems = server.Balance("currency1");
            ghosts.OnReplaceGhozt();
            Confirm();
            Start.Until(() => !ghosts.replaceGhostButton.gameObject.activeSelf, 120);
            Assert.Equal(gems - 5, server.Balance("currency1"));
            Assert.Equal(server.Ghosts[0].GetGSData("_id").GetString("$oid"), server.League.GetString("ghostId"));
            Assert.True(results.buttonHolder.activeSelf);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>A player who missed the last season and has used the free qualification race of this one.</summary>
        private static TournamentScreen RequalifyScreen()
        {
            GSData league = StandInServer.Instance.Player.League;
            league.Set("isNewPlayer", false);
            league.Set("missedSeasons", 1);
            league.Set("qualifications", 0);
            return OpenLeague(TournamentScreen.TournamentState.QualifyForNextSeason);
        }

        /// <summary>Qualification: with no free ones left, the qualify button buys one for the requalify price and starts its race.</summary>
        internal static void LeaguePaidQualification()
        {
            Start.ToLockerRoom();
            PlayerState server = StandInServer.Instance.Player;
            TournamentScreen screen = RequalifyScreen();
            long gems = server.Balance("currency1");
            screen.bottomBar.OnMainButtonClicked();
            Start.Until(() => GameMode.Current is LeagueMode && GameManager.GameState == GameManager.State.Playing, 1500);
            Assert.Equal(gems - 10, server.Balance("currency1"));
            Assert.Equal(1, server.League.GetInt("qualifications"));
            Assert.True(TournamentService.IsQualifying);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// The top of the board buys a tier advancement from the trophy rewards popup (gems, pushed back as
        /// MSG_LEAGUE); the season rewards table opens on the player's division, its top tier labelled an advance to
        /// division 1; the division bonuses table opens; the season ends during a board race: the race wins no
        /// trophies, the league results say the season ended, and back, the league waits for the next season with the
        /// cool-down's countdown shown, the player promoted from division 2 to 1 with the division's top-tier reward.
        /// </summary>
        internal static void LeagueSeasonEnd()
        {
            Start.ToLockerRoom();
            Qualified(40);
            PlayerState server = StandInServer.Instance.Player;
            TournamentScreen screen = OpenLeague(TournamentScreen.TournamentState.InSeason);
            Assert.Equal(0, TournamentService.CurrentRanking);

            long gems = server.Balance("currency1");
            screen.OnShowTrophyRewards();
            screen.trophyRewardPopup.OnBuyNewTier();
            Start.Until(() => TournamentService.progression.advancementTier == 1, 120);
            Assert.Equal(gems - 15, server.Balance("currency1"));
            Assert.True(screen.trophyRewaredPopup.showing);

            screen.OnShowSeasonRewards();
            Assert.True(screen.seasonRewardsPopup.showing);
            SOLRALIOSeasonRewardRow top = screen.seasonRewardsPopup.adapterParams.content.GetComponentsInChildren<SOLRALIOSeasonRewardRow>(true)[0];
            Assert.Equal("ID_SOLRALIO_SR_ADVANCE", top.divisionPromotionLabel.key);
            Assert.Equal("ID_SOLRALIO_DIVISION_1_LC", top.divisionPromotionLabel.parameters[0]);
            screen.seasonRewardsPopup.OnClose();
            screen.OnShowDivisionBonuses();
            Assert.True(screen.bonusPopup.showing);
            screen.bonusPopup.OnClose();

            int crates = server.Crates.Count;
            gems = server.Balance("currency1");
            RaceTopOfBoard(screen);
            StandInServer.AdvanceTime(1209600);
            TournamentResultScreen results = LeagueResults();
            Assert.Equal(Backend.Service.TournamentService.TournamentState.InCoolDown, TournamentService.tournamentState);
            Assert.Equal(40, TournamentService.progression.trophies);
            Assert.True(results.seasonRewardDrawer.seasonEndedLabel.activeSelf);
            Assert.Equal("40", results.seasonRewardDrawer.tropiesLabel.text);
            Assert.False(results.ghostDrawer.showing);

            BackToLeague(screen, TournamentScreen.TournamentState.WaitingForQualification);
            Assert.Equal(1, TournamentService.progression.division);
            Assert.Equal(2, TournamentService.progression.previousDivision);
            Assert.Equal(crates + 1, server.Crates.Count);
            Assert.Equal(gems + 20, server.Balance("currency1"));
            TournamentPrepareForNextSeasonScreen wait = screen.prepareForNextSeasonScreen;
            Assert.True(wait.showing);
            Assert.True(wait.timer.gameObject.activeSelf);
            Assert.False(wait.spinner.activeSelf);
            Assert.Equal("leagueCooldown", wait.timer.timerID);
            Assert.InRange(TimerService.GetTimer("leagueCooldown", false).secondsRemaining, 86400 - 60, 86400);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Promotion: the last of the board stays in its division (2) at the season end and gets the lower tier's coins.</summary>
        internal static void LeagueSeasonEndLowerRank()
        {
            Start.ToLockerRoom();
            Qualified(0);
            PlayerState server = StandInServer.Instance.Player;
            TournamentScreen screen = OpenLeague(TournamentScreen.TournamentState.InSeason);
            Assert.Equal(4, TournamentService.CurrentRanking);
            long coins = server.Balance("currency2");
            int crates = server.Crates.Count;
            StandInServer.AdvanceTime(1209600);
            screen.OnRefreshProgressData();
            Start.Until(() => screen.state == TournamentScreen.TournamentState.WaitingForQualification, 300);
            Assert.Equal(2, TournamentService.progression.division);
            Assert.Equal(4, TournamentService.progression.previousRank);
            Assert.Equal(coins + 500, server.Balance("currency2"));
            Assert.Equal(crates, server.Crates.Count);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// The top of the board waits out the cool-down after the season; the next season starts: the
        /// league offers the qualification for division 1, reached by an advance; its race is the season's first
        /// qualification, not compared with last season's ghost, and the run's ghost is entered.
        /// </summary>
        internal static void LeagueNextSeason()
        {
            Start.ToLockerRoom();
            Qualified(40);
            PlayerState server = StandInServer.Instance.Player;
            StandInServer.AdvanceTime(1209600);
            TournamentScreen screen = OpenLeague(TournamentScreen.TournamentState.WaitingForQualification);
            StandInServer.AdvanceTime(86400);
            Start.Until(() => screen.state == TournamentScreen.TournamentState.QualifyForNextSeason, 300);
            Assert.Equal(2, TournamentService.season.id);
            Assert.Equal("ID_SOLRALIO_QUALIFY_ADVANCE_HEADER", screen.qualificationScreen.infoBox.header.key);

            screen.bottomBar.OnMainButtonClicked();
            Start.Until(() => GameMode.Current is LeagueMode && GameManager.GameState == GameManager.State.Playing, 1500);
            Start.Frames(60);
            TournamentResultScreen results = LeagueResults();
            Assert.Equal("ID_SOLRALIO_EOR_FIRST_QUALIFICATION_DESCRIPTION", results.qualificationDrawer.description.key);
            Start.Until(() => server.Ghosts.Count == 1 && server.League.GetString("ghostId") == server.Ghosts[0].GetGSData("_id").GetString("$oid"), 600);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Skips the row's mission and confirms the price in the popup.</summary>
        private static void SkipMission(EndlessMissionRow row)
        {
            row.OnSkipMission();
            Confirm();
        }

        /// <summary>The first button of the popup that shows (the price confirmed).</summary>
        private static void Confirm()
        {
            DefaultPopup popup = System.Array.Find(UnityEngine.Object.FindObjectsOfType<DefaultPopup>(), p => p.showing);
            Taps.Click(Taps.PopupButtons(popup)[0]);
        }
    }
}
