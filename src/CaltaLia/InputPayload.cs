/*
 * Value describing one input event: the device kind, the button or finger id, the screen position,
 * and the frame it was created in. The frame is stamped from Time.frameCount, so callers can
 * measure press duration.
 */
using UnityEngine;
namespace CaltaLia
{
	public struct InputPayload {
		public enum InputType { TOUCH, MOUSE, KEYBOARD }
		public int frame;

		public InputPayload (InputType type, int id, Vector2 position)
		{
			Type = type;
			Id = id;
			Position = position;
			frame = Time.frameCount;
		}

		public InputType Type { get; private set; }

		public int Id  { get; private set; }

		public Vector2 Position { get; private set; }
	}
}
