/*
 * Builds a row of Unit children from a prefab. The first value units are colored active and the
 * rest inactive. Up to three units can blink at once: the next to fill (index value), the current
 * one (index value−1) and the last one. The should-blink flags outlive each rebuild and recolor,
 * so SetValue can re-apply the requested blinks on fresh units. The blinkingUnit fields track only
 * the unit that is blinking now.
 */
using UnityEngine;
using CaltaLia;
using TMPro;

namespace Fenlano {
[ExecuteInEditMode]
public class UnitBar : MonoBehaviour {

	public Unit[] units;
	public Unit unitPrefab;
	public int numUnits = 5;
	public Vector2 unitSize = Vector2.one * 20;
	public int value = 1;
	public Color inactiveColor;
	public Color activeColor;
	public Color blinkNextColor;
	public Color blinkLastColor;

	int oldNumUnits;
	Vector2 oldUnitSize;
	int oldValue;

	bool shouldBlinkNextUnit;
	bool shouldBlinkCurrentUnit;
	bool shouldBlinkLastUnit;
	Unit blinkingUnitNext;
	Unit blinkingUnitCurrent;
	Unit blinkingUnitLast;

	RectTransform _rectTransform;
	public RectTransform rectTransform {
		get {
			if (_rectTransform == null) {
				_rectTransform = GetComponent<RectTransform>();
			}
			return _rectTransform;
		}
	}

	void Start () {}

	public void BlinkNextUnit (float interval = 0.5f) {
		shouldBlinkNextUnit = true;

		ClearBlinkingUnit(ref blinkingUnitNext, inactiveColor);

		// With 5 units and value 3, units[3] (the fourth) blinks. When all units are filled, there
		// is no next unit to blink.
		if (value < numUnits) {
			blinkingUnitNext = units[value];
			blinkingUnitNext.SetBlinking(true, inactiveColor, blinkNextColor, interval);
		}
	}

	public void StopBlinkingNextUnit () {
		shouldBlinkNextUnit = false;

		ClearBlinkingUnit(ref blinkingUnitNext, inactiveColor);
	}

	public void BlinkCurrentUnit (float interval = 0.1f) {
		shouldBlinkCurrentUnit = true;

		ClearBlinkingUnit(ref blinkingUnitCurrent, inactiveColor);

		// With value 3, units[2] blinks. With value 0, no unit does.
		if (value > 0 && value <= numUnits) {
			blinkingUnitCurrent = units[value - 1];
			blinkingUnitCurrent.SetBlinking(true, inactiveColor, activeColor, interval);
		}
	}

	public void StopBlinkingCurrentUnit () {
		shouldBlinkCurrentUnit = false;

		// Unlike the other stop methods, this one leaves the unit in the active color, since it
		// sits inside the filled part.
		ClearBlinkingUnit(ref blinkingUnitCurrent, activeColor);
	}

	public void BlinkLastUnit (float interval = 0.1f) {
		shouldBlinkLastUnit = true;

		ClearBlinkingUnit(ref blinkingUnitLast, inactiveColor);

		if (blinkingUnitLast == null) {
			blinkingUnitLast = units[numUnits - 1];
			blinkingUnitLast.SetBlinking(true, inactiveColor, blinkLastColor, interval);
		}
	}

	public void StopBlinkingLastUnit () {
		shouldBlinkLastUnit = false;

		ClearBlinkingUnit(ref blinkingUnitLast, inactiveColor);
	}

	public void Debug_IncreaseValue () {
		value++;
		// Wraps through 0..numUnits. With 5 units, value 5 becomes 6 % 6 = 0.
		value %= numUnits + 1;
		SetValue(value);
	}

	public void Debug_IncreaseNumUnits () {
		SetNumberOfUnits(numUnits + 1);
	}

	/// <summary>
	/// Takes the field by reference so the caller's field is nulled after the unit is stopped.
	/// </summary>
	void ClearBlinkingUnit (ref Unit blinkUnit, Color colorToSetTo) {
		if (blinkUnit == null) {
			return;
		}

		if (blinkUnit != null) {
			blinkUnit.SetBlinking(false, colorToSetTo);
		}
		blinkUnit = null;
	}
 
	void Refresh () {
		if (numUnits != oldNumUnits || oldUnitSize != unitSize || oldValue != value) {
			oldNumUnits = numUnits;
			oldUnitSize = unitSize;
			oldValue = value;

			SetNumberOfUnits(numUnits);
		}
	}

	public void SetNumberOfUnits (int newNumUnits) {
		numUnits = newNumUnits;
		// Old units are removed before a new array is built. SetValue then clamps value to the new
		// count, recolors the units and restarts the requested blinks.
		TransformUtils.DestroyImmediateChildren(transform);
		AddUnits(newNumUnits);
		SetValue(value);
	}

	public void SetDisplayValue_UNUSED (string value) {
		// Do nothing.
	}

	public string GetDisplayValue_UNUSED () {
		return string.Empty;
	}

	public void AddUnits (int numUnits) {
		// Replaces the array, so its length always equals the count just built.
		units = new Unit[numUnits];
		for (int i = 0; i < numUnits; i++) {
			Unit newUnit = Instantiate(unitPrefab);
			newUnit.name = "Unit_" + i;
			// Passing false keeps the prefab's local layout rather than its world position under
			// the new parent.
			newUnit.rectTransform.SetParent(rectTransform, false);
			newUnit.rectTransform.localScale = Vector3.one;
			newUnit.rectTransform.sizeDelta = unitSize;
			units[i] = newUnit;
		}
	}

	public void SetUnitSize (Vector2 unitSize) {
		this.unitSize = unitSize;
	}

	public void CheckBlinking () {
		if (shouldBlinkNextUnit) {
			BlinkNextUnit(0.5f);
		}

		if (shouldBlinkCurrentUnit) {
			BlinkCurrentUnit(0.1f);
		}

		if (shouldBlinkLastUnit) {
			BlinkLastUnit(0.1f);
		}
	}

	public void StopBlinking () {
		StopBlinkingNextUnit();
		StopBlinkingCurrentUnit();
		StopBlinkingLastUnit();
	}

	public void SetValue (int newValue) {
		// With 5 units, 7 is clamped to 5 and −1 to 0, keeping the index math in the blink methods
		// in range.
		value = Mathf.Clamp(newValue, 0, numUnits);

		// Blinks are cleared first because ShowValue overwrites every color. CheckBlinking then
		// restarts the blinks from the flags at the new positions.
		ClearBlinkingUnit(ref blinkingUnitNext, inactiveColor);
		ClearBlinkingUnit(ref blinkingUnitCurrent, inactiveColor);
		ClearBlinkingUnit(ref blinkingUnitLast, inactiveColor);

		ShowValue(value);
		CheckBlinking();
	}

	void ShowValue (int value) {
		InactivateAllUnits();
		for (int i = 0; i < value; i++) {
			units[i].SetColor(activeColor);
		}
	}

	void InactivateAllUnits () {
		for (int i = 0; i < units.Length; i++) {
			units[i].SetColor(inactiveColor);
		}
	}

	public int GetNumberOfUnits () {
		return numUnits;
	}

	public int GetValue () {
		return value;
	}
}

}
