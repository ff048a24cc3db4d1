/*
 * Keeps the client's copy of the player account in step with the GameSparks backend. On connect it
 * sends one "LOAD_PLAYER" request and spreads the returned script data into the UserModel and into
 * several other services, then marks the service ready and reports the result. After that, server
 * pushes arrive through HandleUserUpdatedMessage, which uses a reason string to pick an Update*
 * handler; each handler overwrites part of the model and raises the matching C# event for
 * listeners. The model is created lazily by the User property, but the Update* handlers read the
 * field directly, so a load must have created it first. A few outgoing requests (buy shuttle,
 * equip customization, refresh currencies) are also sent from here.
 */
using System.Collections.Generic;
using System;
using UnityEngine.Analytics.Experimental;
using Backend.Service;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using Backend.Model;
using UnityEngine.Analytics;

namespace Backend.Service
{

    /// <summary>
    /// One instance owns the player's UserModel and the events that announce changes to it.
    /// </summary>
    class UserService : ServiceBase
    {
        /// <summary>
        /// Keys into the script data returned by LOAD_PLAYER; PUSH_REGISTRATION_KEY is read only
        /// after a ContainsKey check.
        /// </summary>
        public const string PLAYER_SKILL_KEY = @"player_skills";
        public const string PLAYER_STATS_KEY = @"player_progression";
        public const string PLAYER_CUSTOMIZATION_KEY = @"equipedCustomization";
        public const string PUSH_REGISTRATION_KEY = @"pushRegistrations";
        public const string PLAYER_CREW_KEY = @"player_crew";

        /// <summary>
        /// Backing field for User; it stays null until User is first read, which LoadUserData does
        /// when the load succeeds.
        /// </summary>
        private UserModel user;

        public UserService()
        {
            Debug.Log(@"Instantiated UserService");
            // Subscribing here rather than in OnConnect means pushed "user-updated" messages are
            // routed to this instance from the moment it is built, even before the first load.
            Services.MessageService.playerUpdatedEvent += HandleUserUpdatedMessage;
        }

        /// <summary>
        /// Request data for the service
        /// onComplete will run once all data is refreshed on the device (or if an error has occurred)
        /// </summary>
        public override void OnConnect(Action<bool> onComplete)
        {
            // onComplete receives the same success flag that LoadUserData stores in IsReady.
            LoadUser(onComplete);
        }
        public override void OnDisconnect()
        {
            // The loaded model is kept, so it still holds the last loaded values until the next
            // OnConnect reloads them.
            base.OnDisconnect();
        }
        private void LoadUser(Action<bool> onComplete)
        {
            // IsReady is cleared before the request goes out, so anything checking it during the
            // round trip sees the service as not ready; the response callback sets it again.
            IsReady = false;
            LoadUserData(onComplete);
        }
        
