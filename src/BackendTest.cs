/*
 * Drives manual calls against the Backend component and shows their traffic. Start finds the
 * Backend in the scene, reads its stored credentials into the public fields and copies them into
 * the custom fields. Update then re-reads the credential fields every frame. Operation methods
 * clear operationResponse and call the Backend; the Get calls first subscribe a callback that
 * unsubscribes itself and appends the reply as indented JSON. The UI behaviours in the other files
 * read and write the public fields through Instance once isPresent is set, and OnGUI draws an
 * immediate-mode set of the same buttons and log.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using System;

using UnityEngine;

using Fenlano;

public class BackendTest : Singleton<BackendTest>
{
	#region CLASS METHODS - MONOBEHAVIOUR
	/// <summary>
	/// Set at the top of Start, before the Backend lookup, so it is true even when no Backend is
	/// found. It stays false until this Start runs, which is what lets the UI behaviours skip
	/// Instance before then.
	/// </summary>
	public static bool isPresent;

	private void Start()
	{
		isPresent = true;

		// Update and OnGUI return early when this lookup finds nothing, so they do nothing without
		// a Backend in the scene.
		backend = FindObjectOfType<Backend>();

		if (backend == null)
		{
			return;
		}

		// The credentials object is kept because Update reads from it every frame.
		backendCredentials = backend.DebugGetCredentials();
		backendCredentials.DebugGetCredentials(out GUID, out InstallID, out PlayerName, out Segment, out GameCenterID, out RemoteInstallID);

		// Seeds the custom fields from the stored identity, so the custom-credentials step starts
		// from the current values. RemoteInstallID and GameCenterID have no custom counterpart.
		customGUID = GUID;
		customInstallID = InstallID;
		customPlayerName = PlayerName;
		customSegment = Segment;
	}

	private void Update()
	{
		if (backend == null)
		{
			return;
		}

		// Re-reading every frame keeps the displayed fields in step with the Backend and with
		// SetCustomCredentials. Any direct edit to these fields is replaced on the next frame.
		backendCredentials.DebugGetCredentials(out GUID, out InstallID, out PlayerName, out Segment, out GameCenterID, out RemoteInstallID);
		IsInventoryConflict = backendCredentials.IsInventoryConflict();
	}

	private void OnGUI()
	{
		if (backend == null)
		{
			return;
		}

		// showGUI and showGUILog switch the button row and the log independently.
		if (showGUI)
		{
			DrawOperationButtons();
			DrawOtherButtons();
		}

		if (showGUILog)
		{
			DrawOperationLog();
		}
	}
	#endregion


	#region STUFF - INSPECTOR ONLY
	/// <summary>
	/// Static, so OperationLogBehaviour and DrawOperationLog can read them without an instance.
	/// operationResponse is cleared by each operation method and appended to by the response
	/// callbacks.
	/// </summary>
	[HideInInspector] public static string operationUrl = String.Empty;
	[HideInInspector] public static string operationRequest = String.Empty;
	[HideInInspector] public static string operationResponse = String.Empty;

	public Backend backend;

	// Backend Credentials
	private BackendCredentials backendCredentials;

	[Space(10), Header("User Credentials (values used for login)")]
	public string GUID;
	public string GameCenterID;
	public string InstallID;
	public string PlayerName;
	public int Segment;
	public string RemoteInstallID;
	public bool IsInventoryConflict;

	/// <summary>
	/// Kept in step with LocalUserBehaviour's input field every frame.
	/// </summary>
	[Space(10), Header("Replaces Social.localUser.id")]
	public string simulatedGameCenterID;

	/// <summary>
	/// Applied only when SetCustomCredentials runs.
	/// </summary>
	[Space(10), Header("Custom Credentials (overwrite local stored)")]
	public string customGUID;
	public string customInstallID;
	public string customPlayerName;
	public int customSegment;

	// INPUT - Race Data
	public MissionTypes RaceType;
	public int Respawns;
	public BackendRaceStatus RaceStatus;

	[Space(10), Header("INPUT - PVP Data")]
	public int pvpID;
	public int pvpRetries;
	public BackendPVPResult pvpResult;
	public BackendPVPStatus pvpStatus;

	// Show/Hide GUIs
	public bool showGUI = true;
	public bool showGUILog = true;

	// INPUT - Inventory
	[Space(10), Header("INPUT - Inventory")]
	public string inventory = "this isthe inventory";

	// INPUT - GetPVP
	[Space(10), Header("INPUT - GetPVP")]
	public int levelID = 1;
	public int levelVersion = 1;
	/// <summary>
	/// Tier is one-based: the dropdown in GetPVPDetailsBehaviour maps index 0 to tier 1.
	/// </summary>
	public byte sphereTier = 1;
	public int timeInMilliseconds = 1000;
	public float averageResult = 0.5f;

	// INPUT - Race
	[Space(10), Header("INPUT - Race")]
	public long RaceID = 1;
	public int Track = 1;
	public int TrackVersion = 1;

	/// <summary>
	/// Same one-based tier as sphereTier, but this one goes into race saves through GetInputRace.
	/// </summary>
	public byte SphereTier = 1;
	public FenlanoSphereModels SphereModel = FenlanoSphereModels.Evo;
	public float SphereSpeed = 7.5f;
	public float SphereHandling = 10.1f;
	public float SphereEnergyCore = 5.5f;

	public int Time = 10000;
	public string RaceData = "this is the recording";
	#endregion


	#region METHODS - INSPECTOR ONLY

	// GUI METHODS

	private void DrawRace(float x, float y)
	{
		// Rows stack downward from startOffset: the title sits at 10, race type at 40 (10 + 20 ×
		// 1.5) with its legend one row lower, and level ID and version at 84 (40 + 20 × 2.2).
		float w = 300;
		float h = 400;
		float offset = 20;
		float startOffset = 10;

		GUI.BeginGroup(new Rect(x, y, w, h));
		GUI.Box(new Rect(0, 0, w, h), String.Empty);

		GUI.Label(new Rect(10, startOffset, 200, offset), "Race Details");
		startOffset += offset * 1.5f;

		GUI.Label(new Rect(10, startOffset, 70, offset), "Race Type");
		// The text box holds the enum's integer value, and the legend below lists which number
		// picks which mission type.
		RaceType = (MissionTypes) int.Parse(GUI.TextField(new Rect(80, startOffset, 30, offset), ((int) RaceType).ToString()));
		GUI.Label(new Rect(80, startOffset + offset, 400, offset), "0-normal 1-finish 2-key 3-coin 4-energy 5-pvp");

		startOffset += offset * 2.2f;

		GUI.Label(new Rect(10, startOffset, 60, offset), "Level ID");
		Track = int.Parse(GUI.TextField(new Rect(60, startOffset, 30, offset), Track.ToString()));
		GUI.Label(new Rect(100, startOffset, 60, offset), "Version");
		TrackVersion = int.Parse(GUI.TextField(new Rect(160, startOffset, 30, offset), TrackVersion.ToString()));

		GUI.EndGroup();
	}

	private void DrawOtherButtons()
	{
		float buttonWidth = 150;
		float buttonHeight = 25;

		// Anchored to the bottom-right corner by subtracting the button size from the screen size.
		if (GUI.Button(new Rect(Screen.width - buttonWidth, Screen.height - buttonHeight, buttonWidth, buttonHeight), "set custom credentials"))
		{
			SetCustomCredentials();
		}
	}

	private void DrawOperationButtons()
	{
		float buttonWidth = 110;
		float buttonHeight = 25;

		// Buttons form one row along the top edge, each shifted right by its index times
		// buttonWidth. The log's URL line starts at y = 25, just below them.
		if (GUI.Button(new Rect(buttonWidth * 0, 0, buttonWidth, buttonHeight), "Save Inventory"))
		{
			SaveInventory();
		}

		if (GUI.Button(new Rect(buttonWidth * 1, 0, buttonWidth, buttonHeight), "GetInventory"))
		{
			GetInventory();
		}

		if (GUI.Button(new Rect(buttonWidth * 2, 0, buttonWidth, buttonHeight), "Update Inventory"))
		{
			UpdateInventory();
		}

		if (GUI.Button(new Rect(buttonWidth * 3, 0, buttonWidth, buttonHeight), "Update InstallID"))
		{
			UpdateInstallID();
		}

		if (GUI.Button(new Rect(buttonWidth * 4, 0, buttonWidth, buttonHeight), "Save Race"))
		{
			SaveRace();
		}

		if (GUI.Button(new Rect(buttonWidth * 5, 0, buttonWidth, buttonHeight), "GetPVP"))
		{
			GetPVP();
		}

		if (GUI.Button(new Rect(buttonWidth * 6, 0, buttonWidth, buttonHeight), "Save PVP Race"))
		{
			SavePVPRace();
		}

		if (GUI.Button(new Rect(buttonWidth * 7, 0, buttonWidth, buttonHeight), "Complete PVP"))
		{
			CompletePVP();
		}
	}

	private void DrawOperationLog()
	{
		// GUI.contentColor tints the IMGUI content drawn after it in this frame, which here is the
		// log labels.
		GUI.contentColor = Color.blue;

		float width = 350;

		GUI.Label(new Rect(0, 25, Screen.width, 25), "URL: " + operationUrl);
		// Request and response sit in two columns around the screen centre. The request ends at
		// 47.5% of the width and the response starts at 52.5%. On a 1920-wide screen that gives
		// 562 to 912 for the request and 1008 to 1358 for the response.
		GUI.Label(new Rect(Screen.width * 0.475f - width, 50, width, Screen.height * 0.9f), operationRequest);
		GUI.Label(new Rect(Screen.width * 0.525f, 50, width, Screen.height * 0.9f), operationResponse);
	}

	// VALUE METHODS

	private BackendRace GetInputRace()
	{
		// Packs the current race input fields into one payload; RaceID is not part of it. SaveRace
		// and SavePVPRace both send this, so edits made in RaceDetailsBehaviour reach the next
		// save.
		return new BackendRace
		{
			Track = Track,
			TrackVersion = TrackVersion,
			RaceType = RaceType,

			SphereTier = SphereTier,
			SphereModel = SphereModel,
			SphereSpeed = SphereSpeed,
			SphereHandling = SphereHandling,
			SphereEnergyCore = SphereEnergyCore,

			Time = Time,
			Respawns = Respawns,
			RaceData = RaceData,
			RaceStatus = RaceStatus
		};
	}

	// CALLBACK METHODS

	private void OnGetRaceResponse(ResponseContentGetRaceData receivedData)
	{
		// Unsubscribing first means each GetRace call delivers one reply to this handler. Without
		// it, repeated calls would stack handlers and append every reply once for each earlier
		// call.
		backend.OnGetRaceResponse -= OnGetRaceResponse;

		operationResponse += "\n\nProcess ResponseContentGetRaceData : ";

		// A null reply is logged as "no race found" instead of being serialized.
		if (receivedData == null)
		{
			operationResponse += "\nnull (No race found on server)";
		}
		else
		{
			operationResponse += "\n" + JsonUtility.ToJson(receivedData, true);
		}
	}

	private void OnGetPVPResponse(ResponseContentGetPVPData receivedData)
	{
		// Removes itself after one reply, as OnGetRaceResponse does.
		backend.OnGetPVPResponse -= OnGetPVPResponse;

		operationResponse += "\n\nProcess ResponseContentGetPVPData : ";

		if (receivedData == null)
		{
			operationResponse += "\nnull (No pvp race found on server)";
		}
		else
		{
			operationResponse += "\n" + JsonUtility.ToJson(receivedData, true);
			// The stored PVPId is what SavePVPRace and CompletePVP send, and PVPDetailsBehaviour
			// shows it the next time its window opens.
			pvpID = receivedData.PVPId;
		}
	}

	private void OnGetInventoryResponse(ResponseContentGetInventoryData receivedData)
	{
		backend.OnGetInventoryResponse -= OnGetInventoryResponse;

		operationResponse += "\n\nProcess ResponseContentGetInventoryData :";

		if (receivedData == null)
		{
			operationResponse += "\nnull (No inventory found on server)";
		}
		else
		{
			operationResponse += "\n" + JsonUtility.ToJson(receivedData, true);
		}
	}

	// OPERATION METHODS

	public void SetCustomCredentials()
	{
		// An empty custom install ID is replaced with a newly generated one before it is applied.
		if (customInstallID == String.Empty)
		{
			customInstallID = BackendUtils.GenerateUniqueID();
		}

		// Each setter changes the credentials object, and Save stores the result. Update picks up
		// the new values on the next frame, which refreshes the display fields.
		backendCredentials.SetGUID(customGUID);
		backendCredentials.DebugSetInstallID(customInstallID);
		backendCredentials.SetPlayerName(customPlayerName);
		backendCredentials.SetSegment(customSegment);

		backendCredentials.Save();
	}

	public void SaveInventory()
	{
		// Each operation clears the response log first, so callback output starts on an empty log.
		operationResponse = String.Empty;
		backend.SaveInventory(inventory);
	}

	public void GetInventory()
	{
		operationResponse = String.Empty;
		// Subscribing before the call lets a reply raised inside GetInventory still reach the
		// handler.
		backend.OnGetInventoryResponse += OnGetInventoryResponse;
		backend.GetInventory();
	}

	public void UpdateInventory()
	{
		operationResponse = String.Empty;
		backend.UpdateInventory(inventory);
	}

	public void UpdateInstallID()
	{
		operationResponse = String.Empty;
		backend.UpdateInstallID();
	}

	public void SaveRace()
	{
		operationResponse = String.Empty;
		backend.SaveRace(GetInputRace());
	}

	public void GetRace()
	{
		operationResponse = String.Empty;
		backend.OnGetRaceResponse += OnGetRaceResponse;
		backend.GetRace(RaceID);
	}

	public void GetPVP()
	{
		operationResponse = String.Empty;
		backend.OnGetPVPResponse += OnGetPVPResponse;
		// Sends the GetPVP input fields. OnGetPVPResponse keeps the returned PVPId.
		backend.GetPVP(levelID, levelVersion, sphereTier, timeInMilliseconds, averageResult);
	}

	public void SavePVPRace()
	{
		operationResponse = String.Empty;
		// Same race payload as SaveRace, plus the PVP match ID and retry count.
		backend.SaveRace(GetInputRace(), pvpID, pvpRetries);
	}

	public void CompletePVP()
	{
		operationResponse = String.Empty;
		// pvpResult comes from PVPDetailsBehaviour's dropdown.
		// OperationButtonsBehaviour.CompletePVP resets it to Unknown when the window opens.
		backend.CompletePVP(pvpID, pvpRetries, pvpResult);
	}
	#endregion
}
