/*
 * Loads per-level star times, coin rewards and XP from a JSON settings file and indexes the levels
 * by id after each Load. Times stay in seconds as floats, with no conversion on load or save.
 * After loading, each level's environment is recomputed from its id and its level number is set to
 * the id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fenlano;
using UnityEngine;

namespace FenlanoV1
{
	[System.Serializable]
	public class v1_LevelDefinition
	{
		public int levelID;				
		public int environment;
		public float[] starTime;		
		public int[] starCoinReward;
		public int xpReward;
		[NonSerialized]
		public int levelNumber;
		[NonSerialized]
		public int levelVersion = 1;

		public v1_LevelDefinition ()
		{
		}

		public string levelName {
			get {
				StringBuilder builder = new StringBuilder ();
				builder.Append ("Level ");
				builder.Append (levelNumber.ToString ());
				return builder.ToString ();
			}
		}

		public int GetStarsCountForTime (float timeInSeconds)
		{
			if (timeInSeconds > 0) {
				int len = starTime.Length;
				for (int i = 0; i < len; i++) {
					// Thresholds run fastest first: with 30, 45 and 60, a 50-second run meets
					// index 2 and gets 1 star.
					if (timeInSeconds <= starTime [i]) {
						return len - i;
					}
				}
				return 0;
			} else
				return 0;
		}

		public int GetRewardForTime (float timeInSeconds)
		{
			int currentStarsCount = GetStarsCountForTime (timeInSeconds);
			// Index is 3 minus the stars, so three stars read entry 0 and zero stars read entry 3;
			// the reward array needs at least four entries.
			return starCoinReward[3 - currentStarsCount];
		}

		public int GetBaseReward ()
		{
			// The last entry, which is the zero-star reward when there are four entries.
			return starCoinReward [starCoinReward.Length - 1];
		}

		public float GetTimeForStars (int starsCount)
		{					
			int idx = starTime.Length - starsCount;
			idx = Mathf.Clamp (idx, 0, starTime.Length - 1);
			return starTime [idx];
		}
	}

	public class v1_LevelSettingsData : IStorable
	{
		[SerializeField]
		private v1_LevelDefinition[] levels;
		/// <summary>
		/// Public and unmarked, so Save writes them into the JSON, and Load takes them from a file
		/// that contains them.
		/// </summary>
		public string path = string.Empty;
		public string filename = "LevelSettingsData";

		public Dictionary<int, v1_LevelDefinition> levelData = new Dictionary<int, v1_LevelDefinition> ();

		public v1_LevelSettingsData ()
		{
		}

		public static v1_LevelSettingsData CreateInstance (string filename = "LevelSettingsData", string path = "")
		{
			v1_LevelSettingsData ret = new v1_LevelSettingsData ();
						ret.path = path;
						ret.filename = filename;

						ret.Load ();

			return ret;
		}

		private void ProcessLevelsAfterDeserialization ()
		{
			levelData = new Dictionary<int, v1_LevelDefinition> ();		// recreate
			int len = levels.Length;
			for (int i = 0; i < len; i++) {
				levelData.Add (levels [i].levelID, levels [i]);
				// Replaces any environment read from the file with the one derived from the id
				// through the 8, 8, 8, 6 arena table.
				levels [i].environment = GetEnvironmentForLevel (levels [i].levelID);
				levels [i].levelNumber = levels [i].levelID;
			}
		}

		private int GetEnvironmentForLevel (int levelID)
		{
			int count = 0;
			for (int i = 0; i < EconomyConfig.levelsPerArena.Length; i++) {
				count += EconomyConfig.levelsPerArena [i];
				if (levelID <= count) {
					return i + 1;
				}
			}
			UnityEngine.Debug.LogError ("Arena not found for level: " + levelID);
			return 1;
		}

		// IStorable implementation

		public void Save ()
		{
			string settingsJSON = JsonUtility.ToJson (this, true);
			JsonSettingsManager.Save (settingsJSON, filename, path);
		}

		public void Load ()
		{
			string settingsJSON = JsonSettingsManager.Load (filename, path);
			JsonUtility.FromJsonOverwrite (settingsJSON, this);
			ProcessLevelsAfterDeserialization ();
		}
	}
}
