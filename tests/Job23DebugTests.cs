/*
 * Tests the playtest and debug tools. Helpers register in Resources the prefabs the scene's
 * loaders look up, build a level hierarchy in the scene, and feed clicks, mouse taps, touches and
 * IMGUI presses through the test engine, advancing frames so the components react. The tests start
 * DebugController and its states, then drive the respawner and playtest menu, DebugDisabler, the
 * DebugControls gesture, the ad and IAP overlays, the backend panel and a timed run with its saved
 * record. Static state such as DebugRespawner.cheatingUsed and UnityWebRequest.ServerOverride is
 * set or restored inside the tests that use it.
 */
using System.Collections.Generic;
using System.Reflection;
using Fenlano;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fenlano.Tests
{
    public class Job23DebugTests : EngineTest
    {
        /// <summary>
        /// 44100 samples on one channel at 44100 Hz make a one-second clip, created unstreamed.
        /// </summary>
        static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

        static T Prefab<T>(string path) where T : Component
        {
            // The object is named after the last path segment, so
            // "Prefabs/_Playtest/SelectorButton" gives "SelectorButton"; a path with no slash
            // gives -1 + 1 = 0 and keeps the whole path.
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            Resources.AddAsset(path, go);
            T c = go.AddComponent<T>();
            World.Fill(c, 3);
            return c;
        }

        // The prefabs the playtest scene's loaders instantiate, besides the game's own (World).
        static void RegisterPrefabs()
        {
            World.RegisterPrefabs();
            Prefab<SelectorButton>("Prefabs/_Playtest/SelectorButton").gameObject.AddComponent<Image>();
            Prefab<SelectorButtonLevel>("Prefabs/_Playtest/SelectorButtonLevel").gameObject.AddComponent<Image>();
            Prefab<PlayTestController>("Prefabs/_Playtest/PlayTestUI");
            Prefab<DebugRespawner>("Prefabs/_Debug/DebugRespawner");
            Resources.AddAsset("Prefabs/_Spheres/SphereShadowCaster", new GameObject("SphereShadowCaster"));
            // Both keys hold 1, so every velocity and acceleration maps to the same pitch and
            // volume.
            var flat = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
            // Each sphere model gets a sound holder plus 3 parts × 5 levels = 15 piece prefabs,
            // and each piece is registered under both the model folder and its " Ghost" folder, so
            // loading the normal sphere and the ghost finds the same object.
            foreach (FenlanoSphereModels m in System.Enum.GetValues(typeof(FenlanoSphereModels)))
            {
                Resources.AddAsset("Prefabs/_Sound/SphereSounds_" + m, new SphereSoundsHolder
                {
                    RollingLoop = Clip("roll" + m), EngineLoop = Clip("engine" + m),
                    VelocityToPitch = flat, VelocityToVolume = flat, AccelerationToAccelerationVolume = flat,
                });
                foreach (string part in new[] { "Tire", "Body", "Core" })
                    for (int level = 1; level <= 5; level++)
                    {
                        string name = m + "_" + part + "_" + level;
                        var go = new GameObject(name);
                        Resources.AddAsset("Prefabs/_Spheres/" + m + "/" + name, go);
                        Resources.AddAsset("Prefabs/_Spheres/" + m + " Ghost/" + name, go);
                        // Every piece gets one child, so loaders that look inside the piece find a
                        // transform there.
                        new GameObject("piece").transform.SetParent(go.transform, false);
                    }
            }
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            // Passing false keeps the child's local transform values rather than its world
            // position.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // An authored level in the scene: a start with its arrow and two spawnpoints.
        static GameObject BuildLevel()
        {
            var levelGo = new GameObject("LEVEL");
            levelGo.AddComponent<LevelController>();
            var start = Child(levelGo, "Start");
            var startObject = Child(start, "LevelObject");
            Child(startObject, "StartPlatform");
            // The sphere is expected at this arrow's position once the level starts, as the
            // assertions on (0, 1, 5) check.
            Child(startObject, "Arrow").transform.position = new Vector3(0, 1, 5);
            start.AddComponent<LevelStart>();
            for (int i = 1; i <= 2; i++)
            {
                var sp = Child(levelGo, "SP" + i);
                var spObject = Child(sp, "LevelObject");
                // Spawnpoint 1's arrow sits at (10, 1, 0) and spawnpoint 2's at (20, 1, 0), which
                // are the positions the respawn assertions look for.
                Child(spObject, "Arrow").transform.position = new Vector3(10 * i, 1, 0);
                var spawnpoint = spObject.AddComponent<Spawnpoint>();
                World.Fill(spawnpoint, 1);
                sp.AddComponent<LevelSpawnpoint>();
            }
            return levelGo;
        }

        static void Click(Transform selector, int child)
        {
            // Invoking onClick directly runs the button's listeners without any pointer input.
            selector.GetChild(child).GetComponent<SelectorButton>().button.onClick.Invoke();
        }

        // Job: the playtest scene starts from DebugController, loads every piece in order, runs
        // the level in the scene, and the playtest menu and debug respawner act on the run.
        [Fact]
        public void DebugControllerLoadsAndStartsLevel_PlaytestMenuAndRespawnerActOnRun()
        {
            RegisterPrefabs();
            BuildLevel();
            var dc = new GameObject("DebugController").AddComponent<DebugController>();
            // Twenty frames give the DebugController states time to reach StateDebugGame, which
            // currentState reports by full type name.
            EngineLoop.RunFrames(20);
            Assert.Equal(typeof(StateDebugGame).FullName, dc.currentState);

            var gameplay = (Gameplay)Gameplay.Instance;
            var sound = Object.FindObjectOfType<SoundController>();
            Assert.Equal(new Vector3(0, 1, 5), gameplay.physicalSphere.transform.position);
            Assert.Equal(1, dc.environment);

            // The respawner lists start + 2 spawnpoints + finish; spawnpoint buttons respawn there.
            var respawner = Object.FindObjectOfType<DebugRespawner>();
            Transform spawnButtons = respawner.spawnSelector.transform;
            Assert.Equal(4, spawnButtons.childCount);
            // The flag is static, so it is cleared here to show that the next click is what sets
            // it.
            DebugRespawner.cheatingUsed = false;
            // Index 2 of start, SP1, SP2, finish is SP2, hence (20, 1, 0); index 0 is the start at
            // (0, 1, 5).
            Click(spawnButtons, 2);
            Assert.Equal(new Vector3(20, 1, 0), gameplay.physicalSphere.transform.position);
            Assert.True(DebugRespawner.cheatingUsed);
            Click(spawnButtons, 0);
            Assert.Equal(new Vector3(0, 1, 5), gameplay.physicalSphere.transform.position);

            // Playtest menu: environment button 2 is environment 3; sound button mutes and unmutes.
            var ui = Object.FindObjectOfType<PlayTestController>();
            // Environment buttons count from 0 and environments from 1, so index 2 selects
            // environment 3.
            Click(ui.environmentSelector.transform, 2);
            Assert.Equal(3, dc.environment);
            Assert.Equal(1f, sound.SoundVolume);
            ui.OnSoundButton();
            Assert.Equal(0f, sound.SoundVolume);
            ui.OnSoundButton();
            Assert.Equal(1f, sound.SoundVolume);
            // Its spawn list holds the 2 spawnpoints + finish; button 1 respawns at spawnpoint 2.
            Assert.Equal(3, ui.spawnSelector.transform.childCount);
            // This list begins at SP1, so index 1 is SP2 and moves the sphere to (20, 1, 0).
            Click(ui.spawnSelector.transform, 1);
            Assert.Equal(new Vector3(20, 1, 0), gameplay.physicalSphere.transform.position);
            // Top-speed button 7 of 0..14 is the middle of the stat scale; handling button 14 its top.
            Click(ui.topSpeedSelector.transform, 7);
            Click(ui.handlingSelector.transform, 14);
            // The assertions pin only button 7 at the midpoint of the range and button 14 at the
            // maximum, to 3 decimal places.
            Assert.Equal((GameConfig.TOPSPEED_MIN + GameConfig.TOPSPEED_MAX) / 2, gameplay.physicalSphere.topSpeed, 3);
            Assert.Equal(GameConfig.HANDLING_MAX, gameplay.physicalSphere.handling, 3);

            // Model button 1 is model 2 (Hornet): the Fireball view is replaced by a Hornet one.
            var oldView = gameplay.GetComponentInChildren<VisualSphereView>();
            Click(ui.modelSelector.transform, 1);
            EngineLoop.RunFrame();
            Assert.Equal(FenlanoSphereModels.Hornet, dc.debugModel);
            Assert.True(oldView == null);
            // The new view's type must be the one FenlanoSphereDetails lists for Hornet.
            Assert.IsType(FenlanoSphereDetails.GetDetails(FenlanoSphereModels.Hornet).viewType, gameplay.GetComponentInChildren<VisualSphereView>());
        }

        static void Tap(Vector3 at)
        {
            // The button is held for one frame and released on the next, and the release is the
            // frame the disabler reacts to.
            Input.SetMousePosition(at);
            Input.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrame();
        }

        // Start applies isEnabled to the items, not the component's own enabled;
        // a release in the bottom-left fifth toggles them; shadows flip on each enabling only.
        [Fact]
        public void DebugDisabler_StartAppliesIsEnabled_CornerTapToggles_ShadowsFlipOnEnable()
        {
            var sun = new GameObject("Sun").AddComponent<Light>();
            // A directional light is present so the test can watch the shadow mode switch.
            sun.type = LightType.Directional;
            var hud = new GameObject("Hud");
            var disabler = new GameObject("DebugDisabler").AddComponent<DebugDisabler>();
            disabler.itemsToDisable = new[] { hud };
            disabler.isEnabled = false;
            // The first frame runs Start, which applies isEnabled = false: the HUD is deactivated
            // and shadows stay at None.
            EngineLoop.RunFrame();
            Assert.False(hud.activeSelf);
            Assert.Equal(LightShadows.None, sun.shadows);

            // Half the screen width lies outside the left fifth, so this tap changes nothing.
            Tap(new Vector3(Screen.width * 0.5f, 10));          // outside the corner
            Assert.False(hud.activeSelf);
            // The three corner taps enable, disable, then enable again; shadows go to Hard on the
            // first enabling, stay Hard when disabled, and go back to None on the second enabling.
            Tap(new Vector3(10, 10));
            Assert.True(disabler.isEnabled && hud.activeSelf);
            Assert.Equal(LightShadows.Hard, sun.shadows);
            Tap(new Vector3(10, 10));
            Assert.False(hud.activeSelf);
            Assert.Equal(LightShadows.Hard, sun.shadows);
            Tap(new Vector3(10, 10));
            Assert.True(hud.activeSelf);
            Assert.Equal(LightShadows.None, sun.shadows);
        }

        static void Press(string button)
        {
            // The press is queued, and the frame that follows lets OnGUI handle the matching
            // button.
            GUI.ClickForTest(button);
            EngineLoop.RunFrame();
        }

        static void FingerTap(Vector2 at)
        {
            // Began and Ended are sent on separate frames, and the touch list is then cleared so
            // no touch carries into the next tap.
            Input.SetTouches(new Touch(0, at, TouchPhase.Began));
            EngineLoop.RunFrame();
            Input.SetTouches(new Touch(0, at, TouchPhase.Ended));
            EngineLoop.RunFrame();
            Input.SetTouches();
        }

        // Seven taps in the top-middle zone open the menu (a tap elsewhere restarts the count),
        // the menu shows the respawner, and "Unlock Level" opens the next level with the previous
        // one given its two-star time.
        [Fact]
        public void DebugControls_SecretGestureOpensMenu_UnlockLevelButton()
        {
            var respawner = new GameObject("DebugRespawner").AddComponent<DebugRespawner>();
            respawner.spawnSelector = new GameObject("Spawns").AddComponent<Selector>();
            var controls = new GameObject("DebugControls").AddComponent<DebugControls>();
            controls.useSecretGestureForMenu = true;
            controls.debugRespawner = respawner;
            // The tap point is at mid-width and 95% of the height; screen y counts up from the
            // bottom, so this is near the top.
            var zone = new Vector2(Screen.width / 2f, Screen.height * 0.95f);
            for (int i = 0; i < 6; i++) FingerTap(zone);
            // The tap outside the zone resets the count, so the six earlier taps do not add to the
            // six that follow.
            FingerTap(new Vector2(10, 10));
            for (int i = 0; i < 6; i++) FingerTap(zone);
            Assert.False(controls.showingMenu);
            Assert.False(respawner.gameObject.activeSelf);
            // The seventh tap in a row opens the menu; the respawner becomes active one frame
            // later.
            FingerTap(zone);
            Assert.True(controls.showingMenu);
            EngineLoop.RunFrame();
            Assert.True(respawner.gameObject.activeSelf);

            World.RegisterPrefabs();
            // Booting the world gives the menu the economy it reads through controls.economy.
            World.Boot();                   // the loading hands the menu its economy, states and shared data
            Economy economy = controls.economy;
            Assert.Equal(1, economy.GetLastUnlockedLevelID());
            Press("Unlock Level 2");
            Assert.Equal(2, economy.GetLastUnlockedLevelID());
            // Unlocking level 2 gives level 1 the two-star time as its best time, together with 2
            // stars.
            Assert.Equal(economy.GetLevelSettings(1).GetTimeForStars(2), economy.GetUserLevelDetails(1).bestTime);
            Assert.Equal(2, economy.GetUserLevelDetails(1).stars);
            for (int id = 3; id <= 10; id++) Press("Unlock Level " + id);   // the shipped data defines ten levels
            Assert.Equal(10, economy.GetLastUnlockedLevelID());
            Assert.Equal(2, economy.GetUserLevelDetails(9).stars);
            // Level 11 has no settings, so the last unlocked level stays 10 and level 10 keeps 0
            // stars.
            Press("Unlock Level 11");       // past the last defined level: nothing happens
            Assert.Equal(10, economy.GetLastUnlockedLevelID());
            Assert.Equal(0, economy.GetUserLevelDetails(10).stars);
            // "-" closes the menu, and one more frame is run before the menu and respawner are
            // checked as hidden.
            Press("-");
            EngineLoop.RunFrame();
            Assert.False(controls.showingMenu || respawner.gameObject.activeSelf);
        }

        // The ads and IAP overlays: a corner button opens each menu, its buttons act, X closes it.
        [Fact]
        public void AdAndIapTestingMenus_OpenActAndClose()
        {
            new GameObject("AdTestingUI").AddComponent<AdTestingUI>();
            SessionManager.SetSessionStatus(GameSessionStatus.Map);
            // While the ads menu is closed this button is not drawn, so the press has no effect
            // and Map remains.
            Press("Set state IAP and Quit");          // closed: not drawn
            Assert.Equal(GameSessionStatus.Map, SessionManager.CurrentSessionStatus);
            Press("Ads");
            Press("Set state IAP and Quit");
            Assert.Equal(GameSessionStatus.IAP, SessionManager.CurrentSessionStatus);
            Press("X");
            // After X closes the menu this button is not drawn, so the status stays IAP.
            Press("Set state Rewarded and Quit");
            Assert.Equal(GameSessionStatus.IAP, SessionManager.CurrentSessionStatus);

            var iap = IAPWrapper.Instance;
            new GameObject("IAPTestingUI").AddComponent<IAPTestingUI>();
            var results = new List<IAPProductType>();
            IAPWrapper.IAPPurchaseProductHandler mine = (type, result) => results.Add(type);
            iap.IAPPurchaseProductEventHandler += mine;
            // The private delegate field behind the event is read by reflection to count its
            // subscribers.
            var handlers = typeof(IAPWrapper).GetField("IAPPurchaseProductEventHandler", BindingFlags.Instance | BindingFlags.NonPublic);
            Press("IAP");
            // Opening the IAP menu adds one handler to the test's own, which makes 2; X removes it
            // again, leaving 1.
            Assert.Equal(2, ((System.Delegate)handlers.GetValue(iap)).GetInvocationList().Length);
            Press("Purchase Undefined");
            Assert.Equal(new[] { IAPProductType.Undefined }, results);
            Press("X");
            Assert.Single(((System.Delegate)handlers.GetValue(iap)).GetInvocationList());
            iap.IAPPurchaseProductEventHandler -= mine;
        }

        // The backend test panel of the playtest scene against the local game server: custom
        // credentials reach the backend and come back through Update; Save/Get Inventory buttons
        // run the operations and log the server's answer.
        [Fact]
        public void BackendTestPanel_SetsCredentials_SavesAndGetsInventory()
        {
            var server = new GameServer.Server();
            // Start returns the value used to route UnityWebRequest to the local server, and
            // finally stops the server and clears the route even when an assertion fails.
            UnityEngine.Networking.UnityWebRequest.ServerOverride = server.Start();
            try
            {
                Prefab<Backend>("Prefabs/Backend");
                Backend backend = ResourceHandler.LoadBackend();
                var indicator = new GameObject("Loading");
                indicator.SetActive(false);
                // The indicator starts inactive and is active while a backend operation is in
                // progress, which is what the loops below wait on.
                backend.SetLoadingIndicator(indicator);
                var panel = new GameObject("BackendTest").AddComponent<BackendTest>();
                EngineLoop.RunFrame();
                panel.customPlayerName = "Tester";
                // An empty install id still ends with a non-empty InstallID once the panel reads
                // the credentials back.
                panel.customInstallID = string.Empty;
                Press("set custom credentials");
                EngineLoop.RunFrame();
                Assert.Equal("Tester", panel.PlayerName);
                Assert.False(string.IsNullOrEmpty(panel.InstallID));

                foreach (string button in new[] { "Save Inventory", "GetInventory" })
                {
                    Press(button);
                    Assert.True(indicator.activeSelf, button);
                    // Each operation must finish before the next press, so that the logged
                    // response comes from GetInventory.
                    RunUntil(() => !indicator.activeSelf);
                }
                Assert.Contains("ResponseContentGetInventoryData", BackendTest.operationResponse);
                Assert.Contains("this isthe inventory", BackendTest.operationResponse);
            }
            finally
            {
                server.Stop();
                UnityEngine.Networking.UnityWebRequest.ServerOverride = null;
            }
        }

        // Run rules of the playtest game: a finish before the first push is not a run; the first
        // push starts the run timer; the finish then stops it.
        [Fact]
        public void PlaytestRun_FirstPushStartsTimer_FinishEndsRunOnlyWhenStarted()
        {
            RegisterPrefabs();
            BuildLevel();
            new GameObject("DebugController").AddComponent<DebugController>();
            EngineLoop.RunFrames(20);
            var sphere = ((Gameplay)Gameplay.Instance).physicalSphere;
            var timer = Object.FindObjectOfType<PlayTestController>().runTimer;
            var finish = new GameObject("Finish").AddComponent<BoxCollider>();
            finish.gameObject.tag = "Finish";
            // OnTriggerEnter is private, so it is reached through reflection and called with a
            // collider tagged Finish.
            MethodInfo trigger = typeof(PhysicalSphere).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic);

            trigger.Invoke(sphere, new object[] { finish });
            // A finish before any push does not start the timer.
            Assert.False(timer.IsStarted());

            // The mouse is pressed, dragged 40 px to the right over 3 frames and released, which
            // pushes the sphere and starts the timer.
            Input.SetMousePosition(new Vector3(960, 540, 0));
            Input.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            Input.SetMousePosition(new Vector3(1000, 540, 0));
            EngineLoop.RunFrames(3);
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrames(30);
            Assert.True(timer.IsRunning());

            trigger.Invoke(sphere, new object[] { finish });
            Assert.False(timer.IsRunning());
            // From the push to the finish is 31 frames, and at 60 per second that is about 517 ms,
            // inside the 500–540 ms range.
            Assert.InRange(timer.GetTime(), 500f, 540f);       // ms, from the push (31 frames)
            // The save panel offers the run's record, given the run's time, to play or save.
            SaveRecordPanel panel = Object.FindObjectOfType<PlayTestController>().saveRecordPanel;
            Assert.True(panel.gameObject.activeSelf && panel.buttonPlay.interactable && panel.buttonSave.interactable);
            // The record holds the run time in seconds, which is the timer's milliseconds divided
            // by 1000.
            Assert.Equal(timer.GetTime() / 1000f, Object.FindObjectOfType<GameRecorder>().GetGameRecord().gameTimeInSeconds);
            bool replaying = false;
            Object.FindObjectOfType<GameRecordPlayer>().OnStartedPlaying += () => replaying = true;
            // Playing the record fires OnStartedPlaying within two frames.
            panel.OnButtonPlayGameRecord();                      // the run replays as a ghost of the debug sphere
            EngineLoop.RunFrames(2);
            Assert.True(replaying);

            // Save sends the run to the server as the debug sphere's race: its time, top speed and handling.
            var server = new GameServer.Server();
            UnityEngine.Networking.UnityWebRequest.ServerOverride = server.Start();
            try
            {
                Backend backend = Object.FindObjectOfType<Backend>();
                ResponseContentGetRaceData saved = null;
                backend.OnGetRaceResponse += d => saved = d;
                GameObject indicator = Object.FindObjectOfType<PlayTestController>().loadingIndicator;
                // The save runs first and GetRace(1) reads the race back, each one waited on until
                // the indicator turns off, so the response handler sees the saved race.
                foreach (System.Action operation in new System.Action[] { panel.OnButtonSaveGameRecord, () => backend.GetRace(1) })
                {
                    operation();
                    RunUntil(() => !indicator.activeSelf);
                }
                // The server stores the time as whole milliseconds, so it is compared with the
                // timer value rounded.
                Assert.Equal(Mathf.RoundToInt(timer.GetTime()), saved.Race.Time);
                Assert.Equal(new[] { sphere.topSpeed, sphere.handling }, new[] { saved.Race.SphereSpeed, saved.Race.SphereHandling });
            }
            finally
            {
                server.Stop();
                UnityEngine.Networking.UnityWebRequest.ServerOverride = null;
            }
        }
    }
}
