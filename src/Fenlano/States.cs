using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using Fenlano;

namespace Fenlano
{
    /// <summary>
    /// The Empty state. Used when we only want to call the StartState method. 
    /// </summary>
    public class StateEmpty : BaseState
    {
        public StateEmpty(StateMachine stateMachine, SharedData shared) : base(stateMachine, shared)
        {
        }
    }

    /// <summary>
    /// Core Map State.
    /// </summary>
    public class StateMap : BaseState
    {
        //Reference to the Map core script.
        private MapScreen mapScreen;

        // Callback for the user select menu state.
        private System.Action<int> OnSelectLevel;

        // constructor
        public StateMap(StateMachine stateMachine, SharedData shared, MapScreen view, System.Action<int> OnSelectLevel)
            : base(stateMachine, shared)
        {

            //init references
            mapScreen = view;
            this.OnSelectLevel = OnSelectLevel;
        }
      
        //Run when we Enter in the state mode.
        public override void Enter()
        {
			//Show the map.
			mapScreen.Show ();

            //play map music
            shared.soundController.SetBackgroundMusicState(BackgroundMusicState.Map);

            // Get the user specific data.
            Dictionary<int, LevelDefinition> levelsDefinition = shared.economy.GetAllLevelSettings();
            SetLevelsDetails(shared.economy.GetAllUserLevelDetails(), levelsDefinition);

            // Set listeners.
            SetActiveListeners(true);

			// Check if there was an environment unlock that should be intimated to the user.
			if (shared.justUnlockedEnvironment > 0) {
				// Input is blocked until OnUnlockComplete so the user cannot select levels while
				// the camera moves and unlocks play.
				shared.UI.SetInteractable (false);
				mapScreen.SetInteractable (false);
				List<int> levels = new List<int> ();
				// Collects every level of the newly unlocked environment so each one gets its own
				// unlock animation.
				foreach (int levelID in levelsDefinition.Keys) {
					if (levelsDefinition [levelID].environment == shared.justUnlockedEnvironment) {
						levels.Add (levelID);
					}
				}
				mapScreen.ShowUnlockEnvironment (shared.justUnlockedEnvironment, levels, OnUnlockComplete);
			} else if (shared.justUnlockedLevelID > 0) {
				mapScreen.ShowUnlockLevel (shared.justUnlockedLevelID, OnUnlockComplete);
			} else {
				// Highlights start right away only without an unlock animation; otherwise
				// OnUnlockComplete starts them.
				StartHighlightsIfNeeded ();
			}

			// Base Enter runs last, after the map is shown and listeners are set.
			base.Enter ();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {

            // Deactivate listeners.
            SetActiveListeners(false);

			// Hide the map.
			mapScreen.Hide ();

            // Listeners are removed before hiding, and Hide saves the camera position.
            base.Exit();
        }

		// Is called when the unlock animations have finished.
		private void OnUnlockComplete ()
		{
			//Make interactive.
			shared.UI.SetInteractable (true);
			mapScreen.SetInteractable (true);

			// Highlight levels if needed.
			StartHighlightsIfNeeded ();
		}

		// Makes highlights if needed.
		private void StartHighlightsIfNeeded ()
		{

			// The level details.
			Dictionary<int, UserLevelData> levelDetailsDictionary = shared.economy.GetAllUserLevelDetails ();

			// For each level details
			foreach (int levelID in levelDetailsDictionary.Keys) {

				// If there is no best score and the level version is the current one.
				if (levelDetailsDictionary [levelID].GetBestTime () == 0 && shared.economy.GetLevelSettings (levelID).levelVersion == levelDetailsDictionary [levelID].levelVersion) {

					// Start highlight on this level.
					mapScreen.map.StartHightlightLevel (levelID);
				}
			}
		}

        // Adds or removes the listeners of the state.
        private void SetActiveListeners(bool active)
        {
            if (active) {

                // The user has selected a level.
                mapScreen.map.OnLevelSelected.AddListener (LevelSelected);
                // Saves the map position when the app goes to the background, since Exit and Hide
                // may not run then.
                SessionManager.OnApplicationEnteredBackground += SessionManager_OnApplicationEnteredBackground;
            } else {

                // Remove the listener for the level selection.
                mapScreen.map.OnLevelSelected.RemoveListener (LevelSelected);
                SessionManager.OnApplicationEnteredBackground -= SessionManager_OnApplicationEnteredBackground;
            }
        }

        //Called when we select a Level.
        private void LevelSelected(int levelID)
        {

            // Check if the user interacted on a level.
            if (OnSelectLevel != null) {

                // Call the select level callback.
                OnSelectLevel(levelID);
            }
        }

        // Sends the details of all levels to the map.
        private void SetLevelsDetails(
            Dictionary<int, UserLevelData> levelDetailsDictionary,
            Dictionary<int, LevelDefinition> levelsSettings)
        {

            // The details of the level.
            UserLevelData userLevelData = null;

            // Tells if the environment to which the level belongs to is opened.
            bool environmentUnlocked = false;

            // The state of the environment.
            LevelSelector.EnvironmentState environmentState = LevelSelector.EnvironmentState.unlocked;

            List<int> openedEnvironments = shared.economy.GetOpenedEnvironments();
            // For each level definition.
            foreach (KeyValuePair<int, LevelDefinition> kvp in levelsSettings) {

                // Reset for each level so data from the previous level is never used; locked
                // environments always get null.
                userLevelData = null;

                // An environment counts as unlocked only if its number is in the opened list.
                environmentUnlocked = openedEnvironments.IndexOf(kvp.Value.environment) != -1;

                if (environmentUnlocked) {

                    // Check if the user has played the level.
                    if (levelDetailsDictionary.ContainsKey(kvp.Key)) {
                        userLevelData = levelDetailsDictionary[kvp.Key];
                    }

                    // Set whether the environment has just been unlocked.
                    if (kvp.Value.environment == shared.justUnlockedEnvironment) {
						// Levels of the just-unlocked environment are marked so the map can show
						// them locked before their unlock animation.
						environmentState = LevelSelector.EnvironmentState.justUnlocked;
					} else {
						environmentState = LevelSelector.EnvironmentState.unlocked;
					}
                } else {

                    // Set that the environment is locked.
                    environmentState = LevelSelector.EnvironmentState.locked;
                }

                // Send the level details to the UI.
                mapScreen.map.SetLevelDetails (kvp.Value, userLevelData, shared.economy.GetMissionForLevel (kvp.Key), environmentState);
            }
        }

		// Notification that the application will be closed. Needed for taking care of the map position on iOS.
		private void SessionManager_OnApplicationEnteredBackground (GameSessionStatus sessionStatus)
		{

			// Save the map position.
			mapScreen.SaveCameraPosition ();
		}
    }
}
