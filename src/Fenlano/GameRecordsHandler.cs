/*
 * Saves and loads encoded game records in two stores: UserPrefs, keyed by level, and text files
 * under persistentDataPath/Temp/Recordings. In both stores an empty stored string loads as null
 * rather than as a record. The file methods catch every exception and report failure as false or
 * null.
 */
using UnityEngine;
using System.IO;

namespace Fenlano
{
	public static class GameRecordsHandler
	{
		private const string keyPrefix = "record";


		public static void SaveGameRecord(int levelID, string encodedGameRecord) {
			SaveToPlayerPrefs(levelID, encodedGameRecord);
		}

		public static GameRecord LoadGameRecord(int levelID) {
			return LoadFromPlayerPrefs(levelID);
		}



		private static void SaveToPlayerPrefs(int levelID, string encodedGameRecord) {
			// Level 7 gives the key "record7"; saving again for the same level overwrites the
			// previous record.
			string key = keyPrefix + levelID;
		
			UserPrefs.SetString(key, encodedGameRecord);
		}

		private static GameRecord LoadFromPlayerPrefs(int levelID) {
			string key = keyPrefix + levelID;

			string encodedGameRecord = UserPrefs.GetString(key, string.Empty);
			return encodedGameRecord == string.Empty ? null : new GameRecord(encodedGameRecord);
		}



		/// <summary>
		/// Creates the directory on any call where it is missing, so save, load and delete never
		/// need to prepare it.
		/// </summary>
		private static string GetFilePath() {
			string path = Path.Combine (Application.persistentDataPath, "Temp/Recordings");

			if (!Directory.Exists (path)) {
				Directory.CreateDirectory (path);
			}

			return path;
		}

		public static bool SaveToFile(GameRecord gameRecord, string fileName) {
			try {
				string path = GetFilePath ();
				File.WriteAllText(Path.Combine (path, fileName), gameRecord.Encode());
				return true;
			} catch (System.Exception) {
				return false;
			}
		}

		public static GameRecord LoadFromFile(string fileName) {
			try {
				string path = GetFilePath ();
				string encodedGameRecord = File.ReadAllText(Path.Combine (path, fileName));
				// An empty file loads as null, the same as a missing UserPrefs key.
				return encodedGameRecord == string.Empty ? null : new GameRecord(encodedGameRecord);
			} catch (System.Exception) {
				return null;
			}
		}

		public static bool DeleteGameRecordFile(string fileName) {
			// This call sits outside the try, so unlike save and load, a failure to create the
			// directory propagates from delete instead of returning false.
			string path = GetFilePath ();

			try {
				File.Delete(Path.Combine (path, fileName));
				return true;
			} catch (System.Exception) {
				return false;
			}
		}

	}
}
