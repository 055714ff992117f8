/*
 * Holds, in one asset per emitter type, the clips and volumes that SoundController loads by type
 * name and hands to an emitter.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Fenlano {
    /// <summary>
    /// The default file name matches the load prefix, so the asset name must append the emitter
    /// type's enum name and the asset must sit under a Resources "Prefabs/_Sound" folder.
    /// </summary>
    [CreateAssetMenu(fileName = "SoundEmitterSoundsHolder_", menuName = "Gyrosphere/Sound Emitter Sound Holder", order = 5)]
    public class SoundEmitterSoundsHolder : ScriptableObject {
        [Header("Collision")]
        public AudioClip CollisionClip;
        [Header("Angular Collision")]
        public AudioClip AngularCollisionClip;
        [Header("Rolling")]
        public AudioClip RollingLoopClip;
        [Header("Platform")]
        public AudioClip PlatformLoopClip;

        /// <summary>
        /// Range limits only the inspector slider.
        /// </summary>
        [Range(0f, 1f)]
        public float CollisionVolume = 0.5f;
        [Range(0f, 0.5f)]
        public float CollisionSpeedToVolumeFactor = 0.02f;

        [Range(0f, 1f)]
        public float AngularCollisionVolume = 0.5f;
        [Range(0f, 0.5f)]
        public float AngularCollisionSpeedToVolumeFactor = 0.02f;

        [Range(0f, 1f)]
        public float RollingVolume = 0.5f;

        [Range(0f, 1f)]
        public float PlatformLoopVolume = 0.5f;
    }
}
