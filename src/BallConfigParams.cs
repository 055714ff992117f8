/*
 * Holds ball, camera and control tuning as static fields that any script can read without a
 * reference, and stores them through UserPrefs. Start first sets most values to fixed numbers and
 * reloads only the torque, gesture and three toggle settings from UserPrefs, using each current
 * value as the fallback. SaveValues writes every setting. It runs when the app pauses and whenever
 * a FloatControls or BoolControls button is pressed. Both helpers hand the new value back through
 * an out parameter for the caller to assign.
 */
using UnityEngine;

public class BallConfigParams : MonoBehaviour
{

	public static float camDistance = 4f; // distance cam from ball(ty,tz)
	public static float camAngleVertical = 22f; // vertical angle cam from ball(rx)
	public static float swipeForce = 1f; // "thrust" force to use
	public static float ballMass = 5f; // mass of "ball"
	public static float touchSensitivity = 1.5f; // physical touch jesture pixel speed to velocity conversion factor
	public static float forcePower = 3.0f; // force to apply when on suface
	public static float torquePower = 1.0f; // torgue to apply when on surface
	public static float gesturePower = 1.0f; // power to apply when on surface
	public static float forcePowerAir = 3.0f; // force to apply when in air
	public static float torquePowerAir = 1.0f; // torgue to apply when in air
	public static float forcePowerSlippery = 0.25f; // force to apply when on suface
	public static float torquePowerSlippery = 1.5f; // torgue to apply when on surface
	/// <summary>
	/// These toggles are reloaded in Start and can be flipped with BoolControls.
	/// </summary>
	public static bool applyTorque = false;
	public static bool applyForce = true;
	public static bool applyGesturePower = false;
	public static float gravity = -9.81f;
	public static float ballDrag = 0.2f;

	/// <summary>
	/// Fixed assignments replace the field initializers each time Start runs, so values saved under
	/// keys such as ballMass or forcePower are not read back here.
	/// </summary>
	void Start ()
	{
		ballMass = 5.0f;
		camDistance = 4.0f;
		camAngleVertical = 20.0f;
		forcePower = 3.5f;
		// The current static value is the default, so a missing key keeps the initializer value,
		// such as 1.0 for torquePower.
		torquePower = UserPrefs.GetFloat ("torquePower", torquePower);
		forcePowerAir = 0.4f;
		torquePowerAir = 0.3f;
		gesturePower = UserPrefs.GetFloat ("gesturePower", gesturePower);
		applyTorque = UserPrefs.GetBool ("applyTorque", applyTorque);
		applyForce = UserPrefs.GetBool ("applyForce", applyForce);
		applyGesturePower = UserPrefs.GetBool ("applyGesturePower", applyGesturePower);
		gravity = -9.81f;
		ballDrag = 0.1f;
	}

	/// <summary>
	/// Each value is stored under a key spelled like its field, which matches the keys Start reads.
	/// </summary>
	void SaveValues ()
	{
		UserPrefs.SetFloat ("ballMass", ballMass);
		UserPrefs.SetFloat ("camDistance", camDistance);
		UserPrefs.SetFloat ("camAngleVertical", camAngleVertical);
		UserPrefs.SetFloat ("forcePower", forcePower);
		UserPrefs.SetFloat ("torquePower", torquePower);
		UserPrefs.SetFloat ("forcePowerAir", forcePowerAir);
		UserPrefs.SetFloat ("torquePowerAir", torquePowerAir);
		UserPrefs.SetFloat ("gesturePower", gesturePower);
		UserPrefs.SetBool ("applyTorque", applyTorque);
		UserPrefs.SetBool ("applyForce", applyForce);
		UserPrefs.SetBool ("applyGesturePower", applyGesturePower);
		UserPrefs.SetFloat ("gravity", gravity);
		UserPrefs.SetFloat ("ballDrag", ballDrag);
	}

	/// <summary>
	/// A save happens only when pauseStatus is true, which marks the app going to the background.
	/// </summary>
	void OnApplicationPause (bool pauseStatus)
	{
		if (pauseStatus) {
			SaveValues ();
		}
	}

	/// <summary>
	/// Draws a right-aligned label, a minus button, the value and a plus button in one row. For
	/// example, with pos.x = 10 the label spans 10 to 110, minus 110 to 150, the value 150 to 210
	/// and plus 210 to 250, each 40 high.
	/// </summary>
	void FloatControls (Vector2 pos, string label, float currentValue, float step, out float targetVar)
	{
		float saveValue = currentValue;
		float buttonSide = 40.0f;
		float sideBuffer = 100.0f;
		float valueLabelWidth = 60.0f;

		// Both GetStyle calls fetch the skin's Label style, so alignment is set just before each
		// label is drawn.
		GUIStyle leftAlign = GUI.skin.GetStyle ("Label");
		leftAlign.alignment = TextAnchor.MiddleRight;
		GUI.Label (new Rect (pos.x, pos.y, sideBuffer, buttonSide), label, leftAlign);

		// A press moves the value by one step. For example, 3.50 with step 0.25 becomes 3.25.
		if (GUI.Button (new Rect (pos.x + sideBuffer, pos.y, buttonSide, buttonSide), "-")) {
			saveValue -= step;
			SaveValues ();
		}

		if (GUI.Button (new Rect (pos.x + sideBuffer + buttonSide + valueLabelWidth, pos.y, buttonSide, buttonSide), "+")) {
			saveValue += step;
			SaveValues ();
		}

		GUIStyle centerAlign = GUI.skin.GetStyle ("Label");
		centerAlign.alignment = TextAnchor.MiddleCenter;
		// The text shows currentValue, so a press shows up on the next GUI pass.
		GUI.Label (new Rect (pos.x + sideBuffer + buttonSide, pos.y, valueLabelWidth, buttonSide), currentValue.ToString ("f2"), centerAlign);
	
		// With no press, the caller gets currentValue back unchanged.
		targetVar = saveValue;
	}

	/// <summary>
	/// Draws a 180 by 20 button whose caption is the label followed by "True" or "False". A click
	/// inverts the value.
	/// </summary>
	void BoolControls (Vector2 pos, string label, bool currentValue, out bool targetVar)
	{
		bool saveValue = currentValue;
		float buttonSide = 20.0f;
		float sideBuffer = 180.0f;

		if (GUI.Button (new Rect (pos.x, pos.y, sideBuffer, buttonSide), label + currentValue.ToString ())) {
			saveValue = !saveValue;
			SaveValues ();
		}

		targetVar = saveValue;
	}
}
