/*
 * Persists the onboarding state (the running event index, the stop flag and every action string
 * already sent) as JSON under one UserPrefs key. Unlike AnalyticsData, Save always writes, with no
 * dirty flag. Load overwrites fields in place only when the key exists, so without stored data the
 * defaults stay: index 0, not stopped and an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
    [System.Serializable]
    public class AnalyticsOnboardingData : IStorable
    {
        private const string StoredData_Key = "StoredAnalyticsOnboardingData";

        public int EventIndex;
        public bool StopOnboarding;
        public List<string> EventActionsAlreadySentList = new List<string>();

        public AnalyticsOnboardingData()
        {
        }

        private void logDebugMessage(string messageString)
        {
        }

        public void Save()
        {
            string s = JsonUtility.ToJson(this, true);
            logDebugMessage("Saving Analytics Onboarding data to PlayerPrefs" + "\n" + s);
            UserPrefs.SetString(StoredData_Key, s);

        }

        public void Load()
        {
            if (UserPrefs.HasKey(StoredData_Key))
            {
                string rawData = UserPrefs.GetString(StoredData_Key, string.Empty);
                logDebugMessage("Loading Analytics Onboarding Data from PlayerPrefs" + "\n" + rawData);
                JsonUtility.FromJsonOverwrite(rawData, this);
            }
        }
    }
}
