using Fenlano;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    /// <summary>Job 3: UserPrefs over PlayerPrefs, UserInventory load/save, UserDataHandler's version check.</summary>
    public class Job03SaveDataTests : EngineTest
    {
        // What StateLoading.LoadGenerics and LoadEconomy do at each app start.
        private static UserInventory StartApp()
        {
            UserPrefs.Init();
            UserDataHandler.CheckUserInventory();
            return UserInventory.CreateInstance();
        }

        // Job path: the first start reads the shipped UserInventory.json and keeps it in
        // PlayerPrefs; what the game saves comes back after the app restarts.
        [Fact]
        public void Job03_InventorySurvivesRestart()
        {
            UserInventory inventory = StartApp();
            Assert.True(UserPrefs.isNewInstall);
            Assert.True(UserPrefs.HasKey(PlayerPrefsKeys.STORED_USER_INVENTORY));
            Assert.Equal(-1, inventory.lastUsedSphereIndex);
            Assert.Equal(0, inventory.spheresCount);
            Assert.Equal(new[] { 1 }, inventory.levelData.Keys);

            inventory.playerName = "Ana";
            inventory.adsRemoved = true;
            inventory.UnlockLevel(2, 1);
            inventory.SetBestTime(1, 1, 24000, 3);
            inventory.Save();

            EngineLoop.Reset(dataPath);   // app restart: PlayerPrefs reload from their file
            UserInventory reloaded = StartApp();

            Assert.False(UserPrefs.isNewInstall);
            Assert.False(UserPrefs.isNewVersion);
            Assert.Equal("Ana", reloaded.playerName);
            Assert.True(reloaded.adsRemoved);
            Assert.Equal(2, reloaded.levelData.Count);
            Assert.Equal(24000, reloaded.levelData[1].bestTime);
            Assert.Equal(3, reloaded.levelData[1].stars);
            Assert.Equal(0, reloaded.levelData[2].bestTime);
        }

        // After an app update, a level whose version changed loses its best time and stars; an
        // unfinished one just takes the new version; a level with the current version keeps its
        // record. Without an update nothing is touched.
        [Theory]
        [InlineData("0.9.0", true)]
        [InlineData("1.0.0", false)]
        public void Job03_ChangedLevelVersionResetsRecord(string previousAppVersion, bool updated)
        {
            UserInventory old = UserInventory.CreateInstance();
            old.levelData[1].levelVersion = 0;
            old.SetBestTime(1, 0, 20000, 3);
            old.UnlockLevel(2, 0);
            old.UnlockLevel(3, 1);
            old.SetBestTime(3, 1, 30000, 2);
            old.Save();
            UserPrefs.SetString("appVersion", previousAppVersion);
            EngineLoop.Reset(dataPath);

            UserInventory inventory = StartApp();

            Assert.Equal(updated, UserPrefs.isNewVersion);
            Assert.Equal(previousAppVersion, UserPrefs.previousAppVersion);
            Assert.Equal(updated ? 0 : 20000, inventory.levelData[1].bestTime);
            Assert.Equal(updated ? 0 : 3, inventory.levelData[1].stars);
            Assert.Equal(updated ? 1 : 0, inventory.levelData[2].levelVersion);
            Assert.Equal(30000, inventory.levelData[3].bestTime);
            Assert.Equal(2, inventory.levelData[3].stars);
            Assert.Equal("1.0.0", UserPrefs.GetString("appVersion"));
        }

        // UserPrefs' own rules over PlayerPrefs: defaults for missing keys, bools as ints,
        // Vector3 as text falling back whole to the default, deletes.
        [Fact]
        public void Job03_UserPrefsRules()
        {
            Assert.True(UserPrefs.GetBool("b", true));
            Assert.Equal(-1, UserPrefs.GetInt("i"));
            Assert.Equal(-1f, UserPrefs.GetFloat("f"));
            Assert.Equal("x", UserPrefs.GetString("s", "x"));

            UserPrefs.SetInt("b", 2);
            Assert.True(UserPrefs.GetBool("b"));
            UserPrefs.SetBool("b", false);
            Assert.False(UserPrefs.GetBool("b", true));
            Assert.Equal(0, PlayerPrefs.GetInt("b", 7));

            UserPrefs.SetFloat("f", 2.5f);
            UserPrefs.SetVector3("v", new Vector3(1.5f, -2f, 3f));
            EngineLoop.Reset(dataPath);
            Assert.Equal(2.5f, UserPrefs.GetFloat("f"));
            Assert.Equal(new Vector3(1.5f, -2f, 3f), UserPrefs.GetVector3("v"));

            UserPrefs.SetString("v", "1|oops|3");
            Assert.Equal(Vector3.one, UserPrefs.GetVector3("v", Vector3.one));
            UserPrefs.SetString("v", "1|2");
            Assert.Equal(Vector3.one, UserPrefs.GetVector3("v", Vector3.one));

            UserPrefs.DeleteKey("f");
            UserPrefs.DeleteKey("never-set");
            Assert.False(UserPrefs.HasKey("f"));
            Assert.Equal(-1f, UserPrefs.GetFloat("f"));
        }
    }
}
