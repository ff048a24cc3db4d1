using Backend;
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

        /// <summary>Starts an endless run from the play menu and runs until the chaser catches the idle player.</summary>
        private static ContinueEndlessPopup EndlessUntilCaught()
        {
            UIManager.instance.playMenu.OnLoadEndless();
            Start.Until(() => GameMode.Current is EndlessMode && GameMode.Current.State == GameMode.GameModeState.Running, 1200);
            ContinueEndlessPopup popup = PopupManager.instance.continueEndlessPopup;
            Start.Until(() => popup.showing, 3000);
            return popup;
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

            var buttons = Taps.PopupButtons(popup);
            Assert.Equal(2, buttons.Count);
            Taps.Click(buttons[0]);
            Start.Until(() => GameMode.Current.State == GameMode.GameModeState.Running && !popup.showing, 60);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Continues);
            Assert.True(GameManager.Player.powerups.SuperKickEnabled);
            Start.Frames(30);
            Assert.Equal(gems, UserService.User.GetBalance(Currency.Hard));

            UIManager.HUDScreen.OnShowPauseMenu();
            UIManager.instance.pauseScreen.OnBackToMainMenu();
            Start.Until(() => EndlessService.EndlessModel.raceCount == 1, 600);
            Assert.Equal(StandInServer.Instance.Player.EndlessHighScore, EndlessService.EndlessModel.highScore);
            Assert.Equal(1, StandInServer.Instance.Player.EndlessRaceCount);
            Assert.Empty(Start.Exceptions());
        }
    }
}
