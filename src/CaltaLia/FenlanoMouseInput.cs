/*
 * Mouse version of the input events, checking buttons 0 to 2 every frame. A button-down stores its
 * payload, whose frame stamp marks the press, and flags the button as begun. While the button is
 * held it raises a move every frame, and on release it raises a tap if the press was short and
 * still, then an end. Both dictionaries are keyed by button number and carry this state between
 * frames.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CaltaLia
{
	public class FenlanoMouseInput : FenlanoInput 
	{
		protected int tapMaxFrameDuration = 20;
		protected int radius = 10;
		protected Dictionary<int, InputPayload> mousePressedDetailsDictionary = new Dictionary<int, InputPayload>();
		protected Dictionary<int, bool> inputBeginOutsideUIDictionary = new Dictionary<int, bool>();

		/// <summary>
		/// Compares squared distance with squared radius to avoid a square root. With radius 10, a
		/// press at (100,100) released at (106,108) gives 36+64=100, which still counts as
		/// stationary.
		/// </summary>
		bool MouseRemainedStationary(Vector2 initialPosition, Vector2 currentPosition, float radius) {
			bool remainedStationary = (currentPosition - initialPosition).sqrMagnitude <= radius * radius;
			return remainedStationary;
		}

		protected override void ProcessInput()
		{
			// While the pointer is over a UI element, the whole frame is skipped for every button,
			// so no begin, move, end or tap comes from it.
			if (UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) { return;  }
				
			for (int mouseNum = 0; mouseNum < 3; ++mouseNum) {
				// Release is handled before press, so a stored press is consumed before a new
				// press in the same frame could overwrite it.
				if (Input.GetMouseButtonUp (mouseNum)) {
					InputPayload payload;
					if (mousePressedDetailsDictionary.TryGetValue (mouseNum, out payload)) {
						int beginFrame = payload.frame;
						int deltaFrame = Time.frameCount - beginFrame;
						// A tap needs at most 20 frames between press and release (pressed at
						// frame 100 and released at 120 still qualifies) and a release position
						// within radius of the press position.
						if (tapMaxFrameDuration >= deltaFrame && MouseRemainedStationary(payload.Position, Input.mousePosition, radius)) {
							payload = new InputPayload (InputPayload.InputType.MOUSE, mouseNum, Input.mousePosition);
							DispatchTap (payload);
						}

						mousePressedDetailsDictionary.Remove (mouseNum);
					}

					bool inputBeginOutsideUI;
					if (inputBeginOutsideUIDictionary.TryGetValue (mouseNum, out inputBeginOutsideUI) && inputBeginOutsideUI) {
						payload = new InputPayload (InputPayload.InputType.MOUSE, mouseNum, Input.mousePosition);
						inputBeginOutsideUIDictionary.Remove (mouseNum);
						DispatchInputEnd (payload);
					}
				}

				if (Input.GetMouseButtonDown (mouseNum)) {
					InputPayload payload = new InputPayload (InputPayload.InputType.MOUSE, mouseNum, Input.mousePosition);
					mousePressedDetailsDictionary [mouseNum] = payload;
					inputBeginOutsideUIDictionary [mouseNum] = true;
					DispatchInputBegin (payload);
				}

				bool inputBeginStartedOutsideUI;
				// Move fires on every frame the button is held after a begin, including the frame
				// of the press itself, whether or not the pointer moved.
				if (Input.GetMouseButton(mouseNum) && inputBeginOutsideUIDictionary.TryGetValue(mouseNum, out inputBeginStartedOutsideUI) && inputBeginStartedOutsideUI) {
					InputPayload payload = new InputPayload(InputPayload.InputType.MOUSE, mouseNum, Input.mousePosition);
					DispatchInputMove (payload);
				}
			}
		}
	}
}
