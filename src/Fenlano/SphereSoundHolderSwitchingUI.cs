/*
 * Draws an IMGUI overlay with two corner buttons. One opens a menu of sphere sound holders and
 * environment holders, and the other opens an info panel with music controls and mixer snapshot
 * buttons. Picking a sphere holder loads it into the scene's SphereSoundController and shows its
 * loop clip names for 10 seconds. The other buttons look up the SoundController at click time and
 * call into it, doing nothing if none exists.
 */
using UnityEngine;
using UnityEngine.Audio;
namespace Fenlano {
	public class SphereSoundHolderSwitchingUI : MonoBehaviour {

		public SphereSoundsHolder[] sphereSoundHolders;
		public EnvironmentSoundsHolder[] environmentSoundHolders;
		[Header("Testing sound snapshots")]
		public AudioMixerSnapshot[] testingSnapshots;
		private bool isOpen;
		private bool soundInfo;
		private string soundInfoString;
		/// <summary>
		/// Set once in Start to 1% of the screen height using integer division; at 1080 px this
		/// gives 10, so the square buttons are 100 px.
		/// </summary>
		private int uiUnit;

		/// <summary>
		/// Game time until which the clip-name label stays on screen.
		/// </summary>
		float switchedBallSoundsTimestamp;
		void Start() {
			for (int i = 0; i < sphereSoundHolders.Length; i++) {
				Debug.Log(sphereSoundHolders[i].name);
			}

			uiUnit = Screen.height / 100;
		}
		void OnGUI() {
			// Changes the shared skin's styles on every OnGUI call, so fonts follow screen height
			// at one thirtieth of it.
			GUIStyle style = GUI.skin.GetStyle("Button");
			style.fontSize = Screen.height / 30;
			style = GUI.skin.GetStyle("Label");
			style.fontSize = Screen.height / 30;
			style.alignment = TextAnchor.UpperCenter;
			style = GUI.skin.GetStyle("Box");
			style.fontSize = Screen.height / 30;

			if (switchedBallSoundsTimestamp > Time.time) {
				GUI.Label(new Rect(0, 0, Screen.width, Screen.height), soundInfoString);
			}

			// The two corner buttons appear only while neither panel is open: "SS" sits in the
			// top-right corner and "i" just to its left.
			if (!isOpen) {
				if (!soundInfo) {
					if (GUI.Button(new Rect(Screen.width - uiUnit * 10, 0, uiUnit * 10, uiUnit * 10), "SS")) {
						isOpen = true;
					}
				}
			} else {
				DrawSphereSoundSwitchingMenu();
			}

			if (!soundInfo) {
				if (!isOpen) {
					if (GUI.Button(new Rect(Screen.width - uiUnit * 20, 0, uiUnit * 10, uiUnit * 10), "i")) {
						soundInfo = true;
					}
				}
			} else {
				ShowSoundInfo();
			}
		}

		void ShowSoundInfo() {
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), soundInfoString);

			if (GUI.Button(new Rect(Screen.width - uiUnit * 10, 0, uiUnit * 10, uiUnit * 10), "X")) {
				soundInfo = false;
			}

			var btnHeight = uiUnit * 10;
			var btnWidth = uiUnit * 42;
			var uiOffsetX = uiUnit;
			var uiOffsetY = uiUnit;

			// Snapshot buttons stack upward from about three button heights above the bottom edge,
			// each one button height plus uiUnit higher than the last.
			var startY = Screen.height - uiUnit * 31;

			if (GUI.Button(new Rect(Screen.width - btnWidth, Screen.height - btnHeight, btnWidth, btnHeight), "Mute Music")) {
				MuteMusic();
			}
			if (GUI.Button(new Rect(Screen.width - btnWidth * 2 - uiOffsetX, Screen.height - btnHeight, btnWidth, btnHeight), "Jump Music")) {
				JumpMusicToNextStartPoint();
			}
			for (var i = 0; i < testingSnapshots.Length; i++) {
				if (GUI.Button(new Rect(Screen.width - btnWidth, startY - i * (uiUnit * 10 + uiOffsetY), btnWidth, btnHeight), testingSnapshots[i].name)) {
					testingSnapshots[i].TransitionTo(0f);
				}
			}

		}

		void DrawSphereSoundSwitchingMenu() {
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);


			if (GUI.Button(new Rect(Screen.width - uiUnit * 10, 0, uiUnit * 10, uiUnit * 10), "X")) {
				isOpen = false;
			}

			var btnHeight = uiUnit * 10;
			var btnWidth = uiUnit * 42;
			var uiOffsetX = uiUnit;
			var uiOffsetY = uiUnit;

			// Buttons fill columns of 9 from top to bottom: index 10 lands in the second column,
			// second row.
			var btnPerRow = 9;
			for (int i = 0; i < sphereSoundHolders.Length; i++) {
				if (sphereSoundHolders[i] != null) {
					if (GUI.Button(new Rect(uiOffsetY + (i / btnPerRow) * (btnWidth + uiOffsetY), uiOffsetX + (i % btnPerRow) * (btnHeight + uiOffsetY), btnWidth, btnHeight), sphereSoundHolders[i].name)) {
						ChangeSphereSound(sphereSoundHolders[i]);
					}
				}
			}

			var startY = Screen.height - uiUnit * 31;
			for (int i = 0; i < environmentSoundHolders.Length; i++) {
				// Environment buttons are labelled from 1, stacked up the right edge.
				if (GUI.Button(new Rect(Screen.width - uiUnit * 10, startY - i * (uiUnit * 10 + uiOffsetY), uiUnit * 10, uiUnit * 10), (i + 1).ToString())) {
					ChangeEnvironmentSound(environmentSoundHolders[i]);
				}
			}


		}

		void ChangeSphereSound(SphereSoundsHolder sphereSoundHolder) {
			switchedBallSoundsTimestamp = Time.time + 10f;
			isOpen = false;
			// A missing clip is shown as "none" rather than being dereferenced.
			string accelLoopName = sphereSoundHolder.AccelerateLoop == null ? "none" : sphereSoundHolder.AccelerateLoop.name;
			string engineLoopName = sphereSoundHolder.EngineLoop == null ? "none" : sphereSoundHolder.EngineLoop.name;
			string rollingLoopName = sphereSoundHolder.RollingLoop == null ? "none" : sphereSoundHolder.RollingLoop.name;
			soundInfoString = "Accelerate loop: " + accelLoopName + "\n Engine loop:" + engineLoopName + "\n Rolling loop:" + rollingLoopName;
			// Looked up on each click, so switching silently does nothing when no controller
			// exists.
			var controller = FindObjectOfType<SphereSoundController>();
			if(controller != null){
				controller.LoadSphereSounds(sphereSoundHolder);
			}
		}

		void ChangeEnvironmentSound(EnvironmentSoundsHolder environmentSoundHolder) {
			isOpen = false;

			var soundController = FindObjectOfType<SoundController>();
			if (soundController != null) {
				soundController.ChangeEnvironment(environmentSoundHolder);
			}

		}

		void MuteMusic() {
			var soundController = FindObjectOfType<SoundController>();
			if (soundController != null) {
				soundController.MuteMusic();
			}
		}

		void JumpMusicToNextStartPoint() {
			var soundController = FindObjectOfType<SoundController>();
			if (soundController != null) {
				soundController.gameMusicSetPredefinedRandomStartTime(false);
			}
		}
	}
}
