/*
 * Editor-created asset holding the game's audio setup. It contains mixer groups for routing sound
 * categories, a curve for menu volume controls, and a set of sound effects and background loops.
 * Each clip is paired with its own volume field, limited to 0 to 1 in the Inspector and defaulting
 * to 1. The asset only stores these references and values, and contains no logic of its own.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Fenlano
{
    [CreateAssetMenu(fileName = "SoundConfigurationHolder_", menuName = "Gyrosphere/Sound Configuration Holder", order = 2)]

    public class SoundConfigurationHolder : ScriptableObject
    {           

        /// <summary>
        /// References to groups inside an AudioMixer. This asset holds them but routes nothing
        /// itself.
        /// </summary>
        [Header("Mixer Groups")]
        public AudioMixerGroup musicGroup;
        public AudioMixerGroup menuGroup;
        public AudioMixerGroup ballGroup;
        public AudioMixerGroup actorsGroup;
        public AudioMixerGroup pickupsGroup;
        public AudioMixerGroup revGroup;
        public AudioMixerGroup engineGroup;

        /// <summary>
        /// An AnimationCurve returns a value for an input when evaluated. Nothing here fixes the
        /// ranges of input or output.
        /// </summary>
        [Header("Volume Controls Curve")]
        public AnimationCurve VolumeMenuCurve;


        [Header("Race Sounds")]
        public AudioClip StartCountNo;
        /// <summary>
        /// Range only restricts editing in the Inspector, so values set from code are not clamped
        /// to 0 to 1.
        /// </summary>
        [Range(0,1)]
        public float StartCountNoVolume = 1f;

        public AudioClip StartCountGo;
        [Range(0, 1)]
        public float StartCountGoVolume = 1f;

        public AudioClip Checkpoint;
        [Range(0, 1)]
        public float CheckpointVolume = 1f;


        public AudioClip Spawnpoint;
        [Range(0, 1)]
        public float SpawnpointVolume = 1f;

        public AudioClip ReSpawn;
        [Range(0, 1)]
        public float ReSpawnVolume = 1f;


        public AudioClip Finish;
        [Range(0, 1)]
        public float FinishVolume = 1f;


        /// <summary>
        /// Field names do not always mirror the clip name: the Key clip pairs with PickupKeyVolume.
        /// </summary>
        [Header("Pickups")]
        public AudioClip Key;
        [Range(0, 1)]
        public float PickupKeyVolume = 1f;


        public AudioClip PickupEnergy;
        [Range(0, 1)]
        public float PickupEnergyVolume = 1f;


        public AudioClip PickupCoin;
        [Range(0, 1)]
        public float PickupCoinVolume = 1f;



        [Header("UI")]
        public AudioClip Click;
        [Range(0, 1)]
        public float ClickVolume = 1f;


        public AudioClip WindowOpen;
        [Range(0, 1)]
        public float WindowOpenVolume = 1f;


        public AudioClip WindowClose;
        [Range(0, 1)]
        public float WindowCloseVolume = 1f;


        public AudioClip ButtonHighlight;
        [Range(0, 1)]
        public float ButtonHighlightVolume = 1f;


        public AudioClip StarReward;
        [Range(0, 1)]
        public float StarRewardVolume = 1f;


        public AudioClip TicketReward;
        [Range(0, 1)]
        public float TicketRewardVolume = 1f;


        public AudioClip CoinReward;
        [Range(0, 1)]
        public float CoinRewardVolume = 1f;

        public AudioClip XpReward;
        [Range(0, 1)]
        public float XpRewardVolume = 1f;




        /// <summary>
        /// Background loop clips, each with its own volume.
        /// </summary>
        [Header("Menu background sounds")]
        public AudioClip GarageSoundLoop;
        [Range(0, 1)]
        public float GarageSoundLoopVolume = 1f;

        public AudioClip MapSoundLoop;
        [Range(0, 1)]
        public float MapSoundLoopVolume = 1f;

        public AudioClip PVPSoundLoop;
        [Range(0, 1)]
        public float PVPSoundLoopVolume = 1f;

        public AudioClip MenuLoopSound;
        [Range(0, 1)]
        public float MenuLoopSoundVolume = 1f;



    }
}
