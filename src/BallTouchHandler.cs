/*
 * Turns raw touch and mouse input into static one-touch and two-touch begin, move and end events.
 * It also keeps a short history of touch records, idle time and a short-tap flag. Each frame,
 * Update first logs the state of touch 0 from UtilsOld. It then picks the event path from
 * Input.touchCount, or from the mouse buttons when no touch is present: left button for one touch,
 * right button for two touches. handeledTouches remembers which gesture is open, so moving between
 * one, two or more fingers ends the old gesture before the new one starts. previousNumberOfTouches
 * decides whether a two-finger frame fires Begin or Move.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Snapshot of one touch sample with the start point and start time of the gesture it belongs to.
/// </summary>
public class TouchDetails {

	public Vector2 point;
	public float time;
	public Vector2 startPoint;
	public float startTime;
	public UtilsOld.TouchState phase;

	public TouchDetails(Vector2 point_, float time_, Vector2 startPoint_, float startTime_, UtilsOld.TouchState phase_ = UtilsOld.TouchState.unknown) {

		point = point_;
		time = time_;
		startPoint = startPoint_;
		startTime = startTime_;
		phase = phase_;
	}
}

public class BallTouchHandler : MonoBehaviour {

	public delegate void OneTouchEventHandler(Vector3 touchPosition);
	public delegate void TwoTouchEventHandler(Vector3 touchPosition, float touchDistance);

	public static event OneTouchEventHandler OneTouchBeginEvent;

	/// <summary>
	/// The null check lets input fire with no subscribers attached.
	/// </summary>
	public static void FireOneTouchBegin(Vector3 touchPosition) {

		if (OneTouchBeginEvent != null) {
			OneTouchBeginEvent(touchPosition);		
		}
	}

	public static event OneTouchEventHandler OneTouchMoveEvent;

	public static void FireOneTouchMove(Vector3 touchPosition) {

		if (OneTouchMoveEvent != null) {
			OneTouchMoveEvent(touchPosition);		
		}
	}

	public static event OneTouchEventHandler OneTouchEndEvent;

	public static void FireOneTouchEnd(Vector3 touchPosition) {

		if (OneTouchEndEvent != null) {
			OneTouchEndEvent(touchPosition);		
		}
	}

	public static event TwoTouchEventHandler TwoTouchBeginEvent;

	public static void FireTwoTouchBegin(Vector3 touchPosition, float touchDistance) {

		if (TwoTouchBeginEvent != null) {
			TwoTouchBeginEvent(touchPosition, touchDistance);		
		}
	}

	public static event TwoTouchEventHandler TwoTouchMoveEvent;

	public static void FireTwoTouchMove(Vector3 touchPosition, float touchDistance) {

		if (TwoTouchMoveEvent != null) {
			TwoTouchMoveEvent(touchPosition, touchDistance);		
		}
	}

	public static event TwoTouchEventHandler TwoTouchEndEvent;

	public static void FireTwoTouchEnd(Vector3 touchPosition, float touchDistance) {

		if (TwoTouchEndEvent != null) {
			TwoTouchEndEvent(touchPosition, touchDistance);		
		}
	}

	/// <summary>
	/// A short tap must stay under this many seconds and must not move more than tapMagnitudeLimit
	/// from its start point.
	/// </summary>
	public float tapTimeLimit = 0.4f;
	public float tapMagnitudeLimit = 10f;

	/// <summary>
	/// Static and shared across instances, it holds the real time of the most recent input.
	/// </summary>
	public static float idleSince = 0;
	public bool isScreenTouched;
	public float lastTouchStartTime;
	public Vector2 lastTouchStartPoint = Vector2.zero;
	public TouchDetails lastTouch;
	bool shortTapPossible;

	public float idleTime;

	/// <summary>
	/// Rolling history. The oldest entry is removed only when Count is above 20 before an Add, so
	/// the list peaks at 21 entries.
	/// </summary>
	public List<TouchDetails> lastTouches = new List<TouchDetails>();
   
	int previousNumberOfTouches;
	/// <summary>
	/// Holds 0, 1 or 2 and names the gesture left open, so the next frame can fire its End when the
	/// finger count changes.
	/// </summary>
	int handeledTouches;
	Vector3 previousTouchPosition = Vector3.zero;
	float previousTouchDistance;

	// Use this for initialization
	void Start () {

		idleSince = Time.realtimeSinceStartup;

		Input.multiTouchEnabled = false;

		// The threshold is multiplied once, at startup.
		tapMagnitudeLimit *= UtilsOld.GetDPIratio();
	}
	
	// Update is called once per frame
	void Update () {

		int maxTouches = 20;
		float now;

		UtilsOld.TouchState touchState = UtilsOld.getTouchState(0);

		if(touchState != UtilsOld.TouchState.noTouch) {

			Vector2 touchPosition = UtilsOld.getTouchPositionVector2(0);
			now = Time.time;

			// This local shadows the field. It first takes the start point and time of the
			// previous begin.
			TouchDetails lastTouch = new TouchDetails(touchPosition, now, lastTouchStartPoint, lastTouchStartTime, touchState);

			if(touchState == UtilsOld.TouchState.touchBegin) {

				isScreenTouched = true;

				lastTouchStartPoint = touchPosition;
				lastTouchStartTime = now;
			
				// The constructor used the old start values, so the new ones are copied into this
				// record.
				lastTouch.startPoint = lastTouchStartPoint;
				lastTouch.startTime = lastTouchStartTime;

				if(lastTouches.Count > maxTouches)
					lastTouches.RemoveAt(0);

				lastTouches.Add(lastTouch);

				// The tap check is armed only for a single finger or a held left mouse button.
				if(Input.touchCount == 1 || Input.GetMouseButton(0))
					shortTapPossible = true;

			}

			else if(touchState == UtilsOld.TouchState.touchEnd) {

				isScreenTouched = false;

				if(lastTouches.Count > maxTouches)
					lastTouches.RemoveAt(0);

				// An end record keeps the point of the previous sample in place of the point read
				// this frame.
				lastTouch.point = this.lastTouch.point;
				lastTouches.Add(lastTouch);
			}

			else {

				isScreenTouched = true;

				if(lastTouches.Count > maxTouches)
					lastTouches.RemoveAt(0);

				lastTouches.Add(lastTouch);
			}

			// The stored record feeds the short-tap check below.
			this.lastTouch = lastTouch;
		}

		if(Input.touchCount > 0) {

			idleSince = Time.realtimeSinceStartup;

			if(Input.touchCount == 1) {
				
				//means user reduces two fingers to one finger.
				//so if the previous count is two, we stop the two-finger touch event
				if(handeledTouches == 2)
					FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);

				// With one finger, its phase maps straight onto the one-touch events. A stationary
				// phase fires nothing.
				Touch touch = Input.touches[0];
				
				if(touch.phase == TouchPhase.Began)
					FireOneTouchBegin(touch.position);
				
				else if(touch.phase == TouchPhase.Moved)
					FireOneTouchMove(touch.position);
				
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					FireOneTouchEnd(touch.position);

				//touch events are handeled
				handeledTouches = 1;
				
				//prepare for next frame update
				previousTouchPosition = touch.position;
				previousTouchDistance = 0;
			}
			
			else if(Input.touchCount == 2) {
				
				// Going from one finger to two closes the open one-touch gesture at its last
				// position.
				if(handeledTouches == 1)
                	//end one-finger touch event because user makes zoom gesture	
                	FireOneTouchEnd(previousTouchPosition);

				Touch touch1 = Input.touches[0];
				Touch touch2 = Input.touches[1];

				// Midpoint and spread of the two fingers. For example, (100,200) and (300,400)
				// give (200,300,0) and a distance of about 282.8. The first two-finger frame fires
				// Begin, and later ones fire Move.
				Vector3 position = (touch1.position + touch2.position) / 2;
				float distance = Vector2.Distance(touch1.position, touch2.position);

				//Check if the previous count was not two-finger, we start the two-finger touch event
				if(previousNumberOfTouches != 2)
					FireTwoTouchBegin(position, distance);

				//if the current touch event was already two-finger
				else
					FireTwoTouchMove(position, distance);

				//touch events are handeled
				handeledTouches = 2;
				
				//prepare for next frame update
				previousTouchPosition = position;
				previousTouchDistance = distance	;
			}

			else {

				// Three or more touches end any open gesture and reset the tracking.
				if(handeledTouches == 2)
					FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);

				if(handeledTouches == 1)
					FireOneTouchEnd(previousTouchPosition);

				//touch events areTERMINATED
				handeledTouches = 0;
				
				//prepare for next frame update
				previousTouchPosition = Vector3.zero;
				previousTouchDistance = 0;
			}
		}

		else {

			//reset the previous handeled touches

			if(handeledTouches == 2) {
				// With no touches, only an open two-touch gesture is closed here. A value of 1 in
				// handeledTouches is left as it is.
				FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);
				handeledTouches = 0;
			}

			// The else-if order matters because the button is also held on its down frame. The
			// first frame therefore fires Begin, not Move.
			if(Input.GetMouseButtonDown(0)) {
				idleSince = Time.realtimeSinceStartup;
				FireOneTouchBegin(Input.mousePosition);
			}
				
			//if user is finger-moving
			else if(Input.GetMouseButton(0)) {
					idleSince = Time.realtimeSinceStartup;
					FireOneTouchMove(Input.mousePosition);
			} 
				
			//if user removes finger
			else if(Input.GetMouseButtonUp(0)) {
					idleSince = Time.realtimeSinceStartup;
					FireOneTouchEnd(Input.mousePosition);
			}
				
			//############################ 2 TOUCH ##############################################
				
			//if user touches with second finger
			if(Input.GetMouseButtonDown(1)) {
					// The right mouse button drives the two-touch events. It has no second point,
					// so the distance is always 0.
					idleSince = Time.realtimeSinceStartup;
					FireTwoTouchBegin(Input.mousePosition, 0);
			} 
				
			//if user is finger-moving with two finger
			else if(Input.GetMouseButton(1)) {
					idleSince = Time.realtimeSinceStartup;
					FireTwoTouchMove(Input.mousePosition, 0);
			}
				
			//if user removes one out of two fingers or both fingers
			else if(Input.GetMouseButtonUp(1)) {
					idleSince = Time.realtimeSinceStartup;
					FireTwoTouchEnd(Input.mousePosition, 0);
			}
		}

		// Saved for the next frame's choice between two-touch Begin and Move.
		previousNumberOfTouches = Input.touchCount;

		// Releasing, or having other than exactly one finger, cancels the tap.
		if(shortTapPossible && !(Input.touchCount == 1 || Input.GetMouseButton(0)))
			shortTapPossible = false;

		if(shortTapPossible) {

			// The tap ends once it lasts tapTimeLimit or longer, or once it moves more than
			// tapMagnitudeLimit. For example, a move from (0,0) to (6,8) is 10, which does not
			// exceed an unscaled limit of 10.
			if(lastTouch.time - lastTouch.startTime >= tapTimeLimit)
				shortTapPossible = false;
			
			else if((lastTouch.point - lastTouch.startPoint).magnitude > tapMagnitudeLimit )
				shortTapPossible = false;

		}

		// Refreshed once per Update. GetIdleTime computes the same value at the moment it is
		// called.
		idleTime = Time.realtimeSinceStartup - idleSince;
	}

	public static float GetIdleTime() {

		return Time.realtimeSinceStartup - idleSince;		
	}
}
