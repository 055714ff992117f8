using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fenlano;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Fenlano.Tests
{
    /// <summary>
    /// Builds the scene prefabs the loaders instantiate (SessionManager, UI, Backend, Game) the way the
    /// prefab would be: each script's serialized component fields point at a child object carrying
    /// that component (or the object's own / an ancestor's component of that type), as wired in the
    /// editor. Shared by the Job01/05/06/07 tests.
    /// </summary>
    static class World
    {
        static readonly List<Object> assets = new List<Object>();

        /// <summary>Resources.AddAsset, remembered so Unregister takes it out again for other tests.</summary>
        public static void Add(string path, Object asset)
        {
            Resources.AddAsset(path, asset);
            assets.Add(asset);
        }

        /// <summary>A destroyed asset is no longer returned by Resources.Load.</summary>
        public static void Unregister()
        {
            foreach (var a in assets) Object.DestroyImmediate(a, true);
            assets.Clear();
        }

        public static void RegisterPrefabs()
        {
            Prefab<SessionManager>("Prefabs/SessionManager");
            Prefab<Backend>("Prefabs/Backend");

            var game = Prefab<Gameplay>("Prefabs/Game");
            var cam = game.cameraOperator.gameObject;
            foreach (var t in new[] { typeof(GameCameraPoseProvider), typeof(GameFinishCameraPoseProvider), typeof(CaltaLia.FreeLookPoseProvider), typeof(FenlanoMouseOrbitPoseProvider) })
            {
                var provider = cam.GetComponent(t) ?? cam.AddComponent(t);
                t.GetField("fenlanoTarget")?.SetValue(provider, game.mainFenlanoTarget);
                Fill(provider, 1);
            }

            // Sphere part prefabs "Prefabs/_Spheres/<Model>[ Ghost]/<Model>_<Part>_<level>", the
            // shadow caster and the ghost name display.
            foreach (FenlanoSphereModels model in Enum.GetValues(typeof(FenlanoSphereModels)))
                foreach (string part in new[] { "Tire", "Body", "Core" })
                    for (int level = 0; level <= 10; level++)
                        foreach (string ghost in new[] { "", " Ghost" })
                        {
                            string name = model + "_" + part + "_" + level;
                            var go = new GameObject(name);
                            Add("Prefabs/_Spheres/" + model + ghost + "/" + name, go);
                            go.AddComponent<MeshRenderer>();
                        }
            Prefab<Transform>("Prefabs/_Spheres/SphereShadowCaster");
            Prefab<PlayerNameSphereDisplay>("Prefabs/_Spheres/SpherePlayerNameDisplay");
            Prefab<SelectCurrentSphereCarouselItem>("Prefabs/_MenuUI/SelectCurrentSphereCarouselItem");

            // The sound configuration asset: a mixer behind the groups and the volume curve.
            var sound = new SoundConfigurationHolder();
            var mixer = new UnityEngine.Audio.AudioMixer();
            sound.musicGroup = sound.menuGroup = sound.ballGroup = sound.actorsGroup = sound.pickupsGroup = sound.revGroup = sound.engineGroup = new UnityEngine.Audio.AudioMixerGroup(mixer, "Master");
            Add("Prefabs/_Sound/SoundConfigurationHolder_1", SoundAsset(sound));
            foreach (FenlanoSphereModels model in Enum.GetValues(typeof(FenlanoSphereModels)))
                Add("Prefabs/_Sound/SphereSounds_" + model, SoundAsset(new SphereSoundsHolder()));

            var ui = Prefab<UI>("Prefabs/UI");
            // The map holds one selector per level of the settings (placed by the Map Layout Editor).
            MapScreen mapScreen = ui.componentMenuUI.mapScreen;
            Map map = mapScreen.map;
            var levels = LevelSettingsData.CreateInstance().levelData;
            mapScreen.environmentCameraCenters = Enumerable.Range(1, levels.Values.Max(l => l.environment))
                .Select(e => Child<RectTransform>(mapScreen.transform, "Environment " + e)).ToArray();
            // One picture per sphere model, indexed by the model's value.
            ui.componentMenuUI.selectCurrentSphereWindow.spritesFenlanoSphereModels = Enum.GetNames(typeof(FenlanoSphereModels)).Select(n => new Sprite { name = n }).ToArray();

            // The tutorial: three pages, an angled OK button whose text changes.
            HelpGameplayWindow help = ui.componentMenuUI.helpGameplayWindow;
            help.buttonOk = Child<UIButtonAngledIconText>(help.transform, "buttonOk");
            Fill(help.buttonOk, 1);
            help.helpImages = Enumerable.Range(1, 3).Select(i => { var item = Child<UIItem>(help.transform, "Page " + i); item.isVisible = false; item.gameObject.SetActive(false); return item; }).ToArray();
            help.helpTexts = new[] { "Tilt", "Jump", "Finish" };
            // Five key icons under the stats display.
            for (int i = 1; i <= 5; i++) Child<Image>(ui.componentGameUI.gameStatsDisplay.collectCheckpoints.transform, "Key " + i);
            // The in-game UI and its countdown start off; StateGame turns them on.
            ui.componentGameUI.gameStartCountdown.gameObject.SetActive(false);
            ui.componentGameUI.gameObject.SetActive(false);

            // The scene's window manager, and the windows closed as saved in the prefab.
            var windows = ui.gameObject.AddComponent<UIWindowManager>();
            windows.mapScreen = mapScreen;
            Fill(windows, 2);
            foreach (var w in ui.GetComponentsInChildren<UIWindow>(true))
            {
                w.isVisible = false;
                w.gameObject.SetActive(false);
            }
            int count = levels.Keys.Max() + 1;
            map.ClearLevelSelectors(count);
            for (int id = 1; id < count; id++)
            {
                var sel = Child<LevelSelector>(map.transform, "Level " + id);
                sel.SetLevelID(id);
                Fill(sel, 2);
                map.RegisterLevelSelector(sel);
            }
        }

        /// <summary>A sound asset with a one-second clip in every clip slot and linear curves.</summary>
        static T SoundAsset<T>(T asset) where T : Object
        {
            foreach (FieldInfo f in typeof(T).GetFields())
            {
                if (f.FieldType == typeof(AudioClip)) f.SetValue(asset, AudioClip.Create(f.Name, 44100, 1, 44100, false));
                if (f.FieldType == typeof(AnimationCurve)) f.SetValue(asset, new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            }
            return asset;
        }

        static T Prefab<T>(string path) where T : Component
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            Add(path, go);
            go.AddComponent<RectTransform>();
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Fill(c, 4);
            return c;
        }

        static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static Component Child(Transform parent, string name, Type t)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            if (typeof(UIButton).IsAssignableFrom(t)) go.AddComponent<Button>();
            if (typeof(ScrollCamera).IsAssignableFrom(t)) go.AddComponent<Camera>();
            if (typeof(CurrencyParticles).IsAssignableFrom(t)) go.AddComponent<ParticleSystem>();
            if (typeof(PhysicalSphere).IsAssignableFrom(t)) { go.AddComponent<Rigidbody>(); go.AddComponent<SphereCollider>(); }
            if (t == typeof(GameObject)) return go.transform;
            Component c = go.AddComponent(t);
            if (c is GameStartCountdown) go.AddComponent<TMPro.TextMeshProUGUI>();
            if (c is Overlay) go.GetComponent<Button>().targetGraphic = go.AddComponent<Image>();
            return c;
        }

        /// <summary>Wires the null serialized Component/GameObject fields of c.</summary>
        public static void Fill(Component c, int depth)
        {
            if (c is StarsDisplay sd && sd.starList == null)
                sd.starList = Enumerable.Range(1, 3).Select(i => { var st = Child<Image>(c.transform, "Star " + i).gameObject.AddComponent<Star>(); Fill(st, depth - 1); return st; }).ToList();
            if (c is UIButtonAngled && c.GetComponent<UIAngledImage>() == null) Fill(c.gameObject.AddComponent<UIAngledImage>(), depth - 1);
            if (c is UIButton b && b.button == null) b.button = c.GetComponent<Button>() ?? c.gameObject.AddComponent<Button>();
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (f.GetValue(c) is Object o && o != null) continue;
                Type t = f.FieldType;
                // Unity serializes a missing array as an empty one.
                if (t.IsArray && f.GetValue(c) == null) { f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0)); continue; }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null) { f.SetValue(c, Activator.CreateInstance(t)); continue; }
                if (t == typeof(Sprite)) { f.SetValue(c, new Sprite { name = f.Name }); continue; }
                if (t == typeof(GameObject))
                {
                    f.SetValue(c, Child(c.transform, f.Name, t).gameObject);
                    continue;
                }
                if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                if (typeof(Transform).IsAssignableFrom(t)) { f.SetValue(c, Child(c.transform, f.Name, typeof(RectTransform)).transform); continue; }
                Component found = c.GetComponent(t);
                for (Transform p = c.transform.parent; found == null && p != null; p = p.parent) found = p.GetComponent(t);
                if (found == null && depth > 0)
                {
                    found = Child(c.transform, f.Name, t);
                    if (found is MonoBehaviour) Fill(found, depth - 1);
                }
                if (found != null) f.SetValue(c, found);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false))
                        yield return f;
        }

        /// <summary>Starts the program as the scene does and runs the frames its loading takes.</summary>
        public static MainController Boot(int frames = 30)
        {
            var main = new GameObject("Main").AddComponent<MainController>();
            EngineLoop.RunFrames(frames);
            return main;
        }

        /// <summary>Each selector's hotspot button calls its OnHotspot, as wired in the prefab.</summary>
        public static void WireHotspots(Map map)
        {
            foreach (var sel in map.levelSelectors.Where(l => l != null))
                sel.hotspotButton.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), sel, "OnHotspot"));
        }

        /// <summary>From the map: presses the level, Play in its details and Select in the sphere choice.</summary>
        public static void ChooseLevel(SharedData shared, int levelID, bool select = true)
        {
            WireHotspots(shared.menuUI.mapScreen.map);
            EngineLoop.RunFrames(30);
            shared.menuUI.mapScreen.map.levelSelectors[levelID].hotspotButton.onClick.Invoke();
            shared.menuUI.levelDetailsWindow.nextButton.button.onClick.Invoke();
            if (select) shared.menuUI.selectCurrentSphereWindow.selectButton.button.onClick.Invoke();
        }

        public static StateMachine Machine(MainController main)
        {
            return (StateMachine)typeof(MainController).GetField("stateMachine", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
        }

        public static SharedData Shared(StateMachine sm)
        {
            return (SharedData)typeof(BaseState).GetField("shared", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sm.CurrentState);
        }
    }

    /// <summary>A fresh engine with the game server stand-in running and the scene prefabs registered; collects the log.</summary>
    public abstract class WorldTest : EngineTest
    {
        readonly GameServer.Server server = new GameServer.Server();
        readonly TextWriter oldError = Console.Error;
        protected readonly StringWriter log = new StringWriter();

        protected WorldTest()
        {
            UnityEngine.Networking.UnityWebRequest.ServerOverride = server.Start();
            Console.SetError(log);
            World.RegisterPrefabs();
        }

        public override void Dispose()
        {
            Console.SetError(oldError);
            StateLoading.OnLoadProgressUpdate = null;
            base.Dispose();
            World.Unregister();
            UnityEngine.Networking.UnityWebRequest.ServerOverride = null;
            server.Stop();
        }

        protected void AssertNoExceptions()
        {
            Assert.DoesNotContain("Exception:", log.ToString());
            Assert.DoesNotContain("was caught", log.ToString());
        }
    }

    public class Job01StartTests : WorldTest
    {
        /// <summary>
        /// The scene's MainController runs the twelve loaders one per frame, reporting 1/12..12/12
        /// and 2 when done, then enters StateMenu with the map shown and every service in place.
        /// </summary>
        [Fact]
        public void StartRunsTheTwelveLoadersAndOpensTheMap()
        {
            var progress = new List<float>();
            StateLoading.OnLoadProgressUpdate = p => progress.Add(p);

            StateMachine sm = World.Machine(World.Boot());

            AssertNoExceptions();
            Assert.Equal(Enumerable.Range(1, 12).Select(i => i / 12f).Append(2f), progress);
            Assert.IsType<StateMenu>(sm.CurrentState);
            Assert.IsType<StateLoading>(sm.PreviousState);
            SharedData shared = World.Shared(sm);
            Assert.NotNull(shared.analyticsController);
            Assert.NotNull(shared.economy);
            Assert.NotNull(shared.backend);
            Assert.NotNull(shared.fastestRaceManager);
            Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
            Assert.NotNull(shared.sphereManager);
            Assert.NotNull(shared.gameRecorder);
            Assert.NotNull(shared.gameRecordPlayer);
            Assert.NotNull(shared.soundController);
            Assert.NotNull(shared.mediatorManager);
            Assert.Same(shared.UI.GetMenuUI(), shared.menuUI);
            Assert.Equal(1, shared.lastUnlockedLevelID);
            // The map state is on, the map is shown and its session status set.
            Assert.IsType<StateMap>(shared.menuUI.stateMachine.CurrentState);
            Assert.True(shared.menuUI.mapScreen.gameObject.activeSelf);
            Assert.Equal(GameSessionStatus.Map, SessionManager.CurrentSessionStatus);
            // The UI fades back in and takes input again.
            EngineLoop.RunFrames(30);
            Assert.True(shared.UI.interactable);
            AssertNoExceptions();
        }

        class Probe : IState
        {
            public readonly List<string> calls = new List<string>();
            public void Enter() { calls.Add("enter"); }
            public void Exit() { calls.Add("exit"); }
            public void Update() { calls.Add("update"); }
        }
        class OtherProbe : Probe { }

        /// <summary>StateMachine: unknown states and a change to the current state throw; forcing re-enters; previous swaps.</summary>
        [Fact]
        public void StateMachineRefusesUnknownAndSameStateChanges()
        {
            var sm = new StateMachine();
            var a = new Probe();
            var b = new OtherProbe();
            sm.AddState(a);
            sm.AddState(b);

            Assert.Throws<SystemException>(() => sm.ChangeState(typeof(StateMenu)));
            Assert.Throws<SystemException>(() => sm.SetNextState(typeof(StateGame)));
            Assert.Null(sm.CurrentState);

            sm.ChangeState(typeof(Probe));
            Assert.Throws<Exception>(() => sm.ChangeState(typeof(Probe)));
            Assert.Equal(new[] { "enter" }, a.calls);
            sm.ChangeState(typeof(Probe), true);
            Assert.Equal(new[] { "enter", "exit", "enter" }, a.calls);

            sm.ChangeState(typeof(OtherProbe));
            sm.Update();
            Assert.Equal("update", b.calls.Last());
            sm.GoToPreviousState();
            Assert.Same(a, sm.CurrentState);
            Assert.Same(b, sm.PreviousState);
            sm.GoToPreviousState();
            Assert.Same(b, sm.CurrentState);
        }
    }
}
