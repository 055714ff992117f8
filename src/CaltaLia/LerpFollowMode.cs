/*
 * Moves a fixed fraction of the remaining gap on each call. With 0.8, a gap of 10 becomes 2.
 */
using UnityEngine;

namespace CaltaLia
{
    public class LerpFollowMode : IFollowMode
    {
        private float easeFactor;

        public LerpFollowMode(float easeFactor = 0.8f)
        {
            this.easeFactor = easeFactor;
        }


        public Vector3 GetIntermediateValue(Vector3 current, Vector3 desired)
        {
            return Vector3.Lerp(current, desired, easeFactor);
        }
    }
}
