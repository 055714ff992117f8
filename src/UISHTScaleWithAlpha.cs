using UnityEngine;
using CaltaLia;

/// <summary>
/// Show/Hide transition that applies a scale and alpha transition to the object
/// </summary>
public class UISHTScaleWithAlpha : UIShowHideTransition 
{
    // ----------------------------------------------
    // properties

    CanvasGroup canvasGroup;

    // ----------------------------------------------
    // MonoBehaviour functions

    protected virtual void Start()
    {
        // Added on demand so alpha works without a CanvasGroup set up in advance.
        canvasGroup = this.gameObject.GetOrAddComponent_<CanvasGroup>();
    }

    // ----------------------------------------------
    // custom functions

    public override void SetTransitionValue(float value)
    {
        base.SetTransitionValue(value);

        if(canvasGroup != null)
        {
            canvasGroup.alpha = value;
        }

        // X and Y follow the value while Z stays 1; at 0.5 the object is half size.
        this.rectTransform.localScale = new Vector3(value, value, 1f);
    }
}
