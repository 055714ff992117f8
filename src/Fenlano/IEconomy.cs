/*
 * Declares the economy service, which is set up with an A/B segment and then runs sessions that
 * contain runs. StartSession returns a StartSessionStatus that either reports success or gives the
 * reason a session cannot start. StartRun takes the collectable totals, and FinishRun returns a
 * RunFinishInfo that GetLastRunFinishInfo can read back later. The remaining members read level
 * definitions, per-user level data, spheres, slots and missions, and they handle the player name
 * and purchases.
 */
using System.Collections.Generic;

namespace Fenlano
{
    public interface IEconomy
    {
        void Init(ABTestSegments abTestSegment);
        void Save();
        /// <summary>
        /// The result is SUCCESS or a FAIL_ value, such as no energy, a locked level, no sphere
        /// selected or PvP being unavailable.
        /// </summary>
        StartSessionStatus StartSession(int levelID, GameObjective gameObjective, int sphereIndex);
        void FinishSession();
        /// <summary>
        /// Takes a count for each collectable type, the same shape that ILevel.GetCollectablesCount
        /// returns.
        /// </summary>
        void StartRun(Dictionary<CollectableTypes, int> collectablesInTotal);
        void ResetRun();
        void PauseRun(bool paused);
        RunFinishInfo FinishRun(bool allCheckpointsActivated);
        RunFinishInfo GetLastRunFinishInfo();
        int GetSessionLevelID();
        GameObjective GetSessionGameObjective();
        int GetSessionSphereIndex();
        void IncreaseDeathCount();
        int GetDeathCount();
        int GetGameTime();
        LevelDefinition GetLevelSettings(int levelID);
        Dictionary<int, LevelDefinition> GetAllLevelSettings();
        bool HasPurchasedRemoveAds();
        UserLevelData GetUserLevelDetails(int levelID);
        Dictionary<int, UserLevelData> GetAllUserLevelDetails();
        int GetLastUnlockedLevelID();
        int GetTotalNumberOfStars();
        string GetPlayerName();
        bool SetSelectedSphere(int sphereIndex);
        FenlanoSphereData GetSelectedSphereData();
        int GetSelectedSphereSlotIndex();
        List<FenlanoSphereData> GetUserSpheres();
        FenlanoSphereData GetUserSphere(int sphereIndex);
        int GetUserSphereCount();
        FenlanoSphereData TryUnlockUserSphere();
        MissionTypes GetMissionForLevel(int levelID);
        SlotInfoVO[] GetSlotsInfo();
        SlotInfoVO GetSlotInfo(FenlanoSphereData sphere);
        List<int> GetOpenedEnvironments();
        void SetPlayerName(string playerName);
        /// <summary>
        /// Reports only a bool, not the more detailed IAPPurchaseResult.
        /// </summary>
        bool BuyIAPProduct(IAPProductType product);
    }
}