        private void LoadUserData(Action<bool> onComplete)
        {
            Debug.Log(@"UserService.LoadUserData");
            // The lambda runs when the response arrives. On failure nothing is mapped and the
            // previously loaded model is left as it was.
            ServiceHelper.SendEventData("LOAD_PLAYER", ServiceHelper.ServiceRequestOption.Critical, (success, response) =>
            {
                if (success)
                {
                    var scriptData = response.ScriptData;
                    // These User reads create the model on the first successful load. Stats,
                    // skills, customization and shuttles are mapped before anything else reads the
                    // model.
                    UserModelMapper.UpdateStats(User, scriptData.GetGSData(PLAYER_STATS_KEY));
                    UserModelMapper.UpdateSkills(User, scriptData.GetGSData(PLAYER_SKILL_KEY));
                    UserModelMapper.UpdateCustomization(User, scriptData.GetGSData(PLAYER_CUSTOMIZATION_KEY));
                    UserModelMapper.UpdateShuttles(User, scriptData);

                    Services.BonusesService.SetData(scriptData);
                    // SetData must run before the next line, because showAtStartUp copies
                    // haveUnreadMessages as computed from the messages just set.
                    Services.MessagesService.SetData(scriptData.GetGSDataList("messages"), false);
                    Services.MessagesService.showAtStartUp = Services.MessagesService.haveUnreadMessages;

                    if (scriptData.ContainsKey(PUSH_REGISTRATION_KEY))
                    {//temp fix for GS extraction failure
                        UserModelMapper.UpdatePushKeys(User, scriptData.GetGSDataList(PUSH_REGISTRATION_KEY));
                    }

                    // Tutorial state is built from two sections, "tutorials" and "flags", passed
                    // together.
                    UserModelMapper.UpdateTutorials(User, scriptData.GetGSData(@"tutorials"), scriptData.GetGSData(@"flags"));

                    User.UpdateBestLeaderboard(scriptData.GetGSData(@"bestLeaderBoardPosition"));

                    //Crew data
                    User.AddCrewMembers(scriptData.GetGSData(PLAYER_CREW_KEY));

                    // League info and each of its fields are optional; a missing key leaves the
                    // previous division, ticket limit or tournament state unchanged. Each explicit
                    // cast is guarded by its ContainsKey check.
                    if (scriptData.ContainsKey("leagueInfo"))
                    {
                        var leagueInfoData = scriptData.GetGSData("leagueInfo");

                        if (leagueInfoData.ContainsKey("currentDivision"))
                        {
                            User.stats.tournamentDivision = (int)leagueInfoData.GetInt("currentDivision");
                        }

                        if (leagueInfoData.ContainsKey("maxTickets"))
                        {
                            User.stats.leagueTicketLimit = (int)leagueInfoData.GetInt("maxTickets");
                        }

                        if (leagueInfoData.ContainsKey("state"))
                        {
                            Debug.Log("Got league state : " + leagueInfoData.GetString("state"));
                            Services.TournamentService.SetState(leagueInfoData.GetString("state"));
                        }

                    }

                    // Flags write global statics on Defines, so they affect code outside this
                    // service; a flag absent from the response keeps its current value.
                    if (scriptData.ContainsKey("flags"))
                    {
                        if (scriptData.GetGSData("flags").ContainsKey("stealthMode"))
                        {
                            var stealthMode = scriptData.GetGSData("flags").GetBoolean("stealthMode");
                            Defines.stealthMode = (bool)stealthMode;
                        }
                        if (scriptData.GetGSData("flags").ContainsKey("debugMode"))
                        {
                            Defines.DebugMode = (bool)scriptData.GetGSData("flags").GetBoolean("debugMode");
                        }
                    }

                    // The optional sections below are handed as-is to the services that own them;
                    // when a section is absent, that service is not called.
                    if(scriptData.ContainsKey("endlessData"))
                    {
                        Services.EndlessService.UpdateData(scriptData.GetGSData("endlessData"));
                    }

                    if (scriptData.ContainsKey("currentMissionTier"))
                    {
                        Services.MissionService.SetMissionsData(scriptData.GetGSData("currentMissionTier"));
                    }

                    if (scriptData.ContainsKey("currentDailyLetter"))
                    {
                        Services.MissionService.SetDailyLettersData(scriptData.GetGSData("currentDailyLetter"));
                    }
                    if (scriptData.ContainsKey("booster"))
                    {
                        //Set booster from server
                        Services.CrewService.BoosterDataModel.SetData(scriptData.GetGSData("booster"));
                    }

                    // These events are raised only after all mapping is done, so listeners see the
                    // complete model. They are raised only on success.
                    UserSkillsUpdatedEvent(Skills);
                    UserCustomizationUpdatedEvent(Customization);
            }

                // On failure IsReady stays false and onComplete(false) runs; on success both
                // become true.
                IsReady = success;
                onComplete(success);
            });
        }

