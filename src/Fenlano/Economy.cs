/*
 * Tracks the player's progress and one play session with its runs, built on a level Requirements
 * table and a UserInventory. Init must run first, because it creates the requirements, inventory,
 * timer and lists that the other methods use. A session is set by StartSession. Each run then goes
 * through StartRun, optional PauseRun, IncreaseDeathCount and ResetRun calls, and FinishRun.
 * FinishRun builds a RunFinishInfo, applies best-time and unlock rewards only when all checkpoints
 * were activated, and then saves. Getters derive missions, opened arenas, stars and sphere slots
 * from the inventory's level data and the EconomyConfig tables.
 */
using Fenlano;
using System.Collections.Generic;
using CaltaLia;
using UnityEngine;

namespace Fenlano {
	public class Economy: IEconomy {
		private Requirements requirements;
		private UserInventory userInventory;

		/// <summary>
		/// Set by StartSession and reset to -1 by FinishSession; the run methods read the level and
		/// sphere from here.
		/// </summary>
		private int sessionLevelID;
		private GameObjective sessionGameObjective;
		private int sessionSphereIndex;
		private CaltaLia.GameTimer runTimer;
		private int runDeathCount;
		private List<int> runCollectedKeys;
		private Dictionary<CollectableTypes,int> runCollectedCollectables;
		private Dictionary<CollectableTypes,int> runCollectablesInTotal;
		private RunFinishInfo runFinishInfo;
		/// <summary>
		/// A clone taken at StartRun and passed to the finish info, which therefore sees the values
		/// from before FinishRun records a new best time.
		/// </summary>
		private UserLevelData userLevelDataAtRunStart;

		/// <summary>
		/// When false, every Save call in this class is skipped and changes stay in memory only.
		/// </summary>
		public bool allowSave = true;

		public Economy() {
		}

		/// <summary>
		/// Calling this again replaces the requirements, inventory, timer and per-run lists with
		/// new instances.
		/// </summary>
		public void Init(ABTestSegments abTestSegment = ABTestSegments.LevelDesign_NotSegmented) {		
			requirements = new Requirements(abTestSegment);
			userInventory = UserInventory.CreateInstance ();
			runTimer = new CaltaLia.GameTimer();
			runCollectedKeys = new List<int> ();
			runCollectedCollectables = new Dictionary<CollectableTypes,int> ();
		}

		public GameObjective GetSessionGameObjective() {
			return sessionGameObjective;
		}

		public MissionTypes GetMissionForLevel(int levelID) {
			MissionTypes ret = MissionTypes.NoMission;
			UserLevelData ulData = GetUserLevelDetails(levelID);

			if (ulData == null) {
				return ret;
			}

			// A level with no best time yet asks to be finished, a three-star level asks for a
			// record, and anything else asks for a star; locked levels have no entry and get
			// NoMission.
			if (ulData.bestTime == 0) {
				ret = MissionTypes.Finish;
			} else if (ulData.stars == 3) {
				ret = MissionTypes.Record;
			} else {
				ret = MissionTypes.Star;
			}

			return ret;
		}

		public int GetSessionLevelID() {
			return sessionLevelID;
		}
			
		public int GetSessionSphereIndex() {
			return sessionSphereIndex;
		}

		public StartSessionStatus StartSession(int levelID, GameObjective gameObjective, int sphereIndex) {
			// The sphere index must fall in the unlocked range and the level must have an
			// inventory entry; on either failure the session fields are left unchanged.
			if (GetUserSphere (sphereIndex) == null) {
				return StartSessionStatus.FAIL_NO_SPHERE_SELECTED;
			}

			if (GetUserLevelDetails (levelID) == null) {
				return StartSessionStatus.FAIL_LEVEL_LOCKED;
			}

			sessionGameObjective = gameObjective;
			sessionLevelID = levelID;
			sessionSphereIndex = sphereIndex;

			// Only resets the timer; StartRun is what calls StartTimer.
			runTimer.ResetTimer ();

			return StartSessionStatus.SUCCESS;
		}
		public void FinishSession() {
			sessionLevelID = -1;
			sessionSphereIndex = -1;
			sessionGameObjective = null;
		}

		public void StartRun(Dictionary<CollectableTypes,int> collectablesInTotal) {
			// Needs a session on an unlocked level, because this clones that level's inventory
			// entry.
			userLevelDataAtRunStart = GetUserLevelDetails (sessionLevelID).Clone ();
			runTimer.StartTimer ();
			runCollectablesInTotal = collectablesInTotal;
		}

		//Resets run timer, etc but keeps intact Game Objective
		public void ResetRun() {
			// Clears per-run progress but keeps the collectable totals, the start snapshot and the
			// last finish info.
			runCollectedKeys.Clear ();
			runCollectedCollectables.Clear ();
			runTimer.ResetTimer ();
			runDeathCount = 0;
		}

		public void PauseRun(bool paused) {
			if (paused) {
				runTimer.StopTimer ();
			} else {
				runTimer.StartTimer ();
			}
		}

