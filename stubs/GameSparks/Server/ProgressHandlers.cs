// GameSparks stand-in (stand-in server): achievements, daily bonuses, daily missions, the player
// mission tiers, daily letters, the inbox, highlight trails and the timer list.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private const double Day = 86400.0;

        private void RegisterProgressHandlers()
        {
            eventHandlers["LOAD_ACHIEVEMENTS"] = (r, a) => a.Set("Achievements", AchievementsList());
            eventHandlers["ACHIEVEMENT_CLAIM"] = AchievementClaim;
            eventHandlers["DAILY_BONUSES_LOAD"] = DailyBonusesLoad;
            eventHandlers["DAILY_BONUSES_CLAIM"] = (r, a) => a.Set("DailyBonuses", DailyBonusesData());
            eventHandlers["DAILY_MISSION_LOAD"] = (r, a) => a.Set("DailyMissions", DailyMissionsList());
            eventHandlers["DAILY_MISSION_CLAIM"] = DailyMissionClaim;
            eventHandlers["PLAYER_MISSION_UPDATE"] = MissionUpdate;
            eventHandlers["PLAYER_MISSION_SKIP"] = MissionSkipPlayer;
            eventHandlers["PLAYER_SET_LETTER"] = SetLetter;
            eventHandlers["PLAYER_GET_LETTER"] = (r, a) => a.Set("currentDailyLetter", LetterData());
            eventHandlers["MESSAGE_CLAIM"] = MessageClaim;
            eventHandlers["TRAILS_GET"] = (r, a) => a.Set("trails", CopyAll(Player.Trails));
            eventHandlers["TRAILS_REMOVE"] = TrailsRemove;
            eventHandlers["TIMERS_GET"] = (r, a) => a.Set("timers", TimersList());
        }

        // ------------------------------------------------------------------ achievements

        private int AchievementValue(string tracker)
        {
            switch (tracker)
            {
                case "goldMedals": return CareerGoldMedals();
                default: return Player.Counter(tracker);
            }
        }

        /// <summary>One entry per tier of each achievement, claimed or not (the client shows the next one to claim).</summary>
        private List<object> AchievementsList()
        {
            var list = new List<object>();
            foreach (GSData def in Content.Achievements)
            {
                list.AddRange(AchievementEntries(def));
            }
            return list;
        }

        private List<GSData> AchievementEntries(GSData def)
        {
            string baseCode = Str(def, "base");
            List<GSData> tiers = Items(def, "tiers");
            int claimed;
            Player.AchievementsClaimed.TryGetValue(baseCode, out claimed);
            int value = AchievementValue(Str(def, "tracker"));
            var entries = new List<GSData>();
            for (int tierIndex = 0; tierIndex < tiers.Count; tierIndex++)
            {
                GSData tier = tiers[tierIndex];
                int max = Math.Max(1, Int(tier, "max", 1));
                string shortCode = baseCode + "_TIER_" + (tierIndex + 1);
                GSData achievement = Obj("shortCode", shortCode, "name", Str(def, "name"), "description", Str(def, "description"));
                foreach (string award in new[] { "currency1Award", "currency2Award", "currency6Award" })
                {
                    if (tier.ContainsKey(award))
                    {
                        achievement.Set(award, Int(tier, award));
                    }
                }
                if (tier.GetGSData("virtualGoodAward") != null)
                {
                    achievement.Set("virtualGoodAward", Copy(tier.GetGSData("virtualGoodAward")));
                }
                entries.Add(Obj(
                    "shortCode", shortCode,
                    "achievement", achievement,
                    "progress", Obj("current", Math.Min(value, max), "max", max, "level", tierIndex + 1,
                        "completed", value >= max, "claimed", claimed > tierIndex, "currentUncapped", value)));
            }
            return entries;
        }

        /// <summary>The tiers the player was already told about (a trail each), so each completion is announced once.</summary>
        private readonly HashSet<string> announcedAchievements = new HashSet<string>();

        /// <summary>
        /// Announces every newly completed tier: a highlight trail, and MSG_ACHIEVEMENTS so the client reloads.
        /// The reward waits for the player's claim (ACHIEVEMENT_CLAIM).
        /// </summary>
        internal void CheckAchievements()
        {
            foreach (GSData def in Content.Achievements)
            {
                foreach (GSData entry in AchievementEntries(def))
                {
                    string shortCode = Str(entry, "shortCode");
                    GSData progress = entry.GetGSData("progress");
                    if (progress.GetBoolean("completed") == true && progress.GetBoolean("claimed") != true && announcedAchievements.Add(shortCode))
                    {
                        AddTrail("achievement", Obj("shortCode", shortCode));
                        PushScript("MSG_ACHIEVEMENTS", Obj("reason", "achievements_reload", "trail", Copy(Player.Trails[Player.Trails.Count - 1])));
                    }
                }
            }
        }

        /// <summary>Credits a completed tier once, the tiers of an achievement in their order.</summary>
        private void AchievementClaim(GSData request, Answer answer)
        {
            string shortCode = request.GetString("shortCode");
            GSData def = Content.Achievements.Find(d => AchievementEntries(d).Exists(e => Str(e, "shortCode") == shortCode));
            if (def == null)
            {
                answer.Fail("shortCode", "NOT_FOUND");
                answer.Set("Achievements", AchievementsList());
                return;
            }
            string baseCode = Str(def, "base");
            int claimed;
            Player.AchievementsClaimed.TryGetValue(baseCode, out claimed);
            List<GSData> entries = AchievementEntries(def);
            int tierIndex = entries.FindIndex(e => Str(e, "shortCode") == shortCode);
            if (tierIndex < claimed)
            {
                answer.Fail("shortCode", "ALREADY_CLAIMED");
            }
            else if (tierIndex > claimed)
            {
                answer.Fail("shortCode", "LOCKED");
            }
            else if (entries[tierIndex].GetGSData("progress").GetBoolean("completed") != true)
            {
                answer.Fail("shortCode", "NOT_COMPLETED");
            }
            else
            {
                GSData tier = Items(def, "tiers")[tierIndex];
                Player.Credit("currency1", Int(tier, "currency1Award"));
                Player.Credit("currency2", Int(tier, "currency2Award"));
                if (Int(tier, "currency6Award") > 0)
                {
                    Player.AddXp(Int(tier, "currency6Award"));
                    PushScript("MSG_USERUPDATE", Obj("reason", "XP", "newXP", Player.Xp));
                }
                string good = tier.GetGSData("virtualGoodAward")?.GetString("shortCode");
                if (!string.IsNullOrEmpty(good))
                {
                    GrantReward(Obj("shortCode", good));
                }
                Player.AchievementsClaimed[baseCode] = claimed + 1;
                CheckAchievements();
            }
            answer.Set("Achievements", AchievementsList());
        }

        internal int AchievementsCompleted()
        {
            int total = 0;
            foreach (var pair in Player.AchievementsClaimed)
            {
                total += pair.Value;
            }
            return total;
        }

        // ------------------------------------------------------------------ daily bonuses

        private int DayIndex => (int)Math.Floor((Now - ClockStart) / Day);

        /// <summary>On the first load of a day the day's bonus (and streak bonus) is credited; that load says claimedToday false.</summary>
        private void DailyBonusesLoad(GSData request, Answer answer)
        {
            int today = DayIndex;
            if (Player.LastBonusDay < today)
            {
                List<GSData> days = Items(Content.DailyBonuses, "days");
                Player.BonusStreakNumber = Player.LastBonusDay == today - 1 ? Player.BonusStreakNumber + 1 : 1;
                Player.BonusDaysNumber = days.Count == 0 ? 0 : Player.BonusDaysNumber % days.Count + 1;
                Player.LastBonusDay = today;
                if (Player.BonusDaysNumber > 0)
                {
                    GrantDailyBonus(days[Player.BonusDaysNumber - 1]);
                }
                List<GSData> streak = Items(Content.DailyBonuses, "streak");
                if (streak.Count > 0)
                {
                    GrantDailyBonus(streak[TodayBonusIndex(streak, Player.BonusStreakNumber)]);
                }
                answer.Set("DailyBonuses", DailyBonusesData(false));
                Player.BonusClaimedToday = true;
                return;
            }
            answer.Set("DailyBonuses", DailyBonusesData());
        }

        private void GrantDailyBonus(GSData bonus)
        {
            string type = Str(bonus, "type");
            if (type == "loot" || bonus.ContainsKey("crate"))
            {
                GiveCrate(CrateRarity(Str(bonus, "crate", "LOOT_CRATE_COMMON")));
                return;
            }
            Player.Credit(type, Int(bonus, "amount"));
        }

        private GSData DailyBonusesData(bool? claimedToday = null)
        {
            bool claimed = claimedToday ?? Player.BonusClaimedToday;
            return Obj(
                "streak", BonusList("streak", Player.BonusStreakNumber, claimed),
                "days", BonusList("days", Player.BonusDaysNumber, claimed),
                "streakNumber", Player.BonusStreakNumber,
                "daysNumber", Player.BonusDaysNumber,
                "claimedToday", claimed);
        }

        /// <summary>Today's entry: the last whose day the count has reached (past the last day, the last one goes on).</summary>
        private static int TodayBonusIndex(List<GSData> entries, int current)
        {
            int todayIndex = 0;
            for (int i = 0; i < entries.Count; i++)
            {
                if (Int(entries[i], "day") <= current)
                {
                    todayIndex = i;
                }
            }
            return todayIndex;
        }

        /// <summary>The bonus list: the entries before today's claimed, exactly one today entry (claimed once today's claim is).</summary>
        private List<object> BonusList(string section, int current, bool claimedToday)
        {
            var list = new List<object>();
            List<GSData> entries = Items(Content.DailyBonuses, section);
            int todayIndex = TodayBonusIndex(entries, current);
            for (int i = 0; i < entries.Count; i++)
            {
                GSData entry = Copy(entries[i]);
                entry.Set("claimed", i < todayIndex || (i == todayIndex && claimedToday));
                entry.Set("today", i == todayIndex);
                list.Add(entry);
            }
            return list;
        }

        // The day the daily missions run for, the counters when it began, and the missions claimed that day.
        private int dailyMissionDay;
        private readonly Dictionary<string, int> dailyMissionBase = new Dictionary<string, int>();
        private readonly HashSet<string> dailyMissionsClaimed = new HashSet<string>();

        /// <summary>On a new day the missions start again from the player's counters of that moment.</summary>
        private void RollDailyMissions()
        {
            if (DayIndex <= dailyMissionDay)
            {
                return;
            }
            dailyMissionDay = DayIndex;
            dailyMissionsClaimed.Clear();
            dailyMissionBase.Clear();
            foreach (var pair in Player.Counters)
            {
                dailyMissionBase[pair.Key] = pair.Value;
            }
        }

        /// <summary>One entry per daily mission of the content, with today's progress on its tracker.</summary>
        private List<object> DailyMissionsList()
        {
            RollDailyMissions();
            var list = new List<object>();
            foreach (GSData def in Content.DailyMissions)
            {
                string shortCode = Str(def, "base") + "_TIER_1";
                string tracker = Str(def, "tracker");
                int start;
                dailyMissionBase.TryGetValue(tracker, out start);
                int max = Math.Max(1, Int(def, "max", 1));
                int current = Math.Max(0, Player.Counter(tracker) - start);
                list.Add(Obj("shortCode", shortCode, "current", Math.Min(current, max), "max", max, "level", 1,
                    "completed", current >= max, "claimed", dailyMissionsClaimed.Contains(shortCode),
                    "rewardCurrency", Str(def, "rewardCurrency"), "rewardAmount", Int(def, "rewardAmount")));
            }
            return list;
        }

        /// <summary>Credits a completed daily mission once a day.</summary>
        private void DailyMissionClaim(GSData request, Answer answer)
        {
            string shortCode = request.GetString("shortCode");
            GSData mission = DailyMissionsList().ConvertAll(m => (GSData)m).Find(m => Str(m, "shortCode") == shortCode);
            if (mission == null)
            {
                answer.Fail("shortCode", "NOT_FOUND");
            }
            else if (mission.GetBoolean("claimed") == true)
            {
                answer.Fail("shortCode", "ALREADY_CLAIMED");
            }
            else if (mission.GetBoolean("completed") != true)
            {
                answer.Fail("shortCode", "NOT_COMPLETED");
            }
            else
            {
                dailyMissionsClaimed.Add(shortCode);
                Player.Credit(Str(mission, "rewardCurrency") == "HC" ? "currency1" : "currency2", Int(mission, "rewardAmount"));
            }
            answer.Set("DailyMissions", DailyMissionsList());
        }

        // ------------------------------------------------------------------ player missions

        internal void InitMissions(PlayerState player)
        {
            player.MissionTierIndex = 0;
            player.MissionTier = NewMissionTier(0);
            player.LetterPeriodEnd = 0;
        }

        private GSData NewMissionTier(int index)
        {
            List<GSData> tiers = Items(Content.Missions, "tiers");
            if (index < 0 || index >= tiers.Count)
            {
                return null;
            }
            GSData tier = Copy(tiers[index]);
            GSData missions = tier.GetGSData("missions") ?? new GSData();
            foreach (var pair in missions.BaseData)
            {
                GSData mission = (GSData)pair.Value;
                mission.Set("count", 0);
                mission.Set("completed", false);
                mission.Set("tries", 0);
            }
            return tier;
        }

        internal GSData MissionTierData()
        {
            return Copy(Player.MissionTier);
        }

        private void MissionUpdate(GSData request, Answer answer)
        {
            string id = request.GetString("MID");
            GSData mission = Player.MissionTier?.GetGSData("missions")?.GetGSData(id ?? string.Empty);
            if (mission == null)
            {
                answer.Fail("MID", "NOT_FOUND");
                return;
            }
            if (mission.GetBoolean("completed") == true)
            {
                return;
            }
            int target = Math.Max(1, Int(mission, "target", 1));
            int count = Math.Min(target, Int(mission, "count") + Math.Max(0, Int(request, "INCREMENT")));
            mission.Set("count", count);
            mission.Set("tries", Int(mission, "tries") + 1);
            if (Flag(request, "COMPLETED") || count >= target)
            {
                CompletePlayerMission(id, mission);
            }
            else
            {
                // The progress is counted: the client restarts its unsent increment from the stored count.
                PushScript("MSG_PLAYER_MISSION", Obj("reason", "mission_reset", "missionId", id, "mission", Copy(mission)));
            }
        }

        /// <summary>Skips a mission for its costToSkip in coins (the client's missing MissionService.SkipMission).</summary>
        private void MissionSkipPlayer(GSData request, Answer answer)
        {
            string id = request.GetString("MID");
            GSData mission = Player.MissionTier?.GetGSData("missions")?.GetGSData(id ?? string.Empty);
            if (mission == null || mission.GetBoolean("completed") == true)
            {
                answer.Fail("MID", "NOT_FOUND");
                return;
            }
            if (!Player.TryDebit("currency2", Int(mission, "costToSkip")))
            {
                answer.Fail("error", "no-funds");
                return;
            }
            mission.Set("count", Int(mission, "target", 1));
            CompletePlayerMission(id, mission);
        }

        /// <summary>Marks a mission done; when the whole tier is done, grants its rewards and moves to the next tier.</summary>
        private void CompletePlayerMission(string id, GSData mission)
        {
            mission.Set("completed", true);
            PushScript("MSG_PLAYER_MISSION", Obj("reason", "mission_completed", "missionId", id));
            foreach (var pair in Player.MissionTier.GetGSData("missions").BaseData)
            {
                if (((GSData)pair.Value).GetBoolean("completed") != true)
                {
                    return;
                }
            }
            foreach (GSData reward in Items(Player.MissionTier.GetGSData("nextTier"), "rewards"))
            {
                GrantReward(reward);
            }
            GSData next = NewMissionTier(Player.MissionTierIndex + 1);
            if (next != null)
            {
                Player.MissionTierIndex++;
                Player.MissionTier = next;
                PushScript("MSG_PLAYER_MISSION", Obj("reason", "new_mission_tier", "missionTierData", MissionTierData(), "lastMissionId", id));
            }
        }

        // ------------------------------------------------------------------ daily letters

        /// <summary>Starts a new letter period (hashCode = period number) when the last one ended.</summary>
        internal void RefreshLetters(PlayerState player, double now)
        {
            double period = Math.Max(60, Int(Content.DailyLetters, "periodSeconds", 86400));
            if (now < player.LetterPeriodEnd)
            {
                return;
            }
            long index = (long)Math.Floor((now - ClockStart) / period);
            player.LetterCount = 0;
            player.LetterCompleted = false;
            player.LetterHashCode = (int)(index + 1);
            player.LetterPeriodEnd = ClockStart + (index + 1) * period;
            player.Timers["dailyLetterTimer"] = new ServerTimer { End = player.LetterPeriodEnd, HashCode = player.LetterHashCode };
        }

        internal GSData LetterData()
        {
            GSData letter = Obj("letter", Player.LetterCount, "hashCode", Player.LetterHashCode, "completed", Player.LetterCompleted);
            List<GSData> rewards = Items(Content.DailyLetters, "rewards");
            if (rewards.Count > 0)
            {
                letter.Set("rewards", CopyAll(rewards));
            }
            return letter;
        }

        private void SetLetter(GSData request, Answer answer)
        {
            int letters = Math.Max(1, Int(Content.DailyLetters, "letters", 5));
            int count = Math.Max(0, Math.Min(letters, Int(request, "LETTER")));
            if (!Player.LetterCompleted && count > Player.LetterCount)
            {
                Player.LetterCount = count;
                if (count >= letters)
                {
                    Player.LetterCompleted = true;
                    Player.Count("dailyLetters");
                    foreach (GSData reward in Items(Content.DailyLetters, "rewards"))
                    {
                        GrantReward(reward);
                    }
                }
            }
            answer.Set("result", LetterData());
        }

        // ------------------------------------------------------------------ inbox

        private void MessageClaim(GSData request, Answer answer)
        {
            string id = request.GetString("id");
            GSData message = Player.Messages.Find(m => IdOf(m) == id);
            if (message == null)
            {
                answer.Fail("id", "NOT_FOUND");
            }
            else if (message.GetBoolean("claimed") == true)
            {
                answer.Fail("id", "ALREADY_CLAIMED");
            }
            else
            {
                message.Set("claimed", true);
                foreach (GSData reward in Items(message, "rewards"))
                {
                    GrantReward(reward);
                }
            }
            answer.Set("messages", CopyAll(Player.Messages));
        }

        // ------------------------------------------------------------------ trails and timers

        /// <summary>Adds a highlight trail (something new for the player to look at) and returns it.</summary>
        internal GSData AddTrail(string type, GSData data)
        {
            GSData trail = Obj("_id", Oid(NewId()), "type", type, "data", data ?? new GSData());
            Player.Trails.Add(trail);
            return trail;
        }

        private void TrailsRemove(GSData request, Answer answer)
        {
            string id = request.GetString("TRAIL_ID");
            int removed = Player.Trails.RemoveAll(t => IdOf(t) == id);
            if (removed == 0)
            {
                answer.Fail("TRAIL_ID", "NOT_FOUND");
            }
        }

        /// <summary>Every running timer (the client completes any it does not see).</summary>
        private List<object> TimersList()
        {
            var list = new List<object>();
            foreach (var pair in Player.Timers)
            {
                if (pair.Value.End <= Now)
                {
                    continue;
                }
                GSData timer = TimerData(pair.Key, pair.Value.End, pair.Value.CanBeSkipped);
                if (pair.Value.HashCode.HasValue)
                {
                    timer.Set("hashCode", pair.Value.HashCode.Value);
                }
                list.Add(timer);
            }
            return list;
        }
    }
}
