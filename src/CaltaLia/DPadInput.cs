/*
 * Turns on-screen directional controls into one Vector2 each frame and raises OnDPad with it.
 * Buttons and sliders register themselves into static slots by direction, so every DPadInput
 * instance shares them and a later registration for a slot replaces the earlier one. Update reads
 * Fenlano.GameConfig.INPUT_TYPE to choose buttons or sliders. For any other type, input keeps its
 * previous value, but the event still fires every frame.
 */
using UnityEngine;

namespace CaltaLia
{
	public class DPadInput : MonoBehaviour
	{
		public delegate void DPadHandler(Vector2 dPadInput);
		public event DPadHandler OnDPad;

		/// <summary>
		/// Public and kept between frames, so subscribers and readers see the last computed vector
		/// even when neither input type matched.
		/// </summary>
		public Vector2 input = Vector2.zero;

		public enum Direction
		{
			up = 0,
			down = 1,
			left = 2,
			right = 3
		}

		private static DPadButton buttonUp;
		private static DPadButton buttonDown;
		private static DPadButton buttonLeft;
		private static DPadButton buttonRight;


		public static void RegisterButton (DPadButton button, Direction direction) {
			switch (direction) {
			case Direction.up:
				buttonUp = button;
				break;
			case Direction.down:
				buttonDown = button;
				break;
			case Direction.left:
				buttonLeft = button;
				break;
			case Direction.right:
				buttonRight = button;
				break;
			}
		}

		private static DPadSlider sliderUpDown;
		private static DPadSlider sliderLeftRight;

		/// <summary>
		/// Up and down share one slider slot; left, right and any other value go to the other slot.
		/// </summary>
		public static void RegisterSlider (DPadSlider slider, Direction direction) {
			if (direction == Direction.up || direction == Direction.down) {
				sliderUpDown = slider;
			} else {
				sliderLeftRight = slider;
			}
		}

		void Update () {
			if (Fenlano.GameConfig.INPUT_TYPE == Fenlano.Control.DPAD_BUTTONS) {
				input = GetDPadButtonsInput ();
			} else if (Fenlano.GameConfig.INPUT_TYPE == Fenlano.Control.DPAD_SLIDERS) {
				input = GetDPadSlidersInput ();
			}

			FireDPadEvent (input);
		}

		/// <summary>
		/// Adds the two slider vectors as they are, with no clamping or normalising; an empty slot
		/// adds nothing, so with no sliders the result is zero.
		/// </summary>
		private Vector2 GetDPadSlidersInput () {
			Vector2 input = Vector2.zero;

			if (sliderUpDown != null) {
				input += sliderUpDown.GetValue ();
			}

			if (sliderLeftRight != null) {
				input += sliderLeftRight.GetValue ();
			}

			return input;
		}

		/// <summary>
		/// Pressed buttons are summed, so opposites cancel: up plus down gives y = 0, while up plus
		/// right gives (1, 1), whose magnitude is about 1.41, not 1.
		/// </summary>
		private Vector2 GetDPadButtonsInput () {
			Vector2 input = Vector2.zero;

			if (buttonUp != null && buttonUp.IsPressed()) {
				input += Vector2.up;
			}

			if (buttonDown != null && buttonDown.IsPressed ()) {
				input += Vector2.down;
			}

			if (buttonLeft != null && buttonLeft.IsPressed()) {
				input += Vector2.left;
			}

			if (buttonRight != null && buttonRight.IsPressed()) {
				input += Vector2.right;
			}

			return input;
		}

		/// <summary>
		/// Same summing rule as the buttons, but read from the keyboard arrow keys.
		/// </summary>
		private Vector2 GetArrowKeysInput () {
			Vector2 input = Vector2.zero;

			if (Input.GetKey (KeyCode.UpArrow)) {
				input += Vector2.up;
			}

			if (Input.GetKey (KeyCode.DownArrow)) {
				input += Vector2.down;
			}

			if (Input.GetKey (KeyCode.LeftArrow)) {
				input += Vector2.left;
			}

			if (Input.GetKey (KeyCode.RightArrow)) {
				input += Vector2.right;
			}

			return input;
		}

		private bool IsPressed(Direction direction)
		{
			switch (direction) {
			case Direction.up:
				if (buttonUp != null && buttonUp.IsPressed()) {
					return true;
				}
				break;
			case Direction.down:
				if (buttonDown != null && buttonDown.IsPressed()) {
					return true;
				}
				break;
			case Direction.left:
				if (buttonLeft != null && buttonLeft.IsPressed()) {
					return true;
				}
				break;
			case Direction.right:
				if (buttonRight != null && buttonRight.IsPressed()) {
					return true;
				}
				break;
			}

			return false;
		}

		/// <summary>
		/// The null check lets Update run with no subscribers without throwing.
		/// </summary>
		private void FireDPadEvent (Vector2 dPadInput) {
			if (OnDPad != null) {
				OnDPad(dPadInput);
			}
		}
	}
}
