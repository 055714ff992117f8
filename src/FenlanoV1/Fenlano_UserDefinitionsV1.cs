/*
 * Holds the v1 shapes of user data: per-slot sphere data with upgrade levels and time-based
 * energy, per-level best times kept for each of five modes, and missions with binary-encoded
 * unlock times. Energy is stored as a value plus the moment it was set; reads add recharge for the
 * seconds passed since then, and SetEnergy settles that sum and restamps the time.
 */
using System;
using UnityEngine;

namespace FenlanoV1
{
    //========================= SPHERE DATA ==================
    [Serializable]
    public class v1_FenlanoSphereData
    {
        public Fenlano.FenlanoSphereModels model;
        public int levelTopSpeed; // this is the level for the upgrade
        public int levelHandling;
        public int levelEnergy;
        public Boolean charging = false;
        /// <summary>
        /// DateTime.ToBinary value of the moment currentEnergy was last settled; recharge is
        /// measured from it.
        /// </summary>
        public long energyUpdateTime;
        public float energyMaxValue;
        public float energyRechargeUnitsPerSecond;
        public float currentEnergy;
        public int slotIndex = -1;

        public void Init(int slotID, Fenlano.FenlanoSphereModels model, int levelSpeed, int levelHandling, int levelEnergy, float energyMaxValue, float energyRechargeUnitsPerSecond)
        {
            slotIndex = slotID;
            this.model = model;
            levelTopSpeed = levelSpeed;
            this.levelHandling = levelHandling;
            this.levelEnergy = levelEnergy;
            // A new slot starts full and charging, stamped with the current time.
            charging = true;
            energyUpdateTime = CaltaLia.TimeUtils.CurrentTime.ToBinary();
            this.energyMaxValue = energyMaxValue;
            this.energyRechargeUnitsPerSecond = energyRechargeUnitsPerSecond;
            this.currentEnergy = energyMaxValue;
        }

        //================== CHARGING ==================
        //============== ENERGY AND TIME =============
        public void SetEnergy(float newEnergyValue)
        {
            currentEnergy = Mathf.Clamp(newEnergyValue, 0, energyMaxValue);
            // Restamping here means the recharge added by GetCurrentEnergy counts only from this
            // call onward.
            energyUpdateTime = CaltaLia.TimeUtils.CurrentTime.ToBinary();
        }

        public float GetCurrentEnergy()
        {
            // Computed on each read and not stored: with currentEnergy 40, a rate of 0.5 per
            // second and 30 seconds passed the sum is 55, then clamped to energyMaxValue, so a cap
            // of 50 gives 50.
            return Mathf.Clamp(currentEnergy + energyRechargeUnitsPerSecond * CaltaLia.TimeUtils.GetPassedTimeInSeconds(energyUpdateTime), 0, energyMaxValue);
        }

        //================= SLOT INFO =================
        public void UpgradeTopSpeed()
        {
            ++levelTopSpeed;
        }

        public void UpgradeHandling()
        {
            ++levelHandling;
        }

        public void UpgradeEnergy(float energyMaxValue, float energyRechargeUnitsPerSecond)
        {
            ++levelEnergy;
            // Energy so far is settled at the old rate and cap, so the extra capacity fills only
            // through recharge.
            SetEnergy(GetCurrentEnergy());
            this.energyMaxValue = energyMaxValue;
            this.energyRechargeUnitsPerSecond = energyRechargeUnitsPerSecond;
        }
    }



    //================= LEVEL DATA ==================

    [System.Serializable]
    public class v1_UserLevelData
    {
        public int levelID = -1;
        public float[] bestTime;

        //================= INIT 1 =================
        public v1_UserLevelData(int levelID)
        {
            this.levelID = levelID;
            // Five slots, one per mode; 0 means no time is set for that mode.
            bestTime = new float[5];
            for (int i = 0; i < 5; ++i)
            {
                bestTime[i] = 0;
            }

        }

        //================= INIT 2 =================
        public v1_UserLevelData Clone()
        {
            v1_UserLevelData copy = new v1_UserLevelData(levelID);
            // Values go into the new array made by the constructor, so the clone does not share
            // the source array.
            for (int i = 0; i < bestTime.Length; ++i)
            {
                copy.bestTime[i] = bestTime[i];
            }
            return copy;
        }

        //============= GET BEST TIME ==============
        public float GetBestTime()
        {
            float bestTime = float.MaxValue;
            bool hasBestTime = false;
            for (int modeIndex = 0; modeIndex < this.bestTime.Length; ++modeIndex)
            {
                // Values at or below 0.0009 count as unset; the best is the smallest set value, so
                // {0, 12.5, 0, 11.2, 0} gives 11.2, and all unset gives 0.
                if (this.bestTime[modeIndex] > 0.0009f)
                {
                    hasBestTime = true;
                    bestTime = Mathf.Min(bestTime, this.bestTime[modeIndex]);
                }
            }
            return hasBestTime ? bestTime : 0;
        }
    }

    //==================== MISSIONS ==================
    [System.Serializable]
    public class v1_Mission
    {
        public Fenlano.MissionTypes type;
        public int levelID;

        public v1_Mission Copy()
        {
            // MemberwiseClone makes a shallow copy of the runtime type, so copying a timed or key
            // mission keeps its subclass and its fields.
            v1_Mission mission = MemberwiseClone() as v1_Mission;
            return mission;
        }
    }

    [System.Serializable]
    public class v1_TimedMission : v1_Mission
    {
        public long unlockTime;
        public bool helpPresented;

        //================= UNLOCK =================
        public DateTime GetUnlockDateTime()
        {
            return DateTime.FromBinary(unlockTime);
        }

        public float GetRemainingSeconds()
        {
            // Positive before the unlock moment and zero or negative after it, which IsUnlocked
            // relies on.
            return (float)(DateTime.FromBinary(unlockTime) - CaltaLia.TimeUtils.CurrentTime).TotalSeconds;
        }

        //================= IS UNLOCKED ================
        public bool IsUnlocked()
        {
            return GetRemainingSeconds() <= 0;
        }
    }

    [System.Serializable]
    public class v1_EnergyMission : v1_TimedMission
    {
        public Fenlano.CollectableGroups collectableGroup;
        /// <summary>
        /// Marked NonSerialized, so it is not written to JSON and holds only what is set at
        /// runtime.
        /// </summary>
        [NonSerialized]
        public int totalCollectableValue;
    }

    [System.Serializable]
    public class v1_CoinMission : v1_TimedMission
    {
        public Fenlano.CollectableGroups collectableGroup;
        [NonSerialized]
        public int totalCollectableValue;
    }

    [System.Serializable]
    public class v1_KeyMission : v1_Mission
    {
        public int keyLevelID;
        public int keyDifficulty;
    }

    [System.Serializable]
    public class v1_MissionData
    {
        public v1_EnergyMission energyMission;
        public v1_CoinMission coinMission;
        public v1_KeyMission keyMission;
    }
}
