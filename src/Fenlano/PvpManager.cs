using System;
using System.Collections.Generic;
using CaltaLia;
using UnityEngine;
#if FENLANO_DEBUG
using UnityEditor;
#endif

namespace Fenlano
{
    [Serializable]
    public class PVPData : IStorable {
        public int pvpId;
        public int tier;
        public int levelID;
        public int opponentTime;
        public string gameRecordName = string.Empty;
        public String opponentName = String.Empty;
        public FenlanoSphereModels opponentModel;
        public int opponentTopSpeedLevel;
        public int opponentHandlingLevel;
        public int opponentEnergyLevel;
        public int userBestTime;
        public int openedPvpCount;
        public int triesCount;
        public long closeTime;
        public PVPStatus status = PVPStatus.CLOSED;
        public int winLoseCounter = 5;
        public int remainingTries;

        public void Save()
        {
            string json = JsonUtility.ToJson(this, true);
            UserPrefs.SetString("StoredPVPData", json);
        }

        public void Load()
        {
            if (UserPrefs.HasKey("StoredPVPData"))
            {
                string json = UserPrefs.GetString("StoredPVPData", string.Empty);
                JsonUtility.FromJsonOverwrite(json, this);
            }
        }
    }

    public class PvpManager
    {
        private const int winLoseRecords = 10;

        private PVPData pvpData;

        private Requirements requirements;
        private UserInventory userInventory;

        public PvpManager(Requirements requirements, UserInventory userInventory)
        {
            this.requirements = requirements;
            this.userInventory = userInventory;

            LoadPVPData();
        }

        //================= DATA ===================
        private void LoadPVPData()
        {
            pvpData = new PVPData();
            pvpData.Load();
            if (pvpData.tier == 0)
                pvpData.tier = 1;
        }

        public void Save()
        {
            pvpData.Save();
        }

        public PVPData GetPVPData()
        {
            return pvpData;
        }

        //================= RUN EVENTS ===================
        public void OnRunStart()
        {
            if (pvpData.status == PVPStatus.OPEN)
            {
                if (pvpData.remainingTries >= 1)
                {
                    pvpData.triesCount++;
                    pvpData.remainingTries--;
                }
                else
                {
                    Debug.LogError("PVP Manager cannot start run. No tries left!");
                }
            }
            else
            {
                Debug.LogError("PVP Manager cannot start run. PVP not opened!");
            }
        }

        public void OnRunFinish(RunFinishInfo runFinishInfo)
        {
            if (pvpData.status == PVPStatus.OPEN)
            {
                // Check level finish
                if (runFinishInfo.allCheckpointsActivated)
                {
                    // Better time checkup
                    if (pvpData.userBestTime <= 0 || runFinishInfo.time < pvpData.userBestTime)
                    {
                        pvpData.userBestTime = runFinishInfo.time;
                    }

                    // Win checkup
                    if (runFinishInfo.time < pvpData.opponentTime)
                    {
                        pvpData.status = PVPStatus.FINISHED_WON_REWARD_NOT_COLLECTED;
                    }
                }
            }
            else
            {
                Debug.LogError("PVP Manager cannot finish run. PVP not opened!");
            }

            // Lose checkup
            if (pvpData.status == PVPStatus.OPEN && pvpData.remainingTries == 0)
            {
                pvpData.status = PVPStatus.FINISHED_LOST_REWARD_NOT_COLLECTED;
            }
        }

        public void ClosePVP()
        {
            GameRecordsHandler.DeleteGameRecordFile(pvpData.gameRecordName);

            pvpData.status = PVPStatus.CLOSED;
            pvpData.tier = GetNextTier();
            pvpData.opponentTime = -1;
            pvpData.userBestTime = -1;
            pvpData.closeTime = 0;
            pvpData.remainingTries = 0;
            pvpData.triesCount = 0;
        }

        public void OnSessionFinish()
        {
            UpdatePVPData();
        }

        public int CollectReward()
        {
            int reward = 0;

            if (pvpData.status == PVPStatus.FINISHED_WON_REWARD_NOT_COLLECTED)
            {
                pvpData.winLoseCounter = Mathf.Clamp(pvpData.winLoseCounter + 1, 0, winLoseRecords);
                reward = 0;
            }
            else if (pvpData.status == PVPStatus.FINISHED_LOST_REWARD_NOT_COLLECTED)
            {
                pvpData.winLoseCounter = Mathf.Clamp(pvpData.winLoseCounter - 1, 0, winLoseRecords);
                reward = 0;
            }

            ClosePVP();

            return reward;
        }

        //================= PVP STATUS ===================
        public void UpdatePVPData() {
            CheckRemainingTime();
            CheckRemainingTries();

            if (pvpData.status == PVPStatus.LOCKED || pvpData.status == PVPStatus.NONE)
            {
                pvpData.status = PVPStatus.CLOSED;
            }
        }

        private void CheckRemainingTime()
        {
            // Time checkup
            if (pvpData.status == PVPStatus.OPEN)
            {
                if (TimeUtils.GetRemainingTimeInSeconds(pvpData.closeTime) <= 0)
                {
                    pvpData.status = PVPStatus.FINISHED_LOST_REWARD_NOT_COLLECTED;
                }
            }
        }

