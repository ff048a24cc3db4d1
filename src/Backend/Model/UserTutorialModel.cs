/*
 * Holds tutorial progress as boolean flags, plus the levels at which features unlock. The flags
 * start false, and the levels start at the values assigned below. SetFlag takes a flag name as a
 * string and assigns the matching field. It then reports the call to the backend as a
 * PLAYER_SET_FLAG event with FLAG and VALUE entries, so every call both updates the model and
 * emits one event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Backend.Model
{
    public class UserTutorialModel
    {
        /// <summary>
        /// SetFlag has no case for isLegacyPlayer or playedTutorialLevel, so calling it with either
        /// name changes no field.
        /// </summary>
        public bool isLegacyPlayer;
        public bool watchedIntro;
        public bool playedTutorialLevel;

        /// <summary>
        /// SetFlag sets each _v2 flag under a case label that is exactly its field name.
        /// </summary>
        public bool lootCrateTutorialViewed_v2;
        public bool customizeTutorialViewed_v2;
        public bool careerTutorialViewed_v2;
        public bool eventsTutorialViewed_v2;
        public bool leagueTutorialViewed_v2;
        public bool crewTutorialViewed_v2;
        public bool crewTokensGathered_v2;
        public bool storeTutorialViewed_v2;
        public bool playMenuTutorialViewed_v2;
        public bool trainerTutorialViewed_v2;
        public bool grootTutorialViewed_v2;
        public bool boosterTutorialViewed_v2;
        public bool vanityTutorialViewed_v2;
        public bool trainerMissionsTutorialViewed_v2;
        public bool trainerMissions2TutorialViewed_v2;
        public bool grootMissionsTutorialViewed_v2;
        public bool boosterMissionsTutorialViewed_v2;
        public bool vanityMissionsTutorialViewed_v2;
        public bool endlessMissionsTutorialViewed_v2;
        public bool dailyLettersTutorialViewed_v2;
        /// <summary>
        /// SetFlag reaches these three only through the names proTierTutorial, eliteTierTutorial
        /// and legendaryTierTutorial, so passing the field name itself changes nothing.
        /// </summary>
        public bool careerProTierViewed;
        public bool careerEliteTierViewed;
        public bool careerLegendaryTierViewed;
        public bool barrierTutorial;
        public bool mineTutorial;
        public bool laserTutorial;
        public bool endlessTutorial;
        public bool facebookrewardDelivered;

        /// <summary>
        /// Nothing in this class reads or changes these unlock levels; they keep these defaults
        /// unless assigned elsewhere.
        /// </summary>
        public int shopUnlockLevel = 2;
        public int dailyLettersUnlockLevel = 3;
        public int starMapUnlockLevel = 3;
        public int careerUnlockLevel = 5;
        public int trainerPowerUpMissionUnlockLevel = 6;
        public int eventUnlockLevel = 7;
        public int leagueUnlockLevel = 9;


        /// <summary>
        ///     A string can be passed in to the method and it will set that flag
        /// </summary>
        /// <param name="flag">Flag.</param>
        /// <param name="value">If set to <c>true</c> value.</param>
        public void SetFlag(string flag, bool value)
        {
            // The log runs before the switch, so it also appears for names that match no case.
            Debug.Log($"Set tutorial flag: {flag} to: {value}");

            // The C# string switch compares exactly and is case-sensitive. A name with no case,
            // such as "WatchedIntro" or "careerProTierViewed", falls through because there is no
            // default, and every field stays unchanged.
            switch (flag)
            {
                case "watchedIntro":
                    watchedIntro = value;
                    break;
                case "lootCrateTutorialViewed_v2":
                    lootCrateTutorialViewed_v2 = value;
                    break;
                case "customizeTutorialViewed_v2":
                    customizeTutorialViewed_v2 = value;
                    break;
                case "careerTutorialViewed_v2":
                    careerTutorialViewed_v2 = value;
                    break;
                case "eventsTutorialViewed_v2":
                    eventsTutorialViewed_v2 = value;
                    break;
                case "leagueTutorialViewed_v2":
                    leagueTutorialViewed_v2 = value;
                    break;
                case "crewTutorialViewed_v2":
                    crewTutorialViewed_v2 = value;
                    break;
                case "crewTokensGathered_v2":
                    crewTokensGathered_v2 = value;
                    break;
                case "playMenuTutorialViewed_v2":
                    playMenuTutorialViewed_v2 = value;
                    break;
                case "storeTutorialViewed_v2":
                    storeTutorialViewed_v2 = value;
                    break;
                case "trainerTutorialViewed_v2":
                    trainerTutorialViewed_v2 = value;
                    break;
                case "grootTutorialViewed_v2":
                    grootTutorialViewed_v2 = value;
                    break;
                case "boosterTutorialViewed_v2":
                    boosterTutorialViewed_v2 = value;
                    break;
                case "vanityTutorialViewed_v2":
                    vanityTutorialViewed_v2 = value;
                    break;
                case "trainerMissionsTutorialViewed_v2":
                    trainerMissionsTutorialViewed_v2 = value;
                    break;
                case "trainerMissions2TutorialViewed_v2":
                    trainerMissions2TutorialViewed_v2 = value;
                    break;
                case "grootMissionsTutorialViewed_v2":
                    grootMissionsTutorialViewed_v2 = value;
                    break;
                case "boosterMissionsTutorialViewed_v2":
                    boosterMissionsTutorialViewed_v2 = value;
                    break;
                case "vanityMissionsTutorialViewed_v2":
                    vanityMissionsTutorialViewed_v2 = value;
                    break;
                case "endlessMissionsTutorialViewed_v2":
                    endlessMissionsTutorialViewed_v2 = value;
                    break;
                case "dailyLettersTutorialViewed_v2":
                    dailyLettersTutorialViewed_v2 = value;
                    break;
                case "proTierTutorial":
                    careerProTierViewed = value;
                    break;
                case "eliteTierTutorial":
                    careerEliteTierViewed = value;
                    break;
                case "legendaryTierTutorial":
                    careerLegendaryTierViewed = value;
                    break;
                case "barrierTutorial":
                    barrierTutorial = value;
                    break;
                case "mineTutorial":
                    mineTutorial = value;
                    break;
                case "laserTutorial":
                    laserTutorial = value;
                    break;
                case "endlessTutorial":
                    endlessTutorial = value;
                    break;
                case "facebookrewardDelivered":
                    facebookrewardDelivered = value;
                    break;
            }

            // The event is built after the switch on every call, whether or not a field changed,
            // so unknown names and repeated values are reported too.
            var eventData = new Dictionary<string, object>();
            eventData.Add("FLAG", flag);
            eventData.Add("VALUE", value);

            // The call passes only an event name and data, with no completion callback, so SetFlag
            // returns without waiting for or checking the result.
            ServiceHelper.SendEventData("PLAYER_SET_FLAG", eventData);
        }
    }
}
