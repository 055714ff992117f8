using System.Reflection;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job11LevelBuildingTests : EngineTest
    {
        static GameObject Child(GameObject parent, string name, params System.Type[] types)
        {
            var go = new GameObject(name, types);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // A level item as its prefab is made: the item with its "LevelObject" child.
        static T Item<T>(GameObject level, string name, out GameObject levelObject) where T : LevelItem
        {
            var go = Child(level, name);
            levelObject = Child(go, "LevelObject");
            return go.AddComponent<T>();
        }

        static Renderer Body(GameObject parent, string name, int materials)
        {
            var r = Child(parent, name, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            r.sharedMaterials = new Material[materials];
            return r;
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-3f, actual + " expected " + expected);
        }

        // The engine's physics callbacks (physics is not simulated by the stand-in).
        static void Send(Component target, string message, object arg)
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(target, new[] { arg });
        }

        // Job: a level authored with LevelController and LevelItems is prepared for the game
        // (ResourceHandler.LoadExistingLevel, as the playtest scene does), then played through
        // its ILevel: collectables of enabled groups, keys, checkpoint and finish platform.
        [Fact]
        public void AuthoredLevelIsPreparedAndItsPiecesPlay()
        {
            var coinPrefab = new GameObject("CollectableCoin");
            Resources.AddAsset("Prefabs/_Level/CollectableCoin", coinPrefab);
            var coinPrefabScript = coinPrefab.AddComponent<CollectableCoin>();
            coinPrefabScript.type = CollectableTypes.coin;
            coinPrefabScript.container = Child(coinPrefab, "container");
            coinPrefabScript.trigger = coinPrefab.AddComponent<SphereCollider>();

            var levelGo = new GameObject("LEVEL");
            var controller = levelGo.AddComponent<LevelController>();
            controller.collectableGroupsTypes[(int)CollectableGroups.Group1] = CollectableTypes.coin;
            controller.collectableGroupsEnabledStates[(int)CollectableGroups.Group2] = false;
            Item<LevelCollectable>(levelGo, "Coin", out _).collectableGroup = CollectableGroups.Group1;
            Item<LevelCollectable>(levelGo, "Hidden", out _).collectableGroup = CollectableGroups.Group2;

            Item<LevelCollectableKey>(levelGo, "Key", out var keyObject);
            var key = keyObject.AddComponent<CollectableKey>();
            key.key = Child(keyObject, "key");
            key.triggerCollider = keyObject.AddComponent<SphereCollider>();

            var cpItem = Item<LevelCheckpointV2>(levelGo, "CP", out var cpObject);
            cpItem.checkpointNumber = 4;
            cpItem.transform.position = new Vector3(5, 0, 0);
            var cp = cpObject.AddComponent<CheckpointV2>();
            cp.triggerCollider = cpObject.AddComponent<BoxCollider>();
            cp.bobyMiddle = Body(cpObject, "middle", 2).gameObject;
            cp.bobyEndLeft = Body(cpObject, "left", 2).gameObject;
            cp.bobyEndRight = Body(cpObject, "right", 2).gameObject;
            cp.bobySpawnpoint = Body(cpObject, "spawn", 3).gameObject;
            Child(cpObject, "Arrow").transform.localPosition = new Vector3(0, 1, 0);

            Item<LevelFinish>(levelGo, "Finish", out var finishObject);
            var finish = finishObject.AddComponent<FinishPlatform>();
            finish.triggerCollider = finishObject.AddComponent<BoxCollider>();
            finish.bobyMiddle = (finish.rendMiddle = Body(finishObject, "middle", 2)).gameObject;
            finish.bobyEndLeft = (finish.rendMarginLeft = Body(finishObject, "left", 3)).gameObject;
            finish.bobyEndRight = (finish.rendMarginRight = Body(finishObject, "right", 3)).gameObject;
            finish.barrierLeft = (finish.rendBarrierLeft = Body(finishObject, "barrierL", 3)).gameObject;
            finish.barrierRight = (finish.rendBarrierRight = Body(finishObject, "barrierR", 2)).gameObject;
            finish.keysBgTile = Child(finishObject, "tile");
            finish.keysBgCap = Child(finishObject, "cap");
            finish.keys = new Renderer[0];

            ILevel level = ResourceHandler.LoadExistingLevel();
            bool loaded = false;
            level.OnLoaded += () => loaded = true;
            level.SetEnvironment(1);
            level.Init();
            EngineLoop.RunFrames(4);
            Assert.True(loaded && levelGo.GetComponent<LevelController>() == null);
            Assert.Empty(levelGo.GetComponentsInChildren<LevelItem>());

            level.ResetLevel();
            var counts = level.GetCollectablesCount();
            Assert.Single(counts);
            Assert.Equal(1, counts[CollectableTypes.coin]);
            var coin = levelGo.GetComponentInChildren<CollectableCoin>();

            Assert.Equal(4, level.GetCheckpointV2Number(cp.triggerCollider));
            Assert.True(level.IsCheckpointV2Spawnpoint(cp.triggerCollider));
            Assert.Equal(new Vector3(5, 1, 0), level.GetCheckpointV2Spawnpoint(cp.triggerCollider).position);
            Assert.False(finish.triggerCollider.enabled);
            level.StartLevel();
            level.SetCheckpointV2Activated(cp.triggerCollider, true);
            Assert.True(finish.triggerCollider.enabled && !cp.triggerCollider.enabled);

            Assert.Equal(-1, ((Level)level).CollectKey(key.triggerCollider));
            Assert.Equal(CollectableTypes.coin, ((Level)level).CollectCollectable(coin.trigger));
            Assert.False(coin.trigger.enabled);
            EngineLoop.RunFrames(20);
            Assert.False(coin.container.activeSelf || key.key.activeSelf);

            level.ResetLevel();
            Assert.True(coin.container.activeSelf && coin.trigger.enabled && key.triggerCollider.enabled && key.key.activeSelf);
            Assert.True(cp.triggerCollider.enabled && !finish.triggerCollider.enabled);
        }

        // A dummy collectable shows its group's material; disabling the group fades that
        // material to alpha 0.2, leaves the other groups as they are, and EnableAll restores it.
        [Fact]
        public void CollectableGroupMaterialsFadeAndRestore()
        {
            var dummy = new GameObject("CollectableDummy").AddComponent<CollectableDummy>();
            dummy.renderer = dummy.gameObject.AddComponent<MeshRenderer>();
            dummy.SetAppearanceForGroup(CollectableGroups.Group1);
            CollectableGroupsHelper.SetEnabled(CollectableGroups.Group1, false);
            Assert.Equal(0.2f, dummy.renderer.sharedMaterial.GetColor("_Color").a);
            Assert.Equal(1f, CollectableGroupsHelper.GetMaterialForGroup(CollectableGroups.Group0).GetColor("_Color").a);
            CollectableGroupsHelper.EnableAll();
            Assert.Equal(1f, dummy.renderer.sharedMaterial.GetColor("_Color").a);
        }

        // Edit-mode anchoring through LevelController.Refresh: one-sided and stale links are
        // repaired, children follow their anchor parent's surface point (turned 180° about Y),
        // spawnpoints are numbered across roots in chain order, and a cycle stops the refresh.
        [Fact]
        public void RefreshRepairsAnchorsPlacesChildrenAndNumbersSpawnpoints()
        {
            var levelGo = new GameObject("LEVEL");
            var controller = levelGo.AddComponent<LevelController>();
            LevelSpawnpoint Sp(string name)
            {
                var item = Item<LevelSpawnpoint>(levelGo, name, out _);
                item.Init(); // as the item's edit-mode Awake does
                return item;
            }
            var rootA = Sp("a");
            var a1 = Sp("a1");
            var a2 = Sp("a2");
            var rootB = Sp("b");
            var b1 = Sp("b1");
            var stray = Sp("stray");
            rootA.offsetPosition = new Vector3(10, 0, 0);
            a1.SetParentAchoringPoint(rootA, 0, Vector2.one * 0.5f);
            a1.offsetPosition = new Vector3(1, 0, 2);
            a2.SetParentAchoringPoint(a1, 0, Vector2.one * 0.5f);
            a2.offsetPosition = new Vector3(0, 3, 0);
            b1.anchorParent = rootB;          // rootB does not know b1
            rootA.AddAnchoredChild(stray);    // stray names no parent

            controller.Refresh();

            Assert.True(rootB.HasChild(b1));
            Assert.False(rootA.HasChild(stray));
            Near(new Vector3(9, 0, -2), a1.transform.position);
            Near(new Vector3(9, 3, -2), a2.transform.position);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { a1.spawnpointNumber, a2.spawnpointNumber, b1.spawnpointNumber });
            Assert.Equal("SP 2", a2.name);

            // Re-anchoring with lockWorld keeps the item where it is.
            a2.SetParentAchoringPoint(rootB, 0, Vector2.one * 0.5f, lockWorld: true);
            Assert.False(a1.HasChild(a2));
            rootA.offsetPosition = new Vector3(20, 0, 0);
            controller.Refresh();
            Near(new Vector3(19, 0, -2), a1.transform.position);
            Near(new Vector3(9, 3, -2), a2.transform.position);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { a1.spawnpointNumber, b1.spawnpointNumber, a2.spawnpointNumber });

            // A cycle in the anchors cancels the refresh: nothing moves.
            rootB.SetParentAchoringPoint(a2, 0, Vector2.one * 0.5f, lockWorld: true);
            rootA.offsetPosition = new Vector3(30, 0, 0);
            controller.Refresh();
            Near(new Vector3(19, 0, -2), a1.transform.position);
        }

        // A moving platform waits at its start pose after a reset, runs along its path once the
        // level starts, pauses at the end and comes back (yoyo).
        [Fact]
        public void MovingPlatformFollowsItsScheduleFromLevelStart()
        {
            var level = new GameObject("LEVEL").AddComponent<Level>();
            var platform = new GameObject("Moving Platform").AddComponent<MovingPlatform>();
            platform.rigidbody = platform.gameObject.AddComponent<Rigidbody>();
            platform.path = new[] { new OrientedPoint(Vector3.zero, Quaternion.identity), new OrientedPoint(new Vector3(10, 0, 0), Quaternion.identity) };
            platform.startDirection = 1;
            platform.forwardDuration = platform.backwardsDuration = 1;
            platform.forwardPause = 0.5f;
            platform.forwardCurve = platform.backwardsCurve = CurveType.Linear;

            level.ResetLevel();
            EngineLoop.RunFrames(30);
            Assert.Equal(Vector3.zero, platform.transform.position);

            level.StartLevel();
            float start = Time.fixedTime;
            System.Func<float, float> xAt = seconds =>
            {
                while (Time.fixedTime < start + seconds - 0.001f) EngineLoop.RunFrame();
                return platform.transform.position.x;
            };
            Assert.Equal(5f, xAt(0.52f), 0);
            Assert.Equal(10f, xAt(1.2f), 3);
            Assert.Equal(10f, xAt(1.5f), 3);
            Assert.Equal(5f, xAt(2.02f), 0);
            Assert.Equal(0f, xAt(2.5f), 0);
            Assert.Equal(5f, xAt(3.02f), 0); // and forward again

            level.ResetLevel();
            EngineLoop.RunFrames(5);
            Assert.Equal(Vector3.zero, platform.transform.position);

            // Starting half way after a delay, it waits there, then covers the other half at the
            // same speed.
            platform.startT = 0.5f;
            platform.startDelay = 0.5f;
            level.ResetLevel();
            EngineLoop.RunFrames(5);
            level.StartLevel();
            start = Time.fixedTime;
            Assert.Equal(5f, xAt(0.4f), 3);
            Assert.InRange(xAt(0.75f), 7f, 8f);
            Assert.Equal(10f, xAt(1.2f), 3);
        }

        // Trampoline, temporary terrain, push object and object spawner against the level's
        // reset / start / pause events.
        [Fact]
        public void LevelPiecesReactToSphereAndLevelEvents()
        {
            var level = new GameObject("LEVEL").AddComponent<Level>();

            // Trampoline: the local-forward speed is replaced by its force, the rest is kept.
            var trampoline = new GameObject("Trampoline").AddComponent<Trampoline>();
            trampoline.trampoline = Child(trampoline.gameObject, "pad");
            trampoline.transform.rotation = Quaternion.Euler(-90, 0, 0); // forward is up
            var ball = new GameObject("Ball").AddComponent<Rigidbody>();
            ball.velocity = new Vector3(3, -20, 0);
            trampoline.OnTrigger(ball);
            Assert.True((ball.velocity - new Vector3(3, 10, 0)).magnitude < 1e-4f, ball.velocity.ToString());

            // Temporary terrain: the sphere's touch starts a fade; after fadeTime it is gone;
            // a level reset brings it back.
            var terrainGo = new GameObject("Terrain", typeof(MeshRenderer), typeof(BoxCollider));
            terrainGo.GetComponent<MeshRenderer>().materials = new[] { new Material((Shader)null) };
            var terrain = terrainGo.AddComponent<TemporaryTerrain>();
            Collider gone = null;
            TemporaryTerrain.OnTemporaryTerrainDisappeared += c => gone = c;
            var sphereGo = new GameObject("Sphere") { layer = Layers.FenlanoSphere };
            Send(terrain, "OnCollisionEnter", new Collision { collider = sphereGo.AddComponent<SphereCollider>() });
            EngineLoop.RunFrames(60); // 1 s of 2
            Assert.True(terrainGo.GetComponent<BoxCollider>().enabled);
            EngineLoop.RunFrames(70);
            Assert.False(terrainGo.GetComponent<BoxCollider>().enabled);
            Assert.False(terrainGo.GetComponent<MeshRenderer>().enabled);
            Assert.Same(terrainGo.GetComponent<BoxCollider>(), gone);
            level.ResetLevel();
            Assert.True(terrainGo.GetComponent<BoxCollider>().enabled && terrainGo.GetComponent<MeshRenderer>().enabled);

            // Push object: the first reset records its pose; a fall of over 500 hides it; a
            // pause freezes its velocity and a resume gives it back.
            var boxGo = new GameObject("Push Box", typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody));
            boxGo.transform.position = new Vector3(1, 2, 3);
            boxGo.AddComponent<PushObject>();
            var body = boxGo.GetComponent<Rigidbody>();
            level.ResetLevel();
            body.velocity = Vector3.right;
            level.Pause(true);
            Assert.True(body.isKinematic && body.velocity == Vector3.zero);
            level.Pause(false);
            Assert.Equal(Vector3.right, body.velocity);
            boxGo.transform.position = new Vector3(1, -497, 3);
            EngineLoop.RunFrame();
            Assert.True(boxGo.GetComponent<BoxCollider>().enabled);
            boxGo.transform.position = new Vector3(1, -600, 3);
            EngineLoop.RunFrame();
            Assert.False(boxGo.GetComponent<BoxCollider>().enabled || boxGo.GetComponent<MeshRenderer>().enabled);
            level.ResetLevel();
            Assert.Equal(new Vector3(1, 2, 3), boxGo.transform.position);
            Assert.True(boxGo.GetComponent<BoxCollider>().enabled && !body.isKinematic);

            // Object spawner: after the level starts, a copy of its box comes out of the portal
            // every interval and is released at the portal's front; a reset removes the copies.
            var spawner = new GameObject("Object Spawner").AddComponent<ObjectSpawner>();
            spawner.objectType = ObjectSpawner.ObjectType.box;
            spawner.objectOffset = 1;
            spawner.spawningSpeed = 4;
            spawner.intervalVariation = 0;
            var original = Child(spawner.gameObject, "box", typeof(MeshRenderer), typeof(Rigidbody));
            spawner.spawningObject = original.AddComponent<SpawnerBox>();
            level.PrepareForGame();
            level.Init();
            EngineLoop.RunFrames(3);
            Assert.False(original.activeSelf);
            level.StartLevel();
            EngineLoop.RunFrames(45);
            var spawned = spawner.GetComponentsInChildren<SpawnerBox>();
            Assert.Single(spawned);
            Assert.Equal(new Vector3(0, 0, 4), spawned[0].GetComponent<Rigidbody>().velocity);
            EngineLoop.RunFrames(30);
            Assert.Equal(2, spawner.GetComponentsInChildren<SpawnerBox>().Length);
            level.ResetLevel();
            EngineLoop.RunFrame();
            Assert.Empty(spawner.GetComponentsInChildren<SpawnerBox>());

            // A group past the last one gets the default material, as INVALID does, not an error.
            Assert.Same(CollectableGroupsHelper.GetMaterialForGroup(CollectableGroups.INVALID),
                CollectableGroupsHelper.GetMaterialForGroup(CollectableGroups.COUNT));
        }
    }
}
