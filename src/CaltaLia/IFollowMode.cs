/*
 * Declares one step that computes an intermediate Vector3 from the current and desired values.
 */
using UnityEngine;

namespace CaltaLia
{
    public interface IFollowMode
    {
        Vector3 GetIntermediateValue(Vector3 current, Vector3 desired);
    }
}
