/*
 * Forwards game events to Unity's experimental AnalyticsEvent API, and purchase revenue to the
 * Adjust SDK, through one static facade. The public enabled flag is the shared switch: each event
 * method returns before sending anything when it is false, either directly or through the overload
 * it forwards to. When Defines.verboseAnalyticEvents is set, the wrappers first log their
 * arguments plus eventData flattened by GetEventDataString. Custom events merge their arguments
 * into eventData and go through TrackEvent to AnalyticsEvent.Custom. Of the event methods here,
 * only IAPTransaction reports to both services. No event method reads isInitialized, so none
 * depends on Initialize having run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using com.adjust.sdk;

public static class AnalyticsManager {
    /// <summary>
    /// Pairs an Adjust event token with a Unity Analytics event name in one value type; the
    /// constructor sets both fields.
    /// </summary>
    public struct AnalyticsToken {
        public string adjustToken;
        public string unityAnalyticsEvent;
        
        public AnalyticsToken(string adjustToken, string unityAnalyticsEvent) {
            this.adjustToken = adjustToken;
            this.unityAnalyticsEvent = unityAnalyticsEvent;
        }
    }
    
    public static string adjustAppToken = "ADJUST_APP_TOKEN";
    /// <summary>
    /// Read at the top of every event path, and set to true at startup. Setting it to false drops
    /// events: they are neither sent nor kept for later.
    /// </summary>
    public static bool enabled = true;
    
    /// <summary>
    /// Set by the first Initialize call so that later calls skip the startup log.
    /// </summary>
    private static bool isInitialized;
    
    /// <summary>
    /// Only the first call logs Application.installMode and sets isInitialized. It does not consult
    /// enabled, so it still runs when analytics are off.
    /// </summary>
    public static void Initialize() {
        if (isInitialized) {
            return;
        }
        
        Debug.Log("Initializing AnalyticsManager. Install mode: " + Application.installMode);
        
        isInitialized = true;
    }
    
    /// <summary>
    /// ToString turns the enum value into its member name, which becomes the reported screen name.
    /// The enabled check happens in the string overload.
    /// </summary>
    public static void ScreenVisit(ScreenName screenName, Dictionary<string, object> eventData = null) {
        ScreenVisit(screenName.ToString(), eventData);
    }
    public static void ScreenVisit(string screenName, Dictionary<string, object> eventData = null) {
        // Returning here skips both the debug log and the upload when analytics are off.
        if (!enabled) return;
        
        // The concatenation, including GetEventDataString, is evaluated only inside this branch.
        // The same pattern recurs in every wrapper, so building log text costs nothing when
        // verbose logging is off.
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.ScreenVisit: " + screenName + ". " + GetEventDataString(eventData));
        AnalyticsEvent.ScreenVisit(screenName, eventData);
    }
    
    public static void CutsceneSkip(string cutsceneName, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.CutsceneSkip: " + cutsceneName + ". " + GetEventDataString(eventData));
        AnalyticsEvent.CutsceneSkip(cutsceneName, eventData);
    }
    
    public static void GameStart(Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.GameStart. " + GetEventDataString(eventData));
        AnalyticsEvent.GameStart(eventData);
    }
    
    /// <summary>
    /// The level, tutorial and achievement wrappers that follow pass their ids through unchanged.
    /// Where a parameter defaults to null, a null id reaches AnalyticsEvent as is and shows as
    /// nothing in the log.
    /// </summary>
    public static void LevelStart(string levelName, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.LevelStart: " + levelName + ". " + GetEventDataString(eventData));
        AnalyticsEvent.LevelStart(levelName, eventData);
    }
    
    public static void LevelComplete(string levelName, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.LevelComplete: " + levelName + ". " + GetEventDataString(eventData));
        AnalyticsEvent.LevelComplete(levelName, eventData);
    }
    
    public static void LevelFail(string levelName, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.LevelFail: " + levelName + ". " + GetEventDataString(eventData));
        AnalyticsEvent.LevelFail(levelName, eventData);
    }
    
    public static void LevelQuit(string levelName, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.LevelQuit: " + levelName + ". " + GetEventDataString(eventData));
        AnalyticsEvent.LevelQuit(levelName, eventData);
    }
    
    public static void LevelSkip(string levelName, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.LevelSkip: " + levelName + ". " + GetEventDataString(eventData));
        AnalyticsEvent.LevelSkip(levelName, eventData);
    }
    
    public static void LevelUp(int oldLevel, int newLevel, string oldLevelName = null, string newLevelName = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.LevelUp, old level: " + oldLevel + ", " + newLevel + ". " + GetEventDataString(eventData));
        // Only newLevel reaches Unity Analytics, converted to text: LevelUp(3, 4) sends "4".
        // oldLevel appears only in the log, and the two level names are neither logged nor sent.
        AnalyticsEvent.LevelUp(newLevel.ToString(), eventData);
    }
    
    public static void FirstInteraction(string actionId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.FirstInteraction: " + actionId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.FirstInteraction(actionId, eventData);
    }
    
    public static void TutorialStart(string tutorialId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.TutorialStart: " + tutorialId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.TutorialStart(tutorialId, eventData);
    }
    
    public static void TutorialRestart(string tutorialId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        // A null eventData is replaced by a new dictionary. tutorial_id is then added only if the
        // caller has not already supplied it, so the caller's own value wins. A dictionary passed
        // in is modified in place and keeps the added key afterwards.
        if (eventData == null) eventData = new Dictionary<string, object>();
        if (!eventData.ContainsKey("tutorial_id")) eventData.Add("tutorial_id", tutorialId);
        // Logging and a second enabled check happen inside TrackEvent.
        TrackEvent("tutorial_restart", eventData);
    }
    
    public static void TutorialStep(int stepIndex, string tutorialId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.TutorialStep: " + tutorialId + ", step: " + stepIndex + ". " + GetEventDataString(eventData));
        AnalyticsEvent.TutorialStep(stepIndex, tutorialId, eventData);
    }
    
    public static void TutorialComplete(string tutorialId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.TutorialComplete: " + tutorialId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.TutorialComplete(tutorialId, eventData);
    }
    
    public static void TutorialSkip(string tutorialId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.TutorialSkip: " + tutorialId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.TutorialSkip(tutorialId, eventData);
    }
    
    public static void PushNotificationEnable(Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.PushNotificationEnable. " + GetEventDataString(eventData));
        AnalyticsEvent.PushNotificationEnable(eventData);
    }
    
    public static void PushNotificationClick(string messageId, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.PushNotificationClick: " + messageId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.PushNotificationClick(messageId, eventData);
    }
    
    public static void AchievementUnlocked(string achievementId, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.AchievementUnlocked: " + achievementId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.AchievementUnlocked(achievementId, eventData);
    }
    
    public static void AchievementStep(int stepIndex, string achievementId, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.AchievementStep: " + achievementId + ", step: " + stepIndex + ". " + GetEventDataString(eventData));
        AnalyticsEvent.AchievementStep(stepIndex, achievementId, eventData);
    }
    
    public static void DailyMissionClaim(string missionId, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        // Uses the same merge as TutorialRestart. With missionId "m1" and eventData {"mission_id":
        // "m2"}, "m2" is sent.
        if (eventData == null) eventData = new Dictionary<string, object>();
        if (!eventData.ContainsKey("mission_id")) eventData.Add("mission_id", missionId);
        TrackEvent("daily_mission_claim", eventData);
    }
    
    public static void UserSignup(AuthorizationNetwork authorizationNetwork, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        // The enabled test above repeats the one in the string overload. ToString turns the enum
        // into its member name before forwarding.
        UserSignup(authorizationNetwork.ToString(), eventData);
    }
    public static void UserSignup(string authorizationNetwork, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.UserSignup: " + authorizationNetwork + ". " + GetEventDataString(eventData));
        AnalyticsEvent.UserSignup(authorizationNetwork, eventData);
    }
    
    public static void SocialShare(ShareType shareType, SocialNetwork socialNetwork, Dictionary<string, object> eventData = null) {
        // Passes null for sender and recipient and leaves the enabled check, logging and sending
        // to the full overload.
        SocialShare(shareType, socialNetwork, null, null, eventData);
    }
    public static void SocialShare(ShareType shareType, SocialNetwork socialNetwork, string senderId = null, string recipientId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.SocialShare: " + socialNetwork.ToString() + ", type: " + shareType.ToString() + ", senderId: " + senderId + ", recipient: " + recipientId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.SocialShare(shareType, socialNetwork, senderId, recipientId, eventData);
    }
    
    public static void StoreOpened(StoreType storeType, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.StoreOpened: " + storeType.ToString() + ". " + GetEventDataString(eventData));
        AnalyticsEvent.StoreOpened(storeType, eventData);
    }
    
    public static void StoreItemClick(StoreType storeType, string itemId, string itemName = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.StoreItemClick: " + itemId + ", name: " + itemName + ", store type: " + storeType.ToString() + ". " + GetEventDataString(eventData));
        AnalyticsEvent.StoreItemClick(storeType, itemId, itemName, eventData);
    }
    
    public static void IAPTransaction(string transactionContext, float price, string isoCurrencyCode, string itemId, string itemType = null, string level = null, string transactionId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.IAPTransaction: " + transactionContext + ", price: " + price + ", currency: " + isoCurrencyCode + ", itemId: " + itemId + ", itemType: " + itemType + ", level: " + level + ", transactionId: " + transactionId + ". " + GetEventDataString(eventData));
        // isoCurrencyCode is not part of the Unity call; it is used only for the Adjust revenue
        // below.
        AnalyticsEvent.IAPTransaction(transactionContext, price, itemId, itemType, level, transactionId, eventData);
        // Adjust receives the same price and transactionId after the Unity event. Revenue is
        // attached only when price is above zero and both currency and transactionId are non-null.
        // With the default null transactionId, the purchase is tracked as a plain Adjust event
        // without revenue.
        TrackAdjustEvent("ADJUST_IAP_EVENT_TOKEN", price, isoCurrencyCode, transactionId);
    }
    
    public static void ItemAcquired(AcquisitionType type, string transactionContext, float amount, string itemId, string itemType = null, string level = null, string transactionId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.ItemAcquired: " + transactionContext + ", type: " + type.ToString() + ", amount: " + amount + ", itemId: " + itemId + ", itemType: " + itemType + ", level: " + level + ", transactionId: " + transactionId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.ItemAcquired(type, transactionContext, amount, itemId, itemType, level, transactionId, eventData);
    }

    /// <summary>
    /// Takes the same arguments in the same order as ItemAcquired, including an AcquisitionType,
    /// but reports through AnalyticsEvent.ItemSpent.
    /// </summary>
    public static void ItemSpent(AcquisitionType type, string transactionContext, float amount, string itemId, string itemType = null, string level = null, string transactionId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.ItemSpent: " + transactionContext + ", type: " + type.ToString() + ", amount: " + amount + ", itemId: " + itemId + ", itemType: " + itemType + ", level: " + level + ", transactionId: " + transactionId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.ItemSpent(type, transactionContext, amount, itemId, itemType, level, transactionId, eventData);
    }
    
    /// <summary>
    /// Has no enabled test of its own; TrackEvent performs it. eventData has no default, so callers
    /// must pass a dictionary or null explicitly, and it is forwarded unchanged.
    /// </summary>
    public static void EquipCustomization(Dictionary<string, object> eventData) {
        TrackEvent("equip_customization", eventData);
    }
    
    public static void AdjustKickforce(int newValue, int oldValue, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        // new_value and old_value are each added only when absent. For example,
        // AdjustKickforce(12, 10) with eventData {"new_value": 5} sends new_value 5 and old_value
        // 10, stored as boxed ints.
        if (eventData == null) eventData = new Dictionary<string, object>();
        if (!eventData.ContainsKey("new_value")) eventData.Add("new_value", newValue);
        if (!eventData.ContainsKey("old_value")) eventData.Add("old_value", oldValue);
        TrackEvent("adjust_kick_force", eventData);
    }
    
    /// <summary>
    /// The five ad methods from here on share one shape: rewarded, the network enum and an optional
    /// placementId are forwarded unchanged. The enum is turned into text only for the verbose log.
    /// </summary>
    public static void AdOffer(bool rewarded, AdvertisingNetwork advertisingNetwork, string placementId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.AdOffer: " + advertisingNetwork.ToString() + ", rewarded: " + rewarded + ", placementId: " + placementId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.AdOffer(rewarded, advertisingNetwork, placementId, eventData);
    }
    
    public static void AdStart(bool rewarded, AdvertisingNetwork advertisingNetwork, string placementId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.AdStart: " + advertisingNetwork.ToString() + ", rewarded: " + rewarded + ", placementId: " + placementId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.AdStart(rewarded, advertisingNetwork, placementId, eventData);
    }
    
    public static void AdComplete(bool rewarded, AdvertisingNetwork advertisingNetwork, string placementId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.AdComplete: " + advertisingNetwork.ToString() + ", rewarded: " + rewarded + ", placementId: " + placementId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.AdComplete(rewarded, advertisingNetwork, placementId, eventData);
    }
    
    public static void AdSkip(bool rewarded, AdvertisingNetwork advertisingNetwork, string placementId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.AdSkip: " + advertisingNetwork.ToString() + ", rewarded: " + rewarded + ", placementId: " + placementId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.AdSkip(rewarded, advertisingNetwork, placementId, eventData);
    }
    
    public static void PostAdAction(bool rewarded, AdvertisingNetwork advertisingNetwork, string placementId = null, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.PostAdAction: " + advertisingNetwork.ToString() + ", rewarded: " + rewarded + ", placementId: " + placementId + ". " + GetEventDataString(eventData));
        AnalyticsEvent.PostAdAction(rewarded, advertisingNetwork, placementId, eventData);
    }
    
    public static void EventStageIncreased(string eventId, int newStage, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        // These keys are camelCase (eventId, newStage), while the other custom events use
        // snake_case. Anything querying them must match these exact spellings. Caller-supplied
        // values for either key take precedence.
        if (eventData == null) eventData = new Dictionary<string, object>();
        if (!eventData.ContainsKey("eventId")) eventData.Add("eventId", eventId);
        if (!eventData.ContainsKey("newStage")) eventData.Add("newStage", newStage);
        TrackEvent("event_stage_increased", eventData);
    }
    
    /// <summary>
    /// Common exit for the custom events. name becomes the Unity custom event name and eventData
    /// its parameters, both passed unchanged.
    /// </summary>
    public static void TrackEvent(string name, Dictionary<string, object> eventData = null) {
        if (!enabled) return;
        
        if (Defines.verboseAnalyticEvents) Debug.Log("<color=red>AnalyticsEvent</color>.CustomEvent: " + name + ". " + GetEventDataString(eventData));
        AnalyticsEvent.Custom(name, eventData);
    }
    
    public static void TrackAdjustEvent(string token) {
        // A revenue of -1 fails the positive check in the full overload, so this sends a bare
        // event carrying only the token.
        TrackAdjustEvent(token, -1, null, null);
    }
    public static void TrackAdjustEvent(string token, float revenue, string currency, string transactionId) {
        if (!enabled) return;
        
        AdjustEvent adjustEvent = new AdjustEvent(token);
        // Revenue and transaction id are attached together or not at all. A price of 0 or a
        // missing currency or id falls through to a plain event.
        if (revenue > 0 && currency != null && transactionId != null) {
            adjustEvent.setRevenue(revenue, currency);
            adjustEvent.setTransactionId(transactionId);
        }
        // The event is sent whether or not revenue was attached.
        Adjust.trackEvent(adjustEvent);
    }
    
    /// <summary>
    /// Flattens eventData for logging. {"a": 1, "b": true} gives "EventData: a: 1, b: True, " with
    /// a trailing separator; an empty dictionary gives just "EventData: "; null gives an empty
    /// string. Entries appear in the dictionary's enumeration order.
    /// </summary>
    private static string GetEventDataString(IDictionary<string, object> data) {
        if (data == null) return string.Empty;
        
        var dataString = "EventData: ";
        
        foreach (KeyValuePair<string, object> entry in data) {
            // Each += builds a new string per entry. This runs only inside the verbose-log
            // branches, the only places this method is called.
            dataString += entry.Key + ": " + entry.Value + ", ";
        }
        
        return dataString;
    }
}
