using System.IO;
using System.Linq;
using CaltaLia;
using Fenlano;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job14PvpTests : EngineTest
    {
        /// <summary>
        /// Only the opponent's time varies between tests; the match id, tier, level and record name
        /// stay fixed.
        /// </summary>
        static PVPInput Opponent(int time)
        {
            return new PVPInput { gameRecordName = "pvp.rec", pvpId = 12, tier = 1, levelID = 4, opponentTime = time, opponentName = "Rival", opponentModel = FenlanoSphereModels.Hornet };
        }

        static RunFinishInfo Run(int time, bool finished = true)
        {
            return new RunFinishInfo(null, 0, time, 0, finished);
        }

        [Fact]
        public void Match_OpensWithThreeTriesAndTenMinutes_WinIsCollected_AndStateIsSaved()
        {
            // Fresh Requirements and UserInventory objects are used. The saved state is what a
            // later manager reads back.
            var pvp = new PvpManager(new Requirements(), new UserInventory());
            pvp.NewPvp(Opponent(30000));

            Assert.Equal(PVPStatus.OPEN, pvp.GetStatus());
            Assert.Equal(3, pvp.GetRemainingTries());
            float left = TimeUtils.GetRemainingTimeInSeconds(pvp.GetCloseTime());
            Assert.InRange(left, 590f, 600f);                       // ten minutes, not ten seconds
            Assert.Equal(1, pvp.GetOpenedPVPCount());

            // A run is OnRunStart followed by OnRunFinish; each start uses up one try.
            pvp.OnRunStart();
            pvp.OnRunFinish(Run(31000));                             // slower: still open
            Assert.Equal(PVPStatus.OPEN, pvp.GetStatus());
            pvp.OnRunStart();
            // 29000 beats the opponent's 30000, so the match is won with one of its three tries
            // left.
            pvp.OnRunFinish(Run(29000));
            Assert.Equal(PVPStatus.FINISHED_WON_REWARD_NOT_COLLECTED, pvp.GetStatus());
            Assert.Equal(29000, pvp.GetUserBestTime());
            Assert.Equal(2, pvp.GetAttemptCount());
            Assert.Equal(1, pvp.GetRemainingTries());

            pvp.CollectReward();
            Assert.Equal(PVPStatus.CLOSED, pvp.GetStatus());
            // The counter goes from 5 to 6 on the win, and the average is the counter divided by
            // 10. A loss takes it from 5 to 4, giving 0.4.
            Assert.Equal(0.6f, pvp.GetAverageResult(), 3);          // 5 of 10 + one win
            pvp.Save();

            // A new manager is built over the same saved data, as after a relaunch.
            var relaunched = new PvpManager(new Requirements(), new UserInventory());
            Assert.Equal(0.6f, relaunched.GetAverageResult(), 3);
            Assert.Equal(PVPStatus.CLOSED, relaunched.GetStatus());
            Assert.Equal(1, relaunched.GetOpenedPVPCount());
        }

        [Fact]
        public void LosingPaths_OutOfTries_UnfinishedRuns_TimeOut_AndRecordClamped()
        {
            var pvp = new PvpManager(new Requirements(), new UserInventory());
            pvp.NewPvp(Opponent(30000));
            pvp.OnRunStart();
            // The run counts as an attempt but, being unfinished, sets no best time, even though
            // 20000 would have won.
            pvp.OnRunFinish(Run(20000, finished: false));           // checkpoints missed: no win, no best time
            Assert.Equal(PVPStatus.OPEN, pvp.GetStatus());
            Assert.Equal(0, pvp.GetUserBestTime());
            pvp.OnRunStart();
            pvp.OnRunFinish(Run(35000));
            pvp.OnRunStart();
            // The third try is used up and the best time, 33000, is slower than 30000, so the
            // match is lost.
            pvp.OnRunFinish(Run(33000));
            Assert.Equal(33000, pvp.GetUserBestTime());
            Assert.Equal(PVPStatus.FINISHED_LOST_REWARD_NOT_COLLECTED, pvp.GetStatus());
            pvp.OnRunStart();                                        // no tries left: nothing counted
            Assert.Equal(3, pvp.GetAttemptCount());
            pvp.CollectReward();
            Assert.Equal(0.4f, pvp.GetAverageResult(), 3);

            // Time runs out while tries remain.
            pvp.NewPvp(Opponent(30000));
            // closeTime is stored as a DateTime in binary form; setting it one second in the past
            // makes the check on session finish close the match.
            pvp.GetPVPData().closeTime = TimeUtils.CurrentTime.AddSeconds(-1).ToBinary();
            pvp.OnSessionFinish();
            Assert.Equal(PVPStatus.FINISHED_LOST_REWARD_NOT_COLLECTED, pvp.GetStatus());

            // A retry opens it again with fresh tries and time.
            pvp.DoRetry();
            Assert.Equal(PVPStatus.OPEN, pvp.GetStatus());
            Assert.Equal(3, pvp.GetRemainingTries());
            pvp.OnSessionFinish();
            Assert.Equal(PVPStatus.OPEN, pvp.GetStatus());

            // The win/lose record stays within 0..10.
            pvp.GetPVPData().winLoseCounter = 0;
            pvp.GetPVPData().status = PVPStatus.FINISHED_LOST_REWARD_NOT_COLLECTED;
            pvp.CollectReward();
            Assert.Equal(0f, pvp.GetAverageResult());
            pvp.GetPVPData().winLoseCounter = 10;
            pvp.GetPVPData().status = PVPStatus.FINISHED_WON_REWARD_NOT_COLLECTED;
            pvp.CollectReward();
            Assert.Equal(1f, pvp.GetAverageResult());
        }

        [Fact]
        public void OfflineOpponent_TimeInMillisecondsBetweenTheLevelsStarTimes()
        {
            var pvp = new PvpManager(new Requirements(), new UserInventory());
            pvp.GetNewPvp(1, 1);                                     // level 1: stars at 25, 33 and 41 s
            Assert.InRange(pvp.GetPVPData().opponentTime, 25000, 41000);
        }

        // Levels unlocked: 1..max; those in 'played' have a best time.
        static int[] Picks(int tier, int max, int current, params int[] played)
        {
            // Levels 1 to max are unlocked; each played level gets a best time of 10000 plus its
            // id.
            var inventory = new UserInventory();
            for (int id = 1; id <= max; id++)
            {
                inventory.UnlockLevel(id, 1);
                if (played.Contains(id))
                    inventory.SetBestTime(id, 1, 10000 + id, 1);
            }
            var pvp = new PvpManager(new Requirements(), inventory);
            pvp.GetPVPData().tier = tier;
            pvp.GetPVPData().levelID = current;
            // The result is the sorted set of every level the picker returned across 40 calls.
            return Enumerable.Range(0, 40).Select(i => pvp.GetNextAvailableLevel()).Distinct().OrderBy(i => i).ToArray();
        }

        [Fact]
        public void LevelPick_OnlyPlayedLevelsOfTheTiersRange()
        {
            // Tier 1: played, not the current one, above 1, below the last unlocked, at most 15.
            Assert.Equal(new[] { 3, 5 }, Picks(1, 20, 6, 1, 3, 5, 6, 16, 20));
            Assert.Equal(new[] { 1 }, Picks(1, 4, 3, 1, 3, 4));      // nothing qualifies: level 1
            // Tier 2: at most 25 and no more than 15 below the last unlocked.
            Assert.Equal(new[] { 15, 25 }, Picks(2, 30, 20, 1, 14, 15, 20, 25, 26, 30));
            // Tier 3: no more than 10 below the last unlocked.
            Assert.Equal(new[] { 20, 29 }, Picks(3, 30, 25, 1, 19, 20, 25, 29, 30));
        }

        [Fact]
        public void ChallengeV1_RewardsFixedAtStart_RecordDeletedOnlyOncePlayed()
        {
            string records = Path.Combine(Application.persistentDataPath, "Temp/Recordings");
            Directory.CreateDirectory(records);
            // Writes the challenge's record file where the challenge manager looks for it, so the
            // test can see whether it is deleted.
            File.WriteAllText(Path.Combine(records, "c.rec"), "x");

            var challenge = new PvpChallengeManager();
            challenge.NewPvp(new PVPChallengeInput { gameRecordName = "c.rec", levelID = 7, opponentTime = 41000, opponentName = "Bo" });
            Assert.Equal(PVPChallengeStatus.READY, challenge.GetStatus());
            // Rewards are fixed when the challenge opens: 25 for a win and 10 for a loss.
            Assert.Equal(25, challenge.GetPVPData().rewardWon);
            Assert.Equal(10, challenge.GetPVPData().rewardLost);
            challenge.OnSessionFinish();                             // ready, unplayed: record kept
            Assert.True(File.Exists(Path.Combine(records, "c.rec")));
            challenge.Save();

            var relaunched = new PvpChallengeManager();
            Assert.Equal(PVPChallengeStatus.READY, relaunched.GetStatus());
            Assert.Equal(41000f, relaunched.GetOpponentTime());
            Assert.Equal("Bo", relaunched.GetOpponentName());
            // Once the challenge is marked played, the next session finish deletes its record
            // file.
            relaunched.FinishPVPChallenge(PVPChallengeStatus.PLAYED);
            relaunched.OnSessionFinish();
            Assert.False(File.Exists(Path.Combine(records, "c.rec")));
        }
    }
}
