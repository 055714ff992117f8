using CaltaLia;
using Fenlano;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job09CameraTests : EngineTest
    {
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void Job09_GameCamera_FollowsBehindTheBallOnceActivated()
        {
            Gameplay game = Job08BallControlTests.LoadGame();   // Gameplay.Start ran CameraOperator.Init
            Transform rig = game.cameraOperator.transform;
            game.physicalSphere.transform.position = new Vector3(5, 2, 7);
            game.Activate();                 // the sphere syncs its target; the camera aims at it
            EngineLoop.RunFrames(2);
            Assert.Equal(Vector3.zero, rig.position);   // the operator moves nothing until activated

            game.ActivateCamera(true);
            EngineLoop.RunFrame();
            // Ball at rest heading +z: 16 degrees down, 3.8 behind, offset 1 up and 0.5 down.
            Quaternion view = Quaternion.Euler(GameConfig.CAMERA_ANGLE_VERTICAL, 0, 0);
            Near(new Vector3(5, 2, 7) + view * new Vector3(0, 1, -GameConfig.CAMERA_DISTANCE) + Vector3.up * GameConfig.CAMERA_VERTICAL_OFFSET, rig.position);
            Near(view * Vector3.forward, rig.forward);
        }

        [Fact]
        public void Job09_CameraOperator_ModesResetAndShake()
        {
            Gameplay game = Job08BallControlTests.LoadGame();
            CameraOperator op = game.cameraOperator;
            game.Activate();
            game.ActivateCamera(true);
            EngineLoop.RunFrame();

            // Reset on a spawn facing -x: the view turns to 270 degrees and starts 2 further out.
            op.Reset(new OrientedPoint(Vector3.zero, Quaternion.LookRotation(Vector3.left)));
            GameCameraPoseProvider provider = op.GetGameCameraPoseProvider();
            Assert.Equal(270f, provider.current.angleHorizontal, 3);
            Assert.Equal(GameConfig.CAMERA_DISTANCE + 2, provider.current.distance, 3);
            EngineLoop.RunFrame();
            Assert.InRange(provider.current.distance, GameConfig.CAMERA_DISTANCE, GameConfig.CAMERA_DISTANCE + 1.99f);

            // Shift+V cycles game -> free look -> mouse orbit -> game; the free views lock the ball.
            Assert.False(op.RestrictPlayerControl());
            Input.SetKey(KeyCode.LeftShift, true);
            foreach (bool locked in new[] { true, true, false })
            {
                Input.SetKey(KeyCode.V, true);
                EngineLoop.RunFrame();
                Input.SetKey(KeyCode.V, false);
                Assert.Equal(locked, op.RestrictPlayerControl());
                Assert.Equal(!locked, game.physicalSphere.allowInput);
            }
            Input.SetKey(KeyCode.LeftShift, false);
            Assert.True(provider.enabled);

            // The finish view starts from the game view's props; the cycle does nothing there.
            game.SetCameraMode(CameraOperator.Mode.gamefinish);
            var finish = op.GetComponent<GameFinishCameraPoseProvider>();
            Assert.Equal(provider.current, finish.current);
            op.ChangeMode();
            Assert.True(finish.enabled);

            // A shake moves only the child camera, ignores a second request, and settles at zero.
            Transform cam = op.theCamera.transform;
            UnityEngine.Random.InitState(3);
            op.Shake(0.1f, 0.5f);
            op.Shake(5f, 0.5f);
            EngineLoop.RunFrame();
            Assert.NotEqual(Vector3.zero, cam.localPosition);
            EngineLoop.RunFrames(10);
            Assert.Equal(Vector3.zero, cam.localPosition);
        }

        [Fact]
        public void Job09_SmoothDampFollowMode_KeepsItsVelocityAcrossCalls()
        {
            EngineLoop.RunFrame();   // deltaTime = 1/60
            Vector3 desired = new Vector3(10, 0, 0);

            // The second step of a chase is longer than a first step from rest at the same place.
            var chase = new SmoothDampFollowMode();
            Vector3 p1 = chase.GetIntermediateValue(Vector3.zero, desired);
            Vector3 p2 = chase.GetIntermediateValue(p1, desired);
            Vector3 fromRest = new SmoothDampFollowMode().GetIntermediateValue(p1, desired);
            Assert.True(p1.x > 0f);
            Assert.True(p2.x - p1.x > fromRest.x - p1.x + 0.01f, "p1 " + p1 + " p2 " + p2 + " rest " + fromRest);
            Assert.True(p2.x - p1.x <= 10f / 60f + 0.0001f);   // still capped at maxSpeed 10 u/s
        }

        [Fact]
        public void Job09_ScrollCamera_TouchDragScrollsWithInertiaAndSpringsBackToLimits()
        {
            var go = new GameObject("MapCamera");
            go.transform.position = new Vector3(5, 0, -10);
            go.AddComponent<Camera>();
            var scroll = go.AddComponent<ScrollCamera>();
            scroll.SetLimits(0, 10);
            var provider = go.AddComponent<ScrollCameraInputProvider>();
            provider.scrollCamera = scroll;
            provider.oneTouchEnabled = true;
            provider.enabled = false;
            provider.enabled = true;     // subscribes to the shared touch input
            int started = 0, finished = 0;
            System.Action onStart = () => started++, onFinish = () => finished++;
            ScrollCamera.OnDragStarted += onStart;
            ScrollCamera.OnDragFinished += onFinish;
            try
            {
                // The map has been open a while; then a finger drags right: the map follows it, so
                // the camera moves left, the first move as far as the next.
                EngineLoop.RunFrames(120);
                Input.SetTouches(new Touch(0, new Vector2(960, 540), TouchPhase.Began)); EngineLoop.RunFrame();
                var steps = new float[7];
                steps[0] = go.transform.position.x;
                for (int i = 1; i <= 6; i++)
                {
                    Input.SetTouches(new Touch(0, new Vector2(960 + 150 * i, 540), TouchPhase.Moved));
                    EngineLoop.RunFrame();
                    steps[i] = go.transform.position.x;
                }
                Assert.Equal(steps[1] - steps[2], steps[0] - steps[1], 2);
                Assert.True(go.transform.position.x < 5f - 1f, "x " + go.transform.position.x);
                Assert.Equal(1, started);
                Input.SetTouches(new Touch(0, new Vector2(1860, 540), TouchPhase.Ended)); EngineLoop.RunFrame();
                Input.SetTouches(); 
                Assert.Equal(1, finished);

                // Released past the left limit: inertia fades, then the camera glides back to 0.
                EngineLoop.RunFrames(300);
                Assert.Equal(0f, go.transform.position.x, 2);

                // GoTo clamps its target into the limits.
                scroll.GoTo(50f, true);
                Assert.Equal(10f, go.transform.position.x, 3);
            }
            finally
            {
                ScrollCamera.OnDragStarted -= onStart;
                ScrollCamera.OnDragFinished -= onFinish;
            }
        }

        [Fact]
        public void Job09_MapCamera_GoToFitsLimitsAndDragBlocksButtons()
        {
            var ui = new GameObject("UI").AddComponent<UI>();
            ui.eventSystem = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            var target = new GameObject("MapTarget").AddComponent<RectTransform>();
            var prefab = new GameObject("MapCameraPrefab");
            Resources.AddAsset("Test/MapCamera", prefab);
            var proto = prefab.AddComponent<MapCamera>();
            proto.ui = ui;
            proto.camera = prefab.AddComponent<Camera>();
            proto.target = target;
            proto.initialDistance = 150;
            var map = Object.Instantiate(prefab).GetComponent<MapCamera>();

            // 200 x 200 map: at 60 degrees on a 16:9 screen the width fits at distance ~97.4. A
            // small rect is shown from the closest distance, 90, where the view is 92.4 wide each
            // side of its centre (|x| <= 7.6) and 52 high (|y| <= 48.0).
            map.SetLimits(new Rect(-100, -100, 200, 200));
            float fit = 100f / Mathf.Tan(CameraUtils.GetHorizontalFieldOfView(map.camera) / 2);
            float xMax = 100f - 100f * 90f / fit, yMax = 100f - 90f * Mathf.Tan(30f * Mathf.Deg2Rad);
            map.GoTo(new Rect(50, 80, 10, 10));
            EngineLoop.RunFrames(40);
            Near(new Vector3(xMax, yMax, -90f), map.transform.position, 0.01f);

            // A finger drag upwards pulls the map with it (camera goes down) and blocks buttons
            // until the finger lifts.
            Input.SetTouches(new Touch(0, new Vector2(960, 500), TouchPhase.Began)); EngineLoop.RunFrame();
            Input.SetTouches(new Touch(0, new Vector2(960, 700), TouchPhase.Moved)); EngineLoop.RunFrames(5);
            Assert.True(map.transform.position.y < yMax - 5f, "y " + map.transform.position.y);
            Assert.Equal(xMax, map.transform.position.x, 2);
            Assert.False(ui.eventSystem.enabled);
            Input.SetTouches(new Touch(0, new Vector2(960, 700), TouchPhase.Ended)); EngineLoop.RunFrame();
            Assert.True(ui.eventSystem.enabled);

            // Two fingers closing by 50 px zoom out by 5 units, from 90 to 95.
            Input.SetTouches(new Touch(0, new Vector2(860, 540), TouchPhase.Began), new Touch(1, new Vector2(1060, 540), TouchPhase.Began));
            EngineLoop.RunFrame();
            Input.SetTouches(new Touch(0, new Vector2(885, 540), TouchPhase.Moved), new Touch(1, new Vector2(1035, 540), TouchPhase.Moved));
            EngineLoop.RunFrames(40);
            Assert.Equal(-95f, map.transform.position.z, 2);
        }

        [Fact]
        public void Job09_CameraZoom_PinchZoomsWithinTheRange()
        {
            var cam = new GameObject("ZoomCamera").AddComponent<Camera>();
            var bounds = new GameObject("Bounds").AddComponent<RectTransform>();
            bounds.sizeDelta = new Vector2(2000, 2000);
            var prefab = new GameObject("ZoomPrefab");
            Resources.AddAsset("Test/CameraZoom", prefab);
            var proto = prefab.AddComponent<CameraZoom>();
            proto.theCamera = cam;
            proto.translationReferenceTarget = bounds;
            proto.maxTranslationLimitReferenceTarget = bounds;
            proto.translationLimitReferenceTargets = new RectTransform[0];
            var zoom = Object.Instantiate(prefab).GetComponent<CameraZoom>();

            // z 30 in the -40..100 range is zoom 0.5.
            zoom.SetToPositionAndZDistance(Vector2.zero, 30);
            Assert.Equal(0.5f, zoom.unitZoom, 4);

            // Spreading two fingers 50 px in one frame adds 0.1 zoom: z = -40 + 0.6 * 140.
            Input.SetTouches(new Touch(0, new Vector2(900, 540), TouchPhase.Began), new Touch(1, new Vector2(1000, 540), TouchPhase.Began));
            EngineLoop.RunFrame();
            Input.SetTouches(new Touch(0, new Vector2(875, 540), TouchPhase.Moved), new Touch(1, new Vector2(1025, 540), TouchPhase.Moved));
            EngineLoop.RunFrames(2);   // the touch events may land after the zoom's Update
            Assert.Equal(0.6f, zoom.unitZoom, 3);
            Assert.Equal(44f, cam.transform.position.z, 2);

            // A huge spread clamps at zoom 1 (z 100).
            Input.SetTouches(new Touch(0, new Vector2(0, 540), TouchPhase.Moved), new Touch(1, new Vector2(1900, 540), TouchPhase.Moved));
            EngineLoop.RunFrames(2);
            Assert.Equal(1f, zoom.unitZoom, 4);
            Assert.Equal(100f, cam.transform.position.z, 2);
        }
    }
}
