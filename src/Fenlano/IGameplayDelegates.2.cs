/*
 * Groups delegate types inside an interface, so callers name them as
 * IGameplayDelegates.CheckpointReached and so on. SpawnpointReached carries the spawnpoint's order
 * number.
 */
using UnityEngine.Events;

namespace Fenlano
{
    public interface IGameplayDelegates
    {
        /// <summary>
        /// Light is fully qualified because this file imports only UnityEngine.Events.
        /// </summary>
        delegate void LightUpdatedEvent(UnityEngine.Light light);
        delegate void CheckpointV2Reached(CheckpointV2 checkpoint);
        delegate void CheckpointReached(Checkpoint checkpoint);
        delegate void SpawnpointReached(int orderNumber);
        delegate void KeyReached();
        delegate void CollectableReached();
        delegate void SphereCollision(UnityEvent onCollision);
    }
}
