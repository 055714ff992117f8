using CaltaLia;
using Fenlano;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job08BallControlTests : EngineTest
    {
        public Job08BallControlTests() { GameConfig.INPUT_TYPE = 1; }
        public override void Dispose() { GameConfig.INPUT_TYPE = 1; base.Dispose(); }

        /// <summary>The "Game" prefab as wired in the editor, loaded as StateLoading loads it.</summary>
        internal static Gameplay LoadGame()
        {
            var root = new GameObject("GamePrefab");
            Resources.AddAsset("Prefabs/Game", root);
            var gameplay = root.AddComponent<Gameplay>();

            var target = new GameObject("FenlanoTarget").AddComponent<FenlanoTarget>();
            target.transform.SetParent(root.transform);

            var rig = new GameObject("CameraRig");
            rig.transform.SetParent(root.transform);
            var op = rig.AddComponent<CameraOperator>();
            rig.GetComponent<GameCameraPoseProvider>().fenlanoTarget = target;
            rig.AddComponent<GameFinishCameraPoseProvider>().fenlanoTarget = target;
            rig.GetComponent<GameFinishCameraPoseProvider>().gamePoseProvider = rig.GetComponent<GameCameraPoseProvider>();
            rig.AddComponent<FreeLookPoseProvider>();
            rig.AddComponent<FenlanoMouseOrbitPoseProvider>().fenlanoTarget = target;
            var cam = new GameObject("Camera");
            cam.transform.SetParent(rig.transform);
            op.theCamera = cam.AddComponent<Camera>();

            var ball = new GameObject("PhysicalSphere");
            ball.transform.SetParent(root.transform);
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<SphereCollider>().radius = 0.5f;
            var sphere = ball.AddComponent<PhysicalSphere>();
            sphere.inputProcessor = ball.AddComponent<GameInputProcessor>();
            sphere.fenlanoTarget = target;

            var fall = ball.AddComponent<FenlanoFallDistanceReset>();
            fall.fenlanoTarget = target;

            gameplay.physicalSphere = sphere;
            gameplay.cameraOperator = op;
            gameplay.mainFenlanoTarget = target;
            // As StateLoading.LoadGameplay: not standalone, then Init (starts deactivated).
            var game = (Gameplay)ResourceHandler.LoadGameplay();
            game.SetStandaloneMode(false);
            game.Init();
            EngineLoop.RunFrame();
            return game;
        }

        class PressedButton : DPadButton { public bool IsPressed() { return true; } }

        static void Touches(params Touch[] touches) { Input.SetTouches(touches); EngineLoop.RunFrame(); }

        // The engine's physics callbacks, called as the engine calls them.
        static void EngineCall(Component c, string message, object arg)
        {
            c.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(c, new[] { arg });
        }

        static void Near(Vector2 expected, Vector2 actual)
        {
            Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + " got " + actual);
        }

        static void Frames(int n) { EngineLoop.RunFrames(n); }

        [Fact]
        public void Job08_MouseDrag_PushesSphereAndRaisesSphereStart()
        {
            Gameplay game = LoadGame();
            int starts = 0;
            game.OnSphereStart += () => starts++;
            game.Activate();
            game.SetInteractable(true);
            Frames(10);   // no ground below: the ball goes airborne after five physics steps
            var body = game.physicalSphere.GetComponent<Rigidbody>();
            Assert.Equal(Vector3.zero, body.velocity);

            // Drag right from the screen centre with the left button.
            Input.SetMousePosition(new Vector3(960, 540, 0));
            Input.SetMouseButton(0, true);
            Frames(1);
            Input.SetMousePosition(new Vector3(1000, 540, 0));
            Frames(3);

            Assert.Equal(1, starts);
            // The camera looks along +z, so a rightward drag pushes the ball towards +x.
            // 40 px -> 60 (x1.5) -> air force 60 * 0.4 * handling 0.9 = 21.6 N on 5 kg for 0.02 s.
            Assert.Equal(0.0864f, body.velocity.x, 4);
            Assert.Equal(0f, body.velocity.z, 3);
            Assert.Equal(FenlanoTarget.StatesAir.AIR_ASCENDING, game.mainFenlanoTarget.stateAir);
            Assert.Equal(body.velocity, game.mainFenlanoTarget.velocity);
        }

        [Fact]
        public void Job08_InputProcessor_ButtonsCapsTapsKeysAndFingers()
        {
            Gameplay game = LoadGame();   // ball inactive: nothing consumes, so input accumulates
            GameInputProcessor proc = game.physicalSphere.inputProcessor;

            // Only the left button steers.
            Input.SetMousePosition(new Vector3(960, 540, 0));
            Input.SetMouseButton(1, true); Frames(1);
            Input.SetMousePosition(new Vector3(1000, 540, 0)); Frames(1);
            Input.SetMouseButton(1, false); Frames(1);
            Near(Vector2.zero, proc.GetCurrentInput());

            // A 100 px jump in one frame is capped at 60 (1080-pixel screen), then scaled by 1.5.
            Input.SetMouseButton(0, true); Frames(1);
            Input.SetMousePosition(new Vector3(1100, 540, 0)); Frames(1);
            Near(new Vector2(90, 0), proc.GetCurrentInput());
            Vector3 world = proc.ConsumeFenlanoInput();
            Assert.Equal(90f, world.magnitude, 3);
            Assert.True(world.x > 89f);
            Assert.Equal(Vector3.zero, proc.ConsumeFenlanoInput());
            Input.SetMouseButton(0, false); Frames(1);

            // A press released in place is a tap, taken once.
            Input.SetMouseButton(0, true); Frames(1);
            Input.SetMouseButton(0, false); Frames(1);
            Assert.True(proc.ConsumeTap());
            Assert.False(proc.ConsumeTap());

            // A held arrow adds 30 px (x1.5) each frame, also after the loader's SetInputType(1).
            game.SetInputType(1);
            Input.SetKey(KeyCode.RightArrow, true); Frames(2);
            Input.SetKey(KeyCode.RightArrow, false); Frames(1);
            Near(new Vector2(90, 0), proc.GetCurrentInput());
            proc.ConsumeFenlanoInput();

            int pairs = 0;
            var pairEnds = new System.Collections.Generic.List<TouchInfo>();
            GeneralInput.touchInput.OnDoubleTouchBegin += (a, b) => pairs++;
            GeneralInput.touchInput.OnDoubleTouchEnd += t => pairEnds.Add(t);
            // Only the first finger down steers; a second finger's moves are ignored.
            Touches(new Touch(0, new Vector2(500, 500), TouchPhase.Began));
            Touches(new Touch(0, new Vector2(500, 500), TouchPhase.Stationary), new Touch(1, new Vector2(800, 500), TouchPhase.Began));
            Touches(new Touch(0, new Vector2(500, 530), TouchPhase.Moved), new Touch(1, new Vector2(850, 500), TouchPhase.Moved));
            Touches(new Touch(0, new Vector2(500, 530), TouchPhase.Ended), new Touch(1, new Vector2(850, 500), TouchPhase.Ended));
            Touches();
            Near(new Vector2(0, 45), proc.GetCurrentInput());
            // Two fingers lifting together leave no finger; a finger down while another lifts is no pair.
            Touches(new Touch(2, new Vector2(500, 500), TouchPhase.Began), new Touch(3, new Vector2(800, 500), TouchPhase.Ended));
            Touches();
            Assert.Equal(1, pairs);
            Assert.Equal(new TouchInfo[] { null }, pairEnds);
        }

        [Fact]
        public void Job08_GameplayEvents_OnlyWhileActive()
        {
            Gameplay game = LoadGame();
            PhysicalSphere sphere = game.physicalSphere;
            var fired = new System.Collections.Generic.List<string>();
            game.OnFinishReached += () => fired.Add("Finish");
            game.OnCheckpointV2Reached += c => fired.Add("CheckpointV2");
            game.OnCheckpointReached += c => fired.Add("Checkpoint");
            game.OnSpawnpointReached += c => fired.Add("Spawnpoint");
            game.OnKeyReached += c => fired.Add("LevelKey");
            game.OnCollectableReached += c => fired.Add("Collectable");
            game.OnSphereCollision += c => fired.Add("Collision");
            string[] tags = { "Finish", "CheckpointV2", "Checkpoint", "Spawnpoint", "LevelKey", "Collectable", "Untagged" };

            System.Action touchAll = () =>
            {
                foreach (string tag in tags)
                {
                    var trigger = new GameObject(tag).AddComponent<BoxCollider>();
                    trigger.gameObject.tag = tag;
                    EngineCall(sphere, "OnTriggerEnter", trigger);
                }
                // A light knock (below the effects threshold) still reaches listeners.
                EngineCall(sphere, "OnCollisionEnter", new Collision { contacts = new ContactPoint[1] });
            };

            touchAll();
            Assert.Empty(fired);   // Init leaves the game deactivated

            game.Activate();
            touchAll();
            Assert.Equal(new[] { "Finish", "CheckpointV2", "Checkpoint", "Spawnpoint", "LevelKey", "Collectable", "Collision" }, fired);

            fired.Clear();
            game.Deactivate();
            touchAll();
            Assert.Empty(fired);
        }

        [Fact]
        public void Job08_FallDistanceReset_ReportsDeathPastSpeedAdjustedLimit()
        {
            Gameplay game = LoadGame();
            int deaths = 0;
            game.OnSphereDeath += () => deaths++;
            FenlanoTarget target = game.mainFenlanoTarget;
            Transform ball = game.physicalSphere.transform;
            System.Action<float> at = y => { target.position = new Vector3(0, y, 0); ball.position = target.position; Frames(1); };

            // Leaving the ground at height 50 moving 10 u/s across: allowed fall 17 + 4.
            target.velocity = new Vector3(6, -3, 8);
            target.stateAir = FenlanoTarget.StatesAir.AIR_DESCENDING;
            at(50);
            at(29.1f);
            Assert.Equal(0, deaths);
            at(28.9f);
            Assert.Equal(1, deaths);
            at(20f);                 // still falling: measured again from here, not from 50
            Assert.Equal(1, deaths);

            // Landing clears the fall; the next one is measured from its own take-off height.
            target.stateAir = FenlanoTarget.StatesAir.GROUND;
            at(10);
            target.velocity = Vector3.zero;   // standing still: only 17 allowed
            target.stateAir = FenlanoTarget.StatesAir.AIR_DESCENDING;
            at(10);
            at(-6.9f);
            Assert.Equal(1, deaths);
            at(-7.1f);
            Assert.Equal(2, deaths);
        }

        [Fact]
        public void Job08_DPad_PushesAlongHeadingInAir()
        {
            Gameplay game = LoadGame();
            var up = new PressedButton();
            DPadInput.RegisterButton(up, DPadInput.Direction.up);
            try
            {
                game.SetInputType(Control.DPAD_BUTTONS);
                game.Activate();
                game.SetInteractable(true);
                Frames(10);
                var body = game.physicalSphere.GetComponent<Rigidbody>();
                // Heading +z: the pushed part (grip 0.9) moves the ball forward, the rest spins it.
                Assert.True(body.velocity.z > 0.1f, "velocity " + body.velocity);
                Assert.Equal(0f, body.velocity.x, 4);
                Assert.True(body.angularVelocity.x > 0f, "spin " + body.angularVelocity);
                Assert.Equal(Vector3.forward, game.mainFenlanoTarget.heading);
                // The pad's vector replaces the offset each frame; a mouse drag no longer steers.
                Input.SetMouseButton(0, true); Frames(1);
                Input.SetMousePosition(new Vector3(1200, 540, 0)); Frames(1);
                Near(Vector2.up, game.physicalSphere.inputProcessor.GetCurrentInput());
            }
            finally { DPadInput.RegisterButton(null, DPadInput.Direction.up); }
        }
    }
}
