/*
 * Tracks what the game is doing (its session status), total play time, and time spent away from
 * the app, and keeps these across runs through a SessionManagerData record. Awake loads the
 * record, sets the status to Loading, and takes the status saved at the last quit as the previous
 * status. Each pause or quit stores the pause time, the wall-clock time and the status, then adds
 * the finished play interval and saves. Each resume records timestamps for the background-time
 * properties. Both then raise a static event carrying the current status.
 */
using UnityEngine;
using System;

namespace Fenlano
{
	public class SessionManager : Singleton<SessionManager>
	{
		public delegate void ApplicationWillEnterBackground(GameSessionStatus sessionStatus);

		public delegate void ApplicationResumed(GameSessionStatus sessionStatus);

		/// <summary>
		/// Static events, so listeners subscribe on the class, not on an instance;
		/// broadcastApplicationPaused raises one or the other depending on ApplicationIsPaused.
		/// </summary>
		public static event ApplicationWillEnterBackground OnApplicationEnteredBackground;
		public static event ApplicationResumed OnApplicationResumed;

		public static Boolean ApplicationIsPaused = false;


		private static GameSessionStatus currentSessionStatus;
		private static GameSessionStatus previousSessionStatus;
		/// <summary>
		/// Time.time at the start of the current play interval; updatePlaytime resets it, so
		/// TotalPlayTime only adds time not yet folded into the persisted total.
		/// </summary>
		private static float startSessionTimeStamp;

		private static SessionManagerData persistentData;


		private static float resumeSessionRealTimeStamp;
		private static DateTime dateTimeAtResumeSession;


		/// <summary>
		/// Realtime at resume minus the persisted realtime at pause, clamped to zero when negative;
		/// e.g. paused at 120 s and resumed at 150 s gives 30.
		/// </summary>
		public static float TimeSpentInBackground {
			get {
				float background = resumeSessionRealTimeStamp - persistentData.RealTimeWhenApplicationPaused;
				return (background > 0) ? background : 0f;
			}
			// logDebugMessage has an empty body, so writes to this and the other read-only
			// properties are silently dropped.
			set {
				logDebugMessage ("Time spend in background is read only!");
			}
		}

		/// <summary>
		/// Wall-clock seconds between the stored pause time and the last Awake or resume; it stays
		/// 0 while no pause time has been stored yet.
		/// </summary>
		public static float TimeSinceQuit {
			get {
				float TimeSinceQuit = 0f;
				if (persistentData.DateTimeOnApplicationPausedString != String.Empty) {
					// DateTime.Parse reads the string that DateTime.Now.ToString wrote in
					// OnApplicationPause, and it throws if the text cannot be parsed.
					DateTime dateTimeOnQuit = DateTime.Parse (persistentData.DateTimeOnApplicationPausedString);
					TimeSinceQuit = (float)(dateTimeAtResumeSession - dateTimeOnQuit).TotalSeconds;
				}
				return TimeSinceQuit;
			}
			set {
				logDebugMessage ("Time spend in background is read only!");
			}
		}


		/// <summary>
		/// Persisted total plus the open interval; e.g. a stored 100, an interval start at 40 and a
		/// Time.time of 55 give 115.
		/// </summary>
		public static float TotalPlayTime {
			get {
				float totalPlayTime = Time.time - startSessionTimeStamp;
				return (persistentData.TotalPlayTime + totalPlayTime);
			}
			set {
				logDebugMessage ("TotalPlayTime is read only!");
			}
		}

		public static GameSessionStatus PreviousSessionStatus {
			get { 
				return previousSessionStatus; 
			}
			set {
				logDebugMessage ("PreviousSessionStatus is read only!");
			}
		}

		// we belive this is the current session status.
		public static GameSessionStatus CurrentSessionStatus {
			get {
				return currentSessionStatus;
			}
			set {
				logDebugMessage ("CurrentSessionStatus is read only!");
			}
		}


