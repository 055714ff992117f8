/*
 * Loads per-level star time thresholds from a JSON settings file and indexes the levels by id. The
 * file holds times in seconds and memory holds milliseconds: Load converts after reading, and Save
 * converts back around the write. Each level also gets an arena number and a display name, which
 * are kept out of the JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano {
	[System.Serializable]
	public class LevelDefinition {
		public int levelID;
		public int[] starTime;			// json field => values in seconds
		public int levelVersion;
		[NonSerialized]
		public int environment;
		[NonSerialized]
		public string levelName;

		public LevelDefinition() {
		}

		/// <summary>
		/// Thresholds run fastest first, and the first one the time meets gives len minus its
		/// index. Example with 30000, 45000, 60000: 40000 ms gives 2 stars, 70000 gives 0, and a
		/// time of 0 or less always gives 0.
		/// </summary>
		public int GetStarsCountForTime(int timeInMilliseconds) {
			if (timeInMilliseconds > 0) {
				int len = starTime.Length;
				for (int i = 0; i < len; i++) {
					if (timeInMilliseconds <= starTime[i]) {
						return len - i;
					}
				}
				return 0;
			} else
				return 0;
		}

		public int GetTimeForStars(int starsCount) {			
			// Three stars read index 0 and fewer stars read later entries; counts out of range are
			// clamped to the ends of the array.
			int idx = starTime.Length - starsCount;
			idx = Mathf.Clamp(idx, 0, starTime.Length-1);
			return starTime [idx];
		}
	}

	public class LevelSettingsData: IStorable {
		[SerializeField]
		private LevelDefinition[] levels;
		public Dictionary<int, LevelDefinition> levelData = new Dictionary<int, LevelDefinition>();
		[NonSerialized]
		public string path = string.Empty;
		[NonSerialized]
		public string filename = "LevelSettingsData";

		public LevelSettingsData() {
		}

		public static LevelSettingsData CreateInstance(string filename = "LevelSettingsData", string path = "") {
			LevelSettingsData ret = new LevelSettingsData ();
			ret.path = path;
			ret.filename = filename;

			ret.Load ();

			return ret;
		}

		private void ProcessLevelsAfterDeserialization() {
			levelData = new Dictionary<int, LevelDefinition>();		// recreate
			int len = levels.Length;
			for (int i = 0; i < len; i++) {
				// Dictionary.Add throws if the file has a duplicate levelID.
				levelData.Add(levels[i].levelID, levels[i]);
				ConvertArraySecondsToMilliseconds (ref levels [i].starTime);
				levels [i].environment = GetEnvironmentForLevel (levels [i].levelID);
				levels [i].levelName = string.Format ("Level {0}", levels [i].levelID);
			}
		}

		private void ConvertArraySecondsToMilliseconds(ref int[] array) {
			for (int i = 0; i < array.Length; i++) {
				array [i] *= 1000;
			}
		}
			
		private int GetEnvironmentForLevel(int levelID) {
			int count = 0;
			for (int i = 0; i < EconomyConfig.levelsPerArena.Length; i++) {
				count += EconomyConfig.levelsPerArena [i];
				// The cumulative arena ends are 8, 16, 24 and 30, so level 9 is in arena 2; ids
				// past 30 log an error and get arena 1.
				if (levelID <= count) {
					return i + 1;
				}
			}
			UnityEngine.Debug.LogError("Arena not found for level: " + levelID);
			return 1;
		}

		// IStorable implementation

		public void Save() {
			for (int i = 0; i < levels.Length; i++) {
				for (int j = 0; j < levels [i].starTime.Length; j++) {
					// Integer division to whole seconds for the JSON, then multiplied back, so
					// memory holds milliseconds again; any part below a second is lost.
					levels [i].starTime [j] /= 1000;
				}
			}
			string settingsJSON = JsonUtility.ToJson(this, true);
			for (int i = 0; i < levels.Length; i++) {
				ConvertArraySecondsToMilliseconds (ref levels [i].starTime);
			}
			JsonSettingsManager.Save (settingsJSON, filename, path);
		}

		public void Load() {
			string settingsJSON = JsonSettingsManager.Load (filename, path);
			JsonUtility.FromJsonOverwrite (settingsJSON, this);
			ProcessLevelsAfterDeserialization ();
		}
	}
}
