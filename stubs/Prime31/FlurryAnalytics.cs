// Stand-in for Prime31's Flurry Analytics plug-in (Prime31.FlurryAnalytics): keeps every event in memory and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        /// <summary>Every event logged, in order, with a copy of its parameters.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, string>>> LoggedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public static void startSession(string apiKey)
        {
            Debug.Log("[Flurry] startSession " + apiKey);
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters)
        {
            var copy = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
            LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, copy));
            var parts = new List<string>();
            foreach (var pair in copy)
                parts.Add(pair.Key + "=" + pair.Value);
            Debug.Log("[Flurry] " + eventName + " {" + string.Join(", ", parts) + "}");
        }
    }
}
