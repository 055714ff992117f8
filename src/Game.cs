/*
 * Runs the level and respawn flow for a ball game through a static facade over one scene component
 * found on the object named _GAME_. Static methods such as LoadLevel, Respawn and Pause find that
 * component with GetInstance and pass the call to its Do methods. The current game state, level
 * number, name and mode live in static fields that every caller shares. Each state change goes
 * through SetGameState, which keeps the previous state and raises GameStateChangedEvent; the
 * respawn and pause code reads that previous state to choose its next step. LateUpdate runs the
 * asset unloading that other code requests through two static flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour
{
    public enum GameMode
    {
        Unknown,
        DailyChallenge,
        DailySummer,
        Survival,
        Championship,
        CheckPointsTest
    }

    /// <summary>
    /// Every write should go through SetGameState so that gameStatePrevious and the change event
    /// stay in step with this value.
    /// </summary>
    public static GameState gameState = GameState.NoGame;
    public static GameState gameStatePrevious = GameState.NoGame;

    public static int currentLevelNumber = -1;
    public static string currentLevelName = string.Empty;
    public static GameMode currentGameMode = GameMode.Unknown;

    /// <summary>
    /// Cached by GetInstance; parentObject keeps the _GAME_ object the component was taken from.
    /// </summary>
    static Game instance;
    static GameObject parentObject;

    /// <summary>
    /// unloadResources asks for an unload on the next LateUpdate; unloadResourcesLater, together
    /// with its frame counter, holds one back by about 300 frames.
    /// </summary>
    static bool unloadResources;
    static bool unloadResourcesLater;
    static int unloadResourcesFrameCounter;

    [HideInInspector]
    bool levelLoading;

    /// <summary>
    /// Cleared on unload and on each restart, so the start and will-finish events fire once per
    /// run.
    /// </summary>
    bool gameStarted;
    bool gameFinished;

    GameObject levelCurrent;
    GameObject levelCurrentStart;
    GameObject levelCurrentFinish;

    BallBehaviour ball;
    BallGiro ballGiro;
    OrbitCamera orbitCamera;

    public static Game GetInstance()
    {
        // Unity's overloaded bool test also treats a destroyed component as missing, so a new
        // search runs once the old one is gone. If no active _GAME_ object exists, the result
        // stays null and the static wrappers do nothing.
        if (!instance)
        {
            parentObject = GameObject.Find("_GAME_");

            if (parentObject != null)
            {
                instance = parentObject.GetComponent<Game>();
            }
        }

        return instance;
    }

    //events
    public delegate void GameEventHandler();
    public delegate void CheckpointEventHandler(int checkPointNumber);
    public static event GameEventHandler GameStartEvent;
    /// <summary>
    /// Each Fire method checks for subscribers first, because invoking an event with none attached
    /// throws a NullReferenceException.
    /// </summary>
    public static void FireGameStartEvent()
    {
        if (GameStartEvent != null)
        {
            GameStartEvent();
        }
    }
    public static event GameEventHandler GameWillFinishEvent;
    public static void FireGameWillFinishEvent()
    {
        if (GameWillFinishEvent != null)
        {
            GameWillFinishEvent();
        }
    }
    public static event GameEventHandler GameFinishEvent;
    public static void FireGameFinishEvent()
    {
        if (GameFinishEvent != null)
        {
            GameFinishEvent();
        }
    }

    //generic event for any game state change
    public static event GameEventHandler GameStateChangedEvent;
    public static void FireGameStateChangedEvent()
    {
        if (GameStateChangedEvent != null)
        {
            GameStateChangedEvent();
        }
    }

    public static event GameEventHandler WillDieEvent;
    public static void FireWillDieEvent()
    {
        if (WillDieEvent != null)
        {
            WillDieEvent();
        }
    }

    public static event GameEventHandler WillRespawnEvent;
    public static void FireWillRespawnEvent()
    {
        if (WillRespawnEvent != null)
        {
            WillRespawnEvent();
        }
    }

    public static event CheckpointEventHandler CheckpointActivatedEvent;
    public static void FireCheckpointActivatedEvent(int checkPointNumber)
    {
        if (CheckpointActivatedEvent != null)
        {
            CheckpointActivatedEvent(checkPointNumber);
        }
    }



    /// <summary>
    /// The old state is copied before it is overwritten, so listeners of GameStateChangedEvent can
    /// read both gameState and gameStatePrevious.
    /// </summary>
    public static void SetGameState(GameState state)
    {
        gameStatePrevious = gameState;
        gameState = state;
        FireGameStateChangedEvent();
    }


    public static float levelTime
    {
        get
        {
            return 0;
        }
    }

    // LEVEL MANEGEMENT
    public static void LoadLevel(int levelNumber)
    {
        if (GetInstance() != null)
        {
            string levelFolder = "LevelPrefabs";
            // Builds the Resources path from the number padded to two digits: 7 gives
            // LevelPrefabs/Level.07/Level.07, while 123 stays Level.123 because PadLeft never
            // shortens.
            string levelName = "Level." + levelNumber.ToString().PadLeft(2, '0');
            string prefabPath = levelFolder + "/" + levelName + "/" + levelName;

            instance.DoLoadLevel(prefabPath, levelNumber);
        }
    }

    public static void LoadLevel(string prefabPath, int levelNumber)
    {
        if (GetInstance() != null)
        {
            instance.DoLoadLevel(prefabPath, levelNumber);
        }
    }

    public static void UnloadLevel()
    {
        if (GetInstance() != null)
        {
            instance.DoUnloadLevel();
        }
    }

    public static void ResetLevel()
    {
        if (GetInstance() != null)
        {
            instance.DoResetLevel();
        }
    }

    /// <summary>
    /// Stays true from DoLoadLevel until the last step of the loading coroutine, including when the
    /// prefab was not found.
    /// </summary>
    public static bool IsLevelLoading()
    {
        if (GetInstance() != null)
        {
            return instance.levelLoading;
        }

        return false;
    }

    public static void Respawn(bool restart = false, float delay = 0)
    {
        if (GetInstance() != null)
        {
            instance.DoRespawn(restart, delay);
        }
    }

    public static void CancelRespawn()
    {
        if (GetInstance() != null)
        {
            instance.DoCancelRespawn();
        }
    }

    public static void ContinueRespawn()
    {
        if (GetInstance() != null)
        {
            instance.DoContinueRespawn();
        }
    }

    public static void Pause()
    {
        if (GetInstance() != null)
        {
            instance.DoPause();
        }
    }

    public static void Unpause(bool restorePreviousState = true)
    {
        if (GetInstance() != null)
        {
            instance.DoUnpause(restorePreviousState);
        }
    }

    /// <summary>
    /// These properties use instance directly instead of GetInstance, so an earlier GetInstance
    /// call must already have found the component, and Start must have filled ball.
    /// </summary>
    public static bool touchActive
    {
        get
        {
            return instance.ball.processTouch;
        }
        set
        {
            instance.ball.processTouch = value;
        }
    }
    public static bool dying
    {
        get
        {
            return instance.ball.dying;
        }
        set
        {
            instance.ball.dying = value;
        }
    }
    public static bool ballActive
    {
        get
        {
            return instance.ball.isActive;
        }
    }

    public static bool ballAirborne
    {
        get
        {
            return instance.ball.isAirborne;
        }
    }


    public static void StopBall()
    {
        if (GetInstance() != null)
        {
            instance.ball.StopMovement();
        }
    }

    void Awake()
    {
        // vSync is turned off because Unity ignores targetFrameRate while vSync is on.
        Application.targetFrameRate = 200;
        QualitySettings.vSyncCount = 0;
    }

    // Use this for initialization
    void Start()
    {
        ball = BallBehaviour.GetInstance();
        ballGiro = BallGiro.GetInstance();
        orbitCamera = OrbitCamera.GetInstance();

        // A dying ball triggers a new respawn, and the ball's first move marks the start of play.
        // OnDestroy removes both handlers so the static events hold no destroyed component.
        BallBehaviour.BallWillDieEvent += OnBallWillDie;
        BallBehaviour.BallFirstMoveEvent += OnGameStart;

        // After 0.2 seconds, StartGameForDebug prepares whatever level object is already in the
        // scene and spawns the ball, without going through LoadLevel.
        Invoke("StartGameForDebug", 0.2f);
    }

    void StartGameForDebug()
    {
        Debug.Log("Starting game for debug ... ");
        DoStartLevel();
        DoRespawn();
    }

    void OnDestroy()
    {
        BallBehaviour.BallWillDieEvent -= OnBallWillDie;
        BallBehaviour.BallFirstMoveEvent -= OnGameStart;
    }

    void LateUpdate()
    {
        // A delayed request fires on the 301st LateUpdate after it was made. It also clears any
        // immediate request, so one unload serves both.
        if (unloadResourcesLater)
        {
            unloadResourcesFrameCounter++;
            if (unloadResourcesFrameCounter > 300)
            {

                StartCoroutine(UnloadResourcesCo());
                unloadResourcesLater = false;
                unloadResources = false;
            }
        }
        if (unloadResources)
        {
            StartCoroutine(UnloadResourcesCo());
            unloadResources = false;
        }
    }

    public static void UnloadResources()
    {
        unloadResources = true;
    }
    public static void UnloadResourcesLater()
    {
        // A second delayed request made while one is pending leaves the counter alone, so it
        // cannot push the unload further back.
        if (!unloadResourcesLater)
        {
            unloadResourcesLater = true;
            unloadResourcesFrameCounter = 0;
        }
    }
    IEnumerator UnloadResourcesCo()
    {
        // Waiting for the end of the frame lets objects destroyed this frame go first, so their
        // assets count as unused.
        yield return new WaitForEndOfFrame();
        Resources.UnloadUnusedAssets();
    }


    void DoResetLevel()
    {
        SetSpawnPointToLevelStart();
    }

    void DoUnloadLevel()
    {
        // With no level loaded, nothing is reset, so the game state and the current level fields
        // keep their values.
        if (levelCurrent == null)
        {
            return;
        }

        ball.StopMovement();
        ball.SetToNeutralPosition();
        ballGiro.Hide();

        orbitCamera.Enable(false);

        Destroy(levelCurrent);
        SetGameState(GameState.NoGame);
        currentLevelNumber = -1;
        currentLevelName = string.Empty;
        currentGameMode = GameMode.Unknown;

        levelCurrent = null;
        gameStarted = false;
        gameFinished = false;
    }

    void DoLoadLevel(string prefabPath, int levelNumber = 0)
    {
        // The flag and the LevelLoading state are set before the coroutine begins, so callers see
        // a load in progress from this frame on.
        levelLoading = true;
        SetGameState(GameState.LevelLoading);

        StartCoroutine(LoadLevelCO(prefabPath, levelNumber));
    }

    void DoStartLevel()
    {
        if (levelCurrent == null)
        {
            Debug.Log("Game -> DoStartLevel : levelCurrent = null, looking for current level ...");

            // Reached while levelCurrent is still null, for example on the startup call or after a
            // prefab failed to load. It takes the scene object named LEVEL and that object's start
            // and finish children.
            levelCurrent = GameObject.Find("LEVEL");
            levelCurrentStart = GetStartObject(levelCurrent);
            levelCurrentFinish = GetFinishObject(levelCurrent);
        }

        if (levelCurrent == null)
        {
            return;
        }

        SetGameState(GameState.LevelReady);
    }


    void CreateCheckpointsList()
    {
    }

    IEnumerator LoadLevelCO(string prefabPath, int levelNumber = 0)
    {
        yield return null;
        // The current level is removed before the new one is requested. A failed load therefore
        // leaves no level, and the state stays NoGame unless a scene object named LEVEL exists.
        DoUnloadLevel();

        ResourceRequest request = Resources.LoadAsync(prefabPath);
        yield return request;

        if (request.asset != null)
        {
            currentLevelNumber = levelNumber;
            currentLevelName = request.asset.name;

            levelCurrent = GameObject.Instantiate(request.asset as GameObject);
            levelCurrent.name = "LEVEL " + currentLevelName;

            levelCurrentStart = GetStartObject(levelCurrent);
            levelCurrentFinish = GetFinishObject(levelCurrent);

            if (levelCurrentStart != null && levelCurrentFinish != null)
            {
                // Moves the level root by half the vector from finish to start: a start at
                // (10,0,0) and a finish at (2,0,0) put the root at (4,0,0). Both positions are
                // read after instantiation, so they already include the root's prefab position.
                levelCurrent.transform.position = (levelCurrentStart.transform.position - levelCurrentFinish.transform.position) / 2.0f;
            }

            // Runs after the move so the spawn point uses the start object's final world position.
            SetSpawnPointToLevelStart();
        }
        else
        {
            Debug.Log("ERROR : level " + levelNumber + " prefab not found at path: " + prefabPath);
        }

        yield return null;
        DoStartLevel();
        orbitCamera.Enable(true);
        levelLoading = false;
    }

    void DoRespawn(bool restart = false, float delay = 0.0f)
    {
        // Entering WillSpawn first also moves the state that held before the request into
        // gameStatePrevious, which DoRespawnInstant reads to pick the spawning state.
        SetGameState(GameState.WillSpawn);

        if (delay == 0.0f)
        {
            DoRespawnInstant(restart);
        }
        else
        {
            StartCoroutine(DoRespawnDelayed(restart, delay));
        }
    }

    /// <summary>
    /// WaitForSeconds follows Time.timeScale, so the wait does not advance while the game is
    /// paused. If the state has left WillSpawn in the meantime, the respawn is dropped.
    /// </summary>
    IEnumerator DoRespawnDelayed(bool restart = false, float delay = 0.0f)
    {
        yield return new WaitForSeconds(delay);

        if (gameState == GameState.WillSpawn)
        {
            DoRespawnInstant(restart);
        }
    }

    void DoRespawnInstant(bool restart = false)
    {
        bool doRestart = restart;

        if (!doRestart)
        {
            // always respawn from start if there are no checkpoints
            if (SpawnPointOld.isLevelStart)
            {
                doRestart = true;
            }
        }

        if (doRestart)
        {
            gameStarted = false;
            gameFinished = false;
        }


        if (doRestart)
        {
            SetSpawnPointToLevelStart();
            DoResetLevel();
        }

        // Coming from LevelReady or NoGame means a first spawn. For example, the startup call goes
        // LevelReady, WillSpawn, SpawningForStart, and then ReadyToStart in DoContinueRespawn.
        if (gameStatePrevious == GameState.LevelReady || gameStatePrevious == GameState.NoGame)
        {
            SetGameState(GameState.SpawningForStart);
        }
        else if (doRestart)
        {
            SetGameState(GameState.SpawningForRestart);
        }
        else
        {
            SetGameState(GameState.SpawningForReset);
        }



        orbitCamera.CustomBehaviourWatchSpawnPoint();

        ballGiro.Hide();
        // Listeners of this event can call CancelRespawn, which sets CanceledSpawn and pauses the
        // game; the respawn then halts here until ContinueRespawn is called.
        FireWillRespawnEvent();

        if (gameState != GameState.CanceledSpawn)
        {
            DoContinueRespawn();
        }
    }

    void DoCancelRespawn()
    {
        DoPause(GameState.CanceledSpawn);
    }

    void DoContinueRespawn()
    {
        // Unpausing restores the state that DoPause replaced, the Spawning state, so the branch
        // below can still tell a start or restart from a reset.
        if (gameState == GameState.CanceledSpawn)
        {
            DoUnpause(true);
        }

        // The ball's Reset receives the duration that Appear returns.
        float appearDuration = ballGiro.Appear();

        ball.Reset(appearDuration);
        orbitCamera.CustomBehaviourEndAll(1);

        if (gameState == GameState.SpawningForStart || gameState == GameState.SpawningForRestart)
        {
            SetGameState(GameState.ReadyToStart);
        }
        else
        {
            SetGameState(GameState.ReadyToContinue);
        }
    }

    void DoPause(GameState pauseState = GameState.Paused)
    {
        Time.timeScale = 0.0f;
        // Scaling the physics step by timeScale gives 0 while paused and 0.02 seconds, 50 steps a
        // second, at normal speed.
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        SetGameState(pauseState);
    }

    void DoUnpause(bool restorePreviousState = true)
    {
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;

        // Restores the state that held just before the last SetGameState call. This is the
        // pre-pause state only when the state did not change during the pause.
        if (restorePreviousState)
        {
            SetGameState(gameStatePrevious);
        }
    }





    void OnBallWillDie()
    {
        FireWillDieEvent();
        DoRespawn();
    }

    void OnGameStart()
    {
        // GameStartEvent fires on the first move after a load or a restart; later moves after a
        // checkpoint respawn only set Playing.
        if (!gameStarted)
        {
            gameStarted = true;
            FireGameStartEvent();
        }

        SetGameState(GameState.Playing);
    }

    void OnGameFinish(GameObject levelEnd)
    {
        // The will-finish event fires once until a restart or unload clears gameFinished, while
        // Finished is set on every call.
        if (!gameFinished)
        {
            gameFinished = true;
            FireGameWillFinishEvent();
        }

        SetGameState(GameState.Finished);
    }


    GameObject GetStartObject(GameObject level)
    {
        if (level == null)
        {
            return null;
        }

        // Transform.Find without a slash looks only at direct children; a Level Start child is
        // preferred over Level Start Old.
        Transform t = level.transform.Find("Level Start");

        if (t == null)
        {
            t = level.transform.Find("Level Start Old");
        }

        if (t != null)
        {
            return t.gameObject;
        }

        return null;
    }

    GameObject GetFinishObject(GameObject level)
    {
        if (level == null)
        {
            return null;
        }

        Transform t = level.transform.Find("Level Finish");

        if (t != null)
        {
            return t.gameObject;
        }

        return null;
    }

    void SetSpawnPointToLevelStart()
    {
        // With no start object, the spawn falls back to the world origin with no rotation.
        if (levelCurrentStart == null)
        {
            SpawnPointOld.SetPosition(Vector3.zero, true);
            SpawnPointOld.SetRotation(Quaternion.identity);
        }
        else
        {
            // TransformPoint applies the start's rotation and scale, so the spawn sits 0.5415
            // local units along the start's up axis. For a Level Start Old object, the next call
            // overwrites this with 0.75.
            SpawnPointOld.SetPosition(levelCurrentStart.transform.TransformPoint(Vector3.up * 0.5415f), true);

            if (levelCurrentStart.name == "Level Start Old")
            {
                SpawnPointOld.SetPosition(levelCurrentStart.transform.TransformPoint(Vector3.up * 0.75f), true);
            }

            SpawnPointOld.SetRotation(levelCurrentStart.transform.rotation);
        }
    }
}
