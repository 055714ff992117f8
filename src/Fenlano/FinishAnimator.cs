/*
 * Moves the target onto the finish point and then makes it bob there until stopped. Play remembers
 * where the target starts, kills any running tweens and eases the target to the finish point over
 * 0.4 seconds. On completion it starts an endless yoyo that moves the target 0.05 units along the
 * finish point's local up axis and back, each way taking 2 seconds.
 */
using UnityEngine;
using DG.Tweening;

namespace Fenlano
{
    public class FinishAnimator : MonoBehaviour
    {
        public FenlanoTarget fenlanoTarget;
        public OrientedPoint finishPoint;

        bool playing;
        Vector3 initialPosition;
        Tweener tweenMove;
        Tweener tweenLevitate;

        public bool IsPlaying()
        {
            return playing;
        }

        public void Play()
        {
            playing = true;

            initialPosition = fenlanoTarget.position;

            if (tweenMove != null)
            {
                tweenMove.Kill();
                tweenMove = null;
            }
            if (tweenLevitate != null)
            {
                tweenLevitate.Kill();
                tweenLevitate = null;
            }

            // Killing this tween before it completes also keeps the levitation from starting,
            // since that tween is only created in OnComplete.
            tweenMove = DOTween.To(SetTransitionMove, 0.0f, 1.0f, 0.4f)
                .SetEase(Ease.OutCubic)
                .OnComplete(delegate
                {
                    tweenLevitate = DOTween.To(SetTransitionLevitate, 0.0f, 1.0f, 2f)
                        .SetEase(Ease.InOutQuad)
                        .SetLoops(-1, LoopType.Yoyo);
                });
        }

        public void Stop()
        {
            // Stop leaves the target wherever the tweens left it.
            if (playing)
            {
                playing = false;

                if (tweenMove != null)
                {
                    tweenMove.Kill();
                    tweenMove = null;
                }
                if (tweenLevitate != null)
                {
                    tweenLevitate.Kill();
                    tweenLevitate = null;
                }
            }
        }

        void SetTransitionMove(float value)
        {
            fenlanoTarget.position = Vector3.Lerp(initialPosition, finishPoint.position, value);
        }

        void SetTransitionLevitate(float value)
        {
            fenlanoTarget.position = Vector3.Lerp(
                finishPoint.position,
                finishPoint.TransformPoint(Vector3.up * 0.05f),
                value);
        }
    }
}
