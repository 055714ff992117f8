using UnityEngine;

namespace Fenlano
{
    /// <summary>
    /// Formatting and small conversions shared by the states and windows.
    /// </summary>
    public static class GameCommon
    {
        private const string defaultPlayerNamePrefix = "Player";
        /// <summary>
        /// Upgrade levels run 0..14 (the 14-step scale of Requirements); each part has 5 visual
        /// levels, so every 3 upgrade levels show the next part.
        /// </summary>
        private const int upgradeLevelsPerVisualLevel = 3;
        private const int maxVisualLevel = 5;

        /// <summary>
        /// Trims the name; an empty or missing name becomes "Player" and four random digits.
        /// </summary>
        public static string CheckPlayerName(string playerName)
        {
            string name = playerName == null ? string.Empty : playerName.Trim();
            if (name == string.Empty)
            {
                name = defaultPlayerNamePrefix + Random.Range(1000, 10000);
            }
            return name;
        }

        /// <summary>
        /// Race time in milliseconds as m:ss.hh, e.g. 83456 gives "1:23.45". compact drops the
        /// minutes while they are 0 ("9.87"). A size under 100 percent wraps the hundredths in a
        /// rich-text size tag.
        /// </summary>
        public static string FormatGameTime(int timeInMilliseconds, bool compact, int hundredthsSizePercent = 100)
        {
            int minutes = timeInMilliseconds / 60000;
            int seconds = (timeInMilliseconds / 1000) % 60;
            int hundredths = (timeInMilliseconds % 1000) / 10;

            string main = compact && minutes == 0 ? seconds.ToString() : string.Format("{0}:{1:00}", minutes, seconds);
            string fraction = string.Format(".{0:00}", hundredths);
            if (hundredthsSizePercent != 100)
            {
                fraction = string.Format("<size={0}%>{1}</size>", hundredthsSizePercent, fraction);
            }
            return main + fraction;
        }

        /// <summary>
        /// The size of the difference between two race times; callers show the sign themselves.
        /// </summary>
        public static int GetGameTimeDifference(int referenceTime, int time)
        {
            return Mathf.Abs(time - referenceTime);
        }

        /// <summary>
        /// Seconds as m:ss, or h:mm:ss with showHours; showHundredths adds ".hh". Negative times
        /// show as 0.
        /// </summary>
        public static string FormatTime(float timeInSeconds, bool showHundredths, bool showHours)
        {
            int totalHundredths = Mathf.FloorToInt(Mathf.Max(0f, timeInSeconds) * 100f);
            int totalSeconds = totalHundredths / 100;

            string result = showHours
                ? string.Format("{0}:{1:00}:{2:00}", totalSeconds / 3600, (totalSeconds / 60) % 60, totalSeconds % 60)
                : string.Format("{0}:{1:00}", totalSeconds / 60, totalSeconds % 60);
            if (showHundredths)
            {
                result += string.Format(".{0:00}", totalHundredths % 100);
            }
            return result;
        }

        public static int GetVisualWheelLevel(int topSpeedLevel)
        {
            return GetVisualLevel(topSpeedLevel);
        }

        public static int GetVisualBodyLevel(int handlingLevel)
        {
            return GetVisualLevel(handlingLevel);
        }

        public static int GetVisualCoreLevel(int energyLevel)
        {
            return GetVisualLevel(energyLevel);
        }

        private static int GetVisualLevel(int upgradeLevel)
        {
            return Mathf.Clamp(upgradeLevel / upgradeLevelsPerVisualLevel + 1, 1, maxVisualLevel);
        }

        /// <summary>
        /// The display name of a 1-based arena.
        /// </summary>
        public static string GetEnvironmentFullName(int arenaNumber)
        {
            return string.Format("Arena {0}", arenaNumber);
        }
    }
}
