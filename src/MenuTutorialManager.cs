/*
 * Drives the main menu's tutorial hints. Each call to UpdateTutorials reads the user's tutorial
 * flags, level and endless race count from the backend services, then shows, hides or flashes
 * named buttons and top-bar overlays depending on the current UI screen. On the locker room the
 * helper checks decide each button's state, and they also flash sub-buttons as a side effect. On
 * other screens it sets a viewed flag, in some cases after opening a trainer dialogue.
 * ShowDialogue blocks input and stores an optional callback; DialogueComplete releases input and
 * runs that callback once.
 */
using System;
using Backend;
using UnityEngine;
using UnityEngine.Events;

public class MenuTutorialManager : MonoBehaviour {
    /// <summary>
    /// Holds the callback for the dialogue now showing; only one is stored, so a later ShowDialogue
    /// call replaces it.
    /// </summary>
    private Action dialogueCallback = null;

    public void UpdateTutorials() {
        var tutorialModel = Backend.Services.UserService.User.tutorialModel;

        // Without a tutorial model nothing is changed, so every button keeps whatever state it
        // already had.
        if (tutorialModel == null) {
            return;
        }

        var isLegacyPlayer = tutorialModel.isLegacyPlayer;
        var userLevel = Backend.Services.UserService.User.stats.level;

        Debug.Log($"userLevel {userLevel}");

        var userRaceCount = Backend.Services.EndlessService.EndlessModel.raceCount;

        switch (UIEvents.currScreen) {
            case UIEvents.UIScreen.LockerRoomScreen:
                // Before the first endless race the top bar overlays and the share button are
                // hidden and only the play button flashes; for example, a raceCount of 0 takes
                // this branch.
                if (userRaceCount <= 0) {
                    UIManager.instance.topBarScreen.levelbarOverlay.gameObject.SetActive(false);
                    UIManager.instance.topBarScreen.currencyOverlay.gameObject.SetActive(false);
                    UiButtonHelper.SetButtonGoActive("shareScreenShot", false);
                    UiButtonHelper.SetButtonIsFlashing("PlayEndlessButton", true);
                } else {
                    UIManager.instance.topBarScreen.levelbarOverlay.gameObject.SetActive(true);
                    UIManager.instance.topBarScreen.currencyOverlay.gameObject.SetActive(true);
                    UiButtonHelper.SetButtonGoActive("shareScreenShot", true);
                    UiButtonHelper.SetButtonIsFlashing("PlayEndlessButton", false);                 
                    // Flashes when the missions tutorial is unseen, or when the daily letters
                    // level is reached and that tutorial is unseen; for example, unlock level 5,
                    // user level 6, missions viewed and letters unviewed gives true.
                    UiButtonHelper.SetButtonIsFlashing("endlessMissions", (!tutorialModel.endlessMissionsTutorialViewed_v2 || 
                                                                           ((userLevel >= tutorialModel.dailyLettersUnlockLevel) 
                                                                            && (!tutorialModel.dailyLettersTutorialViewed_v2))));
                }

                UiButtonHelper.SetButtonGoActive("shopButton", (userLevel >= tutorialModel.shopUnlockLevel) );

                // The shop flashes only after both the loot crate and crew tutorials are viewed
                // and the store tutorial is not, which orders these hints one after another.
                UiButtonHelper.SetButtonIsFlashing("shopButton", userLevel >= tutorialModel.shopUnlockLevel 
                                                                 && tutorialModel.lootCrateTutorialViewed_v2 
                                                                 && tutorialModel.crewTutorialViewed_v2 
                                                                 && !tutorialModel.storeTutorialViewed_v2);

                UiButtonHelper.SetButtonGoActive("starMapButton", (userLevel >= tutorialModel.starMapUnlockLevel) );
                // HaveNewGameModeUnlocked also flashes the matching mode button, so it must run on
                // every locker room update for that sub-button to light up.
                UiButtonHelper.SetButtonIsFlashing("starMapButton", HaveNewGameModeUnlocked());


                // Once any token balance is positive this flag is set and stays set; the crew
                // button below flashes only after it is set.
                if (!tutorialModel.crewTokensGathered_v2 && HaveCrewTokens()) {
                    if (!tutorialModel.crewTokensGathered_v2) {
                        tutorialModel.SetFlag("crewTokensGathered_v2", true);
                    }
                }

                //CREW BUTTON
                if (!HaveNewCrewMemberUnlocked() && !HaveNewCrewMissionUnlocked() && tutorialModel.crewTutorialViewed_v2) {
                    // Shown steady when the crew tutorial is viewed and nothing new exists. It
                    // flashes when tokens were gathered and something new is unlocked. Otherwise
                    // it is hidden; for example, crew viewed but tokens never gathered plus a new
                    // member leaves it hidden. The helpers may run twice here, flashing their
                    // sub-buttons each time.
                    UiButtonHelper.SetButtonIsFlashing("crewButton", false);
                    UiButtonHelper.SetButtonGoActive("crewButton", true);
                }
                else if (tutorialModel.crewTokensGathered_v2 && (HaveNewCrewMemberUnlocked() || HaveNewCrewMissionUnlocked())) {
                    UiButtonHelper.SetButtonIsFlashing("crewButton", true);
                    UiButtonHelper.SetButtonGoActive("crewButton", true);
                }
                else {
                    UiButtonHelper.SetButtonIsFlashing("crewButton", false);
                    UiButtonHelper.SetButtonGoActive("crewButton", false);
                }

                //LOOTCRATE BUTTON
                if (tutorialModel.lootCrateTutorialViewed_v2) {
                    // Viewed means visible and steady; unviewed with new loot content means
                    // visible and flashing; otherwise the button is hidden.
                    Debug.Log("Lootcrate tutorial debug 1");
                    UiButtonHelper.SetButtonIsFlashing("lootCrateButton", false);
                    UiButtonHelper.SetButtonGoActive("lootCrateButton", true);
                } else if (Backend.Services.LootService.haveNewContent) {
                    Debug.Log("Lootcrate tutorial debug 2");
                    UiButtonHelper.SetButtonIsFlashing("lootCrateButton", true);
                    UiButtonHelper.SetButtonGoActive("lootCrateButton", true);
                } else {
                    Debug.Log("Lootcrate tutorial debug 3");
                    UiButtonHelper.SetButtonIsFlashing("lootCrateButton", false);
                    UiButtonHelper.SetButtonGoActive("lootCrateButton", false);
                }

                //CUSTOMIZE BUTTON
                if (tutorialModel.customizeTutorialViewed_v2) {
                    // Same three-way rule as the loot crate button, keyed on new customization
                    // content instead.
                    UiButtonHelper.SetButtonIsFlashing("customizeButton", false);
                    UiButtonHelper.SetButtonGoActive("customizeButton", true);
                }
                else if (Backend.Services.StoreService.haveNewCustomizationContent) {
                    UiButtonHelper.SetButtonIsFlashing("customizeButton", true);
                    UiButtonHelper.SetButtonGoActive("customizeButton", true);
                }
                else {
                    UiButtonHelper.SetButtonIsFlashing("customizeButton", false);
                    UiButtonHelper.SetButtonGoActive("customizeButton", false);
                }

                break;
            case UIEvents.UIScreen.CareerScreen:
                break;
            case UIEvents.UIScreen.CrewScreen:
                // Opening the crew screen itself counts as viewing the crew tutorial, which the
                // shop flashing condition on the locker room depends on.
                if (tutorialModel.crewTutorialViewed_v2 == false) {
                    tutorialModel.SetFlag("crewTutorialViewed_v2", true);
                }

                break;
            case UIEvents.UIScreen.ResultScreen:
                // Restores the overlays that the locker room hides before the first race.
                UIManager.instance.topBarScreen.levelbarOverlay.gameObject.SetActive(true);
                UIManager.instance.topBarScreen.currencyOverlay.gameObject.SetActive(true);
                break;
            case UIEvents.UIScreen.LootCrateScreen:
                if (tutorialModel.lootCrateTutorialViewed_v2 == false) {
                    // The flag is set right after the dialogue is requested rather than in
                    // DialogueComplete, so the dialogue is offered once per flag even if it is not
                    // finished.
                    ShowDialogue(CrewMemberType.Trainer, "ID_DIALOG_T02_M03_V2");
                    tutorialModel.SetFlag("lootCrateTutorialViewed_v2", true);
                }

                break;
            case UIEvents.UIScreen.CustomizationScreen:
                if (tutorialModel.customizeTutorialViewed_v2 == false) {
                    ShowDialogue(CrewMemberType.Trainer, "ID_DIALOG_T02_M07_V2");
                    tutorialModel.SetFlag("customizeTutorialViewed_v2", true);
                }

                break;
            case UIEvents.UIScreen.PlayMenu:
                if (tutorialModel.playMenuTutorialViewed_v2 == false) {
                    ShowDialogue(CrewMemberType.Trainer, "ID_DIALOG_T02_M10_V2");
                    tutorialModel.SetFlag("playMenuTutorialViewed_v2", true);
                }

                break;
            case UIEvents.UIScreen.TournamentScreen:
                break;
            case UIEvents.UIScreen.EventsScreen:
                break;
            case UIEvents.UIScreen.PlayWithFriendsScreen:
                break;
            case UIEvents.UIScreen.FinishlineScreen:
                break;
        }
    }

