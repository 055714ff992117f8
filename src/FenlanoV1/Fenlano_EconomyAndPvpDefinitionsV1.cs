/*
 * Declares the serializable v1 economy records (PvP entry cost and rewards, tier intervals,
 * upgrade values, diamond and coin packs) and, in Fenlano, a PvP challenge record with its
 * manager. The manager loads the record from UserPrefs when constructed, NewPvp fills it from a
 * challenge input and marks it READY, FinishPVPChallenge stores the outcome, and OnSessionFinish
 * deletes the game record file once the challenge has left READY and NONE. None of these steps
 * writes to UserPrefs; state persists only when Save is called.
 */
using UnityEngine;
using CaltaLia;
using System;
using System.Text;


namespace FenlanoV1
{
    //============= PORNIRE PVP =============
    [System.Serializable]
    public class v1_PVPCostAndReward
    {
        public int entryCost; // how much the entry fee is
        public int rewardWin; // the winner reward
        public int rewardLose; // the looser reward
    }

    [System.Serializable]
    public class v1_TierInterval
    {
        public int start;
        public int length;
    }

    //============= MAGAZIN SFERE ===============
    [System.Serializable]
    public class v1_UpgradeData
    {
        public float value; // this value has impact on gameplay

        // Number of coins necessary to buy this bonus
        public int cost;

        // UI data:
        public int displayValue; // this is the value display in shop 

        public v1_UpgradeData() { }
    }

    [System.Serializable]
    public class v1_DiamondPack
    {
        // Data usefull for view interface
        public v1_DiamondPack(int index, int amount, string price, string saving)
        {
            this.index = index;
            this.amount = amount;
            this.price = price;
            this.saving = saving;
        }
        /// <summary>
        /// The UI position index is cast straight to the product type, so the button order has to
        /// line up with the IAPProductType values.
        /// </summary>
        public Fenlano.IAPProductType IAPProductType { get { return (Fenlano.IAPProductType)index; } }

        public int index; // in what UI Button is displayed (position)
        public int amount; // how many diamonds
        public string price; // "$2.99" - human readable
        public string saving; // "20%"
    }

    [System.Serializable]
    public class v1_CoinPack
    {
        public v1_CoinPack(int amount, int price)
        {
            this.amount = amount;
            this.price = price;
        }

        public int amount; // how many coins
        public int price; // how many diamonds
    }
}



namespace Fenlano
{
    [Serializable]
    public class PvpChallengeData : IStorable
    {
        public int levelID;
        public int opponentTime;
        public String gameRecordName = String.Empty;
        public String opponentName = String.Empty;
        public FenlanoSphereModels opponentModel;
        public int opponentTopSpeedLevel;
        public int opponentHandlingLevel;
        public int opponentEnergyLevel;
        public int rewardWon;
        public int rewardLost;
        public PVPChallengeStatus status;

        public void Save()
        {
            // The whole record is written as indented JSON under one fixed UserPrefs key,
            // replacing any challenge stored before.
            String json = JsonUtility.ToJson(this, true);
            UserPrefs.SetString("StoredPVPChallengeData", json);
        }

        public void Load()
        {
            // With no stored key the record keeps its field defaults; FromJsonOverwrite replaces
            // only the fields present in the JSON.
            if (UserPrefs.HasKey("StoredPVPChallengeData"))
            {
                String json = UserPrefs.GetString("StoredPVPChallengeData", String.Empty);
                JsonUtility.FromJsonOverwrite(json, this);
            }
        }
    }

    public class PvpChallengeManager
    {
        private PvpChallengeData pvpData;

        //================= CONSTRUCTOR ===================
        public PvpChallengeManager()
        {
            LoadPVPData();
        }

        //================= DATA ===================
        private void LoadPVPData()
        {
            pvpData = new PvpChallengeData();
            pvpData.Load();
        }

        public void Save()
        {
            pvpData.Save();
        }

        public PvpChallengeData GetPVPData()
        {
            return pvpData;
        }

        //================= UTILITY ===================
        public void NewPvp(PVPChallengeInput pvpInput)
        {
            pvpData.gameRecordName = pvpInput.gameRecordName;
            pvpData.levelID = pvpInput.levelID;
            pvpData.opponentTime = pvpInput.opponentTime;
            pvpData.opponentName = pvpInput.opponentName;
            pvpData.opponentModel = pvpInput.opponentModel;
            pvpData.opponentTopSpeedLevel = pvpInput.opponentTopSpeedLevel;
            pvpData.opponentHandlingLevel = pvpInput.opponentHandlingLevel;
            pvpData.opponentEnergyLevel = pvpInput.opponentEnergyLevel;
            // Rewards are fixed when the challenge is created, from GetXpReward: 25 for a win and
            // 10 for a loss.
            pvpData.rewardWon = GetXpReward(true);
            pvpData.rewardLost = GetXpReward(false);
            pvpData.status = PVPChallengeStatus.READY;
        }

        public void FinishPVPChallenge(PVPChallengeStatus status)
        {
            // Any status is taken as given; the current status is not consulted.
            pvpData.status = status;
        }

        public void OnSessionFinish() {
            // The game record file is kept while the challenge is READY or NONE and deleted for
            // every other status; the status itself is left unchanged here.
            if (pvpData.status != PVPChallengeStatus.READY && pvpData.status != PVPChallengeStatus.NONE)
            {
                GameRecordsHandler.DeleteGameRecordFile(pvpData.gameRecordName);
            }
        }

        //================= GETTERS ===================
        public PVPChallengeStatus GetStatus()
        {
            return pvpData.status;
        }

        public int GetLevelID()
        {
            return pvpData.levelID;
        }

        public float GetOpponentTime()
        {
            // The stored time is an int and is widened to float on return.
            return pvpData.opponentTime;
        }

        public String GetOpponentName()
        {
            return pvpData.opponentName;
        }

        public int GetXpReward(bool win)
        {
            return win ? 25 : 10;
        }

        public int GetEntryCost()
        {
            // The entry cost is a constant 1, whatever the level or opponent.
            return 1;
        }
    }
}
