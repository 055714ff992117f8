using UnityEngine;

/// <summary>
/// Touch and screen helpers of the legacy prototype, read over Input and Screen. Touch sizes are
/// kept in units of a 1080-pixel short screen side, so a swipe means the same on every screen.
/// </summary>
public static class UtilsOld
{
    public enum TouchState
    {
        unknown,
        noTouch,
        touchBegin,
        touchEnd
    }

    const float referenceScreenSize = 1080f;

    /// <summary>
    /// Screen pixels times this give reference units: 1 on a 1080-pixel short side, 2 on 540.
    /// </summary>
    public static float GetScreenTouchMultiplier()
    {
        return referenceScreenSize / Mathf.Min(Screen.width, Screen.height);
    }

    /// <summary>
    /// Largest touch step per frame, in reference units: 60 at 60 fps. With fpsAdjusted a slower
    /// frame rate allows a longer step, e.g. 120 at 30 fps, since each frame spans more time.
    /// </summary>
    public static float GetScreenTouchLimit(bool fpsAdjusted, float fps)
    {
        float limit = 60f;

        if (fpsAdjusted)
        {
            limit *= 60f / fps;
        }

        return limit;
    }

    /// <summary>
    /// Screen density over the 160-dpi baseline; 1 when the device reports no density.
    /// </summary>
    public static float GetDPIratio()
    {
        return Screen.dpi > 0f ? Screen.dpi / 160f : 1f;
    }

    public static bool IsInLayerMask(GameObject gameObject, LayerMask layerMask)
    {
        return (layerMask.value & (1 << gameObject.layer)) != 0;
    }

    /// <summary>
    /// The phase of touch number touchIndex, or of mouse button touchIndex when there is no such
    /// touch. A finger or button held down (moved or stationary) is unknown.
    /// </summary>
    public static TouchState getTouchState(int touchIndex)
    {
        if (Input.touchCount > touchIndex)
        {
            TouchPhase phase = Input.GetTouch(touchIndex).phase;

            if (phase == TouchPhase.Began)
                return TouchState.touchBegin;

            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                return TouchState.touchEnd;

            return TouchState.unknown;
        }

        if (Input.GetMouseButtonDown(touchIndex))
            return TouchState.touchBegin;

        if (Input.GetMouseButtonUp(touchIndex))
            return TouchState.touchEnd;

        if (Input.GetMouseButton(touchIndex))
            return TouchState.unknown;

        return TouchState.noTouch;
    }

    public static Vector2 getTouchPositionVector2(int touchIndex)
    {
        if (Input.touchCount > touchIndex)
            return Input.GetTouch(touchIndex).position;

        return Input.mousePosition;
    }
}
