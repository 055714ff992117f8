/*
 * Runs the playtest session once loading has filled the shared data. It loads a level, wires
 * gameplay and playtest-UI events to level, sound and spawn updates, and starts the sphere when
 * the level reports it is loaded. A run begins recording and timing on the first sphere start and
 * ends at the finish only when every checkpoint is active; the record can then be replayed locally
 * or sent to the backend as a race. A second path fetches a race by ID, rebuilds its level and
 * replays its record. Exit removes the gameplay and playtest-UI handlers that Enter attached.
 */
using UnityEngine;

namespace Fenlano
{
    public class StateDebugGame: BaseState
    {
        private DebugController debugController;
        private PlayTestController testUI;

        /// <summary>
        /// True from a run's first sphere start until an accepted finish; it gates the finish and
        /// stops later starts from restarting the recording.
        /// </summary>
        private bool runInProgress = false;
        /// <summary>
        /// Respawns in the current run, reset when a run starts and saved as the race's respawn
        /// count.
        /// </summary>
        private int runDeaths;
        /// <summary>
        /// Built at the finish; the replay and save callbacks read it, so they depend on
        /// PrepareAndShowSaveGameRecordPanel having filled it.
        /// </summary>
        private GameRecord runGameRecord;

        /// <summary>
        /// Fetched race and its decoded record, kept from the response handler until
        /// RecordingLevel_OnLoaded uses them.
        /// </summary>
        private BackendRace loadedBackendRace;
        private GameRecord loadedGameRecord;
        
        public StateDebugGame(StateMachine stateMachine, SharedData shared, DebugController debugController): base(stateMachine, shared)
        {
            this.debugController = debugController;
        }

        private IGameplay gameplay { get { return shared.gameplay; } }

        public override void Enter()
        {
            base.Enter();

            // load level
            shared.SetLevel(ResourceHandler.LoadExistingLevel());
            // A null level skips level setup, but the gameplay and UI handlers below are still
            // attached.
            if (shared.level != null)
            {
                shared.level.SetEnvironment(debugController.environment);
                shared.level.OnSoundEmitterCreated += Level_OnSoundEmitterCreated;
                // Attached before Init, so the handler is in place even if Init raises OnLoaded at
                // once.
                shared.level.OnLoaded += Level_OnLoaded;
                shared.level.Init();
            }

            // setup callbacks
            gameplay.OnSphereStart += Gameplay_OnSphereStart;
            gameplay.OnSphereDeath += GameMechanics_OnSphereDeath;
            gameplay.OnCheckpointV2Reached += Gameplay_OnCheckpointV2Reached;
            gameplay.OnCheckpointReached += Gameplay_OnCheckpointReached;
            gameplay.OnSpawnpointReached += Gameplay_OnSpawnpointReached;
            gameplay.OnKeyReached += Gameplay_OnKeyReached;
            gameplay.OnCollectableReached += Gameplay_OnCollectableReached;
            gameplay.OnFinishReached += Gameplay_OnFinishReached;
            gameplay.OnSphereCollision += Gameplay_OnSphereCollision;

            shared.playtestUI.OnLevelSelected += PlaytestUI_OnLevelSelected;
            shared.playtestUI.OnSpawnpointSelected += PlaytestUI_OnSpawnpointSelected;
            shared.playtestUI.OnSphereModelSelected += PlaytestUI_OnSphereModelSelected;
            shared.playtestUI.OnEnvironmentSelected += PlaytestUI_OnEnvironmentSelected;
            shared.playtestUI.OnSoundChanged += PlaytestUI_OnSoundChanged;
            shared.playtestUI.OnMusicChanged += PlaytestUI_OnMusicChanged;

            // The record panels are optional; each path that uses testUI checks it for null first,
            // so recording, timing and saving are skipped without it.
            testUI = GameObject.FindObjectOfType<PlayTestController>();
            if (testUI != null)
            {
                // Assigned rather than added, so these replace any callbacks the panel already
                // held.
                testUI.playRecordPanel.OnLoadGameRecord = PlaytestUI_PlayRecordLoad;
                testUI.playRecordPanel.OnPlayGameRecord = PlaytestUI_PlayRecordPlay;
            }
        }

