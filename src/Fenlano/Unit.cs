/*
 * One cell of a UnitBar, drawn by a UIAngledImage. Its color can be set directly or made to
 * alternate between two colors by a coroutine. Every toggle on every instance raises the static
 * OnUnitBlink.
 */
using System.Collections;
using System;
using CaltaLia;
using UnityEngine;

namespace Fenlano {

public class Unit : MonoBehaviour {

	/// <summary>
	/// Static, so a listener hears toggles from all units. The argument is true when the unit
	/// switched to its on color.
	/// </summary>
	public static event Action<bool> OnUnitBlink;

	public UIAngledImage rend;

	/// <summary>
	/// Cached on first access so GetComponent runs once.
	/// </summary>
	RectTransform _rectTransform;
	public RectTransform rectTransform {
		get {
			if (_rectTransform == null) {
				_rectTransform = GetComponent<RectTransform>();
			}
			return _rectTransform;
		}
	}

	IEnumerator changeColorEnumerator;
	/// <summary>
	/// Kept across SetBlinking calls and not reset when blinking restarts.
	/// </summary>
	bool turnedOn = true;

	public void SetColor (Color targetColor) {
		rend.SetColor(targetColor);
	}

	public void SetBlinking (bool blinking, Color? offColor = null, Color? onColor = null, float interval = 0.5f) {
		// Unity cannot start coroutines on inactive objects, so this call returns without changing
		// the color.
		if (!gameObject.activeInHierarchy) { return; }

		if (blinking) {
			if (offColor == null) { offColor = Color.black; }
			if (onColor == null) { onColor = Color.white; }

			// Stops any earlier coroutine so that only one alternates this unit's color.
			StopChangeColorCoroutine();
			rend.SetColor(onColor.Value);

			changeColorEnumerator = DoChangeColor(onColor.Value, offColor.Value, interval);
			StartCoroutine(changeColorEnumerator);
		}
		else {
			StopChangeColorCoroutine();
			rend.SetColor(offColor.Value);
		}
	}

	void StopChangeColorCoroutine () {
		if (changeColorEnumerator != null) {
			StopCoroutine(changeColorEnumerator);
			changeColorEnumerator = null;
		}
	}

	IEnumerator DoChangeColor (Color onColor, Color offColor, float interval) {
		while (true) {
			// The wait comes first, so the on color set by SetBlinking holds for a full interval
			// before the first switch.
			yield return new WaitForSeconds(interval);

			if (turnedOn) {
				rend.SetColor(offColor);
				turnedOn = false;
				if (OnUnitBlink != null) {
					OnUnitBlink(turnedOn);
				}
			}
			else {
				rend.SetColor(onColor);
				turnedOn = true;
				if (OnUnitBlink != null) {
					OnUnitBlink(turnedOn);
				}
			}
		}
	}
}

}
