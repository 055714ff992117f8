/*
 * A base screen with sound and music sliders. Each slider runs from minValue to 1, and that range
 * stands for a 0..1 volume. SetVolumes maps stored volumes onto the sliders. Each slider change is
 * clamped, converted back to 0..1 and reported through the listeners. The mute buttons move a
 * slider to minValue, which reports 0.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Fenlano
{
    public class SoundVolumesScreen : UIWindowScreen
    {
        private Action<float> OnSoundVolume;
        private Action<float> OnMusicVolume;

        public UIButton buttonSound;
        public Slider sliderSound;
        public UIButton buttonMusic;
        public Slider sliderMusic;

        /// <summary>
        /// Slider floor; a slider at 0.1 means volume 0.
        /// </summary>
        private float minValue = 0.1f;

        protected override void Init()
        {
            base.Init();

            buttonSound.AddListener(MuteSound);
            buttonMusic.AddListener(MuteMusic);

            sliderSound.onValueChanged.AddListener(OnSliderSoundChanged);
            sliderMusic.onValueChanged.AddListener(OnSliderMusicChanged);

            // Setting the value can fire the change handlers registered just above.
            sliderSound.value = minValue;
            sliderMusic.value = minValue;
        }

        public void MuteMusic()
        {
            sliderMusic.value = minValue;
        }

        public void MuteSound()
        {
            sliderSound.value = minValue;
        }

        public void SetVolumes(float soundVolume, float musicVolume)
        {
            SetVolume(sliderSound, soundVolume);
            SetVolume(sliderMusic, musicVolume);
        }

        public void SetVolumeListeners(Action<float> OnSoundVolume, Action<float> OnMusicVolume)
        {
            this.OnSoundVolume = OnSoundVolume;
            this.OnMusicVolume = OnMusicVolume;
        }

        public virtual void ResetListeners()
        {
            OnSoundVolume = null;
            OnMusicVolume = null;
        }

        public void OnSliderSoundChanged(float value)
        {
            // Writing the value inside its own change handler fires again only if clamping changed
            // it, so the call settles after one repeat.
            sliderSound.value = Mathf.Clamp(value, minValue, 1);

            if (OnSoundVolume != null)
            {
                OnSoundVolume(GetVolume(sliderSound));
            }
        }

        public void OnSliderMusicChanged(float value)
        {
            sliderMusic.value = Mathf.Clamp(value, minValue, 1);

            if (OnMusicVolume != null)
            {
                OnMusicVolume(GetVolume(sliderMusic));
            }
        }

        private float GetVolume(Slider slider)
        {
            // Slider 0.55 gives (0.55 − 0.1) / 0.9 = 0.5.
            return (slider.value - minValue) / (1f - minValue);
        }

        private void SetVolume(Slider slider, float volume)
        {
            // The inverse of GetVolume: volume 0.5 gives 0.1 + 0.5 × 0.9 = 0.55.
            slider.value = minValue + volume * (1f - minValue);
        }
    }
}
