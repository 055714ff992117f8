/*
 * Eases toward the target like a damped spring, taking roughly smoothTime seconds and never
 * exceeding maxSpeed.
 */
using UnityEngine;

namespace CaltaLia
{
    public class SmoothDampFollowMode : IFollowMode
    {
        private float maxSpeed;
        private float smoothTime;
        /// <summary>
        /// Carries speed between calls, so one instance should follow only one value.
        /// </summary>
        private Vector3 velocity = Vector3.zero;

        public SmoothDampFollowMode(float smoothTime = 0.1f, float maxSpeed = 10.0f)
        {
            this.maxSpeed = maxSpeed;
            this.smoothTime = smoothTime;
        }

        public Vector3 GetIntermediateValue(Vector3 current, Vector3 desired)
        {
            return Vector3.SmoothDamp(current, desired, ref velocity, smoothTime, maxSpeed);
        }
    }
}
