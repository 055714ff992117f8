/*
 * Runs the map menu between loading and levels. Enter refreshes which level and environment were
 * just unlocked, picks a sphere if none is selected and asks for a fresh fastest race of the last
 * unlocked level. It also shows the menu buttons and subscribes the handlers that Exit removes
 * again. Choosing a level opens its details window: Play leads through sphere selection to
 * StartLevel, and Watch leads to StartWatchGameRecord. Both end in GoToGame, which switches to
 * StateGame behind a transition screen. Once the transition screen is hidden after entry, an
 * interstitial ad may show when the previous state was StateGame.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using DG.Tweening;

namespace Fenlano
{
    public class StateMenu : BaseState
    {
        #region consts
        public static bool updateDisplays = true;
        #endregion

        /// <summary>
        /// Level last chosen on the map; the sphere window callbacks start this level or return to
        /// it.
        /// </summary>
        private int selectedLevelID;
        /// <summary>
        /// Set when leaving to watch a record, so that Exit hides the details window and the next
        /// Enter reopens it instantly before clearing the flag.
        /// </summary>
        private bool watchingRecording = false;
        /// <summary>
        /// Recomputed each time the transition screen finishes hiding.
        /// </summary>
        private bool tryShowAd = true;        

        #region IState

        public StateMenu(StateMachine stateMachine, SharedData shared) : base(stateMachine, shared)
        {

        }

        private MenuUI menuUI { get { return shared.menuUI; } }
        private IEconomy economy { get { return shared.economy; } }

        #region NODE Unity calls
        public override void Enter()
        {
            base.Enter();

            SessionManager.SetSessionStatus(GameSessionStatus.Map);

            // Must run before OnTransitionScreenHidden reads justUnlockedEnvironment; it compares
            // the economy against the values saved on the previous Enter.
            CheckJustUnlocked();

            // -1 means no sphere is selected; if one can be unlocked now, it becomes the
            // selection.
            if (economy.GetSelectedSphereSlotIndex() == -1)
            {
                FenlanoSphereData unlockedSphere = economy.TryUnlockUserSphere();
                if (unlockedSphere != null)
                {
                    economy.SetSelectedSphere(unlockedSphere.slotIndex);
                }
            }

            LevelDefinition levelDef = economy.GetLevelSettings(economy.GetLastUnlockedLevelID());
            // May send a backend request; the reply is stored later by the fastest race manager.
            shared.fastestRaceManager.TryUpdateFastestRace(levelDef.levelID, levelDef.levelVersion);

            // Restores normal game speed, whatever the previous state left it at.
            Time.timeScale = 1.0f;

            shared.UI.buttonSettings.Show(false);
            shared.UI.buttonHelp.Show(false);
            shared.UI.starsDisplay.Show(false);

            shared.UI.starsDisplay.SetValue(economy.GetTotalNumberOfStars());

			CheckPlayerName();

         	// Handlers stay subscribed only while this state is current; Exit removes them.
         	AddOrRemoveListeners(true);

			if (watchingRecording)
		 	{
				ShowLevelDetails(selectedLevelID, true);
            }
            watchingRecording = false;

            // The ad check waits until the 0.2 second fade has finished.
            shared.UI.HideTransitionScreen(0.2f, OnTransitionScreenHidden);

            UpdateAnalyticsStats();
            UpdateRemoveAdsButton();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {
            AddOrRemoveListeners(false);

			// Progress is saved every time the menu is left.
			economy.Save();

			menuUI.GoToEmpty ();
			shared.UI.buttonSettings.gameObject.SetActive(false);
			shared.UI.buttonHelp.gameObject.SetActive(false);
			menuUI.buttonRemoveAds.gameObject.SetActive(false);

			// Closes the details window that was open when the recording started.
			if (watchingRecording)
				menuUI.levelDetailsWindow.Hide(true);

			base.Exit();
		}
		#endregion
		#region NODE On Transition Screen Hidden
		private void OnTransitionScreenHidden()
        {
            tryShowAd = true;

            //do not try to show this special ad!! it is shown at other point
            if (shared.justUnlockedEnvironment > 0)
            {
                tryShowAd = false;
            }

            if (tryShowAd)
            {
                CheckForAdOnFinishLevel();
            }

            Resources.UnloadUnusedAssets();
        }
        #endregion

        private bool CheckForAdOnFinishLevel()
        {

            // Ads follow a finished level only, so nothing shows unless the menu was entered from
            // StateGame; the last unlocked level is used as the completed level.
            if (stateMachine.PreviousState.GetType() == typeof(StateGame))
            {
                int completedLevelID = shared.economy.GetLastUnlockedLevelID();

                if (!economy.HasPurchasedRemoveAds() && 
                    AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, completedLevelID))
                {
                    // Returns true once an ad has been started; the result arrives later in
                    // AdOnFinishLevelFinished.
                    AdController.ShowInterstitial(InterstitialAdPlacement.FinishLevel, AdOnFinishLevelFinished, 
                        completedLevelID);
                    return true;
                }
            }

            return false;
        }

        private void AdOnFinishLevelFinished(ShowResult result)
        {
            // After the ad, the remove-ads button starts highlighting after a 0.1 second delay,
            // and the ad result is logged.
            DOVirtual.DelayedCall(0.1f, menuUI.buttonRemoveAds.StartHightlight);

            shared.analyticsController.LogInterstitialAd(shared.economy.GetLastUnlockedLevelID(), 
                InterstitialAdPlacement.FinishLevel, result);
        }

		private void CheckPlayerName()
		{
			// The stored name goes through GameCommon.CheckPlayerName, and the result is written
			// back to both the economy and the backend, so both hold the same name.
			string playerName = GameCommon.CheckPlayerName (economy.GetPlayerName ());
			economy.SetPlayerName (playerName);
            shared.backend.SetPlayerName (playerName);
        }

		private void CheckJustUnlocked()
		{
            int levelToCheck = economy.GetLastUnlockedLevelID();
            // Example: last seen 4 and the economy reports 5 gives justUnlockedLevelID 5; on the
            // next Enter, still at 5, it gives -1. Environments work the same way, using the last
            // opened one.
            shared.justUnlockedLevelID = levelToCheck != shared.lastUnlockedLevelID ? levelToCheck : -1;
			shared.lastUnlockedLevelID = levelToCheck;

            var envsList = economy.GetOpenedEnvironments ();
            levelToCheck = envsList[envsList.Count - 1];
            shared.justUnlockedEnvironment = levelToCheck != shared.lastUnlockedEnvironment ? levelToCheck : -1;
            shared.lastUnlockedEnvironment = levelToCheck;            
        }

        private void UpdateRemoveAdsButton()
        {
            // Purchased: disabled and hidden; otherwise shown and clickable.
            bool purchasedRemoveAds = economy.HasPurchasedRemoveAds();
            if (purchasedRemoveAds)
            {
                menuUI.buttonRemoveAds.SetInteractable(false);
                menuUI.buttonRemoveAds.Hide(false);
            }
            else
            {
                menuUI.buttonRemoveAds.Show(false);
                menuUI.buttonRemoveAds.SetInteractable(true);
            }
        }

        private void StartLevel(int levelID)
        {
            // A new objective is built from the level's mission; if the session does not start
            // with SUCCESS, the menu simply stays.
            MissionTypes missionType = shared.economy.GetMissionForLevel(levelID);
            GameObjective missionObjective = new GameObjective();
            missionObjective.Set(missionType, null);

            StartSessionStatus sessionStatus = economy.StartSession(levelID, missionObjective, economy.GetSelectedSphereSlotIndex());
            if (sessionStatus == StartSessionStatus.SUCCESS)
            {
                GoToGame();
            }
        }

        private void StartWatchGameRecord(int levelID)
        {
            GameObjective missionObjective = new GameObjective();
            missionObjective.Set(MissionTypes.watchRecording, null);

            // Watching uses the watchRecording mission with the selected sphere slot; the flag is
            // set only on success, before GoToGame.
            StartSessionStatus sessionStatus = economy.StartSession(levelID, missionObjective, economy.GetSelectedSphereSlotIndex());
            if (sessionStatus == StartSessionStatus.SUCCESS)
            {
                shared.analyticsController.LogWatchRecord (levelID);
				watchingRecording = true;
                GoToGame();
            }
        }

        #region event subscribe
        private void AddOrRemoveListeners(bool add)
        {
            // Every subscription here has a matching removal below; a missing one would leave a
            // handler firing after the menu is left, or twice after re-entry.
            if (add)
            {
				menuUI.OnSelectLevel += MenuUI_OnSelectLevel;
				menuUI.settingsWindow.SetListeners (SettingsWindow_OnNameSet, SettingsWindow_OnSoundVolumeChanged, SettingsWindow_OnMusicVolumeChanged);
                // The background save of economy and fastest race data happens only while this
                // state is subscribed.
                SessionManager.OnApplicationEnteredBackground += SessionManager_OnApplicationEnteredBackground;                
                SessionManager.OnApplicationResumed += SessionManager_OnApplicationResumed;

                shared.UI.buttonSettings.AddListener(OnSettingsButton);
				shared.UI.buttonHelp.AddListener (OnHelpButton);
                menuUI.buttonRemoveAds.AddListener(OnRemoveAdsButton);
            }
            else
            {
                menuUI.OnSelectLevel -= MenuUI_OnSelectLevel;
				menuUI.settingsWindow.ResetListeners ();
                SessionManager.OnApplicationEnteredBackground -= SessionManager_OnApplicationEnteredBackground;
                SessionManager.OnApplicationResumed -= SessionManager_OnApplicationResumed;

                shared.UI.buttonSettings.RemoveListener(OnSettingsButton);
				shared.UI.buttonHelp.RemoveListener (OnHelpButton);
                menuUI.buttonRemoveAds.RemoveListener(OnRemoveAdsButton);
            }
        }
        #endregion

        private void BeforeGoToGame()
        {
            shared.UI.buttonSettings.Hide(false);
			shared.UI.buttonHelp.Hide (false);
            shared.UI.starsDisplay.Hide(false);
            menuUI.buttonRemoveAds.Hide(false);
        }

        private void GoToGame()
        {
            // The state change is handed to ShowTransitionScreen as its callback rather than run
            // here.
            System.Action a = delegate
            {
                stateMachine.ChangeState(typeof(StateGame), false);
            };

            // Hides the menu buttons and star display before the transition starts.
            BeforeGoToGame();

            shared.UI.ShowTransitionScreen(0.2f, a, true);
        }

        private void OnSphereAquired()
        {
            shared.UI.SetInteractable(false);
            StartLevel(1);
        }

        #region subscribed events
        void SessionManager_OnApplicationEnteredBackground(GameSessionStatus sessionStatus)
        {
            shared.economy.Save();
            shared.fastestRaceManager.Save();
        }

        void SessionManager_OnApplicationResumed(GameSessionStatus sessionStatus)
        {
            shared.analyticsController.ResumedGame(shared.economy.GetLastUnlockedLevelID());
        }

        void SettingsWindow_OnNameSet(string playerName)
        {
            // Names from the settings window go through the same check as in CheckPlayerName
            // before being stored.
            playerName = GameCommon.CheckPlayerName (playerName);
            economy.SetPlayerName(playerName);
            shared.backend.SetPlayerName (playerName);
        }

        private void SettingsWindow_OnSoundVolumeChanged(float volume)
        {
            shared.soundController.SoundVolume = volume;
        }

        private void SettingsWindow_OnMusicVolumeChanged(float volume)
        {
            shared.soundController.MusicVolume = volume;
        }

        private void OnSettingsButton()
        {
			// The settings window receives whether the Unity social user is signed in, the current
			// volumes, and the settings button's screen position from the UI camera.
			bool isConnected = Social.localUser.authenticated;
			menuUI.ShowSettings(economy.GetPlayerName(), isConnected, shared.soundController.SoundVolume, shared.soundController.MusicVolume, shared.UI.mainUICamera.WorldToScreenPoint(shared.UI.buttonSettings.rectTransform.position));
        }

		private void OnHelpButton()
		{
			new MediatorShowHelp (shared, MediatorShowHelp.ShowSource.ButtonHelp, null);
		}

        private void OnRemoveAdsButton()
        {
            // An already bought product only refreshes the button.
            if (economy.HasPurchasedRemoveAds())
            {
                UpdateRemoveAdsButton();
            }
            else
            {
                // The screen and map stay locked until the purchase handler fires; it is
                // subscribed before the purchase starts, so an immediate result is also caught.
                shared.UI.SetScreenLocked(true);
                menuUI.mapScreen.SetInteractable(false);
                IAPWrapper.Instance.IAPPurchaseProductEventHandler += IAPWrapper_IAPPurchaseProductEventHandler;
                IAPWrapper.Instance.PurchaseProduct(IAPProductType.RemoveAds);
            }
        }

        /// <summary>
        /// Purchase finished.
        /// </summary>
        private void IAPWrapper_IAPPurchaseProductEventHandler(IAPProductType productType, IAPPurchaseResult result)
        {
            // Unlocks the UI whatever the product or result; only a successful remove-ads purchase
            // refreshes the button.
            shared.UI.SetScreenLocked(false);
            menuUI.mapScreen.SetInteractable(true);

            if (productType == IAPProductType.RemoveAds &&
                result == IAPPurchaseResult.Success)
            {
                UpdateRemoveAdsButton();
            }

            // Unsubscribing makes the handler run once per purchase attempt.
            IAPWrapper.Instance.IAPPurchaseProductEventHandler -= IAPWrapper_IAPPurchaseProductEventHandler;
        }
        #endregion

		private void ShowLevelDetails(int levelID, bool instant) {
			shared.menuUI.levelDetailsWindow.Show (instant);

            LevelDefinition levelDef = shared.economy.GetLevelSettings(levelID);
            // The fastest race is null when none is stored for the level's current version.
            shared.menuUI.levelDetailsWindow.SetDetails (
                shared.economy.GetUserLevelDetails(levelID),
                levelDef,
                shared.fastestRaceManager.GetFastestRace(levelID, levelDef.levelVersion));
			// The back and refresh listeners are null, so those buttons have no handler.
			shared.menuUI.levelDetailsWindow.SetListeners (OnLevelDetailsPlay, null, OnLevelDetailsWatchWR, null);
		}

		private void OnCurrentSphereSelected(int sphereIndex)
		{
            economy.SetSelectedSphere(sphereIndex);
			// Starts the level picked on the map, not one passed by the window.
			StartLevel(selectedLevelID);
		}

		private void OnSelectCurrentSphereBack()
		{
            ShowLevelDetails(selectedLevelID, true);
        }

		private void MenuUI_OnSelectLevel(int levelID) {
            selectedLevelID = levelID;

			LevelDefinition levelDef = shared.economy.GetLevelSettings(levelID);
            UserLevelData userLevelData = shared.economy.GetUserLevelDetails(levelID);

			// No user data for the level means it is locked, so only the locked window opens and
			// no refresh is requested.
			if (userLevelData != null) {
                shared.fastestRaceManager.TryUpdateFastestRace(levelID, levelDef.levelVersion);

                shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXInfo, levelID);

                // The details show whatever fastest race is stored now; a backend reply to the
                // refresh above arrives later.
                ShowLevelDetails (levelID, instant: false);
			}
			else
			{
				shared.menuUI.lockedLevelWindow.Show(false);
			}
		}

        private void OnLevelDetailsPlay(int levelID) {
            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXSelectSphere, levelID);

            // Read before TryUnlockUserSphere, so the sphere window can compare the old selection
            // with a newly unlocked one.
            int previouslySelectedSphere = economy.GetSelectedSphereSlotIndex();

            FenlanoSphereData unlockedSphere = economy.TryUnlockUserSphere(); 
            if (unlockedSphere != null)
            {
                economy.SetSelectedSphere(unlockedSphere.slotIndex);
                // Logged as a 1-based slot number, e.g. slot 0 is logged as 1.
                shared.analyticsController.AnalyticsOnboarding.LogAction (OnboardingActionType.SphereUnlocked, unlockedSphere.slotIndex + 1);
            }

            menuUI.selectCurrentSphereWindow.Show(true);
            menuUI.selectCurrentSphereWindow.SetListeners(OnCurrentSphereSelected, OnSelectCurrentSphereBack);
            // The details use selectedLevelID rather than the levelID argument.
            menuUI.selectCurrentSphereWindow.SetDetails(
                economy.GetUserSpheres(),
                economy.GetSelectedSphereSlotIndex(),
                previouslySelectedSphere,
                EconomyConfig.fenlanoSpheresProgression,
                EconomyConfig.fenlanoSpheresUnlockLevels,
                EconomyConfig.fenlanoSpheresMinArenaAccess,
                shared.economy.GetUserLevelDetails(selectedLevelID),
                shared.economy.GetLevelSettings(selectedLevelID));
        }

		private void OnLevelDetailsWatchWR(int levelID) {
            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXWatch, levelID);
            StartWatchGameRecord(levelID);
		}

		private void UpdateAnalyticsStats()
		{
			// Sends the last unlocked level and total stars on every Enter.
			shared.analyticsController.UpdateUserStats (shared.economy.GetLastUnlockedLevelID(), shared.economy.GetTotalNumberOfStars ());
		}

        #endregion

    }
}
