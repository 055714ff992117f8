/*
 * Tests Economy progression by saving an inventory into PlayerPrefs, building a fresh Economy that
 * loads it, then driving timed runs frame by frame. SaveGame must run before NewEconomy, because
 * Init reads the stored inventory only when it starts. Play opens a session, starts the run,
 * advances the engine loop and finishes the run. The frame counts assume the loop runs 60 frames
 * per second, so 600 frames come out as about 10000 ms. The tests then check records, unlocks and
 * persistence, often by building a second Economy to read back what the first one saved.
 */
using System.Collections.Generic;
using Fenlano;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    /// <summary>Job 4: Economy sessions, run timer, FinishRun, sphere unlocks, remove-ads, RunFinishInfo.</summary>
    public class Job04ProgressionTests : EngineTest
    {
        // A saved game (as UserInventory keeps it in PlayerPrefs) for the next Economy.Init.
        // Levels come as triples: id, best time, stars.
        private static void SaveGame(int spheres, params int[] levelTimeStars)
        {
            // Each triple becomes one level entry. For example, (1, 20000, 3, 2, 0, 0) yields
            // level 1 with a 20 s, 3-star record and level 2 unlocked but unplayed.
            string levels = "";
            for (int i = 0; i < levelTimeStars.Length; i += 3)
                levels += (i > 0 ? "," : "") + "{\"levelVersion\":1,\"levelID\":" + levelTimeStars[i] + ",\"bestTime\":" + levelTimeStars[i + 1] + ",\"stars\":" + levelTimeStars[i + 2] + "}";
            // lastUsedSphereIndex is fixed at 0, so slot 0 starts selected. spheresCount sets how
            // many progression spheres the player owns.
            UserPrefs.SetString(PlayerPrefsKeys.STORED_USER_INVENTORY, "{\"adsRemoved\":false,\"playerName\":\"\",\"lastUsedSphereIndex\":0,\"spheresCount\":" + spheres + ",\"serializedLevelData\":[" + levels + "]}");
        }

        private static Economy NewEconomy()
        {
            Economy economy = new Economy();
            // Init loads the inventory that SaveGame or an earlier Economy stored, so every call
            // to this helper sees the saved state.
            economy.Init(ABTestSegments.LevelDesign_NotSegmented);
            return economy;
        }

        // A run as StateMenu.StartLevel, StateGame and MediatorGameFinish drive it, timed in frames.
        private static RunFinishInfo Play(Economy economy, int levelID, int frames, bool allCheckpoints = true)
        {
            GameObjective objective = new GameObjective();
            // The objective follows whatever mission the economy gives this level, so it changes
            // from Finish to Record once a best time exists.
            objective.Set(economy.GetMissionForLevel(levelID), null);
            // Asserting here makes a refused session fail at the start instead of causing a
            // confusing failure later in the run.
            Assert.Equal(StartSessionStatus.SUCCESS, economy.StartSession(levelID, objective, economy.GetSelectedSphereSlotIndex()));
            economy.StartRun(new Dictionary<CollectableTypes, int>());
            // The run timer counts these frames at 1000 ms per 60 frames.
            EngineLoop.RunFrames(frames);
            // Passing false records neither a time nor stars, although the result still reports
            // the run.
            return economy.FinishRun(allCheckpoints);
        }

        // Job path: a fresh install selects the first sphere (StateMenu.Enter), plays level 1 for
        // 10 s, gets 3 stars and the best time, unlocks level 2, and all of it is saved.
        [Fact]
        public void Job04_FinishingLevelOneRecordsAndUnlocks()
        {
            Economy economy = NewEconomy();
            Assert.Null(economy.GetSelectedSphereData());
            // On a fresh install level 1 is already reached, so the first sphere unlocks now.
            FenlanoSphereData first = economy.TryUnlockUserSphere();
            Assert.True(economy.SetSelectedSphere(first.slotIndex));
            Assert.Equal(MissionTypes.Finish, economy.GetMissionForLevel(1));

            // 600 frames are about 10 s, well under level 1's 25 s three-star target.
            RunFinishInfo info = Play(economy, 1, 600);

            // The range allows for rounding of frame time.
            Assert.InRange(info.time, 9999, 10001);
            Assert.Equal(1, info.levelDefinition.levelID);
            // There was no record before this run, so the star count at run start is zero.
            Assert.Equal(0, info.GetNumberOfStarsAtRunStart());
            Assert.Same(info, economy.GetLastRunFinishInfo());
            Assert.Equal(info.time, economy.GetUserLevelDetails(1).bestTime);
            Assert.Equal(3, economy.GetUserLevelDetails(1).stars);
            Assert.NotNull(economy.GetUserLevelDetails(2));
            Assert.Equal(2, economy.GetLastUnlockedLevelID());
            Assert.Equal(MissionTypes.Record, economy.GetMissionForLevel(1));

            // A second Economy proves the record, the unlock and the selected sphere were all
            // saved.
            Economy reloaded = NewEconomy();
            Assert.Equal(info.time, reloaded.GetUserLevelDetails(1).bestTime);
            Assert.NotNull(reloaded.GetUserLevelDetails(2));
            Assert.Equal(0, reloaded.GetSelectedSphereSlotIndex());
            Assert.Equal(3, reloaded.GetTotalNumberOfStars());
        }

        // StartSession refuses a missing sphere before a locked level, and leaves the session as it was.
        [Fact]
        public void Job04_StartSessionStatuses()
        {
            // One owned sphere, with only level 1 unlocked and unplayed.
            SaveGame(1, 1, 0, 0);
            Economy economy = NewEconomy();
            GameObjective objective = new GameObjective(MissionTypes.Finish, null);

            Assert.Equal(StartSessionStatus.SUCCESS, economy.StartSession(1, objective, 0));
            Assert.Equal(StartSessionStatus.FAIL_NO_SPHERE_SELECTED, economy.StartSession(1, new GameObjective(), -1));
            // Slot 1 fails because with one sphere only slot 0 is owned.
            Assert.Equal(StartSessionStatus.FAIL_NO_SPHERE_SELECTED, economy.StartSession(1, new GameObjective(), 1));
            Assert.Equal(StartSessionStatus.FAIL_LEVEL_LOCKED, economy.StartSession(2, new GameObjective(), 0));
            // Level 2 is locked and slot 3 is not owned, yet the sphere error is reported, which
            // shows the sphere is checked first.
            Assert.Equal(StartSessionStatus.FAIL_NO_SPHERE_SELECTED, economy.StartSession(2, new GameObjective(), 3));
            // The refused calls leave the session from the first successful call in place.
            Assert.Equal(1, economy.GetSessionLevelID());
            Assert.Same(objective, economy.GetSessionGameObjective());
            Assert.Equal(MissionTypes.NoMission, economy.GetMissionForLevel(2));

            economy.FinishSession();
            Assert.Equal(-1, economy.GetSessionLevelID());
            Assert.Equal(-1, economy.GetSessionSphereIndex());
        }

        // The run timer stops while paused and restarts from zero on a reset, which also clears deaths.
        [Fact]
        public void Job04_RunTimerPauseAndReset()
        {
            SaveGame(1, 1, 0, 0);
            Economy economy = NewEconomy();
            economy.StartSession(1, new GameObjective(MissionTypes.Finish, null), 0);
            economy.StartRun(new Dictionary<CollectableTypes, int>());
            // 60 frames give 1000 ms.
            EngineLoop.RunFrames(60);
            economy.PauseRun(true);
            // Frames that run while paused add no time.
            EngineLoop.RunFrames(120);
            Assert.InRange(economy.GetGameTime(), 999, 1001);
            economy.PauseRun(false);
            EngineLoop.RunFrames(60);
            Assert.InRange(economy.GetGameTime(), 1999, 2001);

            economy.IncreaseDeathCount();
            economy.IncreaseDeathCount();
            Assert.Equal(2, economy.GetDeathCount());
            economy.ResetRun();
            Assert.Equal(0, economy.GetDeathCount());
            Assert.Equal(0, economy.GetGameTime());
            // After the reset the count starts from zero, so 30 frames give about 500 ms.
            economy.StartRun(new Dictionary<CollectableTypes, int>());
            EngineLoop.RunFrames(30);
            RunFinishInfo info = economy.FinishRun(true);
            Assert.InRange(info.time, 499, 501);
            Assert.Equal(0, info.deathCount);
        }

        // Best time only improves (stars follow it); a run missing checkpoints records nothing;
        // RunFinishInfo compares against the record held at run start.
        [Fact]
        public void Job04_BestTimeOnlyImproves()
        {
            SaveGame(1, 1, 20000, 3, 2, 0, 0);   // level 1: 3-star record of 20 s
            Economy economy = NewEconomy();

            RunFinishInfo slower = Play(economy, 1, 1800);          // 30 s: 2 stars
            Assert.False(slower.IsNewBestTime());
            // Level 1 already has a best time, so this run counts as playing for a record even
            // though it is slower.
            Assert.True(slower.IsPlayForRecord());
            Assert.False(slower.IsNewRecord());
            Assert.Equal(20000, economy.GetUserLevelDetails(1).bestTime);
            Assert.Equal(3, economy.GetUserLevelDetails(1).stars);

            // At 10 s this run would beat the record, but because it missed checkpoints nothing is
            // stored.
            RunFinishInfo missed = Play(economy, 1, 600, allCheckpoints: false);
            Assert.False(missed.allCheckpointsActivated);
            Assert.Equal(20000, economy.GetUserLevelDetails(1).bestTime);

            RunFinishInfo faster = Play(economy, 1, 900);           // 15 s
            Assert.True(faster.IsNewBestTime());
            Assert.True(faster.IsNewRecord());
            // The star count at run start is the 3 stars held before this run.
            Assert.Equal(3, faster.GetNumberOfStarsAtRunStart());
            Assert.Equal(faster.time, economy.GetUserLevelDetails(1).bestTime);

            RunFinishInfo firstFinish = Play(economy, 2, 2400);      // 40 s on level 2 (30/38/46): 1 star
            // Level 2 has a best time of 0, so this first finish is not a record attempt.
            Assert.False(firstFinish.IsPlayForRecord());
            Assert.Equal(1, economy.GetUserLevelDetails(2).stars);
            Assert.Equal(firstFinish.time, economy.GetUserLevelDetails(2).bestTime);
        }

        // Only a Finish mission unlocks the next level; finishing level 8 opens arena 2; the last
        // level with settings unlocks nothing.
        [Fact]
        public void Job04_LevelAndArenaUnlocks()
        {
            // Levels 5, 8 and 10 are unlocked, and level 5 holds a 1-star time of 50 s.
            SaveGame(1, 5, 50000, 1, 8, 0, 0, 10, 0, 0);
            Economy economy = NewEconomy();
            Assert.Equal(new List<int>(), economy.GetOpenedEnvironments());

            Play(economy, 5, 600);                                   // Star mission
            // Level 5 gives a Star mission, so finishing it does not open level 6.
            Assert.Null(economy.GetUserLevelDetails(6));

            Play(economy, 8, 600);                                   // Finish mission
            Assert.NotNull(economy.GetUserLevelDetails(9));
            // Level 9 is the first level of arena 2, so unlocking it opens that arena.
            Assert.Equal(new List<int> { 2 }, economy.GetOpenedEnvironments());

            Play(economy, 10, 600);
            // Level 10 is the last level with settings, so there is no level 11 to unlock.
            Assert.Null(economy.GetUserLevelDetails(11));
            Assert.Equal(10, economy.GetLastUnlockedLevelID());
        }

        // A sphere unlocks once its level is reached (levels 1, 6, 14, ...), only once.
        [Fact]
        public void Job04_SphereUnlocks()
        {
            SaveGame(1, 1, 0, 0, 2, 0, 0, 5, 0, 0);
            Economy economy = NewEconomy();
            // The reached levels 1, 2 and 5 include no sphere level beyond the one already owned.
            Assert.Null(economy.TryUnlockUserSphere());

            // Reaching level 6 qualifies the player for the second progression sphere.
            SaveGame(1, 1, 0, 0, 6, 0, 0);
            economy = NewEconomy();
            FenlanoSphereData unlocked = economy.TryUnlockUserSphere();
            Assert.Same(EconomyConfig.fenlanoSpheresProgression[1], unlocked);
            Assert.Equal(2, economy.GetUserSphereCount());
            // A second call finds nothing new to unlock, so each sphere unlocks only once.
            Assert.Null(economy.TryUnlockUserSphere());
            // Slot 2 is not owned, so selecting it is refused.
            Assert.False(economy.SetSelectedSphere(2));
            Assert.True(economy.SetSelectedSphere(1));
            Assert.Same(unlocked, economy.GetSelectedSphereData());
            List<FenlanoSphereData> spheres = economy.GetUserSpheres();
            // The list has one entry per progression slot, with null for spheres the player does
            // not own.
            Assert.Equal(5, spheres.Count);
            Assert.Null(spheres[2]);
            // A new Economy reads back the saved selection of slot 1.
            Assert.Equal(1, NewEconomy().GetSelectedSphereSlotIndex());
        }
    }
}
