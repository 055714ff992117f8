/*
 * Forwards its play button to OnPlayGameRecord and its load button to OnLoadGameRecord, passing
 * the race id typed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayRecordPanel : MonoBehaviour
{
	public System.Action OnPlayGameRecord = null;
	public System.Action<long> OnLoadGameRecord = null;

	public InputField inputRaceID;

	public void OnButtonPlayGameRecord()
	{
		if (OnPlayGameRecord != null)
		{
			OnPlayGameRecord();
		}
	}

	public void OnButtonLoadGameRecord()
	{
		long raceID = -1;
		// Text that isn't a whole number, or a value of zero or less, does nothing.
		if (long.TryParse(this.inputRaceID.text, out raceID) && raceID > 0)
		{
			if (OnLoadGameRecord != null)
			{
				OnLoadGameRecord(raceID);
			}
		}
	}
}
