/*
 * Holds the string keys under which each component's state is stored in Unity PlayerPrefs:
 * inventory, PvP, challenge, playtest, analytics, onboarding analytics, session manager, ads,
 * sound and fastest race. Changing a value leaves data saved under the old key unread.
 */
namespace Fenlano
{
    public static class PlayerPrefsKeys
    {
        public const string STORED_USER_INVENTORY = "UserInventory";
        /// <summary>
        /// A second inventory key, separate from the UserInventory key.
        /// </summary>
        public const string STORED_USER_INVENTORY_OLD = "StoredUserInventory";
        public const string STORED_PVP_DATA = "StoredPVPData";
        public const string STORED_PVP_CHALLENGE_DATA = "StoredPVPChallengeData";
        public const string PLAYTEST_DATA = "PlaytestData";
        public const string STORED_ANALYTICS_DATA = "StoredAnalyticsData";
        public const string STORED_ANALYTICS_ONBOARDING_DATA = "StoredAnalyticsOnboardingData";
        public const string STORED_SESSIONMANAGER_DATA = "StoredSessionManagerData";
        public const string STORED_ADMANAGER_DATA = "StoredAdManagerData";
        /// <summary>
        /// The constant is named SOUNDCONTROLLER, but the key it holds is StoredSoundData.
        /// </summary>
        public const string STORED_SOUNDCONTROLLER_DATA = "StoredSoundData";
        public const string STORED_FASTESTRACE_DATA = "StoredFastestRaceData";
    }
}
