/*
 * Decides when the locally stored fastest race for a level should be replaced or refreshed from
 * the backend. A race played locally replaces the stored one when it ties or beats its time. A
 * level is re-requested when it has no stored race or the stored one is over five minutes old.
 * Backend replies arrive through the subscribed response event and are stored when their recorded
 * gameplay is valid.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
	public class FastestRaceManager
	{
        #region variables
        FastestRaceData persistentData;
        Backend backend;
        readonly int refreshInterval = 5 * 60; //5 mins in seconds
        #endregion

        #region general

        public FastestRaceManager(Backend backend)
        {
            this.backend = backend;
            this.persistentData = new FastestRaceData();
            this.persistentData.Load();
            backend.OnGetFastestRaceResponse += OnBackendResponse;            
        }

		public void Save() {
			persistentData.Save ();
		}
		#endregion

		public void TryUpdateFastestRace(BackendRace race)
		{
			FastestRace currentFastestData = GetFastestRace(race.Track, race.TrackVersion);

			bool shouldUpdate = false;
			// A race stored for another track version comes back as null, so any time replaces it;
			// otherwise ties replace too, e.g. a new 5200 against a stored 5200.
			if(currentFastestData == null)
			{
				shouldUpdate = true;
			}
			else if(race.Time <= currentFastestData.gameTime)
			{
				shouldUpdate = true;
			}

			if(shouldUpdate)
			{
				this.persistentData.SetFastestRace(race);
			}
		}

        public void TryUpdateFastestRace(int levelID, int levelVersion)
        {
            FastestRace currentFastestData = GetFastestRace(levelID, levelVersion);

            bool shouldUpdate = false;
            // No request is sent while the stored race is at most 300 seconds old.
            if (currentFastestData == null)
            {
                shouldUpdate = true;
            }
            else if(TimeUtils.GetPassedTimeInSeconds(currentFastestData.updateTime) > refreshInterval)
            {
                shouldUpdate = true;
            }

            if (shouldUpdate)
            {
                this.backend.GetFastestRace(levelID, levelVersion);
            }
        }

        public FastestRace GetFastestRace(int levelID, int levelVersion)
        {
            return persistentData.GetFastestRace(levelID, levelVersion);
        }
        
        private void OnBackendResponse(ResponseContentGetFastestRaceData receivedData)
        {
            bool errorReceived = true;
            if (receivedData != null)
            {
                GameRecord gameRecord = new GameRecord(receivedData.Race.RaceData);
                if (gameRecord.isValid)
                {
                    persistentData.SetFastestRace(receivedData.Race);
                    errorReceived = false;
                }
            }

            if (errorReceived)
            {
                Debug.Log("Fastest race could not be processed!");
            }
        }

    }
}