		/// <summary>
		/// can be used to record session state from outside the 
		/// session manager.
		/// </summary>
		/// <param name="value">Value.</param>
		public static void SetSessionStatus (GameSessionStatus value)
		{
			// Setting the same value again leaves the previous status alone, so it is never
			// overwritten with a copy of the current one.
			if (value != currentSessionStatus) {
				previousSessionStatus = currentSessionStatus;
				currentSessionStatus = value;
			}
		}
		/// <summary>
		/// A one-step undo: restoring clears the previous status to Unknown, so a second call fails
		/// until SetSessionStatus records a new one.
		/// </summary>
		public static void ReturnToPreviousSessionStatus ()
		{
			if (previousSessionStatus != GameSessionStatus.Unknown) {
				currentSessionStatus = previousSessionStatus;
				previousSessionStatus = GameSessionStatus.Unknown;

			} else {
				logDebugMessage ("Cannot go to previous session mode!");
			}
		}

		private void broadcastApplicationPaused ()
		{
			if (ApplicationIsPaused) {
				if (OnApplicationEnteredBackground != null) {
					OnApplicationEnteredBackground (CurrentSessionStatus);
				}

			} else {
				if (OnApplicationResumed != null) {
					OnApplicationResumed (CurrentSessionStatus);
				}
			}
		}

		void Awake ()
		{
			// Load must run before SessionStatusOnQuit is read on the next lines; otherwise the
			// value from the last run would be lost.
			persistentData = new SessionManagerData ();
			persistentData.Load ();
			ApplicationIsPaused = false;
			currentSessionStatus = GameSessionStatus.Loading;
			previousSessionStatus = persistentData.SessionStatusOnQuit;
			dateTimeAtResumeSession = DateTime.Now;
			// ApplicationIsPaused was just set to false, so this only starts the first play
			// interval and adds nothing to the total.
			updatePlaytime ();
		}

		void OnApplicationPause (Boolean pauseStatus)
		{
			// Set first, because updatePlaytime and broadcastApplicationPaused below both branch
			// on it.
			ApplicationIsPaused = pauseStatus;

			if (pauseStatus) {
				//commit session time
				persistentData.RealTimeWhenApplicationPaused = Time.realtimeSinceStartup;
				persistentData.DateTimeOnApplicationPausedString = DateTime.Now.ToString ();
				// Status is written before the Save call so that it persists even if the later
				// steps do not run.
				persistentData.SessionStatusOnQuit = currentSessionStatus;
				persistentData.markForSaving ();
				persistentData.Save ();
			
			} else {
				//verifier que le status session est toujours correct si l'utilisateur a demande si son internet sans cliquer un button
				if (currentSessionStatus == GameSessionStatus.IAP ||
				    currentSessionStatus == GameSessionStatus.InterstitialAd ||
				    currentSessionStatus == GameSessionStatus.RewardedAd) {
					// On resume while in an IAP or ad status, current and previous are swapped;
					// this returns to the earlier status and keeps the IAP or ad status as
					// previous.
					GameSessionStatus tempSessionStatus = previousSessionStatus;
					previousSessionStatus = currentSessionStatus;
					currentSessionStatus = tempSessionStatus;
				}

				// These resume stamps are what TimeSpentInBackground and TimeSinceQuit read.
				resumeSessionRealTimeStamp = Time.realtimeSinceStartup;
				dateTimeAtResumeSession = DateTime.Now;
			}

			// On pause this adds the finished interval and marks the data dirty again, so this
			// second Save writes the new total; on resume it only starts a new interval.
			updatePlaytime ();
			persistentData.Save ();
			broadcastApplicationPaused ();

			if (pauseStatus) {
				
				// Only on pause: flushes all PlayerPrefs, including the JSON that Save just
				// stored, to disk.
				UserPrefs.Save ();
			}
		}



		void OnApplicationQuit ()
		{
			// Quitting goes through the pause path, so play time, status and timestamps are saved
			// and listeners get the background event.
			OnApplicationPause (true);
		}

		private static void logDebugMessage (String messageString)
		{
		}

		private void updatePlaytime ()
		{
			if (ApplicationIsPaused) {
				// Example: an interval start of 10 and a pause at Time.time 70 add 60 seconds to
				// the persisted total.
				persistentData.TotalPlayTime += (Time.time - startSessionTimeStamp);
				persistentData.SessionStatusOnQuit = CurrentSessionStatus;
				persistentData.markForSaving ();
				logDebugMessage ("App Paused Total Play Time:" + persistentData.TotalPlayTime + " time=" + Time.time.ToString ("f2"));
			
			} else {
				logDebugMessage ("App Resumed Total Play Time:" + persistentData.TotalPlayTime + " time=" + Time.time.ToString ("f2"));
			}
			startSessionTimeStamp = Time.time;
		}
	}
}
