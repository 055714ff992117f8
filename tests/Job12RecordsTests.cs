/*
 * Covers the ghost replay path. A run sampled by GameRecorder is encoded to text and cached by
 * FastestRaceManager as a per-track record file. That text is decoded back into a GameRecord and
 * played by GameRecordPlayer as a ghost that moves between stored samples. The other tests check
 * what the text format keeps: how values are rounded, that culture does not matter, and how broken
 * input is handled. They also check the cache rules of the fastest-race manager. The tests build
 * their own GameObjects and use dataPath and the engine loop from EngineTest.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job12RecordsTests : EngineTest
    {
        /// <summary>
        /// Registers an empty GameObject under each sphere path built here: the shadow caster, plus
        /// a normal and a " Ghost" variant for each of the three parts. For "Hornet" and 5 that is
        /// seven assets, for example "Prefabs/_Spheres/Hornet Ghost/Hornet_Core_5".
        /// </summary>
        static void AddGhostSpherePrefabs(string model, int level)
        {
            var paths = new List<string> { "SphereShadowCaster" };
            foreach (string part in new[] { "Tire", "Body", "Core" })
            {
                paths.Add(model + "/" + model + "_" + part + "_" + level);
                paths.Add(model + " Ghost/" + model + "_" + part + "_" + level);
            }
            foreach (string path in paths)
                Resources.AddAsset("Prefabs/_Spheres/" + path, new GameObject(path));
        }

        /// <summary>
        /// Every race built here is on track 3 with the Hornet model and an empty user name. The
        /// version defaults to 2, so GetFastestRace(3, 2) finds it unless another version is
        /// passed.
        /// </summary>
        static BackendRace Race(int time, string raceData, int version = 2)
        {
            return new BackendRace { Track = 3, TrackVersion = version, Time = time, SphereModel = FenlanoSphereModels.Hornet, UserName = string.Empty, RaceData = raceData };
        }

        // Job: a run sampled by GameRecorder is encoded, cached by FastestRaceManager as a
        // record file, read back and replayed by GameRecordPlayer as a ghost.
        [Fact]
        public void RecordedRunIsCachedAsFastestRaceAndReplayedAsGhost()
        {
            // The ground normal and angular velocity stay fixed, so position is the only sampled
            // value that changes from frame to frame.
            var player = new GameObject("Player").AddComponent<FenlanoTarget>();
            player.groundNormal = Vector3.up;
            player.angularVelocity = new Vector3(0, 2, 0);
            var recorder = GameRecorder.Init();
            recorder.SetFenlanoTarget(player);
            recorder.StartRecording();
            // x grows by 0.25 and z shrinks by 0.125 each frame, so every sample keeps x = -2z.
            // The assertion on positions below checks exactly that relation.
            for (int i = 0; i < 100; i++)
            {
                player.position = new Vector3(i * 0.25f, 1, -i * 0.125f);
                EngineLoop.RunFrame();
            }
            recorder.PauseRecording();
            GameRecord record = recorder.GetGameRecord();
            // steps is the number of fixed steps elapsed, taken from fixedTime. A position is
            // expected every 5th step and an angular velocity every 20th, rounding up. With 100
            // steps that gives 20 and 5; with 101 steps it gives 21 and 6.
            int steps = Mathf.RoundToInt(Time.fixedTime / Time.fixedDeltaTime);
            Assert.Equal((steps + 4) / 5, record.positions.Count);
            Assert.Equal((steps + 19) / 20, record.angularVelocities.Count);
            Assert.All(record.positions, p => Assert.Equal(p.x, -2 * p.z));

            var manager = new FastestRaceManager(new GameObject("Backend").AddComponent<Backend>());
            // The cache starts empty, so this race becomes the fastest. Its record is written to
            // Temp/Recordings under dataPath, in a file named after track 3.
            manager.TryUpdateFastestRace(Race(41000, record.Encode()));
            FastestRace fastest = manager.GetFastestRace(3, 2);
            Assert.Equal(41000, fastest.gameTime);
            Assert.True(File.Exists(Path.Combine(dataPath, "Temp/Recordings/Fastest_3")));

            GameRecord ghostRecord = fastest.GetGameRecord();
            Assert.True(ghostRecord.isValid);
            AddGhostSpherePrefabs("Hornet", 5);
            var ghostPlayer = GameRecordPlayer.Init();
            ghostPlayer.SetFenlanoTarget(player);
            ghostPlayer.SetFinishPoint(OrientedPoint.zero);
            // The ghost comes back inactive and only becomes visible once StartPlaying runs.
            FenlanoTarget ghost = ghostPlayer.LoadGameRecord(ghostRecord, true, fastest.sphereModel, 5, 5, 5, fastest.playerName);
            Assert.False(ghost.gameObject.activeSelf);

            // Both values start at -1 so that an event which never fires leaves a value the
            // assertions reject.
            Vector3 atStart = Vector3.one * -1, atWillFinish = Vector3.one * -1;
            ghostPlayer.OnStartedPlaying += () => atStart = ghost.position;
            ghostPlayer.OnWillFinishPlaying += i => atWillFinish = ghost.position;
            ghostPlayer.StartPlaying();
            Assert.True(ghost.gameObject.activeSelf);
            EngineLoop.RunFrames(120);

            Assert.Equal(ghostRecord.positions[0], atStart);
            // 18 fixed frames before the end the ghost lies between two samples.
            int frame = ghostRecord.positions.Count * 5 - 18;
            // Worked example: with 20 samples, frame is 82. That lies between samples 16 and 17 at
            // 2/5 of the way, so the expected position is Lerp(p16, p17, 0.4).
            Vector3 expected = Vector3.Lerp(ghostRecord.positions[frame / 5], ghostRecord.positions[frame / 5 + 1], (frame % 5) / 5f);
            Assert.True((expected - atWillFinish).magnitude < 0.002f, "ghost at " + atWillFinish + " expected " + expected);
        }

        // Rules: a record survives Encode/decode with its header and tracks rounded to their
        // precision; broken text gives an invalid record with empty tracks (never an exception),
        // and the player refuses it; a missing file or level key reads as no record.
        [Fact]
        public void RecordTextRoundTripsAndBrokenTextIsInvalid()
        {
            // Fields that must survive the round trip: a position resolution of 5 and an angular
            // velocity precision of 2.
            var record = new GameRecord { sphereModel = FenlanoSphereModels.Evo, sphereHandling = 0.5f, sphereTopSpeed = 12.25f, gameTimeInSeconds = 63.456f, positionRezolution = 5, angularVelocityPrecision = 2 };
            record.positions.Add(new Vector3(1.2346f, 0, -2));
            record.positions.Add(new Vector3(-0.0004f, 7.1f, 3));
            record.angularVelocities.Add(new Vector3(0.126f, 0, 0));
            record.groundNormals.Add(Vector3.up);

            // The record is stored under level key 7; key 8 is never saved, so it reads back as
            // null further down.
            GameRecordsHandler.SaveGameRecord(7, record.Encode());
            GameRecord decoded = GameRecordsHandler.LoadGameRecord(7);
            Assert.True(decoded.isValid);
            Assert.Equal(FenlanoSphereModels.Evo, decoded.sphereModel);
            Assert.Equal(12.25f, decoded.sphereTopSpeed);
            Assert.Equal(63.456f, decoded.gameTimeInSeconds, 3);
            Assert.Equal(5, decoded.positionRezolution);
            // Positions keep three decimals: 1.2346 becomes 1.235 and -0.0004 becomes 0. Angular
            // velocities keep two: 0.126 becomes 0.13.
            Assert.Equal(new Vector3(1.235f, 0, -2), decoded.positions[0]);
            Assert.Equal(new Vector3(0, 7.1f, 3), decoded.positions[1]);
            Assert.Equal(new Vector3(0.13f, 0, 0), decoded.angularVelocities[0]);
            Assert.Equal(Vector3.up, decoded.groundNormals[0]);

            // Text written where the decimal separator is a comma reads back the same elsewhere.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // InvariantCulture is read-only, so a clone is needed before its decimal separator can
            // be changed.
            var commaCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            commaCulture.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = commaCulture;
            string commaText = record.Encode();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var fromComma = new GameRecord(commaText);
            // The original culture is restored before any assertion, so a failing assertion cannot
            // leave the comma culture set for later tests.
            CultureInfo.CurrentCulture = culture;
            Assert.Equal(12.25f, fromComma.sphereTopSpeed);
            Assert.Equal(63.456f, fromComma.gameTimeInSeconds, 3);

            // Each of these three strings must yield an invalid record with empty tracks, and must
            // not throw.
            foreach (string broken in new[] { "1#0#x", "", "1#1#1#1#1#5#3#1,2#1#3#0,0,0#1#3#0,1,0" })
            {
                var bad = new GameRecord(broken);
                Assert.False(bad.isValid);
                Assert.Empty(bad.positions);
                Assert.Empty(bad.groundNormals);
            }
            // An empty track cannot be decoded either.
            Assert.False(new GameRecord(new GameRecord().Encode()).isValid);
            // The player returns null instead of a ghost when given an invalid record.
            Assert.Null(GameRecordPlayer.Init().LoadGameRecord(new GameRecord("garbage"), true, FenlanoSphereModels.Evo, 1, 1, 1));

            Assert.Null(GameRecordsHandler.LoadGameRecord(8));
            Assert.Null(GameRecordsHandler.LoadFromFile("missing"));
            // SaveToFile and DeleteGameRecordFile return true on success; once the file is deleted
            // it reads back as null.
            Assert.True(GameRecordsHandler.SaveToFile(record, "r1"));
            Assert.True(GameRecordsHandler.DeleteGameRecordFile("r1"));
            Assert.Null(GameRecordsHandler.LoadFromFile("r1"));
        }

        // Rules of the cached fastest race: a slower race keeps the cache, an equal or faster one
        // replaces it, another level version counts as missing, and Save/Load keeps the cache.
        [Fact]
        public void FastestRaceCacheKeepsOnlyTheFastestPerVersionAndPersists()
        {
            // A single sample per track is enough for the encoded text to decode as valid.
            var rec = new GameRecord();
            rec.positions.Add(Vector3.one); rec.angularVelocities.Add(Vector3.zero); rec.groundNormals.Add(Vector3.up);
            var backend = new GameObject("Backend").AddComponent<Backend>();
            var manager = new FastestRaceManager(backend);

            manager.TryUpdateFastestRace(Race(50000, rec.Encode()));
            // 51000 is slower than the cached 50000, so the cache stays. The equal 50000 that
            // follows replaces it, then 42000 replaces that.
            manager.TryUpdateFastestRace(Race(51000, rec.Encode()));
            Assert.Equal(50000, manager.GetFastestRace(3, 2).gameTime);
            manager.TryUpdateFastestRace(Race(50000, rec.Encode()));
            manager.TryUpdateFastestRace(Race(42000, rec.Encode()));
            Assert.Equal(42000, manager.GetFastestRace(3, 2).gameTime);
            // A different version of the same track, or a different track, reads as no cached
            // race.
            Assert.Null(manager.GetFastestRace(3, 1));
            Assert.Null(manager.GetFastestRace(4, 2));

            manager.Save();
            // A new manager on the same backend reads back what Save wrote, including the record
            // text, which decodes to the original sample.
            var reloaded = new FastestRaceManager(backend);
            Assert.Equal(42000, reloaded.GetFastestRace(3, 2).gameTime);
            Assert.Equal(Vector3.one, reloaded.GetFastestRace(3, 2).GetGameRecord().positions[0]);
        }
    }
}
