/*
 * Sets a uniform local scale by interpolating between two scales according to where the screen's
 * aspect ratio falls between two reference ratios. By default this runs once in Awake, after which
 * the component removes itself.
 */
using UnityEngine;

public class TransformAspectScaler : MonoBehaviour
{
    const float ASPECT_4_3 = 1.333333f;
    const float ASPECT_16_9 = 1.777778f;

    public float aspectFrom = ASPECT_16_9;
    public float aspectTo = ASPECT_4_3;

    public float scaleFrom = 1;
    public float scaleTo = 0.75f;

    public bool destroyAfter = true;

    void Awake()
    {
        UpdateScaleForAspectRatio();
        if (destroyAfter)
        {
            Destroy(this);
        }
    }

    public void UpdateScaleForAspectRatio()
    {
        transform.localScale = Vector3.one * GetScaleForAspectRatio(scaleFrom, scaleTo, aspectFrom, aspectTo);
    }

    /// <summary>
    /// Gets the game scale for the current aspect ratio.
    /// </summary>
    public static float GetScaleForAspectRatio(float scaleFrom_ = 1, float scaleTo_ = 1.12f, float aspectFrom_ = ASPECT_4_3, float aspectTo_ = 1.777777f)
    {
        float aspect = (float)Screen.width / Screen.height;
        // Mathf.Lerp clamps t to 0..1, so ratios outside the range get the end scale. With the
        // instance defaults (16:9 gives 1, 4:3 gives 0.75), a 1.5 screen gives t = (1.5 - 1.778) /
        // (1.333 - 1.778) ≈ 0.625 and a scale ≈ 0.84.
        return Mathf.Lerp(scaleFrom_, scaleTo_, (aspect - aspectFrom_) / (aspectTo_ - aspectFrom_));
    }
}
