// GameSparks stand-in (stand-in server): the crew (trainer, loot, boost), their timed missions,
// mission rewards, shuttles and the booster. A member on a mission takes one of the player's
// shuttles until the mission ends; more shuttles are bought with hard currency, one a crew member.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private static readonly string[] CrewIds = { "trainer", "loot", "boost" };

        private void RegisterCrewHandlers()
        {
            eventHandlers["MISSION_START"] = MissionStart;
            eventHandlers["MISSION_SKIP"] = MissionSkip;
            eventHandlers["MISSION_CLAIM"] = MissionClaim;
            eventHandlers["CREW_GETALL"] = (r, a) => a.Set("crew", CrewData());
            eventHandlers["CREW_SHUTTLE"] = BuyShuttle;
        }

        /// <summary>Copies the crew from the content; members open by player level.</summary>
        internal void InitCrew(PlayerState player)
        {
            foreach (string id in CrewIds)
            {
                GSData member = Copy(Content.Crew.GetGSData(id));
                if (member == null)
                {
                    continue;
                }
                member.Set("shortCode", id);
                member.Set("onMission", false);
                member.Set("inventory", new List<object>());
                member.Set("unlocked", member.GetBoolean("unlocked") == true || Int(member, "unlock_level") <= player.Level);
                player.Crew.Set(id, member);
            }
        }

        /// <summary>A crew member as the client reads it: server-only reward data removed, ETA on the active mission.</summary>
        internal GSData ClientMember(string id)
        {
            GSData member = Copy(Player.Crew.GetGSData(id));
            if (member == null)
            {
                return null;
            }
            GSData missions = member.GetGSData("missions");
            if (missions != null)
            {
                foreach (var pair in missions.BaseData)
                {
                    GSData mission = pair.Value as GSData;
                    if (mission == null)
                    {
                        continue;
                    }
                    mission.Remove("reward");
                    string active;
                    ServerTimer timer = MissionTimer(id);
                    if (Player.CrewMissionActive.TryGetValue(id, out active) && active == pair.Key && timer != null)
                    {
                        mission.Set("ETA", TimerData(MissionTimerId(id), timer.End, true));
                    }
                }
            }
            return member;
        }

        private static string MissionTimerId(string crewId)
        {
            return crewId + "Mission";
        }

        /// <summary>The timer of the member's running mission (it ends when the mission does), or null.</summary>
        private ServerTimer MissionTimer(string crewId)
        {
            ServerTimer timer;
            return crewId != null && Player.Timers.TryGetValue(MissionTimerId(crewId), out timer) ? timer : null;
        }

        /// <summary>{trainer, loot, boost} as the client reads them.</summary>
        internal GSData CrewData()
        {
            var crew = new GSData();
            foreach (string id in CrewIds)
            {
                GSData member = ClientMember(id);
                if (member != null)
                {
                    crew.Set(id, member);
                }
            }
            return crew;
        }

        private static string CrewCurrency(string crewId, GSData mission)
        {
            return mission.GetString("currencyType") ?? crewId + "CrewTokens";
        }

        private void MissionStart(GSData request, Answer answer)
        {
            string crewId = request.GetString("CREW_ID");
            string code = request.GetString("SHORT_CODE");
            GSData member = crewId == null ? null : Player.Crew.GetGSData(crewId);
            GSData mission = member?.GetGSData("missions")?.GetGSData(code ?? string.Empty);
            if (member == null || mission == null)
            {
                answer.Fail("error", "ID_CREW_MISSION_NOT_FOUND");
                return;
            }
            if (member.GetBoolean("unlocked") != true || member.GetBoolean("onMission") == true)
            {
                answer.Fail("error", "ID_CREW_MEMBER_BUSY");
                return;
            }
            if (mission.GetBoolean("enabled") != true)
            {
                answer.Fail("error", "ID_CREW_MISSION_LOCKED");
                return;
            }
            if (Player.ShuttlesAvailable <= 0)
            {
                answer.Fail("error", "no-shuttle");
                return;
            }
            if (!Player.TryDebit(CrewCurrency(crewId, mission), Int(mission, "cost")))
            {
                answer.Fail("error", "no-funds");
                return;
            }
            Player.ShuttlesAvailable--;
            PushShuttles();
            double end = Now + Math.Max(1, Int(mission, "timeToComplete", 60));
            member.Set("onMission", true);
            mission.Set("isActive", true);
            Player.CrewMissionActive[crewId] = code;
            Player.Timers[MissionTimerId(crewId)] = new ServerTimer { End = end, CanBeSkipped = true };
            answer.Set("crewMember", ClientMember(crewId));
        }

        /// <summary>Ends the member's mission now for hard currency, priced by the time left (SkipCost).</summary>
        private void MissionSkip(GSData request, Answer answer)
        {
            string crewId = request.GetString("CREW_ID");
            ServerTimer timer = MissionTimer(crewId);
            if (timer == null)
            {
                answer.Set("success", false);
                answer.Set("error", "ID_CREW_NO_ACTIVE_MISSION");
                return;
            }
            if (!Player.TryDebit("currency1", SkipCost((int)Math.Ceiling(timer.End - Now))))
            {
                answer.Set("success", false);
                answer.Set("error", "ID_POPUP_OUT_OF_GEMS_MESSAGE");
                return;
            }
            CompleteMission(crewId);
            answer.Set("success", true);
            answer.SetAll(ShuttlesData());
        }

        /// <summary>
        /// The hard-currency price of skipping a timer with that many seconds left: 1 up to the first point of
        /// the content's skipCost table ({seconds, cost} rising), linear between points and past the last one,
        /// rounded half to even.
        /// </summary>
        internal int SkipCost(int seconds)
        {
            List<GSData> points = Items(Content.Crew, "skipCost");
            if (seconds <= 0 || points.Count == 0)
            {
                return seconds <= 0 ? 0 : 1;
            }
            if (seconds <= Int(points[0], "seconds"))
            {
                return Math.Max(1, Int(points[0], "cost"));
            }
            int last = points.Count - 1;
            int segment = 1;
            while (segment < last && seconds > Int(points[segment], "seconds"))
            {
                segment++;
            }
            GSData from = points[Math.Max(0, segment - 1)];
            GSData to = points[Math.Min(segment, last)];
            double span = Math.Max(1, Int(to, "seconds") - Int(from, "seconds"));
            double cost = Int(from, "cost") + (Int(to, "cost") - Int(from, "cost")) * (seconds - Int(from, "seconds")) / span;
            return (int)Math.Round(cost, MidpointRounding.ToEven);
        }

        /// <summary>The player's shuttles as the client reads them.</summary>
        private GSData ShuttlesData()
        {
            return Obj("numShuttlesAvailable", Player.ShuttlesAvailable, "shuttleCost", Player.ShuttleCost, "numShuttles", Player.ShuttleLimit);
        }

        /// <summary>Tells the client the player's shuttles (MSG_USERUPDATE shuttle).</summary>
        private void PushShuttles()
        {
            PushScript("MSG_USERUPDATE", ShuttlesData().Set("reason", "shuttle"));
        }

        /// <summary>
        /// Puts the mission's reward in the member's inventory, frees its shuttle and tells the client
        /// (MSG_CREW mission_complete).
        /// </summary>
        private void CompleteMission(string crewId)
        {
            GSData member = Player.Crew.GetGSData(crewId);
            string code;
            Player.CrewMissionActive.TryGetValue(crewId, out code);
            Player.CrewMissionActive.Remove(crewId);
            Player.Timers.Remove(MissionTimerId(crewId));
            Player.ShuttlesAvailable = Math.Min(Player.ShuttleLimit, Player.ShuttlesAvailable + 1);
            PushShuttles();
            if (member == null)
            {
                return;
            }
            member.Set("onMission", false);
            GSData mission = code == null ? null : member.GetGSData("missions")?.GetGSData(code);
            if (mission != null)
            {
                mission.Set("isActive", false);
                GSData reward = Copy(mission.GetGSData("reward")) ?? new GSData();
                reward.Set("rewardID", NewId());
                List<object> inventory = member.GetObjectList("inventory") ?? new List<object>();
                inventory.Add(reward);
                member.Set("inventory", inventory);
            }
            Player.Count("crewMissions");
            AddTrail("crewMissionReward", Obj("crewMember", crewId));
            PushScript("MSG_CREW", Obj("reason", "mission_complete", "crewMember", ClientMember(crewId)));
        }

        private void MissionClaim(GSData request, Answer answer)
        {
            string crewId = request.GetString("CREW_ID");
            string rewardId = request.GetString("REWARD_ID");
            GSData member = crewId == null ? null : Player.Crew.GetGSData(crewId);
            List<object> inventory = member?.GetObjectList("inventory");
            GSData reward = null;
            if (inventory != null)
            {
                foreach (object item in inventory)
                {
                    if (item is GSData r && r.GetString("rewardID") == rewardId)
                    {
                        reward = r;
                    }
                }
            }
            if (reward == null)
            {
                answer.Fail("error", "ID_CREW_REWARD_NOT_FOUND");
                return;
            }
            inventory.Remove(reward);
            member.Set("inventory", inventory);
            switch (crewId)
            {
                case "trainer":
                    // A get mission gives power-ups; an upgrade mission raises the power-up to its level.
                    string powerUp = Str(reward, "content");
                    int value = Math.Max(1, Int(reward, "value", 1));
                    if (Player.PowerUps.ContainsKey(powerUp))
                    {
                        if (reward.GetBoolean("isGetMission") == true)
                        {
                            Player.PowerUps[powerUp] += value;
                        }
                        else
                        {
                            Player.PowerUpLevels[powerUp] = value;
                            UpgradeMissionDone(member, powerUp, value);
                        }
                        PushPowerUps();
                    }
                    break;
                case "loot":
                    GiveCrate(Int(reward, "content"));
                    break;
                case "boost":
                    int rarity = Math.Max(0, Math.Min(3, Int(reward, "content")));
                    List<int> values = Content.Booster.GetIntList("boostValues") ?? new List<int> { 10, 20, 35, 50 };
                    int boostValue = values[Math.Min(rarity, values.Count - 1)];
                    Player.Booster = Obj("rarity", rarity, "boostValue", boostValue);
                    Player.BoosterEnd = Now + Int(reward, "boostTime", 1200);
                    Player.Timers["boosterTimer"] = new ServerTimer { End = Player.BoosterEnd };
                    PushScript("MSG_BOOSTER", Obj("reason", "updated", "rarity", rarity, "boostValue", boostValue));
                    break;
            }
            answer.Set("member", ClientMember(crewId));
        }

        /// <summary>The trainer's upgrade mission for the power-up now stands at that level and offers the next one.</summary>
        private static void UpgradeMissionDone(GSData trainer, string powerUp, int level)
        {
            GSData mission = trainer.GetGSData("missions")?.GetGSData(powerUp);
            if (mission == null)
            {
                return;
            }
            mission.Set("currentMissionLevel", level);
            GSData reward = mission.GetGSData("reward");
            if (reward != null && level < Int(mission, "maxMissionLevel", level))
            {
                reward.Set("value", level + 1);
            }
        }

        /// <summary>Buys one more shuttle (at most one a crew member).</summary>
        private void BuyShuttle(GSData request, Answer answer)
        {
            if (Player.ShuttleLimit >= CrewIds.Length)
            {
                answer.Fail("error", "full");
                return;
            }
            if (!Player.TryDebit("currency1", Player.ShuttleCost))
            {
                answer.Fail("error", "no-funds");
                return;
            }
            Player.ShuttleLimit++;
            Player.ShuttlesAvailable++;
            answer.Set("result", ShuttlesData());
            PushShuttles();
        }

        /// <summary>Finishes missions whose time is up and clears an expired booster.</summary>
        private void TickCrew()
        {
            foreach (string crewId in new List<string>(Player.CrewMissionActive.Keys))
            {
                ServerTimer timer = MissionTimer(crewId);
                if (timer != null && timer.End <= Now)
                {
                    CompleteMission(crewId);
                }
            }
            if (Player.Booster != null && Player.BoosterEnd <= Now)
            {
                Player.Booster = null;
                PushScript("MSG_BOOSTER", Obj("reason", "cleared"));
            }
            TickCareer();
        }

        /// <summary>Opens the crew members and enables the missions (locked until their requiredPlayerLevel) the level reaches.</summary>
        private void UnlockCrewForLevel(int level)
        {
            foreach (string id in CrewIds)
            {
                GSData member = Player.Crew.GetGSData(id);
                if (member != null && member.GetBoolean("unlocked") != true && Int(member, "unlock_level") <= level)
                {
                    member.Set("unlocked", true);
                    PushScript("MSG_UNLOCK", Obj("reason", "crew_unlocked", "unlockLevel", level, "member", ClientMember(id)));
                }
                GSData missions = member?.GetGSData("missions");
                if (missions == null)
                {
                    continue;
                }
                foreach (var pair in missions.BaseData)
                {
                    GSData mission = pair.Value as GSData;
                    if (mission != null && mission.GetBoolean("enabled") != true && mission.ContainsKey("requiredPlayerLevel") && Int(mission, "requiredPlayerLevel") <= level)
                    {
                        mission.Set("enabled", true);
                        mission.Set("unlocked", true);
                        PushScript("MSG_CREW", Obj("reason", "member_mission_available", "crewMember", ClientMember(id)));
                    }
                }
            }
        }
    }
}