        private void Level_OnLoaded()
        {
            // Detaches itself so the setup runs once per subscription; level selection subscribes
            // again on each newly loaded level.
            shared.level.OnLoaded -= Level_OnLoaded;

            // Setup SoundController for level
            shared.soundController.PrepareForEnvironment(debugController.environment);
            shared.soundController.PrepareForSphere(debugController.debugModel);
            shared.soundController.SetTopSpeed(Gameplay.Instance.physicalSphere.topSpeed);
            shared.soundController.EnterLevel();

            // Game record test
            runInProgress = false;
            runDeaths = 0;
            runGameRecord = null;
            shared.gameRecordPlayer.SetFinishPoint(shared.level.GetFinishPoint());
            shared.gameRecordPlayer.UnloadGameRecords();

            // UI and state
            if (testUI != null)
            {
                testUI.saveRecordPanel.Hide();
                testUI.runTimer.ResetTimer();
                // Cast to the concrete Level type for its debug spawnpoint count, which sizes the
                // spawnpoint buttons.
                testUI.AddSpawnPointsButtons(((Level)shared.level).GetNumberOfSpawnPoints_Debug());
            }

            // and go
            Start();
        }

        private void Gameplay_OnCheckpointV2Reached(Collider checkpointCollider)
        {
            shared.level.SetCheckpointV2Activated(checkpointCollider, true);
            shared.soundController.OnCheckpoint();

            // Level v6+ checkpoints change spawnpoints too
            if (shared.level.IsCheckpointV2Spawnpoint(checkpointCollider))
            {
                // Only checkpoints that are also spawnpoints move the respawn point; others just
                // activate and play the sound.
                gameplay.SetSpawnPoint(shared.level.GetCheckpointV2Spawnpoint(checkpointCollider));
            }
        }

        private void Gameplay_OnCheckpointReached(Collider checkpointCollider)
        {
            shared.level.SetCheckpointActivated(checkpointCollider, true);
            shared.soundController.OnCheckpoint();
        }

        private void Gameplay_OnSpawnpointReached(Collider spawnpointCollider)
        {
            // The respawn point moves here, so the next death respawns at this spawnpoint.
            var spawnPoint = shared.level.GetSpawnpoint(spawnpointCollider);
            gameplay.SetSpawnPoint(spawnPoint);
            shared.level.SetSpawnpointActivated(spawnpointCollider, true);
            shared.soundController.OnSpawnPoint();
        }

        private void Gameplay_OnKeyReached(Collider keyCollider)
        {
            shared.level.CollectKey(keyCollider);
            shared.soundController.OnKey();
        }

        private void Gameplay_OnCollectableReached(Collider collectableCollider)
        {
            CollectableTypes collectable = shared.level.CollectCollectable(collectableCollider);
            shared.soundController.OnCollectable(collectable);
        }

        private void Gameplay_OnSphereCollision(Collision collisionInfo)
        {
            shared.soundController.OnSphereCollision(collisionInfo);
        }

        private void Level_OnSoundEmitterCreated(SoundEmitter emitter)
        {
            shared.soundController.OnSoundEmitterCreated(emitter);
        }

        private void Start()
        {
            // Without a level the sphere is deactivated and nothing else is set up.
            if (shared.level == null)
            {
                gameplay.Deactivate();
                return;
            }
            
            // level ready and gameplay go to start, enables sphere interactivity
            shared.level.ResetLevel();
            shared.level.StartLevel();
            gameplay.GetVisualSphereGameController().StopAnimations();

            // The spawn point must be set before Respawn, which places the sphere there.
            OrientedPoint spawnPoint = shared.level.GetStartSpawnPoint();
            gameplay.SetSpawnPoint(spawnPoint);
            gameplay.Respawn();

            shared.level.StartLevel();
            gameplay.Activate();
            gameplay.EnableCamera(true, null);
            gameplay.ActivateCamera(true);
            shared.gameplay.SetCameraMode(CameraOperator.Mode.game);
            // Interaction is enabled last, after the sphere is placed and the camera is in game
            // mode.
            gameplay.SetInteractable(true);
        }
        
        /// <summary>
        /// Deaths before a run starts are counted too, but Gameplay_OnSphereStart resets the count
        /// when the run begins.
        /// </summary>
        private void GameMechanics_OnSphereDeath()
        {
            shared.soundController.OnSphereDeath();

        // Respawn at current checkpoint
            gameplay.Respawn();

            runDeaths++;
        }

