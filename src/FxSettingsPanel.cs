/*
 * Debug panel that edits static tuning values on Gameplay. Start copies them into input fields and
 * OnButtonSet parses the fields back into Gameplay. OnButtonSize switches the panel between a
 * collapsed 290x40 rect and an expanded 290x170 rect.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlano;

public class FxSettingsPanel : MonoBehaviour
{
	#region public members

	public InputField DintensityLimit;

	public InputField DshkDurationMin;
	public InputField DshkDurationMax;
	public InputField DshkMagnitudeMin;
	public InputField DshkMagnitudeMax;

	public InputField DpartScaleMin;
	public InputField DpartScaleMax;

	#endregion

	private RectTransform rectTransform;
	private bool shown;

	#region unity events

	public void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		// Starts collapsed, matching shown being false.
		rectTransform.sizeDelta = new Vector2(290, 40);

		DintensityLimit.text = Gameplay.DintensityLimit.ToString();

		DshkDurationMin.text = Gameplay.DshkDurationMin.ToString();
		DshkDurationMax.text = Gameplay.DshkDurationMax.ToString();
		DshkMagnitudeMin.text = Gameplay.DshkMagnitudeMin.ToString();
		DshkMagnitudeMax.text = Gameplay.DshkMagnitudeMax.ToString();

		DpartScaleMin.text = Gameplay.DpartScaleMin.ToString();
		DpartScaleMax.text = Gameplay.DpartScaleMax.ToString();
	}

	#endregion

	#region event handlers

	public void OnButtonSet()
	{
		// float.Parse throws a FormatException on text that is not a number; assignments made
		// earlier in this method stay applied.
		Gameplay.DintensityLimit = float.Parse(DintensityLimit.text);

		Gameplay.DshkDurationMin = float.Parse(DshkDurationMin.text);
		Gameplay.DshkDurationMax = float.Parse(DshkDurationMax.text);
		Gameplay.DshkMagnitudeMin = float.Parse(DshkMagnitudeMin.text);
		Gameplay.DshkMagnitudeMax = float.Parse(DshkMagnitudeMax.text);

		Gameplay.DpartScaleMin = float.Parse(DpartScaleMin.text);
		Gameplay.DpartScaleMax = float.Parse(DpartScaleMax.text);
	}

	public void OnButtonSize()
	{
		shown = !shown;
		rectTransform.sizeDelta = shown ? new Vector2(290, 170) : new Vector2(290, 40);
	}

	#endregion
}
