/*
 * Base show/hide behaviour that only toggles the GameObject's active state, caching the
 * RectTransform in Awake for subclasses. Start throws if more than one SimpleTransition-derived
 * component sits on the same object.
 */
using System;
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Fenlano
{
    public class SimpleTransition : MonoBehaviour
    {
        protected RectTransform rectTransform;

        protected virtual void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        private void Start()
        {
            // GetComponents also matches subclasses, so any two transition components on one
            // object count.
            var comps = GetComponents<SimpleTransition>();
            if(comps.Length > 1)
            {
                throw new Exception("Two TransitionAnimator components added on the same GameObject");
            }
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

    }
}
