// Engine stand-in: UnityEngine.Analytics.Experimental.AnalyticsEvent (Unity Analytics standard events), written from its callers in src.
using System.Collections.Generic;
using System.Text;
using UnityEngine.Analytics;

namespace UnityEngine.Analytics.Experimental
{
    /// <summary>One analytics event as it would have been sent: its name and parameters.</summary>
    public sealed class RecordedAnalyticsEvent
    {
        public RecordedAnalyticsEvent(string name, Dictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; private set; }

        public Dictionary<string, object> Parameters { get; private set; }

        public override string ToString()
        {
            var builder = new StringBuilder(Name).Append(" {");
            bool first = true;
            foreach (KeyValuePair<string, object> parameter in Parameters)
            {
                builder.Append(first ? " " : ", ").Append(parameter.Key).Append(": ").Append(parameter.Value);
                first = false;
            }
            return builder.Append(" }").ToString();
        }
    }

    /// <summary>
    /// Unity Analytics standard events. The stand-in sends nothing: each event is recorded in
    /// <see cref="RecordedEvents"/> with its standard parameters (the caller's eventData plus the
    /// event's own keys, which win) and printed with Debug.Log. Optional parameters passed as null
    /// are left out.
    /// </summary>
    public static class AnalyticsEvent
    {
        private static readonly List<RecordedAnalyticsEvent> recordedEvents = new List<RecordedAnalyticsEvent>();

        /// <summary>Every event recorded so far, oldest first (a test may clear it).</summary>
        public static List<RecordedAnalyticsEvent> RecordedEvents
        {
            get { return recordedEvents; }
        }

        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null)
        {
            return Send("screen_visit", eventData, "screen_name", screenName);
        }

        public static AnalyticsResult CutsceneSkip(string name, IDictionary<string, object> eventData = null)
        {
            return Send("cutscene_skip", eventData, "scene_name", name);
        }

