// Stand-in for Unity Analytics (UnityEngine.Analytics): an analytics service that logs each event with its parameters.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData }

    public static class Analytics
    {
        /// <summary>
        /// Logs only and gives Ok for any non-empty name, while Unity Analytics sends the event and
        /// can give the other results.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            Debug.Log(string.Format("[UnityAnalytics] CustomEvent {0} {{{1}}}", customEventName,
                string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(d => d.Key + "=" + d.Value))));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Debug.Log(string.Format("[UnityAnalytics] Transaction {0} {1} {2} receipt={3} signature={4}", productId, amount, currency, receiptPurchaseData, signature));
            return AnalyticsResult.Ok;
        }
    }
}
