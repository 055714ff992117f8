/*
 * Shows an upgrade level as a five-unit bar filled to amount, next to a separate number,
 * showValue. Previewing the next upgrade blinks the next empty unit and, when a valueDiff label is
 * assigned, shows "(+diff)". Every refresh rebuilds the bar's units.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaLia;
using TMPro;

namespace Fenlano {
public class UpgradeBarDisplay : UIItem {

	public Image icon;
	public UnitBar unitBar;
	public TextMeshProUGUI value;
	public TextMeshProUGUI valueDiff;
	int amount = -1;
	/// <summary>
	/// Fixed at 5, since no method here changes it.
	/// </summary>
	int maxAmount = 5;
	int showValue;
	int showDiff;
	bool showingNextUpgrade;

	void OnDisable () {
		unitBar.StopBlinking();
	}

	public void UpdateValues (int amount, int showValue, bool forceRefresh = false) {
		// Only a change in amount or showValue, or a forced refresh, triggers a redraw.
		if (this.amount != amount || this.showValue != showValue || forceRefresh) {
			this.amount = amount;
			this.showValue = showValue;
			Refresh();
		}
	}

	public void ShowNextUpgrade (int showDiff = 0) {
		if (!showingNextUpgrade) {
			// The diff is taken only when the preview starts. A repeat call while the preview is
			// shown keeps the earlier diff.
			this.showDiff = showDiff;
			showingNextUpgrade = true;
			Refresh();
		}
	}

	public void HideNextUpgrade () {
		if (showingNextUpgrade) {
			showingNextUpgrade = false;
			Refresh();
		}
	}

	public void Refresh () {
		value.text = showValue.ToString();
		// Rebuilding the units also stops their blinks. BlinkNextUnit or StopBlinkingNextUnit
		// below then sets the preview state again.
		unitBar.SetNumberOfUnits(maxAmount);
		unitBar.SetValue(amount);
		if (showingNextUpgrade) {
			unitBar.BlinkNextUnit(0.5f);
			if (valueDiff != null) {
				valueDiff.gameObject.SetActive(true);
				valueDiff.text = string.Format("(+{0})", showDiff);
			}
		}
		else {
			unitBar.StopBlinkingNextUnit();
			if (valueDiff != null) {
				valueDiff.gameObject.SetActive(false);
			}
		}
		// Forces the layout to update now, so the label's new size takes effect in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
	}
}

}
