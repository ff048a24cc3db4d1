using System.Linq;
using Backend;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>J08-J11: the career map, starting a career race, boss duels and the race results.</summary>
    public class CareerTests
    {
        [Fact]
        public void Career_map_lists_arenas_and_level_cards_with_their_unlock_state() => Isolated.Run(typeof(CareerTests), nameof(CareerMap));

        internal static void CareerMap()
        {
            Start.ToLockerRoom();
            CareerRace.OpenLevels();

            Assert.Equal(new[] { "A1", "A2" }, CareerService.Career.arenas.Select(a => a.id));
            Assert.NotNull(CareerService.GetArenaProgression("A1"));
            Assert.Null(CareerService.GetArenaProgression("A2"));

            // The first card is the highest unlocked level; the next ones wait for a medal.
            LevelInfoBox info = CareerRace.Screen.levelSelectPanel.infoBox;
            Assert.Equal("ARN_0001", CareerService.CurrentLevelId);
            Assert.True(info.unlockedHolder.gameObject.activeSelf);
            Assert.False(info.lockedHolder.gameObject.activeSelf);

            CareerRace.Screen.levelSelectPanel.SelectionChanged(1);
            Assert.Equal("ARN_0002", CareerService.CurrentLevelId);
            Assert.True(info.lockedHolder.gameObject.activeSelf);
            Assert.False(info.unlockedHolder.gameObject.activeSelf);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Play_button_starts_a_career_race_on_the_selected_level() => Isolated.Run(typeof(CareerTests), nameof(PlayStartsRace));

        internal static void PlayStartsRace()
        {
            Start.ToLockerRoom();
            CareerRace.OpenLevels();
            CareerRace.Screen.PlayButtonClicked();
            Start.Until(() => GameData.currLevelID != null, 300);

            Assert.Equal(GameManager.GameModes.Career, GameManager.CurrentGameMode);
            Assert.IsType<CareerMode>(GameMode.Current);
            Assert.Equal("ARN_0001", GameData.currLevelID);
            Assert.Equal("A1", PlayerPrefs.GetString("lastSelectedArenaId"));
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Without_league_tickets_play_asks_for_tickets_instead() => Isolated.Run(typeof(CareerTests), nameof(NoTickets));

        internal static void NoTickets()
        {
            Start.ToLockerRoom();
            CareerRace.Server.Currencies["currency5"] = 0;
            Backend.Service.UserService.RefreshUserCurrencies();
            Start.Until(() => UserService.User.GetLeagueTickets() == 0, 60);
            CareerRace.OpenLevels();
            CareerRace.Screen.PlayButtonClicked();
            Start.Frames(120);

            Assert.Contains(Object.FindObjectsOfType<DefaultPopup>(), p => p.m_message.key == "ID_POPUP_OUT_OF_LEAGUETICKETS_MESSAGE_V2");
            Assert.Equal(GameManager.GameModes.None, GameManager.CurrentGameMode);
            Assert.Null(GameData.currLevelID);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Finished_race_shows_its_results_and_back_returns_to_the_career_map() => Isolated.Run(typeof(CareerTests), nameof(Results));

        internal static void Results()
        {
            Start.ToLockerRoom();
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
            Assert.True(CareerRace.Server.Balance("currency2") >= coins + 100);

            UIManager.instance.resultScreen.OnBackToMenu();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.CareerScreen && CareerRace.Screen.levelSelectPanel.showing, 300);
            Start.Frames(60);
            Assert.Equal("ARN_0002", CareerService.CurrentLevelId);
            Assert.True(CareerRace.Screen.levelSelectPanel.infoBox.unlockedHolder.gameObject.activeSelf);
            Assert.Equal(GameManager.State.LockerRoom, GameManager.GameState);
            Assert.Empty(Start.Exceptions());
        }
    }
}
