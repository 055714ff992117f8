/*
 * Base class for spawned objects. Init fetches components and starts the body kinematic, while
 * subclasses add spawning and clipping. The object destroys itself when it falls 300 below its
 * spawn point or when a level reset finds it active. Pause events go to Freeze and Unfreeze, which
 * do nothing here.
 */
namespace Fenlano {
	using UnityEngine;
	
	public class SpawnerObject : MonoBehaviour {
		protected const float fallDistance = 300;

		public Vector3 spawnPosition;
		public Vector3 finalPosition;

		private Vector3 freezedVelocity;
		private Vector3 freezedAngularVelocity;

		protected bool dead;

		protected new Rigidbody rigidbody;
		protected new Renderer renderer;

		protected bool clipActive;
		protected Vector4 clipPlane = Vector3.zero;

		private void Awake () {
			Level.OnLevelReset += Level_OnLevelReset;
			Level.OnLevelPause += Level_OnLevelPause;
		}

		private void OnDestroy () {
			Level.OnLevelReset -= Level_OnLevelReset;
			Level.OnLevelPause -= Level_OnLevelPause;
		}

		
		#region Simulation
		
		protected virtual void LateUpdate () {
			if ( !dead ) {
				if ( spawnPosition.y - transform.position.y > fallDistance ) {
					Die();
				}
			}
		}
		
		#endregion

		/// <summary>
		/// The spawner calls this on an inactive clone before Awake has run, so it fetches the
		/// components itself.
		/// </summary>
		public virtual void Init () {
			renderer = GetComponent<Renderer>();
			rigidbody = GetComponent<Rigidbody>();

			rigidbody.drag = 0.25f;
			rigidbody.angularDrag = 0.25f;
			rigidbody.isKinematic = true;
		}

		public virtual void Spawn () { }

		public virtual void SetClipPlane ( Vector4 clipPlane ) {
			this.clipPlane = clipPlane;
		}

		protected virtual void SetClipActive ( bool state ) {
			clipActive = state;
		}

		protected virtual void Freeze () { }

		protected virtual void Unfreeze () { }

		private void Die () {
			dead = true;
			// dead is set first because Destroy takes effect later, and the flag stops LateUpdate
			// from calling Die again.
			Destroy( gameObject );
		}

		#region Event Handling

		private void Level_OnLevelReset () {
			// Inactive objects, such as the spawner's template, survive resets.
			if ( gameObject.activeInHierarchy ) {
				Die();
			}
		}

		private void Level_OnLevelPause ( bool state ) {
			if ( state ) {
				Freeze();
			} else {
				Unfreeze();
			}
		}

		#endregion
	}
}