        private void CheckRemainingTries()
        {
            // Tries checkup
            if (pvpData.status == PVPStatus.OPEN && pvpData.remainingTries == 0)
            {
                pvpData.status = PVPStatus.FINISHED_LOST_REWARD_NOT_COLLECTED;
            } 
        }

        //================= UTILITY ==================
        private int GetDummyOpponentTime(int levelID)
        {
            LevelDefinition levelDefinition = requirements.GetLevelSettings(levelID);
            float minTime = levelDefinition.starTime[0];
            float maxTime = levelDefinition.starTime[2];
            return (int)UnityEngine.Random.Range(minTime, maxTime);
        }

        public void NewPvp(PVPInput pvpInput)
        {
            pvpData.gameRecordName = pvpInput.gameRecordName;
            pvpData.pvpId = pvpInput.pvpId;
            pvpData.tier = pvpInput.tier;
            pvpData.levelID = pvpInput.levelID;
            pvpData.opponentTime = pvpInput.opponentTime;
            pvpData.opponentName = pvpInput.opponentName;
            pvpData.opponentModel = pvpInput.opponentModel;
            pvpData.opponentTopSpeedLevel = pvpInput.opponentTopSpeedLevel;
            pvpData.opponentHandlingLevel = pvpInput.opponentHandlingLevel;
            pvpData.opponentEnergyLevel = pvpInput.opponentEnergyLevel;

            pvpData.userBestTime = 0;
            pvpData.triesCount = 0;
            pvpData.status = PVPStatus.OPEN;
            pvpData.openedPvpCount++;
            ResetPvpConsumables();
        }

        public void GetNewPvp(int levelID, int tier)
        {
            pvpData.opponentTime = GetDummyOpponentTime(levelID);
            pvpData.userBestTime = -1;
            pvpData.levelID = levelID;
            pvpData.tier = tier;
            pvpData.opponentName = "Charlie";
            pvpData.status = PVPStatus.OPEN;
            ResetPvpConsumables();
        }

        public void DoRetry()
        {
            pvpData.status = PVPStatus.OPEN;
            ResetPvpConsumables();
        }

        public void ResetPvpConsumables() {
            pvpData.closeTime = CalculateCloseTime();
            pvpData.remainingTries = 3;
        }

        long CalculateCloseTime()
        {
            int minutesToClose = winLoseRecords;
            TimeSpan durationUntilBreak = new TimeSpan(0, minutesToClose, 0);

            return (TimeUtils.CurrentTime + durationUntilBreak).ToBinary();
        }

        //=================== GETTERS ==============
        public int GetOpenedPVPCount()
        {
            return pvpData.openedPvpCount;
        }

        public bool IsPvpOpen()
        {
            return pvpData.status == PVPStatus.OPEN;
        }

        public bool IsPvpAvailableForRetry()
        {
            return pvpData.status == PVPStatus.ASK_FOR_RETRY;
        }

        public float GetAverageResult()
        {
            return (float)pvpData.winLoseCounter / winLoseRecords;
        }

        public long GetCloseTime()
        {
            return pvpData.closeTime;
        }

        public int GetRemainingTries()
        {
            return pvpData.remainingTries;
        }

        public int GetAttemptCount()
        {
            return pvpData.triesCount;
        }

        public int GetTier()
        {
            return pvpData.tier;
        }

        public int GetPvpID()
        {
            return pvpData.pvpId;
        }

        public int GetLevelID()
        {
            return pvpData.levelID;
        }

        public int GetUserBestTime()
        {
            return pvpData.userBestTime;
        }

        public int GetOpponentTime()
        {
            return pvpData.opponentTime;
        }

        public String GetOpponentName()
        {
            return pvpData.opponentName;
        }

        public PVPStatus GetStatus()
        {
            return pvpData.status;
        }

        public int GetNextTier()
        {
            return 1;
        }

        //=================== LEVEL PICK ==============
        public int GetNextAvailableLevel()
        {
            List<int> levels = new List<int>();
            int levelIdMax = 1;
            foreach (int levelID in userInventory.levelData.Keys)
            {
                if (levelID > levelIdMax)
                    levelIdMax = levelID;
            }
            switch (pvpData.tier)
            {
                case 1:
                    foreach (int levelID in userInventory.levelData.Keys)
                    {
                        if (userInventory.levelData[levelID].GetBestTime() > 0.0001f &&
                            levelID != pvpData.levelID &&
                            levelID > 1 &&
                            levelID < levelIdMax &&
                            levelID <= 15)
                            levels.Add(levelID);
                    }
                    break;
                case 2:
                    foreach (int levelID in userInventory.levelData.Keys)
                    {
                        if (userInventory.levelData[levelID].GetBestTime() > 0.0001f &&
                            levelID != pvpData.levelID &&
                            levelID > 1 &&
                            levelID < levelIdMax &&
                            levelID <= 25 &&
                            levelID >= levelIdMax - 15)
                            levels.Add(levelID);
                    }
                    break;
                case 3:
                    foreach (int levelID in userInventory.levelData.Keys)
                    {
                        if (userInventory.levelData[levelID].GetBestTime() > 0.0001f &&
                            levelID != pvpData.levelID &&
                            levelID > 1 &&
                            levelID < levelIdMax &&
                            levelID >= levelIdMax - 10)
                            levels.Add(levelID);
                    }
                    break;
            }
            return levels.Count > 0 ? levels[UnityEngine.Random.Range(0, levels.Count)] : 1;
        }
    }
}
