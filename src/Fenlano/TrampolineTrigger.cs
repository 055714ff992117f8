/*
 * Passes the sphere entering this trigger on to the target trampoline, as the collider's attached
 * rigidbody, which may be null.
 */
using UnityEngine;

namespace Fenlano {
	public class TrampolineTrigger : CustomMonoBehaviour {

		public Trampoline target;
		
		void OnTriggerEnter(Collider other) {
			if (other.gameObject.layer == Layers.FenlanoSphere) {
				target.OnTrigger(other.attachedRigidbody);
			}
		}
	}
}