        private void Gameplay_OnSphereStart()
        {
            shared.soundController.OnSphereStartMoving();

            // Start game record when first moving
            if (!runInProgress)
            {
                // Only the first start of a run resets the counters and record; starts after a
                // respawn keep the run going.
                runInProgress = true;
                runDeaths = 0;
                runGameRecord = null;
                if (testUI != null)
                {
                    shared.gameRecorder.StartRecording();
                    testUI.runTimer.ResetTimer();
                    testUI.runTimer.StartTimer();
                }
            }
        }
        
        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {
            // End game
            gameplay.FinishGame();
            // Each handler is removed with the same method Enter attached, so a later Enter does
            // not attach it twice.
            gameplay.OnSphereStart -= Gameplay_OnSphereStart;
            gameplay.OnSphereDeath -= GameMechanics_OnSphereDeath;
            gameplay.OnCheckpointV2Reached -= Gameplay_OnCheckpointV2Reached;
            gameplay.OnCheckpointReached -= Gameplay_OnCheckpointReached;
            gameplay.OnSpawnpointReached -= Gameplay_OnSpawnpointReached;
            gameplay.OnKeyReached -= Gameplay_OnKeyReached;
            gameplay.OnCollectableReached -= Gameplay_OnCollectableReached;
            gameplay.OnFinishReached -= Gameplay_OnFinishReached;
            gameplay.OnSphereCollision -= Gameplay_OnSphereCollision;

            // Forget buttons
            shared.playtestUI.OnLevelSelected -= PlaytestUI_OnLevelSelected;
            shared.playtestUI.OnSpawnpointSelected -= PlaytestUI_OnSpawnpointSelected;
            shared.playtestUI.OnSphereModelSelected -= PlaytestUI_OnSphereModelSelected;
            shared.playtestUI.OnEnvironmentSelected -= PlaytestUI_OnEnvironmentSelected;
            shared.playtestUI.OnSoundChanged -= PlaytestUI_OnSoundChanged;
            shared.playtestUI.OnMusicChanged -= PlaytestUI_OnMusicChanged;

            base.Exit();
        }

        private void Gameplay_OnFinishReached()
        {
            // Both conditions are required; if either fails the message is logged and the sphere
            // stays interactive.
            if (shared.level.AllCheckpointsActivated() && runInProgress)
            {
                shared.soundController.OnFinishReached();

                shared.gameplay.SetInteractable(false);
                shared.gameplay.SetCameraMode(CameraOperator.Mode.gamefinish);

                runInProgress = false;

                if (testUI != null)
                {
                    // Recording is paused before the record is read from the recorder.
                    shared.gameRecorder.PauseRecording();
                    testUI.runTimer.StopTimer();
                    PrepareAndShowSaveGameRecordPanel();
                }
            }
            else
            {
                Debug.Log("Some checkpoints have not been activated!");
            }
        }

        private void PrepareAndShowSaveGameRecordPanel()
        {
            runGameRecord = shared.gameRecorder.GetGameRecord();
            runGameRecord.sphereModel = debugController.debugModel;
            runGameRecord.sphereTopSpeed = Gameplay.Instance.physicalSphere.topSpeed;
            runGameRecord.sphereHandling = Gameplay.Instance.physicalSphere.handling;
            // The timer value is divided by 1000 here; OnFinishSaveGameRecord multiplies it back.
            runGameRecord.gameTimeInSeconds = testUI.runTimer.GetTime() / 1000f;
            // The panel's two callbacks replay this record or save it as a backend race.
            testUI.saveRecordPanel.Show(OnFinishPlayGameRecord, OnFinishSaveGameRecord);
        }

        private void OnFinishPlayGameRecord()
        {
            if (testUI != null)
            {
                // Replay uses the run's model with part levels of 5 and an empty name; true fills
                // the flag that the fetched-race replay sets from whether the race finished.
                FenlanoSphereModels model = runGameRecord.sphereModel;
                int tireLevel = 5;
                int bodyLevel = 5;
                int coreLevel = 5;
                shared.gameRecordPlayer.UnloadGameRecords();
                shared.gameRecordPlayer.LoadGameRecord(runGameRecord, true, model, tireLevel, bodyLevel, coreLevel, string.Empty);
                shared.gameRecordPlayer.StartPlaying();
            }
        }

