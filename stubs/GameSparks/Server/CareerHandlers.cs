// GameSparks stand-in (stand-in server): career content and progression (levels unlocked by medals,
// arenas by player level, boss streaks with their retry timers).
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        internal static readonly string[] TierNames = { "REGULAR", "PRO", "ELITE", "MASTER" };

        private void RegisterCareerHandlers()
        {
            eventHandlers["LOAD_CAREER"] = LoadCareer;
            eventHandlers["BOSS_RESUME"] = BossResume;
            eventHandlers["BOSS_SKIP"] = BossSkip;
            eventHandlers["BOSS_ABORT"] = BossAbort;
        }

        /// <summary>Opens the first level of every arena the starting level allows.</summary>
        internal void InitCareer(PlayerState player)
        {
            foreach (GSData arena in Content.Arenas)
            {
                if (Int(arena, "levelRequired") <= player.Level)
                {
                    UnlockFirstLevel(player, arena, 0);
                }
            }
        }

        internal static int TierIndex(string tier)
        {
            int number;
            if (int.TryParse(tier, out number))
            {
                return number;
            }
            return Array.IndexOf(TierNames, (tier ?? string.Empty).ToUpperInvariant());
        }

        /// <summary>The arena's tier at that index, or null.</summary>
        private static GSData Tier(GSData arena, int tierIndex)
        {
            List<GSData> tiers = Items(arena, "tiers");
            return tierIndex >= 0 && tierIndex < tiers.Count ? tiers[tierIndex] : null;
        }

        internal List<GSData> TierLevels(GSData arena, int tierIndex)
        {
            return Items(Tier(arena, tierIndex), "levels");
        }

        /// <summary>The tier's bonusMultiplier (1 when absent).</summary>
        internal float TierMultiplier(string arenaId, int tierIndex)
        {
            return Tier(Content.FindArena(arenaId), tierIndex)?.GetFloat("bonusMultiplier") ?? 1f;
        }

        /// <summary>The level's progression entry (creating the arena and tier nodes when asked).</summary>
        internal GSData LevelProgress(PlayerState player, string arenaId, string tier, string levelId, bool create)
        {
            GSData arenaNode = player.Career.GetGSData(arenaId);
            if (arenaNode == null)
            {
                if (!create)
                {
                    return null;
                }
                arenaNode = new GSData();
                player.Career.Set(arenaId, arenaNode);
            }
            GSData tierNode = arenaNode.GetGSData(tier);
            if (tierNode == null)
            {
                if (!create)
                {
                    return null;
                }
                tierNode = new GSData();
                arenaNode.Set(tier, tierNode);
            }
            GSData level = tierNode.GetGSData(levelId);
            if (level == null && create)
            {
                level = Obj("position", 0, "plays", 0, "time", 0L, "currentStreak", 0);
                tierNode.Set(levelId, level);
            }
            return level;
        }

        private void UnlockFirstLevel(PlayerState player, GSData arena, int tierIndex)
        {
            List<GSData> levels = TierLevels(arena, tierIndex);
            if (levels.Count > 0)
            {
                UnlockLevel(player, arena, tierIndex, levels[0]);
            }
        }

        private void UnlockLevel(PlayerState player, GSData arena, int tierIndex, GSData levelDef)
        {
            string arenaId = arena.GetString("id");
            string levelId = levelDef.GetString("id");
            if (LevelProgress(player, arenaId, TierNames[tierIndex], levelId, false) != null)
            {
                return;
            }
            GSData level = LevelProgress(player, arenaId, TierNames[tierIndex], levelId, true);
            int streak = Int(levelDef, "streak");
            if (streak > 0)
            {
                level.Set("levels", BossPlaylist(arena, tierIndex, levelDef));
            }
        }

        /// <summary>The levels of a boss streak: the other levels of the tier in turn, ending with the boss level.</summary>
        private List<object> BossPlaylist(GSData arena, int tierIndex, GSData bossDef)
        {
            int streak = Math.Max(1, Int(bossDef, "streak"));
            var others = new List<string>();
            foreach (GSData level in TierLevels(arena, tierIndex))
            {
                if (level.GetString("id") != bossDef.GetString("id"))
                {
                    others.Add(level.GetString("id"));
                }
            }
            var playlist = new List<object>();
            for (int i = 0; i < streak - 1; i++)
            {
                playlist.Add(others.Count > 0 ? others[i % others.Count] : bossDef.GetString("id"));
            }
            playlist.Add(bossDef.GetString("id"));
            return playlist;
        }

        private void LoadCareer(GSData request, Answer answer)
        {
            answer.Set("arenas", CopyAll(Content.Arenas));
            answer.Set("bonuses", Copy(Content.Career.GetGSData("bonuses")) ?? new GSData());
            GSData progression = Copy(Player.Career);
            string path = request.GetString("PATH");
            if (!string.IsNullOrEmpty(path))
            {
                string arenaId = path.Split('.')[0];
                progression = Obj(arenaId, Copy(Player.Career.GetGSData(arenaId)) ?? new GSData());
            }
            answer.Set("progression", progression);
        }

        /// <summary>Applies a finished career race; returns the progression to send back.</summary>
        internal GSData CareerRaceEnd(GSData session, int finishPos, long finishTime)
        {
            string arenaId = Str(session, "arena");
            int tierIndex = Math.Max(0, TierIndex(Str(session, "tier", "REGULAR")));
            string tier = TierNames[tierIndex];
            GSData arena = Content.FindArena(arenaId);
            if (arena == null)
            {
                return Copy(Player.Career);
            }
            if (Flag(session, "boss"))
            {
                BossRaceEnd(arena, tierIndex, Str(session, "bossLevel"), finishPos, finishTime);
                return Copy(Player.Career);
            }
            string levelId = Str(session, "level");
            GSData level = LevelProgress(Player, arenaId, tier, levelId, true);
            RecordResult(level, finishPos, finishTime);
            if (finishPos >= 1 && finishPos <= 3)
            {
                AfterMedal(arena, tierIndex, levelId);
            }
            return Copy(Player.Career);
        }

        private void RecordResult(GSData level, int finishPos, long finishTime)
        {
            level.Set("plays", Int(level, "plays") + 1);
            int position = Int(level, "position");
            if (finishPos > 0 && (position == 0 || finishPos < position))
            {
                level.Set("position", finishPos);
            }
            long best = Long(level, "time");
            if (finishTime > 0 && (best == 0 || finishTime < best))
            {
                level.Set("time", finishTime);
            }
        }

        /// <summary>Opens the next level, or the next tier when every level of this one has a medal.</summary>
        private void AfterMedal(GSData arena, int tierIndex, string levelId)
        {
            List<GSData> levels = TierLevels(arena, tierIndex);
            int index = levels.FindIndex(l => l.GetString("id") == levelId);
            if (index >= 0 && index + 1 < levels.Count)
            {
                bool isNew = LevelProgress(Player, arena.GetString("id"), TierNames[tierIndex], levels[index + 1].GetString("id"), false) == null;
                UnlockLevel(Player, arena, tierIndex, levels[index + 1]);
                if (isNew)
                {
                    PushScript("MSG_UNLOCK", Obj("reason", "level_unlocked", "unlockLevel", Player.Level));
                    if (Int(levels[index + 1], "streak") > 0)
                    {
                        PushScript("MSG_UNLOCK", Obj("reason", "boss_unlocked", "bossShortCode", levels[index + 1].GetString("id"), "leagueName", TierNames[tierIndex]));
                    }
                }
            }
            foreach (GSData level in levels)
            {
                GSData progress = LevelProgress(Player, arena.GetString("id"), TierNames[tierIndex], level.GetString("id"), false);
                int position = progress == null ? 0 : Int(progress, "position");
                if (position < 1 || position > 3)
                {
                    return;
                }
            }
            int next = tierIndex + 1;
            if (next < TierNames.Length && TierLevels(arena, next).Count > 0)
            {
                bool isNew = Player.Career.GetGSData(arena.GetString("id"))?.GetGSData(TierNames[next]) == null;
                UnlockFirstLevel(Player, arena, next);
                if (isNew)
                {
                    PushScript("MSG_UNLOCK", Obj("reason", "league_unlocked", "leagueName", TierNames[next], "unlockLevel", Player.Level));
                }
            }
        }

        private GSData FindLevelDef(GSData arena, int tierIndex, string levelId)
        {
            return TierLevels(arena, tierIndex).Find(l => l.GetString("id") == levelId);
        }

        private void BossRaceEnd(GSData arena, int tierIndex, string bossId, int finishPos, long finishTime)
        {
            GSData bossDef = FindLevelDef(arena, tierIndex, bossId);
            GSData boss = LevelProgress(Player, arena.GetString("id"), TierNames[tierIndex], bossId, true);
            if (bossDef == null)
            {
                return;
            }
            int streak = Math.Max(1, Int(bossDef, "streak"));
            if (finishPos == 1)
            {
                int current = Int(boss, "currentStreak") + 1;
                boss.Set("currentStreak", current);
                if (current >= streak)
                {
                    // A beaten boss keeps its full streak: the client shows it completed (currentStreak == streak).
                    RecordResult(boss, 1, finishTime);
                    string reward = bossDef.GetString("reward");
                    if (!string.IsNullOrEmpty(reward))
                    {
                        GrantReward(Obj("shortCode", reward, "amount", 1));
                    }
                    AfterMedal(arena, tierIndex, bossId);
                }
                return;
            }
            // Streak broken: the boss waits behind a timer unless the player resumes or skips.
            string timerId = arena.GetString("id") + "_" + TierNames[tierIndex] + "_" + bossId + "_BOSS";
            boss.Set("plays", Int(boss, "plays") + 1);
            boss.Set("timer", timerId);
            Player.Timers[timerId] = new ServerTimer { End = Now + Int(Content.Career, "bossRetrySeconds", 1800), CanBeSkipped = true };
            PushScript("MSG_BOSS_DUEL", Obj(
                "subject", "boss_streak_fail",
                "arenaShortCode", arena.GetString("id"),
                "leagueName", TierNames[tierIndex],
                "levelShortCode", bossId,
                "costToResume", Int(Content.Career, "bossResumeCost", 10),
                "levels", boss.GetObjectList("levels") ?? new List<object>()));
        }

        /// <summary>The boss entry of a tier that is waiting behind a timer (or the named level).</summary>
        private GSData FindBlockedBoss(string arenaId, string tier, string levelId, out string bossId)
        {
            bossId = levelId;
            GSData tierNode = Player.Career.GetGSData(arenaId)?.GetGSData(tier);
            if (tierNode == null)
            {
                return null;
            }
            if (levelId != null && tierNode.GetGSData(levelId)?.GetString("timer") != null)
            {
                return tierNode.GetGSData(levelId);
            }
            foreach (var pair in tierNode.BaseData)
            {
                GSData level = pair.Value as GSData;
                if (level != null && level.GetString("timer") != null)
                {
                    bossId = pair.Key;
                    return level;
                }
            }
            return null;
        }

        private void ClearBossTimer(GSData boss)
        {
            string timer = boss.GetString("timer");
            if (timer != null)
            {
                Player.Timers.Remove(timer);
                boss.Remove("timer");
            }
        }

        private void BossResume(GSData request, Answer answer)
        {
            string bossId;
            string tier = Str(request, "LEAGUE_NAME", "REGULAR").ToUpperInvariant();
            GSData boss = FindBlockedBoss(Str(request, "ARENA_SHORT_CODE"), tier, request.GetString("LEVEL_SHORT_CODE"), out bossId);
            if (boss == null)
            {
                answer.Set("success", false);
                return;
            }
            if (!Flag(request, "WATCHED_AD") && !Player.TryDebit("currency1", Int(Content.Career, "bossResumeCost", 10)))
            {
                answer.Set("success", false);
                answer.Fail("error", "no-funds");
                return;
            }
            ClearBossTimer(boss);
            answer.Set("success", true);
            answer.Set("careerProgression", Copy(Player.Career));
        }

        private void BossSkip(GSData request, Answer answer)
        {
            string bossId;
            string tier = Str(request, "LEAGUE_NAME", "REGULAR").ToUpperInvariant();
            string arenaId = Str(request, "ARENA_SHORT_CODE");
            GSData boss = FindBlockedBoss(arenaId, tier, null, out bossId);
            if (boss == null)
            {
                answer.Fail("error", "NO_BOSS_TIMER");
                return;
            }
            // The price the client shows for the timer's time left (TimerService.GetCostToSkip).
            ServerTimer timer;
            int cost = Player.Timers.TryGetValue(boss.GetString("timer"), out timer) ? SkipCost((int)Math.Ceiling(timer.End - Now)) : 0;
            if (!Player.TryDebit("currency1", cost))
            {
                answer.Fail("error", "no-funds");
                return;
            }
            ClearBossTimer(boss);
            boss.Set("currentStreak", 0);
            answer.Set("careerProgression", Obj(arenaId, Copy(Player.Career.GetGSData(arenaId))));
        }

        private void BossAbort(GSData request, Answer answer)
        {
            string sessionId = request.GetString("SESSION_ID");
            GSData session;
            if (sessionId != null && Player.Sessions.TryGetValue(sessionId, out session) && Flag(session, "boss"))
            {
                Player.Sessions.Remove(sessionId);
                GSData arena = Content.FindArena(Str(session, "arena"));
                int tierIndex = Math.Max(0, TierIndex(Str(session, "tier")));
                GSData boss = LevelProgress(Player, Str(session, "arena"), TierNames[tierIndex], Str(session, "bossLevel"), false);
                if (arena != null && boss != null)
                {
                    boss.Set("currentStreak", 0);
                    ClearBossTimer(boss);
                }
            }
            answer.Set("result", Obj("careerData", Copy(Player.Career)));
        }

        /// <summary>When a boss timer runs out the boss is ready again (MSG_BOSSREACTIVATED).</summary>
        private void TickCareer()
        {
            foreach (var arenaPair in Player.Career.BaseData)
            {
                GSData arenaNode = arenaPair.Value as GSData;
                if (arenaNode == null)
                {
                    continue;
                }
                foreach (var tierPair in arenaNode.BaseData)
                {
                    GSData tierNode = tierPair.Value as GSData;
                    if (tierNode == null)
                    {
                        continue;
                    }
                    foreach (var levelPair in tierNode.BaseData)
                    {
                        GSData level = levelPair.Value as GSData;
                        string timer = level == null ? null : level.GetString("timer");
                        if (timer != null && !Player.Timers.ContainsKey(timer))
                        {
                            level.Remove("timer");
                            level.Set("currentStreak", 0);
                            PushScript("MSG_BOSSREACTIVATED", Obj("subject", "boss_reactivated", "career", Obj(arenaPair.Key, Copy(arenaNode))));
                        }
                    }
                }
            }
        }

        /// <summary>Arenas the new level opens (MSG_UNLOCK arena_unlocked).</summary>
        private void UnlockArenasForLevel(int level)
        {
            foreach (GSData arena in Content.Arenas)
            {
                string arenaId = arena.GetString("id");
                if (Int(arena, "levelRequired") <= level && Player.Career.GetGSData(arenaId) == null)
                {
                    UnlockFirstLevel(Player, arena, 0);
                    PushScript("MSG_UNLOCK", Obj("reason", "arena_unlocked", "unlockLevel", level, "arenaShortCode", arenaId,
                        "career", Obj(arenaId, Copy(Player.Career.GetGSData(arenaId)))));
                }
            }
        }

        internal int CareerLevelsPlayed()
        {
            return CountLevels(p => Int(p, "plays") > 0);
        }

        internal int CareerGoldMedals()
        {
            return CountLevels(p => Int(p, "position") == 1);
        }

        private int CountLevels(Func<GSData, bool> test)
        {
            int count = 0;
            foreach (var arenaPair in Player.Career.BaseData)
            {
                foreach (var tierPair in ((GSData)arenaPair.Value).BaseData)
                {
                    foreach (var levelPair in ((GSData)tierPair.Value).BaseData)
                    {
                        if (test((GSData)levelPair.Value))
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }
    }
}
