/*
 * Touch version of the input events, keyed by finger id instead of button number. Each frame it
 * walks the active touches: the Ended phase produces a tap and an end, Began produces a begin, and
 * Moved produces a move. All of these share one payload built from the touch's current position. A
 * tap needs the finger lifted within 10 frames, with both its total travel and its last frame's
 * movement inside the touch's own contact radius.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CaltaLia
{
	public class FenlanoTouchInput : FenlanoInput 
	{
		protected int tapMaxFrameDuration = 10;
		protected Dictionary<int, InputPayload> mousePressedDetailsDictionary = new Dictionary<int, InputPayload>();
		protected Dictionary<int, bool> inputBeginOutsideUIDictionary = new Dictionary<int, bool>();

		bool FingerRemainedStationary(Vector2 initialPosition, Touch touch, float radius) {
			bool remainedStationary = (touch.position - initialPosition).sqrMagnitude <= radius * radius;
			bool remainedStationary2 = touch.deltaPosition.sqrMagnitude < radius * radius;
			return remainedStationary && remainedStationary2;
		}

		protected override void ProcessInput()
		{			
			for (int touchNum = 0; touchNum < Input.touchCount; ++touchNum) {
				Touch touch = Input.GetTouch(touchNum); 
				// A touch over UI returns from the whole method, so that touch and every touch
				// after it in this frame's list go unprocessed.
				if (UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId)) { return; }

				// Built before the phase checks and reused, so begin, move, end and tap all report
				// the touch's current position and this frame's stamp.
				InputPayload payload = new InputPayload (InputPayload.InputType.TOUCH, touch.fingerId, touch.position);
				if (touch.phase == UnityEngine.TouchPhase.Ended) {
					InputPayload initialTouch;
					if (mousePressedDetailsDictionary.TryGetValue (touch.fingerId, out initialTouch)) {
						int beginFrame = initialTouch.frame;
						int deltaFrame = Time.frameCount - beginFrame;
						// The allowed radius grows with the reported uncertainty. Radius 20 with
						// variance 5 gives 30, so the squared limit is 900.
						if (tapMaxFrameDuration >= deltaFrame && FingerRemainedStationary (initialTouch.Position, touch, touch.radius + (touch.radiusVariance * 2))) {
							DispatchTap (payload);
						}
						Debug.Log ("touch.radius:" + touch.radius + " - touch.radiusVariance:" + touch.radiusVariance);
						mousePressedDetailsDictionary.Remove (touch.fingerId);
					}

					bool inputBeginOutsideUI;
					if (inputBeginOutsideUIDictionary.TryGetValue (touch.fingerId, out inputBeginOutsideUI) && inputBeginOutsideUI) {
						inputBeginOutsideUIDictionary.Remove (touch.fingerId);
						DispatchInputEnd (payload);
					}
				}

				if (touch.phase == UnityEngine.TouchPhase.Began) {
					mousePressedDetailsDictionary [touch.fingerId] = payload;
					inputBeginOutsideUIDictionary [touch.fingerId] = true;
					DispatchInputBegin (payload);
				}

				bool inputBeginStartedOutsideUI;
				// Unlike the mouse version, a move is raised only on frames where the finger
				// actually moved, not while it rests in place.
				if (touch.phase == UnityEngine.TouchPhase.Moved && inputBeginOutsideUIDictionary.TryGetValue(touch.fingerId, out inputBeginStartedOutsideUI) && inputBeginStartedOutsideUI) {
					DispatchInputMove (payload);
				}
			}
		}
	}
}
