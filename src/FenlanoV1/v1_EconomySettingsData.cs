/*
 * Holds economy tuning values read from a JSON settings file through JsonSettingsManager and
 * JsonUtility. CreateInstance sets the filename and path and loads at once. Load overwrites only
 * the fields present in the JSON, and Save writes every public field back.
 */
using Fenlano;
using UnityEngine;

namespace FenlanoV1
{
	public class v1_EconomySettingsData : IStorable
	{
		public float energyUnitsChargingPerSecond;
		public float diamondCostPerEnergyUnit;
		public float diamondValueInCoins;
		public int ticketCost;
		public int[] xpLevelForSlot;
		public int[] coinCostForSlot;
		public int[] xpPointsForLevel;
		public int[] collectableCoinValueForLevel;
		public int[] collectableEnergyValueForLevel;
		public v1_UpgradeData[] topSpeedUpgrades;
		public v1_UpgradeData[] handlingUpgrades;
		public v1_UpgradeData[] energyCapacityUpgrades;
		public int[] unlockTimeForCollectCoinsMissions;
		public int[] unlockTimeForCollectEnergyMissions;
		public v1_PVPCostAndReward[] pvpCostAndReward;
		public int[] energyDrainPerTier;
		public v1_TierInterval[] tierInterval;
		public v1_DiamondPack[] diamondPacks;
		public int pvpOpenSpan;
		public int triesPerTicket;
		/// <summary>
		/// Path and filename are public and unmarked, so Save writes them into the JSON, and a file
		/// that contains them replaces them on Load.
		/// </summary>
		public string path = string.Empty;
		public string filename = "EconomySettingsData";

		public v1_EconomySettingsData ()
		{
		}

		/// <summary>
		/// The default filename here matches the field's "EconomySettingsData",
		/// so callers relying on the default load the economy file.
		/// </summary>
		public static v1_EconomySettingsData CreateInstance (string filename = "EconomySettingsData", string path = "")
		{
			v1_EconomySettingsData ret = new v1_EconomySettingsData ();
			ret.path = path;
			ret.filename = filename;

			ret.Load ();

			return ret;
		}

		public void Save ()
		{
			string settingsJSON = JsonUtility.ToJson (this, true);
			JsonSettingsManager.Save (settingsJSON, filename, path);
		}

		public void Load ()
		{
			string settingsJSON = JsonSettingsManager.Load (filename, path);
			JsonUtility.FromJsonOverwrite (settingsJSON, this);
		}
	}
}