		public RunFinishInfo FinishRun(bool allCheckpointsActivated) {
			runTimer.StopTimer();
			runFinishInfo = CalculateFinishInfo (allCheckpointsActivated);

			// The best time and the unlock reward apply only to a complete run.
			if (runFinishInfo.allCheckpointsActivated) {
				CheckForNewBestTime (runFinishInfo.time);
				HandleMissionRewards (runFinishInfo);
			}

			//Let it store no matter if the level has been finished
			Save ();
			return runFinishInfo;
		}

		private RunFinishInfo CalculateFinishInfo(bool allCheckpointsActivated) {
			RunFinishInfo runFinishInfo = new RunFinishInfo(sessionGameObjective, sessionSphereIndex, GetGameTime(), runDeathCount, allCheckpointsActivated);

			runFinishInfo.SetLevelInfo (GetLevelSettings (sessionLevelID), userLevelDataAtRunStart); 	// level

			return runFinishInfo;
		}

		private void CheckForNewBestTime(int currentTime) {
			LevelDefinition currentLevel = GetLevelSettings (sessionLevelID);
			// The stars stored with the time come from the level's thresholds for that time.
			userInventory.SetBestTime (sessionLevelID, currentLevel.levelVersion, currentTime, currentLevel.GetStarsCountForTime (currentTime));
		}
		private void HandleMissionRewards(RunFinishInfo finishInfo) {
			MissionTypes missionType = finishInfo.gameObjective.missionType;
			if (missionType == MissionTypes.Finish) {
				// Only a Finish mission unlocks a level: the next id, if settings exist for it and
				// it has no inventory entry yet. Example: finishing level 5 unlocks 6 at its
				// levelVersion.
				int levelToUnlock = sessionLevelID + 1;
				LevelDefinition nextLevel = GetLevelSettings (levelToUnlock);
				if (nextLevel != null) {
					UserLevelData nextLevelData = GetUserLevelDetails (levelToUnlock);
					if (nextLevelData == null) {
						userInventory.UnlockLevel (levelToUnlock, nextLevel.levelVersion);
					}
				}
			}
		}

		// Is called by an external entity when calculating the rewards
		public RunFinishInfo GetLastRunFinishInfo() {
			return runFinishInfo;
		}

		public void IncreaseDeathCount() {
			runDeathCount++;
		}

		public int GetDeathCount() {
			return runDeathCount;
		}

		public int GetGameTime () {
			return runTimer.GetTime();
		}

		public string GetPlayerName() {
			return userInventory.playerName;
		}

		public List<int> GetOpenedEnvironments() {
			List<int> ret = new List<int> ();
			// Checks the first level of each arena, 1, 9, 17 and 25 with the 8, 8, 8, 6 table, and
			// adds the 1-based arena number when that level is unlocked; levels 1 to 10 unlocked
			// give [1, 2].
			int nextLevelToOpenEnv = 1;
			UserLevelData uLevelData;
			for(int i=0; i<EconomyConfig.levelsPerArena.Length; i++) {
				uLevelData = GetUserLevelDetails (nextLevelToOpenEnv);
				if (uLevelData != null) {
					ret.Add (i + 1);
				} 
				nextLevelToOpenEnv += EconomyConfig.levelsPerArena [i];
			}
			return ret;
		}

		#region Public getters

		public LevelDefinition GetLevelSettings(int levelID) {
			return requirements.GetLevelSettings (levelID);
		}

		public UserLevelData GetUserLevelDetails(int levelID) {
			// Returns null rather than throwing for a level that is not unlocked; the rest of the
			// class uses this null to test for locked levels.
			return userInventory.levelData.ContainsKey (levelID) ? userInventory.levelData [levelID] : null;
		}

		public Dictionary<int,UserLevelData> GetAllUserLevelDetails() {
			return userInventory.levelData;
		}

		public Dictionary<int,LevelDefinition> GetAllLevelSettings() {
			return requirements.GetAllLevelSettings ();
		}

		public int GetLastUnlockedLevelID() {
			// Largest level id in the inventory, or 0 when it is empty.
			int ret = 0;
			foreach (int key in userInventory.levelData.Keys) {
				if (key > ret) {
					ret = key;
				}
			}
			return ret;
		}

		public int GetTotalNumberOfStars() {
			int total = 0;
			foreach(int levelKey in userInventory.levelData.Keys) {				
				total += userInventory.levelData[levelKey].stars;
			}
			return total;
		}

		/// <summary>
		/// Get all the spheres that the user has unlocked.
		/// </summary>
		/// <returns>The user spheres.</returns>
		public List<FenlanoSphereData> GetUserSpheres() {
			List<FenlanoSphereData> ret = new List<FenlanoSphereData> ();

			// Always returns five entries, with null for slots past the unlocked count, so each
			// list index matches its slot index.
			int spheresCount = 5;

			for (int i = 0; i < spheresCount; i++) {
				if (i < userInventory.spheresCount) {
					ret.Add (EconomyConfig.fenlanoSpheresProgression [i]);
				} else {
					ret.Add (null);
				}
			}
			return ret;
		}