        // Called by the message service when the server sends a message with the type "user-updated"
        public void HandleUserUpdatedMessage(ScriptMessage message)
        {
            GSData data = message.Data;
            // Worked case: a message with no "reason" gets "account", which matches no case below
            // and falls through to default, so nothing changes.
            string eventReason = data.GetString("reason");
            if(eventReason == null)
            {//quickfix for how server side handles some messages (may need server are changed)
                eventReason = "account";
            }
            Debug.Log("<color=cyan>UserService.HandleUserUpdatedMessage</color> : " + eventReason);
            // Several reason strings share one handler, for example "coin" and "softCurrency".
            // "levelUp", "timers" and unknown reasons change nothing here; level data is applied
            // only through "endOfRace".
            switch (eventReason)
            {
                case "levelUp":                                     //When a user levels up
                    break;
                case "XP":
                    UpdateUserXP(data);
                    break;
                case "coin":
                case "softCurrency":                                    //When a user gets coins... soft currency?
                    UpdateUserCoin(data);
                    break;
                case "gems":
                case "hardCurrency":                                //When a user gets gems... hard currency?
                    UpdateUserGems(data);
                    break;
                case "trainerCrewTokens":                               //When a user gets crew tokens... note this has fallen out of use but handle it anyway
                case "energyCrewTokens":
                case "lootCrewTokens":
                case "boostCrewTokens":
                case "sponsorCrewTokens":
                case "vanityCrewTokens":
                case "CURRENCY_LOOT_TOKENS":
                case "CURRENCY_TRAINER_TOKENS":                      //When a user gets crew tokens... currency is used elsewhere now but keep this in here in case it just afects a balance sheet of some sort
                case "CURRENCY_BOOSTER_TOKENS":
                    // All token reasons reach one handler, which passes the reason string to
                    // ServiceHelper.GetCurrency to choose which balance to set.
                    UpdateUserCrewTokens(data);
                    break;
                case "lootkeys":
                    UpdateUserLootKeys(data);
                    break;
                case "liveTickets":                                         //When a user gets a ticket... you guessed it... note this has fallen out of use but handle it anyway
                case "energy":
                    UpdateUserEnergyTickets(data);
                    break;
                case "leagueTickets":
                    UpdateUserLeagueTickets(data);
                    break;
                case "shuttle":
                    UpdateUserShuttles(data);
                    break;
                case "endOfRace":
                    // "endOfRace" bundles level, XP, coin, gems and energy updates into one
                    // message.
                    RunToTheHills(data);
                    break;
                case "inventory":
                    UpdateUserInventory(data);
                    break;
                case "timers":          //Handled by server messages
                    break;
                case "skills":
                    UpdateSkills(data);
                    break;
                case "customization":
                    UpdateCustomization(data);
                    break;
                case "powerUps":
                    UpdatePowerUps(data);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the field without creating it, so unlike User this can return null before the
        /// first load.
        /// </summary>
        public UserModel GetUser()
        {
            return this.user;
        }

        internal UserModel User
        {
            get
            {
                // Lazy creation lets LoadUserData map into a model on first use without a separate
                // setup step.
                if (this.user == null) { this.user = new UserModel(); }
                return user;
            }
            private set { this.user = value; }
        }

        internal SkillModel Skills
        {
            // Skills and Customization go through User, so reading them also creates the model if
            // it does not exist yet.
            get { return User.skills; }
        }
        internal CustomizationModel Customization
        {
            get { return User.customization; }
        }

        /// <summary>
        /// Every event below follows the same pattern: a public method null-checks the event before
        /// invoking it, so raising it with no subscribers does nothing, and other classes can raise
        /// it as well.
        /// </summary>
        public delegate void UserSkillsUpdatedEventHandler(SkillModel skillModel);
        public event UserSkillsUpdatedEventHandler userSkillsUpdatedEvent;
        public void UserSkillsUpdatedEvent(SkillModel skillModel)
        {
            if (userSkillsUpdatedEvent != null)
            {
                userSkillsUpdatedEvent(skillModel);
            }
        }

        public delegate void UserCustomizationUpdatedEventHandler(CustomizationModel customizationModel);
        public event UserCustomizationUpdatedEventHandler userCustomizationUpdatedEvent;
        public void UserCustomizationUpdatedEvent(CustomizationModel customizationModel)
        {
            if (userCustomizationUpdatedEvent != null)
            {
                userCustomizationUpdatedEvent(customizationModel);
            }
        }

        public delegate void UserPowerUpsUpdatedEventHandler(PowerUpModel powerUpModel);
        public event UserPowerUpsUpdatedEventHandler userPowerUpsUpdatedEvent;
        public void UserPowerUpsUpdatedEvent(PowerUpModel powerUpModel)
        {
            if (userPowerUpsUpdatedEvent != null)
            {
                userPowerUpsUpdatedEvent(powerUpModel);
            }
        }

        public delegate void UserAccountLoaded();
        public event UserAccountLoaded userAccountLoadedEvent;
        public void UserAccountLoadedEvent()
        {
            if (userAccountLoadedEvent != null)
            {
                userAccountLoadedEvent();
            }
        }
        public delegate void UserStatsLoaded();
        public event UserStatsLoaded userStatsLoadedEvent;
        public void UserStatsLoadedEvent()
        {
            if (this.userStatsLoadedEvent != null)
            {
                userStatsLoadedEvent();
            }
        }
        public delegate void UserShuttlesLoaded(bool success);
        public event UserShuttlesLoaded userShuttlesLoadedEvent;
        public void UserShuttlesLoadedEvent(bool success)
        {
            if (this.userShuttlesLoadedEvent != null)
            {
                userShuttlesLoadedEvent(success);
            }
        }
        public delegate void UserAuthDelegate(bool success, string type);
        /// <summary>
        /// This event is static, so listeners subscribe on the type and need no UserService
        /// instance, and they are shared by all instances.
        /// </summary>
        public static event UserAuthDelegate userAuthEvent;
        public static void UserAuthEvent(bool success, string type)
        {
            if (userAuthEvent != null)
            {
                userAuthEvent(success, type);
            }
        }
        public delegate void UserLoadedEventHandler();
        public event UserLoadedEventHandler userLoadedEvent;
        public void UserLoadedEvent()
        {
            if (userLoadedEvent != null)
            {
                userLoadedEvent();
            }
        }
        public delegate void UserLevelUp(long oldXP, long newXP, int previous, int current, int next, long prevLimit, long curLimit, long nxtLimit, long nxtNxtLimit);
        public event UserLevelUp userLevelUpEvent;
        public void UserLevelUpEvent(long oldXP, long newXP, int previous, int current, int next, long prvLimit, long curLimit, long nxtLimit, long nxtNxtLimit)
        {
            if (userLevelUpEvent != null)
            {
                userLevelUpEvent(oldXP, newXP, previous, current, next, prvLimit, curLimit, nxtLimit, nxtNxtLimit);
            }
        }
        public delegate void UserXPChanged(long oldXP, long newXP);
        public event UserXPChanged userXPChangedEvent;
        public void UserXPChangedEvent(long oldXP, long newXP)
        {
            if (userXPChangedEvent != null)
            {
                userXPChangedEvent(oldXP, newXP);
            }
        }
        /// <summary>
        /// Currency events pass the server's debit, credit and balance; the balance is the absolute
        /// value already stored on the model when the event fires.
        /// </summary>
        public delegate void UserCoinChanged(long debit, long credit, long balance);
        public event UserCoinChanged userCoinChangedEvent;
        public void UserCoinChangedEvent(long debit, long credit, long balance)
        {
            if (userCoinChangedEvent != null)
            {
                userCoinChangedEvent(debit, credit, balance);
            }
        }
        public delegate void UserGemsChanged(long debit, long credit, long balance);
        public event UserGemsChanged userGemsChangedEvent;
        public void UserGemsChangedEvent(long debit, long credit, long balance)
        {
            if (userGemsChangedEvent != null)
            {
                userGemsChangedEvent(debit, credit, balance);
            }
        }

        public delegate void UserCrewTokensChanged(long debit, long credit, long balance);
        public event UserCrewTokensChanged userCrewTokensChangedEvent;
        public void UserCrewTokensChangedEvent(long debit, long credit, long balance)
        {
            if (userCrewTokensChangedEvent != null)
            {
                userCrewTokensChangedEvent(debit, credit, balance);
            }
        }

        public delegate void UserLootKeysChanged(long debit, long credit, long balance);
        public event UserLootKeysChanged userLootKeysChanged;
        public void UserLootKeysChangedEvent(long debit, long credit, long balance)
        {
            if (userLootKeysChanged != null)
            {
                userLootKeysChanged(debit, credit, balance);
            }
        }

        /// <summary>
        /// Ticket events use int, while currency events use long, because the handlers read these
        /// fields with GetInt.
        /// </summary>
        public delegate void UserEnergyTicketsChanged(int debit, int credit, int balance);
        public event UserEnergyTicketsChanged userEnergyTicketsChangedEvent;
        public void UserEnergyTicketsChangedEvent(int debit, int credit, int balance)
        {
            if (userEnergyTicketsChangedEvent != null)
            {
                userEnergyTicketsChangedEvent(debit, credit, balance);
            }
        }

        public delegate void UserLeagueTicketsChanged(int debit, int credit, int balance);
        public event UserLeagueTicketsChanged userLeagueTicketsChangedEvent;
        public void UserLeagueTicketsChangedEvent(int debit, int credit, int balance)
        {
            if (userLeagueTicketsChangedEvent != null)
            {
                userLeagueTicketsChangedEvent(debit, credit, balance);
            }
        }

        /// <summary>
        /// UpdateUserShuttles passes ShuttleCount, ShuttleLimit and ShuttleCost in that order, so
        /// the limit arrives as shuttlesAvailable.
        /// </summary>
        public delegate void UserShuttlesChanged(int shuttleCount, int shuttlesAvailable, int ShuttleCost);
        public event UserShuttlesChanged userShuttlesChangedEvent;
        public void UserShuttlesChangedEvent(int shuttleCount, int shuttlesAvailable, int ShuttleCost)
        {
            if (userShuttlesChangedEvent != null)
            {
                userShuttlesChangedEvent(shuttleCount, shuttlesAvailable, ShuttleCost);
            }
        }

        public delegate void UserInventoryChanged();
        public event UserInventoryChanged userInventoryChangedEvent;
        public void UserInventoryChangedEvent()
        {
            if (userInventoryChangedEvent != null)
            {
                userInventoryChangedEvent();
            }
        }

        #region Handling user updates


        /// <summary>
        /// The message carries its payload under a nested "skills" object; the mapped model is then
        /// passed to listeners.
        /// </summary>
        private void UpdateSkills(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateSkills: " + data.JSON);

            // Uses the field directly, so the model must already exist from an earlier load.
            UserModelMapper.UpdateSkills(user, data.GetGSData("skills"));
            UserSkillsUpdatedEvent(user.skills);
        }

        private void UpdateCustomization(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateCustomization: " + data.JSON);

            // Same shape as UpdateSkills, with the payload nested under "customization".
            UserModelMapper.UpdateCustomization(user, data.GetGSData("customization"));
            UserCustomizationUpdatedEvent(user.customization);
        }

        private void UpdatePowerUps(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdatePowerUps: " + data.JSON);

            // Power-ups arrive as a list under "powerUps" and are only mapped into the model here.
            UserModelMapper.UpdatePowerUps(user, data.GetGSDataList("powerUps"));
        }

        private void UpdateUserInventory(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserInventory: " + data.JSON);

            // The inventory is mapped before Services.ReloadItems runs, so the reload sees the new
            // contents.
            InventoryModelMapper.UpdateInventory(user, data.GetGSData(@"inventory"));
            Services.ReloadItems();
        }
        /// <summary>
        /// Treats the whole level object as stats data; it is reached only from RunToTheHills, and
        /// only when "levelUp" is true.
        /// </summary>
        private void UpdateUserLevel(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserLevel: " + data.JSON);

            UserModelMapper.UpdateStats(user, data);
        }
        private void UpdateUserXP(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserXP: " + data.JSON);

            // The old value is captured before the overwrite so the event can carry both, for
            // example 1200 then 1500.
            var oldXP = user.stats.XP;
            // The cast requires "newXP" to be present in the data.
            var newXP = (long)data.GetLong("newXP");
            user.stats.XP = newXP;

            UserXPChangedEvent(oldXP, newXP);
        }
        private void UpdateUserCoin(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserCoin: " + data.JSON);

            // Only the balance is stored; debit and credit are just forwarded. Example: debit 0,
            // credit 50, balance 350 sets soft currency to 350 and raises (0, 50, 350).
            var debit = (long)data.GetLong("debit");
            var credit = (long)data.GetLong("credit");
            var balance = (long)data.GetLong("balance");

            user.SetBalance(Currency.Soft, balance);
            UserCoinChangedEvent(debit, credit, balance);
        }
        private void UpdateUserGems(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserGems: " + data.JSON);

            var debit = (long)data.GetLong("debit");
            var credit = (long)data.GetLong("credit");
            var balance = (long)data.GetLong("balance");

            // Same flow as coins, but for hard currency and its own event.
            user.SetBalance(Currency.Hard, balance);
            UserGemsChangedEvent(debit, credit, balance);
        }

        private void UpdateUserCrewTokens(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserGems: " + data.JSON);

            var debit = (long)data.GetLong("debit");
            var credit = (long)data.GetLong("credit");
            var balance = (long)data.GetLong("balance");

            // The balance to set is chosen from the message's own "reason", so one handler serves
            // every crew-token reason routed to it.
            user.SetBalance(ServiceHelper.GetCurrency(data.GetString("reason")), balance);
            UserCrewTokensChangedEvent(debit, credit, balance);
        }

        private void UpdateUserLootKeys(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserLootKeys: " + data.JSON);

            var debit = (long)data.GetLong("debit");
            var credit = (long)data.GetLong("credit");
            var balance = (long)data.GetLong("balance");

            user.SetBalance(Currency.LootKeys, balance);
            // Same flow as coins, stored under LootKeys.
            UserLootKeysChangedEvent(debit, credit, balance);
        }

        private void UpdateUserEnergyTickets(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserEnergyTickets: " + data.JSON);

            // Ticket values are read as ints, unlike the long currency fields.
            int debit   = (int)data.GetInt("debit");
            int credit  = (int)data.GetInt("credit");
            int balance = (int)data.GetInt("balance");

            // A "timer" object is optional; when present it is applied before the balance is
            // stored and before the event is raised.
            if (data.ContainsKey("timer"))
            {
                Services.TimerService.UpdateTimer(data.GetGSData("timer"));
            }

            user.SetEnergy(balance);
            UserEnergyTicketsChangedEvent(debit, credit, balance);
        }

        private void UpdateUserLeagueTickets(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserLeagueTickets: " + data.JSON);

            int debit = (int)data.GetInt("debit");
            int credit = (int)data.GetInt("credit");
            int balance = (int)data.GetInt("balance");
            if (data.ContainsKey("timer"))
            {
                Services.TimerService.UpdateTimer(data.GetGSData("timer"));
            }

            // Same flow as energy tickets, including the optional timer, but stored with
            // SetLeagueTickets.
            user.SetLeagueTickets(balance);
            UserLeagueTicketsChangedEvent(debit, credit, balance);
        }

        /// <summary>
        /// Public, and shared by the push message path and the BuyShuttle response, so both update
        /// the model and raise the event the same way.
        /// </summary>
        public void UpdateUserShuttles(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.UpdateUserShuttles: " + data.JSON);

            // The shuttle mapper reads the given data directly; here that is the whole message,
            // while BuyShuttle passes its "result" object.
            UserModelMapper.UpdateShuttles(user, data);
            UserShuttlesChangedEvent(user.ShuttleCount, user.ShuttleLimit, user.ShuttleCost);
        }

        /// <summary>
        /// Each sub-object is handed to the same handler as the single-reason message, so one
        /// end-of-race push raises the XP, coin, gems and energy events one after another.
        /// </summary>
        private void RunToTheHills(GSData data)
        {
            if (Defines.VerboseLogging)
                Debug.Log("<color=yellow>UserService</color>.RunToTheHills: " + data.JSON);

             // The cast requires the message to contain "levelUp"; the level is mapped first, so
             // stats are current before the XP event fires.
             bool levelUp = (bool)data.GetBoolean("levelUp");
            if (levelUp)
            {
                UpdateUserLevel(data.GetGSData("level"));
            }
            UpdateUserXP(data.GetGSData("XP"));
            UpdateUserCoin(data.GetGSData("coin"));
            UpdateUserGems(data.GetGSData("gems"));
            // The "energy" sub-object may carry its own "timer", which UpdateUserEnergyTickets
            // applies.
            UpdateUserEnergyTickets(data.GetGSData("energy"));
        }

        /** GAME SPARKS CALLS BELOW **/
        public void BuyShuttle(int cost, UserShuttlesLoaded callback)
        {
            // On success the "result" object updates the shuttles and the spend is sent to
            // analytics with the given cost. On a "no-funds" error the store opens, and buying
            // hard currency retries with the same cost and callback.
            ServiceHelper.SendEventData("CREW_SHUTTLE", (success, response) =>
            {
                if (success)
                {
                    var data = response.ScriptData.GetGSData("result");
                    AnalyticsManager.ItemSpent(AcquisitionType.Soft, "buy_crew_shuttle", cost, "CREW_SHUTTLE", null, null, null, null);
                    UpdateUserShuttles(data);
                }
                else
                {
                    if ((string)response.Errors.GetString("error") == "no-funds")
                    {
                        UIEvents.InvokeGoToStoreEvent(StoreService.BoughtItem.HardCurrency, delegate (StoreService.BoughtItem boughtItem)
                        {
                            if (boughtItem == StoreService.BoughtItem.HardCurrency)
                            {
                                BuyShuttle(cost, callback);
                            }
                        }, false);
                    }
                }
                // The callback runs after every attempt, so after a store retry it can be called
                // twice: first with false, then with the retry's result.
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public void SaveKickForceOverride(Action<bool> callback = null)
        {
            Debug.LogError("KICK FORCE OVERRIDE IS DISABLED");
        }

        /// <summary>
        /// Sends no payload and no callback, so nothing in this method sees the reply.
        /// </summary>
        public static void RefreshUserCurrencies()
        {
            ServiceHelper.SendEventData("PLAYER_REFRESH_CURRENCIES");
        }

        public void SetEquippedCustomization(CustomizationModel model)
        {
            // The payload holds the ids of the four equipped slots. The local model is not changed
            // here; only the server is told.
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add("SUIT", model.suit.id);
            payload.Add("BALL", model.projectile.id);
            payload.Add("TRAIL", model.trail.id);
            payload.Add("EMOTE", model.emote.id);

            ServiceHelper.SendEventData("EQUIP_CUSTOMIZATION", payload, (success, response) =>
            {
                if (success)
                {
                    // Analytics records the same payload, and only when the server reports
                    // success.
                    AnalyticsManager.EquipCustomization(payload);
                }

                Debug.Log("UserService.SetEquippedCustomization successful!");
            });
        }
        #endregion
    }
}
