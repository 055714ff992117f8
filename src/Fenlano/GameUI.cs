/*
 * Connects the in-game HUD to the rest of the game. Pause and respawn button presses, and the
 * pause and finish screens' callbacks, are forwarded as events. OnSessionStart configures the
 * stats display and selects the pause screen and time display used later, so it must run before
 * ShowPauseScreen or SetRunTime. Checkpoint, spawn point and finish notices share one label,
 * animated by three parallel DOTween sequences.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using DG.Tweening;
using TMPro;

namespace Fenlano {
	public class GameUI : MonoBehaviour {

		public event Action OnPause;
		public event Action OnResume;
		public event Action OnRespawn;
		public event Action OnRestart;
		public event Action OnQuit;
		public event Action OnFinishQuit;
		public event Action OnFinishRestart;
		public event Action<float> OnSoundVolumeChanged;
		public event Action<float> OnMusicVolumeChanged;

		public FinishScreen finishScreen;
		public PauseScreen pauseScreen;
		public GameStatsDisplay gameStatsDisplay;
		public UIButton pauseButton;
		public UIButton respawnButton;
		public UIButton watchExitButton;
		public TextMeshProUGUI labelInGameNotification;

		public GameStartCountdown gameStartCountdown;

		public GameTimeDisplay currentGameTimeDisplay;
		/// <summary>
		/// Set only in OnSessionStart. Until then ShowPauseScreen has no screen to show.
		/// </summary>
		PauseScreen currentPauseScreen;
		string currentPlayerName;

		void OnEnable () {
			pauseButton.AddListener(DoPause);
			respawnButton.AddListener(DoRespawn);
			// Each event is passed as its delegate value at this moment. Handlers subscribed after
			// this component is enabled are not part of what the screens receive, and an event
			// with no subscribers is passed as null.
			pauseScreen.SetListeners(OnResume, OnQuit, OnRestart, OnSoundVolumeChanged, OnMusicVolumeChanged);
			finishScreen.SetListeners(OnFinishQuit, OnFinishRestart, null, null);
		}

		void OnDisable () {
			pauseButton.RemoveListener(DoPause);
			respawnButton.RemoveListener(DoRespawn);
			pauseScreen.ResetListeners();
			finishScreen.ResetListeners();
		}

		void DoPause () {
			// The null check skips the call when nothing is subscribed.
			if (OnPause != null) {
				OnPause();
			}
		}

		void DoRespawn () {
			if (OnRespawn != null) {
				OnRespawn();
			}
		}

		public void ShowPauseScreen (GameObjective gameObjective, LevelDefinition levelDefinition, float soundVolume, float musicVolume, bool runInProgress, bool instant = false) {
			currentPauseScreen.Show(instant);
			currentPauseScreen.SetDetails(gameObjective, levelDefinition, soundVolume, musicVolume, runInProgress);
		}

		public void ShowFinishMenu (RunFinishInfo finishInfo, FenlanoSphereData currentSphere, SlotInfoVO slotInfo, FastestRace fastestRace) {
			finishScreen.Show();
			finishScreen.SetDetails(finishInfo, fastestRace);
		}

		public void Activate () {
			gameObject.SetActive(true);
		}

		public void Deactivate () {
			gameObject.SetActive(false);
		}

		public void OnSessionStart (GameObjective gameObjective,
			                         LevelDefinition levelDefinition,
			                         bool[] checkpointsState,
			                         string playerName,
			                         float soundVolume,
			                         float musicVolume)
		{
			// The level's star times set the time intervals on the stats display.
			gameStatsDisplay.SetTimeIntervals(levelDefinition.starTime);
			// When watching a recording, an empty array is passed instead of the run's checkpoint
			// state.
			if (gameObjective.missionType == MissionTypes.watchRecording) {
				gameStatsDisplay.SetupCheckpointsDisplay(new bool[]{});
			}
			else {
				gameStatsDisplay.SetupCheckpointsDisplay(checkpointsState);
			}
			// The stats display doubles as the time display that SetRunTime and the show/hide
			// methods update.
			currentGameTimeDisplay = gameStatsDisplay;

			currentPauseScreen = pauseScreen;
			currentPlayerName = playerName;

			// Starts the timer display at zero for the new session.
			SetRunTime(0);
		}

		public void SetRunTime (int time) {
			currentGameTimeDisplay.SetTime(time);
		}

		public void SetRunCheckpointsState (bool[] checkpointsState) {
			gameStatsDisplay.SetRunCheckpointsState(checkpointsState);
		}

		public void ShowIngameControls () {
			pauseButton.Show(false);
			respawnButton.Show(false);
			currentGameTimeDisplay.Show(false);
		}

		public void HideIngameControls () {
			pauseButton.Hide(false);
			respawnButton.Hide(false);
			currentGameTimeDisplay.Hide(false);
		}

		public void ShowCheckpointLabel (int checkpointNumber = 0) {
			// The text is wrapped in a TextMeshPro size tag so it renders at 150% size.
			labelInGameNotification.text = string.Format("<size=150%>Key {0}</size>", checkpointNumber.ToString());
			ShowLabelInGameNotification();
		}

		public void ShowSpawnpointLabel (int spawnpointNumber = 0) {
			labelInGameNotification.text = string.Format("<size=150%>Checkpoint {0}</size>", spawnpointNumber.ToString());
			ShowLabelInGameNotification();
		}

		public void ShowFinishLabel () {
			labelInGameNotification.text = "<size=150%>Finish!</size>";
			ShowLabelInGameNotification();
		}

		/// <summary>
		/// Restarts the notice pop. The label starts at y 150 and scale 0.25. Over 0.6 s it grows
		/// to full size and drifts to y 200. Its alpha holds at 1 for 0.3 s and then fades to 0
		/// over 0.25 s, fully clear at 0.55 s. The text component is disabled when the scale tween
		/// ends.
		/// </summary>
		void ShowLabelInGameNotification () {
			labelInGameNotification.gameObject.SetActive(true);

			labelInGameNotification.enabled = true;
			labelInGameNotification.rectTransform.anchoredPosition = Vector2.up * 150;
			labelInGameNotification.rectTransform.localScale = Vector3.one * 0.25f;

			// Needed because the previous notice left the alpha at 0.
			SetLabelInGameNotificationAlpha(1);

			var seq1 = DOTween.Sequence();
			var seq2 = DOTween.Sequence();
			var seq3 = DOTween.Sequence();

			// Disabling the text component, not the GameObject, hides the label while leaving it
			// ready for the next notice.
			seq1.Append(labelInGameNotification.rectTransform.DOScale(Vector3.one * 1, 0.6f).SetEase(Ease.OutCubic).OnComplete(() => labelInGameNotification.enabled = false));
			seq2.AppendInterval(0.30f);
			seq2.Append(DOTween.To(SetLabelInGameNotificationAlpha, 1, 0, 0.25f).SetEase(Ease.OutCubic));
			seq3.Append(labelInGameNotification.rectTransform.DOAnchorPos(Vector2.up * 200, 0.6f).SetEase(Ease.Linear));

			// Auto-kill frees each sequence once it completes, since none is kept for reuse.
			seq1.SetAutoKill(true);
			seq2.SetAutoKill(true);
			seq3.SetAutoKill(true);

			seq1.Play();
			seq2.Play();
			seq3.Play();
		}

		/// <summary>
		/// Used as the setter for the fade tween, which feeds it values from 1 down to 0.
		/// </summary>
		void SetLabelInGameNotificationAlpha (float value) {
			labelInGameNotification.color = ColorUtils.SetAlpha(labelInGameNotification.color, value);
		}
	}

}
