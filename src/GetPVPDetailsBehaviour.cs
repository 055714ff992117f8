/*
 * Binds the GetPVP input window to BackendTest. OnEnable copies the stored values into the
 * controls, and Update parses the controls back every frame. Text that fails to parse leaves the
 * stored value unchanged and tints the field's graphic pink until it parses again.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

public class GetPVPDetailsBehaviour : MonoBehaviour
{
	public InputField inputLevelID;
	public InputField inputLevelVersion;
	public Dropdown inputSphereTier;
	public InputField inputTime;
	public InputField inputAverageResult;
	private Color errorColor = new Color(1.0f, 0.6f, 0.6f);

	private void OnEnable()
	{
		if (BackendTest.isPresent)
		{
			inputLevelID.text = BackendTest.Instance.levelID.ToString();
			inputLevelVersion.text = BackendTest.Instance.levelVersion.ToString();
			// The dropdown index is zero-based and the tier is one-based: tier 1 shows as index 0,
			// and Update adds 1 back.
			inputSphereTier.value = BackendTest.Instance.sphereTier - 1;
			inputTime.text = BackendTest.Instance.timeInMilliseconds.ToString();
			inputAverageResult.text = BackendTest.Instance.averageResult.ToString();
		}
	}

	private void Update()
	{
		if (BackendTest.isPresent)
		{
			// The current value is passed both as the fallback and as the out target, so a failed
			// parse writes the same value back.
			ProcessInputFieldInt(inputLevelID, out BackendTest.Instance.levelID, BackendTest.Instance.levelID);
			ProcessInputFieldInt(inputLevelVersion, out BackendTest.Instance.levelVersion, BackendTest.Instance.levelVersion);
			BackendTest.Instance.sphereTier = (byte) (inputSphereTier.value + 1);
			ProcessInputFieldInt(inputTime, out BackendTest.Instance.timeInMilliseconds, BackendTest.Instance.timeInMilliseconds);
			ProcessInputFieldFloat(inputAverageResult, out BackendTest.Instance.averageResult, BackendTest.Instance.averageResult);
		}
	}

	/// <summary>
	/// targetValue is assigned first because C# requires an out parameter to be set on every path.
	/// errorColor marks unparsable text and white marks valid text.
	/// </summary>
	private void ProcessInputFieldInt(InputField inputField, out int targetValue, int currentValue)
	{
		targetValue = currentValue;

		int result = 0;
		if (int.TryParse(inputField.text, out result))
		{
			targetValue = result;
			inputField.targetGraphic.color = Color.white;
		}
		else
		{
			inputField.targetGraphic.color = errorColor;
		}
	}

	private void ProcessInputFieldFloat(InputField inputField, out float targetValue, float currentValue)
	{
		targetValue = currentValue;

		float result = 0;
		// float.TryParse uses the current culture, as ToString in OnEnable does, so the decimal
		// separator it accepts depends on the device locale.
		if (float.TryParse(inputField.text, out result))
		{
			targetValue = result;
			inputField.targetGraphic.color = Color.white;
		}
		else
		{
			inputField.targetGraphic.color = errorColor;
		}
	}
}
