// GameSparks stand-in (stand-in server): the league: seasons and cooldowns, qualification, the board
// of the player's instance (the player and the content's bots), trophies, ghost replacement and
// tier advancement.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private const string SeasonTimer = "leagueSeason";
        private const string CooldownTimer = "leagueCooldown";
        private const string InstanceTimer = "leagueInstance";

        private void RegisterLeagueHandlers()
        {
            eventHandlers["LEAGUE_GET_RANK"] = LeagueGetRank;
            eventHandlers["LOAD_LEAGUE"] = LoadLeague;
            eventHandlers["LEAGUE_LOAD_BOARD"] = (r, a) => a.Set("players", LeagueBoard());
            eventHandlers["LEAGUE_REPLACE_GHOST"] = LeagueReplaceGhost;
            eventHandlers["LEAGUE_BUY_QUALIFICATION"] = LeagueBuyQualification;
            eventHandlers["LEAGUE_BUY_ADVANCEMENT"] = LeagueBuyAdvancement;
        }

        /// <summary>A new league player: the bottom division (division 0 is the top), not yet qualified, the first season running.</summary>
        internal void InitLeague(PlayerState player)
        {
            GSData rules = Content.League;
            int bottom = Math.Max(0, Items(rules, "divisions").Count - 1);
            player.Counters["topDivision"] = bottom;
            player.League = Obj(
                "isNewPlayer", true,
                "division", bottom,
                "previousDivision", bottom,
                "missedSeasons", 0,
                "previousRanking", -1,
                "maxAdvancementTier", Int(rules, "maxAdvancementTier", 10),
                "costToAdvance", Int(rules, "costToAdvance", 15),
                "winIncrement", Int(rules, "winIncrement", 3),
                "loseIncrement", Int(rules, "loseIncrement", 1),
                "seasonId", Int(rules, "seasonId", 1));
            StartSeason(player);
        }

        /// <summary>A season starts: no instance, trophies, history, advancement or entered ghost yet, the qualifications to race, its timer running.</summary>
        private void StartSeason(PlayerState player)
        {
            GSData league = player.League;
            league.Set("state", "season");
            league.Set("instanceId", string.Empty);
            league.Remove("ghostId");
            league.Remove("ghostTime");
            league.Set("trophies", 0);
            league.Set("ranking", -1);
            league.Set("history", new List<object>());
            league.Set("defeatedPlayerIds", new List<object>());
            league.Set("qualifications", Int(Content.League, "qualificationsNeeded", 1));
            league.Set("advancementTier", 0);
            player.Timers[SeasonTimer] = new ServerTimer { End = Now + Int(Content.League, "seasonSeconds", 1209600) };
        }

        internal int LeagueDivision()
        {
            return Int(Player.League, "division");
        }

        internal string LeagueState()
        {
            RefreshLeague();
            return Str(Player.League, "state", "season");
        }

        internal int LeagueQualificationsLeft()
        {
            return Int(Player.League, "qualifications");
        }

        private bool InInstance => !string.IsNullOrEmpty(Player.League.GetString("instanceId"));

        /// <summary>
        /// Ends a season when its timer is up (rewards, promotion: a negative one moves up towards division 0) and
        /// starts the next after the cooldown; each new timer is pushed to the client.
        /// </summary>
        private void RefreshLeague()
        {
            GSData rules = Content.League;
            GSData league = Player.League;
            string state = Str(league, "state", "season");
            if (state == "season" && !Player.Timers.ContainsKey(SeasonTimer))
            {
                int rank = LeagueRank();
                int division = LeagueDivision();
                GSData tier = DivisionTierFor(division, rank + 1);
                if (tier != null)
                {
                    GrantLeagueRewards(tier.GetGSData("rewards"));
                }
                int divisionCount = Items(Content.League, "divisions").Count;
                int promotion = tier == null ? 0 : Int(tier, "promotion");
                league.Set("previousDivision", division);
                league.Set("division", Math.Max(0, Math.Min(divisionCount - 1, division + promotion)));
                Player.Counters["topDivision"] = Math.Min(Player.Counter("topDivision"), LeagueDivision());
                league.Set("previousRanking", rank);
                if (!InInstance)
                {
                    league.Set("missedSeasons", Int(league, "missedSeasons") + 1);
                }
                league.Set("state", "cooldown");
                Player.Timers[CooldownTimer] = new ServerTimer { End = Now + Int(rules, "cooldownSeconds", 86400) };
                PushTimer(CooldownTimer);
                PushScript("MSG_LEAGUE", Obj("reason", "season_end"));
            }
            else if (state == "cooldown" && !Player.Timers.ContainsKey(CooldownTimer))
            {
                league.Set("seasonId", Int(league, "seasonId") + 1);
                StartSeason(Player);
                PushTimer(SeasonTimer);
                PushScript("MSG_LEAGUE", Obj("reason", "season_start"));
            }
            else if (InInstance && state == "season" && !Player.Timers.ContainsKey(InstanceTimer) && league.GetBoolean("instanceTimerSet") == true)
            {
                league.Set("instanceTimerSet", false);
                PushScript("MSG_LEAGUE", Obj("reason", "instance_timer_expired"));
            }
        }

        /// <summary>Tells the client of a league timer just started (MSG_TIMERS timer_created).</summary>
        private void PushTimer(string shortCode)
        {
            ServerTimer timer = Player.Timers[shortCode];
            GSData data = TimerData(shortCode, timer.End, timer.CanBeSkipped);
            data.Set("reason", "timer_created");
            PushScript("MSG_TIMERS", data);
        }

        private GSData DivisionTierFor(int division, int rank)
        {
            foreach (GSData d in Items(Content.League, "divisions"))
            {
                if (Int(d, "number") != division)
                {
                    continue;
                }
                foreach (GSData tier in Items(d, "tiers"))
                {
                    if (rank >= Int(tier, "startRank") && rank <= Int(tier, "endRank"))
                    {
                        return tier;
                    }
                }
            }
            return null;
        }

        private void GrantLeagueRewards(GSData rewards)
        {
            if (rewards == null)
            {
                return;
            }
            Player.Credit("currency1", Int(rewards, "HC"));
            Player.Credit("currency2", Int(rewards, "SC"));
            string crate = rewards.GetString("lootCrate");
            if (!string.IsNullOrEmpty(crate))
            {
                for (int i = 0; i < Math.Max(1, Int(rewards, "lootCrateQuantity", 1)); i++)
                {
                    GiveCrate(CrateRarity(crate));
                }
            }
            string item = rewards.GetString("item");
            if (!string.IsNullOrEmpty(item))
            {
                GiveItem(item);
            }
        }

        /// <summary>The instance board: the player (when in an instance) and the bots, most trophies first.</summary>
        private List<object> LeagueBoard()
        {
            var rows = new List<GSData>();
            foreach (GSData bot in Content.Bots)
            {
                rows.Add(Obj("playerId", Str(bot, "id"), "ghostId", "bot-ghost-" + Str(bot, "id"), "displayName", Str(bot, "name"),
                    "countryCode", Str(bot, "country"), "level", Int(bot, "level"), "trophies", Int(bot, "trophies")));
            }
            if (InInstance)
            {
                rows.Add(Obj("playerId", Player.UserId, "ghostId", Str(Player.League, "ghostId"), "displayName", Player.DisplayName,
                    "countryCode", Player.Country, "level", Player.Level, "trophies", Int(Player.League, "trophies")));
            }
            rows.Sort((a, b) => Int(b, "trophies").CompareTo(Int(a, "trophies")));
            return new List<object>(rows);
        }

        /// <summary>Rank in the instance as the client counts it, the board index (0 for the top), or -1 when not in one.</summary>
        private int LeagueRank()
        {
            if (!InInstance)
            {
                return -1;
            }
            List<object> board = LeagueBoard();
            for (int i = 0; i < board.Count; i++)
            {
                if (((GSData)board[i]).GetString("playerId") == Player.UserId)
                {
                    return i;
                }
            }
            return -1;
        }

        private void LeagueGetRank(GSData request, Answer answer)
        {
            string state = LeagueState();
            answer.Set("rank", LeagueRank());
            answer.Set("division", LeagueDivision());
            answer.Set("seasonId", Int(Player.League, "seasonId"));
            answer.Set("state", state);
        }

        private GSData LeagueProgressionData()
        {
            GSData progression = Copy(Player.League);
            progression.Remove("state");
            progression.Remove("seasonId");
            progression.Remove("instanceTimerSet");
            progression.Set("ranking", LeagueRank());
            return progression;
        }

        private void LoadLeague(GSData request, Answer answer)
        {
            GSData rules = Content.League;
            var result = new GSData();
            string state = LeagueState();
            if (Flag(request, "DIVISIONS"))
            {
                List<GSData> divisions = Items(Content.League, "divisions");
                divisions.Sort((a, b) => Int(a, "number").CompareTo(Int(b, "number")));
                result.Set("divisions", CopyAll(divisions));
            }
            result.Set("progression", LeagueProgressionData());
            if (Flag(request, "SEASON"))
            {
                result.Set("season", Obj("id", Int(Player.League, "seasonId"), "isActive", state == "season", "levels", CopyAll(Items(rules, "levels"))));
            }
            result.Set("seasonTimerId", SeasonTimer);
            result.Set("cooldownTimerId", CooldownTimer);
            result.Set("maxTickets", Player.LeagueTicketLimit);
            result.Set("requalifyCost", Int(rules, "requalifyCost", 10));
            result.Set("replaceGhostCost", Int(rules, "replaceGhostCost", 5));
            result.Set("state", state);
            ServerTimer timer;
            if (Player.Timers.TryGetValue(InstanceTimer, out timer))
            {
                result.Set("instanceTimer", TimerData(InstanceTimer, timer.End, false));
            }
            answer.Set("result", result);
        }

        /// <summary>Applies a league race (qualification or against an opponent); returns the progression.</summary>
        internal GSData LeagueRaceEnd(GSData session, int finishPos, long finishTime)
        {
            GSData league = Player.League;
            league.Set("isNewPlayer", false);
            if (Flag(session, "qualification") || !InInstance)
            {
                // Each qualification race uses one of the qualifications left; a top-three finish qualifies.
                league.Set("qualifications", Math.Max(0, Int(league, "qualifications") - 1));
                if (finishPos >= 1 && finishPos <= 3)
                {
                    if (!InInstance)
                    {
                        league.Set("instanceId", NewId());
                        league.Set("trophies", 0);
                        league.Set("instanceTimerSet", true);
                        Player.Timers[InstanceTimer] = new ServerTimer { End = Now + Int(Content.League, "instanceSeconds", 259200) };
                    }
                }
            }
            else if (Str(league, "state", "season") == "season")
            {
                // A race against an opponent counts while the season runs; one ending after it wins nothing.
                bool won = finishPos == 1;
                int gained = won ? Int(league, "winIncrement", 3) : Int(league, "loseIncrement", 1);
                int trophies = Math.Max(0, Int(league, "trophies") + gained);
                string opponent = Str(session, "opponentId");
                league.Set("previousRanking", LeagueRank());
                league.Set("trophies", trophies);
                List<object> history = league.GetObjectList("history") ?? new List<object>();
                foreach (object entry in history)
                {
                    ((GSData)entry).Set("active", false);
                }
                history.Add(Obj("opponentId", opponent, "won", won, "trophiesWon", gained, "trophies", trophies, "active", true));
                league.Set("history", history);
                if (won && !string.IsNullOrEmpty(opponent))
                {
                    List<object> defeated = league.GetObjectList("defeatedPlayerIds") ?? new List<object>();
                    if (!defeated.Contains(opponent))
                    {
                        defeated.Add(opponent);
                    }
                    league.Set("defeatedPlayerIds", defeated);
                }
                Player.Count("leagueTrophies", Math.Max(0, gained));
            }
            league.Set("ranking", LeagueRank());
            return LeagueProgressionData();
        }

        private void LeagueReplaceGhost(GSData request, Answer answer)
        {
            string ghostId = request.GetString("GHOST_ID");
            GSData ghost = Player.Ghosts.Find(g => IdOf(g) == ghostId);
            if (ghost == null)
            {
                answer.Set("result", Obj("success", false));
                return;
            }
            bool free = Flag(request, "QUALIFICATION") || string.IsNullOrEmpty(Player.League.GetString("ghostId"));
            if (!free && !Player.TryDebit("currency1", Int(Content.League, "replaceGhostCost", 5)))
            {
                answer.Set("result", Obj("success", false));
                return;
            }
            Player.League.Set("ghostId", ghostId);
            Player.League.Set("ghostTime", Long(ghost, "finishTime"));
            answer.Set("result", Obj("success", true));
        }

        private void LeagueBuyQualification(GSData request, Answer answer)
        {
            if (!Player.TryDebit("currency1", Int(Content.League, "requalifyCost", 10)))
            {
                answer.Set("success", false);
                return;
            }
            Player.League.Set("qualifications", Int(Content.League, "qualificationsNeeded", 1));
            Player.League.Set("instanceId", string.Empty);
            answer.Set("success", true);
        }

        private void LeagueBuyAdvancement(GSData request, Answer answer)
        {
            int tier = Int(Player.League, "advancementTier");
            if (tier >= Int(Player.League, "maxAdvancementTier", 10) || !Player.TryDebit("currency1", Int(Player.League, "costToAdvance", 15)))
            {
                answer.Set("success", false);
                return;
            }
            Player.League.Set("advancementTier", tier + 1);
            answer.Set("success", true);
            PushScript("MSG_LEAGUE", Obj("reason", "advancement_tier", "advancementTier", tier + 1,
                "winTrophies", Int(Player.League, "winIncrement", 3), "loseTrophies", Int(Player.League, "loseIncrement", 1)));
        }
    }
}