        private void OnFinishSaveGameRecord()
        {
            if (testUI != null)
            {
                BackendRace race = new BackendRace();

                // The track comes from the current level, while version 1 and no mission are
                // fixed.
                race.Track = shared.level.GetId();
                race.TrackVersion = 1;
                race.RaceType = MissionTypes.NoMission;
                race.SphereTier = (byte)runGameRecord.sphereModel;
                race.SphereModel = runGameRecord.sphereModel;
                race.SphereSpeed = runGameRecord.sphereTopSpeed;
                race.SphereHandling = runGameRecord.sphereHandling;
                race.SphereEnergyCore = 0;
                // Example: a timer value of 65432 gives 65.432 seconds, which rounds back to
                // 65432.
                race.Time = Mathf.RoundToInt(runGameRecord.gameTimeInSeconds * 1000);
                race.Respawns = runDeaths;
                race.RaceData = runGameRecord.Encode();

                shared.backend.SetPlayerName("TeltavexGames");
                shared.backend.SaveRace(race);
            }
        }

        private void PlaytestUI_OnSpawnpointSelected(int index)
        {
            // Index 1457 bypasses the level's spawnpoint list and places the sphere relative to
            // the object named FinishPlatform instead.
            if(index != 1457)
            {
                OrientedPoint spawnPoint = ((Level)shared.level).GetSpawnpointByIndex_Debug(index);
                gameplay.SetSpawnPoint(spawnPoint);
                gameplay.Respawn();
            }
            else
            {
                Transform trans = GameObject.Find("FinishPlatform").transform;
                // Six units along the platform's forward axis; for a platform at the origin facing
                // +Z the point is (0, 0, 6), and the rotation becomes identity.
                Vector3 point = trans.position + trans.rotation * (Vector3.forward * 6);
                OrientedPoint spawnPoint = new OrientedPoint(point, Quaternion.identity);
                gameplay.SetSpawnPoint(spawnPoint);
                gameplay.Respawn();
            }
        }

        private void PlaytestUI_OnLevelSelected(int levelID, int levelVersion)
        {
            // The old level is destroyed before the new one replaces it in shared.
            if (shared.level != null)
            {
                shared.level.Destroy();
            }
            shared.SetLevel(ResourceHandler.LoadLevel(levelID, levelVersion));
            if (shared.level != null)
            {
                // Gameplay stays off until Level_OnLoaded runs Start on the new level.
                gameplay.Deactivate();
                shared.level.SetEnvironment(debugController.environment);
                shared.level.OnSoundEmitterCreated += Level_OnSoundEmitterCreated;
                shared.level.OnLoaded += Level_OnLoaded;
                shared.level.Init();
            }
        }

        private void PlaytestUI_OnSphereModelSelected(FenlanoSphereModels model, int tireLevel, int bodyLevel, int coreLevel)
        {
            // Stored on the controller because Level_OnLoaded and the record code read the model
            // from there.
            debugController.debugModel = model;

            // Change sphere model and reinit gameplay's physicalSphere
            VisualSphereView currentView = shared.sphereManager.GetViewByIndex(0);
            GameObject.Destroy(currentView.gameObject);
            shared.sphereManager.DebugInit(model);
            shared.gameplay.SetVisualSphereView(shared.sphereManager.GetViewByIndex(0), tireLevel, bodyLevel, coreLevel);

            shared.soundController.PrepareForSphere(debugController.debugModel);
        }

        private void PlaytestUI_OnEnvironmentSelected(int index)
        {
            if (shared.level != null)
            {
                // UI indices are zero-based and environments start at 1, so index 0 selects
                // environment 1.
                shared.level.SetEnvironment(index + 1);
            }
            debugController.environment = index + 1;
            shared.soundController.PrepareForEnvironment(debugController.environment);
            
            EnvironmentSetter environmentSetter = GameObject.FindObjectOfType<EnvironmentSetter>();
            if (environmentSetter != null)
            {
                environmentSetter.environmentID = index + 1;
                environmentSetter.SetUpEnvironment();
            }
        }
        
