/*
 * Runs the startup loaders one per frame in a fixed order, then hands over to the menu state.
 * Update starts the next loader only after the previous one has reported completion through
 * OnResourceLoaded. Most loaders report at once; the UI and gameplay loaders subscribe to their
 * resource's OnLoaded event and report when it fires. Each loader stores what it creates in the
 * shared data, where later loaders read it.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
	public class StateLoading : BaseState
	{
		public delegate void LoadProgressUpdate(float progress);
		/// <summary>
		/// Static, so a listener can subscribe before this state exists; each call checks it for
		/// null first.
		/// </summary>
		public static LoadProgressUpdate OnLoadProgressUpdate;
		private delegate void Loader();

		private Loader[] loaders;
		private int currentIndex;
		/// <summary>
		/// True when the running loader has finished; starting true lets Update start the first
		/// loader at once.
		/// </summary>
		private bool currentLoaded = true;	
		/// <summary>
		/// The resource whose OnLoaded event is awaited, so OnResourceLoaded can unsubscribe from
		/// it.
		/// </summary>
		private ILoadable currentResource;


		public StateLoading(StateMachine stateMachine, SharedData shared) : base(stateMachine, shared)
		{
		}

		#region IState
		public override void Enter()
		{
			base.Enter();

			currentIndex = 0;
			currentLoaded = true;
			
			// Order matters: economy reads the analytics test segment, IAP and backend read the
			// economy, the backend reads the UI's loading indicator, and recording and sounds read
			// the gameplay target.
			loaders = new Loader[]
			{
				LoadGenerics,
				LoadAnalytics,
				LoadUI,
				LoadEconomy,
				LoadIAP,
				LoadBackend,
				LoadSocial,
				LoadVisualSphere,
				LoadGameplay,
				LoadGameRecording,
				LoadSounds,
				LoadManagers,
			};
		}
		
		public override void Update() {
			base.Update ();

			if (currentLoaded)
			{
				if (currentIndex < loaders.Length)
				{
					UpdateLoadingBar ();
					currentLoaded = false;
					// The index moves on after the call, so even a loader that completes
					// synchronously is followed by the next loader only on a later frame.
					loaders [currentIndex] ();
					currentIndex++;
				} else {
					OnLoadingFinished ();				
				}
			}
		}
		
		public override void Exit() {
			base.Exit();
		}
		#endregion

		private void OnResourceLoaded()
		{
			currentLoaded = true;

			if (currentResource != null)
			{
				currentResource.OnLoaded -= OnResourceLoaded;
				currentResource = null;
			}
		}

		private void OnLoadingFinished()
		{
			UserPrefs.Save ();

			shared.analyticsController.StartedGame(shared.economy.GetLastUnlockedLevelID());

			// The debug menu of the scene, where there is one, reads the states, shared data and economy.
			DebugControls debugControls = Object.FindObjectOfType<DebugControls> ();
			if (debugControls != null)
			{
				debugControls.stateMachine = stateMachine;
				debugControls.shared = shared;
				debugControls.economy = (Economy)shared.economy;
			}
			
			stateMachine.ChangeState (typeof(StateMenu), false);
			shared.menuUI.GoToMap();

			shared.analyticsController.AnalyticsOnboarding.LogAction (OnboardingActionType.AppLoaded, -1);

			Resources.UnloadUnusedAssets ();
			
			// A final value of 2, beyond the 0 to 1 range reported while loading.
			if (OnLoadProgressUpdate != null)
				OnLoadProgressUpdate(2.0f);
		}

		private void UpdateLoadingBar()
		{
			// Uses the index of the loader about to run, so with twelve loaders the first reports
			// 1/12, about 0.083, and the last 12/12 = 1.
			float progress = (float)(currentIndex+1) / (float)loaders.Length;

			if (OnLoadProgressUpdate != null)
				OnLoadProgressUpdate(progress);
		}

		#region loaders
		void LoadGenerics()
		{
			UserPrefs.Init ();
			UserDataHandler.CheckUserInventory ();
			ResourceHandler.LoadSessionManager ();
			AdController.Init ();


			OnResourceLoaded ();
		}

		void LoadAnalytics()
		{
			AnalyticsController acObj = AnalyticsController.Init ();
			shared.SetAnalyticsController (acObj);

			shared.analyticsController.AnalyticsOnboarding.LogAction (OnboardingActionType.AppStarted, -1);

			OnResourceLoaded ();
		}

		void LoadUI()
		{
			UI uiObj = ResourceHandler.LoadUI ();
			currentResource = uiObj;
			// Subscribing before Init means a completion raised during Init is not missed.
			uiObj.OnLoaded += OnResourceLoaded;
			uiObj.Init ();

			shared.SetUI (uiObj);
			shared.SetGameUI (uiObj.GetGameUI ());
			shared.SetMenuUI (uiObj.GetMenuUI ());

			shared.menuUI.Init (shared);
		}

		void LoadEconomy()
		{
			IEconomy econObj = new Economy ();
            econObj.Init(shared.analyticsController.CurrentABTestSegment);
			shared.SetEconomy (econObj);

			shared.lastUnlockedLevelID = econObj.GetLastUnlockedLevelID ();
			shared.justUnlockedLevelID = -1;

			var envsList = econObj.GetOpenedEnvironments ();
			// Takes the last opened environment, so the list needs at least one entry; -1 marks
			// that nothing has just been unlocked.
			shared.lastUnlockedEnvironment = envsList [envsList.Count - 1];
			shared.justUnlockedEnvironment = -1;

			OnResourceLoaded ();
		}

		void LoadIAP()
		{
			IAPWrapper iapObj = IAPWrapper.Instance;
			iapObj.IAPPurchaseSuccessEconomicHandler = shared.economy.BuyIAPProduct;

			OnResourceLoaded ();
		}

		void LoadBackend()
		{
			Backend backendObj = ResourceHandler.LoadBackend ();

			// A missing backend is logged, and loading carries on without a backend or fastest
			// race manager in the shared data.
			if (backendObj == null)
			{
				Debug.LogError ("Failed to load backend");
			}
			else
			{
				backendObj.SetLoadingIndicator(shared.UI.loadingIndicator);
				backendObj.SetPlayerName(shared.economy.GetPlayerName());
				backendObj.SetSegment((int)shared.analyticsController.CurrentABTestSegment);
				shared.SetBackend(backendObj);

				FastestRaceManager fastestRaceManager = new FastestRaceManager(backendObj);
				shared.SetFastestRaceManager(fastestRaceManager);
			}

			OnResourceLoaded ();
		}

		void LoadSocial()
		{
			shared.SetSocialManager(new SocialManager(shared));
			
			OnResourceLoaded ();
		}

		void LoadVisualSphere()
		{
			SphereManager sbObj = new SphereManager ();
			sbObj.Init (shared.economy.GetUserSpheres (), shared.economy.GetSlotsInfo ());
			shared.SetVisualSphereViewManager (sbObj);

			OnResourceLoaded ();
		}

		void LoadGameplay()
		{
			shared.SetGameplay (ResourceHandler.LoadGameplay ());
			shared.gameplay.SetStandaloneMode (false);

			currentResource = shared.gameplay;
			shared.gameplay.OnLoaded += OnResourceLoaded;
			shared.gameplay.Init ();

			// The input type follows the analytics test segment: ControlsNew gets touch-moving
			// input, every other segment gets mouse input.
			if (shared.analyticsController.CurrentABTestSegment == ABTestSegments.ControlsNew)
				shared.gameplay.SetInputType (SpecificInputEvents.InputType.Touch_Moving);
			else
				shared.gameplay.SetInputType (SpecificInputEvents.InputType.Mouse);
		}

        void LoadGameRecording()
        {
            GameRecorder gameRecorder = GameRecorder.Init ();
            gameRecorder.SetFenlanoTarget (shared.gameplay.GetFenlanoTarget ());
            shared.SetGameRecorder (gameRecorder);

            GameRecordPlayer gameRecordPlayer = GameRecordPlayer.Init ();
            gameRecordPlayer.SetFenlanoTarget (shared.gameplay.GetFenlanoTarget ());
            shared.SetGameRecordPlayer (gameRecordPlayer);

			OnResourceLoaded ();
		}

		void LoadSounds()
		{
            SoundController soundController = SoundController.Init ();
            soundController.SetFenlanoTarget (shared.gameplay.GetFenlanoTarget ());
            shared.SetSoundController (soundController);

            OnResourceLoaded ();
		}    

		void LoadManagers()
		{
			MediatorManager mediatorManager = new MediatorManager ();
			shared.SetMediatorManager (mediatorManager);

            OnResourceLoaded ();
		}
		#endregion loaders
	}
}
