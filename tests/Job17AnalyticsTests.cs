/*
 * Drives the analytics controller through simulated launches and checks the events it sends.
 * Launch repeats the opening of a game start: prefs, session manager, AnalyticsController.Init and
 * the App Started onboarding step. Sent then picks the payloads of one event name out of the
 * captured Unity Analytics log. Events are cleared before each test and on Dispose.
 * EngineLoop.Reset with the same dataPath stands for a relaunch that keeps stored data, which lets
 * counts, segments and onboarding progress carry from one launch to the next.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Fenlano.Tests
{
    public class Job17AnalyticsTests : EngineTest
    {
        public Job17AnalyticsTests() { ClearEvents(); }

        /// <summary>
        /// Clears the captured events before base disposal, so nothing logged here is seen by the
        /// next test.
        /// </summary>
        public override void Dispose()
        {
            ClearEvents();
            StaleHandlers.Detach();
            base.Dispose();
        }

        /// <summary>
        /// All four capture lists are reached through their types rather than an instance, so they
        /// outlive a test unless emptied here.
        /// </summary>
        static void ClearEvents()
        {
            Analytics.SentEvents.Clear();
            Prime31.FlurryAnalytics.LoggedEvents.Clear();
            FB.LoggedEvents.Clear();
            FB.LoggedValues.Clear();
        }

        // The start of StateLoading: LoadGenerics then LoadAnalytics.
        static AnalyticsController Launch()
        {
            UserPrefs.Init();
            Job20SessionTests.LoadSessionManager();
            StaleHandlers.Detach();
            AnalyticsController analytics = AnalyticsController.Init();
            analytics.AnalyticsOnboarding.LogAction(OnboardingActionType.AppStarted, -1);
            return analytics;
        }

        /// <summary>
        /// Returns the payloads sent under one event name in send order, so a following Single()
        /// also checks that the event went out exactly once.
        /// </summary>
        static Dictionary<string, object>[] Sent(string name)
        {
            return Analytics.SentEvents.Where(e => e.Key == name).Select(e => e.Value).ToArray();
        }

        [Fact]
        public void NewInstall_GetsSegmentAndFunnelStart_StartAndQuitAreCounted_AcrossLaunches()
        {
            AnalyticsController analytics = Launch();
            Assert.Equal(ABTestSegments.NoShortcuts_NewUsers, analytics.CurrentABTestSegment);
            var segmenter = Sent("ABTestSegmenter").Single();
            // The segmenter's Value is only required to lie in 0..99, not to be a fixed number.
            Assert.InRange((int)segmenter["Value"], 0, 99);
            Assert.Equal("App Started", Sent("Onboarding").Single()["Action"]);
            // Every event also goes to Flurry with string values.
            Assert.Equal(Analytics.SentEvents.Select(e => e.Key), Prime31.FlurryAnalytics.LoggedEvents.Select(e => e.Key));
            // The last Flurry entry is the App Started onboarding step, and its Index arrives as
            // the string "1", not a number.
            Assert.Equal("1", Prime31.FlurryAnalytics.LoggedEvents.Last().Value["Index"]);

            // Level 5 and 12 stars; the 12 comes back later as the quit event's Total Stars.
            analytics.UpdateUserStats(5, 12);
            analytics.StartedGame(5);
            var start = Sent("App Start").Single();
            Assert.Equal(1, start["Count"]);
            Assert.Equal("Fresh", start["Type"]);
            SessionManager.SetSessionStatus(GameSessionStatus.Map);
            // At 60 frames per second this is 4500 frames, which the quit payload reports as the
            // bucket "60".
            EngineLoop.RunFrames(60 * 75);                           // 75 s of play
            EngineLoop.QuitApplication();
            var quit = Sent("App Quit").Single();
            Assert.Equal(1, quit["Count"]);
            Assert.Equal(GameSessionStatus.Map, quit["Source"]);
            Assert.Equal("60", quit["Total Play Time"]);              // 1-10 min in 30 s steps
            Assert.Equal(12, quit["Total Stars"]);

            // Next launch: same segment, no new segmenter event, no second "App Started" step.
            ClearEvents();
            // Same dataPath, so the stored launch count, segment and last quit source survive,
            // giving Count 2 and Quit Source Map below.
            EngineLoop.Reset(dataPath);
            analytics = Launch();
            Assert.Equal(ABTestSegments.NoShortcuts_NewUsers, analytics.CurrentABTestSegment);
            Assert.Empty(Sent("ABTestSegmenter"));
            Assert.Empty(Sent("Onboarding"));
            analytics.ResumedGame(5);
            start = Sent("App Start").Single();
            Assert.Equal(2, start["Count"]);
            Assert.Equal("Background", start["Type"]);
            Assert.Equal(GameSessionStatus.Map, start["Quit Source"]);
        }

        [Fact]
        public void NewVersion_LeavesTheSegmentTestAndStopsOnboarding_AdOrPurchaseBreaksAreNoQuit()
        {
            // The stored appVersion 0.9.0 makes Launch treat this as an upgrade, not a fresh
            // install. The segment becomes NotSegmented and is still announced once, and no App
            // Started step is sent.
            UserPrefs.Init();                                        // an install of an older version
            UserPrefs.SetString("appVersion", "0.9.0");
            AnalyticsController analytics = Launch();
            Assert.Equal(ABTestSegments.NoShortcuts_NotSegmented, analytics.CurrentABTestSegment);
            Assert.Equal(ABTestSegments.NoShortcuts_NotSegmented, Sent("ABTestSegmenter").Single()["Segment Name"]);
            Assert.Empty(Sent("Onboarding"));

            // Going to the background during a rewarded ad or an IAP sends no App Quit. The status
            // at the break is still kept, as the later Quit Source IAP shows.
            SessionManager.SetSessionStatus(GameSessionStatus.RewardedAd);
            EngineLoop.PauseApplication(true);
            Assert.Empty(Sent("App Quit"));
            EngineLoop.PauseApplication(false);
            SessionManager.SetSessionStatus(GameSessionStatus.IAP);
            EngineLoop.PauseApplication(true);
            Assert.Empty(Sent("App Quit"));
            EngineLoop.PauseApplication(false);
            analytics.ResumedGame(3);
            Assert.Equal(GameSessionStatus.IAP, Sent("App Start").Single()["Quit Source"]);
        }

        [Fact]
        public void OnboardingFunnel_EachStepOnce_MapOrPlayAgain_EndsAtLevel11_AndRemembersAcrossLaunches()
        {
            AnalyticsController analytics = Launch();
            AnalyticsOnboarding onboarding = analytics.AnalyticsOnboarding;
            // Logged twice but sent once.
            onboarding.LogAction(OnboardingActionType.LevelXInfo, 1);
            onboarding.LogAction(OnboardingActionType.LevelXInfo, 1);
            onboarding.LogAction(OnboardingActionType.LevelXPlayAgain, 1);
            onboarding.LogAction(OnboardingActionType.LevelXMap, 1);  // Play Again was first: Map is dropped
            onboarding.LogAction(OnboardingActionType.LevelXMap, 2);
            onboarding.LogAction(OnboardingActionType.SphereUnlocked, 2);

            EngineLoop.Reset(dataPath);
            // No ClearEvents here, so the expected list below spans both launches. The second
            // Level 1 Info is dropped because the first launch already sent it.
            onboarding = Launch().AnalyticsOnboarding;
            onboarding.LogAction(OnboardingActionType.LevelXInfo, 1);
            onboarding.LogAction(OnboardingActionType.LevelXInfo, 10);
            onboarding.LogAction(OnboardingActionType.LevelXInfo, 11);  // ends onboarding
            onboarding.LogAction(OnboardingActionType.LevelXInfo, 3);

            var steps = Sent("Onboarding");
            Assert.Equal(new object[] { "App Started", "Level 1 Info", "Level 1 Play Again", "Level 2 Map", "Sphere 2 Unlocked", "Level 10 Info" }, steps.Select(e => e["Action"]));
            // Indices keep counting across launches from 1 to 6 and are strings.
            Assert.Equal(new object[] { "1", "2", "3", "4", "5", "6" }, steps.Select(e => e["Index"]));

            EngineLoop.Reset(dataPath);
            // Level 11 ended the funnel in an earlier launch, so a new step is still dropped and
            // the count stays 6.
            Launch().AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXInfo, 4);
            Assert.Equal(6, Sent("Onboarding").Length);
        }
    }
}
