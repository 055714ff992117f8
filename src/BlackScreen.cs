/*
 * Fades a full-screen Image to opaque black or back to clear. It uses a DOTween color tween, or an
 * instant change when the duration is 0. FadeIn and SetFaded make the image block raycasts, while
 * FadeOut stops blocking at once, before its fade has finished. Only one tween runs at a time,
 * because each new fade kills the previous one first. Completion callbacks run from a coroutine
 * two frames after the fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class BlackScreen : MonoBehaviour
{
    private Image blackScreen;
    private Tweener tweenFadeBlackScreen = null;

    private void Awake()
    {
        blackScreen = GetComponent<Image>();
    }

    public void SetFaded()
    {
        blackScreen.raycastTarget = true;
        // Duration 0 takes the immediate branch, so the image is opaque and enabled within this
        // call, and no callback is passed.
        FadeBlackScreen(1, 0);
    }

    public void FadeIn(float fadeTime, System.Action onComplete)
    {
        blackScreen.raycastTarget = true;
        FadeBlackScreen(1, fadeTime, onComplete);
    }

    public void FadeOut(float fadeTime, System.Action onComplete)
    {
        blackScreen.raycastTarget = false;
        FadeBlackScreen(0, fadeTime, onComplete);
    }

    private void FadeBlackScreen(float alpha, float duration, System.Action onComplete = null)
    {
        // Killing the old tween drops its OnComplete, so the interrupted fade's callback never
        // runs and its image-disable step is skipped.
        StopFadeBlackScreen();

        if (duration == 0)
        {
            Color c = blackScreen.color;
            c.a = alpha;
            blackScreen.color = c;
            // A fully transparent image is disabled, so FadeOut ends with enabled false; any
            // nonzero alpha keeps it on.
            blackScreen.enabled = alpha != 0;
            InvokeOnComplete(onComplete);
        }
        else
        {
            // The image stays enabled for the whole tween so that a fade-out remains visible until
            // alpha reaches 0.
            blackScreen.enabled = true;

            Color c = blackScreen.color;
            c.a = alpha;

            tweenFadeBlackScreen = blackScreen.DOColor(c, duration).SetRelative(false).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    blackScreen.enabled = alpha != 0;

                    InvokeOnComplete(onComplete);
                });
        }
    }

    private void StopFadeBlackScreen()
    {
        if (tweenFadeBlackScreen != null)
        {
            tweenFadeBlackScreen.Kill();
            tweenFadeBlackScreen = null;
        }
    }

    private void InvokeOnComplete(System.Action onComplete)
    {
        if (onComplete != null)
        {
            StartCoroutine(InvokeDelayedOnCompleteCo(2, onComplete));
        }
    }

    IEnumerator InvokeDelayedOnCompleteCo(int delayedFrames, System.Action onComplete)
    {
        for (int i = 0; i < delayedFrames; i++)
        {
            yield return null;
        }
        onComplete.Invoke();
    }
}
