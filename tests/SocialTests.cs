using Game.Tests.Support;
using GameSparks.StandIn;
using UnityEngine.Host;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>J34-J40: daily bonus, achievements, inbox, profile, leaderboards, friends and sharing.</summary>
    public class SocialTests
    {
        /// <summary>A player who has played before: intro and tutorials done (the server's flags).</summary>
        private static void ReturningPlayer()
        {
            foreach (string flag in new[] { "watchedIntro", "endlessTutorial", "playedTutorial" })
            {
                StandInServer.Instance.Player.Flags[flag] = true;
            }
        }

        /// <summary>The app goes to the background and comes back (services reload on resume).</summary>
        private static void SuspendAndResume(double secondsAway)
        {
            Engine.SendToAll("OnApplicationPause", true);
            Start.Frames(2);
            StandInServer.AdvanceTime(secondsAway);
            Engine.SendToAll("OnApplicationPause", false);
            Start.Frames(10);
        }

        private static long ServerSoft => StandInServer.Instance.Player.Balance("currency2");

        [Fact]
        public void Daily_bonus_popup_opens_in_locker_room_and_claim_shows_the_credit() => Isolated.Run(typeof(SocialTests), nameof(DailyBonus));

        internal static void DailyBonus()
        {
            ReturningPlayer();
            long before = ServerSoft;
            Start.ToLockerRoom();
            DailyBonusPopup popup = UIManager.instance.dailyBonusPopup;
            DailyBonusPanel panel = popup.dailyBonusPanel;
            Start.Until(() => popup.showing, 60);

            Assert.False(DailyBonusesService.claimedToday);
            Assert.Equal(7, panel.dailyBonusesDaysList.transform.childCount);
            Assert.Equal(3, panel.dailyBonusesStreakList.transform.childCount);
            // Day 1 (100 coins) and streak day 1 (50 coins) are credited by the day's first load.
            Assert.Equal(before + 150, ServerSoft);
            Assert.Equal(before + 150, UserService.User.GetBalance(Backend.Currency.Soft));

            bool claimedEvent = false;
            Backend.Service.DailyBonusesService.dailyBonusesClaimedEvent += () => claimedEvent = true;
            long shown = panel.currencyOverlay.softCurrency;
            panel.Claim();
            Start.Frames(90);

            Assert.True(claimedEvent);
            Assert.True(DailyBonusesService.claimedToday);
            Assert.False(popup.showing);
            Assert.Equal(shown + 150, panel.currencyOverlay.softCurrency);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Daily_bonus_is_credited_once_a_day_and_the_streak_counts_consecutive_days() => Isolated.Run(typeof(SocialTests), nameof(DailyBonusStreak));

        internal static void DailyBonusStreak()
        {
            ReturningPlayer();
            Start.ToLockerRoom();
            DailyBonusPopup popup = UIManager.instance.dailyBonusPopup;
            Start.Until(() => popup.showing, 60);
            popup.dailyBonusPanel.Claim();
            Start.Frames(90);
            long afterDay1 = ServerSoft;

            // Back the same day: nothing new, no popup.
            SuspendAndResume(3600);
            Assert.True(DailyBonusesService.claimedToday);
            Assert.False(popup.showing);
            Assert.Equal(afterDay1, ServerSoft);

            // The next day: day 2 of the track (200 coins), streak 2 (no streak reward on day 2).
            SuspendAndResume(86400);
            Start.Until(() => popup.showing, 60);
            Assert.False(DailyBonusesService.claimedToday);
            Assert.Equal(2, DailyBonusesService.streakNumber);
            Assert.Equal(2, DailyBonusesService.daysNumber);
            Assert.True(DailyBonusesService.dailyBonusesDays.Find(b => b.today).day == 2);
            Assert.Equal(afterDay1 + 200, ServerSoft);
            popup.dailyBonusPanel.Claim();
            Start.Frames(90);

            // A day missed: the streak starts again (50 coins), the total-days track goes on (day 3: a ticket).
            long tickets = StandInServer.Instance.Player.Balance("currency3");
            SuspendAndResume(2 * 86400);
            Start.Until(() => popup.showing, 60);
            Assert.Equal(1, DailyBonusesService.streakNumber);
            Assert.Equal(3, DailyBonusesService.daysNumber);
            Assert.Equal(afterDay1 + 200 + 50, ServerSoft);
            Assert.Equal(tickets + 1, StandInServer.Instance.Player.Balance("currency3"));
            Assert.Empty(Start.Exceptions());
        }
    }
}
