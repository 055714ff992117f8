/*
 * A settings popup that extends the volume screen with a player-name field. SetDetails loads the
 * volumes and the name; Save passes a non-empty name to the listener and blinks the name text to
 * confirm. Before it is shown, the window can be given a screen point, which is converted into its
 * parent's local space as the origin of its scale-from-point transition. Show and Hide both stop
 * any blink and restore white text. OnResetProgressionButton deletes all prefs and reloads the
 * current scene.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Fenlano
{
    public class SettingsWindow : SoundVolumesScreen
    {
        private Action<string> OnNameSet;
        public UIButton saveButton;
        public TMPro.TMP_InputField playerNameInput;
        public TMPro.TextMeshProUGUI playerNameInputText;
        public TMPro.TextMeshProUGUI connectionStatusField;
        public GameObject resetProgressionButton;
        private UISHTScaleWithAlphaFromPoint transition;
        private Canvas parentCanvas;

        private Sequence tweenPlayerNameInputText;

        protected override void Init()
        {
            base.Init();

            saveButton.AddListener(OnSaveButton);
            // Either of these may be missing; if so, SetScreenPointForTransition does nothing.
            transition = gameObject.GetComponent<UISHTScaleWithAlphaFromPoint>();
            parentCanvas = gameObject.GetComponentInParent<Canvas>();
            Destroy(resetProgressionButton);
        }

        public override void Show(bool instant = false)
        {
            // Stops the blink and restores white so a reopened window never shows a mid-blink
            // color.
            StopTweenPlayerNameInputText();
            base.Show(instant);
        }

        public override void Hide(bool instant = false)
        {
            StopTweenPlayerNameInputText();

            base.Hide(instant);
        }

        public void SetScreenPointForTransition(Vector3 screenPoint)
        {
            if (transition != null && parentCanvas != null)
            {
                Vector2 localPoint;
                // Converts the screen point into the local space of the window's parent through
                // the canvas camera; on an overlay canvas that camera is null, which Unity treats
                // as plain screen space.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform.parent as RectTransform, screenPoint, parentCanvas.worldCamera, out localPoint);

                transition.SetStartPosition(localPoint);
            }
        }

        public void SetDetails(string playerName, bool isGameCenterConnected, float soundVolume, float musicVolume)
        {
            SetVolumes(soundVolume, musicVolume);
            playerNameInput.text = playerName;
        }

        public void SetListeners(Action<string> OnNameSet, Action<float> OnSoundVolume, Action<float> OnMusicVolume)
        {
            SetVolumeListeners(OnSoundVolume, OnMusicVolume);
            this.OnNameSet = OnNameSet;
        }

        public override void ResetListeners()
        {
            // The base clears the two volume listeners; this clears the name listener as well.
            base.ResetListeners();

            OnNameSet = null;
        }

        private void OnSaveButton()
        {
            string newName = playerNameInput.text;

            // An empty name is not passed on, but the blink below still plays.
            if (OnNameSet != null && newName != string.Empty)
            {
                OnNameSet(newName);
            }

            StartTweenPlayerNameInputText();
        }

        private void StopTweenPlayerNameInputText()
        {
            if (tweenPlayerNameInputText != null)
            {
                tweenPlayerNameInputText.Kill();
                tweenPlayerNameInputText = null;
            }

            playerNameInputText.color = Color.white;
        }

        /// <summary>
        /// Sequence: black, 0.15 s, white, 0.15 s, black, 0.15 s, white; two blinks in about 0.45
        /// s, ending on white.
        /// </summary>
        private void StartTweenPlayerNameInputText()
        {
            StopTweenPlayerNameInputText();

            float dt = 0.15f;

            tweenPlayerNameInputText = DOTween.Sequence();
            tweenPlayerNameInputText.SetAutoKill();

            tweenPlayerNameInputText.AppendCallback(() =>
            {
                playerNameInputText.color = Color.black;
            });

            tweenPlayerNameInputText.AppendInterval(dt);

            tweenPlayerNameInputText.AppendCallback(() =>
            {
                playerNameInputText.color = Color.white;
            });

            tweenPlayerNameInputText.AppendInterval(dt);

            tweenPlayerNameInputText.AppendCallback(() =>
            {
                playerNameInputText.color = Color.black;
            });

            tweenPlayerNameInputText.AppendInterval(dt);

            tweenPlayerNameInputText.AppendCallback(() =>
            {
                playerNameInputText.color = Color.white;
            });

            tweenPlayerNameInputText.Play();
        }

        public void OnResetProgressionButton()
        {
            Debug.Log("RESET PROGRESSION^^^^^^^^^^^^^^^");

            // Deletes all stored prefs, then reloads the active scene by name so everything
            // restarts from defaults.
            UserPrefs.DeleteAll();

            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
