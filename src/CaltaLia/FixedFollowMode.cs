/*
 * Applies no smoothing: every call returns the desired value, so the follower jumps there at once.
 */
using UnityEngine;

namespace CaltaLia
{
    public class FixedFollowMode : IFollowMode
    {
        public FixedFollowMode()
        {
        }

        public Vector3 GetIntermediateValue(Vector3 current, Vector3 desired)
        {
            return desired;
        }

    }
}
