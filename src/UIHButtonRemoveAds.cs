/*
 * Init builds a DOTween sequence once that pulses buttonRect's scale twice. After the optional
 * delay it holds the initial scale for 0.2 s, snaps to scaleTo and eases back over a third of a
 * second, then repeats the snap and ease. Each snap raises the button-highlight event, and on
 * completion the sequence calls Stop, which clears isPlaying and restores the scale.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Highlight animation that pulses the scale of a button
/// </summary>
public class UIHButtonRemoveAds : UIHighlightAnimation 
{
    // ---------------------------------------------------
    // properties

    public RectTransform buttonRect;

    [Space(10)]
    public float delay = 0f;
	public Vector3 scaleTo = Vector3.one;

    Vector3 initialScale = Vector3.one;

    // ----------------------------------------------
    // functions

    protected override void Init()
    {
        initialScale = buttonRect.localScale;

        animationSequence = DOTween.Sequence();

        animationSequence.SetDelay(delay);

        animationSequence.AppendCallback(() => {
            SetTransitionValue(0f);
        });
        animationSequence.AppendInterval(0.2f);
        animationSequence.AppendCallback(() => {
            SetTransitionValue(1f);
            Fenlano.UIPublicEvents.FireUIButtonHighlight();
        });
        animationSequence.Append(DOTween.To(SetTransitionValue, 1f, 0f, 0.3333f).SetEase(Ease.OutCubic));
        animationSequence.AppendCallback(() => {
            SetTransitionValue(1f);
            Fenlano.UIPublicEvents.FireUIButtonHighlight();
        });
        animationSequence.Append(DOTween.To(SetTransitionValue, 1f, 0f, 0.3333f).SetEase(Ease.OutCubic));
        animationSequence.OnComplete(()=> {
            Stop();
        });

        // Rewinding leaves the sequence paused at its start, so it waits for Play.
        animationSequence.Rewind(true);
    }

    protected override void Reset()
    {
        buttonRect.localScale = initialScale;
    }

    void SetTransitionValue(float value)
    {	
        // A value of 0 is the initial scale and 1 is scaleTo; 0.5 between scales 1 and 1.2 gives
        // 1.1.
        buttonRect.localScale = Vector3.Lerp(initialScale, scaleTo, value);
    }
}
