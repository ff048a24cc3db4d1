// GameSparks stand-in (stand-in server): special events: their list, progress and end, entry fees, and
// the stages (with rewards) a player reaches by racing in them.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private static readonly string[] ServerOnlyEventKeys = { "durationSeconds", "maxTries" };

        private void RegisterEventHandlers()
        {
            eventHandlers["EVENT_LIST"] = EventList;
            eventHandlers["EVENT_INFO"] = EventInfo;
        }

        private static string EventId(GSData meta)
        {
            return IdOf(meta) ?? string.Empty;
        }

        /// <summary>Events run from the server clock's start for their durationSeconds.</summary>
        private double EventEnd(GSData meta)
        {
            return ClockStart + Int(meta, "durationSeconds", 604800);
        }

        private bool EventActive(GSData meta)
        {
            return meta.GetBoolean("active") != false && Now < EventEnd(meta);
        }

        /// <summary>Tells the player once of each live event whose time has run out (MSG_EVENTS event_end).</summary>
        private void RefreshEvents()
        {
            foreach (GSData e in Content.Events)
            {
                if (e.GetBoolean("active") != false && Now >= EventEnd(e) && Player.EndedEvents.Add(EventId(e)))
                {
                    PushScript("MSG_EVENTS", Obj("reason", "event_end", "eventId", EventId(e)));
                }
            }
        }

        /// <summary>The seconds of the event's countdown modifier (its races send the time left as FINISH_TIME), or 0.</summary>
        private static int EventCountdown(GSData meta)
        {
            GSData countdown = Items(meta, "gameplaySettings").Find(s => s.GetString("key") == "countdown");
            return countdown == null ? 0 : Int(countdown, "value");
        }

        private GSData EventProgressFor(string eventId)
        {
            GSData progress;
            if (!Player.EventProgress.TryGetValue(eventId, out progress))
            {
                progress = Obj("count", 0, "tries", 0, "stage", -1, "bestTime", 0L);
                Player.EventProgress[eventId] = progress;
            }
            return progress;
        }

        private void EventList(GSData request, Answer answer)
        {
            bool meta = !request.ContainsKey("INC_META") || Flag(request, "INC_META");
            bool progress = !request.ContainsKey("INC_PROGRESS") || Flag(request, "INC_PROGRESS");
            var events = new List<object>();
            var progressList = new List<object>();
            foreach (GSData e in Content.Events)
            {
                if (meta)
                {
                    GSData copy = Copy(e);
                    foreach (string key in ServerOnlyEventKeys)
                    {
                        copy.Remove(key);
                    }
                    copy.Set("active", EventActive(e));
                    copy.Set("ended", Now >= EventEnd(e));
                    events.Add(copy);
                }
                if (progress)
                {
                    progressList.Add(EventProgressData(e));
                }
            }
            if (meta)
            {
                answer.Set("events", events);
            }
            if (progress)
            {
                answer.Set("eventsProgressData", progressList);
            }
        }

        private GSData EventProgressData(GSData meta)
        {
            string id = EventId(meta);
            GSData state = EventProgressFor(id);
            List<GSData> tiers = Items(meta.GetGSData("playerProgression"), "tiers");
            int maxCount = tiers.Count > 0 ? Int(tiers[tiers.Count - 1], "target") : 0;
            GSData data = Obj(
                "eventId", id,
                "progress", Obj(
                    "count", Int(state, "count"),
                    "maxCount", maxCount,
                    // The stage in progress as the client reads it: -1 before the first race, numStages once all are reached.
                    "currentStage", Int(state, "count") == 0 ? -1 : Int(state, "stage", -1) + 1,
                    "numStages", tiers.Count,
                    "numTries", Math.Max(0, Int(meta, "maxTries", 10) - Int(state, "tries"))));
            if (Long(state, "bestTime") > 0)
            {
                data.Set("leaderboardData", Obj("rank", EventRank(meta), "value", Long(state, "bestTime")));
            }
            return data;
        }

        private int EventRank(GSData meta)
        {
            string shortCode = meta.GetGSData("leaderboardSettings")?.GetString("shortCode");
            foreach (object row in LeaderboardRows(shortCode ?? string.Empty, false))
            {
                if (((GSData)row).GetString("userId") == Player.UserId)
                {
                    return Int((GSData)row, "rank");
                }
            }
            return 0;
        }

        private void EventInfo(GSData request, Answer answer)
        {
            int active = 0;
            double firstEnd = double.MaxValue;
            foreach (GSData e in Content.Events)
            {
                if (EventActive(e))
                {
                    active++;
                    firstEnd = Math.Min(firstEnd, EventEnd(e));
                }
            }
            answer.Set("numActiveEvents", active);
            if (active > 0)
            {
                Player.Timers["eventTimer"] = new ServerTimer { End = firstEnd };
                answer.Set("timerId", "eventTimer");
            }
        }

        /// <summary>Checks that every entry fee can be paid, then pays them.</summary>
        internal bool PayEventFee(GSData meta)
        {
            List<GSData> fees = Items(meta, "entryFee");
            foreach (GSData fee in fees)
            {
                if (Player.Balance(Str(fee, "type")) < Int(fee, "amount"))
                {
                    return false;
                }
            }
            foreach (GSData fee in fees)
            {
                Player.TryDebit(Str(fee, "type"), Int(fee, "amount"));
            }
            return true;
        }

        /// <summary>Counts the race, keeps the best time (the most time left in a countdown event), grants newly reached stages and returns the eventResult.</summary>
        internal GSData EventRaceEnd(GSData session, int finishPos, long finishTime)
        {
            string id = Str(session, "eventId");
            GSData meta = Content.FindEvent(id);
            GSData result = Obj("eventId", id);
            if (meta == null)
            {
                return result;
            }
            GSData state = EventProgressFor(id);
            state.Set("tries", Int(state, "tries") + 1);
            state.Set("count", Int(state, "count") + 1);
            long best = Long(state, "bestTime");
            if (finishTime > 0 && (best == 0 || (EventCountdown(meta) > 0 ? finishTime > best : finishTime < best)))
            {
                state.Set("bestTime", finishTime);
            }
            List<GSData> tiers = Items(meta.GetGSData("playerProgression"), "tiers");
            int stage = Int(state, "stage", -1);
            while (stage + 1 < tiers.Count && Int(state, "count") >= Int(tiers[stage + 1], "target"))
            {
                stage++;
                foreach (GSData reward in Items(tiers[stage], "rewards"))
                {
                    GrantReward(reward);
                }
                Player.Count("eventStages");
                PushScript("MSG_EVENTS", Obj("reason", "event_stage_increased", "eventId", id, "newStage", stage));
            }
            state.Set("stage", stage);
            GSData track = meta.GetGSData("raceTrack");
            if (track != null)
            {
                result.Set("raceTrack", Copy(track));
            }
            return result;
        }
    }
}
