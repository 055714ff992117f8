// Stand-in for Unity Analytics (UnityEngine.Analytics): keeps every custom event in memory and logs it.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Every event sent, in order (the parameters are copied).</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var copy = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            SentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, copy));
            var parts = new List<string>();
            foreach (var pair in copy)
                parts.Add(pair.Key + "=" + pair.Value);
            Debug.Log("[Analytics] " + customEventName + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
