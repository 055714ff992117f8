/*
 * Makes a physics object resettable. The first level reset records its pose, and every reset
 * restores that pose with all motion zeroed. Falling more than fallDistance below the recorded
 * pose hides the object, disables its collider and makes it kinematic. Pausing stores and zeroes
 * its velocities, and unpausing restores them.
 */
namespace Fenlano {
	using UnityEngine;

	public class PushObject : MonoBehaviour {
		private const float fallDistance = 500;

		private bool initilized;
		private Vector3 initialPosition;
		private Quaternion initialRotation;

		private Vector3 freezedVelocity;
		private Vector3 freezedAngularVelocity;

		private bool dead;

		private new Rigidbody rigidbody;
		private new MeshRenderer renderer;
		private new Collider collider;

		private void Awake () {
			renderer = GetComponent<MeshRenderer>();
			collider = GetComponent<Collider>();
			rigidbody = GetComponent<Rigidbody>();

			rigidbody.drag = 0.25f;
			rigidbody.angularDrag = 0.25f;

			Level.OnLevelReset += Level_OnLevelReset;
			Level.OnLevelPause += Level_OnLevelPause;
		}

		private void OnDestroy () {
			Level.OnLevelReset -= Level_OnLevelReset;
			Level.OnLevelPause -= Level_OnLevelPause;
		}


		#region Simulation
		
		private void LateUpdate () {
			if ( !dead ) {
				// The fall is measured against the stored pose, so this relies on a reset having
				// run Init first.
				if ( initialPosition.y - transform.position.y > fallDistance ) {
					Die();
				}
			}
		}
		
		#endregion

		private void Init () {
			initialPosition = transform.position;
			initialRotation = transform.rotation;

			initilized = true;
		}

		private void ResetAll () {
			transform.position = initialPosition;
			transform.rotation = initialRotation;

			renderer.enabled = true;
			collider.enabled = true;
			// Undoes both Die and any pause, so a dead or frozen object moves again.
			rigidbody.isKinematic = false;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.detectCollisions = true;

			dead = false;
		}

		private void Die () {
			dead = true;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
			renderer.enabled = false;
			collider.enabled = false;
		}

		private void Freeze () {
			// Saved so that Unfreeze can restore the motion exactly.
			freezedVelocity = rigidbody.velocity;
			freezedAngularVelocity = rigidbody.angularVelocity;

			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
		}

		private void Unfreeze () {
			rigidbody.isKinematic = false;
			rigidbody.velocity = freezedVelocity;
			rigidbody.angularVelocity = freezedAngularVelocity;
		}

		#region Event Handling

		private void Level_OnLevelReset () {
			if ( !initilized ) {
				Init();
			}

			ResetAll();
		}

		private void Level_OnLevelPause ( bool state ) {
			// Dead objects skip this, so unpausing cannot make a hidden object dynamic again.
			if ( !dead ) {
				if ( state )
					Freeze();
				else
					Unfreeze();
			}
		}

		#endregion
	}
}
