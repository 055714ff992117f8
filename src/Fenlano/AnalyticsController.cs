/*
 * Collects gameplay, session, ad and A/B test events and sends each one to both Unity Analytics
 * and Flurry, with a few ad events also sent to Facebook App Events. Init builds a single instance
 * on its own GameObject, loads the stored AnalyticsData, starts Flurry and the Facebook SDK, and
 * creates the onboarding logger. It then assigns the A/B segment and hooks the background and
 * remote-settings events. Each Log method builds a parameter dictionary, adds the cached last
 * unlocked level and total stars held in AnalyticsData, and passes it through
 * LogEventWithNameAndDictionary. Times are bucketed by FormatFloatForRangeWithIncrementFloored
 * before sending, and counters and quit state are written through AnalyticsData when the app
 * enters the background.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

namespace Fenlano
{
    public class AnalyticsController : MonoBehaviour
    {
        /// <summary>
        /// Loaded once in Init and shared by every log method; it supplies the Last Unlocked Level
        /// and Total Stars attached to most events and holds the counters those events increment.
        /// </summary>
        private AnalyticsData persistentData;

        /// <summary>
        /// Created in InitPlugins; LogABTestingSegmenter reaches it to stop onboarding, so it must
        /// exist before that call.
        /// </summary>
        public AnalyticsOnboarding AnalyticsOnboarding;

        /// <summary>
        /// Set by the first Init call and returned by every later call.
        /// </summary>
        private static AnalyticsController instance;

        private Vector3 lastGroundPosition;
        private Vector3 lastGroundHeading;

        /// <summary>
        /// Returns the single instance, building it on the first call only. Data is loaded before
        /// plugins and segmenting so stored counters and segment values are read first, and
        /// InitPlugins runs before LogABTestingSegmenter because the update branch of the latter
        /// calls AnalyticsOnboarding. Handlers are subscribed inside the null check, so repeated
        /// calls do not subscribe twice.
        /// </summary>
        public static AnalyticsController Init()
        {
            if (instance == null)
            {
                GameObject controllerObj = new GameObject("AnalyticsController");
                instance = controllerObj.AddComponent<AnalyticsController>();
                instance.persistentData = new AnalyticsData();
                instance.persistentData.Load();
                instance.InitPlugins();
                instance.LogABTestingSegmenter();
                // This handler logs the quit and writes AnalyticsData; most changes in this class
                // are only marked for saving and wait for it.
                SessionManager.OnApplicationEnteredBackground += instance.HandleApplicationWillEntereBackground;

                // Lets the quit background threshold be replaced whenever Remote Settings arrive.
                RemoteSettings.Updated += instance.RemoteSettingsUpdated;
            }

            return instance;
        }


        /// <summary>
        /// Flurry's session is started here, before the segmenter that runs next in Init can send a
        /// Flurry event; Facebook initialization finishes asynchronously through InitCallback.
        /// </summary>
        private void InitPlugins()
        {
            InitFlurry();
            InitFacebookAnalytics();
            AnalyticsOnboarding = new AnalyticsOnboarding();
        }

        #region Flurry

        private static string FlurryKey_DEBUG = "FLURRY_DEBUG_API_KEY";
        private static string FlurryKey_LIVE = "FLURRY_LIVE_API_KEY";

        private void InitFlurry()
        {
            string flurryKeyToBeUsed = FlurryKey_DEBUG;
            flurryKeyToBeUsed = FlurryKey_LIVE;

            Prime31.FlurryAnalytics.startSession(flurryKeyToBeUsed);
        }
        #endregion

        #region Facebook

        /// <summary>
        /// Initializes the Facebook SDK on first use, so the activation event is sent from the
        /// callback; if the SDK is already up, activation is reported immediately.
        /// </summary>
        private void InitFacebookAnalytics()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }
        }

        /// <summary>
        /// Runs when FB.Init completes; the activation event is sent only if initialization
        /// succeeded, otherwise only a debug message is issued.
        /// </summary>
        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
                logDebugMessage("Initialised Facebook SDK");
            }
            else
            {
                logDebugMessage("Failed to Initialize the Facebook SDK");
            }
        }

        /// <summary>
        /// Called by the Facebook SDK with whether the game is shown again; only the hidden case
        /// acts, and only by emitting a debug message.
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                logDebugMessage("Facebook send OnHide message!");
            }
            else
            {
            }
        }

        #endregion

        #region Log methods

        /// <summary>
        /// Single fan-out point for controller events: the same name and parameters go to Unity
        /// Analytics unchanged and then to Flurry as strings.
        /// </summary>
        private void LogEventWithNameAndDictionary(string name, IDictionary<string, object> eventParams)
        {
            logUnityAnalyticsEventWithNameAndParameters(name, eventParams);
            logFlurryAnalyticsEventWithNameAndParameters(name, eventParams);
        }

        /// <summary>
        /// Public and static so AnalyticsOnboarding can send its events through the same sinks
        /// without an instance.
        /// </summary>
        public static void logUnityAnalyticsEventWithNameAndParameters(string name, IDictionary<string, object> eventParams)
        {
            Analytics.CustomEvent(name, eventParams);
        }

        /// <summary>
        /// Flurry takes string values, so each parameter is converted with ToString; the int 12
        /// becomes "12" and an enum becomes its member name. A null value would throw here, after
        /// the Unity call in LogEventWithNameAndDictionary has already sent the event.
        /// </summary>
        public static void logFlurryAnalyticsEventWithNameAndParameters(string name, IDictionary<string, object> eventParams)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();

            foreach (KeyValuePair<string, object> pair in eventParams)
            {
                param.Add(pair.Key, pair.Value.ToString());
            }

            Prime31.FlurryAnalytics.logEvent(name, param);
        }

        #endregion

        #region Watch

        /// <summary>
        /// Pre-increments the stored watch counter, so the first watch sends CountTotal 1; the new
        /// count reaches UserPrefs only when a later save runs with the data marked for saving.
        /// </summary>
        public void LogWatchRecord(int currentLevel)
        {
            var eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("CountTotal", ++persistentData.WatchRecordCount);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Watch", eventParams);
        }
        #endregion

        #region Level

        /// <summary>
        /// Rows are {upper bound in seconds, bucket size in seconds}, searched top to bottom; the
        /// last row's bound is never needed because the formatter takes the final row as a
        /// catch-all.
        /// </summary>
        private int[,] TotalPlayTimeFormatter = new int[,]
            {
                {   60,      1 }, // 0-60 sec in tiles of 1 sec
                {  600,     30 }, // 1-10 min in tiles of 30 sec
                { 10800,   300 }, // 10-180 min = 3h in tiles of 5 min
                { 172800, 3600 }, // 3h - 48h in tiles of 1h
                {      0, 86400 }  // > 48h in tiles of 24h
            };

        /// <summary>
        /// Level-time buckets in the same row format: 83.5 s falls in the 300 row and is floored to
        /// a multiple of 5, giving "80"; 400 s reaches the last row and becomes "390".
        /// </summary>
        private int[,] LevelTimeFormatter = new int[,]
             {
                {   60,     1 }, // 0-60 sec in tiles of 1 sec
                {  300,     5 }, // 1-5 min in tiles of 5 sec
                {      0,  30 }  // >5 min in tiles of 30 sec
            };

        /// <summary>
        /// Sphere is sent 1-based, so slotIndex 0 is logged as 1; Stars comes from the caller here,
        /// while the finish events compute it.
        /// </summary>
        public void LogLevelStart(int currentLevel, FenlanoSphereData fenlanoData, MissionTypes missionType, int currentStarCount)
        {
            var eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Mission Type", GetMissionString(missionType));
            eventParams.Add("Sphere", fenlanoData.slotIndex + 1);
            eventParams.Add("Stars", currentStarCount);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Level Start", eventParams);
        }

        /// <summary>
        /// The millisecond time is converted to seconds before bucketing, e.g. 83500 ms becomes
        /// 83.5 s and is logged as "80".
        /// </summary>
        public void LogLevelRestart(int currentLevel, int currentTimeInMilliseconds, int currentCheckpoint, FenlanoSphereData fenlanoData, MissionTypes missionType)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Mission Type", GetMissionString(missionType));
            eventParams.Add("Sphere", fenlanoData.slotIndex + 1);
            eventParams.Add("Time", FormatFloatForRangeWithIncrementFloored((float)currentTimeInMilliseconds / 1000f, LevelTimeFormatter));
            eventParams.Add("Checkpoint", currentCheckpoint);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Level Restart", eventParams);
        }

        /// <summary>
        /// Stars is computed from the best time in userLevelDataAtRunStart, not from
        /// finishInfo.time; Time is finishInfo.time converted from milliseconds and bucketed.
        /// </summary>
        public void LogLevelFinish(int currentLevel, FenlanoSphereData fenlanoData, RunFinishInfo finishInfo)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Mission Type", GetMissionString(finishInfo.gameObjective.missionType));
            eventParams.Add("Sphere", fenlanoData.slotIndex + 1);
            eventParams.Add("Stars", finishInfo.levelDefinition.GetStarsCountForTime(finishInfo.userLevelDataAtRunStart.GetBestTime()));
            eventParams.Add("Time", FormatFloatForRangeWithIncrementFloored(finishInfo.time / 1000f, LevelTimeFormatter));
            eventParams.Add("Respawns", finishInfo.deathCount);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Level Finish", eventParams);
        }

        /// <summary>
        /// Same parameters as Level Finish without Respawns, sent under a different event name.
        /// </summary>
        public void LogLevelPlayAgain(int currentLevel, FenlanoSphereData fenlanoData, RunFinishInfo finishInfo)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Mission Type", GetMissionString(finishInfo.gameObjective.missionType));
            eventParams.Add("Sphere", fenlanoData.slotIndex + 1);
            eventParams.Add("Stars", finishInfo.levelDefinition.GetStarsCountForTime(finishInfo.userLevelDataAtRunStart.GetBestTime()));
            eventParams.Add("Time", FormatFloatForRangeWithIncrementFloored(finishInfo.time / 1000f, LevelTimeFormatter));
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Level Play Again", eventParams);
        }

        /// <summary>
        /// Level Quit and Level Exit send identical parameter sets and differ only in event name.
        /// </summary>
        public void LogLevelQuit(int currentLevel, FenlanoSphereData fenlanoData, MissionTypes missionType, int currentStarCount, int runTimeInMilliseconds, int runDeaths, int currentCheckpoint)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Mission Type", GetMissionString(missionType));
            eventParams.Add("Sphere", fenlanoData.slotIndex + 1);
            eventParams.Add("Stars", currentStarCount);
            eventParams.Add("Time", FormatFloatForRangeWithIncrementFloored(runTimeInMilliseconds / 1000f, LevelTimeFormatter));
            eventParams.Add("Respawns", runDeaths);
            eventParams.Add("Checkpoint", currentCheckpoint);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Level Quit", eventParams);
        }

        public void LogLevelExit(int currentLevel, FenlanoSphereData fenlanoData, MissionTypes missionType, int currentStarCount, int runTimeInMilliseconds, int runDeaths, int currentCheckpoint)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Mission Type", GetMissionString(missionType));
            eventParams.Add("Sphere", fenlanoData.slotIndex + 1);
            eventParams.Add("Stars", currentStarCount);
            eventParams.Add("Time", FormatFloatForRangeWithIncrementFloored(runTimeInMilliseconds / 1000f, LevelTimeFormatter));
            eventParams.Add("Respawns", runDeaths);
            eventParams.Add("Checkpoint", currentCheckpoint);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Level Exit", eventParams);
        }

        /// <summary>
        /// Respawns here is the count passed as checkpointDeaths, and Keys is added only to this
        /// event.
        /// </summary>
        public void LogCheckpoint(int currentLevel, FenlanoSphereData fenlanoData, MissionTypes missionType, int currentStarCount, int currentKeyCount, int runTimeInMilliseconds, int checkpointDeaths, int currentCheckpoint)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Mission Type", GetMissionString(missionType));
            eventParams.Add("Sphere", fenlanoData.slotIndex + 1);
            eventParams.Add("Stars", currentStarCount);
            eventParams.Add("Time", FormatFloatForRangeWithIncrementFloored(runTimeInMilliseconds / 1000f, LevelTimeFormatter));
            eventParams.Add("Respawns", checkpointDeaths);
            eventParams.Add("Checkpoint", currentCheckpoint);
            eventParams.Add("Keys", currentKeyCount);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Checkpoint", eventParams);
        }

        /// <summary>
        /// Type is "Button" when buttonWasUsed is true and "Auto" otherwise.
        /// </summary>
        public void LogRespawn(int currentLevel, int currentCheckpoint, bool buttonWasUsed)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Level", currentLevel);
            eventParams.Add("Checkpoint", currentCheckpoint);
            eventParams.Add("Type", buttonWasUsed ? "Button" : "Auto");
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("Respawn", eventParams);
        }
        
        /// <summary>
        /// Sends the enum member name, so renaming a MissionTypes member changes the value seen in
        /// analytics.
        /// </summary>
        private string GetMissionString(MissionTypes missionType)
        {
            return missionType.ToString();
        }

        #endregion

        /// <summary>
        /// Updates the cached progress attached to later events; it does not mark the data for
        /// saving, so the values are written when another method marks and saves it, such as the
        /// quit path.
        /// </summary>
        public void UpdateUserStats(int lastUnlockedLevel, int totalStars)
        {
            persistentData.LastUnlockedLevel = lastUnlockedLevel;
            persistentData.totalStars = totalStars;
        }

        #region Start / Quit App

        /// <summary>
        /// Fresh start, logged with Type "Fresh"; ResumedGame below logs "Background".
        /// </summary>
        public void StartedGame(int lastUnlockedLevel)
        {
            LogAppStart(lastUnlockedLevel, true);
        }

        public void ResumedGame(int lastUnlockedLevel)
        {
            LogAppStart(lastUnlockedLevel, false);
        }

        /// <summary>
        /// Runs once per Init. On a new install it draws a value from 0 to 99 (the int overload of
        /// Random.Range excludes the upper bound), stores it with the segment made by casting 20 to
        /// ABTestSegments, saves right away and logs both. On a version update it resets the
        /// segment, logs the previously stored draw and stops onboarding; on any other start
        /// nothing is logged.
        /// </summary>
        private void LogABTestingSegmenter()
        {
            if (UserPrefs.isNewInstall)
            {
                int abTestRandomValue = Random.Range(0, 100);
                int currentABTestSegment = 20;

                persistentData.ABtestSegmentValue = abTestRandomValue;
                persistentData.CurrentABTestSegment = (ABTestSegments)currentABTestSegment;
                // Save returns early unless the flag is set, so markForSaving must come first.
                persistentData.markForSaving();
                persistentData.Save();

                var eventParams = new Dictionary<string, object>();

                eventParams.Add("Value", abTestRandomValue);
                eventParams.Add("Segment Name", persistentData.CurrentABTestSegment);
                LogEventWithNameAndDictionary("ABTestSegmenter", eventParams);
            }
            else if (UserPrefs.isNewVersion)
            {
                // This change is only in memory here; it is written when the data is next marked
                // and saved.
                persistentData.CurrentABTestSegment = ABTestSegments.NoShortcuts_NotSegmented;

                var eventParams = new Dictionary<string, object>();

                eventParams.Add("Value", persistentData.ABtestSegmentValue);
                eventParams.Add("Segment Name", persistentData.CurrentABTestSegment);
                LogEventWithNameAndDictionary("ABTestSegmenter", eventParams);

                AnalyticsOnboarding.StopOnboarding();
            }
        }

        /// <summary>
        /// Reads straight from the persisted data, so it reflects LogABTestingSegmenter and
        /// Debug_SetCurrentABTestSegment as soon as they run.
        /// </summary>
        public ABTestSegments CurrentABTestSegment
        {
            get { return persistentData.CurrentABTestSegment; }
            private set { }
        }

        /// <summary>
        /// Forces a segment and derives the stored value from it: the member whose underlying value
        /// is 2 gets 80. Saved immediately.
        /// </summary>
        public void Debug_SetCurrentABTestSegment(ABTestSegments abSegment)
        {
            persistentData.CurrentABTestSegment = abSegment;
            persistentData.ABtestSegmentValue = (int)abSegment * 40;
            persistentData.markForSaving();
            persistentData.Save();
        }

        /// <summary>
        /// Count is pre-incremented, so the first logged start is 1. Quit Source is the status
        /// stored by the previous LogAppQuit, and both durations use the long buckets, e.g. 7200 s
        /// stays "7200" and 200000 s becomes "172800". It is only marked for saving here; the write
        /// happens on the next Save.
        /// </summary>
        private void LogAppStart(int lastUnlockedLevel, bool startedGame)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Count", ++persistentData.AppStartCount);
            eventParams.Add("Type", startedGame ? "Fresh" : "Background");
            eventParams.Add("Time Since Quit", FormatFloatForRangeWithIncrementFloored(SessionManager.TimeSinceQuit, TotalPlayTimeFormatter));
            eventParams.Add("Quit Source", persistentData.SessionStatusOnQuit);
            eventParams.Add("Quit Last Unlocked Level", lastUnlockedLevel);
            eventParams.Add("Total Play Time", FormatFloatForRangeWithIncrementFloored(SessionManager.TotalPlayTime, TotalPlayTimeFormatter));
            eventParams.Add("Quit Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("App Start", eventParams);

            persistentData.markForSaving();
        }

        private void LogAppQuit()
        {
            // The quit status and dirty flag are set before the early return, so the next App
            // Start can report the source even when no App Quit event is sent.
            persistentData.SessionStatusOnQuit = SessionManager.CurrentSessionStatus;
            persistentData.markForSaving();

            if (SessionManager.CurrentSessionStatus == GameSessionStatus.IAP ||
                SessionManager.CurrentSessionStatus == GameSessionStatus.RewardedAd ||
                //Passar por alto anuncios intersticiales porque puede haber app lovin y fyber con closures erraticos debido a badcode. no lo llamemos mas
                SessionManager.CurrentSessionStatus == GameSessionStatus.InterstitialAd)
                return;

            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            // AppQuitCount counts only quits that are logged, so it can trail the number of times
            // the app entered the background.
            eventParams.Add("Count", ++persistentData.AppQuitCount);
            // Passed as the enum value: Unity receives the enum and Flurry its name via ToString.
            eventParams.Add("Source", SessionManager.CurrentSessionStatus);
            eventParams.Add("Last Unlocked Level", persistentData.LastUnlockedLevel);
            eventParams.Add("Total Play Time", FormatFloatForRangeWithIncrementFloored(SessionManager.TotalPlayTime, TotalPlayTimeFormatter));
            eventParams.Add("Total Stars", persistentData.totalStars);

            LogEventWithNameAndDictionary("App Quit", eventParams);
        }

        #endregion

        #region Rewarded Ads

        /// <summary>
        /// Energy is filled only for the LowEnergy placement; other placements send the int -1
        /// while LowEnergy sends a formatted string, so the parameter's type differs by placement.
        /// </summary>
        public void LogRewardedAdOffer(int xpLevel, int lastUnlockedLevel, float energy, RewardedAdPlacement placement, RewardedAdUserAction userAction)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("XP Level", xpLevel);
            eventParams.Add("Last Unlocked Level", lastUnlockedLevel);
            if (placement == RewardedAdPlacement.LowEnergy)
            {
                eventParams.Add("Energy", FormatFloat2DecimalsUpTo3ThanInt(energy));
            }
            else
            {
                eventParams.Add("Energy", -1);
            }
            eventParams.Add("Placement", placement.ToString());
            eventParams.Add("User Action", userAction.ToString());

            LogEventWithNameAndDictionary("Rewarded Ad Offer", eventParams);
        }

        /// <summary>
        /// Same parameter rules as the offer event, with Result in place of User Action; only a
        /// Finished result is also sent to Facebook.
        /// </summary>
        public void LogRewardedAd(int xpLevel, int lastUnlockedLevel, float energy, RewardedAdPlacement placement, ShowResult showResult)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("XP Level", xpLevel);
            eventParams.Add("Last Unlocked Level", lastUnlockedLevel);
            if (placement == RewardedAdPlacement.LowEnergy)
            {
                eventParams.Add("Energy", FormatFloat2DecimalsUpTo3ThanInt(energy));
            }
            else
            {
                eventParams.Add("Energy", -1);
            }
            eventParams.Add("Placement", placement.ToString());
            eventParams.Add("Result", showResult.ToString());

            LogEventWithNameAndDictionary("Rewarded Ad", eventParams);

            // FACEBOOK LOGS

            if (showResult == ShowResult.Finished)
            {
                var logParams = new Dictionary<string, object>();
                logParams["fb_description"] = "Rewarded Ad Finished";
                // Facebook receives only the event name and a description, none of the parameters
                // sent to Unity and Flurry.
                FB.LogAppEvent("Rewarded Ad", parameters: logParams);
            }
        }

        /// <summary>
        /// Carries no XP or energy data; as with rewarded ads, Facebook hears only about Finished
        /// results.
        /// </summary>
        public void LogInterstitialAd(int lastUnlockedLevel, InterstitialAdPlacement placement, ShowResult showResult)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Last Unlocked Level", lastUnlockedLevel);
            eventParams.Add("Placement", placement.ToString());
            eventParams.Add("Result", showResult.ToString());

            LogEventWithNameAndDictionary("Interstitial Ad", eventParams);

            // FACEBOOK LOGS

            if (showResult == ShowResult.Finished)
            {
                var logParams = new Dictionary<string, object>();
                logParams["fb_description"] = "Interstitial Ad Finished";
                FB.LogAppEvent("Interstitial Ad", parameters: logParams);
            }
        }

        #endregion 

        #region IAP

        private string PurchaseResultToString(PurchaseResult purchaseResult)
        {
            string eventName = string.Empty;

            switch (purchaseResult)
            {
                case PurchaseResult.SuccessCoins:
                    eventName = "Purchase With Coin";
                    break;
                case PurchaseResult.SuccessDiamonds:
                    eventName = "Purchase With Diamond";
                    break;
                case PurchaseResult.QuitCoinsAvailable:
                    eventName = "Quit Coins Available";
                    break;
                case PurchaseResult.QuitCoinsUnavailable:
                    eventName = "Quit Coins Unavailable";
                    break;
                case PurchaseResult.QuitDiamondsAvailable:
                    eventName = "Quit Diamonds Available";
                    break;
                case PurchaseResult.QuitDiamondsUnavailable:
                    eventName = "Quit Diamonds Unavailable";
                    break;
                case PurchaseResult.FailDiamonds:
                    eventName =  "Open Diamonds Shop";
                    break;
                case PurchaseResult.SuccessRewardedAd:
                    eventName = "Purchase With Rewarded Ad";
                    break;
                case PurchaseResult.FailRewardedAd:
                    eventName = "Fail Rewarded Ad";
                    break;
                case PurchaseResult.FailTicket:
                    eventName = "Fail Ticket";
                    break;
                case PurchaseResult.SuccessTicket:
                    eventName = "Purchase With Ticket";
                    break;
            }

            return eventName;
        }

        #endregion

        #region Format methods

        private string FormatLevelAndSpawnpoint(int level, int spawnpoint)
        {
            string levelAndSpawnpoint = level.ToString() + "-" + (spawnpoint + 1).ToString();

            return levelAndSpawnpoint;
        }

        private string FormatTime(float timeInSeconds)
        {
            string formattedTimeText;

            if (timeInSeconds <= 5 * 60)
            {
                formattedTimeText = (Mathf.CeilToInt(timeInSeconds / 5) * 5).ToString();
            }
            else
            {
                formattedTimeText = (Mathf.CeilToInt(timeInSeconds / 30) * 30).ToString();
            }

            return formattedTimeText;
        }

        private string FormatTimeFirstMinuteInSeconds(float timeInSeconds)
        {
            string formattedTimeText;

            if (timeInSeconds <= 60)
            {
                formattedTimeText = Mathf.CeilToInt(timeInSeconds).ToString();
            }
            else if (timeInSeconds <= 5 * 60)
            {
                formattedTimeText = (Mathf.CeilToInt(timeInSeconds / 5) * 5).ToString();
            }
            else
            {
                formattedTimeText = (Mathf.CeilToInt(timeInSeconds / 30) * 30).ToString();
            }

            return formattedTimeText;
        }

        // UNUSED
        private string FormatFloatForRangeWithIncrementRounded_UNUSED(float value, int[,] rangesAndIncrements)
        {
            string formattedText = null;

            int rangeCount = rangesAndIncrements.GetLength(0);
            
            for (int i = 0; i < rangeCount; i++)
            {
                if (value <= rangesAndIncrements[i, 0] || i == rangeCount -1)
                {
                    int increment = rangesAndIncrements[i, 1];
                    formattedText = (Mathf.RoundToInt(value / increment) * increment).ToString();
                    break;
                }
            }

            return formattedText; 
        }

        /// <summary>
        /// Walks the rows in order and takes the first whose bound is at least value, or the last
        /// row, then floors value to a multiple of that row's increment. With
        /// TotalPlayTimeFormatter, 650 s fails 60 and 600, matches 10800, and floor(650/300)*300
        /// gives "600". Negative input lands in the first row; a table with no rows returns null.
        /// </summary>
        private string FormatFloatForRangeWithIncrementFloored(float value, int[,] rangesAndIncrements)
        {
            string formattedText = null;

            int rangeCount = rangesAndIncrements.GetLength(0);

            for (int i = 0; i < rangeCount; i++)
            {
                if (value <= rangesAndIncrements[i, 0] || i == rangeCount - 1)
                {
                    int increment = rangesAndIncrements[i, 1];
                    // Flooring makes each bucket label its lower edge: anything from 75 up to just
                    // under 80 seconds is sent as "75".
                    formattedText = (Mathf.FloorToInt(value / increment) * increment).ToString();
                    break;
                }
            }

            return formattedText;
        }

        /// <summary>
        /// Used for energy. Values below 3 keep two decimals via "F2" (2.5 gives "2.50", with the
        /// current culture's separator); larger values round up to a multiple of 5 up to 300 (3
        /// gives "5", 47 gives "50") and to a multiple of 30 beyond that (301 gives "330").
        /// </summary>
        private string FormatFloat2DecimalsUpTo3ThanInt(float timeInSeconds)
        {
            string formattedTimeText;

            if (timeInSeconds < 3f)
            {
                formattedTimeText = timeInSeconds.ToString("F2");
            }
            else if (timeInSeconds <= 5 * 60)
            {
                formattedTimeText = (Mathf.CeilToInt(timeInSeconds / 5) * 5).ToString();
            }
            else
            {
                formattedTimeText = (Mathf.CeilToInt(timeInSeconds / 30) * 30).ToString();
            }

            return formattedTimeText;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// LogAppQuit sets the quit status and marks the data dirty, so the Save after it actually
        /// writes; saving first would miss the new status, or be skipped if nothing else was
        /// marked.
        /// </summary>
        private void HandleApplicationWillEntereBackground(GameSessionStatus sessionStatus)
        {
			
            LogAppQuit();
            logDebugMessage(" Handling Session Manager will enter Background!");
			persistentData.Save();
        }
        #endregion

        #region Misc

        /// <summary>
        /// Remote Settings key whose int value replaces AnalyticsData.BackgroundTimeForQuitGame.
        /// </summary>
        private const string BackgroundTimeForQuitGameKey = "MinumumBackgroundTime_For_QuitGame";

        private void logDebugMessage(string messageString)
        {
        }

        /// <summary>
        /// Runs on every Remote Settings update; when the key is absent the stored value, 3000 by
        /// default, is kept. The new value is not marked for saving here.
        /// </summary>
        private void RemoteSettingsUpdated()
        {
            if (RemoteSettings.HasKey(BackgroundTimeForQuitGameKey))
            {
                persistentData.BackgroundTimeForQuitGame = RemoteSettings.GetInt(BackgroundTimeForQuitGameKey);
                logDebugMessage("updated remote settings!");
            }
            else
            {
                logDebugMessage("Remote settings missing key background time!");
            }
        }
        #endregion
    }
}
