/*
 * Stores level progress in a dictionary that the serialization callbacks flatten to an array for
 * JSON and rebuild by levelID after reading. The data is persisted under the "UserInventory"
 * user-preference key, with a JSON settings file as the fallback. A level must be unlocked before
 * SetBestTime can record a time for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenlanoV2
{
    public class v2_UserInventory : Fenlano.IStorable, ISerializationCallbackReceiver
    {
        // V2: Rewrite for serialization
        // The level data dictionary is serialized as an array of UserLevelData.

        private const string default_filename = "v2/UserInventory";
        /// <summary>
        /// Not serialized, so loading JSON never replaces the file name and path used for the
        /// fallback file.
        /// </summary>
        [NonSerialized] public string path = string.Empty;
        [NonSerialized] public string filename = default_filename;

        public string playerName;
        public int lastUsedSphereIndex;
        public int spheresCount;

        [NonSerialized]
        public Dictionary<int, v2_UserLevelData> levelData;

        [SerializeField] private v2_UserLevelData[] serializedLevelData;

        public v2_UserInventory() { levelData = new Dictionary<int, v2_UserLevelData>(); }

        public static v2_UserInventory CreateInstance(string filename = default_filename, string path = "")
        {
            v2_UserInventory instance = new v2_UserInventory();
            instance.path = path;
            instance.filename = filename;
            instance.Load();
            return instance;
        }

        public void UnlockLevel(int levelID, int levelVersion)
        {
            // Does nothing when the level is already unlocked, even if the version differs.
            if (!levelData.ContainsKey(levelID)) levelData[levelID] = new v2_UserLevelData(levelID, levelVersion);
        }

        public bool SetBestTime(int levelID, int levelVersion, int time, int stars)
        {
            bool doSetTime = false;
            // Unknown levels return false without creating an entry. A different stored version
            // accepts any time; otherwise the time must tie or beat the best, or the best must
            // still be 0. Example: with a best of 5000, a time of 4800 or 5000 is stored and 5200
            // is not.
            if (levelData.ContainsKey(levelID))
            {
                if (levelData[levelID].levelVersion != levelVersion) { doSetTime = true; }
                else if (time <= levelData[levelID].GetBestTime() || levelData[levelID].GetBestTime() == 0)
                {
                    doSetTime = true;
                }
            }
            if (doSetTime)
            {
                // Stars are replaced along with the time, even when the new count is lower.
                levelData[levelID].levelVersion = levelVersion;
                levelData[levelID].bestTime = time;
                levelData[levelID].stars = stars;
                return true;
            }
            return false;
        }
        
        public void Save()
        {
            string json = JsonUtility.ToJson(this, true);
            UserPrefs.SetString("UserInventory", json);
        }

        public void Load()
        {
            string json;

            // Same key as v1_UserInventory; without it the fallback file is loaded and then saved
            // under the key.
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
                serializedLevelData = new v2_UserLevelData[levelData.Count];
                foreach (KeyValuePair<int, v2_UserLevelData> entry in levelData)
                {
                    serializedLevelData[index++] = entry.Value;
                }
            }
        }

        public void OnAfterDeserialize()
        {
            // Deserialize SERIALIZED LevelData Array into DESERIALIZED LevelData Dictionary
            levelData = new Dictionary<int, v2_UserLevelData>();
            if (serializedLevelData != null)
            {
                var size = serializedLevelData.Length;
                for (int index = 0; index < size; index++)
                {
                    // A repeated levelID makes Add throw.
                    levelData.Add(serializedLevelData[index].levelID, serializedLevelData[index]);
                }
            }
        }

        public void DebugLogLevelData()
        {
            string str = "LevelData: ";
            foreach (KeyValuePair<int, v2_UserLevelData> pair in levelData)
            {
                str += "\n\tLevelID: " + pair.Key;
                str += "\n\t\tBest: " + pair.Value.GetBestTime();
            }
            str += "\n";
            Debug.Log(str);
        }
    }
}
