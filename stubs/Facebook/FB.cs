// Stand-in for the Facebook SDK (Facebook.Unity.FB): initialises at once, keeps every app event in memory and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Every app event logged, in order: name, valueToSum and a copy of the parameters.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> LoggedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();
        public static readonly List<float?> LoggedValues = new List<float?>();

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("[FB] Init");
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("[FB] ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var copy = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
            LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(logEvent, copy));
            LoggedValues.Add(valueToSum);
            Debug.Log("[FB] LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + " (" + copy.Count + " parameters)");
        }
    }
}
