using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CaltaLia;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Fenlano
{
    /// <summary>
    /// Runs in edit mode as well, so Awake fills the collectable group arrays when the component is
    /// added in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class LevelController : MonoBehaviour{
        
        /// <summary>
        /// Static caches shared by every instance. They are filled by InitialSetup and refilled
        /// when the cached level object reads as null, which in Unity includes a destroyed object.
        /// </summary>
        private static Light _mainLight = null;

        private static GameObject _parentLevelObject = null;

        private static LevelController _parentLevel = null;

        public int trackType = 1;
        public int environmentID = 1;


        //----------------------------------------------- PROPERTIES 

        public static EditSpace currentEditSpace { get { return EditSpace.Parent; } }

        /// <summary>
        /// Reading this can run InitialSetup, which may create the "LEVEL" object and the main
        /// light in the open scene.
        /// </summary>
        public static GameObject parentLevelObject
        {
            get
            {
                if (_parentLevelObject == null)
                {
                    InitialSetup();
                }

                return _parentLevelObject;
            }
        }

        public static LevelController parentLevel
        {
            get
            {
                if (_parentLevel == null)
                {
                    InitialSetup();
                }

                return _parentLevel;
            }
        }

        /// <summary>
        /// Reads the cache only and never runs InitialSetup, so it never creates objects.
        /// </summary>
        public static bool ExistsParentLevelObject() { return _parentLevelObject != null; }


        /// <summary>
        /// Indexed by CollectableGroups value and kept the same length as collectableGroupsTypes.
        /// </summary>
        public bool[] collectableGroupsEnabledStates;

        public CollectableTypes [] collectableGroupsTypes;

        public List<Mesh> customMeshes { get; private set; }


        private void Awake() {

            // The arrays are built only when one is missing, so serialized settings survive
            // reloads.
            if (collectableGroupsEnabledStates == null || collectableGroupsTypes == null) InitCollectableGroupsSettings();
        }


        //----------------------------------------------- __ PROPERTIES

        public static void InitialSetup()
        {
            // Lookup is by name and GameObject.Find sees only active objects, so an inactive
            // "LEVEL" leads to a second one being created.
            _parentLevelObject = GameObject.Find("LEVEL");
            if (_parentLevelObject == null)
            {
                Debug.Log("'LEVEL' was created");
                _parentLevelObject = new GameObject("LEVEL");
            }

            _parentLevel = _parentLevelObject.GetOrAddComponent_<LevelController>();

            // The light is also found by name, and whatever object matches is moved under LEVEL.
            var lightObject = GameObject.Find("Main Light");
            if (lightObject == null) lightObject = new GameObject("Main Light");
            lightObject.transform.SetParent(_parentLevelObject.transform);
            // A directional light's position has no effect on lighting. The 90° X rotation points
            // it straight down.
            lightObject.transform.localPosition = Vector3.up * 1000;
            lightObject.transform.eulerAngles = new Vector3(90, 0, 0);
            _mainLight = lightObject.GetOrAddComponent_<Light>();
            _mainLight.type = LightType.Directional;
            _mainLight.shadows = LightShadows.Hard;

            // Shadow strength comes from Environment rather than from the level.
            _mainLight.shadowStrength = Environment.shadowStrength;
        }


        /// <summary>The level has to have the least amount of nodes and be perfect</summary>
        public void Refresh()
        {
            // Only active children are collected, so inactive LevelItems are neither repaired nor
            // renumbered.
            LevelItem[] levelObjects = transform.GetComponentsInChildren<LevelItem>();

            //ANCHOR CHECK
            foreach (var item in levelObjects)
            {
                //The object had this parent but the parent didn't know this object
                if (item.anchorParent != null && !item.anchorParent.HasChild(item))
                {
                    // One-sided link: the child names this parent, so the parent's list is made to
                    // include the child.
                    Debug.Log("Warning : parent '" + item.anchorParent.name + "' does not know child '" + item.name + "' (fixed)");
                    item.anchorParent.AddAnchoredChild(item);
                }

                List<LevelItem> anchoredChildren = item.GetAnchoredChildren();
                // Children already seen in this item's list, used to spot duplicate entries.
                List<LevelItem> anchoredChildrenAlreadyChecked = new List<LevelItem>();

                foreach (var child in anchoredChildren)
                {
                    //Children list contained NULL reference
                    if (child == null)
                    {
                        Debug.Log("Warning : parent '" + item.name + "' has NULL child (fixed)");
                        item.RemoveAnchoredChild(child);
                    }
                    else
                    {
                        if (child.anchorParent != item) //The child had a different parent. In this case, the item will remain a direct child for the parent's children list
                        {
                            Debug.Log("Warning : child '" + child.name + "' of '" + item.name + "' has different parent: '" + (child.anchorParent != null ? child.anchorParent.name : "null") + "' (fixed)");
                            // The child's own anchorParent wins, so this item drops the child from
                            // its list.
                            item.RemoveAnchoredChild(child);
                        }
                        
                        //The child was referenced twice in the parent's children list
                        if (anchoredChildrenAlreadyChecked.Contains(child))
                        {
                            Debug.Log("Warning : child '" + child.name + "' of '" + item.name + "' is referenced twice in parent's children list (fixed)");
                            item.RemoveAnchoredChild(child);
                        }
                        else
                        {
                            anchoredChildrenAlreadyChecked.Add(child);
                        }
                    }
                }
            }

            //Check if there is any children inception present in the hierarchy - Error (must be removed manually)
            foreach (var item in levelObjects)
            {
                // A cycle in the anchor links stops the whole refresh before bounds, numbering and
                // environment setup. The hierarchy must be fixed by hand.
                if(item.ExistsInChildren(item))
                {
                    Debug.Log("ERROR: Children inception detected! Refresh Canceled.");
                    return;
                }
            }


            foreach (var item in levelObjects)
            {
                // Roots only; each root is refreshed together with its chain.
                if(item.anchorParent == null)  //item has no parent
                {
                    //Refresh bounds and transform
                    item.RefreshWithChildren();
                }
            }

            // Three independent counters, each starting at 1 and running across all roots in
            // order. For example, two roots with 2 and 3 V2 checkpoints get 1–2 and 3–5.
            int currentCheckpoint_NR = 1;
            int currentCheckpointV1_NR = 1;
            int currentSpawnpoint_NR = 1;

            List<LevelItem> objects = new List<LevelItem>();

            //Re-number the objects in their right order
            foreach (var item in levelObjects)
            {
                //Only if the object is parent
                if(item.anchorParent == null)
                {
                    // The shared list is cleared for each root, so a root only numbers its own
                    // chain.
                    objects.Clear();
                    item.GetAnchoredChildrenRecursive(ref objects);

                    for(int i = 0; i < objects.Count; i++)
                    {
                        // Exact type match, so subclasses of these types are not numbered.
                        if(objects[i].GetType() == typeof(LevelCheckpointV2)) // new version
                        {
                            ((LevelCheckpointV2)objects[i]).SetCheckpointNumber(currentCheckpoint_NR);
                            // Moving each numbered object to the end of its siblings leaves
                            // siblings under one parent in numbering order.
                            objects[i].transform.SetAsLastSibling();
                            currentCheckpoint_NR++;
                        }
                        if (objects[i].GetType() == typeof(LevelCheckpoint)) //1.0 version
                        {
                            ((LevelCheckpoint)objects[i]).SetCheckpointNumber(currentCheckpointV1_NR);
                            objects[i].transform.SetAsLastSibling();
                            currentCheckpointV1_NR++;
                        }
                        else if (objects[i].GetType() == typeof(LevelSpawnpoint))
                        {
                            ((LevelSpawnpoint)objects[i]).SetSpawnpointNumber(currentSpawnpoint_NR);
                            objects[i].transform.SetAsLastSibling();
                            currentSpawnpoint_NR++;
                        }
                    }
                }
            }

            //Setup environment based on level type
            EnvironmentSetter environmentSetter = gameObject.GetOrAddComponent_<EnvironmentSetter>();
            // The setter is a temporary component. It applies the environment and is removed at
            // once.
            environmentSetter.environmentID = environmentID;
            environmentSetter.SetUpEnvironment();
            DestroyImmediate(environmentSetter);
        }

        /// <summary>This is done after any level editor functionality so it can strip off any data only needed in the level editor.
        /// Also forces this levels parameters on the parent object</summary>
        public string PrepareForGame() {
            string debugText = string.Empty;

            // Makes sure _mainLight is set before it is handed to Level.
            if (_parentLevelObject == null)
            {
                InitialSetup();
            }

            //Get or add component Level
            Level level = gameObject.GetOrAddComponent_<Level>();
            level.mainLight = _mainLight;

            //call PrepareForGame on level (pass Light to it and make sure everyteing that has the same type of light aims at level's arrow)
            level.PrepareForGame();

            //Call PrepareForGame on each level item
            LevelItem[] levelObjects = transform.GetComponentsInChildren<LevelItem>();

            foreach (var item in levelObjects) {
                // Items are prepared after Level.PrepareForGame has run.
                item.PrepareForGame();
            }


            //If game is played... set active keys and collectable groups
            if(Application.isPlaying)
            {
                // Only in play mode; in the editor, keys and groups stay as authored.
                SetActiveKeysToLevel(level);
                SetActiveCollectableGroupsToLevel(level);
            }

            //Verify if no key is wrongly placed
            string newDebugText = level.VerifyKeys();
            // Key problems are logged as errors, but they do not stop preparation or change the
            // returned text.
            if (newDebugText != string.Empty)
            {
                Debug.LogError("!!! VERIFY KEYS !!! (" + newDebugText + ")");
            }

            PrepareCustomMeshes();

            if (debugText != string.Empty) Debug.Log("Level preparation failed: \n" + debugText);
            return debugText;
        }

        /// <summary>
        /// Collects shared meshes of known objects by name. Terrain matches by prefix and the other
        /// kinds by exact name. A mesh used by both filter and collider is added twice.
        /// </summary>
        void PrepareCustomMeshes() {

            // Rebuilt on every call; the list is replaced, not appended to.
            customMeshes = new List<Mesh>();

            //A complete detailed list can be found in LevelItems
            Transform[] childItems = GetComponentsInChildren<Transform>(); 

            foreach (var item in childItems) {
                if (item.name.StartsWith("Terrain")) {
                    MeshFilter mf = item.GetComponent<MeshFilter>();
                    // On terrain, both the filter and the collider are optional.
                    if (mf != null) customMeshes.Add(mf.sharedMesh);

                    MeshCollider mc = item.GetComponent<MeshCollider>();
                    if (mc != null) customMeshes.Add(mc.sharedMesh);
                }
                else if (item.name.StartsWith("Push Box")) {
                    MeshFilter mf = item.GetComponent<MeshFilter>();
                    customMeshes.Add(mf.sharedMesh);
                }
                else if (item.name == "Moving Platform") {
                    MeshFilter mf = item.GetComponent<MeshFilter>();
                    customMeshes.Add(mf.sharedMesh);
                }
                else if (item.name == "CheckpointV2") {
                    CheckpointV2 cp = item.GetComponent<CheckpointV2>();

                    customMeshes.Add(cp.bobyMiddle.GetComponent<MeshFilter>().sharedMesh);
                    customMeshes.Add(cp.bobyEndLeft.GetComponent<MeshFilter>().sharedMesh);
                    customMeshes.Add(cp.bobyEndRight.GetComponent<MeshFilter>().sharedMesh);
                }
                else if (item.name == "FinishPlatform") {
                    FinishPlatform fp = item.GetComponent<FinishPlatform>();

                    customMeshes.Add(fp.bobyMiddle.GetComponent<MeshFilter>().sharedMesh);
                    customMeshes.Add(fp.bobyEndLeft.GetComponent<MeshFilter>().sharedMesh);
                    customMeshes.Add(fp.bobyEndRight.GetComponent<MeshFilter>().sharedMesh);
                }
                else if (item.name == "Object Spawner") {
                    ObjectSpawner os = item.GetComponent<ObjectSpawner>();
                    // Only box spawners add a mesh.
                    if (os.objectType == ObjectSpawner.ObjectType.box) {
                        customMeshes.Add (os.spawningObject.GetComponent<MeshFilter>().sharedMesh);
                    }
                }
            }
        }

        /// <summary>special function to call before exporting a level so all objects are packed into a single combined mesh</summary>
        void CombineTerrain() {
            // Exact name "Terrain" here, unlike the prefix match in PrepareCustomMeshes.
            List<GameObject> terrainObjects = new List<GameObject>();

            Transform[] childItems = transform.GetComponentsInChildren<Transform>();
            foreach (var item in childItems) { if (item.name == "Terrain") { terrainObjects.Add(item.gameObject); } }
            if (terrainObjects.Count > 0) {
                // Submeshes 0 to 3 are packed separately, each merged into one mesh, in the order
                // top, topSides, sides, bottom.
                GameObject combinedTop = PackGameObjects(terrainObjects, 0, true);
                GameObject combinedTopSides = PackGameObjects(terrainObjects, 1, true);
                GameObject combinedSides = PackGameObjects(terrainObjects, 2, true);
                GameObject combinedBottom = PackGameObjects(terrainObjects, 3, true);
                List<GameObject> combinedMeshes = new List<GameObject> { combinedTop, combinedTopSides, combinedSides, combinedBottom };

                // The four packs are combined without merging, so each becomes its own submesh
                // keeping its own material: four inputs give four submeshes and four materials.
                GameObject mergedSubMeshes = PackGameObjects(combinedMeshes, 0, false);
                mergedSubMeshes.name = "Terrain Combined";
                mergedSubMeshes.transform.parent = this.transform;

                mergedSubMeshes.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mergedSubMeshes.isStatic = true;

                // Only filter and renderer are removed; the terrain objects and any colliders
                // stay.
                foreach (var item in terrainObjects) {
                    DestroyImmediate(item.GetComponent<MeshFilter>());
                    DestroyImmediate(item.GetComponent<MeshRenderer>());
                }
                // The intermediate packs were created at scene root and are not needed after the
                // merge.
                DestroyImmediate(combinedTop);
                DestroyImmediate(combinedTopSides);
                DestroyImmediate(combinedSides);
                DestroyImmediate(combinedBottom);
            }
        }


        private void InitCollectableGroupsSettings() {

            var names = System.Enum.GetNames(typeof(CollectableGroups));

            // One slot per CollectableGroups name, all enabled with the dummy type. Arrays that
            // already exist keep their length if the enum later changes.
            collectableGroupsEnabledStates = new bool[names.Length];
            collectableGroupsTypes = new CollectableTypes[names.Length];

            for (int i = 0; i < names.Length; i++)
            {
                collectableGroupsEnabledStates[i] = true;
                collectableGroupsTypes[i] = CollectableTypes.dummy;
            }
        }

        private void ResetCollectableGroupsVisibility() {
            for (int i = 0; i < collectableGroupsEnabledStates.Length; i++) { collectableGroupsEnabledStates[i] = true; }
        }

        private void SetActiveCollectableGroupsToLevel(Level level) {

            // Index i is cast to CollectableGroups, so the arrays assume enum values 0..n-1 in
            // declaration order.
            for (int i = 0; i < collectableGroupsEnabledStates.Length; i++)
            { if (collectableGroupsEnabledStates[i]) level.SetActiveCollectableGroup((CollectableGroups)i, collectableGroupsTypes[i]); }
        }

        private void SetActiveKeysToLevel(Level level)
        {
            for (int i = 0; i < level.collectableKeys.Count; i++)
            {
                level.SetActiveCollectableKey(level.collectableKeys[i].difficulty, -1);
            }
        }

        /// <summary>Returns the number of childrens of the object's transform (including the object itself)</summary>
        private int GetObjectCount()
        {
            // Includes this object itself; inactive children are not counted.
            return this.transform.GetComponentsInChildren<Transform>().Length;
        }


        /// <summary>
        /// Does 1 DrawCall; Packs meshes of the submesh index given and creates a combined mesh of all given GameObjects
        /// </summary>
        public GameObject PackGameObjects(List<GameObject> gameObjects, List<int> subMeshIndexes, bool mergeSubMeshes = true)
        {
            // subMeshIndexes needs one entry per game object; entry i picks which submesh of
            // object i is copied.
            GameObject packedObjects = new GameObject("Packed Multiple");
            CombineInstance[] combine = new CombineInstance[gameObjects.Count];

            MeshFilter meshFilter = packedObjects.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = packedObjects.AddComponent<MeshRenderer>();

            Material[] materials = new Material[gameObjects.Count];

            for (int i = 0; i < gameObjects.Count; i++)
            {
                MeshFilter mf = gameObjects[i].GetComponent<MeshFilter>();
                // MeshFilter.mesh returns the filter's own mesh instance, creating and assigning a
                // copy on first access.
                combine[i].mesh = mf.mesh;
                combine[i].subMeshIndex = subMeshIndexes[i];
                // World matrices are baked in, so a packed object at the origin reproduces the
                // sources' placement. Reparenting with transform.parent keeps that world position.
                combine[i].transform = mf.transform.localToWorldMatrix;

                materials[i] = gameObjects[i].GetComponent<MeshRenderer>().sharedMaterial;
            }

            // When merging, all pieces become one submesh with the first object's material at the
            // chosen index. Otherwise piece i keeps object i's shared material.
            meshFilter.mesh.CombineMeshes(combine, mergeSubMeshes);

            if (mergeSubMeshes) { meshRenderer.sharedMaterial = gameObjects[0].GetComponent<MeshRenderer>().sharedMaterials[subMeshIndexes[0]]; }

            else { meshRenderer.sharedMaterials = materials; }

            return packedObjects;
        }

        /// <summary>
        /// Packs the same submesh index of all given GameObjects into a combined mesh
        /// </summary>
        public GameObject PackGameObjects(List<GameObject> gameObjects, int subMeshIndex = 0, bool mergeSubMeshes = true)
        {
            // Same as the list overload, but one submesh index is used for every object. That
            // index must exist in the first object's sharedMaterials.
            GameObject packedObjects = new GameObject("Packed " + subMeshIndex);
            CombineInstance[] combine = new CombineInstance[gameObjects.Count];

            MeshFilter meshFilter = packedObjects.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = packedObjects.AddComponent<MeshRenderer>();

            Material[] materials = new Material[gameObjects.Count];

            for (int i = 0; i < gameObjects.Count; i++)
            {
                MeshFilter mf = gameObjects[i].GetComponent<MeshFilter>();
                if (mf.mesh == null)
                {
                    GameObject copy = Instantiate(gameObjects[i]);
                    copy.transform.parent = null;
                }
                combine[i].mesh = mf.mesh;
                combine[i].subMeshIndex = subMeshIndex;
                combine[i].transform = mf.transform.localToWorldMatrix;

                materials[i] = gameObjects[i].GetComponent<MeshRenderer>().sharedMaterial;
            }

            meshFilter.mesh.CombineMeshes(combine, mergeSubMeshes);

            if (mergeSubMeshes) { meshRenderer.sharedMaterial = gameObjects[0].GetComponent<MeshRenderer>().sharedMaterials[subMeshIndex]; }

            else { meshRenderer.sharedMaterials = materials; }

            return packedObjects;
        }

    }
}
