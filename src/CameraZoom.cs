/*
 * Pans and zooms a perspective camera from touch input and keeps its view inside rectangular
 * world-space bounds taken from RectTransform corners. The touch handlers only record finger
 * positions and set flags. Update does the work each frame: it projects the previous and current
 * midpoints onto a plane facing the camera and moves the camera by their difference. It then turns
 * the change in pinch distance into a 0..1 zoom that maps linearly to camera z. SetLimits picks
 * one of the bounds captured in Awake, and SetToPositionAndZDistance places the camera directly.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using CaltaLia;

//idea : http://stackoverflow.com/questions/2709342/zoom-in-on-coordinates/2713514#2713514
public class CameraZoom : MonoBehaviour
{
    public Fenlano.UI ui;

    public Camera theCamera;
    public Canvas canvas;
    public RectTransform rectTransform;
    public Transform translationReferenceTarget;
    public RectTransform maxTranslationLimitReferenceTarget;

    float deltaMagnitude;

    /// <summary>
    /// Screen positions of the two fingers; at the end of every Update the previous pair is
    /// overwritten from the current pair, so their distance difference is the pinch change since
    /// the last frame.
    /// </summary>
    private Vector2 previousTouch0Position = Vector3.zero;
    private Vector2 previousTouch1Position = Vector3.zero;
    private Vector2 currentTouch0Position = Vector3.zero;
    private Vector2 currentTouch1Position = Vector3.zero;

    /// <summary>
    /// Tells Update to pan and zoom; set by drag events and cleared when a gesture ends.
    /// </summary>
    bool doStuff = false;

    /// <summary>
    /// Screen-space centre of the gesture: the lone finger in one-finger drags, the midpoint of
    /// both fingers in two-finger drags.
    /// </summary>
    Vector2 previousMidPoint;
    Vector2 currentMidPoint;

    /// <summary>
    /// While true, single-touch events are ignored, so one finger of a pinch cannot override the
    /// two-finger midpoint.
    /// </summary>
    bool doubleTouchInProgress = false;

    public float unitZoom;

    /// <summary>
    /// Built once in Awake; pan distances are measured on it, in world units at the depth of
    /// translationReferenceTarget.
    /// </summary>
    private Plane projectionPlane;

    float minCameraZPos = -40;
    float maxCameraZPos = 100;

    /// <summary>
    /// Four world corners in GetWorldCorners order (bottom-left, top-left, top-right,
    /// bottom-right); only [0] and [2] are read, as box minimum and maximum.
    /// </summary>
    Vector3[] maxTranslationLimits;
    Vector3[] currentTranslationLimits;
    public RectTransform[] translationLimitReferenceTargets;

    /// <summary>
    /// Captured in the order of translationLimitReferenceTargets; index i must match
    /// zDistanceLimits[i] for SetLimits.
    /// </summary>
    List<Vector3[]> translationLimits;

    public float[] zDistanceLimits;

    private Vector3 mouseStartPosition;

    bool allowButtonsInteraction = true;

    // Zoom can be used by 2 finger gesture or by passing in a preset value or using the editor when the level is loaded.
    // Value between 0f .. 1f

    /// <summary>
    /// Sets the zoom and PositionXY of the camera. 
    /// Z restriction to min and max zpos is applied and the camera center position is limited to the bounding box set in the level
    /// </summary>
    /// <param name="position">Position.</param>
    /// <param name="zoom">Zoom.</param>
    private void SetToPositionWithUnitZoom(Vector2 position, float zoom)
    {
        // Assigning a Vector2 sets z to 0 until the zoom replaces it; clamping comes last because
        // the allowed box depends on the final z distance.
        theCamera.transform.position = position;
        unitZoom = zoom;
        unitZoom = Mathf.Clamp01(unitZoom);
        ApplyZoomAsZDistance(unitZoom);
        RestrictCameraPosition();
    }



    public void SetToPositionAndZDistance(Vector2 position, float zDistance)
    {
        // Inverts the mapping in ApplyZoomAsZDistance: with -40 and 100, zDistance 30 gives (30 +
        // 40) / 140 = 0.5, which maps back to z 30. The result depends on the minCameraZPos set by
        // SetLimits.
        SetToPositionWithUnitZoom(position, (zDistance - minCameraZPos) / (maxCameraZPos - minCameraZPos));
    }


    // create world space limits for this level based on the reference targets in the level
    private void InitLimits()
    {
        translationLimits = new List<Vector3[]>();
        for (int i = 0; i < translationLimitReferenceTargets.Length; i++)
        {
            Vector3[] target = new Vector3[4];
            // Corners are copied out before the reference object is destroyed, so the limits
            // remain as plain coordinates.
            translationLimitReferenceTargets[i].GetWorldCorners(target);
            translationLimits.Add(target);
            Destroy(translationLimitReferenceTargets[i].gameObject);
        }

    }

    public void SetLimits(int index)
    {
        // Box and minimum z change together; the camera is not re-clamped here, only on the next
        // pan or positioning call.
        currentTranslationLimits = translationLimits[index];
        minCameraZPos = zDistanceLimits[index];
    }

    void Awake()
    {
        unitZoom = 1;

        theCamera.transform.position = new Vector3(-64f, 12f, 80);

        // Uses the camera's forward vector at this moment, so the camera's rotation must already
        // be final.
        projectionPlane = CreateProjectionPlane();

        maxTranslationLimits = new Vector3[4];
        maxTranslationLimitReferenceTarget.GetWorldCorners(maxTranslationLimits);
		
        InitLimits();
		
        currentTranslationLimits = maxTranslationLimits;
    }

    void OnEnable()
    {
        // OnDisable removes these by constructing new delegates, which works because delegate
        // equality compares target and method.
        GeneralInput.touchInput.OnDoubleTouchBegin += new TouchInput.DoubleTouchBeginHandler(GeneralInput_touchInput_OnDoubleTouchBegin);
        GeneralInput.touchInput.OnDoubleTouchEnd += new TouchInput.DoubleTouchEndHandler(GeneralInput_touchInput_OnDoubleTouchEnd);
        GeneralInput.touchInput.OnDoubleTouchDrag += new TouchInput.DoubleTouchDragHandler(GeneralInput_touchInput_OnDoubleTouchDrag);

        GeneralInput.touchInput.OnTouchBegin += new TouchInput.TouchBeginHandler(GeneralInput_touchInput_OnTouchBegin);
        GeneralInput.touchInput.OnTouchDrag += new TouchInput.TouchDragHandler(GeneralInput_touchInput_OnTouchDrag);
        GeneralInput.touchInput.OnTouchEnd += new TouchInput.TouchEndHandler(GeneralInput_touchInput_OnTouchEnd);
    }
    void OnDisable()
    {
        GeneralInput.touchInput.OnDoubleTouchBegin -= new TouchInput.DoubleTouchBeginHandler(GeneralInput_touchInput_OnDoubleTouchBegin);
        GeneralInput.touchInput.OnDoubleTouchEnd -= new TouchInput.DoubleTouchEndHandler(GeneralInput_touchInput_OnDoubleTouchEnd);
        GeneralInput.touchInput.OnDoubleTouchDrag -= new TouchInput.DoubleTouchDragHandler(GeneralInput_touchInput_OnDoubleTouchDrag);

        GeneralInput.touchInput.OnTouchBegin -= new TouchInput.TouchBeginHandler(GeneralInput_touchInput_OnTouchBegin);
        GeneralInput.touchInput.OnTouchDrag -= new TouchInput.TouchDragHandler(GeneralInput_touchInput_OnTouchDrag);
        GeneralInput.touchInput.OnTouchEnd -= new TouchInput.TouchEndHandler(GeneralInput_touchInput_OnTouchEnd);
    }

    /// <summary>
    /// Creates a vertical projection plane that goes through the referencePointPosition
    /// The normal of the plane is opposite to the camera forward vector which makes the plane perpendicular to screen
    /// assuming the forward camera vector is constant
    /// </summary>
    /// <returns>The projection plane.</returns>
    private Plane CreateProjectionPlane()
    {
        Vector3 referencePointPosition = translationReferenceTarget.position;
		
        Vector3 planeNormal = -(theCamera.transform.forward);

        return new Plane(planeNormal, referencePointPosition);
    }

    private void DoTranslation(Vector2 currMidPointProj, Vector2 prevMidPointProj)
    {
        Vector3 traslationVector = currMidPointProj - prevMidPointProj;
        // The camera moves opposite to the finger travel, so the world point under the fingers
        // stays under them; z is left to the zoom.
        theCamera.transform.position -= new Vector3(traslationVector.x, traslationVector.y, 0);
        RestrictCameraPosition();
    }

    // clamps camera center to a box that makes sure the camera frustrum will 
    // never show outside of the border
    private void RestrictCameraPosition()
    {
        float zDistanceFromLimit = Mathf.Abs(maxTranslationLimitReferenceTarget.position.z - theCamera.transform.position.z);
        // The vertical fieldOfView gives half the visible height, used for y; the horizontal field
        // of view gives half the visible width, used for x.
        float minHorizontalDistanceFromSides = CalculateMinCameraDistanceFromSide(theCamera.fieldOfView, zDistanceFromLimit);
        float minVerticalDistanceFromSides = CalculateMinCameraDistanceFromSide(CameraUtils.GetHorizontalFieldOfView(theCamera, true), zDistanceFromLimit);

        // The box shrinks by those half extents so the frustum edges never pass the bounds.
        float xMin = currentTranslationLimits[0].x + minVerticalDistanceFromSides;
        float xMax = currentTranslationLimits[2].x - minVerticalDistanceFromSides;
        float yMin = currentTranslationLimits[0].y + minHorizontalDistanceFromSides;
        float yMax = currentTranslationLimits[2].y - minHorizontalDistanceFromSides;

        Vector3 cameraPos = theCamera.transform.position;
        cameraPos.x = Mathf.Clamp(cameraPos.x, xMin, xMax);
        cameraPos.y = Mathf.Clamp(cameraPos.y, yMin, yMax);

        theCamera.transform.position = cameraPos;
    }

    private float CalculateMinCameraDistanceFromSide(float cameraFOV, float cameraZ)
    {
        // Half extent seen at distance cameraZ: 100 * tan(60° / 2) ≈ 57.7 units for cameraZ 100
        // and a 60 degree view.
        return cameraZ * Mathf.Tan(cameraFOV * Mathf.Deg2Rad / 2);
    }

    private float CalculateZoomValue(Vector2 currentTouch0Position, Vector2 currentTouch1Position, Vector2 previousTouch0Position, Vector2 previousTouch1Position, Vector2 currMidPointProj)
    {
        float rotationValue = 0.002f;

        // Spreading the fingers from 200 to 250 pixels adds 50 * 0.002 = 0.1 to unitZoom. During
        // one-finger drags both pairs equal their previous values, so the change is 0. The shared
        // field is updated, so pinches accumulate.
        var s1 = Vector2.Distance(currentTouch0Position, currentTouch1Position);
        var s2 = Vector2.Distance(previousTouch0Position, previousTouch1Position);

        float zoomVariation = s1 - s2;

        unitZoom += zoomVariation * rotationValue;
        unitZoom = Mathf.Clamp01(unitZoom);

        float finalZoomValue = unitZoom;

        return finalZoomValue;
    }


    /// <summary>
    /// Applies the zoom to the camera.
    /// </summary>
    /// <param name="unitZoom">A Float between 0.0f and 1.0f</param>
    private void ApplyZoomAsZDistance(float unitZoom)
    {
        Vector3 zoomPos = theCamera.transform.position;

        // Linear map onto the z range: with the defaults -40 and 100, 0.5 gives z 30. The
        // parameter shadows the field.
        zoomPos.z = minCameraZPos + unitZoom * (maxCameraZPos - minCameraZPos);
        theCamera.transform.position = zoomPos;
    }

    private void ApplyZoomAsFieldOfViewChange(float unitZoom)
    {
        float fovMin = 30.0f;
        float fovMax = 10.0f;

        float fieldOfView = Mathf.LerpUnclamped(fovMin, fovMax, unitZoom);

        theCamera.fieldOfView = fieldOfView;
    }

    #region touch input

    private void GeneralInput_touchInput_OnTouchBegin(TouchInfo touch)
    {

        if (doubleTouchInProgress == false)
        {
            // Equal midpoints make the first Update pan by zero instead of jumping from a stale
            // point.
            currentMidPoint = previousMidPoint = touch.position;
            doStuff = true;
        }
    }

    private void GeneralInput_touchInput_OnTouchDrag(TouchInfo touch)
    {
        if (doubleTouchInProgress == false)
        {
            currentMidPoint = touch.position;
            doStuff = true;
        }
    }

    private void GeneralInput_touchInput_OnTouchEnd(TouchInfo touch)
    {
        if (doubleTouchInProgress == false)
            doStuff = false;
    }


    private void GeneralInput_touchInput_OnDoubleTouchDrag(TouchInfo touch0, TouchInfo touch1)
    {
        currentTouch0Position = touch0.position;
        currentTouch1Position = touch1.position;
        currentMidPoint = (currentTouch0Position + currentTouch1Position) / 2;
        doubleTouchInProgress = true;
        doStuff = true;

    }

    private void GeneralInput_touchInput_OnDoubleTouchEnd(TouchInfo remainingTouch)
    {

        doubleTouchInProgress = false;
        doStuff = false;

        // case when we end the double touch but mantain single touch scrolling
        if (remainingTouch != null)
        {
            // Restarts from the remaining finger, so the next drag does not jump from the old
            // two-finger midpoint.
            currentMidPoint = previousMidPoint = remainingTouch.position;
        }
    }

    private void GeneralInput_touchInput_OnDoubleTouchBegin(TouchInfo touch0, TouchInfo touch1)
    {
        currentTouch0Position = touch0.position;
        currentTouch1Position = touch1.position;
        // Previous equals current, so the first Update sees no pan and no pinch change.
        previousTouch0Position = touch0.position;
        previousTouch1Position = touch1.position;
        previousMidPoint = (previousTouch0Position + previousTouch1Position) / 2;
        currentMidPoint = (currentTouch0Position + currentTouch1Position) / 2;
        doubleTouchInProgress = true;

    }

    #endregion

    private Vector2 ProjectScreenPointToRectLocalSpace(Vector2 screenPoint, RectTransform rectTransform, Camera camera)
    {
        Vector2 localPointInRect;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, camera, out localPointInRect);
        return localPointInRect;
    }

    void Update()
    {
        if (doStuff)
        {
            // Both points are projected before the camera moves this frame, giving the finger
            // travel in world units.
            Vector2 prevMidPointProj = GetPointOnProjectionPlane(previousMidPoint, projectionPlane);
            Vector2 currMidPointProj = GetPointOnProjectionPlane(currentMidPoint, projectionPlane);
            DoTranslation(currMidPointProj, prevMidPointProj);

            float zoomValue = CalculateZoomValue(currentTouch0Position, currentTouch1Position, previousTouch0Position, previousTouch1Position, currMidPointProj);
            ApplyZoomAsZDistance(zoomValue);
        }

        // Runs every frame, even when idle, so deltas always cover a single frame.
        previousMidPoint = currentMidPoint;
        previousTouch0Position = currentTouch0Position;
        previousTouch1Position = currentTouch1Position;
    }

    private Vector3 GetPointOnProjectionPlane(Vector3 pointToProject, Plane projPlane)
    {
        float distance;
        // Casts a ray through the screen point and returns where it meets the plane; callers keep
        // only x and y.
        Ray ray = theCamera.ScreenPointToRay(pointToProject);
        projPlane.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }
}
