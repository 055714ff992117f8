using System;
using System.Collections.Generic;
using CaltaLia;
using UnityEngine;
using UnityEngine.SceneManagement;
#if FENLANO_DEBUG
using UnityEditor;
#endif

namespace Fenlano
{
    //================= FENLANO SPHERE DATA ===============
    [Serializable]
    public class FenlanoSphereData
    {
        public FenlanoSphereModels model;
        public float topSpeed;
        public float handling;
        public int slotIndex = -1;

        //================= INIT 1 ===================
        //================ CONSTRUCTOR ===============
        public FenlanoSphereData() { }

        public void Init(int slotID, FenlanoSphereModels model, float topSpeed, float handling)
        {
            slotIndex = slotID;
            this.model = model;
            this.topSpeed = topSpeed;
            this.handling = handling;
        }
    }



    //================= LEVEL DATA ==================

    [Serializable]
    public class UserLevelData
    {
        public int levelVersion;
        public int stars;
        public int bestTime;
        public int levelID = -1;

        //================= INIT 1 =================
        public UserLevelData(int levelID, int levelVersion)
        {
            this.levelID = levelID;
            this.levelVersion = levelVersion;
            bestTime = 0;
            stars = 0;
        }

        //================= INIT 2 =================
        public UserLevelData Clone()
        {
            UserLevelData copy = new UserLevelData(levelID, levelVersion);
            copy.bestTime = bestTime;
            copy.stars = stars;

            return copy;
        }

        //============= GET BEST TIME ==============
        public int GetBestTime()
        {
            return bestTime;
        }
    }


    //==================== USER ================
    public class UserInventory : IStorable, ISerializationCallbackReceiver
    {
        [NonSerialized]
        public string path = String.Empty;
        [NonSerialized]
        public string filename = default_filename;
        private const string default_filename = "UserInventory";

        public bool adsRemoved;
        public string playerName;
        [NonSerialized]
        public Dictionary<int, UserLevelData> levelData;
        public int lastUsedSphereIndex;
        public int spheresCount;

        [SerializeField]
        UserLevelData[] serializedLevelData;
        // this is for serialization

        //==================== INIT 1,2,3 ====================
        public UserInventory()
        {
            levelData = new Dictionary<int, UserLevelData>();
        }

        public static UserInventory CreateInstance()
        {
            UserInventory userInventory = new UserInventory();

            userInventory.path = String.Empty;
            userInventory.filename = default_filename;
            userInventory.Load();

            return userInventory;
        }

        //=========== USER LEVEL DATA ===========
        public void UnlockLevel(int levelID, int levelVersion)
        {
            if (!levelData.ContainsKey(levelID))
            {
                levelData[levelID] = new UserLevelData(levelID, levelVersion);
            }
        }

        public bool SetBestTime(int levelID, int levelVersion, int time, int stars)
        {
            bool update = false;

            if (levelData.ContainsKey(levelID))
            {
                if (levelData[levelID].levelVersion != levelVersion)
                {
                    update = true;
                }
                else if (time <= levelData[levelID].GetBestTime() || levelData[levelID].GetBestTime() == 0)
                {
                    update = true;
                }
            }

            if (update)
            {
                levelData[levelID].levelVersion = levelVersion;
                levelData[levelID].bestTime = time;
                levelData[levelID].stars = stars;
                return true;
            }
            return false;
        }

        //================ SAVE ================
        public void Save()
        {
            string json = JsonUtility.ToJson(this, true);
            UserPrefs.SetString(default_filename, json);
        }


        //================= LOAD =================

        public void Load()
        {
            string json = String.Empty;

            // Check user inventory in player preferences
            if (UserPrefs.HasKey(default_filename))
            {
                json = UserPrefs.GetString(default_filename, String.Empty);
                JsonUtility.FromJsonOverwrite(json, this);
            }
            else
            {
                // If inventory file is present we load it and save it in player prefs
                json = JsonSettingsManager.Load(filename, path);
                JsonUtility.FromJsonOverwrite(json, this);

                // Save user inventory in player preferences
                Save();
            }
        }

