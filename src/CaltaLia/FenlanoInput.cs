/*
 * Base component that polls input once per frame through ProcessInput, which subclasses override,
 * and turns it into begin, move, end and tap events that carry an InputPayload. Subclasses raise
 * these events only through the protected Dispatch methods, which skip the call when no handler is
 * subscribed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CaltaLia
{
	public class FenlanoInput : MonoBehaviour
	{
		public delegate void InputBegin(InputPayload payload);
		public event InputBegin OnInputBegin;

		public delegate void InputMove(InputPayload payload);
		public event InputMove OnInputMove;

		public delegate void InputEnd(InputPayload payload);
		public event InputEnd OnInputEnd;

		public delegate void Tap(InputPayload payload);
		public event Tap OnTap;

		protected virtual void DispatchTap(InputPayload payload)
		{
			if (OnTap != null) {
				OnTap (payload);
			}
		}

		protected virtual void DispatchInputBegin(InputPayload payload)
		{
			if (OnInputBegin != null) {
				OnInputBegin (payload);
			}
		}

		protected virtual void DispatchInputMove(InputPayload payload)
		{
			if (OnInputMove != null) {
				OnInputMove (payload);
			}
		}

		protected virtual void DispatchInputEnd(InputPayload payload)
		{
			if (OnInputEnd != null) {
				OnInputEnd (payload);
			}
		}

		/// <summary>
		/// Unity calls this every frame. The base ProcessInput does nothing, so a bare FenlanoInput
		/// never raises an event.
		/// </summary>
		void Update()
		{
			ProcessInput ();
		}

		protected virtual void ProcessInput() {
			
		}
	}
}
