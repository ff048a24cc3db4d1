// GameSparks stand-in (stand-in server): the one player's state kept in memory, with the balance,
// XP and ticket-refill rules. Every balance change pushes MSG_USERUPDATE.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    /// <summary>A running timer the client shows (TIMERS_GET lists them all).</summary>
    public sealed class ServerTimer
    {
        public double End;
        public bool CanBeSkipped;
        public int? HashCode;
    }

    /// <summary>The player's account, balances, goods and progress.</summary>
    public sealed class PlayerState
    {
        /// <summary>The balance keys: currency1 hard, 2 soft, 3 live tickets, 4 loot keys, 5 league tickets, then crew tokens.</summary>
        public static readonly string[] CurrencyKeys =
        {
            "currency1", "currency2", "currency3", "currency4", "currency5",
            "trainerCrewTokens", "vanityCrewTokens", "energyCrewTokens", "lootCrewTokens", "sponsorCrewTokens"
        };

        private readonly StandInServer server;

        private PlayerState(StandInServer server)
        {
            this.server = server;
        }

        public string UserId;
        public string DisplayName;
        public string Country;
        public bool NewPlayer = true;
        public int SessionCount;
        public readonly Dictionary<string, string> ExternalIds = new Dictionary<string, string>();
        public readonly List<string> PushIds = new List<string>();

        public readonly Dictionary<string, long> Currencies = new Dictionary<string, long>();
        public long Xp;
        public int Level;
        public int EnergyLimit;
        public int LeagueTicketLimit;
        public double EnergyRefillStart;
        public double LeagueRefillStart;

        /// <summary>Owned virtual goods (customization items and others) with their counts.</summary>
        public readonly Dictionary<string, int> Goods = new Dictionary<string, int>();
        public readonly Dictionary<string, int> PowerUps = new Dictionary<string, int>();
        /// <summary>Power-up levels the trainer's upgrade missions raised (else the content's level).</summary>
        public readonly Dictionary<string, int> PowerUpLevels = new Dictionary<string, int>();
        public GSData Equipped = new GSData();
        public readonly Dictionary<string, bool> Flags = new Dictionary<string, bool>();
        public readonly HashSet<string> RedeemedCodes = new HashSet<string>();

        /// <summary>Career progression: arena, tier, level, fields (the CareerProgression shape).</summary>
        public GSData Career = new GSData();
        public int EndlessHighScore;
        public int EndlessRaceCount;
        public int ShuttlesAvailable;
        public int ShuttleLimit;
        public int ShuttleCost;

        /// <summary>Crew members by id (trainer, loot, boost) in the CrewMember shape, with server-only mission rewards.</summary>
        public GSData Crew = new GSData();
        /// <summary>The mission each busy crew member is on; its end is the member's timer "&lt;id&gt;Mission".</summary>
        public readonly Dictionary<string, string> CrewMissionActive = new Dictionary<string, string>();
        public GSData Booster;
        public double BoosterEnd;
        public double EnergizerEnd;

        public readonly List<GSData> Crates = new List<GSData>();
        public readonly Dictionary<string, ServerTimer> Timers = new Dictionary<string, ServerTimer>();
        public readonly List<GSData> Messages = new List<GSData>();
        public readonly List<GSData> Trails = new List<GSData>();

        /// <summary>Counters behind the profile and achievements (races, goldMedals, cratesOpened ...).</summary>
        public readonly Dictionary<string, int> Counters = new Dictionary<string, int>();
        public readonly Dictionary<string, int> AchievementsClaimed = new Dictionary<string, int>();

        public int LastBonusDay = -1;
        public int BonusDaysNumber;
        public int BonusStreakNumber;
        public bool BonusClaimedToday;

        public int MissionTierIndex;
        public GSData MissionTier;
        public int LetterCount;
        public bool LetterCompleted;
        public int LetterHashCode;
        public double LetterPeriodEnd;

        public GSData League;
        public readonly Dictionary<string, GSData> EventProgress = new Dictionary<string, GSData>();
        /// <summary>Live events whose end the player was told of (MSG_EVENTS event_end).</summary>
        public readonly HashSet<string> EndedEvents = new HashSet<string>();
        public readonly List<GSData> Ghosts = new List<GSData>();
        public readonly Dictionary<string, GSData> Sessions = new Dictionary<string, GSData>();
        public GSData LastRaceReward;

        /// <summary>A new player from the content's player defaults.</summary>
        internal static PlayerState CreateNew(StandInServer server)
        {
            ServerContent content = server.Content;
            GSData defaults = content.PlayerDefaults;
            var p = new PlayerState(server);
            p.UserId = "5e00000000000000000000aa";
            p.DisplayName = StandInServer.Str(defaults, "displayNamePrefix", "Player#") + (100000 + server.Random.Next(900000));
            p.Country = StandInServer.Str(defaults, "country", "GB");
            foreach (string key in CurrencyKeys)
            {
                p.Currencies[key] = 0;
            }
            foreach (string section in new[] { "currencies", "crewTokens" })
            {
                GSData values = defaults.GetGSData(section);
                if (values != null)
                {
                    foreach (var pair in values.BaseData)
                    {
                        p.Currencies[pair.Key] = StandInServer.Long(values, pair.Key);
                    }
                }
            }
            GSData goods = defaults.GetGSData("goods");
            if (goods != null)
            {
                foreach (var pair in goods.BaseData)
                {
                    p.Goods[pair.Key] = StandInServer.Int(goods, pair.Key);
                }
            }
            p.Equipped = StandInServer.Copy(defaults.GetGSData("equipped")) ?? new GSData();
            GSData flags = defaults.GetGSData("flags");
            if (flags != null)
            {
                foreach (var pair in flags.BaseData)
                {
                    p.Flags[pair.Key] = pair.Value is bool b && b;
                }
            }
            p.EnergyLimit = StandInServer.Int(defaults, "energyLimit", 5);
            p.LeagueTicketLimit = StandInServer.Int(defaults, "leagueTicketsLimit", 3);
            GSData shuttles = defaults.GetGSData("shuttles");
            p.ShuttleLimit = StandInServer.Int(shuttles, "numShuttles", 3);
            p.ShuttleCost = StandInServer.Int(shuttles, "shuttleCost", 10);
            p.ShuttlesAvailable = p.ShuttleLimit;
            foreach (GSData pu in content.PowerUps)
            {
                p.PowerUps[pu.GetString("shortCode")] = StandInServer.Int(pu, "count");
            }
            foreach (GSData message in content.Inbox)
            {
                GSData copy = StandInServer.Copy(message);
                copy.Set("claimed", false);
                p.Messages.Add(copy);
            }
            server.InitStore(p);
            server.InitCareer(p);
            server.InitCrew(p);
            server.InitLeague(p);
            server.InitMissions(p);
            return p;
        }

        // ------------------------------------------------------------------ balances

        /// <summary>The balance key for a client currency id (CURRENCY_GEMS, softCurrency, liveTickets ...), or null.</summary>
        public static string CurrencyKey(string id)
        {
            switch (id)
            {
                case "currency1": case "1": case "hc": case "HC": case "hardCurrency": case "CURRENCY_GEMS": case "gems":
                    return "currency1";
                case "currency2": case "2": case "sc": case "SC": case "softCurrency": case "CURRENCY_COINS": case "coin": case "coins":
                    return "currency2";
                case "currency3": case "3": case "tickets": case "liveTickets": case "energy": case "CURRENCY_LIVE_TICKETS":
                    return "currency3";
                case "currency4": case "4": case "lootKeys": case "lootkeys": case "CURRENCY_LOOT_KEYS":
                    return "currency4";
                case "currency5": case "5": case "leagueTickets": case "CURRENCY_LEAGUE_TICKETS":
                    return "currency5";
                case "trainerCrewTokens": case "trainerTokens": case "CURRENCY_TRAINER_TOKENS": case "trainer_token": case "trainer_tokens":
                    return "trainerCrewTokens";
                case "lootCrewTokens": case "lootTokens": case "CURRENCY_LOOT_TOKENS": case "loot_token":
                    return "lootCrewTokens";
                case "sponsorCrewTokens": case "boostCrewTokens": case "boosterTokens": case "CURRENCY_BOOSTER_TOKENS": case "booster_token": case "boost_token":
                    return "sponsorCrewTokens";
                case "vanityCrewTokens": case "vanityTokens": case "vanity_token":
                    return "vanityCrewTokens";
                case "energyCrewTokens": case "energyTokens": case "energy_token":
                    return "energyCrewTokens";
                default:
                    return null;
            }
        }

        public long Balance(string currency)
        {
            string key = CurrencyKey(currency) ?? currency;
            long value;
            return Currencies.TryGetValue(key, out value) ? value : 0;
        }

        /// <summary>Adds to a balance and pushes MSG_USERUPDATE.</summary>
        public void Credit(string currency, long amount)
        {
            string key = CurrencyKey(currency);
            if (key == null || amount <= 0)
            {
                return;
            }
            Currencies[key] = Balance(key) + amount;
            Refresh();
            PushBalance(key, 0, amount);
        }

        /// <summary>Takes from a balance if it is enough, pushing MSG_USERUPDATE; false when short.</summary>
        public bool TryDebit(string currency, long amount)
        {
            string key = CurrencyKey(currency);
            if (key == null || amount < 0 || Balance(key) < amount)
            {
                return false;
            }
            if (amount == 0)
            {
                return true;
            }
            Currencies[key] = Balance(key) - amount;
            Refresh();
            PushBalance(key, amount, 0);
            return true;
        }

        /// <summary>The MSG_USERUPDATE reason for a balance key.</summary>
        public static string UpdateReason(string key)
        {
            switch (key)
            {
                case "currency1": return "hardCurrency";
                case "currency2": return "softCurrency";
                case "currency3": return "energy";
                case "currency4": return "lootkeys";
                case "currency5": return "leagueTickets";
                default: return key;
            }
        }

        /// <summary>The {debit, credit, balance[, timer]} object of a balance update.</summary>
        public GSData BalanceData(string key, long debit, long credit)
        {
            GSData data = StandInServer.Obj("debit", debit, "credit", credit, "balance", Balance(key));
            // A ticket refill timer that has stopped is sent too, with secRemaining 0.
            string timerId = key == "currency3" ? "energyTimer" : key == "currency5" ? "leagueTicketTimer" : null;
            ServerTimer timer;
            if (timerId != null)
            {
                Timers.TryGetValue(timerId, out timer);
                data.Set("timer", server.TimerData(timerId, timer?.End ?? 0, timer?.CanBeSkipped ?? false));
            }
            return data;
        }

        public void PushBalance(string key, long debit, long credit)
        {
            GSData data = BalanceData(key, debit, credit);
            data.Set("reason", UpdateReason(key));
            server.PushScript("MSG_USERUPDATE", data);
        }

        /// <summary>Pushes every balance (PLAYER_REFRESH_CURRENCIES).</summary>
        public void PushAllBalances()
        {
            foreach (string key in CurrencyKeys)
            {
                PushBalance(key, 0, 0);
            }
        }

        // ------------------------------------------------------------------ XP and levels

        public long LevelLimit(int level)
        {
            List<GSData> levels = server.Content.XpLevels;
            if (levels.Count == 0)
            {
                return 0;
            }
            level = Math.Max(0, Math.Min(level, levels.Count - 1));
            return StandInServer.Long(levels[level], "xp");
        }

        public int MaxLevel => Math.Max(0, server.Content.XpLevels.Count - 1);

        /// <summary>The Stats object (player_progression).</summary>
        public GSData StatsData()
        {
            return StandInServer.Obj(
                "xp", Xp,
                "level", Level,
                "energy_limit", EnergyLimit,
                "leagueTickets_limit", LeagueTicketLimit,
                "curr_level_limit", LevelLimit(Level),
                "next_level_limit", LevelLimit(Level + 1));
        }

        /// <summary>Adds XP, levels up (crediting each level's rewards) and returns the XpData entries.</summary>
        public List<object> AddXp(long amount)
        {
            var entries = new List<object>();
            Xp += Math.Max(0, amount);
            while (Level < MaxLevel && Xp >= LevelLimit(Level + 1))
            {
                Level++;
                GSData levelData = server.Content.XpLevels[Level];
                List<GSData> rewards = StandInServer.Items(levelData, "rewards");
                foreach (GSData reward in rewards)
                {
                    server.GrantLevelReward(reward);
                }
                entries.Add(StandInServer.Obj(
                    "xp", Xp, "level", Level, "curr_level_limit", LevelLimit(Level), "next_level_limit", LevelLimit(Level + 1),
                    "levelUp", true, "rewards", rewards));
                server.OnLevelUp(Level);
            }
            // The last entry is the state reached (the client tallies to it after a level-up's popup).
            entries.Add(StandInServer.Obj(
                "xp", Xp, "level", Level, "curr_level_limit", LevelLimit(Level), "next_level_limit", LevelLimit(Level + 1), "levelUp", false));
            return entries;
        }

        // ------------------------------------------------------------------ goods

        public int GoodCount(string shortCode)
        {
            int count;
            return Goods.TryGetValue(shortCode, out count) ? count : 0;
        }

        public void AddGood(string shortCode, int count)
        {
            Goods[shortCode] = GoodCount(shortCode) + count;
        }

        /// <summary>{shortCode: count} of the owned goods.</summary>
        public GSData InventoryData()
        {
            var data = new GSData();
            foreach (var pair in Goods)
            {
                if (pair.Value > 0)
                {
                    data.Set(pair.Key, pair.Value);
                }
            }
            return data;
        }

        /// <summary>Pushes MSG_USERUPDATE inventory (the owned goods).</summary>
        public void PushInventory()
        {
            server.PushScript("MSG_USERUPDATE", StandInServer.Obj("reason", "inventory", "inventory", InventoryData()));
        }

        public int Counter(string name)
        {
            int value;
            return Counters.TryGetValue(name, out value) ? value : 0;
        }

        public void Count(string name, int amount = 1)
        {
            Counters[name] = Counter(name) + amount;
        }

        public bool Flag(string name)
        {
            bool value;
            return Flags.TryGetValue(name, out value) && value;
        }

        // ------------------------------------------------------------------ time-driven state

        /// <summary>Runs the ticket refills and drops finished timers.</summary>
        public void Refresh()
        {
            double now = server.Now;
            RefillTickets("currency3", EnergyLimit, "energyTimer", "energyRefillSeconds", ref EnergyRefillStart, now);
            RefillTickets("currency5", LeagueTicketLimit, "leagueTicketTimer", "leagueTicketRefillSeconds", ref LeagueRefillStart, now);
            var done = new List<string>();
            foreach (var pair in Timers)
            {
                // A crew mission's timer stays until the mission is completed (TickCrew).
                if (pair.Value.End <= now && !pair.Key.EndsWith("Mission"))
                {
                    done.Add(pair.Key);
                }
            }
            foreach (string key in done)
            {
                Timers.Remove(key);
            }
            server.RefreshLetters(this, now);
        }

        private void RefillTickets(string key, int limit, string timerId, string periodKey, ref double start, double now)
        {
            double period = Math.Max(1, StandInServer.Int(server.Content.PlayerDefaults, periodKey, 1200));
            if (Balance(key) >= limit)
            {
                start = 0;
                Timers.Remove(timerId);
                return;
            }
            if (start <= 0)
            {
                start = now;
            }
            int added = 0;
            while (Balance(key) < limit && now >= start + period)
            {
                Currencies[key] = Balance(key) + 1;
                start += period;
                added++;
            }
            if (Balance(key) >= limit)
            {
                start = 0;
                Timers.Remove(timerId);
            }
            else
            {
                Timers[timerId] = new ServerTimer { End = start + period };
            }
            if (added > 0)
            {
                PushBalance(key, 0, added);
            }
        }
    }
}
