/*
 * Holds the ad settings and play-time stamps, and saves them to UserPrefs as one pretty-printed
 * JSON string under the key "StoredAdManagerData". Callers change public fields, call
 * markForSaving, then call Save, which writes only when something was marked. Load overwrites the
 * fields from that key if it exists, or else leaves the field initializers in place.
 */
using System;
using Fenlano;
using UnityEngine;

[Serializable]
public class AdStorableData : IStorable
{
	// Interstitial Values
	public bool InterstitialFinishLevelPlacementEnabled = true;
	public int InterstitialFinishTimeInterval = 120;
	public float LastIntestitialShowTotalPlayTime;
	public float InterstitialNotBefore;
	public bool InterstitialRespawnPlacementEnabled = false;
	public int InterstitialRespawnTimeInterval = 180;
	public bool InterstitialChangeScreenPlacementEnabled = false;
	public int InterstitialChangeScreenTimeInterval = 240;
	public int InterstitialFinishedOnboardingLastUnlockedLevel = 6;
	public int InterstitialOnboardingTimeInterval = 300;

	public int InterstitialDelayForIAP = 600;

	public int InterstitialDelayForRewarded = 120;

	public int InterstitialDelayForAppBackground = 120;

	// Rewarded Values 
	public bool RewardedLowEnergyPlacementEnabled = true;
	public float LastRewardedPVPTicketsShowTotalPlayTime;
	public float LastRewardedPVPExtraTryShowTotalPlayTime;
	public float LastRewardedLowEnergyShowTotalPlayTime;

	public bool RewardedPVPTicketPlacementEnabled = true;
	public bool RewardedPVPExtraTryPlacementEnabled = false;

	/// <summary>
	/// These three intervals have no initializer, so they stay 0 until a stored JSON supplies them.
	/// </summary>
	public int RewardedLowEnergyTimeInterval;
	public int RewardedPVPTicketsTimeInterval;
	public int RewardedPVPExtraTryTimeInterval;
	public float RewardedPlacementPVPExtryTryMaximumTimeDifference = 3f;

	/// <summary>
	/// Dirty flag that decides whether Save writes. It is private and lacks SerializeField, so
	/// JsonUtility leaves it out of the JSON.
	/// </summary>
	bool someValueChanged;

	void logDebugMessage(string messageString) // to prevent debug outputs in release builds
	{
	}

	public void markForSaving()
	{
		someValueChanged = true;
	}

	public void Save()
	{
		if (!someValueChanged) return;
		// The flag is cleared before the write, so a second Save with no new markForSaving call
		// returns early.
		someValueChanged = false;

		string json = JsonUtility.ToJson(this, true);
		if (Debug.isDebugBuild)
		{
			logDebugMessage("Saving Data to PlayerPrefs\n" + json);
		}

		UserPrefs.SetString("StoredAdManagerData", json);
	}

	public void Load()
	{
        if (UserPrefs.HasKey("StoredAdManagerData"))
        {
            string json = UserPrefs.GetString("StoredAdManagerData", string.Empty);

            if (Debug.isDebugBuild)
            {
                logDebugMessage("Loading Data from PlayerPrefs\n" + json);
            }

            // FromJsonOverwrite sets only the fields found in the JSON, so a field missing from
            // older stored data keeps its current value.
            JsonUtility.FromJsonOverwrite(json, this);

            // The fields now match what is stored, so nothing is pending until the next
            // markForSaving.
            someValueChanged = false;
        }
	}
}
