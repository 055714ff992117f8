/*
 * Draws an on-screen debug menu with Unity's immediate-mode GUI. The menu opens from a toggle
 * button, or, when useSecretGestureForMenu is set, only after seven taps in a small zone at the
 * top centre of the screen. Update polls that gesture and keeps the respawner object shown only
 * while the menu is open. OnGUI draws nothing until an Economy is assigned, and DrawMenuButtons
 * recomputes the shared button sizes before DrawAdsButtons lays out with them. Buttons act
 * directly on the economy's user inventory, stored preferences, sound configuration and ad
 * controller, and several draw only while the state machine is in StateMenu.
 */
using UnityEngine;
using Fenlano;
using UnityEngine.SceneManagement;


public class DebugControls : MonoBehaviour
{
	public StateMachine stateMachine;
	public SharedData shared;
	public Economy economy;
	public DebugRespawner debugRespawner;

	public bool showDebugRespawner = true;
	public bool showingMenu = false;
	public bool showingUserInventory = false;
	/// <summary>
	/// When true, the menu and its toggle button stay hidden until the tap gesture in
	/// CheckSectretGesture opens the menu.
	/// </summary>
	public bool useSecretGestureForMenu = false;
	public bool showingUIBars = true;

	public static int PVPLevelID = 0;

	/// <summary>
	/// Set when a press begins; a release counts as a tap only if the press that led to it started
	/// inside the zone.
	/// </summary>
	private bool clickStartedInTheZone = false;
	/// <summary>
	/// Counts completed in-zone taps; at 7 the menu opens, and a press or release outside the zone
	/// sets it back to 0.
	/// </summary>
	private int consecutiveValidTaps = 0;

	// sounds
	private int currentSelectedSoundIndex = -1;
	/// <summary>
	/// Starts at 6, the last of the seven names; because the applied index starts at -1, the first
	/// selector draw loads this clip at once.
	/// </summary>
	private int selectedSoundIndex = 6;
	private string[] soundsNames = {
			"window open",
			"U.I. - slides 08",
			"U.I. - slides 08 low",
			"UI - slides 02 - up",
			"U.I. - slides 11.1",
			"U.I. - slides 12",
			"U.I. - slides 12.1",
	};

	// clicks
	private int currentSelectedClickIndex = -1;
	/// <summary>
	/// Index 2 of the five click names, applied on first draw in the same way as the sound index.
	/// </summary>
	private int selectedClickIndex = 2;
	private string[] clicksNames = {
			"UI_ButtonClick",
			"UI - click 07",
			"UI - click 08",
			"UI - click 09",
			"UI - click 10",
	};

	// buttons size
	private float standardButtonHeight = 0;
	/// <summary>
	/// Both sizes stay 0 until DrawMenuButtons sets them from the screen height on each GUI pass,
	/// so any layout that uses them must come after it.
	/// </summary>
	private float standardButtonWidth = 0;

	//interstitial ads status
	private bool canShowChangeScreen = false;
	/// <summary>
	/// Cached interstitial checks, false until the refresh button in DrawAdsButtons fills them.
	/// </summary>
	private bool canShowRespawn = false;
	private bool canShowFinishLevel = false;

	// Update is called once per frame
	void Update ()
	{
		// The gesture is polled only while the menu is hidden; once open, the menu is closed with
		// the toggle button.
		if (useSecretGestureForMenu && !showingMenu) {
			CheckSectretGesture ();
		}

		if (debugRespawner != null) {
			debugRespawner.gameObject.SetActive (showingMenu && showDebugRespawner);
		}
	}

	private void CheckSectretGesture ()
	{
		bool touchStarted = false;
		bool touchEnded = false;

		Vector3 tapPosition = Vector3.zero; 

		// The editor reads the left mouse button; a device reads only a single-finger touch, so
		// with zero or several fingers both flags stay false and the count is left as it is.
		if (Application.isEditor) {

			touchStarted = Input.GetMouseButtonDown(0);
			touchEnded = Input.GetMouseButtonUp(0);
			tapPosition = Input.mousePosition;

		}else if (Input.touchCount == 1) {
			touchStarted = Input.GetTouch (0).phase == TouchPhase.Began;
			touchEnded = Input.GetTouch (0).phase == TouchPhase.Ended;
			tapPosition = Input.GetTouch (0).position;
		}

		if (touchStarted) {
			clickStartedInTheZone = IsTapPositionInTheZone (tapPosition);
			if (!clickStartedInTheZone) {
				consecutiveValidTaps = 0;
			}
		}

		// Example: seven press-and-release pairs in a row, each beginning and ending in the zone,
		// open the menu and restart the count at 0.
		if (touchEnded && clickStartedInTheZone) {
			if (IsTapPositionInTheZone(tapPosition)) {
				consecutiveValidTaps++;
				if (consecutiveValidTaps == 7) {
					consecutiveValidTaps = 0;
					showingMenu = true;
				}
			} else {
				consecutiveValidTaps = 0;
			}
		}
	}

