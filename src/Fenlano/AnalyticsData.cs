/*
 * Holds the analytics counters, cached player progress, A/B segment and quit settings that
 * AnalyticsController reads and writes, persisted as pretty-printed JSON under one UserPrefs key.
 * Writes are gated by a dirty flag: callers call markForSaving after a change, and Save writes
 * only while the flag is set, then clears it. Load overwrites fields in place from the stored
 * JSON.
 */
using UnityEngine;

namespace Fenlano
{
    [System.Serializable]
    public class AnalyticsData : IStorable
    {
        private const string StoredData_Key = "StoredAnalyticsData";

        public int LastUnlockedLevel;
        public int totalStars;
        public int AppQuitCount;
        public int AppStartCount;
        public int WatchRecordCount;
        public GameSessionStatus SessionStatusOnQuit;

        public int ABtestSegmentValue;
        public ABTestSegments CurrentABTestSegment = ABTestSegments.ControlsNotSegmented;

        /// <summary>
        /// Default used until stored JSON or Remote Settings supply a value.
        /// </summary>
        public int BackgroundTimeForQuitGame = 3000;

        private bool someValueChanged;

        public AnalyticsData()
        {

        }

        #region

        private void logDebugMessage(string messageString)
        {
        }
        #endregion

        #region

        public void markForSaving()
        {
            this.someValueChanged = true;
        }

        public void Save()
        {
            if (!this.someValueChanged)
            {
                return;
            }

            this.someValueChanged = false;
            string s = JsonUtility.ToJson(this, true);
            logDebugMessage("Saving Analytics Data to PlayerPrefs" + "\n" + s);
            UserPrefs.SetString(StoredData_Key, s);

        }

        public void Load()
        {
            if (UserPrefs.HasKey(StoredData_Key))
            {
                string rawData = UserPrefs.GetString(StoredData_Key, string.Empty);
                logDebugMessage("Loading Analytics Data from PlayerPrefs" + "\n" + rawData);
                // JsonUtility leaves fields absent from the stored JSON at their current values,
                // and the private flag is not serialized, so it is cleared by hand.
                JsonUtility.FromJsonOverwrite(rawData, this);
                this.someValueChanged = false;
            }
        }
        #endregion
    }
}
