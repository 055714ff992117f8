/*
 * Shows the current identity and ties BackendTest.simulatedGameCenterID to an input field. Start
 * loads the field once. Update writes it back and rebuilds the player name, segment and ID labels
 * every frame with rich-text tags.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

public class LocalUserBehaviour : MonoBehaviour
{
	public GameObject windowCustomCredentials;
	public Text textUserData;
	public Text textPlayerName;
	public Text textSegment;
	public InputField inputGameCenterID;

	private void Start()
	{
		if (BackendTest.isPresent)
		{
			inputGameCenterID.text = BackendTest.Instance.simulatedGameCenterID;
		}
	}

	private void Update()
	{
		if (BackendTest.isPresent)
		{
			BackendTest.Instance.simulatedGameCenterID = inputGameCenterID.text;

			textPlayerName.text = "Player Name: <b>" + BackendTest.Instance.PlayerName + "</b>";
			textSegment.text = "Segment: <b>" + BackendTest.Instance.Segment + "</b>";

			textUserData.text = "<b>" + BackendTest.Instance.GUID + "</b>";
			textUserData.text += "\n<b>" + BackendTest.Instance.InstallID + "</b>";
			// When BackendTest reports an inventory conflict, the remote install ID is shown in
			// red with a CONFLICT marker. Otherwise it is shown plainly under the GUID and the
			// local install ID.
			if (BackendTest.Instance.IsInventoryConflict)
			{
				textUserData.text += "\n<b><color=red>" + BackendTest.Instance.RemoteInstallID + " (CONFLICT)</color></b>";
			}
			else
			{
				textUserData.text += "\n<b>" + BackendTest.Instance.RemoteInstallID + "</b>";
			}			
		}
	}

	public void EditUser()
	{
		windowCustomCredentials.SetActive(true);
	}
}
