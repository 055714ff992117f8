/*
 * Editor-created asset holding one music clip to loop and an array of float start points for it.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Fenlano
{
    [CreateAssetMenu(fileName = "EnvironmentsSounds_", menuName = "Gyrosphere/Environment Sounds Holder", order = 2)]
    public class EnvironmentSoundsHolder : ScriptableObject
    {
        [Header("Music")]
        public AudioClip MusicLoop;

        public float[] MusicStartPoints;

    }
}
