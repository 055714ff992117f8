/*
 * Runs one level session in the game. Enter loads the session's level, sets it up for the mission
 * type and loads a ghost record for PVP, PVP challenge or watch modes. Setup then continues in
 * Level_OnLoaded, which configures the sphere, camera, UI and sound, subscribes every listener and
 * resets the level before hiding the transition screen. After that, either a countdown leads into
 * a run or a recorded race plays back. The gameState field moves through preparing, countdown,
 * runInProgress and finishReached, and most event handlers check it before acting. Quit ends the
 * economy session and switches to the menu behind a transition screen, and Exit unsubscribes the
 * listeners and destroys the level.
 */
using DG.Tweening;
using FenlanoV1;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Fenlano
{
    public class StateGame : BaseState
    {
        /// <summary>
        /// Level loaded in Enter and handed to shared.SetLevel; every handler after loading reads
        /// checkpoints, spawn points and the level ID from it.
        /// </summary>
        private ILevel level;

        /// <summary>
        /// Set when gameplay reports that the sphere started moving, and cleared by Start,
        /// StartWatchRecording and each respawn; GameUI_OnRespawn ignores the respawn button while
        /// it is false.
        /// </summary>
        private bool sphereStarted;
        private float runCollectedCount = 0;
        /// <summary>
        /// How the current run was started. StartRun logs a level start only for menu and
        /// restartFinish, so restarts from the pause menu or after a death are not logged as new
        /// starts.
        /// </summary>
        private RunStartSource runStartSource = RunStartSource.menu;

        /// <summary>
        /// Session phase. Update, Pause, the pause, death, finish and background handlers all
        /// branch on it.
        /// </summary>
        private GameState gameState = GameState.preparing;

        /// <summary>
        /// -1 before a run, 0 once StartRun begins, then the number of the last regular spawnpoint
        /// reached. A death while it is 0 restarts the whole run, and Gameplay_OnFinishReached sets
        /// it to 100 for the final analytics entry.
        /// </summary>
        private int currentSpawnpointNumber = -1;
        private int currentCheckpointNumber = 0;
        /// <summary>
        /// Deaths since the last spawnpoint; sent with LogCheckpoint and then set back to zero.
        /// </summary>
        private int currentSpawnpointDeaths = 0;
        private bool[] collectedCheckpoints;
        private VisualSphereView currentSphereView;
        /// <summary>
        /// Camera target returned when the fastest-race record is loaded for watch mode; it stays
        /// null in other modes and is passed to EnableCamera.
        /// </summary>
        private FenlanoTarget customFenlanoTarget = null;
        /// <summary>
        /// True while a recorded race plays back. It decides whether quitting or backgrounding
        /// uploads a record and logs quit analytics, and whether resuming the app restarts a paused
        /// run.
        /// </summary>
        private bool watchingRecord = false;
        /// <summary>
        /// Game time of the watched fastest race, copied from the FastestRace entry.
        /// </summary>
        private float watchRecordGameTime = 0;
        /// <summary>
        /// DOTween sequence for the start countdown; Pause saves and restores its position, and
        /// StopCountdown kills it.
        /// </summary>
        private Sequence countdownSequence = null;
        /// <summary>
        /// Countdown position saved by Pause(true) and restored with Goto by Pause(false).
        /// </summary>
        private float elapsed = 0;
        /// <summary>
        /// True only while a respawn triggered by the UI button is being handled, so LogRespawn can
        /// tell it apart from a physical death; cleared after the respawn and in Reset.
        /// </summary>
        private bool userUsedUIRespawnButton = false;

        public StateGame(StateMachine stateMachine, SharedData shared) : base(stateMachine, shared)
        {
        }

        /// <summary>
        /// Shortcuts to services held in SharedData, so the rest of the state does not repeat the
        /// shared prefix.
        /// </summary>
        private IGameplay gameplay
        {
            get
            {
                return shared.gameplay;
            }
        }

        private GameUI gameUI
        {
            get { return shared.gameUI; }
        }

        private IEconomy economy
        {
            get { return shared.economy; }
        }

        /// <summary>
        /// Clears the per-session fields, loads the session's level and any ghost record, then
        /// starts level initialisation. The work that needs a loaded level happens in
        /// Level_OnLoaded.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            //check if the user has a view for the selected sphere
            //(user won't have any spheres in the garage and cannot finish the game)
            if (shared.sphereManager.GetViewByIndex(shared.economy.GetSelectedSphereSlotIndex()) == null)
            {
                FenlanoSphereData sphereData = shared.economy.GetSelectedSphereData();
                shared.sphereManager.AddSphereView(sphereData, shared.economy.GetSlotInfo(sphereData));
            }

            // These fields are cleared by hand here rather than through Reset, because Reset calls
            // level.ResetLevel and economy.ResetRun, and no level exists yet at this point.
            runCollectedCount = 0;
            gameState = GameState.preparing;
            runStartSource = RunStartSource.menu;

            currentSpawnpointNumber = -1;
            currentCheckpointNumber = 0;
            currentSpawnpointDeaths = 0;
            customFenlanoTarget = null;
            watchingRecord = false;

            LevelDefinition levelDefinition = economy.GetLevelSettings(economy.GetSessionLevelID());
            GameObjective gameObjective = economy.GetSessionGameObjective();

            // The level is looked up by ID and version. The rest of the setup, including
            // subscribing to OnLoaded, runs only when this returns a level.
            level = ResourceHandler.LoadLevel(levelDefinition.levelID, levelDefinition.levelVersion);

            if (level != null)
            {
                shared.SetLevel(level);
                level.SetEnvironment(levelDefinition.environment);

                // Coin and energy missions activate their collectable group, and watch mode
                // activates every checkpoint, all before Init runs.
                SetupLevelForGameObjective(level, gameObjective);

                //check to see if we are loading a PVP race
                if (gameObjective.missionType == MissionTypes.PVP)
                {
                    // This cast assumes a PVP objective carries PVPData; any other data type
                    // throws InvalidCastException.
                    PVPData pvpData = (PVPData)gameObjective.data;

                    string recordName = pvpData.gameRecordName;

                    FenlanoSphereModels sphereModel = pvpData.opponentModel;

                    // The opponent's top speed, handling and energy levels are mapped to visual
                    // levels for the ghost's wheel, body and core.
                    int wheelLevel = GameCommon.GetVisualWheelLevel(pvpData.opponentTopSpeedLevel);
                    int bodyLevel = GameCommon.GetVisualBodyLevel(pvpData.opponentHandlingLevel);
                    int coreLevel = GameCommon.GetVisualCoreLevel(pvpData.opponentEnergyLevel);

                    GameRecord ghostRecord = GameRecordsHandler.LoadFromFile(recordName);

                    // The ghost is only loaded here. StartRun starts its playback at the same
                    // moment as the player's run.
                    shared.gameRecordPlayer.LoadGameRecord(
                        ghostRecord,
                        true,
                        sphereModel,
                        wheelLevel,
                        bodyLevel,
                        coreLevel);
                }
                else if (gameObjective.missionType == MissionTypes.PVPChallenge)
                {
                    // PVP challenges load their ghost the same way as PVP, but read the settings
                    // from PvpChallengeData.
                    PvpChallengeData pvpData = (PvpChallengeData)gameObjective.data;

                    string recordName = pvpData.gameRecordName;

                    FenlanoSphereModels sphereModel = pvpData.opponentModel;

                    int wheelLevel = GameCommon.GetVisualWheelLevel(pvpData.opponentTopSpeedLevel);
                    int bodyLevel = GameCommon.GetVisualBodyLevel(pvpData.opponentHandlingLevel);
                    int coreLevel = GameCommon.GetVisualCoreLevel(pvpData.opponentEnergyLevel);

                    GameRecord ghostRecord = GameRecordsHandler.LoadFromFile(recordName);

                    shared.gameRecordPlayer.LoadGameRecord(
                        ghostRecord,
                        true,
                        sphereModel,
                        wheelLevel,
                        bodyLevel,
                        coreLevel);
                }
                else if (gameObjective.missionType == MissionTypes.watchRecording)
                {
                    // Watch mode replays the stored fastest race for this level ID and version,
                    // with a fixed visual level of 5 for wheel, body and core and the record's
                    // player name.
                    FastestRace fastestRace = shared.fastestRaceManager.GetFastestRace(levelDefinition.levelID, levelDefinition.levelVersion);
                    GameRecord ghostRecord = fastestRace.GetGameRecord();

                    // The returned target is kept so Level_OnLoaded can point the camera at the
                    // ghost.
                    customFenlanoTarget = shared.gameRecordPlayer.LoadGameRecord(
                        ghostRecord,
                        true,
                        fastestRace.sphereModel,
                        5,
                        5,
                        5,
                        fastestRace.playerName);

                    watchRecordGameTime = fastestRace.gameTime;
                    watchingRecord = true;
                }

                // These handlers are subscribed before Init, so events raised while Init runs also
                // reach them.
                level.OnSoundEmitterCreated += Level_OnSoundEmitterCreated;
                level.OnLoaded += Level_OnLoaded;

                level.Init();
            }

            shared.soundController.SetBackgroundMusicState(BackgroundMusicState.Gameplay);
        }

        /// <summary>
        /// The on-screen time is refreshed every frame, but only while a run or a playback is in
        /// progress.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (gameState == GameState.runInProgress)
            {
                UpdateUITime();
            }
        }

        /// <summary>
        /// Listeners are removed first, so no gameplay or UI event reaches a handler after the
        /// level is destroyed and gameplay and UI are deactivated.
        /// </summary>
        public override void Exit()
        {
            SetActiveListeners(false);

            shared.gameRecordPlayer.UnloadGameRecords();

            shared.soundController.ExitLevel();

            level.Destroy();

            gameplay.FinishGame();
            gameplay.Deactivate();

            gameUI.Deactivate();

            base.Exit();
        }

        /// <summary>
        /// Both level handlers are removed first, so a later load event does not repeat this setup.
        /// </summary>
        private void Level_OnLoaded()
        {
            level.OnSoundEmitterCreated -= Level_OnSoundEmitterCreated;

            shared.level.OnLoaded -= Level_OnLoaded;

            GameObjective gameObjective = economy.GetSessionGameObjective();

            LevelDefinition levelDefinition = economy.GetLevelSettings(economy.GetSessionLevelID());

            // The session's sphere supplies the view, the visual levels, the physics values and
            // the audio.
            FenlanoSphereData sphereData = economy.GetUserSphere(economy.GetSessionSphereIndex());

            SlotInfoVO slotInfo = economy.GetSlotInfo(sphereData);

            currentSphereView = shared.sphereManager.GetViewByIndex(sphereData.slotIndex);

            // Visual upgrade levels come from the slot info, and the physical values are applied
            // separately below.
            gameplay.SetVisualSphereView(currentSphereView,
                slotInfo.visualInfo.tireLevel,
                slotInfo.visualInfo.bodyLevel,
                slotInfo.visualInfo.coreLevel);

            gameplay.SetMaxTopSpeed(slotInfo.physicalInfo.maxTopSpeed);
            gameplay.SetTopSpeed(slotInfo.physicalInfo.topSpeed);
            gameplay.SetHandling(slotInfo.physicalInfo.handling);

            // customFenlanoTarget is null except in watch mode, where it makes the camera follow
            // the ghost.
            gameplay.EnableCamera(true, customFenlanoTarget);

            shared.gameRecordPlayer.SetFinishPoint(level.GetFinishPoint());

            // Listeners are attached only now, after the level and the sphere view exist; Exit
            // removes the same set.
            SetActiveListeners(true);

            gameUI.Activate();

            gameUI.OnSessionStart(economy.GetSessionGameObjective(),
                    levelDefinition,
                    level.GetCheckpointsState(),
                    economy.GetPlayerName(),
                    shared.soundController.SoundVolume,
                    shared.soundController.MusicVolume);

            // Watch mode shows the game time and an enabled exit button instead of the in-game
            // controls.
            if (gameObjective.missionType == MissionTypes.watchRecording)
            {
                gameUI.currentGameTimeDisplay.Show(false);
                gameUI.watchExitButton.Show(false);            
                gameUI.watchExitButton.SetInteractable(true);
            }
            else
            {
                gameUI.ShowIngameControls();
            }

            // Reset places the sphere, leaves gameplay inactive and stops any ghost playback
            // before the screen is revealed.
            Reset();

            //setup sound
            shared.soundController.PrepareForEnvironment(levelDefinition.environment);

            //get the selected sphere and use it for the audio
            shared.soundController.PrepareForSphere(sphereData);

            shared.soundController.EnterLevel();

            shared.soundController.SetTopSpeed(slotInfo.physicalInfo.topSpeed);

            // Watch mode begins playback at once and uses a 0.5 s fade. Other modes log the load
            // and use a 0.2 s fade, and OnTransitionScreenHidden then starts the countdown.
            float transitionDuration = 0.2f;
            if (gameObjective.missionType == MissionTypes.watchRecording)
            {
                transitionDuration = 0.5f;
                StartWatchRecording();
            }
            else
            {
                shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXLoaded, economy.GetSessionLevelID());
            }

            shared.UI.HideTransitionScreen(transitionDuration, OnTransitionScreenHidden);
        }

        /// <summary>
        /// Only non-watch modes act here. When the last unlocked level ID is 1, the help screen is
        /// shown first and AfterHelp starts the run; otherwise the run starts at once with the long
        /// 3-2-1 countdown.
        /// </summary>
        private void OnTransitionScreenHidden()
        {
            if (economy.GetSessionGameObjective().missionType != MissionTypes.watchRecording)
            {
                if (economy.GetLastUnlockedLevelID() == 1)
                {
                    new MediatorShowHelp(shared, MediatorShowHelp.ShowSource.Tutorial, AfterHelp);
                }
                else
                {
                    Start();
                    StartCountdown(true);
                }
            }
        }

        /// <summary>
        /// Callback passed to the help screen; does the same as the non-tutorial branch once the
        /// help closes.
        /// </summary>
        private void AfterHelp()
        {
            Start();
            StartCountdown(true);
        }

        private void EnableOrDisableShadows()
        {
          
        }

        /// <summary>
        /// Returns the session to the preparing phase. It clears the run counters, resets the
        /// economy run and the level, sets the game camera mode, then respawns the sphere with
        /// gameplay inactive and not interactive. Start and StartRun later re-enable gameplay.
        /// </summary>
        private void Reset()
        {
            GameObjective gameObjective = economy.GetSessionGameObjective();

            runCollectedCount = 0;
            gameState = GameState.preparing;

            currentSpawnpointNumber = -1;
            currentCheckpointNumber = 0;
            currentSpawnpointDeaths = 0;
            userUsedUIRespawnButton = false;

            economy.ResetRun();
            level.ResetLevel();

            gameplay.GetVisualSphereGameController().StopAnimations();
            gameplay.ActivateCamera(true);
            shared.gameplay.SetCameraMode(CameraOperator.Mode.game);

            gameplay.Deactivate();
            gameplay.SetInteractable(false);

            if (gameObjective.missionType == MissionTypes.watchRecording)
            {
                //make all gates show
                level.SetAllCheckpointsActivated();

                SessionManager.SetSessionStatus(GameSessionStatus.WatchRace);
                // In watch mode the player's sphere is spawned at (-10000, -10000, -10000) instead
                // of at the level start.
                gameplay.SetSpawnPoint(new OrientedPoint(Vector3.one * -10000f, Quaternion.identity));
            }
            else
            {
                SessionManager.SetSessionStatus(GameSessionStatus.InLevel);
                gameplay.SetSpawnPoint(level.GetStartSpawnPoint());
            }

            // Respawn uses the spawn point set just above.
            gameplay.Respawn();

            shared.gameRecordPlayer.StopPlaying();
        }

        /// <summary>
        /// Activates gameplay and shows the timer, checkpoint state and controls. Input stays off
        /// until StartRun enables interaction at the GO step of the countdown.
        /// </summary>
        private void Start()
        {
            sphereStarted = false;

            gameplay.Activate();

            UpdateUITime();

            gameUI.SetRunCheckpointsState(level.GetCheckpointsState());

            gameUI.ShowIngameControls();
        }

        /// <summary>
        /// Acts only during a run or a countdown; in other phases it does nothing. For a run, the
        /// economy timer, gameplay, level, recorder and ghost player are paused or resumed
        /// together. For a countdown, the sequence's elapsed time (loops included) is saved on
        /// pause. On resume the sequence jumps back to that point and plays again after 0.2 s of
        /// unscaled time.
        /// </summary>
        private void Pause(bool state)
        {
            if (gameState == GameState.runInProgress)
            {
                economy.PauseRun(state);
                gameplay.Pause(state);
                level.Pause(state);

                if (state)
                {
                    shared.gameRecorder.PauseRecording();
                    shared.gameRecordPlayer.PausePlaying();
                }
                else
                {
                    shared.gameRecorder.ContinueRecording();
                    shared.gameRecordPlayer.ContinuePlaying();
                }
            }
            else if (gameState == GameState.countdown)
            {
                if (state == true)
                {
                    elapsed = countdownSequence.Elapsed(true);
                    countdownSequence.Pause();
                }
                else
                {
                    // Goto with false leaves the sequence paused at the saved point until
                    // PlayCountdown runs.
                    countdownSequence.Goto(elapsed, false);
                    DOVirtual.DelayedCall(0.2f, PlayCountdown, true);
                }
            }
        }

        private void PlayCountdown()
        {
            countdownSequence.Play();
        }

        /// <summary>
        /// Called from the countdown at the GO step. It enables input, starts the level, the
        /// economy run (sized by the collectable count), the recording and the ghost playback, then
        /// marks the run as in progress. Setting currentSpawnpointNumber to 0 means no spawnpoint
        /// has been reached yet, so a death restarts the run.
        /// </summary>
        private void StartRun()
        {
            gameplay.SetInteractable(true);

            level.StartLevel();
            economy.StartRun(level.GetCollectablesCount());

            shared.gameRecorder.StartRecording();
            shared.gameRecordPlayer.StartPlaying();

            gameState = GameState.runInProgress;

            currentSpawnpointNumber = 0;

            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXStarted, level.GetId());
            // Restarts from pause or after a death are left out here, so one play-through is
            // logged as one start.
            if (runStartSource == RunStartSource.menu || runStartSource == RunStartSource.restartFinish)
            {
                shared.analyticsController.LogLevelStart(
                    economy.GetSessionLevelID(),
                    economy.GetUserSphere(economy.GetSessionSphereIndex()),
                    shared.economy.GetSessionGameObjective().missionType,
                    economy.GetUserLevelDetails(level.GetId()).stars);
            }
        }

        /// <summary>
        /// When restartSession is true (play again after the finish), the economy session ends and
        /// a new one starts for the same level and sphere slot with the level's default mission. If
        /// that fails the level is quit and nothing restarts. That path uses the long 3-2-1
        /// countdown; otherwise the current session is kept and the short countdown (1, GO) is
        /// used.
        /// </summary>
        private void RestartRun(bool restartSession)
        {
            bool startSession = true;
            bool startCountdown = false;

            if (restartSession)
            {
                startCountdown = true;

                int levelID = economy.GetSessionLevelID();
                int sphereSlotIndex = economy.GetSessionSphereIndex();

                economy.FinishSession();

                MissionTypes missionType = shared.economy.GetMissionForLevel(levelID);
                GameObjective gameObjective = new GameObjective();
                // The new objective carries only the mission type, with null data.
                gameObjective.Set(missionType, null);

                StartSessionStatus sessionStatus = economy.StartSession(levelID, gameObjective, sphereSlotIndex);

                if (sessionStatus != StartSessionStatus.SUCCESS)
                {
                    Debug.Log(string.Format("New session cannot be started ({0}). Quiting level...", sessionStatus));
                    startSession = false;
                    Quit();
                }
            }

            if (startSession)
            {
                Reset();
                Start();

                StartCountdown(startCountdown);
            }
        }

        /// <summary>
        /// Starts playback without a countdown. Setting gameState to runInProgress makes Update
        /// refresh the time, while the economy run starts only when the ghost player raises
        /// OnStartedPlaying.
        /// </summary>
        private void StartWatchRecording()
        {
            sphereStarted = false;

            level.StartLevel();

            UpdateUITime();

            gameState = GameState.runInProgress;

            shared.gameRecordPlayer.StartPlaying();

            shared.soundController.OnSphereStartMoving();
        }

        /// <summary>
        /// Builds a sequence of 0.7 s pulses, each one preceded by a text change and a sound event.
        /// The long form shows 3, 2, 1 and GO (four pulses, 2.8 s); the short form shows 1 and GO
        /// (1.4 s). The run starts at GO, one pulse before the sequence ends and hides the
        /// countdown.
        /// </summary>
        private void StartCountdown(bool longCountdown)
        {
            gameState = GameState.countdown;

            gameUI.gameStartCountdown.gameObject.SetActive(true);
            gameUI.gameStartCountdown.SetTransition(0f);

            countdownSequence = DOTween.Sequence();
            // Auto-kill releases the sequence once it completes; StopCountdown still kills and
            // clears the stored reference when it is not null.
            countdownSequence.SetAutoKill(true);

            float pulseDuration = 0.7f;

            if (longCountdown)
            {
                countdownSequence.AppendCallback(() =>
                {
                    gameUI.gameStartCountdown.SetText("3");
                    UIPublicEvents.FireUIStarCountNo();
                });

                countdownSequence.Append(DOTween.To(gameUI.gameStartCountdown.SetTransition, 0f, 1f, pulseDuration).SetEase(Ease.InSine));

                countdownSequence.AppendCallback(() =>
                {
                    gameUI.gameStartCountdown.SetText("2");
                    UIPublicEvents.FireUIStarCountNo();
                });

                countdownSequence.Append(DOTween.To(gameUI.gameStartCountdown.SetTransition, 0f, 1f, pulseDuration).SetEase(Ease.InSine));
            }

            countdownSequence.AppendCallback(() =>
            {
                gameUI.gameStartCountdown.SetText("1");
                UIPublicEvents.FireUIStarCountNo();
            });

            countdownSequence.Append(DOTween.To(gameUI.gameStartCountdown.SetTransition, 0f, 1f, pulseDuration).SetEase(Ease.InSine));

            // StartRun switches gameState to runInProgress here, so a pause during the GO pulse
            // pauses the run instead of the countdown.
            countdownSequence.AppendCallback(() =>
            {
                StartRun();

                gameUI.gameStartCountdown.SetText("GO!");
                UIPublicEvents.FireUIStarCountGo();
            });

            countdownSequence.Append(DOTween.To(gameUI.gameStartCountdown.SetTransition, 0f, 1f, pulseDuration).SetEase(Ease.InSine));

            countdownSequence.OnComplete(() =>
            {
                gameUI.gameStartCountdown.SetTransition(0f);
                gameUI.gameStartCountdown.gameObject.SetActive(false);
            });

            countdownSequence.Play();
        }

        /// <summary>
        /// Kills any current sequence and hides the countdown display, whether or not a countdown
        /// was running.
        /// </summary>
        private void StopCountdown()
        {
            if (countdownSequence != null)
            {
                countdownSequence.Kill();
                countdownSequence = null;
            }

            gameUI.gameStartCountdown.SetTransition(0f);
            gameUI.gameStartCountdown.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops the countdown and ends the economy session. Once the transition screen covers the
        /// scene, it returns the sphere view to the manager, switches to StateMenu and opens the
        /// map.
        /// </summary>
        private void Quit()
        {
            StopCountdown();

            // Back in preparing, the pause and finish handlers ignore events during the
            // transition, and a death only deactivates gameplay.
            gameState = GameState.preparing;

            // The mission type is read before FinishSession ends the session it belongs to.
            MissionTypes missionType = economy.GetSessionGameObjective().missionType;

            economy.FinishSession();

            System.Action callback = () =>
            {
                shared.sphereManager.ReturnSphere(currentSphereView);
                stateMachine.ChangeState(typeof(StateMenu));
                shared.menuUI.GoToMap();
            };

            gameUI.HideIngameControls();

            if (missionType == MissionTypes.watchRecording)
            {
                gameUI.watchExitButton.Hide();
            }

            shared.UI.ShowTransitionScreen(0.2f, callback);
        }

        private void UpdateUITime()
        {
            gameUI.SetRunTime(economy.GetGameTime());
        }

        /// <summary>
        /// Subscribes or unsubscribes the gameplay, UI, app-session, exit-button and ghost-player
        /// handlers as one set. Level_OnLoaded turns them on and Exit turns them off, so both
        /// branches must list the same handlers.
        /// </summary>
        private void SetActiveListeners(bool active)
        {
            if (active)
            {
                gameplay.OnSphereDeath += Gameplay_OnSphereDeath;
                gameplay.OnSphereStart += Gameplay_OnSphereStart;
                gameplay.OnFinishReached += Gameplay_OnFinishReached;
                gameplay.OnCheckpointV2Reached += Gameplay_OnCheckpointV2Reached;
                gameplay.OnCheckpointReached += Gameplay_OnCheckpointReached;
                gameplay.OnSpawnpointReached += Gameplay_OnSpawnpointReached;
                gameplay.OnSphereCollision += Gameplay_OnSphereCollision;

                gameUI.OnPause += GameUI_OnPause;
                gameUI.OnResume += GameUI_OnResume;
                gameUI.OnRespawn += GameUI_OnRespawn;
                gameUI.OnRestart += GameUI_OnRestart;
                gameUI.OnQuit += GameUI_OnQuit;
                gameUI.OnFinishQuit += GameUI_OnFinishQuit;
                gameUI.OnFinishRestart += GameUI_OnFinishRestart;
                gameUI.OnMusicVolumeChanged += GameUI_OnMusicVolumeChanged;
                gameUI.OnSoundVolumeChanged += GameUI_OnSoundVolumeChanged;

                SessionManager.OnApplicationEnteredBackground += SessionManager_OnApplicationEnteredBackground;
                SessionManager.OnApplicationResumed += SessionManager_OnApplicationResumed;

                gameUI.watchExitButton.AddListener(GameUI_OnWatchExit);

                shared.gameRecordPlayer.OnStartedPlaying += GameRecordPlayer_OnStartedPlaying;
                shared.gameRecordPlayer.OnWillFinishPlaying += GameRecordPlayer_OnWillFinishPlaying;
            }
            else
            {
                gameplay.OnSphereDeath -= Gameplay_OnSphereDeath;
                gameplay.OnSphereStart -= Gameplay_OnSphereStart;
                gameplay.OnFinishReached -= Gameplay_OnFinishReached;
                gameplay.OnCheckpointV2Reached -= Gameplay_OnCheckpointV2Reached;
                gameplay.OnCheckpointReached -= Gameplay_OnCheckpointReached;
                gameplay.OnSpawnpointReached -= Gameplay_OnSpawnpointReached;
                gameplay.OnSphereCollision -= Gameplay_OnSphereCollision;

                gameUI.OnPause -= GameUI_OnPause;
                gameUI.OnResume -= GameUI_OnResume;
                gameUI.OnRespawn -= GameUI_OnRespawn;
                gameUI.OnRestart -= GameUI_OnRestart;
                gameUI.OnQuit -= GameUI_OnQuit;
                gameUI.OnFinishQuit -= GameUI_OnFinishQuit;
                gameUI.OnFinishRestart -= GameUI_OnFinishRestart;
                gameUI.OnMusicVolumeChanged -= GameUI_OnMusicVolumeChanged;
                gameUI.OnSoundVolumeChanged -= GameUI_OnSoundVolumeChanged;

                SessionManager.OnApplicationEnteredBackground -= SessionManager_OnApplicationEnteredBackground;
                SessionManager.OnApplicationResumed -= SessionManager_OnApplicationResumed;

                gameUI.watchExitButton.RemoveListener(GameUI_OnWatchExit);

                shared.gameRecordPlayer.OnStartedPlaying -= GameRecordPlayer_OnStartedPlaying;
                shared.gameRecordPlayer.OnWillFinishPlaying -= GameRecordPlayer_OnWillFinishPlaying;
            }
        }

        /// <summary>
        /// Coin and energy missions activate the collectable group named in their mission data. The
        /// 'as' cast gives null for any other data type, and reading collectableGroup then throws.
        /// Watch mode activates all checkpoints, and other mission types leave the level unchanged.
        /// </summary>
        private void SetupLevelForGameObjective(ILevel level, GameObjective gameObjective)
        {
            if (gameObjective.missionType == MissionTypes.CollectCoins)
            {
                level.SetActiveCollectableGroup((gameObjective.data as v1_CoinMission).collectableGroup, CollectableTypes.coin);
            }
            else if (gameObjective.missionType == MissionTypes.CollectEnergy)
            {
                level.SetActiveCollectableGroup((gameObjective.data as v1_EnergyMission).collectableGroup, CollectableTypes.energy);
            }
            else if (gameObjective.missionType == MissionTypes.watchRecording)
            {
                level.SetAllCheckpointsActivated();
            }
        }

        /// <summary>
        /// In watch mode the economy run starts here, when playback actually begins, because
        /// StartRun is never called in that mode.
        /// </summary>
        private void GameRecordPlayer_OnStartedPlaying()
        {
            if (economy.GetSessionGameObjective().missionType == MissionTypes.watchRecording)
            {
                economy.StartRun(level.GetCollectablesCount());
            }
        }

        /// <summary>
        /// Shortly before a watched record ends, this disables the exit button, clears
        /// watchingRecord and calls Quit behind a 0.25 s transition. Quit then shows its own
        /// transition screen.
        /// </summary>
        private void GameRecordPlayer_OnWillFinishPlaying(int ghostIndex)
        {
            if (economy.GetSessionGameObjective().missionType == MissionTypes.watchRecording)
            {
                gameUI.watchExitButton.SetInteractable(false);
                watchingRecord = false;
                shared.UI.ShowTransitionScreen(0.25f, Quit);
            }
        }

        /// <summary>
        /// The respawn button does nothing until the sphere has started moving. It then takes the
        /// same path as a physical death, flagged for analytics.
        /// </summary>
        private void GameUI_OnRespawn()
        {
            if (gameState == GameState.runInProgress && sphereStarted)
            {
                userUsedUIRespawnButton = true;
                Gameplay_OnSphereDeath();
            }
        }

        /// <summary>
        /// Leaving from the finish screen only logs the onboarding action before quitting; no
        /// record is uploaded, because gameState is already finishReached.
        /// </summary>
        private void GameUI_OnFinishQuit()
        {
            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXMap, level.GetId());

            Quit();
        }

        /// <summary>
        /// Logs the replay with the last run's finish info, then starts a fresh session with the
        /// long countdown.
        /// </summary>
        private void GameUI_OnFinishRestart()
        {
            shared.analyticsController.LogLevelPlayAgain(
                shared.economy.GetSessionLevelID(), 
                shared.economy.GetUserSphere(shared.economy.GetSessionSphereIndex()), 
                shared.economy.GetLastRunFinishInfo());

            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXPlayAgain, level.GetId());

            runStartSource = RunStartSource.restartFinish;
            RestartRun(true);
        }

        /// <summary>
        /// Restarts from the pause menu within the same session, using the short countdown. An
        /// interstitial ad may follow unless remove-ads was purchased.
        /// </summary>
        private void GameUI_OnRestart()
        {
            shared.analyticsController.LogLevelRestart(
                economy.GetSessionLevelID(), 
                economy.GetGameTime(), 
                currentSpawnpointNumber, 
                economy.GetUserSphere(economy.GetSessionSphereIndex()), shared.economy.GetSessionGameObjective().missionType);

            runStartSource = RunStartSource.restartPause;
            RestartRun(false);

            int lastUnlockedLevel = shared.economy.GetLastUnlockedLevelID();
            if (!economy.HasPurchasedRemoveAds() && AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, lastUnlockedLevel))
            {
                AdController.ShowInterstitial(InterstitialAdPlacement.Respawn, InterstitialAdCallback, lastUnlockedLevel);
            }
        }

        /// <summary>
        /// The star count comes from the user's best time for this level, not from the current run.
        /// A partial record is uploaded with Quit status only during a real run, never while
        /// watching a record.
        /// </summary>
        private void GameUI_OnQuit()
        {
            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXExit, level.GetId());

            int stars = economy.GetLevelSettings(level.GetId()).GetStarsCountForTime(economy.GetUserLevelDetails(level.GetId()).GetBestTime());
            shared.analyticsController.LogLevelExit(shared.economy.GetSessionLevelID(),
                shared.economy.GetUserSphere(shared.economy.GetSessionSphereIndex()), 
                shared.economy.GetSessionGameObjective().missionType,
                stars,
                shared.economy.GetGameTime(), 
                shared.economy.GetDeathCount(), 
                currentSpawnpointNumber);

            if (gameState == GameState.runInProgress && !watchingRecord)
            {
                new MediatorUploadGameRecord(shared, shared.gameRecorder.GetGameRecord(), shared.economy.GetGameTime(), shared.economy.GetDeathCount(), BackendRaceStatus.Quit);
            }

            Quit();
        }

        /// <summary>
        /// Pausing works only during a run or a countdown. The last argument tells the pause screen
        /// whether a run is in progress.
        /// </summary>
        private void GameUI_OnPause()
        {
            if (gameState == GameState.runInProgress || gameState == GameState.countdown)
            {
                shared.soundController.OnPause();

                gameUI.ShowPauseScreen(economy.GetSessionGameObjective(),
                    economy.GetLevelSettings(economy.GetSessionLevelID()),
                    shared.soundController.SoundVolume,
                    shared.soundController.MusicVolume,
                    gameState == GameState.runInProgress);

                Pause(true);
            }
        }

        /// <summary>
        /// Pause(false) checks gameState itself, so resuming outside a run or countdown only
        /// resumes the sound.
        /// </summary>
        private void GameUI_OnResume()
        {
            shared.soundController.OnResume();

            Pause(false);
        }

        private void GameUI_OnSoundVolumeChanged(float volume)
        {
            shared.soundController.SoundVolume = volume;
        }

        private void GameUI_OnMusicVolumeChanged(float volume)
        {
            shared.soundController.MusicVolume = volume;
        }

        private void GameUI_OnWatchExit()
        {
            Quit();
        }

        /// <summary>
        /// Marks the checkpoint, plays its sound and shows its number. If the checkpoint also acts
        /// as a spawnpoint, the respawn position moves there. currentSpawnpointNumber is left
        /// unchanged, so a death still restarts the run when no regular spawnpoint has been
        /// reached.
        /// </summary>
        private void Gameplay_OnCheckpointV2Reached(Collider checkpointCollider)
        {
            level.SetCheckpointV2Activated(checkpointCollider, true);

            shared.soundController.OnCheckpoint();

            currentCheckpointNumber = level.GetCheckpointV2Number(checkpointCollider);
            gameUI.ShowCheckpointLabel(currentCheckpointNumber);

            if (level.IsCheckpointV2Spawnpoint(checkpointCollider))
            {
                gameplay.SetSpawnPoint(level.GetCheckpointV2Spawnpoint(checkpointCollider));
            }
        }

        /// <summary>
        /// Unlike the V2 path, this updates the UI's run checkpoint state and never changes the
        /// respawn position.
        /// </summary>
        private void Gameplay_OnCheckpointReached(Collider checkpointCollider)
        {
            currentCheckpointNumber = level.GetCheckpointNumber(checkpointCollider);
            level.SetCheckpointActivated(checkpointCollider, true);

            shared.soundController.OnCheckpoint();

            gameUI.ShowCheckpointLabel(currentCheckpointNumber);
            gameUI.SetRunCheckpointsState(level.GetCheckpointsState());
        }

        /// <summary>
        /// Moves the respawn position to this spawnpoint and records its number. It logs the
        /// segment with the deaths since the previous spawnpoint, then sets that counter back to
        /// zero.
        /// </summary>
        private void Gameplay_OnSpawnpointReached(Collider spawnpointCollider)
        {
            OrientedPoint spawnPoint = level.GetSpawnpoint(spawnpointCollider);
            gameplay.SetSpawnPoint(spawnPoint);

            level.SetSpawnpointActivated(spawnpointCollider, true);

            shared.soundController.OnSpawnPoint();

            currentSpawnpointNumber = level.GetSpawnpointNumber(spawnpointCollider);

            int stars = economy.GetLevelSettings(level.GetId()).GetStarsCountForTime(economy.GetUserLevelDetails(level.GetId()).GetBestTime());
            int currentCheckpoints = GetCurrentActivatedCheckpointsCount();
            shared.analyticsController.LogCheckpoint(shared.economy.GetSessionLevelID(),
                shared.economy.GetUserSphere(shared.economy.GetSessionSphereIndex()), 
                shared.economy.GetSessionGameObjective().missionType,
                stars,
                currentCheckpoints,
                shared.economy.GetGameTime(), 
                currentSpawnpointDeaths, 
                currentSpawnpointNumber);

            currentSpawnpointDeaths = 0;

            gameUI.ShowSpawnpointLabel(currentSpawnpointNumber);
        }

        /// <summary>
        /// During a run, a death before any regular spawnpoint (number 0) restarts the whole run
        /// with the short countdown. Otherwise the sphere respawns at the last spawn point, both
        /// death counters go up and an ad may show. Outside a run the event only deactivates
        /// gameplay.
        /// </summary>
        private void Gameplay_OnSphereDeath()
        {
            if (gameState == GameState.runInProgress)
            {
                shared.analyticsController.LogRespawn(economy.GetSessionLevelID(), currentSpawnpointNumber, userUsedUIRespawnButton);

                if (currentSpawnpointNumber == 0)
                {
                    runStartSource = RunStartSource.restartDeath;
                    RestartRun(false);
                }
                else
                {
                    shared.soundController.OnSphereDeath();

                    economy.IncreaseDeathCount();
                    currentSpawnpointDeaths++;

                    sphereStarted = false;

                    gameplay.Respawn();

                    int lastUnlockedLevel = shared.economy.GetLastUnlockedLevelID();
                    if (!economy.HasPurchasedRemoveAds() && AdController.CanShowInterstitial(InterstitialAdPlacement.Respawn, lastUnlockedLevel))
                    {
                        AdController.ShowInterstitial(InterstitialAdPlacement.Respawn, InterstitialAdCallback, lastUnlockedLevel);
                    }

                    shared.UI.circlesAnimation.Play();

                    userUsedUIRespawnButton = false;
                }
            }
            else
            {
                gameplay.Deactivate();
            }
        }

        /// <summary>
        /// Counts true entries in the level's checkpoint states; an empty array gives 0.
        /// </summary>
        private int GetCurrentActivatedCheckpointsCount()
        {
            int result = 0;

            bool[] checkpointsStates = level.GetCheckpointsState();
            for (int i = 0; i < checkpointsStates.Length; i++)
            {
                if (checkpointsStates[i])
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Acts once per run, because gameState moves to finishReached and later finish events fail
        /// the check. The value 100 in currentSpawnpointNumber marks the finish in the checkpoint
        /// log before MediatorGameFinish takes over.
        /// </summary>
        private void Gameplay_OnFinishReached()
        {
            if (gameState == GameState.runInProgress)
            {
                int stars = economy.GetLevelSettings(level.GetId()).GetStarsCountForTime(economy.GetUserLevelDetails(level.GetId()).GetBestTime());
                int currentCheckpoints = GetCurrentActivatedCheckpointsCount();
                currentSpawnpointNumber = 100;
                shared.analyticsController.LogCheckpoint(shared.economy.GetSessionLevelID(), 
                    shared.economy.GetUserSphere(shared.economy.GetSessionSphereIndex()), 
                    shared.economy.GetSessionGameObjective().missionType,
                    stars,
                    currentCheckpoints,
                    shared.economy.GetGameTime(), 
                    currentSpawnpointDeaths, 
                    currentSpawnpointNumber);
                gameState = GameState.finishReached;

                new MediatorGameFinish(shared);
            }
        }

        /// <summary>
        /// Logs every interstitial result under the Respawn placement, which both ad call sites
        /// use.
        /// </summary>
        private void InterstitialAdCallback(ShowResult result)
        {
            shared.analyticsController.LogInterstitialAd(shared.economy.GetLastUnlockedLevelID(), InterstitialAdPlacement.Respawn, result);
        }

        private void Gameplay_OnSphereCollision(Collision collisionInfo)
        {
            shared.soundController.OnSphereCollision(collisionInfo);
        }

        private void Gameplay_OnSphereStart()
        {
            sphereStarted = true;
            shared.soundController.OnSphereStartMoving();
        }

        private void Gameplay_OnKeyReached(Collider keyCollider)
        {
        }

        private void Gameplay_OnCollectableReached(Collider collectableCollider)
        {
        }

        private void Level_OnSoundEmitterCreated(SoundEmitter emitter)
        {
            shared.soundController.OnSoundEmitterCreated(emitter);
        }

        /// <summary>
        /// During a real run, going to the background shows the pause screen, uploads the record
        /// with AppQuit status and pauses. A playback or a countdown is only paused. Quit analytics
        /// are skipped while watching a record, and the economy and fastest races are saved in
        /// every case.
        /// </summary>
        private void SessionManager_OnApplicationEnteredBackground(GameSessionStatus sessionStatus)
        {
            if (gameState == GameState.runInProgress)
            {
                if (!watchingRecord)
                {
                    gameUI.ShowPauseScreen(economy.GetSessionGameObjective(),
                        economy.GetLevelSettings(economy.GetSessionLevelID()),
                        shared.soundController.SoundVolume,
                        shared.soundController.MusicVolume,
                        gameState == GameState.runInProgress, true);

                    new MediatorUploadGameRecord(shared, shared.gameRecorder.GetGameRecord(), shared.economy.GetGameTime(), shared.economy.GetDeathCount(), BackendRaceStatus.AppQuit);
                }

                Pause(true);
            }
            else if (gameState == GameState.countdown)
            {
                Pause(true);
            }

            if (!watchingRecord)
            {
                shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXQuitApp, level.GetId());

                int stars = economy.GetLevelSettings(level.GetId()).GetStarsCountForTime(economy.GetUserLevelDetails(level.GetId()).GetBestTime());
                shared.analyticsController.LogLevelQuit(
                    shared.economy.GetSessionLevelID(),
                    shared.economy.GetUserSphere(shared.economy.GetSessionSphereIndex()),
                    shared.economy.GetSessionGameObjective().missionType,
                    stars,
                    shared.economy.GetGameTime(),
                    shared.economy.GetDeathCount(),
                    currentSpawnpointNumber);
            }

            shared.economy.Save();

            shared.fastestRaceManager.Save();
        }

        /// <summary>
        /// A playback or a countdown resumes automatically. A real run stays paused until the
        /// player resumes it from the pause screen shown when the app went to the background.
        /// </summary>
        private void SessionManager_OnApplicationResumed(GameSessionStatus sessionStatus)
        {
            if (!watchingRecord)
            {
                shared.analyticsController.ResumedGame(shared.economy.GetLastUnlockedLevelID());
            }

            if (gameState == GameState.runInProgress && watchingRecord)
            {
                Pause(false);
            }
            else if (gameState == GameState.countdown)
            {
                Pause(false);
            }
        }

        /// <summary>
        /// Usually preparing, then countdown, then runInProgress, then finishReached. Watch mode
        /// goes from preparing straight to runInProgress, and Reset and Quit return to preparing.
        /// </summary>
        enum GameState
        {
            preparing,
            countdown,
            runInProgress,
            finishReached
        }

        /// <summary>
        /// Read only by StartRun, to decide whether a level start is logged.
        /// </summary>
        enum RunStartSource
        {
            menu,
            restartPause,
            restartFinish,
            restartDeath
        }
    }
}
