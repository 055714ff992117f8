/*
 * Show/hide transition that adds movement to scale and fade, placing the object between a start
 * position and its resting position. A value of 0 sits at the start point and 1 at rest. The
 * resting position is captured once, in Start or on the first transition, and the start point
 * equals it until SetStartPosition changes it.
 */
using UnityEngine;

/// <summary>
/// Show/Hide transition that applies a scale and alpha transition moving the object from a start point
/// </summary>
public class UISHTScaleWithAlphaFromPoint : UISHTScaleWithAlpha 
{
    // ----------------------------------------------
    // properties

    Vector3 startPosition;
    Vector3 finalPosition;
    bool restingPositionCaptured;

    // ----------------------------------------------
    // MonoBehaviour functions

    protected override void Start()
    {
        base.Start();

        CaptureRestingPosition();
    }

    private void CaptureRestingPosition()
    {
        // Capturing only once stops a mid-transition position from replacing the resting point.
        if (restingPositionCaptured) return;
        finalPosition = startPosition = this.rectTransform.localPosition;
        restingPositionCaptured = true;
    }

    // ----------------------------------------------
    // custom functions

    public override void SetTransitionValue(float value)
    {
        base.SetTransitionValue(value);
        CaptureRestingPosition();

        this.rectTransform.localPosition = Vector3.Lerp(startPosition, finalPosition, value);
    }

    public void SetStartPosition(Vector3 startPosition)
    {
        this.startPosition = startPosition;
    }

    public void ResetStartPosition()
    {
        // After this the object scales and fades in place without moving.
        this.startPosition = finalPosition;
    }
}
