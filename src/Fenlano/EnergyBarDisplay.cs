/*
 * Shows an amount as a number and as filled units of a UnitBar sized to maxAmount, and blinks the
 * next unit to fill. While a next upgrade is previewed, the bar gets one extra unit that blinks as
 * the last unit. It redraws only when a value changes or a refresh is forced.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaLia;
using TMPro;

namespace Fenlano {

public class EnergyBarDisplay : UIItem {

	public Image icon;
	public TextMeshProUGUI value;
	public UnitBar unitBar;
	int amount = -1;
	int maxAmount = -1;
	bool showingNextUpgrade;

	void OnDisable () {
		unitBar.StopBlinking();
	}

	public void UpdateValues (int amount, int maxAmount, bool forceRefresh = false) {
		// Callers pass maxAmount without the preview unit, so it is added back here. For example,
		// 4 with the preview shown becomes 5, matching the stored value and skipping a needless
		// refresh.
		if (showingNextUpgrade) {
			maxAmount++;
		}
		if (this.amount != amount || this.maxAmount != maxAmount || forceRefresh) {
			this.amount = amount;
			this.maxAmount = maxAmount;
			Refresh();
		}
	}

	public void ShowNextUpgrade () {
		// The flag guard makes the extra unit be added, or removed in HideNextUpgrade, only once
		// however often these are called.
		if (!showingNextUpgrade) {
			showingNextUpgrade = true;
			maxAmount++;
			Refresh();
		}
	}

	public void HideNextUpgrade () {
		if (showingNextUpgrade) {
			showingNextUpgrade = false;
			maxAmount--;
			Refresh();
		}
	}

	public void Refresh () {
		value.text = amount.ToString();
		unitBar.SetNumberOfUnits(maxAmount);
		unitBar.SetValue(amount);
		unitBar.BlinkNextUnit(0.4f);
		if (showingNextUpgrade) {
			unitBar.BlinkLastUnit(0.4f);
		}
		else {
			unitBar.StopBlinkingLastUnit();
		}
		// Forces the layout to update in this frame so the new text and unit count are measured at
		// once.
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
	}
}

}
