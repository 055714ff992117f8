/*
 * Holds one level's best race as serializable metadata, while the recorded gameplay itself is
 * saved to a file named "Fastest_" plus the level ID. Create and Update save that file first and
 * copy the backend race fields only when the save succeeds; otherwise the fields stay unchanged.
 */
using System;
using UnityEngine;

namespace Fenlano
{
	[Serializable]
	public class FastestRace
	{
        public long updateTime;
        public int levelID;
        public int levelVersion;
        public int gameTime;
        public FenlanoSphereModels sphereModel;
        public string playerName = string.Empty;

        public FastestRace()
        {
		}

		public static FastestRace Create(BackendRace backendRace)
        {
            FastestRace ret = new FastestRace();

            ret.levelID = backendRace.Track;
            // levelID is set first because GetFileName reads it; a failed save makes Create return
            // null.
            if (ret.Update(backendRace))
            {
                return ret;
            }
            return null;
        }

		public bool Update(BackendRace backendRace) {
			GameRecord gameRecord = new GameRecord (backendRace.RaceData);
			if (GameRecordsHandler.SaveToFile (gameRecord, GetFileName ())) {
				updateTime = CaltaLia.TimeUtils.CurrentTime.ToBinary();
				levelID = backendRace.Track;
				levelVersion = backendRace.TrackVersion;
				gameTime = backendRace.Time;
				sphereModel = backendRace.SphereModel;
				playerName = backendRace.UserName;

				return true;
			}

			return false;
		}

		public GameRecord GetGameRecord() {
			return GameRecordsHandler.LoadFromFile (GetFileName ());
		}

		private string GetFileName() {
			return string.Format ("Fastest_{0}", levelID);
		}
    }
}
