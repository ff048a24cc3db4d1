/*
 * Extension methods that copy server GSData into a UserModel piece by piece. Profile details,
 * currency balances, shuttle numbers, external service IDs, push keys and the display name are
 * written directly. Skills, stats, customization, power-ups and tutorials are handed to their own
 * models, which are created on first use. Most direct mappers change a field only when its key is
 * present, and every method returns the same user for chaining; UpdatePowerUps also raises the
 * user service's power-ups-updated event.
 */
using GameSparks.Core;
using System.Collections.Generic;
using Backend.Model;

namespace Backend.Model {
    static class UserModelMapper {

        /// <summary>
        /// A non-empty overrideFlag replaces nationality after the location is read, while country
        /// keeps the location value; location country FR with overrideFlag CA gives country FR and
        /// nationality CA. The override applies only when data is non-null.
        /// </summary>
        public static UserModel UpdateUserDetails (this UserModel user, GSData data, string overrideFlag = "") {

            if (data != null) {

                if (data.ContainsKey ("displayName")) {
                    user.displayName = data.GetString ("displayName");
                }

                if (data.ContainsKey ("userId")) {
                    user.id = data.GetString ("userId");
                }

                if (data.ContainsKey ("location")) {
                    GSData locationData = data.GetGSData ("location");
                    if (locationData.ContainsKey ("country")) {
                        user.nationality = locationData.GetString ("country");
                        user.country = user.nationality;
                    }
                }

                if (!string.IsNullOrEmpty (overrideFlag)) {
                    user.nationality = overrideFlag;
                }
            }

            return user;
        }

        /// <summary>
        /// The numbered keys map to fixed currencies: currency1 Hard, currency2 Soft, currency3
        /// Tickets, currency4 LootKeys, currency5 LeagueTickets; .Value throws if a present key
        /// yields null.
        /// </summary>
        public static UserModel UpdateCurrency (this UserModel user, GSData data) {

            if (data != null) {

                if (data.ContainsKey ("currency1")) {
                    user.SetBalance (Currency.Hard, data.GetLong ("currency1").Value);
                }

                if (data.ContainsKey ("currency2")) {
                    user.SetBalance (Currency.Soft, data.GetLong ("currency2").Value);
                }

                if (data.ContainsKey ("currency3")) {
                    user.SetBalance (Currency.Tickets, data.GetLong ("currency3").Value);
                }

                if (data.ContainsKey ("currency4")) {
                    user.SetBalance (Currency.LootKeys, data.GetLong ("currency4").Value);
                }

                if (data.ContainsKey ("currency5")) {
                    user.SetBalance (Currency.LeagueTickets, data.GetLong ("currency5").Value);
                }

                // Crew token balances sit in a nested currencies object; unlike the numbered keys,
                // each is set only when its key exists and its value is non-null.
                if (data.ContainsKey ("currencies")) {
                    if (data.GetGSData ("currencies") != null) {

                        GSData currenciesData = data.GetGSData ("currencies");

                        if (currenciesData.ContainsKey ("trainerCrewTokens")) {
                            long? value = currenciesData.GetLong ("trainerCrewTokens");
                            if (value != null) {
                                user.SetBalance (Currency.TrainerTokens, currenciesData.GetLong ("trainerCrewTokens").Value);
                            }
                        }

                        if (currenciesData.ContainsKey ("vanityCrewTokens")) {
                            long? value = currenciesData.GetLong ("vanityCrewTokens");
                            if (value != null) {
                                user.SetBalance (Currency.VanityTokens, currenciesData.GetLong ("vanityCrewTokens").Value);
                            }
                        }

                        if (currenciesData.ContainsKey ("energyCrewTokens")) {
                            long? value = currenciesData.GetLong ("energyCrewTokens");
                            if (value != null) {
                                user.SetBalance (Currency.EnergyTokens, currenciesData.GetLong ("energyCrewTokens").Value);
                            }
                        }

                        if (currenciesData.ContainsKey ("lootCrewTokens")) {
                            long? value = currenciesData.GetLong ("lootCrewTokens");
                            if (value != null) {
                                user.SetBalance (Currency.LootTokens, currenciesData.GetLong ("lootCrewTokens").Value);
                            }
                        }

                        if (currenciesData.ContainsKey ("sponsorCrewTokens")) {
                            long? value = currenciesData.GetLong ("sponsorCrewTokens");
                            if (value != null) {
                                user.SetBalance (Currency.SponsorTokens, currenciesData.GetLong ("sponsorCrewTokens").Value);
                            }
                        }
                    }
                }

            }

            return user;
        }

