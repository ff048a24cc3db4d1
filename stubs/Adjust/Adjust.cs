// Library stand-in: Adjust SDK (com.adjust.sdk: Adjust, AdjustEvent), written from its callers in src.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace com.adjust.sdk
{
    /// <summary>An event to track: its token and, for purchases, revenue and transaction id.</summary>
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public string eventToken { get; private set; }

        /// <summary>Revenue amount; null when no revenue was set.</summary>
        public double? revenue { get; private set; }

        public string currency { get; private set; }

        public string transactionId { get; private set; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        public void setTransactionId(string transactionId)
        {
            this.transactionId = transactionId;
        }

        public override string ToString()
        {
            string text = "token " + eventToken;
            if (revenue.HasValue)
            {
                text += ", revenue " + revenue.Value.ToString(CultureInfo.InvariantCulture) + " " + currency;
            }
            if (transactionId != null)
            {
                text += ", transaction " + transactionId;
            }
            return text;
        }
    }

    /// <summary>
    /// The Adjust stand-in: sends nothing; each tracked event is kept in <see cref="TrackedEvents"/>
    /// and printed with Debug.Log.
    /// </summary>
    public class Adjust
    {
        private static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        /// <summary>Every event tracked so far, oldest first (a test may clear it).</summary>
        public static List<AdjustEvent> TrackedEvents
        {
            get { return trackedEvents; }
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null)
            {
                Debug.LogWarning("Adjust: missing event to track");
                return;
            }
            trackedEvents.Add(adjustEvent);
            Debug.Log("Adjust event: " + adjustEvent);
        }
    }
}
