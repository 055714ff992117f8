/*
 * Moves this object to the target's world position every LateUpdate, after Update has moved the
 * target in that frame.
 */
using UnityEngine;

public class TransformSynchronizer : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        float z = target.position.z;
        Vector3 newPosition = target.position;
        newPosition.z = z;

        transform.position = newPosition;
    }
}