        public static UserModel UpdateShuttles (this UserModel user, GSData data) {

            if (data != null) {

                // numShuttlesAvailable goes to ShuttleCount and numShuttles to ShuttleLimit; the
                // names do not line up, so keep this pairing when editing.
                if (data.ContainsKey ("numShuttlesAvailable")) {
                    user.ShuttleCount = data.GetInt ("numShuttlesAvailable").Value;
                }

                if (data.ContainsKey ("shuttleCost")) {
                    user.ShuttleCost = data.GetInt ("shuttleCost").Value;
                }

                if (data.ContainsKey ("numShuttles")) {
                    user.ShuttleLimit = data.GetInt ("numShuttles").Value;
                }
            }

            return user;
        }

        /// <summary>
        /// Walks every ExternalService enum value, gets its server key from
        /// ServiceHelper.GetExternalServiceID, and inserts or overwrites that service's entry when
        /// the key is present; services missing from data keep their old IDs.
        /// </summary>
        public static UserModel UpdateExternalIDs (this UserModel user, GSData data) {

            if (data != null) {

                System.Array serviceArray = System.Enum.GetValues (typeof (ServiceHelper.ExternalService));
                for (int i = 0; i < serviceArray.Length; i++) {
                    ServiceHelper.ExternalService service = (ServiceHelper.ExternalService) serviceArray.GetValue (i);
                    string gsID = ServiceHelper.GetExternalServiceID (service);

                    if (data.ContainsKey (gsID)) {
                        if (user.externalIds.ContainsKey (service)) {
                            user.externalIds [service] = data.GetString (gsID);
                        } else {
                            user.externalIds.Add (service, data.GetString (gsID));
                        }
                    }
                }
            }

            return user;
        }

        public static UserModel UpdateSkills (this UserModel user, GSData data) {

            // The SkillModel is created on first use so the delegate call never runs on a null
            // field; stats, customization, power-ups and tutorials follow the same pattern.
            if (user.skills == null) {
                user.skills = new SkillModel ();
            }

            user.skills.UpdateSkills (data);

            return user;
        }

        public static UserModel UpdateStats (this UserModel user, GSData data) {
            if (user.stats == null) {
                user.stats = new UserStatsModel ();
            }

            user.stats.UpdateStats (data);

            return user;
        }

        public static UserModel UpdateCustomization (this UserModel user, GSData data) {

            if (user.customization == null) {
                user.customization = new CustomizationModel ();
            }

            user.customization.UpdateCustomization (data);

            return user;
        }

        public static UserModel UpdatePowerUps (this UserModel user, List<GSData> data) {
            if (user.powerUps == null) {
                user.powerUps = new PowerUpModel ();
            }

            user.powerUps.UpdatePowerUps (data);

            // Raised on every call once UpdatePowerUps has returned, so listeners get the updated
            // model even when nothing changed.
            Backend.Services.UserService.UserPowerUpsUpdatedEvent (user.powerUps);

            return user;
        }

        /// <summary>
        /// Calls the TutorialModelMapper extension on a model that is never null here, so that
        /// method's own null replacement is not needed and its return value can be ignored.
        /// </summary>
        public static UserModel UpdateTutorials (this UserModel user, GSData data, GSData flags) {

            if (user.tutorialModel == null) {
                user.tutorialModel = new UserTutorialModel ();
            }

            user.tutorialModel.UpdateTutorials (data, flags);

            return user;
        }

        public static UserModel UpdatePushKeys (this UserModel user, List<GSData> data) {
            if (user.tutorialModel == null) {
                user.tutorialModel = new UserTutorialModel ();
            }

            // Each entry's pushId is passed to AddPushKey in list order; a null list throws here,
            // and an empty list adds nothing.
            int size = data.Count;
            for (int i = 0; i < size; i++) {
                user.AddPushKey (data [i].GetString ("pushId"));
            }

            return user;
        }

        /// <summary>
        /// Sets the name with no check, so null or empty values are stored as given.
        /// </summary>
        public static UserModel UpdateDisplayName (this UserModel user, string displayName) {
            user.displayName = displayName;
            return user;
        }
    }
}
