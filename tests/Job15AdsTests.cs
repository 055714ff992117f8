using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Fenlano.Tests
{
    public class Job15AdsTests : EngineTest
    {
        readonly List<ShowResult> heard = new List<ShowResult>();

        public Job15AdsTests()
        {
            ResetServices();
            Job20SessionTests.LoadSessionManager();
            AdController.Init();
            // AdController keeps its data in a static field: every test starts from a fresh install's values.
            FreshAdData();
        }

        public override void Dispose()
        {
            ResetServices();
            FreshAdData();
            base.Dispose();
        }

        static void ResetServices()
        {
            Advertisement.SetReadyForTest(false);
            Advertisement.SetResultForTest(ShowResult.Failed);
            Advertisement.ShownPlacements.Clear();
            RemoteSettings.ClearForTest();
        }

        static void FreshAdData()
        {
            typeof(AdController).GetField("persistentAdData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new AdStorableData());
        }

        static void Play(float seconds) { EngineLoop.RunFrames((int)(seconds * 60)); }

        [Fact]
        public void Interstitial_ShowsOnlyAfterItsPlayTimeInterval_AndAnswersTheCaller()
        {
            Advertisement.SetReadyForTest(true);
            Advertisement.SetResultForTest(ShowResult.Finished);

            // Level 8 is past onboarding: the finish-level interval (120 s) applies.
            Play(100);
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            AdController.ShowInterstitial(InterstitialAdPlacement.FinishLevel, heard.Add, 8);
            Assert.Equal(new[] { ShowResult.Failed }, heard);
            Assert.Empty(Advertisement.ShownPlacements);

            Play(21);
            Assert.True(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            AdController.ShowInterstitial(InterstitialAdPlacement.FinishLevel, heard.Add, 8);
            Assert.Equal(new[] { ShowResult.Failed, ShowResult.Finished }, heard);
            Assert.Equal(new[] { "interstitial_OnFinishLevel" }, Advertisement.ShownPlacements);
            Assert.Equal(GameSessionStatus.InterstitialAd, SessionManager.CurrentSessionStatus);

            // The interval counts again from this show.
            Play(119);
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            Play(2);
            Assert.True(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            // Onboarding levels wait the onboarding interval (300 s).
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 6));
        }

        [Fact]
        public void InterstitialGates_RemoteSettings_Readiness_AndDelays()
        {
            Play(130);
            // Respawn and change-screen placements are off by default; ads not ready block every one.
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            Advertisement.SetReadyForTest(true);
            Assert.True(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, 8));

            RemoteSettings.SetForTest("Interstitial_OnRespawn_IsEnabled", true);
            RemoteSettings.SetForTest("Interstitial_OnRespawn_ShowTimeInterval", 200);
            RemoteSettings.SetForTest("Interstitial_OnFinishedLevel_IsEnabled", false);
            RemoteSettings.SetForTest("Interstitial_OnboardingFinish_LastUnlockedLevel", 2);
            RemoteSettings.SetForTest("Interstitial_ShowTimeInterval_Onboarding", 60);
            RemoteSettings.ForceUpdate();
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, 8));   // 200 s not played yet
            Assert.True(AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, 2));    // onboarding: 60 s
            Play(71);
            Assert.True(AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, 8));

            // A purchase pushes the next interstitial back 600 s; a shorter delay never shortens it.
            AdController.AddInterstitialDelayForIAP();
            EngineLoop.PauseApplication(true);
            EngineLoop.PauseApplication(false);                  // the 120 s background delay ends earlier
            Play(590);
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, 8));
            Play(11);
            Assert.True(AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, 8));
            EngineLoop.PauseApplication(true);
            EngineLoop.PauseApplication(false);                  // now it adds 120 s
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, 8));
        }

        [Fact]
        public void Rewarded_GatedByPlacementAndInterval_PushesInterstitialsBack_AndAlwaysAnswersTheCaller()
        {
            Play(130);
            // Not ready: the caller hears Failed, nothing is shown.
            AdController.ShowRewarded(RewardedAdPlacement.LowEnergy, heard.Add);
            Assert.Equal(new[] { ShowResult.Failed }, heard);

            Advertisement.SetReadyForTest(true);
            Advertisement.SetResultForTest(ShowResult.Skipped);
            Assert.False(AdController.CanShowRewarded(RewardedAdPlacement.PVPExtraTry));   // off by default
            RemoteSettings.SetForTest("Rewarded_LowEnergy_ShowTimeInterval", 50);
            RemoteSettings.ForceUpdate();
            Assert.True(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            AdController.ShowRewarded(RewardedAdPlacement.LowEnergy, heard.Add);
            Assert.Equal(new[] { ShowResult.Failed, ShowResult.Skipped }, heard);
            Assert.Equal(new[] { "rewarded_LowEnergy" }, Advertisement.ShownPlacements);
            Assert.Equal(GameSessionStatus.RewardedAd, SessionManager.CurrentSessionStatus);

            // Within its own interval the placement is refused, and the caller of this show hears it.
            Assert.False(AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8));
            Play(40);
            AdController.ShowRewarded(RewardedAdPlacement.LowEnergy, heard.Add);
            Assert.Equal(new[] { ShowResult.Failed, ShowResult.Skipped, ShowResult.Failed }, heard);
            Assert.True(AdController.CanShowRewarded(RewardedAdPlacement.PVPTicket));
            Play(11);
            Assert.True(AdController.CanShowRewarded(RewardedAdPlacement.LowEnergy));
        }
    }

    // Scripts of earlier tests' launches (states, controllers) stay subscribed to the static app events;
    // a launch in a test starts without them, but with AdController's handlers, which its static
    // constructor subscribes once per process (and another test may have cleared).
}
