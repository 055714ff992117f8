using UnityEngine;
using UnityEngine.EventSystems;
using CaltaLia;

/// <summary>
/// Helper class for providing input for scroll camera class.
/// </summary>
public class ScrollCameraInputProvider : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	// Constants.
	private const bool loggingEnabled = false;

	// The scroll camera component.
	[Space(5)]
	public ScrollCamera scrollCamera;

	// The one touch enabled state.
	public bool oneTouchEnabled;

	// The two touch enabled state.
	public bool twoTouchEnabled;

	// The drag hanlder enabled state.
	[Space(10)]
	public bool dragHandlerEnabled = true;

	// The active touch index.
	private int activeTouchIndex = -1;


	#region UNITY METHODS

	// Is called when the behaviour is enabled.
	private void OnEnable ()
	{

		// Check for one touch input request.
		if (oneTouchEnabled) {
			// Subscribes only when the inspector flag is set, so OnDisable must check the same
			// flag to remove exactly what was added; changing the flags while enabled would leave
			// handlers attached or remove ones never added.
			EnableOneTouchInput (true);
		}

		// Check for two touch input request.
		if (twoTouchEnabled) {
			EnableTwoTouchInput (true);
		}
	}

	// Is called when the behaviour is disabled.
	private void OnDisable ()
	{
		// Check for one touch input request.
		if (oneTouchEnabled) {
			// Mirrors OnEnable so the static touch input does not keep calling into a disabled or
			// destroyed component.
			EnableOneTouchInput (false);
		}

		// Check for two touch input request.
		if (twoTouchEnabled) {
			EnableTwoTouchInput (false);
		}
	}


	#endregion


	#region DRAG HANDLER METHODS

	// Is called when a begin drag event is fired on the drag surface.
	public void OnBeginDrag (PointerEventData eventData)
	{
		// When false, pointer drags from the event system are ignored, so only the touch events,
		// if enabled, move the camera.
		if (dragHandlerEnabled) {

			// Forward the drag begin event to the scroll camera component.
			scrollCamera.DragBegin (eventData.position);
		}
	}

	// Is called when a drag event is fired.
	public void OnDrag (PointerEventData eventData)
	{
		if (dragHandlerEnabled) {

			// Forward the drag continue event to the scroll camera component.
			scrollCamera.DragContinue (eventData.position);
		}
	}

	// Is called when an end drag event is fired.
	public void OnEndDrag (PointerEventData eventData)
	{
		if (dragHandlerEnabled) {

			// Forward the drag end event to the scroll camera component.
			scrollCamera.DragEnd (eventData.position);
		}
	}

	// Emulates touch with the mouse.
	private void EmulateTouchesWithMouse ()
	{

		// Check for touches activated.
		if (Input.touchCount == 0) {

			// Check for mouse down.
			if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1)) {

				// Call the drag begin method of the scroll camera.
				scrollCamera.DragBegin (Input.mousePosition);
			}

			// Check for mouse hold.
			if (Input.GetMouseButton (0) || Input.GetMouseButton (1)) {

				// Call the drag continue method of the scroll camera.
				scrollCamera.DragContinue (Input.mousePosition);
			}

			// Check for mouse up.
			if (Input.GetMouseButtonUp (0) || Input.GetMouseButtonUp (1)) {

				// Call the drag end method of the scroll camera.
				scrollCamera.DragEnd (Input.mousePosition);
			}
		}
	}


	#endregion

	#region TOUCH INPUT

	// Enables / disables the one touch input for scroll camera control.
	private void EnableOneTouchInput (bool state)
	{

		// Check for activation.
		if (state) {
			// These events live on a static input source, so every += here needs the matching -=
			// below or handlers accumulate and fire more than once per touch.
			GeneralInput.touchInput.OnTouchBegin			+= GeneralInput_touchInput_OnTouchBegin;
			GeneralInput.touchInput.OnTouchDrag			+= GeneralInput_touchInput_OnTouchDrag;
			GeneralInput.touchInput.OnTouchEnd			+= GeneralInput_touchInput_OnTouchEnd;
		} else {
			GeneralInput.touchInput.OnTouchBegin			-= GeneralInput_touchInput_OnTouchBegin;
			GeneralInput.touchInput.OnTouchDrag			-= GeneralInput_touchInput_OnTouchDrag;
			GeneralInput.touchInput.OnTouchEnd			-= GeneralInput_touchInput_OnTouchEnd;
		}
	}

	// Enables / disables the two touch input for scroll camera control.
	private void EnableTwoTouchInput (bool state)
	{

		// Check for activation.
		if (state) {
			// Two-finger drags use the same scroll camera as one-finger drags; the double touch
			// handlers switch the one touch handlers off and on to keep only one drag active.
			GeneralInput.touchInput.OnDoubleTouchBegin		+= GeneralInput_touchInput_OnDoubleTouchBegin;
			GeneralInput.touchInput.OnDoubleTouchDrag		+= GeneralInput_touchInput_OnDoubleTouchDrag;
			GeneralInput.touchInput.OnDoubleTouchEnd		+= GeneralInput_touchInput_OnDoubleTouchEnd;
		} else {
			GeneralInput.touchInput.OnDoubleTouchBegin		-= GeneralInput_touchInput_OnDoubleTouchBegin;
			GeneralInput.touchInput.OnDoubleTouchDrag		-= GeneralInput_touchInput_OnDoubleTouchDrag;
			GeneralInput.touchInput.OnDoubleTouchEnd		-= GeneralInput_touchInput_OnDoubleTouchEnd;
		}
	}

	// Is called when the first touch begin event is fired.
	private void GeneralInput_touchInput_OnTouchBegin (TouchInfo touch)
	{

		// Apply only if there is no active touch.
		if (activeTouchIndex == -1) {

			// Issue a drag begin event to scroll camera.
			scrollCamera.DragBegin (touch.position);

			// Cache the active touch index.
			activeTouchIndex = touch.index;
		}
	}

	// Is called when the first touch drag event is fired.
	private void GeneralInput_touchInput_OnTouchDrag (TouchInfo touch)
	{

		// Apply only if this touch is the active one.
		if (activeTouchIndex == touch.index) {

			// Issue a drag continue event to the scroll camera.
			scrollCamera.DragContinue (touch.position);
		}
	}

	// Is called when the first touch end event is fired.
	private void GeneralInput_touchInput_OnTouchEnd (TouchInfo touch)
	{

		// Apply only if this touch is the active one.
		if (activeTouchIndex == touch.index) {

			// Issue a drag end event to scroll camera.
			scrollCamera.DragEnd (touch.position);

			// Release the active touch.
			activeTouchIndex = -1;
		}
	}

	// Is called when the double touch begin event is fired.
	private void GeneralInput_touchInput_OnDoubleTouchBegin (TouchInfo touch0, TouchInfo touch1)
	{

		// Issue a drag begin event to scroll camera using the average position.
		scrollCamera.DragBegin ((touch0.position + touch1.position) / 2f);

		// Since a new method of drag control is set disable the other drag control method using the first touch. Hence we avoid the case when two drags are active at the same time.
		EnableOneTouchInput (false);
	}

	// Is called when the double touch drag event is fired.
	private void GeneralInput_touchInput_OnDoubleTouchDrag (TouchInfo touch0, TouchInfo touch1)
	{

		// Issue a drag continue event to scroll camera using the average position.
		scrollCamera.DragContinue ((touch0.position + touch1.position) / 2f);

		// Disable the other drag control method using the first touch. Hence we avoid the case when two drags are active at the same time.
		EnableOneTouchInput (false);
	}

	// Is called when the double touch end event is fired.
	private void GeneralInput_touchInput_OnDoubleTouchEnd (TouchInfo remainingTouch)
	{

		// Issue a drag end event to scroll camera.
		scrollCamera.DragEnd (remainingTouch != null ? remainingTouch.position : Vector2.zero);

		// Enable again the first touch input in order to give the chance to continue the scroll with the remaining touch.
		EnableOneTouchInput (oneTouchEnabled);
	}

	#endregion

	#region HELPERS

	// Used for logging purposes ony from in this script.
	private void Log (string text)
	{
		// loggingEnabled is a compile-time constant, so this call is skipped entirely unless the
		// constant is changed.
		if (loggingEnabled) {
			Debug.Log (text);
		}
	}

	#endregion

}
