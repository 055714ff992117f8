/*
 * While active, sets the collider's physic material bounciness to the configured value, and
 * restores the saved value when it deactivates.
 */
using UnityEngine;

namespace Fenlano {
    public class BouncePowerup : PowerupBehaviour
    {
        public float bounciness = 1f;
        private float oldBounceValue;
        private PhysicMaterial physicsMaterial;

        protected override void OnActivate()
        {
            // change bounciness as long it's active
            physicsMaterial = GetComponent<Collider>().material;
            // The old value is saved before it is overwritten, so OnDeactivate can put it back.
            oldBounceValue = physicsMaterial.bounciness;
            physicsMaterial.bounciness = bounciness;
        }

        protected override void OnDeactivate()
        {
            // reset material
            physicsMaterial.bounciness = oldBounceValue;
        }
    }


}
