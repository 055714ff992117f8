/*
 * Turns Unity's per-frame mouse state into C# events for press, hold, release, tap, pointer
 * movement and scroll. Each frame Update checks buttons 0 to 2 in the order up, down, held, and
 * then checks movement and the wheel. A press stores its frame and position in
 * infoForMouseDownDictionary, and the matching release reads that record to decide whether it was
 * a tap. Every button and move event carries a delta from the previous frame's position. That
 * position is refreshed only at the end of the movement check, so all events in one frame share
 * the same reference point.
 */
using System.Collections.Generic;
using UnityEngine;


namespace CaltaLia {
//// This class tracks mouse input events: <see id="TouchInput"/>
public class MouseInput : MonoBehaviour {

  #region protected vars
  /// <summary>
  /// A release counts as a tap only if it comes at most this many frames after the press. Pressed
  /// at frame 100, a release at 120 still taps, but one at 121 does not.
  /// </summary>
  protected int tapMaxFrameDuration = 20;
  /// <summary>
  /// Pixel distance the pointer may drift from the press position and still count as a tap. It is
  /// compared as a squared distance, so 10 gives a limit of 100.
  /// </summary>
  protected int radius = 10;
  /// <summary>
  /// Keyed by button index. An entry is written on press and removed on release, so it exists only
  /// while a button this component saw pressed is held.
  /// </summary>
  protected Dictionary<int, InputInfo> infoForMouseDownDictionary = new Dictionary<int, InputInfo>();
  protected Vector2 previousMousePosition = Vector2.zero;
  #endregion
  /// <summary>
  /// Lets the first GetDeltaPosition call seed previousMousePosition with the current position, so
  /// the first delta is zero rather than the distance from the origin.
  /// </summary>
  private bool previousMousePositionNotSet = true;

  #region Handler delegates and related events

  public delegate void MouseButtonDownHandler(MouseButtonInfo mouseButtonInfo);
  public event MouseButtonDownHandler OnMouseButtonDown;

  public delegate void MouseButtonDragHandler(MouseButtonInfo mouseButtonInfo);
  public event MouseButtonDragHandler OnMouseButtonDrag;

  public delegate void MouseMoveHandler(MouseButtonInfo mouseButtonInfo);
  public event MouseMoveHandler OnMouseMove;

  public delegate void MouseButtonUpHandler(MouseButtonInfo mouseButtonInfo);
  public event MouseButtonUpHandler OnMouseButtonUp;

  public delegate void MouseButtonTapHandler(MouseButtonInfo mouseButtonInfo);
  public event MouseButtonTapHandler OnMouseButtonTap;

  public delegate void MouseScrollWheelHandler(Vector2 mouseScrollDelta);
  public event MouseScrollWheelHandler OnMouseScrollWheel;
  #endregion


  void Update() {
    if (!Input.mousePresent)
      return;

    for (int i = 0; i < 3; i++) {
      // Release is checked before press. A record left from an earlier press is therefore cleared
      // before a new press in the same frame stores its own.
      VerifyMouseButtonUp(i);
      VerifyMouseButtonDown(i);
      VerifyMouseButton(i);
    }
    VerifyMouseMove();
    VerifyMouseScrollWheel();
  }

  void VerifyMouseMove() {
    Vector2 deltaPosition = GetDeltaPosition();
    // Movement events use button index -1 and fire only when the position changed since the last
    // frame.
    if (deltaPosition != Vector2.zero) {
      MouseButtonInfo info = new MouseButtonInfo(
          -1,
          Input.mousePosition,
          deltaPosition);
      FireMouseMove(info);
    }

    previousMousePosition = Input.mousePosition;
  }

