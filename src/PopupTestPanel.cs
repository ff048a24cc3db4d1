/*
 * Drives a debug panel whose public handlers each open one kind of popup, dialogue or
 * notification, passing fixed localization keys and sample values to PopupManager,
 * DialogueManager, NotificationManager, MissionNotificationManager and MessageService. The holder
 * object is the panel's own content: handlers for larger popups hide it and pass a private
 * callback that shows it again when the popup reports it has closed. Chained tests keep their
 * progress in fields, such as a queue of unlock popups and dialogue counters, and each dismissal
 * callback shows the next item until the chain ends. The private methods are callbacks handed to
 * those managers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Backend;
using Backend.Model;
using static Backend.Services;

public class PopupTestPanel : MonoBehaviour
{
    /// <summary>
    /// Panel content that is hidden while a test popup is open and restored by callbacks such as
    /// PopupHidden, PushPopupOk and RedeemComplete.
    /// </summary>
    public GameObject holder;
    /// <summary>
    /// Shown only between OnTestRedeemCodePopup and RedeemComplete.
    /// </summary>
    public GameObject testKeyboard;
    /// <summary>
    /// Shown only while a tutorial popup is open, so OnClearTutorialPopup can be triggered;
    /// TutorialPopClosed hides it again.
    /// </summary>
    public GameObject clearTutPopupBtn;

    /// <summary>
    /// Non-generic queue of UnlockPopupData, rebuilt by each OnTestUnlockPopup call and drained one
    /// entry per dismissal; it is null until that test has run once.
    /// </summary>
    private Queue unlockMessageQueue;

	// Use this for initialization
	void Start ()
    {
        // Both helper controls start hidden and are switched on only by the redeem and tutorial
        // tests.
        testKeyboard.SetActive(false);
        clearTutPopupBtn.SetActive(false);
    }

    public void OnTestDefaultPopupWithOneButton()
    {
        // Single-button overload: header key, body key, button label key and popup type, with no
        // callback.
        PopupManager.Show("ID_POPUP_HEADER_NEW_CONTENT", "ID_POPUP_RATE_GAME_MESSAGE", "ID_POPUP_OK", PopupManager.PopupTypes.Default);
    }

    public void OnTestDefaultPopupWithTwoButtonsES()
    {
        // Neither button has a callback, so nothing in this panel reacts to the choice.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData("ID_POPUP_YES"),
            new PopupManager.PopupButtonData("ID_POPUP_NO"),
        };
        PopupManager.Show("ID_POPUP_TUTORIAL_SKIP_HEADER", "ID_POPUP_TUTORIAL_SKIP_DESCRIPTION", buttons, PopupManager.PopupTypes.Default);
    }

    public void OnTestDefaultPopupWithTwoButtons()
    {
        // Only the Yes button carries a callback (OkPressed); the body key points at debug filler
        // text.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData("ID_POPUP_YES", OkPressed),
            new PopupManager.PopupButtonData("ID_POPUP_NO"),
        };
        PopupManager.Show("ID_POPUP_HEADER_NEW_CONTENT", "ID_DEBUG_LOREM_IPSUM", buttons, PopupManager.PopupTypes.Default);
    }

    public void OnTestDefaultPopupWithThreeButtons()
    {
        // Button order is yes, later, no; only the first carries a callback.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData("ID_POPUP_RATE_GAME_YES", OkPressed),
            new PopupManager.PopupButtonData("ID_POPUP_RATE_GAME_LATER"),
            new PopupManager.PopupButtonData("ID_POPUP_RATE_GAME_NO"),
        };
        PopupManager.Show("ID_POPUP_HEADER_INFORMATION", "ID_POPUP_RATE_GAME_MESSAGE", buttons, PopupManager.PopupTypes.Default);
    }

    public void OnTestWarningPopupWithOneButton()
    {
        // No button label is passed to this overload, only header, body and the Warning type.
        PopupManager.Show("ID_POPUP_SERVICE_DISCONNECT_HEADER", "ID_POPUP_SERVICE_DISCONNECT_DESCRIPTION", PopupManager.PopupTypes.Warning);
    }

    public void OnTestInfoPopupWithOneButton()
    {
        // The header is plain text rather than an ID-style key, while the body is a key.
        PopupManager.Show("SERVICE LOGOUT NOT POSSIBLE", "ID_POPUP_GAMECENTER_NOT_CONNECTED", "ID_POPUP_OK", PopupManager.PopupTypes.Information);
    }

    public void OnTestLongTextPopup()
    {
        // PopupHidden is the close callback, and the panel is hidden right after Show, so the
        // panel only comes back when PopupManager calls PopupHidden.
        PopupManager.Show("Something About Loot Crates And some more Copy", "ID_POPUP_LOOT_CRATES_INFO", "ID_POPUP_OK", PopupHidden, PopupManager.PopupTypes.Information, 710.0f);
        holder.SetActive(false);
    }

    public void OnTestLongTextWithImagePopup()
    {
        // Same popup as OnTestLongTextPopup, with PopupOptions carrying an image id as the extra
        // argument.
        PopupManager.PopupOptions options = new PopupManager.PopupOptions();
        options.imageId = "breakableBarriers";
        PopupManager.Show("Something About Loot Crates And some more Copy", "ID_POPUP_LOOT_CRATES_INFO", "ID_POPUP_OK", PopupHidden, PopupManager.PopupTypes.Information, 710.0f, options);
        holder.SetActive(false);
    }


    /// <summary>
    /// Shared close callback for the long-text popups and the level-up collect button; it only
    /// restores the panel.
    /// </summary>
    private void PopupHidden()
    {
        holder.SetActive(true);
    }


    public void OnTestLevelUpPopup()
    {
        // Fixed sample rewards for the level-up popup; none of these values are read back here.
        PopupManager.LevelUpPopupData data = new PopupManager.LevelUpPopupData();
        data.lastLevel = 9;
        data.lootCrateRarity = LootCrateModel.Rarity.Epic;
        data.trainerTokens = 3;
        data.hardCurrency = 20;
        data.softCurrency = 200;
        data.liveTickets = 4;

        // The single collect button's callback is PopupHidden, so collecting is what restores the
        // panel hidden below.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData("ID_POPUP_LVLUP_COLLECT_BUTTON", PopupHidden),
        };

        PopupManager.ShowLevelUpPopup(data, buttons);
        holder.SetActive(false);
    }


    public void OnTestStorePopupCredits()
    {
        // Arguments are header, body, first button label with a null callback, second button
        // label, and a lambda that raises the go-to-store event for soft currency.
        PopupManager.ShowStorePopup("ID_POPUP_OUT_OF_CREDITS_HEADER", "ID_POPUP_OUT_OF_CREDITS_MESSAGE", "ID_POPUP_OK", null, "ID_POPUP_GO_TO_STORE", () =>
        {
            UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.SoftCurrency);

        }, PopupManager.PopupTypes.Default);
    }

    public void OnTestStorePopupGems()
    {
        // Same layout as the credits test, but the store event names hard currency.
        PopupManager.ShowStorePopup("ID_POPUP_OUT_OF_GEMS_HEADER", "ID_POPUP_OUT_OF_GEMS_MESSAGE", "ID_POPUP_OK", null, "ID_POPUP_GO_TO_STORE", () =>
        {
            UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.HardCurrency);

        }, PopupManager.PopupTypes.Default);
    }

    public void OnTestStreakFailedPopup()
    {
        // Boss name key, three integers passed as given, then callbacks for the ad result, paying
        // and ignoring; each callback only logs.
        PopupManager.ShowStreakFailedPopup("ID_BOSS_ARN_0002_NAME", 1, 5, 5, OnStreakWatchedAd, OnStreakPayToPlay, OnStreakIgnore);
    }

    void OnStreakWatchedAd(bool success)
    {
        Debug.Log("Streak Watched ad successfully : " + success);
    }

    void OnStreakPayToPlay()
    {
        Debug.Log("Streak Pay To play");
    }

    void OnStreakIgnore()
    {
        Debug.Log("Streak Ignore");
    }

    public void OnTestUnlockPopup()
    {
        // A fresh queue discards anything left over from an earlier run of this test.
        unlockMessageQueue = new Queue();

        CrewMemberType crewID = CrewMemberType.Loot;
        // Keys are built from the enum name upper-cased: CrewMemberType.Loot gives
        // "ID_POPUP_UNLOCK_LOOT_DESCRIPTION", while the third argument uses the name as written,
        // "Loot".
        PopupManager.UnlockPopupData data = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_CREW_HEADER", "ID_POPUP_UNLOCK_" + crewID.ToString().ToUpper() + "_DESCRIPTION", crewID.ToString(), UnlockPopupDismissed);
        unlockMessageQueue.Enqueue(data);

        crewID = CrewMemberType.Boost;
        PopupManager.UnlockPopupData data2 = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_CREW_HEADER", "ID_POPUP_UNLOCK_" + crewID.ToString().ToUpper() + "_DESCRIPTION", crewID.ToString(), UnlockPopupDismissed);
        unlockMessageQueue.Enqueue(data2);

        string regionID = "ARN_0003";
        // The arena description key embeds the region id directly, giving
        // "ID_POPUP_UNLOCK_ARN_0003_DESCRIPTION".
        PopupManager.UnlockPopupData data3 = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_ARENA_HEADER", "ID_POPUP_UNLOCK_" + regionID + "_DESCRIPTION", "Arena", UnlockPopupDismissed);
        unlockMessageQueue.Enqueue(data3);

        Backend.Service.CareerService.Tier tier = Backend.Service.CareerService.Tier.Master;
        // Tier.Master yields header "ID_POPUP_UNLOCK_MASTER_LEAGUE_HEADER" and description
        // "ID_POPUP_UNLOCK_MASTER_LEAGUE_DESCRIPTION".
        PopupManager.UnlockPopupData data4 = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_" + tier.ToString().ToUpper() + "_LEAGUE_HEADER", "ID_POPUP_UNLOCK_" + tier.ToString().ToUpper() + "_LEAGUE_DESCRIPTION", tier.ToString(), UnlockPopupDismissed);
        unlockMessageQueue.Enqueue(data4);

        string bossID = "BOSS_ARN_0002";
        string typeID = "REGULAR";
        // Builds "ID_POPUP_UNLOCK_BOSS_ARN_0002_REGULAR_DESCRIPTION"; this entry also turns off
        // its OK button.
        PopupManager.UnlockPopupData data5 = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_CHAMPION_HEADER", "ID_POPUP_UNLOCK_" + bossID + "_" + typeID + "_DESCRIPTION", "Champion", UnlockPopupDismissed);
        data5.showOkButton = false;
        unlockMessageQueue.Enqueue(data5);


        // The same Boost data object is queued a second time, so the queue holds six entries and
        // the Boost popup is shown twice.
        unlockMessageQueue.Enqueue(data2);

        // The first entry is shown directly; every queued entry has UnlockPopupDismissed as its
        // callback, which shows the remaining five one per dismissal.
        PopupManager.ShowUnlockPopup((PopupManager.UnlockPopupData)unlockMessageQueue.Dequeue());
    }

    /// <summary>
    /// Each dismissal shows the next queued popup; once the queue is empty it does nothing, ending
    /// the chain. It relies on OnTestUnlockPopup having created the queue.
    /// </summary>
    private void UnlockPopupDismissed()
    {
        if (unlockMessageQueue.Count > 0)
        {
            PopupManager.ShowUnlockPopup((PopupManager.UnlockPopupData)unlockMessageQueue.Dequeue());
        }
    }


    public void OnTestPushNotificationPopup()
    {
        // Both callbacks only restore the panel, so either choice brings it back.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData("ID_POPUP_OK", PushPopupOk),
            new PopupManager.PopupButtonData("ID_POPUP_NO_THANKS", PushPopupCanceled),
        };

        string heading = "ID_POPUP_LEARN_HOW_TO_PLAY_HEADER";
        string copy = "ID_POPUP_LEARN_HOW_TO_PLAY_MESSAGE";
        string pushID = "GamePlayTutorial";
        // Header, body, a push id and the buttons are bundled into one data object for the
        // push-notification popup.
        PopupManager.PushPopupData data = new PopupManager.PushPopupData(heading, copy, pushID, buttons);
        PopupManager.ShowPushNotificationPopup(data);
        holder.SetActive(false);
    }

    private void PushPopupOk()
    {
        holder.SetActive(true);
    }

    private void PushPopupCanceled()
    {
        holder.SetActive(true);
    }

    public void OnTestLocalNotification()
    {
        // The callback argument is null, so nothing in this panel runs when this notification goes
        // away.
        NotificationManager.ShowNotification("test", CrewMemberType.Loot, "ID_CREW_LOOT_MISSION_RETURN", null, false);
    }

    public void OnTestMaintenancePopup()
    {
        // An empty array, so the maintenance warning is shown without buttons from this side.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
        };

        PopupManager.Show("ID_ERROR_MAINTENANCE_HEADER", "ID_ERROR_MAINTENANCE_GENERIC_DESCRIPTION", buttons, PopupManager.PopupTypes.Warning);
    }

    public void OnTestTrainingModePopup()
    {
        // With isOffer set to false only the league-ticket branch runs; setting it to true shows
        // the three-button live-ticket variant instead.
        bool isOffer = false;

        if (isOffer)
        {
            PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
            {
                new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_LIVETICKETS_PLAYLIVE_BUTTON"),
                new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_LIVETICKETS_GETLIVETICKETS_BUTTON"),
                new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_LIVETICKETS_PLAYTRAINING_BUTTON"),
            };

            // The icon is set on the first button after it is built, since the constructor takes
            // only label and callback.
            buttons[0].iconId = "adIcon";

            PopupManager.PopupOptions options = new PopupManager.PopupOptions();
            options.showCloseButton = true;

            // showCloseButton adds a close control next to the three buttons.
            PopupManager.Show("ID_POPUP_OUT_OF_LIVETICKETS_HEADER", "ID_POPUP_OUT_OF_LIVETICKETS_MESSAGE", buttons, PopupManager.PopupTypes.Information, options);
        }

        else
        {
            PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
            {
                new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_LEAGUETICKETS_PLAYLEAGUE_BUTTON"),
                new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_LEAGUETICKETS_GETLEAGUETICKETS_BUTTON"),
            };

            // As in the other branch, only the first button gets the ad icon.
            buttons[0].iconId = "adIcon";

            PopupManager.PopupOptions options = new PopupManager.PopupOptions();
            options.showCloseButton = true;

            PopupManager.Show("ID_POPUP_OUT_OF_LEAGUETICKETS_HEADER", "ID_POPUP_OUT_OF_LEAGUETICKETS_MESSAGE", buttons, PopupManager.PopupTypes.Information, options);
        }
    }

    public void OnTestRedeemCodePopup()
    {
        // The panel is hidden and the test keyboard shown; RedeemComplete reverses both once the
        // popup reports completion.
        PopupManager.ShowRedeemCodePopup(RedeemComplete);
        holder.SetActive(false);
        testKeyboard.SetActive(true);
    }

    private void RedeemComplete()
    {
        holder.SetActive(true);
        testKeyboard.SetActive(false);
    }

    public void OnTestResetStreakPopup()
    {
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData(Localization.GetLocalizedString("ID_POPUP_YES_COST", 6)),
            new PopupManager.PopupButtonData("ID_POPUP_NO"),
        };

        // Only the cost button gets the "HC_SMALL" icon; the options below force the two buttons
        // into a vertical layout.
        buttons[0].iconId = "HC_SMALL";

        PopupManager.PopupOptions options = new PopupManager.PopupOptions();
        options.forceVerticalButtonLayout = true;

        PopupManager.Show("ID_POPUP_SKIP_CHAMPION_TIMER_CONFIRM_HEADER", "ID_POPUP_SKIP_CHAMPION_TIMER_CONFIRM_MESSAGE", buttons, PopupManager.PopupTypes.Default, options);
    }

    public void OnTestReplaceGhostPopup()
    {
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData(Localization.GetLocalizedString("ID_POPUP_YES_COST", 250)),
            new PopupManager.PopupButtonData("ID_POPUP_NO"),
        };

        buttons[0].iconId = "HC_SMALL";

        PopupManager.PopupOptions options = new PopupManager.PopupOptions();
        options.forceVerticalButtonLayout = true;

        PopupManager.Show("ID_POPUP_REPLACE_GHOZT_CONFIRM_HEADER", "ID_POPUP_REPLACE_GHOZT_CONFIRM_MESSAGE", buttons, PopupManager.PopupTypes.Default, options);
    }

    public void OnTestChargeTutorialPopup()
    {
        // The panel is hidden and the clear button shown; TutorialPopClosed restores both when the
        // popup reports it closed.
        PopupManager.ShowTutorialPopup(TutorialPopup.TutorialPopupTypes.Charging, TutorialPopClosed);
        holder.SetActive(false);
        clearTutPopupBtn.SetActive(true);
    }

    public void OnTestTeleportTutorialPopup()
    {
        PopupManager.ShowTutorialPopup(TutorialPopup.TutorialPopupTypes.Teleporting, TutorialPopClosed);
        holder.SetActive(false);
        clearTutPopupBtn.SetActive(true);
    }

    public void OnClearTutorialPopup()
    {
        // Asks PopupManager to hide the current tutorial popup.
        PopupManager.HideTutorialPopup();
    }

    private void TutorialPopClosed()
    {
        // Callback for both tutorial tests; it restores the panel and hides the clear button.
        Debug.Log("Tutorial Popup closed");
        holder.SetActive(true);
        clearTutPopupBtn.SetActive(false);
    }

    public void OnTestContinueEndlesPopup()
    {
        // Sample values: a cost of 200 in hard currency and a streak of 5.
        int cost = 200;
        int streakValue = 5;
        Currency currency = Currency.Hard;

        // The array is sized for two buttons and filled by index so each button's icon and state
        // can be set after construction.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[2];
        buttons[0] = new PopupManager.PopupButtonData("ID_POPUP_ENDLESS_CONTINUE_AD_BUTTON", ContinueEndlessWatchAd);
        buttons[0].iconId = "adIcon";
        // The paid button's label is built from the cost, and pressing it calls
        // ContinueEndlessPaid.
        buttons[1] = new PopupManager.PopupButtonData(Localization.GetLocalizedString("ID_POPUP_YES_COST", cost), ContinueEndlessPaid);
        buttons[1].iconCollection = IconData.UiIconCollections.Currencies;
        // The icon comes from the currencies collection, with the id looked up for the chosen
        // currency.
        buttons[1].iconId = ServiceHelper.GetCurrencyIconId(currency);
        // Disabled only when the cost exceeds the balance: a balance of 150 disables it, while a
        // balance of exactly 200 leaves it enabled.
        buttons[1].disabled = (cost > UserService.User.GetBalance(currency));

        // ContinueEndlessCanceled is the cancel callback; all three callbacks restore the panel
        // hidden below.
        PopupManager.ShowContinueEndlessPopup(streakValue, buttons, ContinueEndlessCanceled);
        holder.SetActive(false);
    }

    private void ContinueEndlessWatchAd()
    {
        Debug.Log("ContinueEndlessWatchAd");
        holder.SetActive(true);
        // The panel is restored before the video starts; AdWatched only logs the outcome.
        AdManager.ShowVideo("continueEndlessVideo", AdWatched);
    }

    private void AdWatched(AdManager.AdResult result)
    {
        // Finished, Skipped and Failed each log a line; any other result logs nothing.
        switch (result)
        {
            case AdManager.AdResult.Finished:
                Debug.Log("AdWatched :: Everlything ok");
                break;
            case AdManager.AdResult.Skipped:
                Debug.Log("AdWatched :: Skipped");
                break;
            case AdManager.AdResult.Failed:
                Debug.Log("AdWatched :: Failed");
                break;
        }
        
    }

    private void ContinueEndlessPaid()
    {
        Debug.Log("ContinueEndlessPaid");
        holder.SetActive(true);
    }

    private void ContinueEndlessCanceled()
    {
        Debug.Log("ContinueEndlessCanceled");
        holder.SetActive(true);
    }

    public void SwitchLanguage(string lang)
    {
        // Assigns the given string straight to Localization.language, with no check here.
        Localization.language = lang;
    }

    public void OnTestDifficultyPopup()
    {
        // Reuses the push-popup callbacks, which only restore the panel, so both buttons bring it
        // back.
        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData("ID_POPUP_DIFFICULTY_BACK", PushPopupOk),
            new PopupManager.PopupButtonData("ID_POPUP_DIFFICULTY_TRY_ANYWAY", PushPopupCanceled),
        };

        string heading = "ID_POPUP_DIFFICULTY_MEDIUM_HEADER";
        string copy = "ID_POPUP_DIFFICULTY_MEDIUM_MSSEAGE";
        string pushID = "DifficultyPopup";
        PopupManager.PushPopupData data = new PopupManager.PushPopupData(heading, copy, pushID, buttons);
        PopupManager.ShowPushNotificationPopup(data);
        holder.SetActive(false);
    }

    public void OnTestButton()
    {
        Debug.Log("Button Clicked");
    }

    private void OkPressed()
    {

    }

    public void OnTestDialogue()
    {
        DoConversation();
    }

    /// <summary>
    /// dialogueCount counts dismissals in the current conversation; dialogueLimit is how many
    /// messages the conversation shows.
    /// </summary>
    private int dialogueCount;
    private int dialogueLimit;
    private void DoConversation()
    {
        dialogueCount = 0;
        // Unity's integer Random.Range excludes the upper bound, so the limit is 2 to 9. With a
        // limit of 3, messages are shown at counts 0, 1 and 2, and the third dismissal clears the
        // dialogue.
        dialogueLimit = UnityEngine.Random.Range(2, 10);
        // hideOnComplete keeps its default of false; the chain ends by calling
        // DialogueManager.ClearDialogue instead.
        DisplayRandomMessage(ConversationDialogueDismissed);
    }

    private void ConversationDialogueDismissed()
    {
        dialogueCount += 1;
        if(dialogueCount < dialogueLimit)
        {
            DisplayRandomMessage(ConversationDialogueDismissed);
        }
        else
        {
            DialogueManager.ClearDialogue();
        }

    }

    /// <summary>
    /// Counts follow-up messages in the message test; reset to 0 on each run.
    /// </summary>
    private int messageCnt;
    public void OnTestMessage()
    {
        messageCnt = 0;
        DoMessage();
    }

    private void DoMessage()
    {
        Debug.Log("Do Message");
        // Unlike the conversation, each message is shown with hideOnComplete set to true.
        DisplayRandomMessage(MessageDialogueDismissed, true);
    }

    private void DisplayRandomMessage(UnityEngine.Events.UnityAction callback, bool hideOnComplete = false)
    {
        // Range(0, 6) yields 0 to 5, one case each; the defaults set before the switch equal case
        // 0.
        int rand = UnityEngine.Random.Range(0, 6);
        CrewMemberType crewType = CrewMemberType.Trainer;
        string msgID = "ID_DIALOG_T01_M01";

        switch (rand)
        {
            case 0:
                crewType = CrewMemberType.Trainer;
                msgID = "ID_DIALOG_T01_M01";
                break;
            case 1:
                crewType = CrewMemberType.Andre;
                msgID = "ID_DIALOG_T01_M02";
                break;
            case 2:
                crewType = CrewMemberType.Loot;
                msgID = "ID_DIALOG_T01_M03";
                break;
            case 3:
                crewType = CrewMemberType.Boost;
                msgID = "ID_DIALOG_T01_M04";
                break;
            case 4:
                crewType = CrewMemberType.Vanity;
                msgID = "ID_DIALOG_T01_M05";
                break;
            case 5:
                crewType = CrewMemberType.Energy;
                msgID = "ID_DIALOG_T01_M06";
                break;
        }
        DialogueManager.ShowDialogue(crewType, msgID, callback, hideOnComplete);
    }

    private void MessageDialogueDismissed()
    {
        // Allows exactly one follow-up: the first dismissal raises messageCnt from 0 to 1 and
        // shows a second message, and the second dismissal stops.
        if (messageCnt < 1)
        {
            messageCnt += 1;
            DoMessage();
        }
    }

    public void OnTestMonologue()
    {
        DoMonologue();
    }

    private void DoMonologue()
    {
        DisplayRandomMonologue();
    }

    private void DisplayRandomMonologue()
    {
        // Three candidate keys; the message count is 2 to 9, and each slot is picked on its own,
        // so keys can repeat.
        string[] ids = new string[] { "ID_DIALOG_T01_M01", "ID_DIALOG_T01_M02", "ID_DIALOG_T01_M03" };
        int rand = UnityEngine.Random.Range(2, 10);

        string[] messageIds = new string[rand];

        for (int i = 0; i < rand; i += 1)
        {
            messageIds[i] = ids[UnityEngine.Random.Range(0, ids.Length)];
        }

        // Range(0, 3) gives 0 to 2, choosing one of three crew members; the default before the
        // switch equals case 0.
        int crewTypeRand = UnityEngine.Random.Range(0, 3);
        CrewMemberType crewType = CrewMemberType.Trainer;
        switch (crewTypeRand)
        {
            case 0:
                crewType = CrewMemberType.Trainer;
                break;
            case 1:
                crewType = CrewMemberType.Andre;
                break;
            case 2:
                crewType = CrewMemberType.Loot;
                break;
        }
        Debug.Log("Do Monologue with " + crewType.ToString() + " and " + rand + " messages");
        // All messages go in one ShowDialogue call with hideOnComplete true; MonologueComplete
        // does nothing.
        DialogueManager.ShowDialogue(crewType, messageIds, MonologueComplete, true);
    }

    private void MonologueComplete()
    {
        
    }


    public void OnTestNotification()
    {
        DisplayRandomNotification(NotificationDismissed);
    }

    /// <summary>
    /// A negative overrideNum picks a random case from 0 to 8; a non-negative value is used as
    /// given, and one above 8 matches no case and shows nothing.
    /// </summary>
    private void DisplayRandomNotification(UnityEngine.Events.UnityAction<string> callback, int overrideNum = -1)
    {
        int rand = 0; ;
        if (overrideNum < 0)
        {
            rand = UnityEngine.Random.Range(0, 9);
        }
        else
        {
            rand = overrideNum;
        }
        GameManager.State tempState = GameManager.State.None;

        // In test mode the game state is saved, set to LockerRoom while the notification is shown,
        // then restored below; the restore must come after the switch.
        if (UIManager.isTestMode)
        {
            tempState = GameManager.GameState;
            GameManager.GameState = GameManager.State.LockerRoom;
        }

        CrewMemberType crewType = CrewMemberType.Trainer;
        // One color shared by cases 4 to 8.
        Color DEFAULT_COLOR = new Color(1.0f, 0.8471f, 0.0039f, 1.0f);
        switch (rand)
        {
            case 0:
                crewType = CrewMemberType.Trainer;
                // Cases 0 to 3 build the id and key from the case number and crew name; case 3
                // gives "notification_3" and "ID_CREW_BOOST_MISSION_RETURN".
                NotificationManager.ShowNotification("notification_" + rand, crewType, "ID_CREW_" + crewType.ToString().ToUpper() + "_MISSION_RETURN", callback, true);
                break;
            case 1:
                crewType = CrewMemberType.Andre;
                NotificationManager.ShowNotification("notification_" + rand, crewType, "ID_CREW_" + crewType.ToString().ToUpper() + "_MISSION_RETURN", callback, true);
                break;
            case 2:
                crewType = CrewMemberType.Loot;
                NotificationManager.ShowNotification("notification_" + rand, crewType, "ID_CREW_" + crewType.ToString().ToUpper() + "_MISSION_RETURN", callback, true);
                break;
            case 3:
                crewType = CrewMemberType.Boost;
                NotificationManager.ShowNotification("notification_" + rand, crewType, "ID_CREW_" + crewType.ToString().ToUpper() + "_MISSION_RETURN", callback, true);
                break;
            case 4:
                // Cases 4 to 7 pass OpenProfileSubPage as the callback instead of the given one;
                // case 8 passes the given callback.
                NotificationManager.ShowNotification("messages", "inbox", "ID_NOTIFICATION_MESSAGES_HEADER", "ID_NOTIFICATION_MESSAGES_MESSAGE", OpenProfileSubPage, DEFAULT_COLOR, 20, true, false);
                break;
            case 5:
                NotificationManager.ShowNotification("inbox", "inbox", "ID_NOTIFICATION_INBOX_HEADER", "ID_NOTIFICATION_INBOX_MESSAGE", OpenProfileSubPage, DEFAULT_COLOR, 20, true, false);
                break;
            case 6:
                NotificationManager.ShowNotification("achievements", "missions", "ID_NOTIFICATION_ACHIEVEMENT_HEADER", "ID_NOTIFICATION_ACHIEVEMENT_MESSAGE", OpenProfileSubPage, DEFAULT_COLOR, 20, true, false);
                break;
            case 7:
                NotificationManager.ShowNotification("dailyChallenges", "missions", "ID_NOTIFICATION_DAILY_CHALLANGES_HEADER", "ID_NOTIFICATION_DAILY_CHALLANGES_MESSAGE", OpenProfileSubPage, DEFAULT_COLOR, 20, true, false);
                break;
            case 8:
                NotificationManager.ShowNotification("bossReactivated", "CAREER_BONUS", "ID_NOTIFICATION_BOSS_REACTIVATED_HEADER", "ID_NOTIFICATION_BOSS_REACTIVATED_MESSAGE", callback, DEFAULT_COLOR, 20, true, false);
                break;
        }

        if (UIManager.isTestMode)
        {
            GameManager.GameState = tempState;
        }
        // Hidden whichever case ran; the panel returns through NotificationDismissed, either
        // directly or via OpenProfileSubPage.
        holder.SetActive(false);
    }

    private void NotificationDismissed(string id)
    {
        Debug.Log("Notification : " + id + " was dismissied");
        holder.SetActive(true);
    }

    /// <summary>
    /// The id "dailyChallenges" opens the missions view on the locker room screen; any other id
    /// raises the profile sub-page event. Both paths end in NotificationDismissed, which logs and
    /// restores the panel.
    /// </summary>
    private void OpenProfileSubPage(string id)
    {
        //created only for testing
        if (id == "dailyChallenges")
        {
            UIManager.instance.lockerRoomScreen.OnShowMissions();
        }
        else
        {
            UIEvents.InvokeShowProfileSubPageEvent(id);
        }
        NotificationDismissed(id);
    }

    public void OnTestMissionNotification()
    {
        // Rank is 1 or 2, crew and result 1 to 3, since the upper bound is excluded; rank 2 and
        // crew 3 give the key "2_3".
        int missionRank = UnityEngine.Random.Range(1, 3);
        int crewNum = UnityEngine.Random.Range(1, 4);
        int resultNum = UnityEngine.Random.Range(1, 4);

        MissionNotificationManager.ShowMissionNotification(missionRank + "_" + crewNum, resultNum);
    }

    public void OnTestLetterNotification()
    {
        // Passes a random value from 1 to 6.
        MissionNotificationManager.ShowDailyLetters(UnityEngine.Random.Range(1, 7));    //random
    }

    public void OnTestStartEventMessage()
    {
        // Each event test asks MessageService for a debug message of one type string: start, end
        // or update.
        MessageService.GenerateDebugEventMessage("event_start");
    }

    public void OnTestEndEventMessage()
    {
        MessageService.GenerateDebugEventMessage("event_end");
    }

    public void OnTestUpdateEventMessage()
    {
        MessageService.GenerateDebugEventMessage("event_update");
    }

    public void OnClose()
    {
        // Only hides the panel; the helper controls keep their state.
        holder.SetActive(false);
    }
}