	private bool IsTapPositionInTheZone (Vector3 tapPosition)
	{
		// Screen and input coordinates start at the bottom left, so the zone is the middle fifth
		// of the width across the top tenth of the height; on 1920x1080 that is x between 768 and
		// 1152 and y above 972.
		return tapPosition.x > Screen.width * 0.4f && tapPosition.x < Screen.width * 0.6f && tapPosition.y > Screen.height * 0.9f;
	}
		

	void OnGUI ()
	{
		if (economy == null) {
			return;
		}

		GUI.skin.label.fontSize = 12;
		GUI.skin.button.fontSize = 12;

		// Screens wider than 1000 pixels get 18-point text instead of 12.
		if (Screen.width > 1000) {
			GUI.skin.label.fontSize = 18;
			GUI.skin.button.fontSize = 18;
		}
			

		// user inventory
		if (showingUserInventory) {
			DrawUserInventory ();
		}

		// the main (+) debug button
		if (useSecretGestureForMenu) {
			// With the gesture enabled, even the toggle button stays hidden until the gesture
			// opens the menu.
			if (showingMenu) {
				DrawMenuButtons ();
			}
		} else {
			DrawMenuButtons ();
		}

	}

	private void DrawUserInventory ()
	{
	}

	private void DrawMenuButtons ()
	{
		// Height is 7% of the screen height and width is four heights; a 1080-pixel-tall screen
		// gives about 75.6 by 302.4.
		standardButtonHeight = Screen.height * 0.07f;
		standardButtonWidth = (Screen.height * 0.07f) * 4f;
		
		GUI.color = Color.green;
		string buttonLabel = showingMenu ? "-" : "+";
		// The toggle sits in the bottom-right corner, three heights wide, showing - while open and
		// + while closed.
		if (GUI.Button (new Rect(Screen.width - standardButtonHeight * 3f, Screen.height - standardButtonHeight, standardButtonHeight*3, standardButtonHeight), buttonLabel)) {
			showingMenu = !showingMenu;
		}

		if (showingMenu) {
			// The highest unlocked level id, or 0 when the inventory has none.
			int lastID = economy.GetLastUnlockedLevelID ();
			if (GUI.Button (new Rect(Screen.width - standardButtonWidth, Screen.height - standardButtonHeight*11f, standardButtonWidth, standardButtonHeight), "Unlock Level " + (lastID+1))) {
				// Unlocks the next level only if settings exist for it, and clears its best time
				// and stars.
				if (economy.GetLevelSettings (lastID + 1) != null) {
					LevelDefinition settings = economy.GetLevelSettings (lastID + 1);
					economy.Debug_GetUserInvetory ().UnlockLevel (lastID + 1, economy.GetLevelSettings (lastID + 1).levelVersion);
					economy.Debug_GetUserInvetory ().levelData [lastID + 1].bestTime = 0;
					economy.Debug_GetUserInvetory ().levelData [lastID + 1].stars = 0;
					// A previous level with no best time is given the two-star threshold and 2
					// stars; with three thresholds GetTimeForStars(2) reads index 1.
					if (economy.Debug_GetUserInvetory ().levelData [lastID].GetBestTime () == 0) {
						economy.Debug_GetUserInvetory ().levelData [lastID].bestTime = economy.GetLevelSettings (lastID).GetTimeForStars (2);
						economy.Debug_GetUserInvetory ().levelData [lastID].stars = 2;
					}
				}
			}

			DrawAdsButtons ();
		}
	}

