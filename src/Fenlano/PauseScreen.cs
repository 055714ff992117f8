/*
 * Pause screen built on the sound-volume screen. It shows the level name and volumes and offers
 * Resume plus two buttons whose actions the caller supplies. Any hide through this class's Hide
 * raises OnResume, while the primary and secondary buttons call base.Hide so their callbacks run
 * without OnResume.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
    public class PauseScreen : SoundVolumesScreen
    {
        private Action OnResume;
        private Action OnPrimaryButton;
        private Action OnSecondaryButton;

        public TextMeshProUGUI title;
        public UIButton buttonResume;
        public UIButton buttonPrimary;
        public UIButton buttonSecondary;

        protected override void Init()
        {
            base.Init();

            buttonResume.AddListener(ResumeButton);
            buttonPrimary.AddListener(PrimaryButton);
            buttonSecondary.AddListener(SecondaryButton);
        }

        public void ResumeButton()
        {
            Hide();
        }

        public void PrimaryButton()
        {
            // base.Hide skips this class's override, so OnResume is not raised for this button or
            // the secondary one.
            base.Hide();
            if (OnPrimaryButton != null)
            {
                OnPrimaryButton();
            }
        }

        public void SecondaryButton()
        {
            base.Hide();
            if (OnSecondaryButton != null)
            {
                OnSecondaryButton();
            }
        }

        public virtual void SetDetails(GameObjective gameObjective, LevelDefinition levelDefinition, float soundVolume, float musicVolume, bool runInProgress)
        {
            SetVolumes(soundVolume, musicVolume);
            title.text = levelDefinition.levelName;
        }

        public void SetListeners(Action OnResume, Action OnPrimaryButton, Action OnSecondaryButton,
            Action<float> OnSoundVolume, Action<float> OnMusicVolume)
        {
            SetVolumeListeners(OnSoundVolume, OnMusicVolume);
            this.OnResume = OnResume;
            this.OnPrimaryButton = OnPrimaryButton;
            this.OnSecondaryButton = OnSecondaryButton;
        }

        public override void ResetListeners()
        {
            base.ResetListeners();
            OnResume = null;
            OnPrimaryButton = null;
            OnSecondaryButton = null;
        }

        /// <summary>
        /// Raises OnResume after every hide through this override, whatever caused it; the Resume
        /// button reaches it through ResumeButton.
        /// </summary>
        public override void Hide(bool instant = false)
        {
            base.Hide(instant);
            if (OnResume != null)
            {
                OnResume();
            }
        }
    }
}
