using UnityEngine;
using CaltaLia;

/// <summary>
/// Show/Hide transition that applies a vertical slide and alpha transition to the object
/// </summary>
public class UISHTSlideVerticalWithAlpha : UIShowHideTransition 
{
    // ----------------------------------------------
    // properties

    CanvasGroup canvasGroup;

    public float yOffset = 100f;
    Vector2 initialAnchoredPosition;
    Vector2 finalAnchoredPosition;
    bool positionsCaptured;

    // ----------------------------------------------
    // MonoBehaviour functions

    void Start()
    {
        this.canvasGroup = this.gameObject.GetOrAddComponent_<CanvasGroup>();

        CapturePositions();
    }

    void CapturePositions()
    {
        if(this.positionsCaptured) return;
        this.initialAnchoredPosition = this.rectTransform.anchoredPosition;
        // Positions are captured in Start or on the first transition, whichever comes first, so
        // the object must be at its resting place before then.
        this.finalAnchoredPosition = this.rectTransform.anchoredPosition + Vector2.up * this.yOffset;
        this.positionsCaptured = true;
    }

    // ----------------------------------------------
    // custom functions

    public override void SetTransitionValue(float value)
    {
        base.SetTransitionValue(value);

        if(this.canvasGroup != null)
        {
            this.canvasGroup.alpha = value;
        }

        CapturePositions();

        // At 0 the object sits yOffset higher (100 by default); at 1 it is back at its initial
        // position.
        this.rectTransform.anchoredPosition = Vector2.Lerp(this.finalAnchoredPosition, this.initialAnchoredPosition, value);
    }
}
