using Backend;
using Backend.Model;
using Game.Tests.Support;
using GameSparks.StandIn;
using UnityEngine.SceneManagement;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>J19-J25: endless, special events and the league.</summary>
    public class ModesTests
    {
        [Fact]
        public void Endless_run_streams_chunks_continues_by_ad_and_stores_the_result() => Isolated.Run(typeof(ModesTests), nameof(EndlessRun));

        [Fact]
        public void Endless_missions_progress_across_runs_skip_for_coins_and_reward_the_tier() => Isolated.Run(typeof(ModesTests), nameof(EndlessMissions));

        [Fact]
        public void Events_screen_lists_live_and_upcoming_events_and_enters_the_live_one() => Isolated.Run(typeof(ModesTests), nameof(EventsBrowse));

        [Fact]
        public void Event_countdown_fails_the_race_at_zero_and_the_race_counts_for_the_stages() => Isolated.Run(typeof(ModesTests), nameof(EventCountdown));

        [Fact]
        public void Event_that_ends_on_a_crash_fails_at_the_first_crash() => Isolated.Run(typeof(ModesTests), nameof(EventCrash));

        /// <summary>Starts an endless run from the play menu and runs until the chaser catches the idle player.</summary>
        private static ContinueEndlessPopup EndlessUntilCaught()
        {
            UIManager.instance.playMenu.OnLoadEndless();
            Start.Until(() => GameMode.Current is EndlessMode && GameMode.Current.State == GameMode.GameModeState.Running, 1200);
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
        /// J19: the play menu starts endless; the level builder streams chunks from the start exit; the chaser catches
        /// the idle player; the first continue is an ad (no server call); the player quits from the pause menu and
        /// the result reaches EndlessService.
        /// </summary>
        internal static void EndlessRun()
        {
            Start.ToLockerRoom();
            UserService.User.tutorialModel.SetFlag("endlessTutorial", true);
            long gems = UserService.User.GetBalance(Currency.Hard);

            ContinueEndlessPopup popup = EndlessUntilCaught();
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
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// J20: the top bar opens the endless missions; a mission is skipped for its coins; the "continue twice in
        /// endless" mission counts the run's continue at the race end and keeps it for the next run; skipping the
        /// rest completes the tier, which grants its loot crate and brings the next tier.
        /// </summary>
        internal static void EndlessMissions()
        {
            Start.ToLockerRoom();
            UserService.User.tutorialModel.SetFlag("endlessTutorial", true);
            UserService.User.tutorialModel.SetFlag("endlessMissionsTutorialViewed_v2", true);
            UserService.User.tutorialModel.SetFlag("dailyLettersTutorialViewed_v2", true);
            PlayerState server = StandInServer.Instance.Player;
            var missions = MissionService.MissionModel;

            UIManager.instance.topBarScreen.endlessStatsHolder.OnShowEndlessMissions();
            EndlessMissionRow[] rows = UIManager.instance.endlessMissionsPanel.missionsHolder.rows;
            Assert.Equal("TIER_1", missions.id);
            long coins = UserService.User.GetBalance(Currency.Soft);
            SkipMission(rows[2]);
            Start.Until(() => missions.GetMission("TIER_1_3").completed, 60);
            Assert.Equal(coins - 300, server.Balance("currency2"));
            Assert.Equal(1, missions.CompletedMissionCount);

            ContinueByAdAndQuit(EndlessUntilCaught());
            Start.Frames(10);
            Assert.Equal(1, server.MissionTier.GetGSData("missions").GetGSData("TIER_1_1").GetInt("count"));
            Assert.Equal(1, missions.GetMission("TIER_1_1").count);
            Assert.Equal(0, missions.GetMission("TIER_1_1").increment);
            Assert.False(missions.GetMission("TIER_1_1").completed);

            int crates = server.Crates.Count;
            SkipMission(rows[1]);
            Start.Until(() => missions.GetMission("TIER_1_2").completed, 60);
            SkipMission(rows[0]);
            Start.Until(() => missions.id == "TIER_2", 60);
            Assert.Equal(crates + 1, server.Crates.Count);
            Assert.Equal(0, missions.CompletedMissionCount);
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
        /// J21: the play menu opens the events screen, which lists the live event (coin fee, level requirement met,
        /// two reward stages) and an upcoming one (gem fee, level 5 required) that stays locked; playing the live
        /// event pays its fee and starts its race.
        /// </summary>
        internal static void EventsBrowse()
        {
            Start.ToLockerRoom();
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
        /// J22: the live event's countdown modifier turns the race clock into a 60 s countdown; the idle player runs
        /// out of time and the race fails with "TIME"; the race still counts: the server reaches the first stage,
        /// pays its coins and tells the client, which reports the stage.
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

            Start.Until(() => mode.State == GameMode.GameModeState.Failed, 60 * 60);
            Assert.Equal("TIME", mode.FailId);
            Assert.Equal(0, TrackingManager.CurrentTrackingData.FinishingPosition);
            Start.Until(() => server.EventProgress[eventId].GetInt("count") == 1, 600);
            Assert.Equal(0, server.EventProgress[eventId].GetInt("stage"));
            Start.Until(() => Start.Log.Exists(l => l.Contains("event_stage_increased")), 60);
            Assert.True(server.Balance("currency2") >= coins + 200);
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

        /// <summary>Skips the row's mission and confirms the price in the popup.</summary>
        private static void SkipMission(EndlessMissionRow row)
        {
            row.OnSkipMission();
            DefaultPopup popup = System.Array.Find(UnityEngine.Object.FindObjectsOfType<DefaultPopup>(), p => p.showing);
            Taps.Click(Taps.PopupButtons(popup)[0]);
        }
    }
}
