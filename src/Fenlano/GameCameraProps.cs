/*
 * Describes a camera setup as a target position plus a distance, two angles and a vertical offset;
 * Unity can serialize it.
 */
using System;
using UnityEngine;

namespace Fenlano
{
    [Serializable]
    public struct GameCameraProps
    {
        public Vector3 targetPosition;
        public float distance;
        public float angleHorizontal;
        public float angleVertical;
        public float verticalOffset;
    }
}
