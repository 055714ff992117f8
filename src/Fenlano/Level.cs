/*
 * Runs a loaded level and broadcasts its lifecycle through static events that checkpoints, keys
 * and collectables subscribe to. The expected order is PrepareForGame, then the
 * SetActiveCollectableKey, SetActiveCollectableGroup and SetEnvironment configuration calls, then
 * Init. Init's coroutine waits for Start, applies the environment, keeps or drops keys and
 * collectables by that configuration, fires OnLevelInit, and fires OnLoaded a frame later. During
 * play, trigger colliders are resolved to checkpoints and spawnpoints by linear scan and to keys
 * and collectables through dictionaries. Every checkpoint change refreshes the finish platform.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CaltaLia;

namespace Fenlano
{
    public class Level : CustomMonoBehaviour, ILevel, ILoadable
    {
        public delegate void EnvironmentChangedEventHandler(int environmentID);
        /// <summary>
        /// All of these events are static, so they are shared by every Level instance and outlive
        /// it.
        /// </summary>
        public static event EnvironmentChangedEventHandler OnEnvironmentChanged;

        public delegate void PauseEventHandler(bool state);
        public static event PauseEventHandler OnLevelPause;
        public static event System.Action OnLevelInit;
        public static event System.Action OnLevelReset;
        public static event System.Action OnLevelStart;
        public static event System.Action OnLevelDestroy;

        private int environmentID;
        public Light mainLight;

        public bool hasSpawnPointStart;
        public OrientedPoint spawnPointStart;
        public bool hasSpawnPointDebug;
        public OrientedPoint spawnPointDebug;

        public FinishPlatform finishPlatform;

        public List<Checkpoint> checkpoints;
        public List<CheckpointV2> checkpointsV2;
        public List<Spawnpoint> spawnpoints;
        public List<CollectableKey> collectableKeys;
        /// <summary>
        /// Maps difficulty to levelID as set through SetActiveCollectableKey; SetupKeys reads it.
        /// </summary>
        private Dictionary<int, int> activeCollectableKeys;
        /// <summary>
        /// Holds only the keys SetupKeys kept, indexed by trigger collider for CollectKey.
        /// </summary>
        private Dictionary<Collider, CollectableKey> currentCollectableKeys;
        public List<CollectableContainer> collectableContainers;
        /// <summary>
        /// Maps each group to the collectable type that its containers should load.
        /// </summary>
        private Dictionary<CollectableGroups, CollectableTypes> activeCollectableGroups;
        /// <summary>
        /// Entries are never removed, so collected pickups still count in GetCollectablesCount.
        /// </summary>
        private Dictionary<Collider, Collectable> currentCollectables;

        private bool started;

        #region ILoadable

        public event Action OnLoaded;
        public event ILevelDelegates.SoundEmitterCreated OnSoundEmitterCreated;
        #endregion

        #region Init

        private void Awake()
        {
            // These dictionaries exist only from Awake onward; SetActiveCollectableKey and
            // SetActiveCollectableGroup must come after it.
            this.activeCollectableKeys = new Dictionary<int, int>();
            this.currentCollectableKeys = new Dictionary<Collider, CollectableKey>();

            this.activeCollectableGroups = new Dictionary<CollectableGroups, CollectableTypes>();
            this.currentCollectables = new Dictionary<Collider, Collectable>();

            // Relays the global SoundEmitter event through this level's OnSoundEmitterCreated;
            // OnDestroy unsubscribes.
            SoundEmitter.SoundEmitterCreated += FireSoundEmitterCreated;
        }

        private void Start()
        {
            this.started = true;
        }

        private void OnDestroy()
        {
            SoundEmitter.SoundEmitterCreated -= FireSoundEmitterCreated;
        }

        private void FireSoundEmitterCreated(SoundEmitter emitter)
        {
            if (OnSoundEmitterCreated != null)
                OnSoundEmitterCreated(emitter);
        }

        private IEnumerator InitCoroutine()
        {
            // Yields a frame at a time until Start has set the flag, so Init may be called before
            // Start.
            while (!started)
                yield return null;

            //Apply environment
            var environmentSetter = this.gameObject.GetOrAddComponent_<EnvironmentSetter>();
            environmentSetter.level = this;
            environmentSetter.environmentID = environmentID;
            environmentSetter.SetUpEnvironment();

            //Apply collectables
            this.SetupKeys();
            this.SetupCollectables();

            // OnLevelInit fires one frame after setup and OnLoaded one frame later still, so
            // OnLoaded listeners run after the OnLevelInit handlers.
            yield return null;
            if (Level.OnLevelInit != null)
                Level.OnLevelInit();

            yield return null;
            if (OnLoaded != null)
                OnLoaded();
        }
        #endregion

        public void PrepareForGame()
        {
            // Replaces every list with a new empty one and zeroes both spawn points; the has-flags
            // are left unchanged.
            spawnPointStart = OrientedPoint.zero;
            spawnPointDebug = OrientedPoint.zero;

            this.checkpointsV2 = new List<CheckpointV2>();
            this.checkpoints = new List<Checkpoint>();
            this.spawnpoints = new List<Spawnpoint>();
            this.collectableKeys = new List<CollectableKey>();
            this.collectableContainers = new List<CollectableContainer>();
        }

        #region FinishPlatform

        private void UpdateFinishPlatformForCheckpointsState()
        {
            if(this.finishPlatform != null)
            {
                // The locks come from the original checkpoints only, while activation needs both
                // kinds. For example, 3 checkpoints and 2 V2 checkpoints give 3 indicators, and
                // the platform activates only when all 5 are active.
                this.finishPlatform.SetLocks(GetCheckpointsState());
                this.finishPlatform.SetActivated(AllCheckpointsActivated());
            }
        }
        #endregion

        #region Collectables

        private void SetupKeys()
        {
            //check the level for each key and if the key as well as the level are defined, remove
            //the key if it is the wrong one. If everything is correct, store the key in a list
            //of current keys related to the level.
            for (int i = 0; i < this.collectableKeys.Count; i++)
            {
                // With an active map of {0: 12}, a key of difficulty 0 gets levelID 12, and a key
                // of difficulty 1 is destroyed at the end of the frame.
                if (this.activeCollectableKeys.ContainsKey(this.collectableKeys[i].difficulty))
                {
                    this.collectableKeys[i].levelID = this.activeCollectableKeys[this.collectableKeys[i].difficulty];
                    this.currentCollectableKeys[this.collectableKeys[i].triggerCollider] = this.collectableKeys[i];
                }
                else
                {
                    Destroy(this.collectableKeys[i].gameObject);
                }
            }
        }

        private void SetupCollectables()
        {
            //for ech set the appropriate asset and store it with its collider for reference
            for (int i = 0; i < collectableContainers.Count; i++)
            {
                // A container whose group is inactive is destroyed whole. Otherwise the
                // collectable field is only set by LoadCollectable, so it must be loaded before it
                // is registered and styled.
                if (activeCollectableGroups.ContainsKey(this.collectableContainers[i].collectableGroup))
                {
                    this.collectableContainers[i].LoadCollectable(activeCollectableGroups[this.collectableContainers[i].collectableGroup]);
                    this.currentCollectables[this.collectableContainers[i].collectable.trigger] = this.collectableContainers[i].collectable;
                    this.collectableContainers[i].collectable.SetAppearanceForGroup(this.collectableContainers[i].collectableGroup);
                }
                else
                {
                    Destroy(collectableContainers[i].gameObject);
                }
            }
        }
        #endregion

        #region Environment

        public void ApplyEnvironment(int environmentID)
        {
            this.environmentID = environmentID;
            // Unlike SetEnvironment, this also notifies listeners.
            if (OnEnvironmentChanged != null)
                OnEnvironmentChanged(environmentID);
        }

        #endregion

        public string VerifyKeys()
        {
            string missing = string.Empty;
            string duplicates = string.Empty;

            // Expects each difficulty from 0 to n-1 exactly once, where n is the key count. For
            // difficulties [0, 0, 2], 0 is a duplicate and 1 is missing, giving " Missing keys: 1
            // Duplicate keys: 0". Difficulties of n or more are never counted, and a valid set
            // returns an empty string.
            for (int i = 0, final = this.collectableKeys.Count; i < final; i++)
            {
                int num = 0;
                for (int j = 0; j < final; j++)
                {
                    if (this.collectableKeys[j].difficulty == i)
                        num++;
                }

                if (num == 0)
                    missing += i + ", ";

                if (num > 1)
                    duplicates += i + ", ";
            }

            string result = string.Empty;

            if (missing != string.Empty)
                result += " Missing keys: " + missing.Substring(0, missing.Length - 2);

            if (duplicates != string.Empty)
                result += " Duplicate keys: " + duplicates.Substring(0, duplicates.Length - 2);

            return result;
        }

        public void SetActiveCollectableKey(int difficulty, int levelID)
        {
            // The indexer overwrites, so the last call for a difficulty wins.
            this.activeCollectableKeys[difficulty] = levelID;
        }

        public void SetActiveCollectableGroup(CollectableGroups collectableGroup, CollectableTypes collectableType)
        {
            this.activeCollectableGroups[collectableGroup] = collectableType;
        }

        public void SetEnvironment(int environmentID)
        {
            this.environmentID = environmentID;
        }

        #region ILevel

        public void Init()
        {
            StartCoroutine(this.InitCoroutine());
        }

        public void ResetLevel()
        {
            // Listeners reset first, so the platform is rebuilt from the checkpoints' reset
            // states.
            if (Level.OnLevelReset != null)
                Level.OnLevelReset();

            UpdateFinishPlatformForCheckpointsState();
        }

        public void StartLevel()
        {
            if (Level.OnLevelStart != null)
                Level.OnLevelStart();
        }

        public void Pause(bool state)
        {
            if (OnLevelPause != null)
            {
                OnLevelPause(state);
            }
        }

        public void Destroy()
        {
            // Fires while the level object still exists; the destruction itself happens at the end
            // of the frame.
            if (Level.OnLevelDestroy != null)
                Level.OnLevelDestroy();

            GameObject.Destroy(this.gameObject);
        }

        public Dictionary<CollectableTypes,int> GetCollectablesCount()
        {
            Dictionary<CollectableTypes, int> count = new Dictionary<CollectableTypes, int>();

            Dictionary<Collider, Collectable>.ValueCollection valueColl = this.currentCollectables.Values;

            foreach (var c in valueColl)
            {
                // Tallies by type; for example, two pickups of one type and one of another give
                // counts of 2 and 1.
                if (!count.ContainsKey(c.type))
                    count[c.type] = 0;

                count[c.type] += 1;
            }
            
            return count;
        }

        public Light GetMainLight()
        {
            return this.mainLight;
        }

        public OrientedPoint GetFinishPoint()
        {
            if (this.finishPlatform != null)
            {
                return this.finishPlatform.GetFinishPoint();
            }

            return OrientedPoint.zero;
        }

        public OrientedPoint GetStartSpawnPoint()
        {
            // A debug spawn overrides the start spawn; with neither set, the fallback is (0, 0.7,
            // 0) with no rotation.
            if (this.hasSpawnPointDebug)
                return spawnPointDebug;

            if (this.hasSpawnPointStart)
                return spawnPointStart;

            return new OrientedPoint(new Vector3(0, 0.7f, 0), Quaternion.identity);
        }

        public OrientedPoint GetSpawnpoint(Collider spawnpointCollider)
        {
            for (int i = 0; i < this.spawnpoints.Count; i++)
            {
                if (this.spawnpoints[i].triggerCollider == spawnpointCollider)
                    return this.spawnpoints[i].spawnPoint;
            }

            // An unknown collider logs an error and returns OrientedPoint.zero, whereas
            // GetSpawnpointNumber returns -1 without logging.
            Debug.LogError("GetSpawnpoint() -> No spawnpoint found for collider: " + spawnpointCollider.name);
            return OrientedPoint.zero;
        }

        public int GetSpawnpointNumber(Collider spawnpointCollider)
        {
            for (int i = 0; i < this.spawnpoints.Count; i++)
            {
                if (this.spawnpoints[i].triggerCollider == spawnpointCollider)
                    return this.spawnpoints[i].spawnpointNumber;
            }

            return -1;
        }

        public OrientedPoint GetSpawnpointByIndex_Debug(int index)
        {
            // Does no bounds check; the index must be below GetNumberOfSpawnPoints_Debug().
            return this.spawnpoints[index].spawnPoint;
        }

        public int GetNumberOfSpawnPoints_Debug()
        {
            return this.spawnpoints.Count;
        }

        public void SetSpawnpointActivated(Collider spawnpointCollider, bool state)
        {
            // Activating one spawnpoint deactivates all the others; deactivating changes only the
            // matching one.
            for (int i = 0; i < this.spawnpoints.Count; i++)
            {
                if (this.spawnpoints[i].triggerCollider == spawnpointCollider)
                {
                    this.spawnpoints[i].SetActivated(state);
                }
                else if (state)
                {
                    this.spawnpoints[i].SetActivated(false);
                }
            }
        }

        public void SetCheckpointActivated(Collider checkpointCollider, bool state)
        {
            // The loop does not break, so every checkpoint sharing the collider is updated.
            for (int i = 0; i < this.checkpoints.Count; i++)
            {
                if (this.checkpoints[i].triggerCollider == checkpointCollider)
                    this.checkpoints[i].SetActivated(state);
            }

            UpdateFinishPlatformForCheckpointsState();
        }

        public int GetCheckpointNumber(Collider checkpointCollider)
        {
            for (int i = 0; i < checkpoints.Count; i++)
            {
                if (checkpoints[i].triggerCollider == checkpointCollider)
                    return checkpoints[i].checkpointNumber;
            }

            Debug.LogError("GetCheckpointNumber() -> No checkpoint found for collider: " + checkpointCollider.name);
            return -1;
        }

        public bool[] GetCheckpointsState()
        {
            // Index i follows list order and becomes key indicator i on the finish platform.
            bool[] checkpointsState = new bool[checkpoints.Count];
            for (int i = 0; i < checkpoints.Count; i++)
            {
                checkpointsState[i] = checkpoints[i].isActivated;
            }
            return checkpointsState;
        }

        public void SetCheckpointV2Activated(Collider checkpointCollider, bool state)
        {
            for (int i = 0; i < checkpointsV2.Count; i++)
            {
                if (checkpointsV2[i].triggerCollider == checkpointCollider)
                    checkpointsV2[i].SetActivated(state);
            }

            UpdateFinishPlatformForCheckpointsState();
        }

        public bool IsCheckpointV2Spawnpoint(Collider checkpointCollider)
        {
            for (int i = 0; i < checkpointsV2.Count; i++)
            {
                if (checkpointsV2[i].triggerCollider == checkpointCollider)
                    return checkpointsV2[i].isSpawnpoint;
            }

            // An unknown collider returns false without logging.
            return false;
        }

        public OrientedPoint GetCheckpointV2Spawnpoint(Collider checkpointCollider)
        {
            for (int i = 0; i < checkpointsV2.Count; i++)
            {
                if (checkpointsV2[i].triggerCollider == checkpointCollider)
                    return checkpointsV2[i].spawnpoint;
            }

            Debug.LogError("GetCheckpointV2Spawnpoint() -> No checkpoint found for collider: " + checkpointCollider.name);
            return OrientedPoint.zero;
        }

        public int GetCheckpointV2Number(Collider checkpointCollider)
        {
            for (int i = 0; i < checkpointsV2.Count; i++)
            {
                if (checkpointsV2[i].triggerCollider == checkpointCollider)
                    return checkpointsV2[i].checkpointNumber;
            }

            Debug.LogError("GetCheckpointV2Number() -> No checkpoint found for collider: " + checkpointCollider.name);
            return -1;
        }

        public CollectableTypes CollectCollectable(Collider collectableCollider)
        {
            // The Dictionary indexer throws KeyNotFoundException if the collider was not
            // registered in SetupCollectables.
            this.currentCollectables[collectableCollider].Collect();
            return currentCollectables[collectableCollider].type;
        }

        public bool AllCheckpointsActivated()
        {
            for (int i = 0; i < checkpoints.Count; i++)
            {
                // Empty lists pass, so a level with no checkpoints counts as all activated.
                if (!checkpoints[i].isActivated)
                    return false;
            }

            for (int i = 0; i < checkpointsV2.Count; i++)
            {
                if (!checkpointsV2[i].isActivated)
                    return false;
            }

            return true;
        }

        public void SetAllCheckpointsActivated()
        {
            for (int i = 0; i < checkpoints.Count; i++)
            {
                checkpoints[i].SetActivated(true);
            }

            for (int i = 0; i < checkpointsV2.Count; i++)
            {
                checkpointsV2[i].SetActivated(true);
            }

            // The platform is refreshed once after every checkpoint is set, not after each one.
            UpdateFinishPlatformForCheckpointsState();
        }

        public int CollectKey(Collider keyCollider)
        {
            // Throws KeyNotFoundException for a key that SetupKeys did not keep.
            this.currentCollectableKeys[keyCollider].Collect();
            return this.currentCollectableKeys[keyCollider].levelID;
        }

        public int GetId()
        {
            return this.id;
        }

        /// <summary>
        /// Stays -1 until something assigns it.
        /// </summary>
        public int id = -1;
        #endregion
    }
}
