/*
 * Exercises the prototype ball scene and its settings screen by driving the engine loop frame by
 * frame. BuildScene creates the camera, ball and touch handler, plus the game objects when asked,
 * and leaves the game state at NoGame. The input tests set mouse or touch state, run frames, then
 * read what the ball recorded through AssertRecord; that read consumes the record, so each check
 * sees only input since the last one. Static event handlers and the editor flag are restored in
 * finally blocks because static state outlives each test's objects. The settings test builds a
 * prefab in code and checks presets, saving, reloading and defaults.
 */
using System.Collections.Generic;
using Fenlano;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fenlano.Tests
{
    /// <summary>
    /// Each test gets a fresh EngineTest engine, so objects created here never leak into the next
    /// test.
    /// </summary>
    public class Job24LegacyTests : EngineTest
    {
        // The prototype scene: orbit camera, "TheBall", the touch handler, and (for the game flow)
        // "BallGiro" and "_GAME_" with a "LEVEL" holding a "Level Start".
        static BallBehaviour BuildScene(bool withGame)
        {
            // The game state fields are static and survive between tests, so both are reset before
            // the scene exists.
            Game.gameState = GameState.NoGame;
            Game.gameStatePrevious = GameState.NoGame;
            var cam = new GameObject("Camera");
            cam.AddComponent<Camera>();
            cam.AddComponent<OrbitCamera>();
            var ballGo = new GameObject("TheBall");
            ballGo.AddComponent<Rigidbody>();
            ballGo.AddComponent<SphereCollider>();
            var ball = ballGo.AddComponent<BallBehaviour>();
            new GameObject("Input").AddComponent<BallTouchHandler>();
            if (withGame)
            {
                var giro = new GameObject("BallGiro").AddComponent<BallGiro>();
                // BallGiro gets a rotationParent child attached to its own transform, matching
                // what the game flow expects to find.
                giro.rotationParent = new GameObject("rotationParent");
                giro.rotationParent.transform.SetParent(giro.transform, false);
                var level = new GameObject("LEVEL");
                var start = new GameObject("Level Start");
                start.transform.SetParent(level.transform, false);
                // The level start sits at (5, 2, 3); the game-flow test expects the ball respawned
                // 0.5415 above that point.
                start.transform.position = new Vector3(5, 2, 3);
                new GameObject("_GAME_").AddComponent<Game>();
            }
            // A single frame runs so the scene is live before the caller starts feeding input.
            EngineLoop.RunFrame();
            return ball;
        }

        /// <summary>
        /// When touch is false only the flag is compared, which is why callers pass default for the
        /// position and state.
        /// </summary>
        static void AssertRecord(BallBehaviour ball, bool touch, Vector3 pos, UtilsOld.TouchState state)
        {
            ball.GetRecordData(out _, out _, out _, out _, out bool recTouch, out Vector3 recPos, out UtilsOld.TouchState recState);
            Assert.Equal(touch, recTouch);
            // With no touch recorded, the position and state carry no meaning and are skipped.
            if (!touch) return;
            Assert.Equal(pos, recPos);
            Assert.Equal(state, recState);
        }

        [Fact]
        public void GameSpawnsBall_MouseSwipeThroughTouchHandlerStartsGameAndPushesBall()
        {
            var ball = BuildScene(true);
            int firstMoves = 0, gameStarts = 0;
            BallBehaviour.BallEventHandler onFirst = () => firstMoves++;
            Game.GameEventHandler onStart = () => gameStarts++;
            // The counters hang on static events, so the finally block must detach them or they
            // would keep counting in later tests.
            BallBehaviour.BallFirstMoveEvent += onFirst;
            Game.GameStartEvent += onStart;
            try
            {
                // Game starts the placed level after 0.2 s, respawns the ball at its start and
                // resumes it after BallGiro's appear time.
                EngineLoop.RunFrames(30);
                Assert.Equal(GameState.ReadyToStart, Game.gameState);
                // Respawn height is the start's y plus 0.5415, giving 2.5415.
                Assert.Equal(new Vector3(5, 2 + 0.5415f, 3), ball.transform.position);
                Assert.True(ball.processTouch);
                Assert.False(ball.GetComponent<Rigidbody>().isKinematic);

                // b is 120 pixels above a at the same x, which makes an upward swipe.
                var a = new Vector3(900, 300, 0);
                var b = new Vector3(900, 420, 0);
                Input.SetMousePosition(a);
                Input.SetMouseButton(0, true);
                EngineLoop.RunFrame();
                // The first frame with the button held reads as touchBegin.
                Assert.Equal(UtilsOld.TouchState.touchBegin, UtilsOld.getTouchState(0));
                AssertRecord(ball, true, a, UtilsOld.TouchState.touchBegin);
                // The record was handed out by the previous read, so an immediate second read
                // reports no touch.
                AssertRecord(ball, false, default, default);       // handed out once
                Assert.Equal(GameState.Playing, Game.gameState);

                Input.SetMousePosition(b);
                EngineLoop.RunFrame();
                // Holding the button while the mouse moves reads as unknown, the between state
                // that the handler history also uses for moves.
                Assert.Equal(UtilsOld.TouchState.unknown, UtilsOld.getTouchState(0));
                // One more frame is needed before the push shows up in the rigidbody's velocity.
                EngineLoop.RunFrame();
                // An upward swipe pushes the airborne ball along its heading (the start's forward).
                Vector3 v = ball.GetComponent<Rigidbody>().velocity;
                // The start's forward is +z, so the velocity must be clearly positive in z with
                // almost no x.
                Assert.True(v.z > 0.1f && Mathf.Abs(v.x) < 0.01f, "velocity " + v);

                Input.SetMouseButton(0, false);
                EngineLoop.RunFrame();
                // The end sample keeps the last mouse position b, not the press point.
                AssertRecord(ball, true, b, UtilsOld.TouchState.touchEnd);

                // A second touch neither fires the first move nor restarts the game.
                Input.SetMouseButton(0, true);
                EngineLoop.RunFrame();
                Input.SetMouseButton(0, false);
                EngineLoop.RunFrame();
                // The second press and release leave both counters at one.
                Assert.Equal(1, firstMoves);
                Assert.Equal(1, gameStarts);
            }
            finally
            {
                BallBehaviour.BallFirstMoveEvent -= onFirst;
                Game.GameStartEvent -= onStart;
            }
        }

        [Fact]
        public void FingerTouches_ReachBall_SecondFingerEndsSwipe_StoppedBallIgnoresTouch()
        {
            var ball = BuildScene(false);
            // The handler is fetched so its touch history can be inspected after the swipe.
            var handler = Object.FindObjectOfType<BallTouchHandler>();

            // Until ResumeMovement the ball ignores touches.
            Input.SetTouches(new Touch(0, new Vector2(10, 10), TouchPhase.Began));
            EngineLoop.RunFrame();
            Input.SetTouches(new Touch(0, new Vector2(10, 10), TouchPhase.Ended));
            EngineLoop.RunFrame();
            // SetTouches with no arguments leaves no finger on the screen.
            Input.SetTouches();
            EngineLoop.RunFrame();
            // None of the three frames produced a record because the ball was not yet resumed.
            AssertRecord(ball, false, default, default);

            ball.ResumeMovement();
            var p0 = new Vector2(100, 100);
            var p1 = new Vector2(130, 180);
            Input.SetTouches(new Touch(0, p0, TouchPhase.Began));
            EngineLoop.RunFrame();
            AssertRecord(ball, true, p0, UtilsOld.TouchState.touchBegin);
            Input.SetTouches(new Touch(0, p1, TouchPhase.Moved));
            EngineLoop.RunFrame();
            Input.SetTouches(new Touch(0, p1, TouchPhase.Ended));
            EngineLoop.RunFrame();
            // The Ended touch is recorded at p1, where the finger lifted.
            AssertRecord(ball, true, p1, UtilsOld.TouchState.touchEnd);
            Input.SetTouches();
            EngineLoop.RunFrame();
            // The handler's history: begin, move, and an end sample at the last move's point.
            var h = handler.lastTouches;
            // The last three history entries must be begin, the move (unknown), then end.
            Assert.Equal(new[] { UtilsOld.TouchState.touchBegin, UtilsOld.TouchState.unknown, UtilsOld.TouchState.touchEnd },
                new[] { h[h.Count - 3].phase, h[h.Count - 2].phase, h[h.Count - 1].phase });
            Assert.Equal(p1, h[h.Count - 1].point);
            // The end sample carries both where the swipe finished, p1, and where it began, p0.
            Assert.Equal(p0, h[h.Count - 1].startPoint);
            Assert.False(handler.isScreenTouched);

            // A second finger ends the one-finger swipe at the last one-finger position.
            Input.SetTouches(new Touch(0, p0, TouchPhase.Began));
            EngineLoop.RunFrame();
            AssertRecord(ball, true, p0, UtilsOld.TouchState.touchBegin);
            Input.SetTouches(new Touch(0, p1, TouchPhase.Moved));
            EngineLoop.RunFrame();
            // Finger 1 starts at (500, 500) while finger 0 is still at p1; the end must be
            // reported at p1, not at the new finger.
            Input.SetTouches(new Touch(0, p1, TouchPhase.Moved), new Touch(1, new Vector2(500, 500), TouchPhase.Began));
            EngineLoop.RunFrame();
            AssertRecord(ball, true, p1, UtilsOld.TouchState.touchEnd);
        }

        [Fact]
        public void GestureSimulator_RightClickInEditorReplaysUpwardSwipeIntoBall()
        {
            var ball = BuildScene(false);
            ball.ResumeMovement();
            var simGo = new GameObject("GestureSimulator");
            var tex = simGo.AddComponent<GUITexture>();
            simGo.AddComponent<GestureSimulator>();
            // One frame lets GestureSimulator size its marker texture.
            EngineLoop.RunFrame();
            // Marker of 80 reference units on a 1080-pixel short side, centred.
            Assert.Equal(new Rect(-40, -40, 80, 80), tex.pixelInset);

            // Outside the editor a right click does nothing.
            Input.SetMouseButton(1, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(1, false);
            EngineLoop.RunFrame();
            AssertRecord(ball, false, default, default);

            // The editor flag is static, so the finally block turns it back off for later tests.
            Application.SetEditorForTest(true);
            try
            {
                Input.SetMouseButton(1, true);
                EngineLoop.RunFrame();
                Input.SetMouseButton(1, false);
                EngineLoop.RunFrame();
                // The replayed swipe runs at 0.7 of the screen width, starting at y 0.
                float x = Screen.width * 0.7f;
                AssertRecord(ball, true, new Vector3(x, 0, 0), UtilsOld.TouchState.touchBegin);
                EngineLoop.RunFrames(10);                    // ten replayed moves
                Assert.True(tex.enabled);
                // The marker follows the replay in viewport units: x 0.7 and y 900 pixels divided
                // by the screen height.
                Assert.Equal(new Vector3(0.7f, 900f / Screen.height, 0), simGo.transform.position);
                EngineLoop.RunFrame();
                // One frame after the ten moves the replay ends at (x, 900), a 900-pixel upward
                // swipe.
                AssertRecord(ball, true, new Vector3(x, 900, 0), UtilsOld.TouchState.touchEnd);
                EngineLoop.RunFrame();
                // The marker is hidden once the replay has finished.
                Assert.False(tex.enabled);
            }
            finally { Application.SetEditorForTest(false); }
        }

        // The settings screen as its prefab would be: SettingsController with its panel, a
        // SettingsHolder whose children are the six named LabeledSliderInputs, and a PropertySetter.
        static GameObject SettingsPrefab()
        {
            var root = new GameObject("Settings");
            // The root is registered under "Test/Settings" so the code under test can load it by
            // that path.
            Resources.AddAsset("Test/Settings", root);
            var ctrl = root.AddComponent<SettingsController>();
            ctrl.settingsPanel = new GameObject("Panel");
            ctrl.settingsPanel.transform.SetParent(root.transform, false);
            ctrl.propertySetter = root.AddComponent<PropertySetter>();
            ctrl.settingsHolder = ctrl.settingsPanel.AddComponent<SettingsHolder>();
            foreach (string name in new[] { "TopSpeed", "Acceleration", "Grip", "JumpPower", "Bounciness", "MagnetPower" })
            {
                var go = new GameObject(name);
                go.transform.SetParent(ctrl.settingsPanel.transform, false);
                var f = go.AddComponent<LabeledSliderInput>();
                f.sliderElement = go.AddComponent<Slider>();
                f.inputFieldElement = go.AddComponent<InputField>();
                f.labelElement = go.AddComponent<Text>();
                // Every control uses the range 0 to 100, which holds the edited values 42 and 7
                // used later.
                f.minValue = 0;
                f.maxValue = 100;
            }
            return root;
        }

        static float Field(GameObject settings, string name)
        {
            // Lookup depends on the panel being named "Panel" and each control's object carrying
            // its setting's name.
            return settings.transform.Find("Panel/" + name).GetComponent<LabeledSliderInput>().GetValue();
        }

        [Fact]
        public void SettingsScreen_FirstRunPresets_EditSaveApply_ReloadReadsStored_DefaultsNotStored()
        {
            World.RegisterPrefabs();
            IGameplay gameplay = ResourceHandler.LoadGameplay();
            // Gameplay runs in non-standalone mode; its sphere shows whether saved settings were
            // applied.
            gameplay.SetStandaloneMode(false);
            PhysicalSphere sphere = ((Gameplay)gameplay).physicalSphere;
            // A stray key proves that the first run wipes the stored prefs.
            UserPrefs.SetFloat("stray", 3);
            var prefab = SettingsPrefab();

            var settings = Object.Instantiate(prefab);
            EngineLoop.RunFrame();
            // First run clears stored prefs and takes PresetValues0 through reflection.
            Assert.False(UserPrefs.HasKey("stray"));
            // The -1 fallback tells a missing key apart from a stored value.
            Assert.Equal(35f, UserPrefs.GetFloat("topSpeed", -1));
            Assert.Equal(80f, UserPrefs.GetFloat("magnetPower", -1));
            Assert.Equal(new[] { 35f, 0.25f, 0.9f, 5f, 0.5f, 80f },
                System.Array.ConvertAll(new[] { "TopSpeed", "Acceleration", "Grip", "JumpPower", "Bounciness", "MagnetPower" }, n => Field(settings, n)));
            // The sphere takes acceleration as handling and grip as gripNormal, so 0.25 and 0.9
            // land there.
            Assert.Equal(new[] { 35f, 0.25f, 0.9f, 5f }, new[] { sphere.topSpeed, sphere.handling, sphere.gripNormal, sphere.jumpPower });

            // Editing a control and closing the panel saves it and applies it to the sphere.
            var ctrl = settings.GetComponent<SettingsController>();
            ctrl.ShowSettingsPanel();
            // Time stops while the panel is open and resumes to 1 once it is hidden.
            Assert.Equal(0f, Time.timeScale);
            settings.transform.Find("Panel/TopSpeed").GetComponent<Slider>().value = 42;
            // The grip is edited through the input field's end-of-edit event with the text "7",
            // not through its slider.
            settings.transform.Find("Panel/Grip").GetComponent<InputField>().onEndEdit.Invoke("7");
            ctrl.HideSettingsPanel();
            Assert.Equal(1f, Time.timeScale);
            Assert.False(ctrl.settingsPanel.activeSelf);
            Assert.Equal(42f, UserPrefs.GetFloat("topSpeed", -1));
            Assert.Equal(7f, UserPrefs.GetFloat("grip", -1));
            Assert.Equal(42f, sphere.topSpeed);
            Assert.Equal(7f, sphere.gripNormal);

            // The next scene load reads the stored values, not the presets; a missing key reads -1.
            UserPrefs.DeleteKey("bounciness");
            Object.Destroy(settings);
            // Unity defers Destroy to the end of the frame, so a frame runs before the second
            // instance is created.
            EngineLoop.RunFrame();
            settings = Object.Instantiate(prefab);
            EngineLoop.RunFrame();
            // After the reload PersistentSettings holds the saved 42, not the preset 35.
            Assert.Equal(42f, PersistentSettings.instance.topSpeed);
            Assert.Equal(-1f, PersistentSettings.instance.bounciness);
            Assert.Equal(42f, sphere.topSpeed);

            // Back to defaults changes the controls only; storage keeps the saved values.
            settings.transform.Find("Panel").GetComponent<SettingsHolder>().ReturnToDefaults();
            Assert.Equal(35f, Field(settings, "TopSpeed"));
            Assert.Equal(35f, PersistentSettings.instance.topSpeed);
            // ReturnToDefaults resets the controls and PersistentSettings to 35 but leaves the
            // stored 42 in place.
            Assert.Equal(42f, UserPrefs.GetFloat("topSpeed", -1));
        }
    }
}
