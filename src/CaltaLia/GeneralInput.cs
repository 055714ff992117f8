/*
 * Lazily builds input components on one shared GameObject named "GeneralInput", which is itself
 * created on first use. Each accessor returns its cached component if it exists. Otherwise it adds
 * a new component when the matching InputConfig flag is on, or returns null when it is off. The
 * flag is read only until the component exists, so switching it off later still returns the
 * existing component.
 */
using UnityEngine;

namespace CaltaLia
{
	public static class GeneralInput
	{
		private static KeyboardInput _keyboardInput;
		private static MouseInput _mouseInput;
		private static TouchInput _touchInput;
		private static DPadInput _dPadInput;
		private static GameObject _parentObject;

		public static KeyboardInput keyboardInput {
			get {
				if (_keyboardInput != null) {
					return _keyboardInput;
				}

				if (InputConfig.useKeyboardInput) {
					_keyboardInput = parentObject.AddComponent<KeyboardInput>();
					return _keyboardInput;
				}
					
				return null;
			}
		}

		public static MouseInput mouseInput {
			get {
				if (_mouseInput != null) {
					return _mouseInput;
				}

				if (InputConfig.useMouseInput) {
					_mouseInput = parentObject.AddComponent<MouseInput>();
					return _mouseInput;
				}

				return null;
			}
		}

		public static TouchInput touchInput {
			get {
				if (_touchInput != null) {
					return _touchInput;
				}

				if (InputConfig.useTouchInput) {
					_touchInput = parentObject.AddComponent<TouchInput>();
					return _touchInput;
				}

				return null;
			}
		}

		public static DPadInput dPadInput {
			get {
				if (_dPadInput != null) {
					return _dPadInput;
				}

				if (InputConfig.useDPadInput) {
					_dPadInput = parentObject.AddComponent<DPadInput>();
					return _dPadInput;
				}

				return null;
			}
		}

		/// <summary>
		/// Unity's overloaded == reports a destroyed object as null, so after the object is
		/// destroyed the next access creates a fresh one.
		/// </summary>
		private static GameObject parentObject {
			get {
				if (_parentObject == null) {
					_parentObject = new GameObject ("GeneralInput");
				}

				return _parentObject;
			}
		}
	}
}
