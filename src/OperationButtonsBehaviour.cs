/*
 * Opens the input window and confirm button for each backend operation, and closes them all at
 * once. Each open method activates a details window, the matching OK button and the shared cancel
 * button. The details behaviours fill themselves when their windows become active. The race and
 * PVP windows are shared between operations, so each operation sets their anchored positions so
 * they stack.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;

using Fenlano;

public class OperationButtonsBehaviour : MonoBehaviour
{
	public GameObject windowInventoryDetails;
	public GameObject windowRaceDetails;
	public GameObject windowPVPDetails;
	public GameObject windowGetPVPDetails;
	public GameObject windowGetRaceDetails;

	public GameObject buttonOkSaveInventory;
	public GameObject buttonOkSaveRace;
	public GameObject buttonOkUpdateInventory;
	public GameObject buttonOkGetPVP;
	public GameObject buttonOkGetRace;
	public GameObject buttonOkSavePVPRace;
	public GameObject buttonOkCompletePVP;
	public GameObject buttonCancel;

	public void SaveInventory()
	{
		windowInventoryDetails.SetActive(true);
		buttonOkSaveInventory.SetActive(true);
		buttonCancel.SetActive(true);
	}

	/// <summary>
	/// Shown alone, the race window sits 150 up. SavePVPRace moves it to 175 and puts the PVP
	/// window at -80 so both fit.
	/// </summary>
	public void SaveRace()
	{
		windowRaceDetails.SetActive(true);
		buttonOkSaveRace.SetActive(true);
		buttonCancel.SetActive(true);

		RectTransform tr = windowRaceDetails.GetComponent<RectTransform>();
		tr.anchoredPosition = Vector2.up * 150;
	}

	public void UpdateInventory()
	{
		windowInventoryDetails.SetActive(true);
		buttonOkUpdateInventory.SetActive(true);
		buttonCancel.SetActive(true);
	}

	public void GetPVP()
	{
		windowGetPVPDetails.SetActive(true);
		buttonOkGetPVP.SetActive(true);
		buttonCancel.SetActive(true);
	}

	public void GetRace()
	{
		windowGetRaceDetails.SetActive(true);
		buttonOkGetRace.SetActive(true);
		buttonCancel.SetActive(true);
	}

	public void SavePVPRace()
	{
		// Status and result are reset before the window is activated, so
		// PVPDetailsBehaviour.OnEnable reads the new values and shows Playing with the result
		// dropdown locked.
		BackendTest.Instance.pvpStatus = BackendPVPStatus.Playing;
		BackendTest.Instance.pvpResult = BackendPVPResult.Unknown;

		windowRaceDetails.SetActive(true);
		windowPVPDetails.SetActive(true);
		buttonOkSavePVPRace.SetActive(true);
		buttonCancel.SetActive(true);

		RectTransform tr = windowRaceDetails.GetComponent<RectTransform>();
		tr.anchoredPosition = Vector2.up * 175;

		tr = windowPVPDetails.GetComponent<RectTransform>();
		tr.anchoredPosition = Vector2.up * -80;
	}

	public void CompletePVP()
	{
		// Completed makes the result dropdown editable when the window opens, starting from
		// Unknown.
		BackendTest.Instance.pvpStatus = BackendPVPStatus.Completed;
		BackendTest.Instance.pvpResult = BackendPVPResult.Unknown;

		windowPVPDetails.SetActive(true);
		buttonOkCompletePVP.SetActive(true);
		buttonCancel.SetActive(true);

		RectTransform tr = windowPVPDetails.GetComponent<RectTransform>();
		tr.anchoredPosition = Vector2.up * 75;
	}

	/// <summary>
	/// Deactivates every window and button whichever operation opened them, so it needs no record
	/// of which one is open.
	/// </summary>
	public void CloseOperationWindow()
	{
		windowInventoryDetails.SetActive(false);
		windowRaceDetails.SetActive(false);
		windowPVPDetails.SetActive(false);
		windowGetPVPDetails.SetActive(false);
		windowGetRaceDetails.SetActive(false);

		buttonOkSaveInventory.SetActive(false);
		buttonOkSaveRace.SetActive(false);
		buttonOkUpdateInventory.SetActive(false);
		buttonOkGetPVP.SetActive(false);
		buttonOkGetRace.SetActive(false);
		buttonOkSavePVPRace.SetActive(false);
		buttonOkCompletePVP.SetActive(false);
		buttonCancel.SetActive(false);
	}
}
