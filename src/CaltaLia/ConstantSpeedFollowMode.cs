/*
 * Steps a value toward its target at a steady rate and never overshoots it.
 */
using UnityEngine;

namespace CaltaLia
{
    public class ConstantSpeedFollowMode : IFollowMode
    {
        private float speed;

        public ConstantSpeedFollowMode(float speed = 10.0f)
        {
            this.speed = speed;
        }

        public Vector3 GetIntermediateValue(Vector3 current, Vector3 desired)
        {
            // For example, at speed 10 and 0.02 s per frame, a step is at most 0.2 units.
            float maxDistanceDelta = speed * Time.deltaTime;
            return Vector3.MoveTowards(current, desired, maxDistanceDelta);
        }

    }
}
