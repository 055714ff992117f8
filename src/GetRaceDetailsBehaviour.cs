/*
 * Keeps BackendTest.RaceID in step with a single text field. The field is filled when the window
 * opens and parsed back every frame; unparsable text keeps the previous ID and tints the field.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

public class GetRaceDetailsBehaviour : MonoBehaviour
{
	public InputField inputRaceID;
	private Color errorColor = new Color(1.0f, 0.6f, 0.6f);

	private void OnEnable()
	{
		if (BackendTest.isPresent)
		{
			inputRaceID.text = BackendTest.Instance.RaceID.ToString();
		}
	}

	private void Update()
	{
		if (BackendTest.isPresent)
		{
			ProcessInputFieldLong(inputRaceID, out BackendTest.Instance.RaceID, BackendTest.Instance.RaceID);
		}
	}

	/// <summary>
	/// Parses as long, so IDs beyond int range are accepted.
	/// </summary>
	private void ProcessInputFieldLong(InputField inputField, out long targetValue, long currentValue)
	{
		targetValue = currentValue;

		long result = 0;
		if (long.TryParse(inputField.text, out result))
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
