/*
 * Declares the gameplay controller, which is also ILoadable and so raises OnLoaded. Callers
 * configure the input type, spawn point, speeds and handling, the visual sphere and the camera,
 * and then drive pause, respawn and finish. Progress comes back through events for sphere start,
 * death and respawn, for checkpoints, spawnpoints, keys and collectables, and for finish and
 * collisions. Most of these events take their signatures from IGameplayDelegates.
 */
using System;

namespace Fenlano
{
    public interface IGameplay : ILoadable
    {
        void SetInputType(int type);
        void Init();
        void FinishGame();
        void Respawn();
        void SetSpawnPoint(OrientedPoint spawnPoint);

        void Pause(bool state);
        void SetMaxTopSpeed(float value);
        void SetTopSpeed(float value);
        void SetHandling(float value);

        void SetVisualSphereView(VisualSphereView sphereView, int tireLevel,
            int bodyLevel, int coreLevel);
        /// <summary>
        /// fenlanoTarget defaults to null, so callers may leave it out.
        /// </summary>
        void EnableCamera(bool active, FenlanoTarget fenlanoTarget = null);
        void ActivateCamera(bool state);
        void SetCameraMode(CameraOperator.Mode mode);
        void Activate();
        void Deactivate();
        void SetInteractable(bool state);

        void SetStandaloneMode(bool value);
        float GetSphereSpeed();

        FenlanoTarget GetFenlanoTarget();
        VisualSphereGameController GetVisualSphereGameController();

        event Action OnSphereStart;
        event Action OnSphereDeath;
        event Action OnSphereRespawned;
        /// <summary>
        /// There are two checkpoint events, one for CheckpointV2 and one for Checkpoint, which
        /// match ILevel's separate V2 and non-V2 checkpoint methods.
        /// </summary>
        event IGameplayDelegates.CheckpointV2Reached OnCheckpointV2Reached;
        event IGameplayDelegates.CheckpointReached OnCheckpointReached;
        event IGameplayDelegates.SpawnpointReached OnSpawnpointReached;
        event IGameplayDelegates.KeyReached OnKeyReached;
        event IGameplayDelegates.CollectableReached OnCollectableReached;
        event Action OnFinishReached;
        event IGameplayDelegates.SphereCollision OnSphereCollision;
    }
}
