/*
 * Holds a player's progress and sphere slots and stores them as JSON under the "UserInventory"
 * user-preference key. When no such entry exists it falls back to a JSON settings file. The level
 * dictionary and the sphere slot array are not serialized directly: the serialization callbacks
 * copy them into flat arrays before writing and rebuild them after reading. CreateInstance sets
 * the file name and path, then loads at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenlanoV1
{
    public class v1_UserInventory : Fenlano.IStorable, ISerializationCallbackReceiver
    {
        // V1: Rewrite for serialization - Remove dictionaries, make all arrays of classes with their cloned values, 
        // instead of arrays of values and serializing the clone for each.
        // Also, we need an array for the spheres we own and unlocked, without the nulls.

        private const string default_filename = "v1/UserInventory";
        public string playerName;
        public int xpPoints;
        public int coins;
        public int diamonds;
        public int tickets;
        public int lastUsedSphereIndex;
        public int xpLevelCheck;
        public v1_MissionData missionData;

        /// <summary>
        /// Runtime form keyed by levelID; serializedLevelData carries the same entries in JSON.
        /// </summary>
        [NonSerialized]
        public Dictionary<int, v1_UserLevelData> levelData;
        
        /// <summary>
        /// Slot array that may contain null gaps; serializedFenlanoSphereData stores only the
        /// occupied slots.
        /// </summary>
        [NonSerialized]
        public v1_FenlanoSphereData[] spheres;

        public v1_UserLevelData[] serializedLevelData;
        public v1_FenlanoSphereData[] serializedFenlanoSphereData;

        public string path = string.Empty;
        public string filename = default_filename;

        public int xpLevel { get { return 0; } }
        public v1_UserInventory() { levelData = new Dictionary<int, v1_UserLevelData>(); }

        public static v1_UserInventory CreateInstance(string filename = default_filename, string path = "")
        {
            v1_UserInventory instance = new v1_UserInventory();
            instance.path = path;
            instance.filename = filename;
            instance.Load();
            return instance;
        }

        /// <summary>
        /// Sets fixed starting amounts, three empty sphere slots, and level data for level 1 only.
        /// </summary>
        public void TemporarySetDefault()
        {
            coins = 2000;
            diamonds = 500;
            xpPoints = 1400;
            lastUsedSphereIndex = -1;

            spheres = new v1_FenlanoSphereData[3];

            levelData = GetDummyUserLevelData();
        }

        private Dictionary<int, v1_UserLevelData> GetDummyUserLevelData()
        {
            Dictionary<int, v1_UserLevelData> rVal = new Dictionary<int, v1_UserLevelData>();
            // Runs only for i = 1, so the dictionary holds a single entry.
            for (int i = 1; i < 2; i++)
            {
                rVal[i] = CreateUserLevelData(i);
            }
            return rVal;
        }

        private v1_UserLevelData CreateUserLevelData(int levelID)
        {
            return new v1_UserLevelData(levelID);
        }

        public void UnlockLevel(int levelID)
        {
            // Does nothing if the level is already present, so existing times survive.
            if (!levelData.ContainsKey(levelID))
            {
                levelData[levelID] = CreateUserLevelData(levelID);
            }
        }

        private void CreateDefaultJson()
        {
            TemporarySetDefault();
            // Writes the default inventory to the settings file that Load falls back on.
            string json = JsonUtility.ToJson(this, true);
            JsonSettingsManager.Save(json, filename, path);
        }

        public void Save()
        {
            string json = JsonUtility.ToJson(this, true);
            // v2_UserInventory reads and writes this same key.
            UserPrefs.SetString("UserInventory", json);
        }

        public void Load()
        {
            string json;

            // With no stored entry the settings file is read, then saved under the key that this
            // branch reads.
            if (UserPrefs.HasKey("UserInventory"))
            {
                json = UserPrefs.GetString("UserInventory", string.Empty);
                JsonUtility.FromJsonOverwrite(json, this);
            }
            else
            {
                json = JsonSettingsManager.Load(filename, path);
                JsonUtility.FromJsonOverwrite(json, this);
                Save();
            }
        }
        
        public void OnBeforeSerialize()
        {
            int index = 0;
            // Serialize DESERIALIZED LevelData Dictionary into SERIALIZABLE LevelData Array
            if (levelData != null)
            {
                // Dictionary order is not relied on: each entry keeps its levelID, which
                // OnAfterDeserialize uses as the key.
                serializedLevelData = new v1_UserLevelData[levelData.Count];
                foreach (KeyValuePair<int, v1_UserLevelData> entry in levelData)
                {
                    serializedLevelData[index++] = entry.Value;
                }
            }
            
            // Serialize DESERIALIZED spheres into SERIALIZABLE spheres without nulls 
            index = 0;
            // spheres is null after deserializing data that had no serializedFenlanoSphereData;
            // it then counts as having no slots.
            int topSpheresIndex = spheres != null ? spheres.Length : 0;
            // Example: spheres [A, null, B] gives [A, B, null] after the loop, and the resize
            // trims it to [A, B].
            serializedFenlanoSphereData = new v1_FenlanoSphereData[topSpheresIndex];
            for(int i=0; i<topSpheresIndex; i++)
            {
                if(spheres[i] != null)
                {
                    serializedFenlanoSphereData[index++] = spheres[i];
                }
            }
            Array.Resize<v1_FenlanoSphereData>(ref serializedFenlanoSphereData, index);
        }

        public void OnAfterDeserialize()
        {
            // Deserialize SERIALIZED LevelData Array into DESERIALIZED LevelData Dictionary
            levelData = new Dictionary<int, v1_UserLevelData>();
            if (serializedLevelData != null)
            {
                var size = serializedLevelData.Length;
                for (int index = 0; index < size; index++)
                {
                    // Two entries with the same levelID make Add throw.
                    levelData.Add(serializedLevelData[index].levelID, serializedLevelData[index]);
                }
            }

            if(serializedFenlanoSphereData != null)
            {
                // Always five slots, and each stored sphere returns to its own slotIndex, which
                // must be from 0 to 4. When the array is null, spheres keeps its current value.
                spheres = new v1_FenlanoSphereData[5];
                for(int i=0; i<serializedFenlanoSphereData.Length; i++)
                {
                    spheres[serializedFenlanoSphereData[i].slotIndex] = serializedFenlanoSphereData[i];
                }
            }
        }

        public void DebugLogLevelData()
        {
            string str = "LevelData: ";
            foreach (KeyValuePair<int, v1_UserLevelData> pair in levelData)
            {
                str += "\n\tLevelID: " + pair.Key;
                str += "\n\t\tBest: " + pair.Value.GetBestTime();
            }
            str += "\n";
            Debug.Log(str);
        }
    }
}
