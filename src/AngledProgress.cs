/*
 * Shows a fill value on an angled progress bar with a percentage label. It switches the bar's tint
 * only when the warning state changes.
 */
using UnityEngine;
using CaltaLia;
using TMPro;

public class AngledProgress : MonoBehaviour {

	public UIAngledProgress progress;
	public TextMeshProUGUI percentageField;

	protected bool showsWarning;
	protected Color normalColor = new Color(0.152f, 0.831f, 1.000f, 1.000f);
	protected Color warningColor = Color.red;

	public virtual void SetValue (float value, bool showWarning = false) {
		progress.fillValue = value;
		// The cast truncates rather than rounds, so 0.999 shows as 99%.
		percentageField.text = ((int) (value * 100)).ToString() + "%";

		// The bar's color is set only on a change of state, so repeated calls with the same flag
		// do not recolor it.
		if (showWarning && !showsWarning) {
			progress.SetColor(warningColor);
			showsWarning = true;
		}
		else if (!showWarning && showsWarning) {
			progress.SetColor(normalColor);
			showsWarning = false;
		}
	}
}
