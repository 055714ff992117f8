/*
 * Raises key events for an explicit list of tracked keys. Each frame it checks every tracked key
 * for down, held and up, in that order. A key pressed this frame therefore gets OnKeyDown and then
 * OnKeyStay in the same Update. Only keys passed to AddTrackedKey are ever checked.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CaltaLia
{
	public class KeyboardInput : MonoBehaviour
	{
		public delegate void KeyDownHandler(KeyCode keyCode);
		public event KeyDownHandler OnKeyDown;
		public delegate void KeyStayHandler(KeyCode keyCode);
		public event KeyStayHandler OnKeyStay;
		public delegate void KeyUpHandler(KeyCode keyCode);
		public event KeyUpHandler OnKeyUp;

		private List<KeyCode> observedKeys = new List<KeyCode>();


		void Update () {
			foreach (KeyCode keyCode in observedKeys) {
				VerifyKeyDown (keyCode);
				VerifyKeyStay (keyCode);
				VerifyKeyUp (keyCode);
			}
		}

		/// <summary>
		/// Duplicates are not filtered, so a key added twice fires each of its events twice per
		/// frame.
		/// </summary>
		public void AddTrackedKey (KeyCode keyCode) {
			observedKeys.Add(keyCode);
		}

		/// <summary>
		/// Swaps in a new empty list instead of clearing the old one.
		/// </summary>
		public void ResetTrackedKeys () {
			observedKeys = new List<KeyCode>();
		}

		private void VerifyKeyDown (KeyCode keyCode) {
			if (Input.GetKeyDown (keyCode)) {
				FireKeyDown(keyCode);
			}
		}		

		private void VerifyKeyStay (KeyCode keyCode) {
			if (Input.GetKey(keyCode)) {
				FireKeyStay(keyCode);
			}
		}		

		private void VerifyKeyUp (KeyCode keyCode) {
			if (Input.GetKeyUp (keyCode)) {
				FireKeyUp(keyCode);
			}
		}		

		private void FireKeyDown (KeyCode keyCode) {
			if (OnKeyDown != null) {
				OnKeyDown(keyCode);
			}
		}		
		
		private void FireKeyUp (KeyCode keyCode) {
			if (OnKeyUp != null) {
				OnKeyUp(keyCode);
			}
		}			

		private void FireKeyStay(KeyCode keyCode) {
			if (OnKeyStay != null) {
				OnKeyStay(keyCode);
			}
		}
	}
}
