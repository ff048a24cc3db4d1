/*
 * Drives the game's social and reward screens end to end. Each [Fact] hands its class and a
 * scenario name to Isolated.Run. Each scenario calls Start.ReturningPlayer, sometimes shaping the
 * server's player record first, then calls UI handlers directly and advances with Start.Frames or
 * Start.Until. It checks the server-side player record and the client services against each other.
 * Small helpers read balances from StandInServer.Instance.Player, list the rows a scroll adapter
 * has built, and simulate a pause and resume. Every scenario ends by asserting that
 * Start.Exceptions() is empty.
 */
using System.Linq;
using Game.Tests.Support;
using GameSparks.StandIn;
using UnityEngine.Host;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>Daily bonus, achievements, inbox, profile, leaderboards, friends and sharing.</summary>
    public class SocialTests
    {
        /// <summary>A returning player's tutorials done as well (the server's flags).</summary>
        private static void TutorialsDone(PlayerState player)
        {
            // Used as the player setup callback of Start.ReturningPlayer by the daily bonus and
            // inbox scenarios, which need the locker room popups to appear.
            player.Flags["endlessTutorial"] = true;
            player.Flags["playedTutorial"] = true;
        }

        /// <summary>The app goes to the background and comes back (services reload on resume).</summary>
        private static void SuspendAndResume(double secondsAway)
        {
            // The pause goes to every object, and two frames run, before the server clock moves.
            // The time jump happens while paused. Ten frames after the resume let the reloaded
            // services settle before the caller's checks.
            Engine.SendToAll("OnApplicationPause", true);
            Start.Frames(2);
            // Callers pass 3600 to stay within the same day and 86400 to reach the next day. They
            // pass 2 * 86400 to leave a whole day with no load, which the daily bonus reads as a
            // missed day.
            StandInServer.AdvanceTime(secondsAway);
            Engine.SendToAll("OnApplicationPause", false);
            Start.Frames(10);
        }

        /// <summary>
        /// Soft currency as the server records it, under the code "currency2". The checks below
        /// compare it with the client's Backend.Currency.Soft balance.
        /// </summary>
        private static long ServerSoft => StandInServer.Instance.Player.Balance("currency2");

        /// <summary>
        /// Each [Fact] in this class only passes its class and a scenario name to Isolated.Run. The
        /// body lives in the internal static method of that name.
        /// </summary>
        [Fact]
        public void Daily_bonus_popup_opens_in_locker_room_claim_shows_the_credit_and_the_streak_counts_consecutive_days() => Isolated.Run(typeof(SocialTests), nameof(DailyBonus));

        internal static void DailyBonus()
        {
            // Read before the player starts, so the difference below includes the credit made by
            // the day's first load.
            long before = ServerSoft;
            Start.ReturningPlayer(TutorialsDone);
            DailyBonusPopup popup = UIManager.instance.dailyBonusPopup;
            DailyBonusPanel panel = popup.dailyBonusPanel;
            // The popup is never opened by the test. It appears on its own once the returning
            // player reaches the locker room, and the wait is bounded by 60.
            Start.Until(() => popup.showing, 60);

            Assert.False(DailyBonusesService.claimedToday);
            // Both tracks hold seven entries: dailyBonusesDays counts total days played, and
            // dailyBonusesStreak counts consecutive days.
            Assert.Equal(7, DailyBonusesService.dailyBonusesDays.Count);
            Assert.Equal(7, DailyBonusesService.dailyBonusesStreak.Count);
            // Passing true includes inactive cards. Day 1 is marked today and highlighted. The
            // headers of days 3 and 7 name their rewards by localisation key.
            DailyBonusItem[] days = panel.dailyBonusesDaysList.GetComponentsInChildren<DailyBonusItem>(true);
            Assert.True(days[0].today);
            Assert.True(days[0].ItemBackground.activeSelf);
            Assert.Equal("ID_DAILY_BONUS_TRAINER_TOKENS", days[2].header.key);
            Assert.Equal("ID_DAILY_BONUS_LOOT_RARE", days[6].header.key);
            // Day 1 (100 coins) and streak day 1 (50 coins) are credited by the day's first load.
            Assert.Equal(before + 150, ServerSoft);
            // The client balance already matches the server's 150 credit before any claim, so the
            // load itself applied the credit, not the claim.
            Assert.Equal(before + 150, UserService.User.GetBalance(Backend.Currency.Soft));

            bool claimedEvent = false;
            // Subscribed before Claim so the event fired by the claim is seen.
            Backend.Service.DailyBonusesService.dailyBonusesClaimedEvent += () => claimedEvent = true;
            // The overlay figure is taken before claiming. The server already holds the credit,
            // and the claim is what moves the displayed amount up by the same 150 (100 day + 50
            // streak).
            long shown = panel.currencyOverlay.softCurrency;
            panel.Claim();
            // Ninety frames let the popup close and the overlay finish counting up.
            Start.Frames(90);

            Assert.True(claimedEvent);
            Assert.True(DailyBonusesService.claimedToday);
            Assert.False(popup.showing);
            Assert.Equal(shown + 150, panel.currencyOverlay.softCurrency);

            // Baseline for the later days, which are all checked as offsets from it.
            long afterDay1 = ServerSoft;

            // Back the same day: nothing new, no popup.
            SuspendAndResume(3600);
            // One hour stays within the same day, so claimedToday survives the resume, the popup
            // stays closed and no credit is made.
            Assert.True(DailyBonusesService.claimedToday);
            Assert.False(popup.showing);
            Assert.Equal(afterDay1, ServerSoft);

            // The next day: day 2 of the track (200 coins) and of the streak (75 coins), the claim shows both.
            SuspendAndResume(86400);
            Start.Until(() => popup.showing, 60);
            Assert.False(DailyBonusesService.claimedToday);
            // A consecutive day moves both counters to 2, and the streak's today entry is day 2
            // and unclaimed.
            Assert.Equal(2, DailyBonusesService.streakNumber);
            Assert.Equal(2, DailyBonusesService.daysNumber);
            Assert.True(DailyBonusesService.dailyBonusesDays.Find(b => b.today).day == 2);
            // The closed popup cleared its cards: the second showing holds one set.
            Assert.Equal(7, panel.dailyBonusesDaysList.GetComponentsInChildren<DailyBonusItem>(true).Length);
            Backend.Model.DailyBonus streakToday = DailyBonusesService.dailyBonusesStreak.Single(b => b.today);
            Assert.Equal(2, streakToday.day);
            Assert.False(streakToday.claimed);
            // 200 for day 2 plus 75 for streak day 2 gives 275, already on the server before the
            // claim below.
            Assert.Equal(afterDay1 + 200 + 75, ServerSoft);
            shown = panel.currencyOverlay.softCurrency;
            popup.dailyBonusPanel.Claim();
            Start.Frames(90);
            // The claim shows the same 275 in the overlay.
            Assert.Equal(shown + 275, panel.currencyOverlay.softCurrency);

            // A day missed: the streak starts again (50 coins), the total-days track goes on (day 3: trainer tokens).
            long tokens = StandInServer.Instance.Player.Balance("trainerCrewTokens");
            // Two days away leaves one day with no load, so streakNumber falls back to 1 while
            // daysNumber goes on to 3. Coins become afterDay1 + 275 + 50, since the restarted
            // streak pays 50 again and day 3 adds none. Day 3 pays 10 trainer tokens instead,
            // checked against the balance read just before.
            SuspendAndResume(2 * 86400);
            Start.Until(() => popup.showing, 60);
            Assert.Equal(1, DailyBonusesService.streakNumber);
            Assert.Equal(3, DailyBonusesService.daysNumber);
            Assert.Equal(afterDay1 + 275 + 50, ServerSoft);
            Assert.Equal(tokens + 10, StandInServer.Instance.Player.Balance("trainerCrewTokens"));
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Profile_daily_bonus_tab_shows_the_days_and_the_streak_once() => Isolated.Run(typeof(SocialTests), nameof(ProfileDailyBonus));

        /// <summary>After the popup's claim, the profile's daily bonus tab lists the seven days and the seven streak days once.</summary>
        internal static void ProfileDailyBonus()
        {
            // The popup is claimed first, so the profile tab is filled after the popup's lists
            // have already been built once. The counts of seven per list then show each day listed
            // once.
            Start.ReturningPlayer(TutorialsDone);
            DailyBonusPopup popup = UIManager.instance.dailyBonusPopup;
            Start.Until(() => popup.showing, 60);
            popup.dailyBonusPanel.Claim();
            Start.Frames(90);

            UIManager.instance.topBarScreen.OnShowProfile();
            ProfilePanel profile = UIManager.instance.profilePanel;
            // The daily bonus tab sits inside the achievements tab's missionsHolder, so the outer
            // tab is chosen first.
            profile.tabHolder.OnClick("achievements");
            profile.missionsHolder.tabHolder.OnClick("dailybonus");
            DailyBonusPanel panel = profile.missionsHolder.dailyBonusPanel;
            Assert.True(panel.showing);
            Assert.Equal(7, panel.dailyBonusesDaysList.GetComponentsInChildren<DailyBonusItem>(true).Length);
            Assert.Equal(7, panel.dailyBonusesStreakList.GetComponentsInChildren<DailyBonusItem>(true).Length);
            Assert.Empty(Start.Exceptions());
        }
    
        /// <summary>
        /// Reads the rows built in the achievements panel's adapter content, inactive ones
        /// included. It only holds rows once the panel has been opened.
        /// </summary>
        private static AchievementItem[] AchievementRows()
        {
            return UIManager.instance.profilePanel.missionsHolder.achievementsPanel.adapterParams.content.GetComponentsInChildren<AchievementItem>(true);
        }

        [Fact]
        public void Achievements_and_daily_challenges_show_progress_and_claim_their_rewards() => Isolated.Run(typeof(SocialTests), nameof(AchievementsAndChallenges));

        internal static void AchievementsAndChallenges()
        {
            // The player has finished a race and opened a crate before.
            Start.ReturningPlayer(player =>
            {
                // One counted race and one opened crate complete the tier-1 RACES and CRATES
                // achievements on the server. The client shows RACES_TIER_1 as completed,
                // unclaimed at progress 1, with new content flagged.
                player.Count("races");
                player.Count("cratesOpened");
            });
            Backend.Model.Achievement races = AchievementsService.achievements.Find(a => a.shortCode == "RACES_TIER_1");
            Assert.True(races.completed && !races.claimed && races.progressCurrent == 1);
            Assert.True(AchievementsService.haveNewContent);

            UIManager.instance.topBarScreen.OnShowAchievements();
            Start.Frames(5);
            Assert.True(UIManager.instance.profilePanel.missionsHolder.achievementsPanel.showing);
            Assert.Equal(3, AchievementRows().Length);  // the next tier of each achievement
            long soft = ServerSoft;
            // Every row is tapped, but only the two completed tiers pay, so the expected gain is
            // 100 + 100 and the GOLD row adds nothing.
            foreach (AchievementItem row in AchievementRows())
            {
                row.OnClaim();
            }
            Start.Frames(10);
            Assert.Equal(soft + 100 + 100, ServerSoft);  // RACES and CRATES tier 1
            Assert.Equal(ServerSoft, UserService.User.GetBalance(Backend.Currency.Soft));
            Assert.True(AchievementsService.achievements.Find(a => a.shortCode == "RACES_TIER_1").claimed);
            Assert.False(AchievementsService.haveNewContent);
            // Still three rows after claiming, because each claimed tier's row now holds that
            // achievement's next tier.
            Assert.Equal(3, AchievementRows().Length);
            UIManager.instance.profilePanel.OnClose();

            // Daily challenges: today's crate (5 gems) is done, three races are not.
            Assert.Equal(2, DailyMissionsService.dailyMissions.Count);
            UIManager.instance.lockerRoomScreen.OnShowMissions();
            Start.Frames(5);
            DailyChallengesPanel challenges = UIManager.instance.lockerRoomScreen.missionsPanel.dailyChallengesPanel;
            Assert.True(challenges.showing);
            // currency1 is the hard currency on the server, the same code ServerHard reads further
            // down.
            long hard = StandInServer.Instance.Player.Balance("currency1");
            foreach (AchievementItem row in challenges.list.GetComponentsInChildren<AchievementItem>(true))
            {
                row.OnClaim();
            }
            Start.Frames(10);
            Assert.Equal(hard + 5, StandInServer.Instance.Player.Balance("currency1"));
            Assert.True(DailyMissionsService.dailyMissions.Find(m => m.shortCode == "DAILY_CRATES_TIER_1").claimed);
            Assert.False(DailyMissionsService.dailyMissions.Find(m => m.shortCode == "DAILY_RACES_TIER_1").claimed);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void An_achievement_tier_is_claimed_once_and_only_when_completed() => Isolated.Run(typeof(SocialTests), nameof(AchievementClaimOnce));

        internal static void AchievementClaimOnce()
        {
            // Only the races counter is set, so RACES_TIER_1 is the single completed tier.
            Start.ReturningPlayer(player => player.Count("races"));
            UIManager.instance.topBarScreen.OnShowAchievements();
            Start.Frames(5);
            long soft = ServerSoft;
            long hard = StandInServer.Instance.Player.Balance("currency1");
            AchievementItem[] rows = AchievementRows();
            // rows.Concat(rows) taps every row twice with no frames in between. The single 100
            // payout and AchievementsClaimed["RACES"] == 1 show the repeated tap paid nothing.
            foreach (AchievementItem row in rows.Concat(rows))
            {
                row.OnClaim();  // tapped twice; GOLD and CRATES are not completed
            }
            Start.Frames(10);
            // Rows are read again because the claimed RACES row now shows RACES_TIER_2, which must
            // not pay at 1 of 10.
            foreach (AchievementItem row in AchievementRows())
            {
                row.OnClaim();  // RACES_TIER_2 (1/10) is not completed
            }
            Start.Frames(10);
            Assert.Equal(soft + 100, ServerSoft);
            // No hard currency moves: none of the tapped tiers pays in currency1.
            Assert.Equal(hard, StandInServer.Instance.Player.Balance("currency1"));
            Assert.Equal(1, StandInServer.Instance.Player.AchievementsClaimed["RACES"]);
            Assert.False(AchievementsService.achievements.Find(a => a.shortCode == "RACES_TIER_2").claimed);
            Assert.Empty(Start.Exceptions());
        }
    
        /// <summary>
        /// Message rows built in a scroll adapter's content, inactive rows included. Used for both
        /// the messages list and the inbox list.
        /// </summary>
        private static MessageItem[] Rows(frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseParams list)
        {
            return list.content.GetComponentsInChildren<MessageItem>(true);
        }

        [Fact]
        public void Inbox_opens_flagged_messages_at_start_and_claims_attached_rewards() => Isolated.Run(typeof(SocialTests), nameof(Inbox));

        internal static void Inbox()
        {
            Start.ReturningPlayer(TutorialsDone);
            // One unread message and one unread inbox item. showAtStartUp stays set until the
            // messages panel has opened on its own after the daily bonus claim.
            Assert.Equal(1, MessagesService.UnreadMessageCount);
            Assert.Equal(1, MessagesService.UnreadInboxCount);
            Assert.True(MessagesService.showAtStartUp);

            // The unread message opens on its own once the daily bonus is claimed.
            DailyBonusPopup popup = UIManager.instance.dailyBonusPopup;
            Start.Until(() => popup.showing, 60);
            popup.dailyBonusPanel.Claim();
            InboxScreen inbox = UIManager.instance.profilePanel.inboxScreen;
            Start.Until(() => inbox.messagesPanel.showing, 60);
            Assert.False(MessagesService.showAtStartUp);

            long soft = ServerSoft;
            // Assert.Single both checks that exactly one row exists and returns it.
            MessageItem message = Assert.Single(Rows(inbox.messagesPanel.adapterParams));
            message.ShowMessage();
            MixedContentScreen screen = UIManager.instance.mixedContentScreen;
            // Waits for both the content screen and the message image to be available. The loaded
            // texture's width is then checked to be 2.
            Start.Until(() => screen.showing && MessagesService.HaveMessageImage("MSG_SEASON_IMAGE"), 120);
            Assert.Equal(2, MessagesService.GetMessageImage("MSG_SEASON_IMAGE").texture.width);
            screen.ClaimButtonCallback();
            Start.Until(() => !screen.showing, 60);
            // The message's claim credits 250 soft currency, the client balance follows, and the
            // message counts as read.
            Assert.Equal(soft + 250, ServerSoft);
            Assert.Equal(ServerSoft, UserService.User.GetBalance(Backend.Currency.Soft));
            Assert.Equal(0, MessagesService.UnreadMessageCount);

            // The inbox tab: the gift is claimed from its row.
            UIManager.instance.profilePanel.OnClose();
            Start.Frames(5);
            UIManager.instance.topBarScreen.OnShowInbox();
            Start.Until(() => inbox.inboxPanel.showing, 30);
            long hard = StandInServer.Instance.Player.Balance("currency1");
            // Opening the inbox row claims its gift directly: 10 hard currency and one crate in
            // the server's Crates list.
            Assert.Single(Rows(inbox.inboxPanel.adapterParams)).ShowMessage();
            Start.Frames(10);
            Assert.Equal(hard + 10, StandInServer.Instance.Player.Balance("currency1"));
            Assert.Single(StandInServer.Instance.Player.Crates);
            Assert.Equal(0, MessagesService.UnreadInboxCount);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void A_claimed_message_gives_nothing_more() => Isolated.Run(typeof(SocialTests), nameof(MessageClaimedOnce));

        internal static void MessageClaimedOnce()
        {
            Start.ReturningPlayer();
            UIManager.instance.topBarScreen.OnShowInbox();
            InboxScreen inbox = UIManager.instance.profilePanel.inboxScreen;
            Start.Until(() => inbox.inboxPanel.showing, 30);
            // The first open claims the gift. The hard balance is read afterwards, so the second
            // open must leave it unchanged, and the row's open button ends up disabled.
            Rows(inbox.inboxPanel.adapterParams)[0].ShowMessage();
            Start.Frames(10);
            long hard = StandInServer.Instance.Player.Balance("currency1");
            Rows(inbox.inboxPanel.adapterParams)[0].ShowMessage();
            Start.Frames(10);
            Assert.True(Rows(inbox.inboxPanel.adapterParams)[0].openButton.disabled);

            inbox.tabHolder.OnClick("messages");
            Start.Until(() => inbox.messagesPanel.showing, 30);
            MixedContentScreen screen = UIManager.instance.mixedContentScreen;
            // Two passes over the same message: the first claim pays 250 soft, and the second must
            // leave the soft balance as it was.
            for (int i = 0; i < 2; i++)
            {
                Rows(inbox.messagesPanel.adapterParams)[0].ShowMessage();
                Start.Until(() => screen.showing, 120);
                long soft = ServerSoft;
                screen.ClaimButtonCallback();
                Start.Until(() => !screen.showing, 60);
                Assert.Equal(i == 0 ? soft + 250 : soft, ServerSoft);
            }
            Assert.Equal(hard, StandInServer.Instance.Player.Balance("currency1"));
            // One crate overall shows that the repeated inbox open granted no second crate.
            Assert.Single(StandInServer.Instance.Player.Crates);
            Assert.Empty(Start.Exceptions());
        }
    
        [Fact]
        public void Profile_shows_the_player_and_edits_name_and_flag() => Isolated.Run(typeof(SocialTests), nameof(Profile));

        internal static void Profile()
        {
            Start.ReturningPlayer(player =>
            {
                // Seven counted races and one claimed RACES tier feed the races-won label (7) and
                // the achievements label (1).
                player.Count("races", 7);
                player.AchievementsClaimed["RACES"] = 1;
            });
            UIManager.instance.topBarScreen.OnShowProfile();
            ProfileHolder page = UIManager.instance.profilePanel.profileHolder;
            // The wait covers both the page showing and the name label holding the user's display
            // name.
            Start.Until(() => page.showing && page.playerNameLabel.text == UserService.User.displayName, 30);
            Assert.Equal("1", page.playerLevelLabel.text);
            Assert.Equal("7", page.racesWonLabel.text);
            Assert.Equal("1", page.achievementsLabel.text);
            Assert.Equal("ID_SOLRALIO_DIVISION_2", page.currentDivisionLabel.key);
            Assert.Equal("ID_SOLRALIO_DIVISION_2", page.topDivisionLabel.key);
            // Assert.Same compares sprite references taken from the shared flag icon collection;
            // this player's country is GB.
            Assert.Same(IconData.GetSprite(IconData.UiIconCollections.Flags, "GB"), page.playerFlag.sprite);
            // The portrait sprite is set later than the labels, so it gets its own wait.
            Start.Until(() => page.playerImage.sprite != null, 60);  // the equipped suit's icon

            // Edit: a new name from the game's own name row, then the Swedish flag.
            page.OnChangeDisplayName();
            EditUserPopup edit = PopupManager.instance.editUserPopup;
            Start.Until(() => edit.nameHolder.showing, 10);
            // The first name row offers a name different from the current one. Choosing it must
            // change the client name, the server's DisplayName and the page label.
            NameSelectRow ownName = edit.nameHolder.rowHolder.GetComponentsInChildren<NameSelectRow>(true)[0];
            string newName = ownName.nameLabel.text;
            Assert.NotEqual(UserService.User.displayName, newName);
            ownName.OnChangeName();
            Start.Until(() => UserService.User.displayName == newName, 30);
            Assert.Equal(newName, StandInServer.Instance.Player.DisplayName);
            Assert.Equal(newName, page.playerNameLabel.text);

            edit.tabHolder.OnClick("flags");
            Start.Frames(2);
            UnityEngine.UI.Button[] flags = edit.flagsHolder.flagHolder.GetComponentsInChildren<UnityEngine.UI.Button>(true);
            Assert.Equal(5, flags.Length);
            // The nationality and page flag change with no frames run in between, and the chosen
            // flag's button becomes non-interactable.
            flags[3].onClick.Invoke();  // DE, FR, GB, SE, US
            Assert.Equal("SE", UserService.User.nationality);
            Assert.Same(IconData.GetSprite(IconData.UiIconCollections.Flags, "SE"), page.playerFlag.sprite);
            Assert.False(flags[3].interactable);
            edit.OnClose();
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Level_up_popup_shows_the_rewards_of_the_new_level() => Isolated.Run(typeof(SocialTests), nameof(LevelUp));

        internal static void LevelUp()
        {
            // One XP short of level 2 (200 coins and a ticket): a won career race's XP (RACE_END) levels the player up.
            Start.ReturningPlayer(player => player.Xp = player.LevelLimit(1) - 1);
            MenuTopBarScreen topBar = UIManager.instance.topBarScreen;
            CareerRace.OpenLevels();
            CareerRace.Play();
            CareerRace.Finish();
            // The server still reports level 1 right after Finish. The popup, with two reward rows
            // and client stats at level 2, appears only after ShowScores.
            Assert.Equal(1, StandInServer.Instance.Player.Level);
            CareerRace.ShowScores();
            LevelUpPopup popup = PopupManager.instance.levelUpPopup;
            Start.Until(() => popup.showing, 120);
            Assert.Equal(2, popup.rewardList.GetComponentsInChildren<LvlUpRewardRow>(true).Length);
            Assert.Equal(2, UserService.User.GetStats().level);
            // Read while the popup is open; the top bar reaches shown + 200 only after collecting.
            long shown = topBar.currencyOverlay.softCurrency;

            // Collect: the popup closes and the top bar counts the coins up to the new balance.
            Taps.Click(Taps.PopupButtons(popup)[0]);
            // Two hundred frames give the overlay time to count up to the server balance.
            Start.Frames(200);
            Assert.False(popup.showing);
            Assert.Equal(shown + 200, topBar.currencyOverlay.softCurrency);
            Assert.Equal(StandInServer.Instance.Player.Balance("currency2"), topBar.currencyOverlay.softCurrency);
            Assert.Empty(Start.Exceptions());
        }
    
        /// <summary>
        /// Checks that the adapter built one row per data item, then returns the data so ranks,
        /// values and times are checked on it.
        /// </summary>
        private static Backend.Service.LeaderboardService.LeaderboardItem[] Board(LeaderboardListView list)
        {
            Assert.Equal(list.adapterParams.data.Length, list.adapterParams.content.GetComponentsInChildren<LeaderboardRow>(true).Length);
            return list.adapterParams.data;
        }

        [Fact]
        public void Leaderboards_rank_career_event_and_endless_boards_with_the_players_endless_best() => Isolated.Run(typeof(SocialTests), nameof(Leaderboards));

        internal static void Leaderboards()
        {
            Start.ReturningPlayer(player =>
            {
                // A high score of 5000 over three endless races fills the endless stats. The
                // events tutorial flag is set for the events board step at the end.
                player.EndlessHighScore = 5000;
                player.EndlessRaceCount = 3;
                player.Flags["eventsTutorialViewed_v2"] = true;
            });
            EndlessStatsHolder endless = UIManager.instance.topBarScreen.endlessStatsHolder;
            Assert.Equal(5000, EndlessService.EndlessModel.highScore);
            // Formatted with N0 in the installed UI culture, so the expected text carries the same
            // group separators as the label.
            Assert.Equal(5000L.ToString("N0", System.Globalization.CultureInfo.InstalledUICulture), endless.highscoreHolder.valueLabel.text);

            // Endless: friends need Facebook; the national board is the player's country; the global board by score.
            endless.OnShowEndlessLeaderboards();
            EndlessLeaderboardsPopup popup = endless.endlessLeaderboardsPopup;
            Start.Frames(5);
            // Without a Facebook login the friends tab opens on notConnectedPage.
            Assert.True(popup.showing && popup.notConnectedPage.showing);
            popup.tabHolder.OnClick("local");
            Start.Frames(5);
            var local = Board(popup.listView);
            // The local board holds only the player, from GB.
            Assert.True(Assert.Single(local).isPlayer);
            Assert.Equal("GB", local[0].country);
            popup.tabHolder.OnClick("global");
            Start.Frames(5);
            var global = Board(popup.listView);
            // The global board is in descending value order, so the player's 5000 sits second with
            // rank 2.
            Assert.Equal(new long[] { 6100, 5000, 4200, 3300, 2500 }, global.Select(r => r.value).ToArray());
            Assert.Equal(2, global.Single(r => r.isPlayer).rank);
            popup.OnClose();

            // Career: the current level's board by finish time, then the next level's.
            LevelSelectPanel levels = UIManager.instance.careerScreen.levelSelectPanel;
            levels.OnShowLeaderBoards();
            Start.Frames(5);
            var career = Board(levels.leaderboard.listView);
            Assert.Equal(4, career.Length);
            // Each career row's finishTime must be strictly below the next row's. Stepping
            // forwards shows the next level's board, whose best time is greater than this one's.
            Assert.True(career.Zip(career.Skip(1), (a, b) => a.finishTime < b.finishTime).All(x => x));
            levels.leaderboard.OnStepForwards();
            Start.Frames(5);
            Assert.True(Board(levels.leaderboard.listView)[0].finishTime > career[0].finishTime);
            levels.leaderboard.OnClose();

            // The running event's board.
            EventsScreen events = UIManager.instance.eventsScreen;
            // The events screen is shown through the UI event, and its board is opened only after
            // the events metadata has loaded.
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.EventsScreen, true);
            Start.Until(() => EventsService.MetaDataLoaded, 120);
            events.OnShowLeaderboards();
            Start.Frames(5);
            Assert.True(events.leaderboardsPopup.showing);
            Assert.Equal(4, Board(events.leaderboardsPopup.listView).Length);
            Assert.Empty(Start.Exceptions());
        }
    
        /// <summary>
        /// Hard currency on the server, under the code "currency1".
        /// </summary>
        private static long ServerHard => StandInServer.Instance.Player.Balance("currency1");

        [Fact]
        public void Connecting_Facebook_rewards_once_and_lists_friends() => Isolated.Run(typeof(SocialTests), nameof(Friends));

        internal static void Friends()
        {
            Start.ReturningPlayer(player =>
            {
                player.EndlessHighScore = 5000;
                player.EndlessRaceCount = 3;
            });
            UIManager.instance.topBarScreen.OnShowFriends();
            PlayWithFriendsPanel panel = UIManager.instance.playWithFriendsPanel;
            Start.Frames(5);
            Assert.True(panel.showing && panel.notConnectedPage.showing && !panel.friendsPage.showing);
            // The reward offer shows here because the reward has not been delivered;
            // FacebookRewardOnce checks it hidden once delivered.
            Assert.True(panel.notConnectedPage.rewardHolder.activeSelf);

            long hard = ServerHard;
            // Connecting must add an FB external id on the server, pay 20 hard currency, match the
            // client's hard balance and mark facebookrewardDelivered in the tutorial model.
            panel.notConnectedPage.ConnectToFacebook();
            Start.Until(() => panel.friendsPage.showing, 60);
            Start.Frames(5);
            Assert.True(AuthService.HasFacebookAuthentication);
            Assert.True(StandInServer.Instance.Player.ExternalIds.ContainsKey("FB"));
            Assert.Equal(hard + 20, ServerHard);
            Assert.Equal(ServerHard, UserService.User.GetBalance(Backend.Currency.Hard));
            Assert.True(UserService.User.tutorialModel.facebookrewardDelivered);
            // No friend plays or can be invited here: the list is empty (its header row alone).
            Assert.Empty(panel.friendsPage.listView.adapterParams.data);
            // The invitable-friends request is still made, and the log line proves it even though
            // the list stays empty.
            Assert.Contains("[Log] Listing invitable friends...", Start.Log);

            // The endless friends board now holds the player alone.
            panel.OnClose();
            Start.Frames(5);
            EndlessLeaderboardsPopup board = UIManager.instance.topBarScreen.endlessStatsHolder.endlessLeaderboardsPopup;
            UIManager.instance.topBarScreen.endlessStatsHolder.OnShowEndlessLeaderboards();
            Start.Frames(5);
            Assert.False(board.notConnectedPage.showing);
            // With Facebook linked, the endless board skips the not-connected page and lists only
            // the player.
            Assert.True(Assert.Single(Board(board.listView)).isPlayer);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void The_Facebook_reward_is_not_given_a_second_time() => Isolated.Run(typeof(SocialTests), nameof(FacebookRewardOnce));

        internal static void FacebookRewardOnce()
        {
            // Rewarded on an earlier connection, since disconnected.
            Start.ReturningPlayer(player => player.Flags["facebookrewardDelivered"] = true);
            UIManager.instance.topBarScreen.OnShowFriends();
            PlayWithFriendsPanel panel = UIManager.instance.playWithFriendsPanel;
            Start.Frames(5);
            // The delivered flag hides the reward offer, and connecting again leaves the hard
            // balance unchanged.
            Assert.False(panel.notConnectedPage.rewardHolder.activeSelf);
            long hard = ServerHard;
            panel.notConnectedPage.ConnectToFacebook();
            Start.Until(() => panel.friendsPage.showing, 60);
            Start.Frames(5);
            Assert.True(AuthService.HasFacebookAuthentication);
            Assert.Equal(hard, ServerHard);
            Assert.Empty(Start.Exceptions());
        }
    
        [Fact]
        public void Share_screen_poses_the_character_and_shares_a_screenshot_with_text() => Isolated.Run(typeof(SocialTests), nameof(Share));

        internal static void Share()
        {
            Start.ReturningPlayer(player =>
            {
                player.EndlessHighScore = 5000;
                player.EndlessRaceCount = 3;
            });
            ShareScreen share = UIManager.instance.shareScreen;
            UIManager.instance.topBarScreen.OnShowShareScreen();
            Start.Frames(2);
            Assert.True(share.showing);
            // Opening the share screen sets the SharePose animator bool on the player rig within
            // two frames.
            Assert.True(GameManager.Player.rig.GetComponent<UnityEngine.Animator>().GetBool("SharePose"));
            Assert.Equal(5000L.ToString("N0", System.Globalization.CultureInfo.InstalledUICulture), share.highScoreLabel.text);

            // The locker room's camera moves to the share pose (1.5 s); on arrival the screenshot and the text go to the share sheet.
            Assert.Null(NativeShare.LastShare);
            Assert.True(LockerRoomManger.instance.shareBackground.activeSelf);
            // LastShare stays null until the camera reaches the pose, so waiting on it covers the
            // move.
            Start.Until(() => NativeShare.LastShare != null, 120);
            NativeShare.ShareRequest shared = NativeShare.LastShare;
            Assert.Equal("Can you beat my run? Race me!", shared.Text);
            Assert.Equal("Race me", shared.Subject);
            // The URL is the Android store link from settings. The image, loaded back from
            // ImagePath, is a screenshot as wide as the screen.
            Assert.Equal(SettingsService.Settings.androidAppStoreLink, shared.Url);
            Assert.Equal(UnityEngine.Screen.width, LoadPng(shared.ImagePath).width);
            Assert.True(share.backButton.activeSelf);

            // Closing must delete the screenshot file, clear SharePose and return to the locker
            // room screen.
            share.OnClose();
            Start.Frames(5);
            Assert.False(share.showing);
            Assert.False(System.IO.File.Exists(shared.ImagePath));
            Assert.False(GameManager.Player.rig.GetComponent<UnityEngine.Animator>().GetBool("SharePose"));
            Assert.Equal(UIEvents.UIScreen.LockerRoomScreen, UIEvents.currScreen);
            Assert.Empty(Start.Exceptions());
        }

        private static UnityEngine.Texture2D LoadPng(string path)
        {
            // The 2x2 size is only initial. LoadImage resizes the texture to the PNG's dimensions,
            // and it returns false if the bytes cannot be decoded.
            var texture = new UnityEngine.Texture2D(2, 2);
            Assert.True(texture.LoadImage(System.IO.File.ReadAllBytes(path)));
            return texture;
        }

        [Fact]
        public void Everyplay_records_then_replays_and_shares_the_last_recording() => Isolated.Run(typeof(SocialTests), nameof(Video));

        internal static void Video()
        {
            Start.ReturningPlayer();
            MenuTopBarScreen topBar = UIManager.instance.topBarScreen;
            topBar.OnPlayLastRecording();
            // With nothing recorded, playing the last recording only logs. Each step below is
            // checked by the last log line.
            Assert.Equal("[Log] Everyplay: no recording to play", Start.Log[Start.Log.Count - 1]);

            bool started = false, stopped = false;
            // Handlers are attached before recording so both events are seen. Start and stop run
            // back to back with no frames.
            Everyplay.RecordingStarted += () => started = true;
            Everyplay.RecordingStopped += () => stopped = true;
            topBar.OnStartRecording();
            topBar.OnStopRecording();
            Assert.True(started && stopped);
            topBar.OnPlayLastRecording();
            Assert.Equal("[Log] Everyplay: playing the last recording", Start.Log[Start.Log.Count - 1]);
            topBar.OnShowSharingModal();
            Assert.Equal("[Log] Everyplay: sharing the last recording", Start.Log[Start.Log.Count - 1]);
            Assert.Empty(Start.Exceptions());
        }
    }
}
