/*
 * Holds one lerp factor for each GameCameraProps field except targetPosition; Serializable lets
 * Unity store it.
 */
using System;
using UnityEngine;

namespace Fenlano
{
    [Serializable]
    public struct GameCameraLerpFactors
    {
        public float distance;
        public float angleHorizontal;
        public float angleVertical;
        public float verticalOffset;
    }
}
