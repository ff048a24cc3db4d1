/*
 * Copies tutorial progress from two server GSData objects onto a UserTutorialModel through an
 * extension method, creating the model if it is null. data supplies only whether the tutorial
 * level was played; flags supplies every other flag, grouped as main-mode tutorials, career tiers
 * and obstacle tutorials. Each field changes only when its key is present, so absent keys keep the
 * model's earlier value. For players flagged as legacy, a final pass forces the intro flag and
 * part of the main-mode flags to true through SetFlag.
 */
using GameSparks.Core;
using Backend.Model;

namespace Backend.Model {
    static class TutorialModelMapper {

        /// <summary>
        /// Returns the model it filled, which is a new instance when null was passed; a caller with
        /// a null receiver must use the return value, because reassigning the parameter does not
        /// change the caller's variable.
        /// </summary>
        public static UserTutorialModel UpdateTutorials (this UserTutorialModel model, GSData data, GSData flags) {

            if (model == null) {
                model = new UserTutorialModel ();
            }

            if (data != null) {
                // ContainsKey checks only that the key exists; if GetBoolean still yields null for
                // it, .Value throws InvalidOperationException. Every flag below follows the same
                // pattern.
                if (data.ContainsKey ("playedTutorial")) {
                    model.playedTutorialLevel = data.GetBoolean ("playedTutorial").Value;
                }
            }

            // When flags is null the legacy override at the end is skipped as well, even if
            // isLegacyPlayer is already true from an earlier call.
            if (flags != null) {

                // Must be read before the override at the end of this block, which tests it;
                // moving it below would make that test use the previous value.
                if (flags.ContainsKey ("isLegacyPlayer")) {
                    model.isLegacyPlayer = flags.GetBoolean ("isLegacyPlayer").Value;
                }

                if (flags.ContainsKey ("watchedIntro")) {
                    model.watchedIntro = flags.GetBoolean ("watchedIntro").Value;
                }

                // *** Main modes ***
                if (flags.ContainsKey ("lootCrateTutorialViewed_v2")) {
                    // Each key fills the field of the same name, _v2 suffix included, so a key
                    // renamed on either side stops updating the field.
                    model.lootCrateTutorialViewed_v2 = flags.GetBoolean ("lootCrateTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("customizeTutorialViewed_v2")) {
                    model.customizeTutorialViewed_v2 = flags.GetBoolean ("customizeTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("careerTutorialViewed_v2")) {
                    model.careerTutorialViewed_v2 = flags.GetBoolean ("careerTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("eventsTutorialViewed_v2")) {
                    model.eventsTutorialViewed_v2 = flags.GetBoolean ("eventsTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("leagueTutorialViewed_v2")) {
                    model.leagueTutorialViewed_v2 = flags.GetBoolean ("leagueTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("crewTutorialViewed_v2")) {
                    model.crewTutorialViewed_v2 = flags.GetBoolean ("crewTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("crewTokensGathered_v2")) {
                    model.crewTokensGathered_v2 = flags.GetBoolean ("crewTokensGathered_v2").Value;
                }

                if (flags.ContainsKey ("playMenuTutorialViewed_v2")) {
                    model.playMenuTutorialViewed_v2 = flags.GetBoolean ("playMenuTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("storeTutorialViewed_v2")) {
                    model.storeTutorialViewed_v2 = flags.GetBoolean ("storeTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("trainerTutorialViewed_v2")) {
                    model.trainerTutorialViewed_v2 = flags.GetBoolean ("trainerTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("grootTutorialViewed_v2")) {
                    model.grootTutorialViewed_v2 = flags.GetBoolean ("grootTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("boosterTutorialViewed_v2")) {
                    model.boosterTutorialViewed_v2 = flags.GetBoolean ("boosterTutorialViewed_v2").Value;
                }

                // This flag and every flag read after it are left out of the legacy override
                // below, so for legacy players they keep whatever the server sent.
                if (flags.ContainsKey ("vanityTutorialViewed_v2")) {
                    model.vanityTutorialViewed_v2 = flags.GetBoolean ("vanityTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("trainerMissionsTutorialViewed_v2")) {
                    model.trainerMissionsTutorialViewed_v2 = flags.GetBoolean ("trainerMissionsTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("trainerMissions2TutorialViewed_v2")) {
                    model.trainerMissions2TutorialViewed_v2 = flags.GetBoolean ("trainerMissions2TutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("grootMissionsTutorialViewed_v2")) {
                    model.grootMissionsTutorialViewed_v2 = flags.GetBoolean ("grootMissionsTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("boosterMissionsTutorialViewed_v2")) {
                    model.boosterMissionsTutorialViewed_v2 = flags.GetBoolean ("boosterMissionsTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("vanityMissionsTutorialViewed_v2")) {
                    model.vanityMissionsTutorialViewed_v2 = flags.GetBoolean ("vanityMissionsTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("endlessMissionsTutorialViewed_v2")) {
                    model.endlessMissionsTutorialViewed_v2 = flags.GetBoolean ("endlessMissionsTutorialViewed_v2").Value;
                }

                if (flags.ContainsKey ("dailyLettersTutorialViewed_v2")) {
                    model.dailyLettersTutorialViewed_v2 = flags.GetBoolean ("dailyLettersTutorialViewed_v2").Value;
                }

                // *** Career Tiers **
                if (flags.ContainsKey ("proTierTutorial")) {
                    // Career tier keys differ from their field names: proTierTutorial fills
                    // careerProTierViewed, and the elite and legendary keys follow the same
                    // pattern.
                    model.careerProTierViewed = flags.GetBoolean ("proTierTutorial").Value;
                }

                if (flags.ContainsKey ("eliteTierTutorial")) {
                    model.careerEliteTierViewed = flags.GetBoolean ("eliteTierTutorial").Value;
                }

                if (flags.ContainsKey ("legendaryTierTutorial")) {
                    model.careerLegendaryTierViewed = flags.GetBoolean ("legendaryTierTutorial").Value;
                }

                // Obstacle tutorials
                if (flags.ContainsKey ("barrierTutorial")) {
                    model.barrierTutorial = flags.GetBoolean ("barrierTutorial").Value;
                }

                if (flags.ContainsKey ("mineTutorial")) {
                    model.mineTutorial = flags.GetBoolean ("mineTutorial").Value;
                }

                if (flags.ContainsKey ("laserTutorial")) {
                    model.laserTutorial = flags.GetBoolean ("laserTutorial").Value;
                }

                if (flags.ContainsKey ("endlessTutorial")) {
                    model.endlessTutorial = flags.GetBoolean ("endlessTutorial").Value;
                }

                // Read with the same presence-guarded pattern as the tutorial flags and likewise
                // kept as is when absent.
                if (flags.ContainsKey ("facebookrewardDelivered")) {
                    model.facebookrewardDelivered = flags.GetBoolean ("facebookrewardDelivered").Value;
                }


                // Override flags for legacy players
                if (model.isLegacyPlayer) {

                    if (!model.watchedIntro) {
                        model.SetFlag ("watchedIntro", true);
                    }

                    if (!model.lootCrateTutorialViewed_v2) {
                        model.SetFlag ("lootCrateTutorialViewed_v2", true);
                    }

                    if (!model.customizeTutorialViewed_v2) {
                        model.SetFlag ("customizeTutorialViewed_v2", true);
                    }

                    if (!model.careerTutorialViewed_v2) {
                        model.SetFlag ("careerTutorialViewed_v2", true);
                    }

                    if (!model.eventsTutorialViewed_v2) {
                        model.SetFlag ("eventsTutorialViewed_v2", true);
                    }

                    if (!model.leagueTutorialViewed_v2) {
                        model.SetFlag ("leagueTutorialViewed_v2", true);
                    }

                    if (!model.crewTutorialViewed_v2) {
                        model.SetFlag ("crewTutorialViewed_v2", true);
                    }

                    if (!model.crewTokensGathered_v2) {
                        model.SetFlag ("crewTokensGathered_v2", true);
                    }

                    if (!model.playMenuTutorialViewed_v2) {
                        model.SetFlag ("playMenuTutorialViewed_v2", true);
                    }

                    if (!model.trainerTutorialViewed_v2) {
                        model.SetFlag ("trainerTutorialViewed_v2", true);
                    }

                    if (!model.grootTutorialViewed_v2) {
                        model.SetFlag ("grootTutorialViewed_v2", true);
                    }

                    if (!model.boosterTutorialViewed_v2) {
                        model.SetFlag ("boosterTutorialViewed_v2", true);
                    }

                    if (!model.storeTutorialViewed_v2) {
                        model.SetFlag ("storeTutorialViewed_v2", true);
                    }
                }
            }

            // The same instance that was filled is returned, so the call can be chained.
            return model;
        }

    }
}
