/*
 * Declares a loadable level. Callers choose the collectable key, group and environment, call Init,
 * and then use ResetLevel and StartLevel, with Destroy tearing the level down. Level objects are
 * identified by the Collider a caller passes in. That collider is used to look up spawnpoint and
 * checkpoint numbers or poses, to toggle whether they are activated, and to collect keys and
 * collectables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
    public interface ILevel : ILoadable
    {
        event ILevelDelegates.SoundEmitterCreated OnSoundEmitterCreated;

        void SetActiveCollectableKey(int difficulty, int levelID);
        void SetActiveCollectableGroup(CollectableGroups collectableGroup, CollectableTypes collectableType);
        void SetEnvironment(int environmentID);
        void Init();

        void ResetLevel();
        void StartLevel();

        void Pause(bool state);

        void Destroy();

        /// <summary>
        /// These return poses as OrientedPoint, the same type IGameplay.SetSpawnPoint accepts.
        /// </summary>
        OrientedPoint GetStartSpawnPoint();
        OrientedPoint GetFinishPoint();
        OrientedPoint GetSpawnpoint(Collider spawnpointCollider);
        int GetSpawnpointNumber(Collider spawnpointCollider);
        void SetSpawnpointActivated(Collider spawnpointCollider, bool state);
        void SetCheckpointActivated(Collider checkpointCollider, bool state);
        int GetCheckpointNumber(Collider checkpointCollider);
        bool[] GetCheckpointsState();
        bool IsCheckpointV2Spawnpoint(Collider checkpointCollider);
        OrientedPoint GetCheckpointV2Spawnpoint(Collider checkpointCollider);
        int GetCheckpointV2Number(Collider checkpointCollider);
        void SetCheckpointV2Activated(Collider checkpointCollider, bool state);
        Light GetMainLight();

        Dictionary<CollectableTypes, int> GetCollectablesCount();

        /// <summary>
        /// Returns an int for the collected key, while CollectCollectable returns the type of the
        /// collectable.
        /// </summary>
        int CollectKey(Collider keyCollider);
        CollectableTypes CollectCollectable(Collider collectableCollider);
        int GetId();

        bool AllCheckpointsActivated();
        void SetAllCheckpointsActivated();
    }
}
