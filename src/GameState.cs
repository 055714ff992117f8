/// <summary>
/// Session states of the legacy prototype (Game.gameState); StateGame has its own nested GameState.
/// </summary>
public enum GameState
{
    NoGame,
    LevelLoading,
    LevelReady,
    WillSpawn,
    SpawningForStart,
    SpawningForRestart,
    SpawningForReset,
    CanceledSpawn,
    ReadyToStart,
    ReadyToContinue,
    Paused,
    Playing,
    Finished
}
