/*
 * Exercises a career race end to end, from level loading through race flow to scoring and rewards.
 * Each xUnit fact passes the name of an internal static body to Isolated.Run. The body advances
 * frames through the Start helpers, calls UI handlers directly, and asserts on the static managers
 * and on recorded events. Event handlers are always subscribed before the call that triggers them,
 * so every status is captured in order. All bodies except ScoreRules finish by asserting that
 * Start.Exceptions() is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Support;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameEvents;

namespace Game.Tests
{
    /// <summary>Loading a level with its race session, the race's flow, scoring and counting.</summary>
    public class RaceTests
    {
        [Fact]
        public void Level_load_runs_through_the_pipe_to_a_ready_level_with_a_race_session() => Isolated.Run(typeof(RaceTests), nameof(LevelLoad));

        internal static void LevelLoad()
        {
            Start.ToLockerRoom();
            var loads = new List<LevelLoadStatus>();
            var pipe = new List<LoadingPipeStatus>();
            // Events for any other level id are ignored, so only this level's status sequence is
            // compared below.
            levelLoadEvent += (id, status) => { if (id == "ARN_0001") loads.Add(status); };
            loadingPipeEvent += status => pipe.Add(status);
            // The balance is read before Play so the later check can assert it dropped by exactly
            // one.
            long tickets = CareerRace.Server.Balance("currency5");
            CareerRace.OpenLevels();
            CareerRace.Screen.PlayButtonClicked();
            // Waits until the loading pipe reports Exited, which is the last status the next
            // assertions expect.
            Start.Until(() => pipe.Contains(LoadingPipeStatus.Exited), 1200);

            // Assert.Equal on sequences checks both order and count, so a repeated or extra status
            // fails the test.
            Assert.Equal(new[] { LevelLoadStatus.Loading, LevelLoadStatus.Loaded, LevelLoadStatus.Ready }, loads);
            Assert.Equal(new[] { LoadingPipeStatus.Entering, LoadingPipeStatus.Entered, LoadingPipeStatus.PrepareExit, LoadingPipeStatus.Exiting, LoadingPipeStatus.Exited }, pipe);
            Assert.Equal("ARN_0001", LevelManager.ActiveLevelId);
            Assert.Equal("ARN_0001", LevelManager.CurrentLevelData.gameObject.scene.name);
            Assert.Equal("A1Regular", EnvironmentManager.CurrentLevelEnvironment.name);

            // RACE_START opened a live career session on the server and took its ticket.
            GSData session = CareerRace.Server.Sessions[GameData.session.id];
            Assert.Equal("career", session.GetString("mode"));
            Assert.Equal("ARN_0001", session.GetString("level"));
            Assert.Equal("REGULAR", session.GetString("tier"));
            Assert.False(GameData.trainingMode);
            Assert.Equal(tickets - 1, CareerRace.Server.Balance("currency5"));

            // A few more frames pass before the check, and by then the locker room scene must be
            // unloaded.
            Start.Frames(5);
            Assert.False(SceneManager.GetSceneByName(LevelManager.LOCKER_ROOM).isLoaded);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Race_runs_intro_countdown_start_and_pauses_resumes_restarts_and_quits() => Isolated.Run(typeof(RaceTests), nameof(LevelFlow));

        internal static void LevelFlow()
        {
            Start.ToLockerRoom();
            var states = new List<GameManager.State>();
            gameStateEvent += state => states.Add(state);
            CareerRace.OpenLevels();
            CareerRace.Play();
            // SkipWhile drops any states raised before the cutscene, such as those from the locker
            // room. From that point the sequence must be exactly Cutscene, CountDown and Playing.
            Assert.Equal(new[] { GameManager.State.Cutscene, GameManager.State.CountDown, GameManager.State.Playing },
                states.SkipWhile(s => s != GameManager.State.Cutscene));
            Assert.Equal(GameMode.GameModeState.Running, GameMode.Current.State);

            UIManager.instance.hudScreen.OnShowPauseMenu();
            Start.Frames(10);
            Assert.Equal(GameManager.State.Paused, GameManager.GameState);
            Assert.Equal(UIEvents.UIScreen.PauseScreen, UIEvents.currScreen);
            // Pausing must freeze time, and closing the pause screen must restore the scale to 1.
            Assert.Equal(0f, Time.timeScale);
            UIManager.instance.pauseScreen.OnClose();
            Start.Frames(10);
            Assert.Equal(GameManager.State.Playing, GameManager.GameState);
            Assert.Equal(UIEvents.UIScreen.HudScreen, UIEvents.currScreen);
            Assert.Equal(1f, Time.timeScale);

            // Restart reloads the level: a new race session, the score and the combo multiplier start over.
            string firstSession = GameData.session.id;
            // The score and multiplier are set to non-default values first, so the assertions
            // after the restart prove they were reset to 0 and 1.
            TrackingManager.Track(TrackingManager.Type.Score, 50);
            ScoreManager.multiplier = 3;
            UIManager.instance.hudScreen.OnShowPauseMenu();
            UIManager.instance.pauseScreen.OnRestart();
            // The wait covers both a new session id and the Playing state before the reset values
            // are checked.
            Start.Until(() => GameData.session.id != firstSession && GameManager.GameState == GameManager.State.Playing, 1200);
            Assert.Equal(0, TrackingManager.CurrentTrackingData.Score);
            Assert.Equal(1, ScoreManager.multiplier);

            UIManager.instance.hudScreen.OnShowPauseMenu();
            UIManager.instance.pauseScreen.OnBackToMainMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen && GameManager.GameState == GameManager.State.LockerRoom, 300);
            // Quitting must unload the race level and leave the locker room scene loaded.
            Assert.False(SceneManager.GetSceneByName("ARN_0001").isLoaded);
            Assert.True(SceneManager.GetSceneByName(LevelManager.LOCKER_ROOM).isLoaded);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Race_music_fades_out_when_the_pause_menu_quits_to_the_locker_room() => Isolated.Run(typeof(RaceTests), nameof(QuitFadesMusic));

        internal static void QuitFadesMusic()
        {
            InRace.Start();
            Start.Frames(10);
            AudioSource music = AudioManager.GetAudioSource(AudioManager.MusicChannel.Primary);
            Assert.True(music.isPlaying);

            // Back to the main menu from the pause menu: the race music fades out over a second instead of stopping at once.
            UIManager.instance.hudScreen.OnShowPauseMenu();
            UIManager.instance.pauseScreen.OnBackToMainMenu();
            // The music is still playing right after the quit, which shows it was not stopped at
            // once. It must have stopped by 90 frames later.
            Assert.True(music.isPlaying);
            Start.Frames(90);
            Assert.False(music.isPlaying);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Race_counts_pickups_and_score_and_race_end_rewards_them() => Isolated.Run(typeof(RaceTests), nameof(Scoring));

        internal static void Scoring()
        {
            Start.ToLockerRoom();
            CareerRace.OpenLevels();
            CareerRace.Play();
            // What three pickups tell the game when collected, and the height the player climbed.
            for (int i = 0; i < 3; i++)
            {
                // Each tracked pickup counts toward both Pickups and CoinPickups, which is why
                // both totals are asserted as 3.
                TrackingManager.Track(TrackingManager.Type.Pickups);
                ScoreManager.AddScore(ScoreManager.ScoreType.Pickups, 0);
            }
            TrackingManager.Track(TrackingManager.Type.Score, 250);
            CareerRace.Finish();

            TrackingData tracked = TrackingManager.CurrentTrackingData;
            Assert.Equal(3, tracked.Pickups);
            Assert.Equal(3, tracked.CoinPickups);
            Assert.Equal(250, tracked.Score);
            Assert.Equal(3, ScoreManager.currentScoringData.pickups.count);
            // Although the test passes 0 to AddScore, three pickups are expected to give a pickup
            // score of 150.
            Assert.Equal(150, ScoreManager.currentScoringData.pickups.score);
            Assert.True(ScoreManager.currentScoringData.maxMultipliers.haveValue);

            // RACE_END carried them: 3 coins plus first place's 100, and 1% of the score as XP.
            CareerRace.ShowScores();
            ResultScreenRewardDrawer reward = UIManager.instance.resultScreen.scoreResultScreen.rewardDrawer;
            // 103 is the 3 coins plus 100 for first place. With a tracked score of 250, the test
            // expects fame of 2.
            Assert.Equal(103, reward.sc);
            Assert.Equal(2, reward.fame);
            Assert.Equal(103L, CareerRace.Server.LastRaceReward.GetLong("coins"));
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Score_chains_repeats_multiplies_and_caps_repeated_actions() => Isolated.Run(typeof(RaceTests), nameof(ScoreRules));

        internal static void ScoreRules()
        {
            Start.ToLockerRoom();
            // The score is cleared so that the chain below starts with an empty history and a
            // total of 0.
            ScoreManager.ClearScore();
            var added = new System.Collections.Generic.List<int>();
            // Every scoreAdded event records its score, including zeros, so eight entries show the
            // event still fires for capped repeats.
            UIEvents.scoreAdded += (type, score, total) => added.Add(score);

            // A chain of the same action adds its bonus once per earlier repeat; six repeats in the
            // history are allowed, the seventh and later score nothing.
            for (int i = 0; i < 8; i++)
            {
                ScoreManager.AddScore(ScoreManager.ScoreType.Bounces);
            }
            // Each repeat adds 25 more: 100, 125, 150 and so on up to 225. The sum of these six
            // values is 975.
            Assert.Equal(new[] { 100, 125, 150, 175, 200, 225, 0, 0 }, added);

            // The combo multiplier applies to actions, not to fixed values such as the start shot.
            ScoreManager.multiplier = 2;
            Assert.Equal(100, ScoreManager.AddScore(ScoreManager.ScoreType.ChargeShots));
            Assert.Equal(5000, ScoreManager.AddScore(ScoreManager.ScoreType.PerfectStartShot));
            // 975 from the chain, plus 100 and 5000 from the two calls above, gives a total of
            // 6075.
            Assert.Equal(975 + 100 + 5000, ScoreManager.totalScore);

            // With disableScoring set, AddScore returns 0 even for a pickup.
            ScoreManager.disableScoring = true;
            Assert.Equal(0, ScoreManager.AddScore(ScoreManager.ScoreType.Pickups));
        }
    }
}
