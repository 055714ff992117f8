/*
 * Binds the race input window to BackendTest's race fields in both directions; GetInputRace packs
 * those fields for race saves. OnEnable fills every control from the stored values, and Update
 * reads them all back each frame, so edits reach the next save without a confirm step. Numeric
 * text that fails to parse keeps the previous value and tints the field. Dropdowns and the race
 * data text are copied without checks.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

public class RaceDetailsBehaviour : MonoBehaviour
{
	public InputField inputLevelID;
	public InputField inputLevelVersion;
	public Dropdown inputRaceType;
	public InputField inputTime;
	public InputField inputRespawns;
	public Dropdown inputRaceStatus;

	public Dropdown inputSphereTier;
	public Dropdown inputSphereModel;
	public InputField inputSphereSpeed;
	public InputField inputSphereHandling;
	public InputField inputSphereEnergy;

	public InputField inputRaceData;
	private Color errorColor = new Color(1.0f, 0.6f, 0.6f);

	private void OnEnable()
	{
		if (BackendTest.isPresent)
		{
			inputLevelID.text = BackendTest.Instance.Track.ToString();
			inputLevelVersion.text = BackendTest.Instance.TrackVersion.ToString();
			// For race type, race status and sphere model, the dropdown index equals the enum's
			// integer value, so each option list must follow its enum's order.
			inputRaceType.value = (int) BackendTest.Instance.RaceType;
			inputTime.text = BackendTest.Instance.Time.ToString();
			inputRespawns.text = BackendTest.Instance.Respawns.ToString();
			inputRaceStatus.value = (int)BackendTest.Instance.RaceStatus;

			// Tier is stored one-based and shown zero-based: tier 3 selects index 2, and Update
			// writes 2 + 1 back.
			inputSphereTier.value = BackendTest.Instance.SphereTier - 1;
			inputSphereModel.value = (int) BackendTest.Instance.SphereModel;
			inputSphereSpeed.text = BackendTest.Instance.SphereSpeed.ToString();
			inputSphereHandling.text = BackendTest.Instance.SphereHandling.ToString();
			inputSphereEnergy.text = BackendTest.Instance.SphereEnergyCore.ToString();

			inputRaceData.text = BackendTest.Instance.RaceData;
		}
	}

	private void Update()
	{
		if (BackendTest.isPresent)
		{
			ProcessInputFieldInt(inputLevelID, out BackendTest.Instance.Track, BackendTest.Instance.Track);
			ProcessInputFieldInt(inputLevelVersion, out BackendTest.Instance.TrackVersion, BackendTest.Instance.TrackVersion);
			BackendTest.Instance.RaceType = (Fenlano.MissionTypes) inputRaceType.value;
			ProcessInputFieldInt(inputTime, out BackendTest.Instance.Time, BackendTest.Instance.Time);
			ProcessInputFieldInt(inputRespawns, out BackendTest.Instance.Respawns, BackendTest.Instance.Respawns);
			BackendTest.Instance.RaceStatus = (Fenlano.BackendRaceStatus)inputRaceStatus.value;

			BackendTest.Instance.SphereTier = (byte)(inputSphereTier.value + 1);
			BackendTest.Instance.SphereModel = (Fenlano.FenlanoSphereModels) inputSphereModel.value;
			ProcessInputFieldFloat(inputSphereSpeed, out BackendTest.Instance.SphereSpeed, BackendTest.Instance.SphereSpeed);
			ProcessInputFieldFloat(inputSphereHandling, out BackendTest.Instance.SphereHandling, BackendTest.Instance.SphereHandling);
			ProcessInputFieldFloat(inputSphereEnergy, out BackendTest.Instance.SphereEnergyCore, BackendTest.Instance.SphereEnergyCore);
			// Race data is copied as it stands, including empty text.
			BackendTest.Instance.RaceData = inputRaceData.text;
		}
	}

	/// <summary>
	/// On a failed parse the target keeps currentValue and the field turns errorColor. A successful
	/// parse stores the value and turns the field white.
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

	/// <summary>
	/// Floats parse with the current culture, the same one ToString uses in OnEnable, so a value
	/// such as 7.5 round-trips on the same device.
	/// </summary>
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
