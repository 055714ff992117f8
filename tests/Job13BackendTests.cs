/*
 * Tests Backend against an in-process game server that UnityWebRequest is pointed at. A device is
 * simulated by resetting the engine to its own data folder and loading a new Backend from its
 * prefab. Each operation is started, then frames run until the loading indicator is hidden again,
 * and results are read from the Backend's response events. The tests cover inventory shared by
 * installs of one Game Center account, the install-ID conflict, race and PvP exchange, a stopped
 * server, and a request replaced by a newer one.
 */
using System;
using System.IO;
using Fenlano;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Fenlano.Tests
{
    public class Job13BackendTests : EngineTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own server, started
        /// in the constructor and stopped in Dispose.
        /// </summary>
        readonly GameServer.Server server = new GameServer.Server();
        /// <summary>
        /// Holds the indicator of the device created most recently; NewDevice replaces it, and Run
        /// watches it.
        /// </summary>
        GameObject indicator;

        public Job13BackendTests()
        {
            UnityWebRequest.ServerOverride = server.Start();
            // Every test starts signed out; tests that need an account sign in themselves.
            SignIn(null);
        }

        public override void Dispose()
        {
            // Stopping the server, clearing the override and signing out keep this test's state
            // out of later tests.
            server.Stop();
            UnityWebRequest.ServerOverride = null;
            SignIn(null);
            base.Dispose();
        }

        static void SignIn(string gameCenterId)
        {
            // A null id signs out, with no user name; any other id gets the name "Player " plus
            // the id.
            Social.SetSignedInForTest(gameCenterId, gameCenterId == null ? null : "Player " + gameCenterId);
            Social.localUser.Authenticate((bool ok) => { });
        }

        // A device: its own prefs folder and the Backend prefab as StateLoading.LoadBackend loads it.
        /// <summary>The "Prefabs/Backend" prefab, loaded as StateLoading.LoadBackend does.</summary>
        internal static Backend LoadBackend()
        {
            // The prefab must be registered under "Prefabs/Backend" before
            // ResourceHandler.LoadBackend runs, because that is where the load looks.
            var prefab = new GameObject("BackendPrefab");
            Resources.AddAsset("Prefabs/Backend", prefab);
            prefab.AddComponent<Backend>();
            return ResourceHandler.LoadBackend();
        }

        Backend NewDevice(string name)
        {
            string path = Path.Combine(dataPath, name);
            Directory.CreateDirectory(path);
            // Each device name gets its own data folder, so saved credentials are shared only by
            // devices with the same name. Recreating "rival" later therefore reopens the same
            // install.
            EngineLoop.Reset(path);
            Backend backend = LoadBackend();
            indicator = new GameObject("Loading");
            // The indicator starts hidden, so Run can tell that the operation showed it.
            indicator.SetActive(false);
            backend.SetLoadingIndicator(indicator);
            return backend;
        }

        // Starts an operation and runs frames until its finish hides the loading indicator.
        void Run(Action operation)
        {
            // The operation must show the indicator before returning, otherwise the assertion
            // fails; frames then run until the indicator is hidden again.
            operation();
            Assert.True(indicator.activeSelf);
            RunUntil(() => !indicator.activeSelf);
        }

        static BackendRace Race(int track, int time, byte tier = 1)
        {
            // The race data text is built from the time, which keeps each race in a test distinct.
            return new BackendRace { Track = track, TrackVersion = 2, SphereTier = tier, Time = time, RaceData = "record-" + time, RaceStatus = BackendRaceStatus.Finished };
        }

        [Fact]
        public void SignedInPlayer_SavesInventory_AndAnotherInstallOfTheSameAccountGetsIt()
        {
            SignIn("gc-7");
            Backend phone = NewDevice("phone");
            phone.SetPlayerName("Ann");
            Run(() => phone.SaveInventory("{\"coins\":42}"));

            string inventory = null;
            phone.OnGetInventoryResponse += d => inventory = d.inventory;
            Run(phone.GetInventory);
            Assert.Equal("{\"coins\":42}", inventory);

            // The login data carries both the server GUID and the signed-in Game Center id.
            BackendLoginData login = phone.DebugGetCredentials().GetBackendLoginData();
            string guid = login.GUID;
            Assert.False(string.IsNullOrEmpty(guid));
            Assert.Equal("gc-7", login.GameCenterId);
            // The server's user data is saved: a relaunch on the same device reads the same GUID.
            Assert.Equal(guid, new BackendCredentials().GetBackendLoginData().GUID);

            // A new install (empty prefs) signed in to the same account finds it through the Game Center id.
            Backend tablet = NewDevice("tablet");
            // The tablet's folder is empty, so the inventory can only come from the server, found
            // through the same account.
            string tabletInventory = null;
            tablet.OnGetInventoryResponse += d => tabletInventory = d.inventory;
            Run(tablet.GetInventory);
            Assert.Equal("{\"coins\":42}", tabletInventory);
            Assert.Equal(guid, tablet.DebugGetCredentials().GetBackendLoginData().GUID);
        }

        [Fact]
        public void InstallIdConflict_IsReported_UntilThisInstallTakesTheAccountOver()
        {
            SignIn("gc-9");
            // The phone saves first, so the account is tied to the phone's install.
            Backend phone = NewDevice("phone");
            Run(() => phone.SaveInventory("{\"coins\":1}"));
            Assert.False(phone.DebugGetCredentials().IsInventoryConflict());

            Backend tablet = NewDevice("tablet");
            BackendCredentials credentials = tablet.DebugGetCredentials();
            // The account belongs to the phone's install: the update is refused and the server's install ID kept apart.
            Run(() => tablet.UpdateInventory("{\"coins\":2}"));
            Assert.True(credentials.IsInventoryConflict());

            // Taking the account over with this install's ID clears the conflict and lets the next
            // update through.
            Run(tablet.UpdateInstallID);
            Assert.False(credentials.IsInventoryConflict());
            Run(() => tablet.UpdateInventory("{\"coins\":2}"));
            string inventory = null;
            tablet.OnGetInventoryResponse += d => inventory = d.inventory;
            Run(tablet.GetInventory);
            Assert.Equal("{\"coins\":2}", inventory);
            Assert.False(credentials.IsInventoryConflict());
        }

        [Fact]
        public void Races_FastestRace_AndPvpMatch()
        {
            // The rival is signed out and saves a 4000 ms race on track 3, which becomes the
            // fastest race there.
            Backend rival = NewDevice("rival");
            rival.SetPlayerName("Rival");
            Run(() => rival.SaveRace(Race(3, 4000)));

            Backend me = NewDevice("me");
            ResponseContentGetFastestRaceData fastest = null;
            me.OnGetFastestRaceResponse += d => fastest = d;
            Run(() => me.GetFastestRace(3, 2));
            Assert.Equal(4000, fastest.Race.Time);
            Assert.Equal("Rival", fastest.Race.UserName);

            // The opponent's race arrives half a second after the reply.
            ResponseContentGetPVPData pvp = null;
            me.OnGetPVPResponse += d => pvp = d;
            // Run returns when the indicator hides, but no PvP data has arrived yet, so the test
            // keeps running frames until the event fires.
            Run(() => me.GetPVP(3, 2, 1, 4900, 0.5f));
            Assert.Null(pvp);
            RunUntil(() => pvp != null);
            Assert.Equal(4000, pvp.Race.Time);
            Assert.True(pvp.PVPId > 0);

            // The 4500 ms race is saved under the match id, then the match is completed as won.
            Run(() => me.SaveRace(Race(3, 4500), pvp.PVPId, 1));
            Run(() => me.CompletePVP(pvp.PVPId, 1, BackendPVPResult.Won));

            // The race played in the match was stored: the rival, back on its device, now meets it.
            rival = NewDevice("rival");
            ResponseContentGetPVPChallengeData challenge = null;
            rival.OnGetPVPChallengeResponse += d => challenge = d;
            // The rival asks for a challenge on the same track and is given the 4500 ms race
            // played in the match.
            Run(() => rival.GetPVPChallenge(3, 2, 1, 4400, 0.5f));
            Assert.Equal(4500, challenge.Race.Time);

            ResponseContentGetRaceData race = null;
            rival.OnGetRaceResponse += d => race = d;
            Run(() => rival.GetRace(1));                          // the first race stored, the rival's
            Assert.Equal(4000, race.Race.Time);
        }

        [Fact]
        public void ServerDown_RequestEndsWithTheFinishCallback_AndHidesTheLoadingIndicator()
        {
            Backend me = NewDevice("me");
            // The server stops after the device is loaded, so the request fails. Run still
            // returns, which shows that the indicator was hidden anyway.
            server.Stop();
            int fastestCalls = 0;
            me.OnGetFastestRaceResponse += d => fastestCalls++;
            Run(() => me.GetFastestRace(3, 2));
            Assert.Equal(0, fastestCalls);
        }

        [Fact]
        public void NewOperationStopsTheRunningOne_NullRaceIsPassedOn_NullInventoryIsNot()
        {
            Backend me = NewDevice("me");
            int inventoryCalls = 0, raceCalls = 0, fastestCalls = 0;
            me.OnGetInventoryResponse += d => inventoryCalls++;
            me.OnGetRaceResponse += d => { raceCalls++; Assert.Null(d); };
            me.OnGetFastestRaceResponse += d => fastestCalls++;

            // Started without running frames, so it is still running when the next operation
            // begins.
            me.GetRace(77);
            Run(() => me.GetFastestRace(9, 2));
            // The stopped race request never answered. The fastest-race request for track 9
            // answered once, even though no race is stored there.
            Assert.Equal(new[] { 0, 1 }, new[] { raceCalls, fastestCalls });
            Run(() => me.GetRace(77));
            // Run on its own, the request for race 77 answers once, with null.
            Assert.Equal(1, raceCalls);
            Run(me.GetInventory);                                   // no inventory stored for this user
            EngineLoop.RunFrames(5);
            Assert.Equal(0, inventoryCalls);
        }
    }
}
