using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

namespace Game.Tests.Support
{
    /// <summary>
    /// A career race as the player runs it: the play menu's career button, the arena, the level card, the
    /// play button, the finish line's contact, and the result screen (of any mode's race).
    /// </summary>
    public static class CareerRace
    {
        public static CareerScreen Screen
        {
            get { return UIManager.instance.careerScreen; }
        }

        public static PlayerState Server
        {
            get { return StandInServer.Instance.Player; }
        }

        /// <summary>From the locker room (the first-run intro skipped) through the play menu to the level cards of the first arena.</summary>
        public static void OpenLevels()
        {
            Engine.RunUntil(() => Object.FindObjectOfType<StoryManager>() != null, 120);
            StoryManager intro = Object.FindObjectOfType<StoryManager>();
            if (intro != null)
            {
                // The locker room screen hid for the intro; its Hide clip ends in this animation event.
                UIManager.instance.lockerRoomScreen.HideAnimComplete();
                intro.OnClose();
                Start.Until(() => !SceneManager.GetSceneByName(LevelManager.INTRO_SCENE).isLoaded, 60);
            }
            UIManager.instance.lockerRoomScreen.OnShowPlayMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.PlayMenu, 120);
            Start.Frames(60);
            UIManager.instance.playMenu.OnShowCareerScreen();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.CareerScreen && Screen.arenaPanel.showing, 300);
            Screen.PlayButtonClicked();
            Start.Until(() => Screen.levelSelectPanel.showing, 60);
        }

        /// <summary>The play button on the selected card, until the race runs.</summary>
        public static void Play()
        {
            Screen.PlayButtonClicked();
            Start.Until(() => GameManager.GameState == GameManager.State.Playing, 1200);
        }

        /// <summary>The finish line reached, until the result screen has RACE_END's answer.</summary>
        public static void Finish()
        {
            InRace.Finish();
            UntilResults();
        }

        /// <summary>Runs until the result screen of the race that ended has RACE_END's answer (its continue button is live).</summary>
        public static void UntilResults()
        {
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.ResultScreen
                && !UIManager.instance.resultScreen.positionResultScreen.continueButton.disabled, 600);
        }

        /// <summary>The player taps past the position page; the score, coin and XP drawers play out.</summary>
        public static ResultScreen ShowScores()
        {
            UIManager.instance.resultScreen.OnClosePositionResultScreen();
            Start.Frames(300);
            return UIManager.instance.resultScreen;
        }
    }
}
