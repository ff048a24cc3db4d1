// GameSparks stand-in (stand-in server): leaderboards, ranked from the player's own results and the
// content's bots (their times come from each level's par time and the bot's skill).
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private void RegisterLeaderboardHandlers()
        {
            requestHandlers["LeaderboardDataRequest"] = (r, a) => LeaderboardData(r, a, false);
            requestHandlers["SocialLeaderboardDataRequest"] = (r, a) => LeaderboardData(r, a, true);
            // AroundMeLeaderboardRequest is answered like a plain board here, from the top
            // entries, whereas GameSparks returns the entries around the player's own position.
            requestHandlers["AroundMeLeaderboardRequest"] = (r, a) => LeaderboardData(r, a, false);
        }

        /// <summary>A board's top entries; the social board holds the player's friends who play (none here) and the player.</summary>
        private void LeaderboardData(GSData request, Answer answer, bool social)
        {
            string shortCode = request.GetString("leaderboardShortCode");
            if (string.IsNullOrEmpty(shortCode))
            {
                answer.Fail("leaderboardShortCode", "REQUIRED");
                return;
            }
            int count = Math.Max(1, Int(request, "entryCount", 100));
            List<object> rows = LeaderboardRows(shortCode, social);
            answer.Top("leaderboardShortCode", shortCode);
            // The request's offset is ignored and the page always starts at the first row, unlike
            // GameSparks's LeaderboardDataRequest, which starts at the given offset.
            answer.Top("data", rows.GetRange(0, Math.Min(count, rows.Count)));
            int first = Int(request, "includeFirst");
            if (first > 0)
            {
                answer.Top("first", rows.GetRange(0, Math.Min(first, rows.Count)));
            }
        }

        /// <summary>The ranked rows of a board: time boards ascending, score boards descending.</summary>
        internal List<object> LeaderboardRows(string shortCode, bool social)
        {
            string tracker;
            bool lowerIsBetter;
            long? own;
            Func<GSData, long> botValue;
            string country = null;
            string[] parts = shortCode.Split('.');

            if (shortCode.StartsWith("LB_RACE_RESULTS_GLOBAL") && parts.Length >= 5)
            {
                string tier = parts[2];
                string levelId = parts[4];
                tracker = "FINISH_TIME";
                lowerIsBetter = true;
                own = BestCareerTime(levelId, tier);
                // Higher tiers are faster: 4 s off the par time per tier.
                long par = Math.Max(10000L, Long(Content.LevelParTimes, levelId, 60000) - 4000L * Math.Max(0, TierIndex(tier)));
                botValue = bot => BotTime(bot, par);
            }
            else if (shortCode.Contains("ENDLESS_LEADERBOARD"))
            {
                tracker = "SCORE";
                lowerIsBetter = false;
                own = Player.EndlessRaceCount > 0 ? (long?)Player.EndlessHighScore : null;
                botValue = bot => Long(bot, "endless");
                if (parts.Length >= 3 && parts[1] == "NATIONALITY")
                {
                    country = parts[2];
                }
            }
            else
            {
                GSData meta = Content.Events.Find(e => e.GetGSData("leaderboardSettings")?.GetString("shortCode") == shortCode);
                if (meta == null)
                {
                    return new List<object>();
                }
                // A countdown event's times are the time left: more is better.
                long countdown = EventCountdown(meta) * 1000L;
                tracker = Str(meta.GetGSData("leaderboardSettings"), "trackerKey", "FINISH_TIME");
                lowerIsBetter = tracker.Contains("TIME") && countdown == 0;
                long best = Long(EventProgressFor(EventId(meta)), "bestTime");
                own = best > 0 ? (long?)best : null;
                string levelId = meta.GetGSData("raceTrack")?.GetGSData("level")?.GetString("id") ?? string.Empty;
                long par = Long(Content.LevelParTimes, levelId, 60000);
                botValue = bot => countdown > 0 ? Math.Max(0, countdown - BotTime(bot, par)) : BotTime(bot, par);
            }

            var rows = new List<GSData>();
            if (!social)
            {
                foreach (GSData bot in Content.Bots)
                {
                    if (country != null && bot.GetString("country") != country)
                    {
                        continue;
                    }
                    rows.Add(Obj("userId", Str(bot, "id"), "userName", Str(bot, "name"), "country", Str(bot, "country"),
                        tracker, botValue(bot), "USER_LEVEL", Int(bot, "level"), "COUNTRY_FLAG", Str(bot, "country")));
                }
            }
            if (own.HasValue && (country == null || country == Player.Country))
            {
                rows.Add(Obj("userId", Player.UserId, "userName", Player.DisplayName, "country", Player.Country,
                    tracker, own.Value, "USER_LEVEL", Player.Level + 1, "COUNTRY_FLAG", Player.Country));
            }
            rows.Sort((a, b) => lowerIsBetter ? Long(a, tracker).CompareTo(Long(b, tracker)) : Long(b, tracker).CompareTo(Long(a, tracker)));
            var result = new List<object>();
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].Set("rank", i + 1);
                result.Add(rows[i]);
            }
            return result;
        }

        /// <summary>A bot's time for a run of that time: scaled by the bot's skill (1 when it has none).</summary>
        internal static long BotTime(GSData bot, long time)
        {
            return (long)(time * (bot.GetDouble("skill") ?? 1.0));
        }

        private long? BestCareerTime(string levelId, string tier)
        {
            long best = 0;
            foreach (var arenaPair in Player.Career.BaseData)
            {
                GSData level = (arenaPair.Value as GSData)?.GetGSData(tier.ToUpperInvariant())?.GetGSData(levelId);
                long time = level == null ? 0 : Long(level, "time");
                if (time > 0 && (best == 0 || time < best))
                {
                    best = time;
                }
            }
            return best > 0 ? (long?)best : null;
        }
    }
}
