// GameSparks stand-in (stand-in server): sign-in, account details, profile, flags, settings
// (property set and property), translations and friends.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private void RegisterAccountHandlers()
        {
            requestHandlers["DeviceAuthenticationRequest"] = DeviceAuthentication;
            requestHandlers["GooglePlayConnectRequest"] = (r, a) => SocialConnect(r, a, "GY", "code");
            requestHandlers["FacebookConnectRequest"] = (r, a) => SocialConnect(r, a, "FB", "accessToken");
            requestHandlers["AccountDetailsRequest"] = AccountDetails;
            requestHandlers["ChangeUserDetailsRequest"] = ChangeUserDetails;
            requestHandlers["SocialDisconnectRequest"] = SocialDisconnect;
            // Both friend lists always answer with an empty "friends" list here, whereas
            // GameSparks lists the friends found through the player's connected social accounts.
            requestHandlers["ListGameFriendsRequest"] = (r, a) => a.Top("friends", new List<object>());
            requestHandlers["ListInviteFriendsRequest"] = (r, a) => a.Top("friends", new List<object>());
            requestHandlers["GetPropertySetRequest"] = GetPropertySet;
            requestHandlers["GetPropertyRequest"] = GetProperty;
            requestHandlers["PushRegistrationRequest"] = PushRegistration;

            eventHandlers["LOAD_PLAYER"] = LoadPlayer;
            eventHandlers["PLAYER_REFRESH_CURRENCIES"] = (r, a) => Player.PushAllBalances();
            eventHandlers["EQUIP_CUSTOMIZATION"] = EquipCustomization;
            eventHandlers["PLAYER_SET_FLAG"] = SetFlag;
            eventHandlers["PLAYER_PROFILE"] = PlayerProfile;
            eventHandlers["SKIP_TUTORIAL"] = SkipTutorial;
            eventHandlers["TRANSLATIONS"] = Translations;
        }

        /// <summary>Starts a new session of the player and answers with it.</summary>
        private void AuthenticationAnswer(Answer answer)
        {
            Player.SessionCount++;
            // The token is plain text built from the user id and a session count that rises on
            // each sign-in (for example "local-u1-3" on a player's third sign-in), unlike the
            // opaque token GameSparks issues.
            answer.Top("authToken", "local-" + Player.UserId + "-" + Player.SessionCount);
            answer.Top("displayName", Player.DisplayName);
            answer.Top("newPlayer", Player.NewPlayer);
            answer.Top("userId", Player.UserId);
            Player.NewPlayer = false;
        }

        /// <summary>Signs in the device player; a new player takes the display name sent.</summary>
        private void DeviceAuthentication(GSData request, Answer answer)
        {
            string name = request.GetString("displayName");
            if (Player.NewPlayer && !string.IsNullOrEmpty(name))
            {
                Player.DisplayName = name;
            }
            AuthenticationAnswer(answer);
        }

        /// <summary>Links a local test identity of the social system to the player (nothing is checked outside).</summary>
        private void SocialConnect(GSData request, Answer answer, string systemId, string tokenKey)
        {
            string token = request.GetString(tokenKey);
            if (string.IsNullOrEmpty(token))
            {
                answer.Fail(tokenKey, "NOTAUTHENTICATED");
                return;
            }
            Player.ExternalIds[systemId] = "local-" + systemId + "-" + Player.UserId;
            if (Flag(request, "syncDisplayName") && !string.IsNullOrEmpty(request.GetString("displayName")))
            {
                Player.DisplayName = request.GetString("displayName");
            }
            AuthenticationAnswer(answer);
        }

        private void AccountDetails(GSData request, Answer answer)
        {
            answer.Top("displayName", Player.DisplayName);
            answer.Top("userId", Player.UserId);
            answer.Top("location", Obj("country", Player.Country));
            for (int i = 1; i <= 5; i++)
            {
                answer.Top("currency" + i, Player.Balance("currency" + i));
            }
            var currencies = new GSData();
            foreach (string key in new[] { "trainerCrewTokens", "vanityCrewTokens", "energyCrewTokens", "lootCrewTokens", "sponsorCrewTokens" })
            {
                currencies.Set(key, Player.Balance(key));
            }
            answer.Top("currencies", currencies);
            answer.Top("virtualGoods", Player.InventoryData());
            var external = new GSData();
            foreach (var pair in Player.ExternalIds)
            {
                external.Set(pair.Key, pair.Value);
            }
            answer.Top("externalIds", external);
        }

        /// <summary>Remembers a device's push id (LOAD_PLAYER lists them in pushRegistrations).</summary>
        private void PushRegistration(GSData request, Answer answer)
        {
            string pushId = request.GetString("pushId");
            if (string.IsNullOrEmpty(pushId))
            {
                answer.Fail("pushId", "REQUIRED");
                return;
            }
            if (!Player.PushIds.Contains(pushId))
            {
                Player.PushIds.Add(pushId);
            }
            // The registrationId is "push-" plus the push id's 1-based place in the player's list,
            // so registering the same push id again gives the same answer; GameSparks generates
            // its own id instead.
            answer.Top("registrationId", "push-" + (Player.PushIds.IndexOf(pushId) + 1));
        }

        private void ChangeUserDetails(GSData request, Answer answer)
        {
            string name = request.GetString("displayName");
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
            {
                answer.Fail("displayName", "INVALID");
                return;
            }
            Player.DisplayName = name.Trim();
        }

        private void SocialDisconnect(GSData request, Answer answer)
        {
            string systemId = request.GetString("systemId") ?? string.Empty;
            if (!Player.ExternalIds.Remove(systemId))
            {
                answer.Fail("systemId", "NOT_CONNECTED");
            }
        }

        private void GetPropertySet(GSData request, Answer answer)
        {
            string code = request.GetString("propertySetShortCode");
            // Only the "PROPERTY_COLLECTION" short code is accepted here, and any other fails with
            // INVALID, whereas GameSparks returns whichever property set is configured under the
            // short code sent.
            if (code != "PROPERTY_COLLECTION")
            {
                answer.Fail("propertySetShortCode", "INVALID");
                return;
            }
            answer.Top("propertySet", Copy(Content.PropertySet));
            answer.Set("subSystems", CopyAll(Content.Maintenance));
        }

        private void GetProperty(GSData request, Answer answer)
        {
            string code = request.GetString("propertyShortCode");
            if (code == "CUSTOMIZATION_ITEMS")
            {
                answer.Top("property", Copy(Content.Customization));
            }
            else if (code != null && Content.PropertySet.ContainsKey(code))
            {
                answer.Top("property", Copy(Content.PropertySet.GetGSData(code)));
            }
            else
            {
                answer.Fail("propertyShortCode", "INVALID");
            }
        }

        /// <summary>Everything the client keeps about the player (UserService.LoadUserData).</summary>
        private void LoadPlayer(GSData request, Answer answer)
        {
            answer.Set("player_progression", Player.StatsData());
            answer.Set("player_skills", new GSData());
            answer.Set("equipedCustomization", Copy(Player.Equipped));
            answer.SetAll(ShuttlesData());
            answer.Set("bonuses", BonusesList());
            answer.Set("messages", CopyAll(Player.Messages));
            var pushRegistrations = new List<object>();
            foreach (string pushId in Player.PushIds)
            {
                pushRegistrations.Add(Obj("pushId", pushId));
            }
            answer.Set("pushRegistrations", pushRegistrations);
            answer.Set("tutorials", Obj("playedTutorial", Player.Flag("playedTutorial") || Player.Flag("endlessTutorial")));
            answer.Set("flags", FlagsData());
            answer.Set("player_crew", CrewData());
            answer.Set("leagueInfo", Obj("currentDivision", LeagueDivision(), "maxTickets", Player.LeagueTicketLimit, "state", LeagueState()));
            answer.Set("endlessData", Obj("highScore", Player.EndlessHighScore, "raceCount", Player.EndlessRaceCount));
            if (Player.MissionTier != null)
            {
                answer.Set("currentMissionTier", MissionTierData());
            }
            answer.Set("currentDailyLetter", LetterData());
            if (Player.Booster != null && Player.BoosterEnd > Now)
            {
                answer.Set("booster", Copy(Player.Booster));
            }
        }

        private GSData FlagsData()
        {
            var flags = new GSData();
            foreach (var pair in Player.Flags)
            {
                flags.Set(pair.Key, pair.Value);
            }
            return flags;
        }

        private void EquipCustomization(GSData request, Answer answer)
        {
            foreach (var slot in new[] { new[] { "SUIT", "suit" }, new[] { "BALL", "ball" }, new[] { "TRAIL", "trail" }, new[] { "EMOTE", "emote" } })
            {
                string code = request.GetString(slot[0]);
                if (string.IsNullOrEmpty(code))
                {
                    continue;
                }
                if (Player.GoodCount(code) <= 0)
                {
                    answer.Fail(slot[0], "NOT_OWNED");
                    continue;
                }
                Player.Equipped.Set(slot[1], code);
            }
        }

        private void SetFlag(GSData request, Answer answer)
        {
            string flag = request.GetString("FLAG");
            if (string.IsNullOrEmpty(flag))
            {
                answer.Fail("FLAG", "REQUIRED");
                return;
            }
            bool value = Flag(request, "VALUE");
            bool was = Player.Flag(flag);
            Player.Flags[flag] = value;
            // The Facebook connect reward is given once, when the flag is first set.
            if (flag == "facebookrewardDelivered" && value && !was)
            {
                Player.Credit("currency1", Int(Content.PropertySet.GetGSData("CONF_GLOBAL"), "facebookConnectRewardAmount"));
            }
        }

        private void SkipTutorial(GSData request, Answer answer)
        {
            foreach (string flag in new[] { "watchedIntro", "endlessTutorial", "playedTutorial" })
            {
                Player.Flags[flag] = true;
            }
        }

        /// <summary>The player's own profile from its state, or a bot's from the content (a bot races in the player's division).</summary>
        private void PlayerProfile(GSData request, Answer answer)
        {
            string id = request.GetString("PLAYER_ID");
            if (string.IsNullOrEmpty(id) || id == Player.UserId)
            {
                answer.Set("playerNameText", Player.DisplayName);
                answer.Set("suitId", Str(Player.Equipped, "suit", "SM001_V001"));
                answer.Set("nationality", Player.Country);
                answer.Set("playerLevel", Player.Level + 1);  // the level as the player sees it (stats are 0-based)
                answer.Set("endlessHighScore", Player.EndlessHighScore);
                answer.Set("tournamentDivision", LeagueDivision());
                answer.Set("racesCompleted", Player.Counter("races"));
                answer.Set("dailyLettersCompleted", Player.Counter("dailyLetters"));
                answer.Set("goldMedals", Player.Counter("goldMedals"));
                answer.Set("numberOfLevels", CareerLevelsPlayed());
                answer.Set("eventStagesCompleted", Player.Counter("eventStages"));
                answer.Set("totalLeagueTrophies", Player.Counter("leagueTrophies"));
                answer.Set("topDivision", Player.Counter("topDivision"));
                answer.Set("achievementsCompleted", AchievementsCompleted());
                answer.Set("crewMissionsCompleted", Player.Counter("crewMissions"));
                return;
            }
            GSData bot = Content.FindBot(id);
            if (bot == null)
            {
                answer.Fail("PLAYER_ID", "NOT_FOUND");
                return;
            }
            answer.Set("playerNameText", Str(bot, "name"));
            answer.Set("suitId", "SM001_V001");
            answer.Set("nationality", Str(bot, "country"));
            answer.Set("playerLevel", Int(bot, "level"));
            answer.Set("endlessHighScore", Int(bot, "endless"));
            answer.Set("tournamentDivision", LeagueDivision());
            answer.Set("racesCompleted", Int(bot, "level") * 12);
            answer.Set("dailyLettersCompleted", Int(bot, "level"));
            answer.Set("goldMedals", Int(bot, "level") * 2);
            answer.Set("numberOfLevels", Int(bot, "level") * 3);
            answer.Set("eventStagesCompleted", Int(bot, "level"));
            answer.Set("totalLeagueTrophies", Int(bot, "trophies"));
            answer.Set("topDivision", LeagueDivision());
            answer.Set("achievementsCompleted", Int(bot, "level"));
            answer.Set("crewMissionsCompleted", Int(bot, "level") * 2);
        }

        /// <summary>The translations of a language (by name or alias); version and availLangs come last.</summary>
        private void Translations(GSData request, Answer answer)
        {
            GSData translations = Content.Translations;
            GSData languages = translations.GetGSData("languages") ?? new GSData();
            string lang = request.GetString("LANG") ?? string.Empty;
            GSData aliases = translations.GetGSData("aliases");
            if (!languages.ContainsKey(lang) && aliases != null && aliases.GetString(lang) != null)
            {
                lang = aliases.GetString(lang);
            }
            if (!languages.ContainsKey(lang))
            {
                List<string> available = translations.GetStringList("availLangs");
                lang = available != null && available.Count > 0 ? available[0] : lang;
            }
            GSData categories = languages.GetGSData(lang);
            if (categories == null)
            {
                answer.Fail("LANG", "UNKNOWN_LANGUAGE");
                return;
            }
            GSData result = Copy(categories);
            result.Set("version", Str(translations, "version", "1"));
            result.Set("availLangs", translations.GetObjectList("availLangs") ?? new List<object>());
            answer.Set("T", result);
        }
    }
}
