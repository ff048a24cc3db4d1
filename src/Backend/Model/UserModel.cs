/*
 * Holds the signed-in user's account state: identity, currency balances, shuttle store counters,
 * inventory, push keys, external service ids and links to stats and other player models. Each
 * currency is kept in its own field and reached through switch statements keyed by Currency, so
 * SetBalance, GetBalance, IncreaseCurrency and DecreaseCurrency gain a case together when a
 * currency is mapped. Crew methods only forward to CrewService, and the multiplier methods combine
 * values from GameManager, MissionService and CrewService without storing anything here.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Backend.Helper;
using GameSparks.Core;
using static Backend.Services;
using UnityEngine;

namespace Backend.Model
{
    [Serializable]
    public class UserModel
    {
        public string id;
        public string userName;
        public string displayName;
        public string nationality = string.Empty;
        public string country = string.Empty;

        /// <summary>
        /// The switches below map currency1 to Hard, currency2 to Soft, currency3 to Tickets (also
        /// used as energy), currency4 to LootKeys and currency5 to LeagueTickets.
        /// </summary>
        protected long  currency1;
        protected long  currency2;
        protected long  currency3;
        protected long  currency4;
        protected long  currency5;
        protected long  currency6;
        protected long  trainerCrewTokens;
        protected long  vanityCrewTokens;
        protected long  energyCrewTokens;
        protected long  lootCrewTokens;
        protected long  sponsorCrewTokens;

        /// <summary>
        /// Plain values read and written through the Shuttle properties, with no range checks.
        /// </summary>
        protected int   shuttleCount;
        protected int   shuttleLimit;
        protected int   shuttleCost;

        public UserStatsModel stats;
        public SkillModel skills;
        public PowerUpModel powerUps;
        public UpgradeModel upgrades;
        public CustomizationModel customization;
        public UserTutorialModel tutorialModel;

        /// <summary>
        /// Maps item short codes to owned amounts; DecreaseInventoryAmount removes an entry that
        /// reaches zero, so having an entry means owning the item.
        /// </summary>
        private Dictionary<string, int> inventory = new Dictionary<string, int>();
        /// <summary>
        /// Ids keyed by external service; both HasExternalConnection overloads read only this
        /// dictionary.
        /// </summary>
        internal Dictionary<ServiceHelper.ExternalService, string> externalIds = new Dictionary<ServiceHelper.ExternalService, string>();
        private List<Achievement>   achievements = new List<Achievement>();

        /// <summary>
        /// Registered push keys, kept free of duplicates by AddPushKey.
        /// </summary>
        private List<string>        pushKeys = new List<string>();

        public UserModel() {}

        /// <summary>
        /// Overwrites the balance for the given currency; a currency with no case here is ignored.
        /// </summary>
        public void SetBalance(Currency currency, long amount)
        {
            switch(currency)
            {
                case Currency.Hard: 
                    currency1 = amount;
                break;
                case Currency.Soft: 
                    currency2 = amount;
                break;
                case Currency.Tickets:
                    currency3 = amount;
                break;
                case Currency.LootKeys: 
                    currency4 = amount;
                break;
                case Currency.LeagueTickets: 
                    currency5 = amount;
                break;
                case Currency.TrainerTokens: 
                    trainerCrewTokens = amount;
                break;
                case Currency.VanityTokens: 
                    vanityCrewTokens = amount;
                break;
                case Currency.EnergyTokens: 
                    energyCrewTokens = amount;
                break;
                case Currency.LootTokens: 
                    lootCrewTokens = amount;
                break;
                case Currency.SponsorTokens: 
                    sponsorCrewTokens = amount;
                break;
            }
        }

        /// <summary>
        /// Returns -1 for any currency that has no case above.
        /// </summary>
        public long GetBalance(Currency currency)
        {
            switch(currency)
            {
                case Currency.Hard: return currency1;
                case Currency.Soft: return currency2;
                case Currency.Tickets: return currency3;
                case Currency.LootKeys: return currency4;
                case Currency.LeagueTickets: return currency5;
                case Currency.TrainerTokens: return trainerCrewTokens;
                case Currency.VanityTokens: return vanityCrewTokens;
                case Currency.EnergyTokens: return energyCrewTokens;
                case Currency.LootTokens: return lootCrewTokens;
                case Currency.SponsorTokens: return sponsorCrewTokens;
            }
            return -1;
        }

        /// <summary>
        /// Adds amount to the stored balance; a negative amount lowers it, and currencies with no
        /// case are ignored.
        /// </summary>
        public void IncreaseCurrency(Currency currency, long amount)
        {
            switch(currency)
            {
                case Currency.Hard:
                    currency1 = currency1 + amount;
                break;
                case Currency.Soft:
                    currency2 = currency2 + amount;
                break;
                case Currency.Tickets:
                    currency3 = currency3 + amount;
                break;
                case Currency.LootKeys:
                    currency4 = currency4 + amount;
                break;
                case Currency.LeagueTickets:
                    currency5 = currency5 + amount;
                break;
                case Currency.TrainerTokens:
                    trainerCrewTokens = trainerCrewTokens + amount;
                break;
                case Currency.VanityTokens:
                    vanityCrewTokens = vanityCrewTokens + amount;
                break;
                case Currency.EnergyTokens:
                    energyCrewTokens = energyCrewTokens + amount;
                break;
                case Currency.LootTokens:
                    lootCrewTokens = lootCrewTokens + amount;
                break;
                case Currency.SponsorTokens:
                    sponsorCrewTokens = sponsorCrewTokens + amount;
                break;
            }
        }

        /// <summary>
        /// Subtracts without a floor, so a balance of 5 minus 8 becomes -3; currencies with no case
        /// are ignored.
        /// </summary>
        public void DecreaseCurrency(Currency currency, long amount)
        {
            switch(currency)
            {
                case Currency.Hard:
                    currency1 = currency1 - amount;
                break;
                case Currency.Soft:
                    currency2 = currency2 - amount;
                break;
                case Currency.Tickets:
                    currency3 = currency3 - amount;
                break;
                case Currency.LootKeys:
                    currency4 = currency4 - amount;
                break;
                case Currency.LeagueTickets:
                    currency5 = currency5 - amount;
                break;
                case Currency.TrainerTokens:
                    trainerCrewTokens = trainerCrewTokens - amount;
                break;
                case Currency.VanityTokens:
                    vanityCrewTokens = vanityCrewTokens - amount;
                break;
                case Currency.EnergyTokens:
                    energyCrewTokens = energyCrewTokens - amount;
                break;
                case Currency.LootTokens:
                    lootCrewTokens = lootCrewTokens - amount;
                break;
                case Currency.SponsorTokens:
                    sponsorCrewTokens = sponsorCrewTokens - amount;
                break;
            }
        }

        /*
            Energy
        */
        public void SetEnergy(long amount)
        {
            // Energy has no field of its own: it is the Tickets balance, so SetEnergy and
            // SetBalance(Currency.Tickets) change the same value.
            SetBalance(Currency.Tickets, amount);
        }

        public long GetEnergy()
        {
            return GetBalance(Currency.Tickets);
        }

        public void SetLeagueTickets(long amount)
        {
            // League tickets are the LeagueTickets balance, stored in currency5.
            SetBalance(Currency.LeagueTickets, amount);
        }

        public long GetLeagueTickets()
        {
            return GetBalance(Currency.LeagueTickets);
        }

        /*
            Shuttle Store
        */
        public int ShuttleCount
        {
            get { return shuttleCount; }
            set { this.shuttleCount = value; }
        }

        public int ShuttleLimit
        {
            get { return shuttleLimit; }
            set { this.shuttleLimit = value; }
        }

        public int ShuttleCost
        {
            get { return shuttleCost; }
            set { this.shuttleCost = value; }
        }

        /*
            Inventory    
        */
        public void SetInventory(Dictionary<string, int> items)
        {
            // The old dictionary is emptied before the field is pointed at items, so a reference
            // taken earlier from GetInventory then sees no entries. Items itself is kept, not
            // copied, so later changes the caller makes to it show up in the inventory.
            inventory.Clear();
            inventory = items;
        }

        public Dictionary<string, int> GetInventory()
        {
            // Returns the live dictionary, so changes the caller makes to it change the inventory.
            return inventory;
        }

        public void AddInventoryItem(string shortCode, int amount)
        {
            // A new code starts at amount, and an existing one adds to it; for example, 2 plus 3
            // gives 5.
            if(inventory.ContainsKey(shortCode)) inventory[shortCode] = inventory[shortCode] + amount;                    
            else inventory.Add(shortCode, amount);
        }

        public void DecreaseInventoryAmount(string shortCode, int amount)
        {
            if(!inventory.ContainsKey(shortCode)) return;

            // A decrease is ignored if it would bring the amount below zero. For example, 3
            // minus 4 leaves 3. At zero the item is removed, since a listed item counts as owned.
            if(inventory[shortCode] - amount > 0) inventory[shortCode] = inventory[shortCode] - amount;
            else if(inventory[shortCode] == amount) inventory.Remove(shortCode);
        }

        /*
            USER STATS
        */
        public void SetStats(UserStatsModel stats)
        {
            this.stats = stats;
        }

        public UserStatsModel GetStats()
        {
            return stats;
        }

        /// <summary>
        /// Adding a key that is already present does nothing; the check is a linear search over the
        /// list.
        /// </summary>
        public void AddPushKey(string key)
        {
            if(pushKeys.IndexOf( key ) == -1)
            {
                Debug.Log("Adding push key : "+key);
                pushKeys.Add(key);
            }
        }

        public bool PushKeyRegistered(string key)
        {
            return pushKeys.IndexOf( key ) != -1;
        }

        /*
            CREW
        */
        public void AddCrewMembers(GSData crewMembers)
        {            
            // Crew state lives in CrewService; this method and the crew methods after it only
            // forward to it.
            CrewService.AddCrewMembers(crewMembers);
        }

        public void SetCrew(Dictionary<string, CrewMemberModel> members)
        {
            CrewService.SetCrew(members);
        }

        public Dictionary<string, CrewMemberModel> GetCrew()
        {
            return CrewService.GetCrew();
        }

        public CrewMemberModel GetCrewMember(CrewMemberType member)
        {
            return CrewService.GetCrewMember(member);
        }

        public CrewMemberModel GetCrewMember(string memberID)
        {
            return CrewService.GetCrewMember(memberID);
        }

        public void UpdateBestLeaderboard(GSData bestLeaderboard)
        {
            // A null update, or one without a shortCode, leaves stats unchanged.
            if(bestLeaderboard == null || !bestLeaderboard.ContainsKey("shortCode")) return;
            
            // The shortCode is split on dots and needs at least five parts. The fifth part is
            // matched as A<number>L<number>, and the third part is taken as the difficulty; for
            // example, p0.p1.p2.p3.A3L12 gives arena 3, level 12 and difficulty p2.
            string[] parts = bestLeaderboard.GetString("shortCode").Split('.');

            string leaderboardTypeShortcode = parts[4];

            string arenaRegexString = @"(A)";
            string arenaNumberRegexString = @"(\d+)";

            string levelRegexString = @"(L)";
            string levelNumberRegexString = @"(\d+)";

            // Groups 1 and 3 capture the letters, so groups 2 and 4 hold the two digit runs;
            // IgnoreCase also accepts a3l12.
            Regex leaderBoardTypeRegex = new Regex(arenaRegexString + arenaNumberRegexString + levelRegexString + levelNumberRegexString, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            
            Match groups = leaderBoardTypeRegex.Match(leaderboardTypeShortcode);

            if(groups.Success) 
            {
                stats.bestLeaderBoardArena = Int32.Parse(groups.Groups[2].ToString());
                stats.bestLeaderBoardLevel = Int32.Parse(groups.Groups[4].ToString());                
            }
            
            // Rank and difficulty are stored even when the pattern does not match, and in that
            // case arena and level keep their earlier values.
            stats.bestLeaderBoardPosition = bestLeaderboard.GetInt("rank").Value;
            stats.bestLeaderBoardDifficulty = parts[2];
        }

        public int GetCoinMultiplier()
        {
            // 2 while the coin multiplier power-up is enabled, otherwise 1.
            return GameManager.Player.powerups.CoinMultiplierEnabled ? 2 : 1;
        }

        public int GetScoreMultiplier()
        {
            // Mission level plus crew booster, doubled while the score multiplier power-up is on:
            // level 4 and booster 1 give 5, or 10 when doubled.
            return (MissionService.MissionModel.level + CrewService.BoosterDataModel.boosterValue) 
                    * (GameManager.Player.powerups.ScoreMultiplierEnabled ? 2 : 1);
        }

        public bool HasExternalConnection()
        {
            // True as soon as any external service id is stored.
            if(externalIds != null && externalIds.Count > 0) return true;

            return false;
        }

        public bool HasExternalConnection(ServiceHelper.ExternalService service)
        {            
            return externalIds != null && externalIds.Count > 0 && externalIds.ContainsKey(service);
        }

        // Upgrades
        public UpgradeModel Upgrades
        {
            get
            {
                // Created on first read whenever the field is null, so the getter never returns
                // null, even after the setter is given null.
                if(upgrades == null) upgrades = new UpgradeModel();
                return upgrades;
            }
            set
            {
                upgrades = value;
            }
        }
    }
}
