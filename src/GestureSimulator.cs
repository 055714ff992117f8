/*
 * Replays a fixed upward swipe as simulated one-finger touch events in the editor and shows a
 * marker at each simulated point. Releasing the right mouse button starts the replay. Update then
 * sends one touch move per frame through BallTouchHandler and ends the touch on the last point,
 * with touches and currentTouchIdx holding the playback state.
 */
using System.Collections.Generic;
using UnityEngine;

public class GestureSimulator : MonoBehaviour
{
  public float markerWidth = 80;
  GUITexture guiTexture;
  List<Vector3> touches;
  int currentTouchIdx;
  bool simulate;

  // Use this for initialization
  void Start()
  {
    guiTexture = GetComponent<GUITexture>();
    // The marker is scaled down by the screen touch multiplier, and its inset is offset by half
    // its size so the texture is centred on its position.
    Rect pixelInset = guiTexture.pixelInset;
    pixelInset.width = markerWidth / UtilsOld.GetScreenTouchMultiplier();
    pixelInset.height = markerWidth / UtilsOld.GetScreenTouchMultiplier();
    pixelInset.x = -pixelInset.width / 2.0f;
    pixelInset.y = -pixelInset.width / 2.0f;
    guiTexture.pixelInset = pixelInset;

    createTouchList();
  }

  void Update()
  {
    if (simulate)
    {
      if (currentTouchIdx < touches.Count)
      {
        BallTouchHandler.FireOneTouchMove(touches[currentTouchIdx]);
        guiTexture.enabled = true;
        // GUITexture positions use viewport coordinates, so the pixel points are divided by the
        // screen size.
        transform.position = new Vector3(touches[currentTouchIdx].x / Screen.width, touches[currentTouchIdx].y / Screen.height, 0);
        currentTouchIdx++;
      }
      else
      {
        simulate = false;
        // Begin uses point 0, the next ten frames move through points 0 to 9, and end reuses point
        // 9.
        BallTouchHandler.FireOneTouchEnd(touches[currentTouchIdx - 1]);
      }
    }
    else
    {
      guiTexture.enabled = false;
    }

    if (Input.GetMouseButtonUp(1) && !simulate && Application.isEditor)
    {
      currentTouchIdx = 0;
      simulate = true;
      BallTouchHandler.FireOneTouchBegin(touches[currentTouchIdx]);
    }
  }

  void TwoTouchEnd(Vector3 touchPosition, float touchDistance)
  {
    if (!Application.isEditor)
    {
      return;
    }

    if (simulate)
    {
      return;
    }

    createTouchList();
    currentTouchIdx = 0;
    simulate = true;
    BallTouchHandler.FireOneTouchBegin(touches[currentTouchIdx]);
  }

  void createTouchList()
  {
    touches = new List<Vector3>();

    // simulate jump
    Vector3 touchPoint = new Vector3(Screen.width * 0.7f, Screen.height * 0, 0);

    Vector3 nextPoint = touchPoint;
    for (int i = 0; i < 10; i++)
    {
      touches.Add(nextPoint);

      // next point
      float dist = 100;
      // Ten points start at 70% of screen width on the bottom edge and rise by 100 divided by the
      // multiplier. With a multiplier of 2 they climb 50 pixels each, so the last sits at y 450.
      nextPoint += new Vector3(0, dist, 0) / UtilsOld.GetScreenTouchMultiplier();
    }
  }
}
