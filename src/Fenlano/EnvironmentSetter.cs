/*
 * Applies the environment asset chosen by environmentID to the scene's render settings and, when a
 * level is assigned, to its main light and to the level itself. A missing asset only logs a
 * message.
 */
using UnityEngine;

namespace Fenlano
{
	public class EnvironmentSetter : MonoBehaviour 
	{
		public int environmentID;
		/// <summary>
		/// Hidden from the Inspector, so it must be assigned from code. When it is null, only the
		/// render settings change.
		/// </summary>
		[HideInInspector]
		public Level level;

		public void SetUpEnvironment()
		{
			Environment environment = ResourceHandler.LoadEnvironment(environmentID);
			if (environment != null) {
				RenderSettings.skybox = environment.skybox;
				RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
				RenderSettings.ambientLight = environment.ambientColor;
				// Refreshes environment lighting so the new skybox and ambient colour take effect.
				DynamicGI.UpdateEnvironment();

				if (level != null) {
					Light light = level.GetMainLight ();
					if (light) {
						light.color = environment.lightColor;
						light.intensity = environment.lightIntensity;
						light.transform.eulerAngles = environment.lightEulerAngles;

						light.type = LightType.Directional;
						light.shadows = LightShadows.Hard;
						light.shadowStrength = Environment.shadowStrength;

						light.cullingMask = Layers.LightCullingMask;
					}

					level.ApplyEnvironment (environmentID);
				}
			} else {
				Debug.Log ("Environment not found in Resources");
			}
		}
	}

}
