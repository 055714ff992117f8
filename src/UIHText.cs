/*
 * Repeating highlight that pulses a text's scale. After the optional delay, each cycle holds the
 * initial scale for 0.65 s, snaps to scaleTo, then eases back over 0.5 s with OutCubic. It keeps
 * going until Stop rewinds it and restores the scale captured in Init.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Highlight animation that pulses the scale of a text
/// </summary>
public class UIHText : UIHighlightAnimation 
{
    // ---------------------------------------------------
    // properties	

	public TextMeshProUGUI text;

    [Space(10)]
    public float delay = 0f;
	public Vector3 scaleTo = Vector3.one;

    Vector3 initialScale = Vector3.one;

    // ----------------------------------------------
    // functions

	protected override void Init()
    {
        initialScale = text.rectTransform.localScale;

        animationSequence = DOTween.Sequence();

        animationSequence.SetDelay(delay);

        animationSequence.AppendCallback(() => {
            SetTransitionValue(0f);
        });
        animationSequence.AppendInterval(0.65f);
        animationSequence.AppendCallback(() => {
            SetTransitionValue(1f);
        });
        animationSequence.Append(DOTween.To(SetTransitionValue, 1f, 0f, 0.5f).SetEase(Ease.OutCubic));

        // -1 loops forever, so this highlight ends only when Stop is called.
        animationSequence.SetLoops(-1);

        animationSequence.Rewind(true);
    }

    protected override void Reset()
    {
        text.rectTransform.localScale = initialScale;
    }

    void SetTransitionValue(float value)
    {	
        text.rectTransform.localScale = Vector3.Lerp(initialScale, scaleTo, value);
    }
}