	private void DrawImportExportButtons ()
	{
		if (GUI.Button (new Rect(Screen.width - standardButtonWidth*2f, Screen.height - standardButtonHeight*4f, standardButtonWidth, standardButtonHeight), "Export")) {
			UserInventory inv = economy.Debug_GetUserInvetory ();
			// Copies the inventory to the system clipboard as indented JSON.
			string str = JsonUtility.ToJson (inv, true);
			GUIUtility.systemCopyBuffer = str;
		}

		if (GUI.Button (new Rect(Screen.width - standardButtonWidth*2f, Screen.height - standardButtonHeight*5f, standardButtonWidth, standardButtonHeight), "Import")) {
			// Stores the clipboard text unchanged under the UserInventory key, then reloads the
			// active scene.
			UserPrefs.SetString ("UserInventory", GUIUtility.systemCopyBuffer);
			UnityEngine.SceneManagement.SceneManager.LoadScene (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}

	private void DrawABTestButtons()
	{
		if (stateMachine.CurrentState.GetType () == typeof(StateMenu)) {
			for (int i = 0; i < 3; i++) {
				// Uses the three enum values whose integers start at
				// PostXDevicesAuthorization_NotSegmented; the current segment is drawn in yellow.
				ABTestSegments segment = (ABTestSegments)((int)(ABTestSegments.PostXDevicesAuthorization_NotSegmented) + i);
				string label = segment.ToString ();
				GUI.color = (segment == shared.analyticsController.CurrentABTestSegment) ? Color.yellow : Color.white;
				if (GUI.Button (new Rect (Screen.width - standardButtonWidth * 1.5f, Screen.height - standardButtonHeight * 9f + standardButtonHeight * i, standardButtonWidth * 1.5f, standardButtonHeight), label)) {
					// Choosing a segment deletes the stored inventory and both PVP keys, switches
					// the segment and saves the preferences before the scene reloads.
					UserPrefs.DeleteKey ("UserInventory");
					UserPrefs.DeleteKey ("StoredPVPData");
					UserPrefs.DeleteKey ("StoredPVPChallengeData");
					shared.analyticsController.Debug_SetCurrentABTestSegment (segment);
					UserPrefs.Save ();
					Debug.Log (shared.analyticsController.CurrentABTestSegment);
					UnityEngine.SceneManagement.SceneManager.LoadScene (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name);
				}
			}
		}
	}

	private void DrawWindowSoundsSelector()
	{
		if (stateMachine.CurrentState.GetType () == typeof(StateMenu)) {
			GUI.color = Color.yellow;
			selectedSoundIndex = GUI.SelectionGrid (new Rect (0, Screen.height*0.2f, 160, Screen.height*0.7f), selectedSoundIndex, soundsNames, 1);
			// A clip is loaded only when the selection changes, and the same clip is set for both
			// window open and window close; Resources.Load gives null for a missing path.
			if (currentSelectedSoundIndex != selectedSoundIndex) {
				currentSelectedSoundIndex = selectedSoundIndex;
				AudioClip clip = Resources.Load<AudioClip> ("Sound/FX Used/" + soundsNames[selectedSoundIndex]);
				shared.soundController.DEBUG_GetSoundConfigurationHolder ().WindowOpen = clip;
				shared.soundController.DEBUG_GetSoundConfigurationHolder ().WindowClose = clip;
			}

			selectedClickIndex = GUI.SelectionGrid (new Rect (160, Screen.height*0.2f, 160, Screen.height*0.5f), selectedClickIndex, clicksNames, 1);
			if (currentSelectedClickIndex != selectedClickIndex) {
				currentSelectedClickIndex = selectedClickIndex;
				AudioClip clip = Resources.Load<AudioClip> ("Sound/FX Used/" + clicksNames[selectedClickIndex]);
				shared.soundController.DEBUG_GetSoundConfigurationHolder ().Click = clip;
			}
		}
	}

	private void DrawAdsButtons()
	{
		if (stateMachine.CurrentState.GetType () != typeof(StateMenu)) {
			return;
		}

		string adsLabel;
		GUI.color = Color.yellow;

		// Shows the cached flags, which change only when refresh is pressed.
		adsLabel = "Interstitial Status (AB:" + shared.analyticsController.CurrentABTestSegment + ")";
		adsLabel += "\n\tCanShow ChangeScreen: " + canShowChangeScreen;
		adsLabel += "\n\tCanShow Respawn: " + canShowRespawn;
		adsLabel += "\n\tCanShow FinishLevel: " + canShowFinishLevel;
		GUI.Label (new Rect (0, Screen.height/2 - standardButtonHeight*2, standardButtonWidth*2, standardButtonHeight*3), adsLabel);

		if (GUI.Button (new Rect(0, Screen.height/2 + standardButtonHeight, standardButtonWidth*2, standardButtonHeight), "refresh can show")) {
			// Recomputes all three flags for the highest unlocked level and starts the highlight
			// on the remove-ads button.
			int lastUnlocked = shared.economy.GetLastUnlockedLevelID ();
			canShowChangeScreen = AdController.CanShowInterstitial (InterstitialAdPlacement.ChangeScreen, lastUnlocked);
			canShowRespawn = AdController.CanShowInterstitial (InterstitialAdPlacement.Respawn, lastUnlocked);
			canShowFinishLevel = AdController.CanShowInterstitial (InterstitialAdPlacement.FinishLevel, lastUnlocked);
			shared.menuUI.buttonRemoveAds.StartHightlight ();
		}

		if (GUI.Button (new Rect(0, Screen.height/2 + standardButtonHeight*3, standardButtonWidth*2, standardButtonHeight), "ShowAd: ChangeScreen")) {
			// Each show button passes a null callback and the highest unlocked level.
			AdController.ShowInterstitial (InterstitialAdPlacement.ChangeScreen, null, shared.economy.GetLastUnlockedLevelID ());
		}

		if (GUI.Button (new Rect(0, Screen.height/2 + standardButtonHeight*4, standardButtonWidth*2, standardButtonHeight), "ShowAd: Respawn")) {
			AdController.ShowInterstitial (InterstitialAdPlacement.Respawn, null, shared.economy.GetLastUnlockedLevelID ());
		}

		if (GUI.Button (new Rect(0, Screen.height/2 + standardButtonHeight*5, standardButtonWidth*2, standardButtonHeight), "ShowAd: FinishLevel")) {
			AdController.ShowInterstitial (InterstitialAdPlacement.FinishLevel, null, shared.economy.GetLastUnlockedLevelID ());
		}
	}
}
