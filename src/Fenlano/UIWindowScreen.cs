/*
 * Full-screen window type. Init marks it as a registered Screen window and gives its transition
 * linear 0.15 s show and hide tweens. Its own layout step is empty, so Refresh only runs the base
 * refresh.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using CaltaLia;

namespace Fenlano
{
    public class UIWindowScreen : UIWindow
    {
        public RectTransform content;

        protected override void Init()
        {
            base.Init();

            type = WindowType.Screen;
            registeredWindow = true;

            if (shTransition != null)
            {
                shTransition.showDuration = 0.15f;
                shTransition.showEase = Ease.Linear;

                shTransition.hideDuration = 0.15f;
                shTransition.hideEase = Ease.Linear;
            }
        }

        public override void Refresh()
        {
            RefreshLayout();

            base.Refresh();
        }

        private void RefreshLayout()
        {
        }

    }
}
