/*
 * Sends each onboarding step at most once as an "Onboarding" event to Unity Analytics and Flurry,
 * with an action string and a running index. LogAction turns an action type and an optional value,
 * usually a level number, into that string. LogOnboardingEventWithActionString then drops strings
 * already sent, records the new one, bumps the index and saves the state at once. Once the stop
 * flag is set, no further actions are logged; it is set by a direct StopOnboarding call, by
 * AnalyticsController on a version update, or by a level-info action for level 11 or above.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
    public class AnalyticsOnboarding : MonoBehaviour
    {
        private AnalyticsOnboardingData persistentData;

        private const int finishOnboardingLevel = 11;

        /// <summary>
        /// Loads the saved state on construction, so the list of sent actions and the stop flag
        /// carry over between app runs.
        /// </summary>
        public AnalyticsOnboarding()
        {
            persistentData = new AnalyticsOnboardingData();
            persistentData.Load();
        }

        /// <summary>
        /// Saved immediately so the stop persists even if nothing else is logged afterwards.
        /// </summary>
        public void StopOnboarding()
        {
            persistentData.StopOnboarding = true;
            persistentData.Save();
        }

        /// <summary>
        /// value defaults to -1, so a level action called without one produces strings such as
        /// "Level -1 Started".
        /// </summary>
        public void LogAction(OnboardingActionType actionType, int value = -1)
        {
            if (persistentData.StopOnboarding)
                return;

            switch (actionType)
            {
                // Level info for level 11 or higher ends onboarding instead of logging: value 10
                // sends "Level 10 Info", value 11 sends nothing and stops all later logging.
                case OnboardingActionType.LevelXInfo:
                    if (value >= finishOnboardingLevel)
                    {
                        StopOnboarding();
                    }
                    else
                    {
                        LogOnboardingEventWithActionString(string.Format("Level {0} Info", value));
                    }
                    break;
                case OnboardingActionType.LevelXSelectSphere:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Select Sphere", value));
                    break;
                case OnboardingActionType.LevelXLoaded:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Loaded", value));
                    break;
                case OnboardingActionType.LevelXStarted:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Started", value));
                    break;
                case OnboardingActionType.LevelXFinish:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Finish", value));
                    break;
                case OnboardingActionType.LevelXFinishScreen:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Finish Screen", value));
                    break;
                case OnboardingActionType.LevelXMap:
                    // Map and Play Again name each other as the similar action, so for a given
                    // level only whichever arrives first is sent.
                    LogOnboardingEventWithActionString(string.Format("Level {0} Map", value), string.Format("Level {0} Play Again", value));
                    break;
                case OnboardingActionType.LevelXPlayAgain:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Play Again", value), string.Format("Level {0} Map", value));
                    break;
                case OnboardingActionType.LevelXWatch:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Watch", value));
                    break;
                case OnboardingActionType.LevelXExit:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Exit", value));
                    break;
                case OnboardingActionType.LevelXQuitApp:
                    LogOnboardingEventWithActionString(string.Format("Level {0} Quit App", value));
                    break;
                case OnboardingActionType.AppLoaded:
                    LogOnboardingEventWithActionString("App Loaded");
                    break;
                case OnboardingActionType.AppStarted:
                    LogOnboardingEventWithActionString("App Started");
                    break;
                case OnboardingActionType.AutoHelp:
                    // AutoHelp appends the value directly, e.g. 3 gives "Help 3".
                    LogOnboardingEventWithActionString("Help " + value.ToString());
                    break;

                case OnboardingActionType.SphereUnlocked:
                    LogOnboardingEventWithActionString(string.Format("Sphere {0} Unlocked", value));
                    break;

                default:
                    // Unhandled action types send nothing and only report an error.
                    Debug.LogError("ANALYTICS ONBOARDING: " + actionType + " action not implemented");
                    break;
            }
        }

        // UNUSED
        private string MissionTypeToLevelType_UNUSED(MissionTypes missionType, int value, bool playForRecord)
        {
            string levelType = missionType.ToString();

            switch (missionType)
            {
                case MissionTypes.FinishLevel:
                case MissionTypes.CollectKey:
                    levelType = "Level " + value.ToString();
                    break;
                case MissionTypes.CollectCoins:
                    levelType = "Coins Mission";
                    break;
                case MissionTypes.CollectEnergy:
                    levelType = "Energy Mission";
                    break;
                case MissionTypes.NoMission:
                    if (playForRecord)
                    {
                        levelType = "Record Mission";
                    }
                    else
                    {
                        levelType = "Star Mission";
                    }
                    break;
            }

            return levelType;
        }

        /// <summary>
        /// Deduplicates by exact string against every action ever sent; an empty
        /// similarActionString skips the similar-action check.
        /// </summary>
        private void LogOnboardingEventWithActionString(string actionString, string similarActionString = "")
        {
            if (persistentData.EventActionsAlreadySentList.Contains(actionString))
            {
                logDebugMessage("Discarding already sent action: " + actionString);
                return;
            }

            // Ex: 'Level X Play Again' is sent to analytics when player comes back from exiting a level in 
            // the middle of play. In this case, we want to avoid also sending the 'Level X Map'.
            // So we only track if one of both action should be sent (the first one)
            if (similarActionString != string.Empty && persistentData.EventActionsAlreadySentList.Contains(similarActionString))
            {
                logDebugMessage("Discarding already sent similar action: " + actionString);
                return;
            }

            persistentData.EventActionsAlreadySentList.Add(actionString);
            // Incremented before sending, so the first sent action carries Index "1", and the
            // index counts only actions that were actually sent.
            persistentData.EventIndex++;

            Dictionary<string, object> eventParams = new Dictionary<string, object>();

            eventParams.Add("Action", actionString);
            eventParams.Add("Index", persistentData.EventIndex.ToString());

            AnalyticsController.logUnityAnalyticsEventWithNameAndParameters("Onboarding", eventParams);
            AnalyticsController.logFlurryAnalyticsEventWithNameAndParameters("Onboarding", eventParams);

            // Saved after every sent action so a restart cannot resend it.
            persistentData.Save();
        }

        private void logDebugMessage(string messageString)
        {
        }

        private int GetOnboardingEventCount(string actionString)
        {
            int count = 0;

            for (int i = 0; i < persistentData.EventActionsAlreadySentList.Count; i++)
            {
                if (persistentData.EventActionsAlreadySentList[i].StartsWith(actionString))
                {
                    count++;
                }
            }

            return count;
        }
    }
}
