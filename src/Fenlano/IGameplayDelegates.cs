/*
 * Groups delegate signatures for gameplay callbacks. One receives a Collision, and each of the
 * other five receives the Collider that was reached.
 */
using UnityEngine;

namespace Fenlano
{
    public class IGameplayDelegates
    {

        public delegate void SphereCollision(Collision collisionInfo);
        public delegate void CollectableReached(Collider collectableCollider);
        public delegate void CheckpointReached(Collider checkpointCollider);
        public delegate void CheckpointV2Reached(Collider checkpointCollider);
        public delegate void KeyReached(Collider keyCollider);
        public delegate void SpawnpointReached(Collider spawnpointCollider);
    }
}
