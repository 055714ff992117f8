/*
 * Help window with an OK button and callback. After each Show it keeps interaction off until the
 * show transition plus an extra delay have passed. A DOTween delayed call does the waiting: its
 * update callback keeps disabling and its completion enables. Hide kills that tween and re-enables
 * at once.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;

namespace Fenlano
{
    public class HelpWindow : UIWindowScreen
    {
        [Space(10)]
        public UI ui;
        public UIButton buttonOk;
        public float afterShowEnableUIDelay;

        private DG.Tweening.Tween enableUITween;

        protected System.Action OnOk;

        protected virtual void OnOkButton()
        {
            Hide();
            if (OnOk != null)
            {
                OnOk();
            }
        }

        protected override void Init()
        {
            base.Init();

            closeWithClickOutside = false;
            buttonOk.AddListener(OnOkButton);
        }

        public void SetListeners(System.Action OnOk)
        {
            this.OnOk = OnOk;
        }

        public override void Show(bool instant = false)
        {
            base.Show(instant);
            // Kills any earlier tween so a repeated Show restarts the wait instead of running two.
            StopEnableUITween();
            float enableDelay = afterShowEnableUIDelay;
            if (shTransition != null)
            {
                enableDelay += shTransition.showDelay + shTransition.showDuration;
            }
            // Delay is the extra delay plus the transition's show delay and duration, e.g. 0.2 +
            // 0.1 + 0.3 = 0.6 s; on every tween update false goes to ui.SetInteractable, and on
            // completion true.
            enableUITween = DOVirtual.DelayedCall(enableDelay, EnableUI).OnUpdate(DisableUI);
        }

        public override void Hide(bool instant = false)
        {
            base.Hide(instant);
            StopEnableUITween();
            // Without this, hiding during the wait would leave interaction off.
            EnableUI();
        }

        void EnableUI()
        {
            ui.SetInteractable(true);
        }

        void DisableUI()
        {
            ui.SetInteractable(false);
        }

        void StopEnableUITween()
        {
            if (enableUITween != null)
            {
                DG.Tweening.TweenExtensions.Kill(enableUITween);
                enableUITween = null;
            }
        }
    }
}
