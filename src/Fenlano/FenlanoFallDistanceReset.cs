/*
 * Watches the sphere's air state and tells Gameplay when the sphere has dropped further than an
 * allowance below the height where it left the ground. After each notice it re-arms itself. The
 * allowance grows with horizontal speed at take-off, so a faster launch can fall further before
 * the call fires.
 */
using UnityEngine;

namespace Fenlano
{
    public class FenlanoFallDistanceReset : MonoBehaviour
    {
        public float allowedFallDistance = 17;

        // Fall distance allowance depends also on horizontal speed
        public float maxAllowedFallDistanceAdjust = 8;
        public float speedForMaxAllowedFallDistanceAdjust = 20;

        public FenlanoTarget fenlanoTarget;
        float startFallY = 0;
        float fallDistanceAdjust = 0;

        bool startFallYSet = false;

        void Update()
        {
            if (fenlanoTarget.stateAir != FenlanoTarget.StatesAir.GROUND)
            {
                if (!startFallYSet)
                {
                    startFallYSet = true;

                    // The start height comes from fenlanoTarget, while the check below measures this
                    // object's transform, so both should follow the same sphere.
                    startFallY = fenlanoTarget.position.y;

                    float xzSpeed = Mathf.Sqrt(fenlanoTarget.velocity.x * fenlanoTarget.velocity.x + fenlanoTarget.velocity.z * fenlanoTarget.velocity.z);
                    // Lerp clamps its ratio. With the defaults, an xz speed of 10 gives 10/20 =
                    // 0.5 and adds 4 units, while a speed of 20 or more adds the full 8.
                    fallDistanceAdjust = Mathf.Lerp(0, maxAllowedFallDistanceAdjust, xzSpeed / speedForMaxAllowedFallDistanceAdjust);
                }
                else
                {
                    if (startFallY - this.transform.position.y > allowedFallDistance + fallDistanceAdjust)
                    {
                        // Clearing the flag makes the next airborne frame re-sample the start
                        // height, so a long fall can trigger the call again after each further
                        // allowed drop.
                        startFallYSet = false;
                        Singleton<Gameplay>.Instance.SphereIsFallingForQuiteSomeTime();
                    }
                }
            }
            else
            {
                startFallYSet = false;
            }
        }
    }

}
