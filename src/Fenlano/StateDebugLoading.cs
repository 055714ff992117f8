/*
 * Runs the startup steps one per frame in a fixed order, filling the shared data with sphere
 * views, gameplay, sounds, playtest UI, debug respawner, game recorder and player, and backend,
 * then switches to StateDebugGame. Each step clears currentLoaded before it runs and sets it again
 * through OnResourceLoaded. Synchronous steps call it directly, and the gameplay step calls it
 * when gameplay raises OnLoaded; Update waits while the flag is false.
 */
using UnityEngine;

namespace Fenlano
{
    public class StateDebugLoading: BaseState
    {
        // vars used by load steps
        private ILoadable currentResource;
        /// <summary>
        /// Starts true so the first Update runs step 0.
        /// </summary>
        private bool currentLoaded = true;

        private FenlanoSphereModels debugModel;
        private int debugTireLevel = 5;
        private int debugBodyLevel = 5;
        private int debugCoreLevel = 5;
        private VisualSphereView customSphereView;

        // loading steps
        private delegate void Loader();
        private Loader[] loaders;
        private int currentIndex;
        
        public StateDebugLoading(StateMachine stateMachine, SharedData shared, FenlanoSphereModels debugModel, int debugTireLevel, int debugBodyLevel, int debugCoreLevel, VisualSphereView customSphereView) : base(stateMachine, shared)
        {
            this.customSphereView = customSphereView;
            this.debugModel = debugModel;
            this.debugTireLevel = debugTireLevel;
            this.debugBodyLevel = debugBodyLevel;
            this.debugCoreLevel = debugCoreLevel;
        }
        
        public override void Enter()
        {
            base.Enter();

            // Order matters: gameplay needs the sphere manager, sounds and recording need
            // gameplay's target, and the backend needs the UI's loading indicator.
            loaders = new Loader[]
            {
                LoadVisualSphere,
                LoadGameplay,
                LoadSounds,
                LoadUI,
                LoadDebugRespawner,
                LoadGameRecording,
                LoadBackend
            };
        }
        
        public override void Update()
        {
            base.Update();

            // Example: frame 1 runs LoadVisualSphere, which completes at once. Frame 2 starts
            // LoadGameplay and the index becomes 2. Later frames wait for gameplay's OnLoaded, and
            // LoadSounds runs on the frame after it.
            if (currentLoaded)
            {
                if (currentIndex < loaders.Length)
                {
                    currentLoaded = false;
                    loaders[currentIndex].Invoke();
                    currentIndex++;
                }
                else
                {
                    FinishLoading();
                }
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        /// <summary>
        /// Synchronous steps call this with no resource set; for gameplay it also detaches the
        /// handler.
        /// </summary>
        private void OnResourceLoaded()
        {
            currentLoaded = true;
            if (currentResource != null)
            {
                currentResource.OnLoaded -= OnResourceLoaded;
                currentResource = null;
            }
        }
        
        private void FinishLoading()
        {
            stateMachine.ChangeState(typeof(StateDebugGame), false);
        }

        private void LoadVisualSphere()
        {
            SphereManager view = new SphereManager();
            view.DebugInit(debugModel);
            shared.SetVisualSphereViewManager(view);

            OnResourceLoaded();
        }

        private void LoadGameplay()
        {
            shared.SetGameplay(ResourceHandler.LoadGameplay());
            shared.gameplay.SetStandaloneMode(false);
            // A custom view is passed with part levels of -1 in place of the manager's view 0 and
            // the configured levels.
            if (customSphereView == null)
            {
                shared.gameplay.SetVisualSphereView(shared.sphereManager.GetViewByIndex(0), debugTireLevel, debugBodyLevel, debugCoreLevel);
            }
            else
            {
                shared.gameplay.SetVisualSphereView(customSphereView, -1, -1, -1);
            }
            // The resource and handler are set before Init, so completion is caught even if Init
            // finishes at once.
            currentResource = shared.gameplay;
            shared.gameplay.OnLoaded += OnResourceLoaded;
            shared.gameplay.Init();
        }

        private void LoadUI()
        {
            // Load playtest UI
            shared.SetPlaytestUI(ResourceHandler.LoadPlaytestUI());

            OnResourceLoaded();
        }

        private void LoadDebugRespawner()
        {
            DebugRespawner respawner = ResourceHandler.LoadDebugRespawner();
            respawner.SetSharedData(shared);

            OnResourceLoaded();
        }

        private void LoadSounds()
        {
            SoundController soundController = SoundController.Init();
            soundController.SetFenlanoTarget(shared.gameplay.GetFenlanoTarget());
            shared.SetSoundController(soundController);

            OnResourceLoaded();
        }

        private void LoadGameRecording()
        {
            GameRecorder gameRecorder = GameRecorder.Init();
            gameRecorder.SetFenlanoTarget(shared.gameplay.GetFenlanoTarget());
            shared.SetGameRecorder(gameRecorder);

            GameRecordPlayer gameRecordPlayer = GameRecordPlayer.Init();
            gameRecordPlayer.SetFenlanoTarget(shared.gameplay.GetFenlanoTarget());
            shared.SetGameRecordPlayer(gameRecordPlayer);

            OnResourceLoaded();
        }

        private void LoadBackend()
        {
            Backend backend = ResourceHandler.LoadBackend();
            // A missing backend is logged but loading still advances, so the game state starts
            // without one.
            if (backend == null)
            {
                Debug.LogError("Failed to load backend");
            }
            else
            {
                backend.SetLoadingIndicator(shared.playtestUI.loadingIndicator);
                shared.SetBackend(backend);
            }

            OnResourceLoaded();
        }
    }
}
