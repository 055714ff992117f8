/*
 * Asset holding the lighting look of one environment: the skybox, a flat ambient colour, the main
 * light's direction, colour and intensity, and a track type number.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Environment_", menuName = "Gyrosphere/Environment", order = 1)]
public class Environment : ScriptableObject
{
	[Space(10)]
	public Material skybox;
	public Color ambientColor;

	[Space(10)]
	public Vector3 lightEulerAngles;
	public Color lightColor;
	public float lightIntensity;

	[Space(10)]
	public int trackType;

	/// <summary>
	/// Static, so it is shared by every environment asset and is not serialized or editable per
	/// asset.
	/// </summary>
	public static readonly float shadowStrength = 0.4f;
}
