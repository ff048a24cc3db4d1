// GameSparks stand-in (stand-in server): race sessions (RACE_START, RACE_END / RACE_END_2), the race
// rewards (coins, XP, level-ups), doubling them after an ad, endless continues and level-up unlocks.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private void RegisterRaceHandlers()
        {
            eventHandlers["RACE_START"] = RaceStart;
            eventHandlers["RACE_END"] = RaceEnd;
            eventHandlers["RACE_END_2"] = RaceEnd;
            eventHandlers["DOUBLE_RACE_REWARDS"] = DoubleRaceRewards;
            eventHandlers["ENDLESS_CONTINUE"] = EndlessContinue;
        }

        /// <summary>Opens a race session and takes the entry cost (ticket or event fee).</summary>
        private void RaceStart(GSData request, Answer answer)
        {
            string mode = request.GetString("RACE_TYPE") ?? "streak";
            string sessionId = NewId();
            GSData session = Obj(
                "mode", mode,
                "arena", Str(request, "ARENA_ID"),
                "level", Str(request, "LEVEL_ID"),
                "tier", Str(request, "LEAGUE_NAME"),
                "boss", Flag(request, "BOSS_MODE"),
                "eventId", Str(request, "EVENT_ID"),
                "opponentId", Str(request, "OPPONENT_ID"),
                "qualification", Flag(request, "LEAGUE_QUALIFICATION"),
                "start", Now);

            bool training = false;
            switch (mode)
            {
                case "career":
                    // A career race takes one of the (purple) race tickets the client checks before it starts.
                    training = !Player.TryDebit("currency5", 1);
                    break;
                case "endless":
                    training = !Player.TryDebit("currency3", 1);
                    break;
                case "league":
                    if (!Flag(request, "LEAGUE_QUALIFICATION"))
                    {
                        training = !Player.TryDebit("currency5", 1);
                    }
                    break;
                case "special-event":
                    GSData meta = Content.FindEvent(Str(request, "EVENT_ID"));
                    if (meta == null)
                    {
                        answer.Fail("EVENT_ID", "INVALID");
                        return;
                    }
                    if (!PayEventFee(meta))
                    {
                        answer.Fail("error", "no-funds");
                        return;
                    }
                    break;
            }
            session.Set("training", training);

            if (mode == "career" && Flag(request, "BOSS_MODE"))
            {
                session.Set("bossLevel", FindBossFor(Str(request, "ARENA_ID"), Str(request, "LEAGUE_NAME"), Str(request, "LEVEL_ID")));
            }
            Player.Sessions[sessionId] = session;

            answer.Set("sessionId", sessionId);
            answer.Set("trainingMode", training);
            if (!Player.LetterCompleted && (mode == "career" || mode == "endless"))
            {
                answer.Set("letterSpawned", Player.LetterCount);
            }
            if (mode == "league" && Flag(request, "LEAGUE_QUALIFICATION"))
            {
                answer.Set("qualifications", LeagueQualificationsLeft());
            }
            if (mode == "endless")
            {
                answer.Set("powerUps", PowerUpsList());
                answer.Set("opponentsList", EndlessOpponents());
            }
        }

        /// <summary>The boss level whose streak the raced level belongs to.</summary>
        private string FindBossFor(string arenaId, string tier, string levelId)
        {
            GSData arena = Content.FindArena(arenaId);
            int tierIndex = Math.Max(0, TierIndex(tier));
            string fallback = levelId;
            foreach (GSData def in TierLevels(arena, tierIndex))
            {
                if (Int(def, "streak") <= 0)
                {
                    continue;
                }
                string bossId = def.GetString("id");
                fallback = bossId;
                GSData progress = LevelProgress(Player, arenaId, TierNames[tierIndex], bossId, false);
                List<string> playlist = progress == null ? null : progress.GetStringList("levels");
                int current = progress == null ? 0 : Int(progress, "currentStreak");
                if (playlist != null && current < playlist.Count && playlist[current] == levelId)
                {
                    return bossId;
                }
            }
            return fallback;
        }

        private List<object> EndlessOpponents()
        {
            var list = new List<object>();
            foreach (GSData bot in Content.Bots)
            {
                list.Add(Obj("displayName", Str(bot, "name"), "faceBookId", string.Empty, "score", Int(bot, "endless"), "isSelf", false));
            }
            list.Add(Obj("displayName", Player.DisplayName, "faceBookId", string.Empty, "score", Player.EndlessHighScore, "isSelf", true));
            list.Sort((a, b) => Int((GSData)b, "score").CompareTo(Int((GSData)a, "score")));
            return list;
        }

        /// <summary>Closes a race session: progress, coins, XP, and the endOfRace update.</summary>
        private void RaceEnd(GSData request, Answer answer)
        {
            string sessionId = request.GetString("SESSION_KEY");
            GSData session;
            if (sessionId == null || !Player.Sessions.TryGetValue(sessionId, out session))
            {
                answer.Fail("SESSION_KEY", "INVALID_SESSION");
                return;
            }
            Player.Sessions.Remove(sessionId);

            string mode = Str(session, "mode");
            int finishPos = Int(request, "FINISH_POS");
            long finishTime = Long(request, "FINISH_TIME");
            int score = request.ContainsKey("SCORE") ? Int(request, "SCORE") : Int(request, "TOTAL_SCORE");
            int coins = request.ContainsKey("COUNT_COIN") ? Int(request, "COUNT_COIN") : Int(request, "TOTAL_COIN");
            var result = new GSData();
            result.Set("total_score", score);
            result.Set("bossMode", Flag(session, "boss"));

            if (Flag(session, "training"))
            {
                result.Set("playerProgressSaved", false);
                result.Set("coin_received", 0);
                result.Set("fame_received", 0);
                result.Set("position_coins_recieved", 0);
                result.Set("coin", Player.Balance("currency2"));
                answer.Set("result", result);
                return;
            }

            // Mode-specific progress.
            switch (mode)
            {
                case "career":
                    result.Set("careerData", CareerRaceEnd(session, finishPos, finishTime));
                    break;
                case "league":
                    result.Set("league", Obj("progression", LeagueRaceEnd(session, finishPos, finishTime)));
                    break;
                case "special-event":
                    result.Set("eventResult", EventRaceEnd(session, finishPos, finishTime));
                    break;
                case "endless":
                    bool best = score > Player.EndlessHighScore;
                    Player.EndlessRaceCount++;
                    if (best)
                    {
                        Player.EndlessHighScore = score;
                        Push(Obj("@class", ".NewHighScoreMessage", "leaderboardShortCode", "GLOBAL_ENDLESS_LEADERBOARD", "playerId", Player.UserId));
                    }
                    result.Set("endlessData", Obj("highScore", Player.EndlessHighScore, "raceCount", Player.EndlessRaceCount));
                    break;
            }

            // Coins: picked up, plus the position bonus (a race's, not an endless run's), times the tier and energizer multipliers.
            GSData raceRules = Content.Race;
            float scModifier = mode == "career" ? TierMultiplier(Str(session, "arena"), Math.Max(0, TierIndex(Str(session, "tier")))) : 1f;
            if (Player.EnergizerEnd > Now)
            {
                scModifier *= Int(Content.Energizer, "bonus", 2);
            }
            List<int> positionCoins = raceRules.GetIntList("positionCoins") ?? new List<int>();
            int positionBonus = mode != "endless" && finishPos >= 1 && finishPos <= positionCoins.Count ? positionCoins[finishPos - 1] : 0;
            long coinReceived = (long)Math.Round((coins * Math.Max(1, Int(raceRules, "coinValue", 1)) + positionBonus) * scModifier);
            long xp = request.ContainsKey("TOTAL_XP") ? Long(request, "TOTAL_XP") : (long)Math.Floor(score * (raceRules.GetFloat("xpPerScore") ?? 0.01f));
            xp = Math.Max(1, xp);

            long coinBefore = Player.Balance("currency2");
            Player.Currencies["currency2"] = coinBefore + coinReceived;
            long gemsBefore = Player.Balance("currency1");
            int levelBefore = Player.Level;
            List<object> xpData = Player.AddXp(xp);
            bool levelUp = Player.Level > levelBefore;

            Player.Count("races");
            if (finishPos == 1)
            {
                Player.Count("wins");
            }
            Player.LastRaceReward = Obj("coins", coinReceived, "xp", xp, "doubled", false);

            result.Set("coin_received", coinReceived);
            result.Set("fame_received", xp);
            result.Set("position_coins_recieved", positionBonus);
            result.Set("playerProgressSaved", true);
            result.Set("coin", Player.Balance("currency2"));
            result.Set("xp_modifier", 1.0);
            result.Set("sc_modifier", scModifier);
            result.Set("XpData", xpData);
            answer.Set("result", result);

            GSData update = Obj(
                "reason", "endOfRace",
                "levelUp", levelUp,
                "XP", Obj("newXP", Player.Xp),
                "coin", Obj("debit", 0, "credit", coinReceived, "balance", Player.Balance("currency2")),
                "gems", Obj("debit", 0, "credit", Player.Balance("currency1") - gemsBefore, "balance", Player.Balance("currency1")),
                "energy", Player.BalanceData("currency3", 0, 0));
            if (levelUp)
            {
                update.Set("level", Player.StatsData());
            }
            PushScript("MSG_USERUPDATE", update);
            CheckAchievements();
        }

        /// <summary>Credits the last race's coins and XP once more (after a rewarded ad).</summary>
        private void DoubleRaceRewards(GSData request, Answer answer)
        {
            GSData last = Player.LastRaceReward;
            if (last == null || Flag(last, "doubled"))
            {
                answer.Fail("error", "NOTHING_TO_DOUBLE");
                return;
            }
            last.Set("doubled", true);
            long coins = Long(last, "coins");
            Player.Credit("currency2", coins);
            answer.Set("doubleCoinReward", coins * 2);
            answer.Set("latestCoinReward", coins);
            answer.Set("newBalance", Player.Balance("currency2"));
            answer.Set("latestFameReward", Long(last, "xp"));
            answer.Set("XpData", Player.AddXp(Long(last, "xp")));
        }

        /// <summary>Charges CONF_GLOBAL.endlessContinueCost[min(TRIES, n-1)].</summary>
        private void EndlessContinue(GSData request, Answer answer)
        {
            List<GSData> costs = Items(Content.PropertySet.GetGSData("CONF_GLOBAL"), "endlessContinueCost");
            if (costs.Count == 0)
            {
                return;
            }
            GSData cost = costs[Math.Max(0, Math.Min(Int(request, "TRIES"), costs.Count - 1))];
            if (!Player.TryDebit(Str(cost, "currencyType", "hardCurrency"), Int(cost, "cost")))
            {
                answer.Fail("error", "no-funds");
                return;
            }
            Player.Count("endlessContinues");
        }

        /// <summary>What a new player level opens: arenas and crew members.</summary>
        internal void OnLevelUp(int level)
        {
            UnlockArenasForLevel(level);
            UnlockCrewForLevel(level);
            Push(Obj("@class", ".ScriptMessage", "extCode", "MSG_LEVELUP", "messageId", NewId(), "data", new GSData(),
                "scriptData", Obj(
                    "prev_level", level - 1, "curr_level", level, "current_XP", Player.Xp,
                    "prev_level_limit", Player.LevelLimit(level - 1), "curr_level_limit", Player.LevelLimit(level),
                    "next_level", level + 1, "next_level_limit", Player.LevelLimit(level + 1),
                    "next_next_level", level + 2, "next_next_level_limit", Player.LevelLimit(level + 2))));
        }
    }
}
