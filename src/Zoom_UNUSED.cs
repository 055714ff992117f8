/*
 * Pinch-zooms and pans a UI element with two touches, and switches off its ScrollRect while the
 * gesture runs. Each frame, Update reads the touches. CheckInitialPreviousPositions resets the
 * stored previous positions when a finger begins or changes. DoTranslation then moves the element
 * by the midpoint's motion, and DoZoom moves the pivot under the midpoint and scales by the change
 * in finger distance. The previous touch positions and midpoint carry over between frames and are
 * refreshed after each step, so the next frame measures only its own motion.
 */
using UnityEngine;
using UnityEngine.UI;

public class Zoom_UNUSED : MonoBehaviour {

	private Vector2 previousTouch0Position = Vector3.zero;
	private Vector2 previousTouch1Position = Vector3.zero;
	/// <summary>
	/// Unity finger ids are never negative, so -1 matches no finger and the first two-finger frame
	/// resets the previous positions.
	/// </summary>
	private int touch0fingerID = -1;
	private int touch1fingerID = -1;
	private float deltaMagnitude;
	private bool doStuff;
	private Vector2 previousMidPoint;

	public ScrollRect scrollRect;
	public float minScale = 0.2f;
	public float maxScale = 1.5f;

	private Canvas canvas;
	private RectTransform rectTransform;

	void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		canvas = GetComponentInParent<Canvas>();
	}

	void DoTranslation(Vector2 currMidPointProj, Vector2 prevMidPointProj)
	{
		// The midpoint delta is in the element's local units, and multiplying by scale turns it
		// into a parent-space offset; a 10-unit move at scale 0.5 shifts anchoredPosition by 5.
		Vector2 translationDelta = (currMidPointProj - prevMidPointProj)*rectTransform.localScale.x;
		rectTransform.anchoredPosition += translationDelta;
	}

	void DoZoom(Vector2 currentTouch0Position, Vector2 currentTouch1Position, Vector2 previousTouch0Position, Vector2 previousTouch1Position, Vector2 currMidPointProj)
	{
		Vector2 pivot = new Vector2();

		// The projected midpoint is measured from the current pivot, so dividing by rect size
		// turns it into a pivot fraction; width 200, pivot 0.5, midpoint at local x 50 gives pivot
		// x 0.75.
		pivot.x = rectTransform.pivot.x + (currMidPointProj.x)/rectTransform.rect.size.x;
		pivot.y = rectTransform.pivot.y + (currMidPointProj.y)/rectTransform.rect.size.y;

		SetPivot(pivot);

		Vector2 prevT0Proj = ProjectScreenPointToRectLocalSpace(previousTouch0Position, rectTransform, canvas.worldCamera);
		Vector2 prevT1Proj = ProjectScreenPointToRectLocalSpace(previousTouch1Position, rectTransform, canvas.worldCamera);

		Vector2 currT0Proj = ProjectScreenPointToRectLocalSpace(currentTouch0Position, rectTransform, canvas.worldCamera);
		Vector2 currT1Proj = ProjectScreenPointToRectLocalSpace(currentTouch1Position, rectTransform, canvas.worldCamera);
		
		float currProjDistance = (currT1Proj - currT0Proj).magnitude;
		float prevProjDistance = (prevT1Proj - prevT0Proj).magnitude;

		// Fingers moving from 100 to 120 local units apart give 1.2, so scale 1.0 becomes 1.2
		// before clamping.
		float zoomModifier = currProjDistance/prevProjDistance;
		float localScaleX = rectTransform.localScale.x*zoomModifier;
		localScaleX = Mathf.Clamp(localScaleX, minScale, maxScale);
		rectTransform.localScale = new Vector3(localScaleX, localScaleX, localScaleX);
	}

	// Update is called once per frame
	void Update () {
		Touch touch0 = new Touch();
		Touch touch1 = new Touch();
		Vector2 currentTouch0Position = Vector3.zero;
		Vector2 currentTouch1Position = Vector3.zero;

		Vector2 currMidPointScreen = Input.mousePosition;

		// With fewer than two touches, ScrollRect dragging is handed back.
		if(Input.touchCount == 0 || Input.touchCount == 1)
		{
			scrollRect.horizontal = true;
			scrollRect.vertical = true;
			doStuff = false;
		}

		if(Input.touchCount == 1)
		{
			touch0 = Input.GetTouch(0);
			if(touch0.phase == TouchPhase.Began)
			{
				touch0fingerID = touch0.fingerId;
				previousTouch0Position = touch0.position;
			}
		}

		if(Input.touchCount == 2)
		{
			doStuff = true;
			touch0 = Input.GetTouch(0);
			touch1 = Input.GetTouch(1);
			
			currentTouch0Position = touch0.position;
			currentTouch1Position = touch1.position;
			
			CheckInitialPreviousPositions(touch0, touch1);
			
			currMidPointScreen = (currentTouch0Position + currentTouch1Position)/2f;
		}
		else
		{
			doStuff = false;
		}

		if(doStuff)
		{
			PreventScrollRectMovement();

			// The stored midpoint is in screen space and is projected with the current transform,
			// so both midpoints share one local frame.
			Vector2 prevMidPointProj = ProjectScreenPointToRectLocalSpace(previousMidPoint, rectTransform, canvas.worldCamera);
			Vector2 currMidPointProj = ProjectScreenPointToRectLocalSpace(currMidPointScreen, rectTransform, canvas.worldCamera);

			DoTranslation(currMidPointProj, prevMidPointProj);
			DoZoom(currentTouch0Position, currentTouch1Position, previousTouch0Position, previousTouch1Position, currMidPointProj);
			
			previousMidPoint = currMidPointScreen;
			previousTouch0Position = currentTouch0Position;
			previousTouch1Position = currentTouch1Position;
		}
	}

	private void CheckInitialPreviousPositions(Touch touch0, Touch touch1)
	{
		bool modified = false;
		bool touch1Modified = false;
		// A new or different finger makes the stored position stale; replacing it with the current
		// one keeps that frame from producing a jump.
		if (touch0.phase==TouchPhase.Began || touch0.fingerId != touch0fingerID)
		{
			touch0fingerID = touch0.fingerId;
			previousTouch0Position = touch0.position;
			modified = true;
		}
		
		if (touch1.phase==TouchPhase.Began || touch1.fingerId != touch1fingerID)
		{
			touch1fingerID = touch1.fingerId;
			previousTouch1Position = touch1.position;
			touch1Modified = true;
		}
		
		if(modified || touch1Modified)
			previousMidPoint = (previousTouch0Position + previousTouch1Position)/2f;
	}

	private Vector2 ProjectScreenPointToRectLocalSpace(Vector2 screenPoint, RectTransform rectTransform, Camera camera)
	{
		Vector2 proj;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, camera, out proj);
		return proj;
	}
	
	private void SetPivot(Vector2 newPivot)
	{
		Vector2 size = rectTransform.rect.size;
		Vector2 deltaPivot = rectTransform.pivot - newPivot;
		// Changing only the pivot would shift the rect on screen, so position moves back by pivot
		// delta times size times scale; pivot x 0.5 to 0.75 at width 200, scale 1, adds 50.
		Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x * rectTransform.localScale.x, deltaPivot.y * size.y * rectTransform.localScale.y);
		rectTransform.pivot = newPivot;
		rectTransform.localPosition -= deltaPosition;
	}

	private void PreventScrollRectMovement()
	{
		scrollRect.horizontal = false;
		scrollRect.vertical = false;
		// Clears any inertia velocity so the content does not keep coasting during the pinch.
		scrollRect.StopMovement();
	}
}
