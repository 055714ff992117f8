using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job06PlayLevelTests : WorldTest
    {
        Level level;
        SharedData shared;
        StateMachine sm;

        public Job06PlayLevelTests()
        {
            RegisterLevel1();
        }

        /// <summary>
        /// Level 1 as its prefab "LevelPrefabs/001_v01/001_v01" would be: a start point, one
        /// checkpoint (key), one spawnpoint and the finish platform, each with its tagged trigger.
        /// </summary>
        static void RegisterLevel1()
        {
            var go = new GameObject("001_v01");
            World.Add("LevelPrefabs/001_v01/001_v01", go);
            var level = go.AddComponent<Level>();
            level.id = 1;
            level.hasSpawnPointStart = true;
            level.spawnPointStart = new OrientedPoint(new Vector3(0, 1, 0), Quaternion.identity);

            var checkpoint = Piece<Checkpoint>(go, "Checkpoint", new Vector3(0, 0, 20));
            checkpoint.checkpointNumber = 1;
            checkpoint.triggerCollider = checkpoint.GetComponent<Collider>();
            World.Fill(checkpoint, 1);
            level.checkpoints = new System.Collections.Generic.List<Checkpoint> { checkpoint };

            var spawnpoint = Piece<Spawnpoint>(go, "Spawnpoint", new Vector3(0, 0, 40));
            spawnpoint.spawnpointNumber = 1;
            spawnpoint.spawnPoint = new OrientedPoint(new Vector3(0, 1, 40), Quaternion.identity);
            spawnpoint.triggerCollider = spawnpoint.GetComponent<Collider>();
            var body = new GameObject("body");
            body.transform.SetParent(spawnpoint.transform, false);
            body.AddComponent<MeshRenderer>().materials = new[] { new Material((Shader)null), new Material((Shader)null) };
            spawnpoint.body = body;
            World.Fill(spawnpoint, 1);
            level.spawnpoints = new System.Collections.Generic.List<Spawnpoint> { spawnpoint };

            var finish = Piece<FinishPlatform>(go, "Finish", new Vector3(0, 0, 60));
            finish.triggerCollider = finish.GetComponent<Collider>();
            finish.keys = Enumerable.Range(1, 3).Select(i => { var k = new GameObject("key " + i); k.transform.SetParent(finish.transform, false); return (Renderer)k.AddComponent<MeshRenderer>(); }).ToArray();
            World.Fill(finish, 1);
            finish.rendBarrierLeft.sharedMaterials = new Material[3];
            finish.rendBarrierRight.sharedMaterials = new Material[2];
            level.finishPlatform = finish;
            World.Fill(level, 1);
        }

        static T Piece<T>(GameObject level, string tag, Vector3 position) where T : Component
        {
            var go = new GameObject(tag);
            go.transform.SetParent(level.transform, false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.tag = tag;
            return go.AddComponent<T>();
        }

        /// <summary>The physics engine calling the sphere's OnTriggerEnter with a level trigger.</summary>
        void Enter(Component piece)
        {
            // Only an enabled trigger reports contacts.
            Assert.True(piece.GetComponent<Collider>().enabled, piece.name + " trigger is off");
            typeof(PhysicalSphere).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(((Gameplay)shared.gameplay).physicalSphere, new object[] { piece.GetComponent<Collider>() });
        }

        void Seconds(float s) { EngineLoop.RunFrames(Mathf.CeilToInt(s * 60)); }

        Checkpoint Checkpoint => level.checkpoints[0];
        Spawnpoint SpawnpointPiece => level.spawnpoints[0];
        FinishPlatform Finish => level.finishPlatform;
        GameUI GameUI => shared.gameUI;
        PhysicalSphere Sphere => ((Gameplay)shared.gameplay).physicalSphere;

        /// <summary>From the start of the program to level 1 loaded, behind the first-time tutorial.</summary>
        HelpGameplayWindow EnterLevel1()
        {
            sm = World.Machine(World.Boot());
            shared = World.Shared(sm);
            World.ChooseLevel(shared, 1);
            Seconds(1);
            Assert.IsType<StateGame>(sm.CurrentState);
            level = (Level)shared.level;
            return shared.menuUI.helpGameplayWindow;
        }

        /// <summary>
        /// One run of level 1 from the map: the tutorial pages through and calls back into the
        /// countdown (3, 2, 1, GO), the run clock starts, the key and the spawnpoint are taken, a
        /// fall respawns at the spawnpoint and counts a death, pause freezes and resume restarts the
        /// clock, the opened finish goes through MediatorGameFinish to Economy.FinishRun and the
        /// finish menu, the record is uploaded (the fastest race becomes this run), and leaving
        /// shows level 2 unlocked on the map.
        /// </summary>
        [Fact]
        public void PlayingLevel1ThroughToTheFinish()
        {
            HelpGameplayWindow help = EnterLevel1();
            Assert.Equal(GameSessionStatus.InLevel, SessionManager.CurrentSessionStatus);
            Assert.True(help.isVisible);
            Assert.Equal("Tilt", help.helpLabel.text);
            Assert.Equal("Next", ((UIButtonAngledIconText)help.buttonOk).text);
            Assert.False(GameUI.gameStartCountdown.gameObject.activeSelf);
            help.buttonOk.button.onClick.Invoke();
            help.buttonOk.button.onClick.Invoke();
            Assert.Equal("Finish", help.helpLabel.text);
            Assert.Equal("OK", ((UIButtonAngledIconText)help.buttonOk).text);
            help.buttonOk.button.onClick.Invoke();
            Assert.False(help.isVisible);
            Assert.Null(shared.mediatorManager.FindMediatorWithType(typeof(MediatorShowHelp)));

            // The help's callback starts the long countdown; the run starts at GO.
            var countdown = GameUI.gameStartCountdown.GetComponent<TMPro.TextMeshProUGUI>();
            Assert.True(GameUI.gameStartCountdown.gameObject.activeSelf);
            EngineLoop.RunFrame();
            Assert.Equal("3", countdown.text);
            Seconds(1.5f);
            Assert.Equal("1", countdown.text);
            Assert.Equal(0, shared.economy.GetGameTime());
            Seconds(1f);
            Assert.Equal("GO!", countdown.text);
            Assert.False(Finish.triggerCollider.enabled);
            Seconds(1f);
            Assert.InRange(shared.economy.GetGameTime(), 900, 1800);

            Enter(Checkpoint);
            Assert.True(Checkpoint.isActivated);
            Assert.Contains("Key 1", GameUI.labelInGameNotification.text);
            Assert.True(Finish.triggerCollider.enabled);
            Enter(SpawnpointPiece);
            Assert.Contains("Checkpoint 1", GameUI.labelInGameNotification.text);

            Sphere.transform.position = new Vector3(5, -50, 45);
            ((Gameplay)shared.gameplay).SphereIsFallingForQuiteSomeTime();
            Assert.Equal(1, shared.economy.GetDeathCount());
            Assert.Equal(new Vector3(0, 1, 40), Sphere.transform.position);

            GameUI.pauseButton.button.onClick.Invoke();
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameUI.pauseScreen.isVisible);
            int paused = shared.economy.GetGameTime();
            EngineLoop.RunFrames(30);
            Assert.Equal(paused, shared.economy.GetGameTime());
            GameUI.pauseScreen.buttonResume.button.onClick.Invoke();
            Assert.Equal(1f, Time.timeScale);
            Seconds(0.5f);
            Assert.True(shared.economy.GetGameTime() > paused);

            Enter(Finish);
            int time = shared.economy.GetGameTime();
            Assert.Equal("<size=150%>Finish!</size>", GameUI.labelInGameNotification.text);
            UserLevelData best = shared.economy.GetUserLevelDetails(1);
            Assert.Equal(time, best.GetBestTime());
            Assert.NotNull(shared.economy.GetUserLevelDetails(2));
            Assert.False(GameUI.finishScreen.isVisible);
            Seconds(1.1f);
            Assert.True(GameUI.finishScreen.isVisible);
            FastestRace fastest = shared.fastestRaceManager.GetFastestRace(1, 1);
            Assert.NotNull(fastest);
            Assert.Equal(time, fastest.gameTime);

            GameUI.finishScreen.nextButton.button.onClick.Invoke();
            Seconds(1f);
            Assert.IsType<StateMenu>(sm.CurrentState);
            Assert.Equal(2, shared.justUnlockedLevelID);
            Assert.IsType<StateMap>(shared.menuUI.stateMachine.CurrentState);
            AssertNoExceptions();
        }

        /// <summary>
        /// A fall before any spawnpoint restarts the run (short countdown, clock and sphere back to
        /// the start, no death counted); the pause screen's restart keeps the session; quitting from
        /// pause returns to the map without finishing: no best time, no unlock, no fastest race.
        /// </summary>
        [Fact]
        public void DeathBeforeASpawnpointRestartsAndQuitLeavesWithoutProgress()
        {
            HelpGameplayWindow help = EnterLevel1();
            for (int i = 0; i < 3; i++) help.buttonOk.button.onClick.Invoke();
            Seconds(3f);
            Assert.True(shared.economy.GetGameTime() > 0);

            Sphere.transform.position = new Vector3(3, -50, 10);
            ((Gameplay)shared.gameplay).SphereIsFallingForQuiteSomeTime();
            Assert.Equal(0, shared.economy.GetDeathCount());
            Assert.Equal(0, shared.economy.GetGameTime());
            Assert.Equal(new Vector3(0, 1, 0), Sphere.transform.position);
            EngineLoop.RunFrame();
            Assert.Equal("1", GameUI.gameStartCountdown.GetComponent<TMPro.TextMeshProUGUI>().text);
            Seconds(1.5f);
            Assert.True(shared.economy.GetGameTime() > 0);

            Enter(Checkpoint);
            GameUI.pauseButton.button.onClick.Invoke();
            GameUI.pauseScreen.buttonSecondary.button.onClick.Invoke();
            Assert.False(Checkpoint.isActivated);
            Assert.Equal(0, shared.economy.GetGameTime());
            Assert.Equal(1f, Time.timeScale);

            // Quit from the pause screen of a run in progress: time stands still, yet the
            // transition out runs on DOTween's time-scale-independent default.
            Seconds(4f);
            Assert.True(shared.economy.GetGameTime() > 0);
            GameUI.pauseButton.button.onClick.Invoke();
            Assert.Equal(0f, Time.timeScale);
            GameUI.pauseScreen.buttonPrimary.button.onClick.Invoke();
            Seconds(1f);
            Assert.IsType<StateMenu>(sm.CurrentState);
            Assert.Equal(0, shared.economy.GetUserLevelDetails(1).GetBestTime());
            Assert.Null(shared.economy.GetUserLevelDetails(2));
            Assert.Equal(-1, shared.justUnlockedLevelID);
            Assert.Null(shared.fastestRaceManager.GetFastestRace(1, 1));
            AssertNoExceptions();
        }
    }
}
