/*
 * Converts a camera's vertical field of view to the horizontal one through its aspect ratio.
 */
namespace CaltaLia
{
	using UnityEngine;

	public static class CameraUtils
	{
		public static float GetHorizontalFieldOfView(Camera camera, bool inDegrees = false)
		{
			var verticalFOV = camera.fieldOfView * Mathf.Deg2Rad;
			// For example, 60° vertical at aspect 16:9 gives about 91.5°.
			var horizontalFOV = 2 * Mathf.Atan(Mathf.Tan(verticalFOV / 2) * camera.aspect);
			if (!inDegrees)
				return horizontalFOV;
			return horizontalFOV * Mathf.Rad2Deg;
		}
	}
}
