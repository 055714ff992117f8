/*
 *  FenlanoTarget
 *  
 *      Target object to sync velocity data.
 *      
 */
using UnityEngine;

namespace Fenlano
{
	public class FenlanoTarget : MonoBehaviour
	{
		public enum StatesAir
		{
			GROUND,
			AIR_ASCENDING,
			AIR_DESCENDING
		}

		public Vector3 position;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 relativeVelocity;
		public float relativeVelocityMagnitude;
		/// <summary>
		/// Written by PhysicalSphere as the direction of motion times headingDirection (±1), so it
		/// can point against the velocity while reversing.
		/// </summary>
		public Vector3 heading;
		public int headingDirection;
		/// <summary>
		/// Normal of the ground contact that faces most nearly up, or Vector3.up when the sphere
		/// touches nothing.
		/// </summary>
		public Vector3 groundNormal;
		public float velocityMagnitude;
		public float velocityHorizontalSqrMagnitude;
		public float sqrDistanceFromPlayer;
		/// <summary>
		/// GROUND while the ground check passes. AIR_ASCENDING once airborne for more than five
		/// fixed steps, and AIR_DESCENDING when the height first drops.
		/// </summary>
		public StatesAir stateAir;
		public bool isJumping;
		public bool isOnMovingObject;
		public bool isOnSlippery;
	}
}
