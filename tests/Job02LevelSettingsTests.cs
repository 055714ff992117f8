using Fenlano;
using Xunit;

namespace Fenlano.Tests
{
    /// <summary>Job 2: LevelSettingsData (JSON) -> LevelDefinition star times; Requirements' stat mapping.</summary>
    public class Job02LevelSettingsTests : EngineTest
    {
        private static Economy NewEconomy()
        {
            Economy economy = new Economy();
            economy.Init(ABTestSegments.LevelDesign_NotSegmented);
            return economy;
        }

        // Job path: Economy.Init -> Requirements -> LevelSettingsData -> JsonSettingsManager reads
        // src/Resources/LevelSettingsData.json; seconds become milliseconds, arena and name are set.
        [Fact]
        public void Job02_EconomyInitLoadsLevelSettingsFromJson()
        {
            Economy economy = NewEconomy();

            Assert.Equal(10, economy.GetAllLevelSettings().Count);
            LevelDefinition level1 = economy.GetLevelSettings(1);
            Assert.Equal(new[] { 25000, 33000, 41000 }, level1.starTime);
            Assert.Equal(1, level1.levelVersion);
            Assert.Equal("Level 1", level1.levelName);
            Assert.Null(economy.GetLevelSettings(11));
        }

        // Star thresholds for level 1 (25 / 33 / 41 s): a time equal to a target earns it.
        [Theory]
        [InlineData(25000, 3)]
        [InlineData(33000, 2)]
        [InlineData(41000, 1)]
        [InlineData(41001, 0)]
        [InlineData(0, 0)]
        public void Job02_StarsForTimeAtExactBoundaries(int timeMs, int stars)
        {
            LevelDefinition level1 = NewEconomy().GetLevelSettings(1);
            Assert.Equal(stars, level1.GetStarsCountForTime(timeMs));
        }

        // The time shown for a star count, with out-of-range counts clamped.
        [Fact]
        public void Job02_TimeForStarsClamps()
        {
            LevelDefinition level2 = NewEconomy().GetLevelSettings(2);   // 30 / 38 / 46 s
            Assert.Equal(30000, level2.GetTimeForStars(3));
            Assert.Equal(38000, level2.GetTimeForStars(2));
            Assert.Equal(46000, level2.GetTimeForStars(1));
            Assert.Equal(46000, level2.GetTimeForStars(0));
            Assert.Equal(30000, level2.GetTimeForStars(5));
        }

        // A settings file neither saved nor shipped is an error, not empty settings.
        [Fact]
        public void Job02_MissingSettingsFileThrows()
        {
            Assert.Throws<System.IO.FileNotFoundException>(() => LevelSettingsData.CreateInstance("NoSuchSettings"));
        }

        // Arenas hold 8, 8, 8, 6 levels: 8 is the last of arena 1, 9 the first of arena 2;
        // a level past 30 falls back to arena 1. A settings file saved in the data folder wins
        // over the shipped one.
        [Fact]
        public void Job02_ArenaForLevel()
        {
            JsonSettingsManager.Save(
                "{\"levels\":[{\"levelID\":8,\"starTime\":[1,2,3],\"levelVersion\":2}," +
                "{\"levelID\":9,\"starTime\":[1,2,3],\"levelVersion\":1}," +
                "{\"levelID\":16,\"starTime\":[1,2,3],\"levelVersion\":1}," +
                "{\"levelID\":17,\"starTime\":[1,2,3],\"levelVersion\":1}," +
                "{\"levelID\":30,\"starTime\":[1,2,3],\"levelVersion\":1}," +
                "{\"levelID\":31,\"starTime\":[1,2,3],\"levelVersion\":1}]}", "LevelSettingsData");

            Economy economy = NewEconomy();

            Assert.Equal(1, economy.GetLevelSettings(8).environment);
            Assert.Equal(2, economy.GetLevelSettings(9).environment);
            Assert.Equal(2, economy.GetLevelSettings(16).environment);
            Assert.Equal(3, economy.GetLevelSettings(17).environment);
            Assert.Equal(4, economy.GetLevelSettings(30).environment);
            Assert.Equal(1, economy.GetLevelSettings(31).environment);
            Assert.Equal(2, economy.GetLevelSettings(8).levelVersion);
            Assert.Equal(new[] { 1000, 2000, 3000 }, economy.GetLevelSettings(8).starTime);
        }

        // Requirements maps a sphere's 0..1 stats onto the physical ranges (speed 16..22,
        // handling 0.9..1.5), as Economy.GetSlotInfo shows them.
        [Fact]
        public void Job02_RequirementsStatMapping()
        {
            Economy economy = NewEconomy();

            FenlanoSpherePhysicalInfo slowest = economy.GetSlotInfo(EconomyConfig.fenlanoSpheresProgression[0]).physicalInfo;
            FenlanoSpherePhysicalInfo middle = economy.GetSlotInfo(EconomyConfig.fenlanoSpheresProgression[2]).physicalInfo;
            FenlanoSpherePhysicalInfo fastest = economy.GetSlotInfo(EconomyConfig.fenlanoSpheresProgression[4]).physicalInfo;
            Assert.Equal(22f, slowest.maxTopSpeed, 3);
            Assert.Equal(16f, slowest.topSpeed, 3);
            Assert.Equal(0.9f, slowest.handling, 3);
            Assert.Equal(16f + 6f * 0.667f, middle.topSpeed, 3);
            Assert.Equal(0.9f + 0.6f * 0.5f, middle.handling, 3);
            Assert.Equal(22f, fastest.topSpeed, 3);
            Assert.Equal(1.5f, fastest.handling, 3);
        }
    }
}
