/*
 * Transition with show and hide delay settings whose Show and Hide overrides do nothing, leaving
 * the object's active state untouched.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Fenlano
{
    public class TransitionAnimator : SimpleTransition
    {
        public float showDelay = 0f;
        public float hideDelay = 0f;


        public override void Show()
        {
        }

        public override void Hide()
        {
        }

    }
}
