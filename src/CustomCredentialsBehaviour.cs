/*
 * Edits credentials in a form. Opening the form fills its fields from BackendTest's current
 * values, and Save copies them into the custom fields and applies them.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

using Fenlano;

public class CustomCredentialsBehaviour : MonoBehaviour
{
	public InputField inputPlayerName;
	public InputField inputSegment;
	public InputField inputGUID;
	public InputField inputInstallID;

	private void OnEnable()
	{
		// Without BackendTest the fields keep whatever text they already had.
		if (BackendTest.isPresent)
		{
			inputPlayerName.text = BackendTest.Instance.PlayerName;
			inputSegment.text = BackendTest.Instance.Segment.ToString();
			inputGUID.text = BackendTest.Instance.GUID;
			inputInstallID.text = BackendTest.Instance.InstallID;
		}
	}

	public void Save()
	{
		BackendTest.Instance.customPlayerName = inputPlayerName.text;
		// Non-numeric segment text makes int.Parse throw. The credentials are then not applied and
		// the window stays open.
		BackendTest.Instance.customSegment = int.Parse(inputSegment.text);
		BackendTest.Instance.customGUID = inputGUID.text;
		BackendTest.Instance.customInstallID = inputInstallID.text;

		BackendTest.Instance.SetCustomCredentials();
        
		gameObject.SetActive(false);
	}

	public void ClearGUID()
	{
		inputGUID.text = string.Empty;
	}

	public void NewInstallID()
	{
		inputInstallID.text = BackendUtils.GenerateUniqueID();
	}
}
