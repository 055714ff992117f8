using UnityEngine;
using CaltaLia;

/// <summary>
/// Show/Hide transition that applies a simple alpha transition to the object
/// </summary>
public class UISHTAlpha : UIShowHideTransition
{
    // ----------------------------------------------
    // properties

    CanvasGroup canvasGroup;

    // ----------------------------------------------
    // MonoBehaviour functions

    protected virtual void Start()
    {
        // Added on demand so the alpha transition works without a CanvasGroup set up in the scene.
        canvasGroup = this.gameObject.GetOrAddComponent_<CanvasGroup>();
    }

    // ----------------------------------------------
    // custom functions

    public override void SetTransitionValue(float value)
    {
        base.SetTransitionValue(value);

        // SetTransitionValue can run before Start has fetched the CanvasGroup; until then only
        // activation changes.
        if (canvasGroup != null)
        {
            canvasGroup.alpha = value;
        }
    }
}
