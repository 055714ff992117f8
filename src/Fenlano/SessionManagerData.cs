/*
 * Holds the session values that SessionManager persists, written as pretty-printed JSON under one
 * UserPrefs key. A dirty flag set by markForSaving makes Save a no-op until something has been
 * marked.
 */
using UnityEngine;

namespace Fenlano
{
	[System.Serializable]
	public class SessionManagerData:IStorable
	{
		/// <summary>
		/// Private and without SerializeField, so JsonUtility leaves it out of the stored JSON.
		/// </summary>
		private bool someValueChanged;

		public string DateTimeOnApplicationPausedString = string.Empty;
		public float TotalPlayTime;
		public float RealTimeWhenApplicationPaused;
		public GameSessionStatus SessionStatusOnQuit;

		public SessionManagerData ()
		{
		}

		private void logDebugMessage (string messageString)
		{
		}

		public void markForSaving ()
		{
			someValueChanged = true;
		}


		public void Save ()
		{
			// Repeated Save calls after a single mark write only once, because the flag is cleared
			// before writing.
			if (!someValueChanged) {
				return;
			}
			someValueChanged = false;

			//grab local vars and stick in PlayerPrefs
			string jsonString = JsonUtility.ToJson (this, true);

			logDebugMessage ("Saving Data to PlayerPrefs\n" + jsonString);
			UserPrefs.SetString ("StoredSessionManagerData", jsonString);

		}

		public void Load ()
		{
			if (UserPrefs.HasKey ("StoredSessionManagerData")) {

				//grab from PlayerPrefs and populate local vars
				string jsonString = UserPrefs.GetString ("StoredSessionManagerData");

				logDebugMessage ("Loading Data from PlayerPrefs\n" + jsonString);

				// FromJsonOverwrite fills this existing object; fields missing from the JSON keep
				// their current values.
				JsonUtility.FromJsonOverwrite (jsonString, this);

				this.someValueChanged = false;
			}
		}
	}
}
