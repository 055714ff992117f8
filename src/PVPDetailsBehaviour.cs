/*
 * Binds the PVP window to BackendTest. OnEnable loads the match ID, retries, result and status
 * into the controls. Update parses ID and retries back and takes the result from its dropdown
 * every frame. The status dropdown is only set on enable, and its value decides whether the result
 * can be edited.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

using Fenlano;

public class PVPDetailsBehaviour : MonoBehaviour
{
	public InputField inputPVPID;
	public InputField inputRetires;
	public Dropdown inputResult;
	public Dropdown inputStatus;
	private Color errorColor = new Color(1.0f, 0.6f, 0.6f);

	private void OnEnable()
	{
		if (BackendTest.isPresent)
		{
			inputPVPID.text = BackendTest.Instance.pvpID.ToString();
			inputRetires.text = BackendTest.Instance.pvpRetries.ToString();
			// Dropdown indices map straight to the enums' integer values, so the option order must
			// match the enum order.
			inputResult.value = (int)BackendTest.Instance.pvpResult;
			inputStatus.value = (int)BackendTest.Instance.pvpStatus;
			// The result is editable only when the status is Completed, which
			// OperationButtonsBehaviour.CompletePVP sets before opening this window.
			inputResult.interactable = (BackendTest.Instance.pvpStatus == BackendPVPStatus.Completed);
		}
	}

	private void Update()
	{
		if (BackendTest.isPresent)
		{
			ProcessInputFieldInt(inputPVPID, out BackendTest.Instance.pvpID, BackendTest.Instance.pvpID);
			ProcessInputFieldInt(inputRetires, out BackendTest.Instance.pvpRetries, BackendTest.Instance.pvpRetries);
			// Read even while the dropdown is locked, so the reset value is what the next
			// operation sends.
			BackendTest.Instance.pvpResult = (BackendPVPResult) inputResult.value;
		}
	}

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
