/*
 * SpeedRay sphere view: sets its display name and its model for part loading, and uses the
 * standard sphere game controller.
 */
using System;

namespace Fenlano
{
	public class VisualSpeedRayView : VisualSphereView
	{
		protected override void SetSphereName()
		{
			sphereName = "SpeedRay";
			sphereModel = FenlanoSphereModels.SpeedRay;
		}

		public override Type GetGameControllerType()
		{
			return typeof(VisualSphereGameController);
		}
	}
}
