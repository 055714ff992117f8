/*
 * Pushes value into an angled progress bar, also in edit mode, and clamps values passed through
 * SetValue to the range 0 to 1.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XPLevelProgressBar : MonoBehaviour
{
    public UIAngledProgress progress;
    public float value;
    
    // ----------------------------------------------
    // MonoBehaviour functions

    void Start()
    {
        progress.fillValue = value;
    }

    // ----------------------------------------------
    // Custom functions

    public void SetValue(float targetValue)
    {
        // For example, 1.3 becomes 1 and -0.2 becomes 0; Start passes the serialized value on
        // unclamped.
        value = Mathf.Clamp01(targetValue);
        progress.fillValue = value;
    }
}