        //=================== SERIALIZATION CALLBACKS ===========

        // Unity can't serialize Dictionaries
        // These methods are called before serialization and after deserialization to build a serializable structure between Dictionaries.
        public void OnBeforeSerialize()
        {
            int i = 0;
            if (levelData != null)
            {
                serializedLevelData = new UserLevelData[levelData.Count];
                foreach (KeyValuePair<int, UserLevelData> userLevelData in levelData)
                {
                    serializedLevelData[i++] = userLevelData.Value;
                }
            }
        }

        public void OnAfterDeserialize()
        {
            levelData = new Dictionary<int, UserLevelData>();

            if (serializedLevelData != null)
            {
                int len = serializedLevelData.Length;
                for (int i = 0; i < len; i++)
                {
                    levelData.Add(serializedLevelData[i].levelID, serializedLevelData[i]);
                }
            }
        }

        public void DebugLogLevelData()
        {
            string s = "LevelData: ";

            foreach (KeyValuePair<int, UserLevelData> userLevelData in levelData)
            {
                s += "\n\tLevelID: " + userLevelData.Key;
                s += "\n\t\tVersion: " + userLevelData.Value.levelVersion;
                s += "\n\t\tBest: " + userLevelData.Value.GetBestTime();
                s += "\n\t\tStars: " + userLevelData.Value.stars;
            }
            s += "\n";
            UnityEngine.Debug.Log(s);
        }
    }



    // This is just to convert from versions 1_0_x to 1_1_x
    public static class UserDataHandler
    {
        private enum InventoryVersion { v1, v2, actual }

        //================ CHECK USER INVENTORY =================
        public static void CheckUserInventory()
        {
            // Check if it's a new app update
            if (UserPrefs.isNewVersion)
            {
                // Update user data structure
                InventoryVersion currentInventory = GetInvetoryVersion_Android(UserPrefs.previousAppVersion);
                
                ConvertUserInventory(currentInventory);

                CheckLevelVersion();

                UserPrefs.Save();
            }
        }

        private static InventoryVersion GetInvetoryVersion_iOS(string appVersion)
        {
            if (appVersion != String.Empty)
            {
                int version = Utils.ConvertVersionToInt(appVersion);
                if (version <= Utils.ConvertVersionToInt("1.0.5"))
                    return InventoryVersion.v1;
                if (version == Utils.ConvertVersionToInt("1.0.6"))
                    return InventoryVersion.v2;
            }

            return InventoryVersion.actual;
        }

        private static InventoryVersion GetInvetoryVersion_Android(string appVersion)
        {
            return InventoryVersion.actual;
        }

        private static void CheckLevelVersion()
        {
            LevelSettingsData levelSettingsData = LevelSettingsData.CreateInstance("LevelSettingsData", String.Empty);

            UserInventory userInventory = UserInventory.CreateInstance();

            foreach (int levelID in userInventory.levelData.Keys)
            {
                if (userInventory.levelData[levelID].levelVersion != levelSettingsData.levelData[levelID].levelVersion)
                {
                    if (userInventory.levelData[levelID].bestTime > 0)
                    {
                        userInventory.levelData[levelID].bestTime = 0;
                        userInventory.levelData[levelID].stars = 0;
                    } else {
                        userInventory.levelData[levelID].levelVersion = levelSettingsData.levelData[levelID].levelVersion;
                    }
                }
            }

            userInventory.Save();

        }

        //================ CONVERT USER INVENTORY =================
        private static void ConvertUserInventory(InventoryVersion currentInventoryVersion)
        {
            // Update data structure
            if (currentInventoryVersion == InventoryVersion.v1)
            {
                ConvertFromV1toV2();
                ConvertUserInventory(InventoryVersion.v2);
            }
            else if (currentInventoryVersion == InventoryVersion.v2)
            {
                ConvertFromV2toActual();
            }
        }

