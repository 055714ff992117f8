/*
 * Keeps the fastest race for each level in a dictionary keyed by level ID and persists it as JSON
 * under one UserPrefs key. Unity's JsonUtility does not serialize dictionaries, so the
 * serialization callbacks copy the values into an array before writing and rebuild the dictionary
 * from that array after reading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
	[Serializable]
	public class FastestRaceData : IStorable, ISerializationCallbackReceiver
	{
		Dictionary<int, FastestRace> races = new Dictionary<int, FastestRace>();

		#region serialization
		[SerializeField] FastestRace[] serializableRaces;

		public void OnBeforeSerialize()
		{
			int i = 0;
			serializableRaces = new FastestRace[races.Count];
			foreach (KeyValuePair<int, FastestRace> pair in races)
			{
				serializableRaces[i++] = pair.Value;
			}
		}

		public void OnAfterDeserialize()
		{
			// initialize reference values if null
			if (races == null)
			{
				races  = new Dictionary<int, FastestRace>();
			}

			if (serializableRaces != null)
			{
				for (int i = 0; i < serializableRaces.Length; i++)
				{
					// Each entry is keyed by its own levelID; if two entries share one, the later
					// entry wins.
					races[serializableRaces[i].levelID] = serializableRaces[i];
				}
			}
		}
		#endregion

		public FastestRace GetFastestRace(int levelID, int levelVersion)
        {
            // A race stored for another version of the level counts as missing, so callers get
            // null.
            if (races.ContainsKey(levelID) && races[levelID].levelVersion == levelVersion)
            {
                return races[levelID];
            }

            return null;
        }

        public void SetFastestRace(BackendRace backendRace)
        {
            int levelID = backendRace.Track;
			if (races.ContainsKey(levelID))
			{
				// The existing entry is updated in place, version included, when its record file
				// saves.
				races[levelID].Update (backendRace);
			}
			else
			{
                FastestRace race = FastestRace.Create(backendRace);
                if(race != null)
                {
                    races[levelID] = race;
                }
			}
        }

        #region storable
        public void Save() {
			string jsonString = JsonUtility.ToJson(this, true);
			UserPrefs.SetString("StoredFastestRaceData", jsonString);			
		}

        public void Load()
        {
            if (UserPrefs.HasKey("StoredFastestRaceData"))
            {
                string stringVal = UserPrefs.GetString("StoredFastestRaceData", string.Empty);
                JsonUtility.FromJsonOverwrite(stringVal, this);
            }
        }
		#endregion
	}
}