    /// <summary>
    /// Returns true as soon as any of the four token currencies has a balance above zero; all zero
    /// gives false.
    /// </summary>
    private bool HaveCrewTokens() {
        var user = Backend.Services.UserService.User;

        if (user.GetBalance(Currency.TrainerTokens) > 0L) {
            return true;
        }
        
        if (user.GetBalance(Currency.LootTokens) > 0L) {
            return true;
        }
        
        if (user.GetBalance(Currency.SponsorTokens) > 0L) {
            return true;
        }

        if (user.GetBalance(Currency.VanityTokens) > 0L) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks trainer, loot, boost and vanity in that order and returns at the first member that is
    /// unlocked but whose tutorial is unviewed. Only that member's button is flashed, and the
    /// trainer case flashes none.
    /// </summary>
    bool HaveNewCrewMemberUnlocked() {
        var tutorialModel = Backend.Services.UserService.User.tutorialModel;
        var crewService = Backend.Services.CrewService;

        if (!tutorialModel.trainerTutorialViewed_v2 && crewService.GetCrewMember(CrewMemberType.Trainer).unlocked) {
            return true;
        }

        if (!tutorialModel.grootTutorialViewed_v2 && crewService.GetCrewMember(CrewMemberType.Loot).unlocked) {
            UiButtonHelper.SetButtonIsFlashing("grootButton", true);
            return true;
        }

        if (!tutorialModel.boosterTutorialViewed_v2 && crewService.GetCrewMember(CrewMemberType.Boost).unlocked) {
            UiButtonHelper.SetButtonIsFlashing("boosterButton", true);
            return true;
        }

        if (!tutorialModel.vanityTutorialViewed_v2 && crewService.GetCrewMember(CrewMemberType.Vanity).unlocked) {
            UiButtonHelper.SetButtonIsFlashing("vanityButton", true);
            return true;
        }

        return false;
    }

    bool HaveNewCrewMissionUnlocked() {
        var tutorialModel = Backend.Services.UserService.User.tutorialModel;
        var userLevel = Backend.Services.UserService.User.stats.level;

        // True once the level reaches the power-up mission unlock level while its tutorial is
        // unviewed; the trainer button is flashed as a side effect.
        if (!tutorialModel.trainerMissions2TutorialViewed_v2 && userLevel >= tutorialModel.trainerPowerUpMissionUnlockLevel) {
            UiButtonHelper.SetButtonIsFlashing("trainerButton", true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns at the first match, so career takes precedence over events and events over league,
    /// and only one mode button is flashed per call.
    /// </summary>
    bool HaveNewGameModeUnlocked() {
        var tutorialModel = Backend.Services.UserService.User.tutorialModel;
        var userLevel = Backend.Services.UserService.User.stats.level;

        if (!tutorialModel.careerTutorialViewed_v2 && userLevel >= tutorialModel.careerUnlockLevel) {
            UiButtonHelper.SetButtonIsFlashing("CareerButton", true);
            return true;
        }

        if (!tutorialModel.eventsTutorialViewed_v2 && userLevel >= tutorialModel.eventUnlockLevel) {
            UiButtonHelper.SetButtonIsFlashing("EventsButton", true);
            return true;
        }

        if (!tutorialModel.leagueTutorialViewed_v2 && userLevel >= tutorialModel.leagueUnlockLevel) {
            UiButtonHelper.SetButtonIsFlashing("LeagueButton", true);
            return true;
        }

        return false;
    }
    
    public void ShowDialogue(CrewMemberType crewMember, string message, Action callback = null) {
        // Wraps the single message in a one-element array so both overloads share one path.
        ShowDialogue(crewMember, new []{message}, callback);
    }

    public void ShowDialogue(CrewMemberType crewMember, string[] messages, Action callback = null) {
        // The input blocker key and the BLOCK_ALL button id set here are both undone in
        // DialogueComplete, which is passed as the completion handler.
        dialogueCallback = callback;
        UIManager.SetInputBlocker("TUTORIAL_DIALOGUE", true);
        UIManager.buttonEventId = "BLOCK_ALL";
        DialogueManager.ShowDialogue(crewMember, messages, new UnityAction(DialogueComplete), true, true, false);
    }

    void DialogueComplete() {
        // Releases the same blocker key and button id that ShowDialogue set, restoring normal menu
        // input.
        UIManager.SetInputBlocker("TUTORIAL_DIALOGUE", false);
        UIManager.ClearButtonEventId();
        // The callback runs after input is released, so it may open another dialogue; it is
        // cleared before it runs so it fires at most once.
        if (dialogueCallback != null) {
            var callback = dialogueCallback;
            dialogueCallback = null;
            callback.Invoke();
        }
    }
}