        // Convert V1_0_0 to V1_0_1
        private static void ConvertFromV1toV2()
        {
            // Load V1 data structures
            FenlanoV1.v1_UserInventory userInventoryV100 = FenlanoV1.v1_UserInventory.CreateInstance("v1/UserInventory", String.Empty);

            DeleteCurrentStoredUserInventory();

            // Save user inventory V101_0_0
            FenlanoV2.v2_UserInventory userInventoryV110 = FenlanoV2.v2_UserInventory.CreateInstance("v2/UserInventory", String.Empty);

            userInventoryV110.playerName = userInventoryV100.playerName;

            userInventoryV110.Save();

            Log("User inventory converted from V1 to V2");
        }

        // Convert V1_0_1 to ACTUAL
        private static void ConvertFromV2toActual()
        {
            FenlanoV2.v2_UserInventory v2UserInventory = FenlanoV2.v2_UserInventory.CreateInstance("v2/UserInventory", String.Empty);

            DeleteCurrentStoredUserInventory();

            UserInventory newUserInventory = UserInventory.CreateInstance();

            newUserInventory.adsRemoved = false;

            newUserInventory.playerName = v2UserInventory.playerName;
            newUserInventory.lastUsedSphereIndex = v2UserInventory.lastUsedSphereIndex;
            newUserInventory.spheresCount = v2UserInventory.spheresCount;

            foreach (int id in v2UserInventory.levelData.Keys)
            {
                FenlanoV2.v2_UserLevelData v2UserLevelData = v2UserInventory.levelData[id];

                newUserInventory.levelData[id] = new UserLevelData(v2UserLevelData.levelID, v2UserLevelData.levelVersion);
                newUserInventory.levelData[id].bestTime = v2UserLevelData.bestTime;
                newUserInventory.levelData[id].stars = v2UserLevelData.stars;
            }

            newUserInventory.Save();

            Log("User inventory converted from V2 to ACTUAL");
        }

        private static void DeleteCurrentStoredUserInventory()
        {
            // Delete current user inventory from player Preferences
            UserPrefs.DeleteKey("UserInventory");
        }

        //================= V 1.0.0 ===================
        // Previously used to convert 1_0_0 to 1_0_1
        private static UserInventory LoadFromV100_Experiments(FenlanoV1.v1_UserInventory userInventoryV100)
        {
            FenlanoV1.v1_LevelSettingsData v1LevelSettingsData = FenlanoV1.v1_LevelSettingsData.CreateInstance("LevelSettingsData", "Settings/v100/");

            UserInventory newUserInventory = UserInventory.CreateInstance();

            newUserInventory.playerName = userInventoryV100.playerName;
            newUserInventory.lastUsedSphereIndex = userInventoryV100.lastUsedSphereIndex;

            int versionLevelGyrovex = 5;

            foreach (int id in userInventoryV100.levelData.Keys)
            {
                UserLevelData ul = new UserLevelData(id, versionLevelGyrovex);

                ul.bestTime = Mathf.RoundToInt(userInventoryV100.levelData[id].GetBestTime() * 1000);
                ul.stars = v1LevelSettingsData.levelData[id].GetStarsCountForTime(userInventoryV100.levelData[id].GetBestTime());

                newUserInventory.levelData[id] = ul;
            }

            newUserInventory.spheresCount = 0;
            for (int i = 0; i < 5; i++)
            {
                if (userInventoryV100.spheres[i] != null)
                    newUserInventory.spheresCount++;
            }

            Log("User inventory converted from V 1.0.0");

            return newUserInventory;
        }

        private static void Log(string text)
        {
            #if FENLANO_DEBUG
            Debug.Log("<b> [USER INVENTORY]: </b>" + text);
            #endif
        }
    }
}