		/// <summary>
		/// Gets the selected sphere.
		/// </summary>
		/// <returns><c>Null</c>, if there the sphere slot is not set</returns>
		public FenlanoSphereData GetSelectedSphereData() {
			return GetUserSphere (userInventory.lastUsedSphereIndex);
		}

		public FenlanoSphereData GetUserSphere(int sphereIndex) {
			if (sphereIndex >= 0 && sphereIndex < userInventory.spheresCount) {
				return EconomyConfig.fenlanoSpheresProgression [sphereIndex];
			}
			return null;
		}

		public int GetUserSphereCount() {
			return userInventory.spheresCount;
		}

		// Does not verify if the sphere is unlocked or not. If sphereSlot doesn't
		// correspond to one of the existing slots, the operation is not done.
		public bool SetSelectedSphere(int sphereIndex) {
			if (sphereIndex < 0 || sphereIndex >= userInventory.spheresCount) {
				return false;
			}
			userInventory.lastUsedSphereIndex = sphereIndex;
			Save ();
			return true;
		}

		public int GetSelectedSphereSlotIndex() {
			return userInventory.lastUsedSphereIndex;
		}

		/// <summary>
		/// Check if there is a new Sphere slot to unlock. If there is an unlocked
		/// sphere provides the corresponding FenlanoSphereData.
		/// </summary>
		/// <returns></returns>
		public FenlanoSphereData TryUnlockUserSphere() {
			FenlanoSphereData ret = null;
			int count = 0;
			for (int i = 0; i < EconomyConfig.sphereSlotCount; i++) {
				// Counts how many of the unlock levels 1, 6, 14, 22 and 30 are in the inventory.
				// Example: with levels 1 to 14 unlocked and two spheres owned, the count becomes 3
				// and progression entry 2 is returned. Nothing is saved here.
				if (GetUserLevelDetails (EconomyConfig.fenlanoSpheresUnlockLevels [i]) != null) {
					count++;
				}
			}

			// Returns null when there is no new sphere; this method never lowers the count.
			if (count > userInventory.spheresCount) {
				userInventory.spheresCount = count;
				ret = EconomyConfig.fenlanoSpheresProgression [count - 1];
			}

			return ret;
		}

		public SlotInfoVO GetSlotInfo(FenlanoSphereData sphere) {
			
			// Visual info is fixed at 5, 5, 5 for every sphere; the physical values are mapped
			// through the requirements from the sphere's top speed and handling.
			FenlanoSphereVisualInfo model = new FenlanoSphereVisualInfo(
				5,
				5,
				5
			);

			FenlanoSpherePhysicalInfo phy = new FenlanoSpherePhysicalInfo(
				requirements.GetPhysicalMaxTopSpeed(),
				requirements.GetPhysicalTopSpeed (sphere.topSpeed),
				requirements.GetPhysicalHandling (sphere.handling)
			);

			SlotInfoVO slotInfoVO = new SlotInfoVO (FenlanoSphereDetails.GetName(sphere.model), sphere, model, phy);

			return slotInfoVO;
		}

		public SlotInfoVO[] GetSlotsInfo() {
			List<FenlanoSphereData> spheres = GetUserSpheres();
			SlotInfoVO[] slotsInfo = new SlotInfoVO[spheres.Count];
			for (int i = 0; i < spheres.Count; i++) {
				FenlanoSphereData sphere = spheres [i];
				// Locked slots stay null in the returned array, whose length follows
				// GetUserSpheres.
				if (spheres [i] != null) {
					slotsInfo [i] = GetSlotInfo (sphere);
				}
			}

			return slotsInfo;
		}
		#endregion

		#region Public setters
		public void Save() {
			if (allowSave)
				userInventory.Save ();
		}

		public void SetPlayerName(string playerName) {
			userInventory.playerName = playerName;
			Save ();
		}

		public bool HasPurchasedRemoveAds() {
			return this.userInventory.adsRemoved;
		}

		private void BuyRemoveAds() {
			this.userInventory.adsRemoved = true;
			Save ();
		}

		#endregion

		#region IEconomy implementation
		/// <summary>
		/// Returns true once the product is granted.
		/// </summary>
		public bool BuyIAPProduct(IAPProductType product) {
			// Only RemoveAds is granted, which sets the flag and saves; any other product returns
			// false and changes nothing.
			if (product == IAPProductType.RemoveAds) {
				BuyRemoveAds ();
				return true;
			}
			return false;
		}

		// DEBUG
		public void Debug_StopAndSetTime(float time) {
			runTimer.Debug_StopAndSetTime (time);
		}

		public UserInventory Debug_GetUserInvetory() {
			return userInventory;
		}

		public Requirements Debug_GetRequirements() {
			return requirements;
		}
		#endregion
	}
}
