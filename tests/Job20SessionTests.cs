/*
 * Tests SessionManager, loaded each time from a prefab registered in Resources, through its static
 * status, pause and play-time members. The first test plays, backgrounds and resumes the app,
 * checks the two events and how the time is split, then quits and relaunches over the same
 * dataPath to read what was stored. Handlers added to the static events are removed in finally so
 * they cannot fire in later tests.
 */
using System.Collections.Generic;
using Fenlano;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job20SessionTests : EngineTest
    {
        // The SessionManager prefab as StateLoading.LoadGenerics finds it: one object with the script.
        internal static SessionManager LoadSessionManager()
        {
            // The path is registered before the component is added, and the loader then finds
            // SessionManager on that registered object.
            var prefab = new GameObject("SessionManagerPrefab");
            Resources.AddAsset("Prefabs/SessionManager", prefab);
            prefab.AddComponent<SessionManager>();
            return ResourceHandler.LoadSessionManager();
        }

        [Fact]
        public void PauseCommitsPlayTimeAndStatus_ResumeMeasuresBackground_NextLaunchReadsThem()
        {
            LoadSessionManager();
            var events = new List<string>();
            // Each handler logs its event together with the status it received, so one list
            // comparison checks both the order of the events and the statuses passed.
            SessionManager.ApplicationWillEnterBackground onBg = s => events.Add("bg:" + s);
            SessionManager.ApplicationResumed onResume = s => events.Add("resume:" + s);
            SessionManager.OnApplicationEnteredBackground += onBg;
            SessionManager.OnApplicationResumed += onResume;
            try
            {
                Assert.Equal(GameSessionStatus.Loading, SessionManager.CurrentSessionStatus);
                SessionManager.SetSessionStatus(GameSessionStatus.InLevel);
                // The frame counts stand for seconds at 60 frames each: the 60 + 60 played frames
                // make the 2 s of play, and the 120 paused frames make the 2 s in the background.
                EngineLoop.RunFrames(60);                       // 1 s of play
                EngineLoop.PauseApplication(true);
                Assert.True(SessionManager.ApplicationIsPaused);
                EngineLoop.RunFrames(120);                      // 2 s in the background
                EngineLoop.PauseApplication(false);
                EngineLoop.RunFrames(60);                       // 1 s more of play

                Assert.Equal(new[] { "bg:InLevel", "resume:InLevel" }, events);
                Assert.Equal(2f, SessionManager.TimeSpentInBackground, 1);
                // Background time is not play time: 1 s + 1 s.
                Assert.Equal(2f, SessionManager.TotalPlayTime, 1);
            }
            finally
            {
                SessionManager.OnApplicationEnteredBackground -= onBg;
                SessionManager.OnApplicationResumed -= onResume;
            }

            // Quitting commits the last second; a new launch reads the stored play time and status.
            SessionManager.SetSessionStatus(GameSessionStatus.Map);
            // Quit followed by Reset over the same dataPath acts as a relaunch: the new
            // SessionManager reads the Map status stored at quit as its previous status and starts
            // again at Loading.
            EngineLoop.QuitApplication();
            EngineLoop.Reset(dataPath);
            LoadSessionManager();
            Assert.Equal(GameSessionStatus.Map, SessionManager.PreviousSessionStatus);
            Assert.Equal(GameSessionStatus.Loading, SessionManager.CurrentSessionStatus);
            Assert.Equal(2f, SessionManager.TotalPlayTime, 1);
        }

        [Theory]
        [InlineData(GameSessionStatus.IAP, GameSessionStatus.Map, GameSessionStatus.IAP)]
        [InlineData(GameSessionStatus.InLevel, GameSessionStatus.InLevel, GameSessionStatus.Map)]
        public void ResumeFromPurchaseOrAdSwapsBackToEarlierStatus(GameSessionStatus during, GameSessionStatus current, GameSessionStatus previous)
        {
            // The two cases show what resume does: a pause during IAP comes back as Map with IAP
            // as the previous status, while a pause during InLevel keeps InLevel with Map still
            // previous.
            LoadSessionManager();
            SessionManager.SetSessionStatus(GameSessionStatus.Map);
            SessionManager.SetSessionStatus(during);
            SessionManager.SetSessionStatus(during);            // same status twice keeps the previous one
            EngineLoop.PauseApplication(true);
            EngineLoop.PauseApplication(false);
            Assert.Equal(current, SessionManager.CurrentSessionStatus);
            Assert.Equal(previous, SessionManager.PreviousSessionStatus);
        }

        [Fact]
        public void FreshInstall_NoStampsAndReturnToPreviousWorksOnce()
        {
            LoadSessionManager();
            Assert.Equal(0f, SessionManager.TimeSinceQuit);
            Assert.Equal(0f, SessionManager.TimeSpentInBackground);
            // With nothing stored yet, both time stamps read 0 and the previous status is Unknown.
            Assert.Equal(GameSessionStatus.Unknown, SessionManager.PreviousSessionStatus);

            SessionManager.SetSessionStatus(GameSessionStatus.Map);
            SessionManager.SetSessionStatus(GameSessionStatus.LevelInfo);
            // The return moves back to Map and clears the previous status to Unknown, which is why
            // the second return leaves Map in place.
            SessionManager.ReturnToPreviousSessionStatus();
            Assert.Equal(GameSessionStatus.Map, SessionManager.CurrentSessionStatus);
            SessionManager.ReturnToPreviousSessionStatus();     // second return is refused
            Assert.Equal(GameSessionStatus.Map, SessionManager.CurrentSessionStatus);
            Assert.Equal(GameSessionStatus.Unknown, SessionManager.PreviousSessionStatus);
        }
    }
}
