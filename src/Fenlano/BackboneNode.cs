/*
 * Holds one sample along a path: its parameter t, its distances from both ends, a position, a
 * rotation and a width. Point and direction conversions rebuild a TRS matrix from position and
 * rotation on every call, so edits to the public fields take effect at once. Static helpers build
 * rotations from a forward direction plus a roll in degrees, and Lerp blends two nodes field by
 * field.
 */
using UnityEngine;

namespace Fenlano
{
    [System.Serializable]
    public class BackboneNode
    {
        public float t;
        public float distanceTo0;
        public float distanceTo1;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public float width;
        /// <summary>
        /// Scratch matrix that localToWorldMatrix overwrites before each use.
        /// </summary>
        private Matrix4x4 _localToWorldMatrix;
        public BackboneNode(BackboneNode node)
            : this(node.t, node.distanceTo0, node.distanceTo1, node.position, node.rotation, node.width)
        {

        }
        public BackboneNode(float t, float distanceTo0, float distanceTo1, Vector3 position, Quaternion rotation, float width)
        {
            this.t = t;
            this.distanceTo0 = distanceTo0;
            this.distanceTo1 = distanceTo1;
            this.position = position;
            this.rotation = rotation;
            this.width = width;
            _localToWorldMatrix = new Matrix4x4();
        }

        public Vector3 forward
        {
            get
            {
                return rotation * Vector3.forward;
            }
        }
        public Vector3 up
        {
            get
            {
                return rotation * Vector3.up;
            }
        }

        /// <summary>
        /// An all-zero quaternion is not a rotation, so it is replaced by identity before SetTRS,
        /// and the replacement is written back into the rotation field.
        /// </summary>
        private Matrix4x4 localToWorldMatrix
        {
            get
            {
                if (Mathf.Approximately(rotation.x, 0)
                    && Mathf.Approximately(rotation.y, 0)
                    && Mathf.Approximately(rotation.z, 0)
                    && Mathf.Approximately(rotation.w, 0))
                    rotation = Quaternion.identity;

                _localToWorldMatrix.SetTRS(position, rotation, Vector3.one);
                return _localToWorldMatrix;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return localToWorldMatrix.MultiplyPoint3x4(position);
        }
        /// <summary>
        /// Both inverse conversions rebuild and invert the matrix on every call.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return localToWorldMatrix.inverse.MultiplyPoint3x4(position);
        }
        public Vector3 TransformDirection(Vector3 direction)
        {
            return localToWorldMatrix.MultiplyVector(direction);
        }
        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return localToWorldMatrix.inverse.MultiplyVector(direction);
        }

        /// <summary>
        /// LookRotation followed by a roll of twist degrees about the local forward axis; this
        /// overload uses world up as the up hint.
        /// </summary>
        public static Quaternion CalculateRotation(Vector3 forward, float twist)
        {
            return Quaternion.LookRotation(forward) * Quaternion.Euler(0, 0, twist);
        }
        public static Quaternion CalculateRotation(Vector3 forward, float twist, Vector3 up)
        {
            return Quaternion.LookRotation(forward, up) * Quaternion.Euler(0, 0, twist);
        }

        /// <summary>
        /// A t outside [0, 1] returns a copy of the nearer end node; inside that range every field
        /// is blended linearly, so distanceTo0 values of 2 and 4 at t 0.5 give 3. Quaternion.Lerp
        /// normalizes the blended rotation.
        /// </summary>
        public static BackboneNode Lerp(BackboneNode nodeA, BackboneNode nodeB, float t)
        {
            if (t < 0)
                return new BackboneNode(nodeA);
            if (t > 1)
                return new BackboneNode(nodeB);

            BackboneNode a = new BackboneNode(
                Mathf.Lerp(nodeA.t, nodeB.t, t),
                Mathf.Lerp(nodeA.distanceTo0, nodeB.distanceTo0, t),
                Mathf.Lerp(nodeA.distanceTo1, nodeB.distanceTo1, t),
                Vector3.Lerp(nodeA.position, nodeB.position, t),
                Quaternion.Lerp(nodeA.rotation, nodeB.rotation, t),
                Mathf.Lerp(nodeA.width, nodeB.width, t)
                );

            return a;
        }
    }
}