  void VerifyMouseButtonUp(int buttonIndex) {
    if (Input.GetMouseButtonUp(buttonIndex)) {

      InputInfo info;
      if (infoForMouseDownDictionary.TryGetValue(buttonIndex, out info)) {
        int frameInitial = info.frame;

        int frameDuration = Time.frameCount - frameInitial;

        // The tap fires before the up event, and only when a press was recorded.
        if (tapMaxFrameDuration >= frameDuration && MouseRemainedStationary(info.position, Input.mousePosition, radius)) {
          MouseButtonInfo tapInfo = new MouseButtonInfo(
              buttonIndex,
              Input.mousePosition,
              GetDeltaPosition());
          FireMouseButtonTap(tapInfo);
        }

        infoForMouseDownDictionary.Remove(buttonIndex);

      }

      // Up fires on every release, even when no press record existed to test for a tap.
      MouseButtonInfo upInfo = new MouseButtonInfo(
          buttonIndex,
          Input.mousePosition,
          GetDeltaPosition());
      FireMouseButtonUp(upInfo);
    }
  }

  void VerifyMouseButtonDown(int buttonIndex) {

    if (Input.GetMouseButtonDown(buttonIndex)) {

      InputInfo info = new InputInfo(
          buttonIndex,
          Input.mousePosition
      );
      // The indexer overwrites any earlier record for the button instead of throwing on a
      // duplicate key.
      infoForMouseDownDictionary[buttonIndex] = info;

      MouseButtonInfo mouseInfo = new MouseButtonInfo(
          buttonIndex,
          Input.mousePosition,
          GetDeltaPosition()
      );
      FireMouseButtonDown(mouseInfo);
    }
  }

  void VerifyMouseButton(int buttonIndex) {
    // Fires every frame the button is held, so listeners get a drag stream even while the pointer
    // stays still, with a zero delta.
    if (Input.GetMouseButton(buttonIndex)) {
      MouseButtonInfo mouseInfo = new MouseButtonInfo(
          buttonIndex,
          Input.mousePosition,
          GetDeltaPosition()
      );
      FireMouseButtonDrag(mouseInfo);
    }
  }

  void VerifyMouseScrollWheel() {
    if (Input.mouseScrollDelta != Vector2.zero) {
      FireMouseScrollWheel(Input.mouseScrollDelta);
    }
  }

  //// <summary>/// Checks that the mouse is currently
  //within the circle bounds defined
  //by two properties: a center <paramref name="initialPosition"/>
  //and a <paramref name="radius"/>
  //(which is essentially how much the mouse can
  //move away from the center of the circle
  //before returning false)/// </summary>
  bool MouseRemainedStationary(Vector2 initialPosition, Vector2 currentPosition, float radius) {
    // Squared lengths avoid a square root. An offset of (6,8) has squared length 100, equal to
    // radius 10 squared, so it still counts as stationary.
    bool positionRemains = (currentPosition - initialPosition).sqrMagnitude <= radius * radius;

    return positionRemains;
  }

  void FireMouseButtonDown(MouseButtonInfo mouseButtonInfo) {
    if (OnMouseButtonDown != null) {
      OnMouseButtonDown(mouseButtonInfo);
    }
  }

  void FireMouseButtonDrag(MouseButtonInfo mouseButtonInfo) {
    if (OnMouseButtonDrag != null) {
      OnMouseButtonDrag(mouseButtonInfo);
    }
  }

  void FireMouseButtonUp(MouseButtonInfo mouseButtonInfo) {
    if (OnMouseButtonUp != null) {
      OnMouseButtonUp(mouseButtonInfo);
    }
  }

  void FireMouseButtonTap(MouseButtonInfo mouseButtonInfo) {
    if (OnMouseButtonTap != null) {
      OnMouseButtonTap(mouseButtonInfo);
    }
  }

  void FireMouseMove(MouseButtonInfo mouseButtonInfo) {
    if (OnMouseMove != null) {
      OnMouseMove(mouseButtonInfo);
    }
  }

  void FireMouseScrollWheel(Vector2 mouseScrollDelta) {
    if (OnMouseScrollWheel != null) {
      OnMouseScrollWheel(mouseScrollDelta);
    }
  }

  Vector2 GetDeltaPosition() {
    if (previousMousePositionNotSet) {
      previousMousePositionNotSet = false;
      previousMousePosition = Input.mousePosition;
    }

    return (Vector2)Input.mousePosition - previousMousePosition;
  }

} //class
} //namespace