        public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null)
        {
            return Send("game_start", eventData);
        }

        public static AnalyticsResult LevelStart(string name, IDictionary<string, object> eventData = null)
        {
            return Send("level_start", eventData, "level_name", name);
        }

        public static AnalyticsResult LevelComplete(string name, IDictionary<string, object> eventData = null)
        {
            return Send("level_complete", eventData, "level_name", name);
        }

        public static AnalyticsResult LevelFail(string name, IDictionary<string, object> eventData = null)
        {
            return Send("level_fail", eventData, "level_name", name);
        }

        public static AnalyticsResult LevelQuit(string name, IDictionary<string, object> eventData = null)
        {
            return Send("level_quit", eventData, "level_name", name);
        }

        public static AnalyticsResult LevelSkip(string name, IDictionary<string, object> eventData = null)
        {
            return Send("level_skip", eventData, "level_name", name);
        }

        public static AnalyticsResult LevelUp(string name, IDictionary<string, object> eventData = null)
        {
            return Send("level_up", eventData, "new_level_name", name);
        }

        public static AnalyticsResult FirstInteraction(string actionId = null, IDictionary<string, object> eventData = null)
        {
            return Send("first_interaction", eventData, "action_id", actionId);
        }

        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            return Send("tutorial_start", eventData, "tutorial_id", tutorialId);
        }

        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            return Send("tutorial_step", eventData, "step_index", stepIndex, "tutorial_id", tutorialId);
        }

        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            return Send("tutorial_complete", eventData, "tutorial_id", tutorialId);
        }

        public static AnalyticsResult TutorialSkip(string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            return Send("tutorial_skip", eventData, "tutorial_id", tutorialId);
        }

        public static AnalyticsResult PushNotificationEnable(IDictionary<string, object> eventData = null)
        {
            return Send("push_notification_enable", eventData);
        }

        public static AnalyticsResult PushNotificationClick(string messageId, IDictionary<string, object> eventData = null)
        {
            return Send("push_notification_click", eventData, "message_id", messageId);
        }

        public static AnalyticsResult AchievementUnlocked(string achievementId, IDictionary<string, object> eventData = null)
        {
            return Send("achievement_unlocked", eventData, "achievement_id", achievementId);
        }

        public static AnalyticsResult AchievementStep(int stepIndex, string achievementId, IDictionary<string, object> eventData = null)
        {
            return Send("achievement_step", eventData, "step_index", stepIndex, "achievement_id", achievementId);
        }

        public static AnalyticsResult UserSignup(string authorizationNetwork, IDictionary<string, object> eventData = null)
        {
            return Send("user_signup", eventData, "authorization_network", authorizationNetwork);
        }

        public static AnalyticsResult SocialShare(ShareType shareType, SocialNetwork socialNetwork, string senderId = null, string recipientId = null, IDictionary<string, object> eventData = null)
        {
            return Send("social_share", eventData, "share_type", shareType.ToString(), "social_network", socialNetwork.ToString(), "sender_id", senderId, "recipient_id", recipientId);
        }

        public static AnalyticsResult StoreOpened(StoreType storeType, IDictionary<string, object> eventData = null)
        {
            return Send("store_opened", eventData, "type", storeType.ToString());
        }

        public static AnalyticsResult StoreItemClick(StoreType storeType, string itemId, string itemName = null, IDictionary<string, object> eventData = null)
        {
            return Send("store_item_click", eventData, "type", storeType.ToString(), "item_id", itemId, "item_name", itemName);
        }

        public static AnalyticsResult IAPTransaction(string transactionContext, float price, string itemId, string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
        {
            return Send("iap_transaction", eventData, "transaction_context", transactionContext, "price", price, "item_id", itemId, "item_type", itemType, "level", level, "transaction_id", transactionId);
        }

        public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId, string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
        {
            return Send("item_acquired", eventData, "currency_type", currencyType.ToString(), "transaction_context", transactionContext, "amount", amount, "item_id", itemId, "item_type", itemType, "level", level, "transaction_id", transactionId);
        }

        public static AnalyticsResult ItemSpent(AcquisitionType currencyType, string transactionContext, float amount, string itemId, string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
        {
            return Send("item_spent", eventData, "currency_type", currencyType.ToString(), "transaction_context", transactionContext, "amount", amount, "item_id", itemId, "item_type", itemType, "level", level, "transaction_id", transactionId);
        }

        public static AnalyticsResult AdOffer(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None, string placementId = null, IDictionary<string, object> eventData = null)
        {
            return Send("ad_offer", eventData, "rewarded", rewarded, "network", network.ToString(), "placement_id", placementId);
        }

        public static AnalyticsResult AdStart(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None, string placementId = null, IDictionary<string, object> eventData = null)
        {
            return Send("ad_start", eventData, "rewarded", rewarded, "network", network.ToString(), "placement_id", placementId);
        }

        public static AnalyticsResult AdComplete(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None, string placementId = null, IDictionary<string, object> eventData = null)
        {
            return Send("ad_complete", eventData, "rewarded", rewarded, "network", network.ToString(), "placement_id", placementId);
        }

        public static AnalyticsResult AdSkip(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None, string placementId = null, IDictionary<string, object> eventData = null)
        {
            return Send("ad_skip", eventData, "rewarded", rewarded, "network", network.ToString(), "placement_id", placementId);
        }

        public static AnalyticsResult PostAdAction(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None, string placementId = null, IDictionary<string, object> eventData = null)
        {
            return Send("post_ad_action", eventData, "rewarded", rewarded, "network", network.ToString(), "placement_id", placementId);
        }

        /// <summary>A custom event; an empty name is rejected as InvalidData and not recorded.</summary>
        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return AnalyticsResult.InvalidData;
            }
            return Send(eventName, eventData);
        }

        /// <param name="standardParameters">Pairs of key and value; null values are left out.</param>
        private static AnalyticsResult Send(string eventName, IDictionary<string, object> eventData, params object[] standardParameters)
        {
            var parameters = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            for (int index = 0; index + 1 < standardParameters.Length; index += 2)
            {
                if (standardParameters[index + 1] != null)
                {
                    parameters[(string)standardParameters[index]] = standardParameters[index + 1];
                }
            }

            var recorded = new RecordedAnalyticsEvent(eventName, parameters);
            recordedEvents.Add(recorded);
            Debug.Log("Analytics event: " + recorded);
            // This stub always returns Ok, unlike Unity, whose result can report that the event
            // was not sent, for example AnalyticsDisabled or NotInitialized.
            return AnalyticsResult.Ok;
        }
    }
}