        private void PlaytestUI_OnMusicChanged()
        {
            // Toggle: any positive volume becomes 0 and any other value becomes 1, e.g. 0.4
            // becomes 0, then 1.
            shared.soundController.MusicVolume = (shared.soundController.MusicVolume > 0)? 0 : 1;
        }

        private void PlaytestUI_OnSoundChanged()
        {
            shared.soundController.SoundVolume = (shared.soundController.SoundVolume > 0)? 0 : 1;
        }

        /// <summary>
        /// Counterpart of Level_OnLoaded for a fetched race. It resets the run and loads the
        /// fetched record with that race's model, part levels of 5 and the racer's name. It points
        /// the camera at the follower target that LoadGameRecord returns and starts playback
        /// without calling Start.
        /// </summary>
        private void RecordingLevel_OnLoaded()
        {
            shared.level.OnLoaded -= RecordingLevel_OnLoaded;

            // Game record test
            runInProgress = false;
            runDeaths = 0;
            runGameRecord = null;
            shared.gameRecordPlayer.SetFinishPoint(shared.level.GetFinishPoint());
            shared.gameRecordPlayer.UnloadGameRecords();

            var fenlanoFollowerTarget = shared.gameRecordPlayer.LoadGameRecord(loadedGameRecord,
                loadedBackendRace.RaceStatus == BackendRaceStatus.Finished, loadedGameRecord.sphereModel, 5, 5, 5, loadedBackendRace.UserName);
            gameplay.ActivateCamera(true);
            gameplay.EnableCamera(true, fenlanoFollowerTarget);
            shared.gameplay.SetCameraMode(CameraOperator.Mode.game);

            PlaytestUI_PlayRecordPlay();
        }

        private void PlaytestUI_OnGetRaceResponse(ResponseContentGetRaceData data)
        {
            // One-shot: removed first, so later responses are ignored unless
            // PlaytestUI_PlayRecordLoad subscribes again.
            shared.backend.OnGetRaceResponse -= PlaytestUI_OnGetRaceResponse;

            Debug.Log("PlaytestUI_OnGetRaceResponse: received race " + data);
            if (data != null && !(data.Race == null))
            {
                loadedBackendRace = data.Race;
                loadedGameRecord = new GameRecord(loadedBackendRace.RaceData);
                // An invalid record leaves the current level untouched.
                if (loadedGameRecord.isValid)
                {
                    if (shared.level != null)
                    {
                        shared.level.Destroy();
                    }
                    // The level comes from the race's track and version, not the one chosen in the
                    // UI.
                    shared.SetLevel(ResourceHandler.LoadLevel(loadedBackendRace.Track, loadedBackendRace.TrackVersion));
                    if (shared.level != null)
                    {
                        shared.level.SetEnvironment(debugController.environment);
                        // Mission setup and the handler come before Init, in the same order as
                        // Enter.
                        SetupLevelForMission(shared.level, loadedBackendRace.RaceType);
                        shared.level.OnLoaded += RecordingLevel_OnLoaded;
                        shared.level.Init();
                    }
                }
            }
        }

        /// <summary>
        /// Only the key, coin and energy missions change the level, using key 0 or collectable
        /// group 0; any other type leaves it as loaded.
        /// </summary>
        private void SetupLevelForMission(ILevel level, MissionTypes missionType)
        {
            if (missionType == MissionTypes.CollectKey)
            {
                level.SetActiveCollectableKey(0, 0);
            }
            else if (missionType == MissionTypes.CollectCoins)
            {
                level.SetActiveCollectableGroup(CollectableGroups.Group0, CollectableTypes.coin);
            }
            else if (missionType == MissionTypes.CollectEnergy)
            {
                level.SetActiveCollectableGroup(CollectableGroups.Group0, CollectableTypes.energy);
            }
        }

        private void PlaytestUI_PlayRecordLoad(long raceID)
        {
            shared.backend.OnGetRaceResponse += PlaytestUI_OnGetRaceResponse;
            shared.backend.GetRace(raceID);
        }

        private void PlaytestUI_PlayRecordPlay()
        {
            // Called by the panel's play button and by RecordingLevel_OnLoaded; the timer restarts
            // only when the panels exist.
            shared.gameRecordPlayer.StartPlaying();
            if (testUI != null)
            {
                testUI.runTimer.ResetTimer();
                testUI.runTimer.StartTimer();
            }
        }
    }
}
