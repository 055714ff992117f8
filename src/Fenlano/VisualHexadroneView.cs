/*
 * Hexadrone sphere view: sets its display name and its model for part loading, and uses the
 * standard sphere game controller.
 */
using System;

namespace Fenlano
{
	public class VisualHexadroneView : VisualSphereView
	{
		protected override void SetSphereName()
		{
			sphereName = "Hexadrone";
			sphereModel = FenlanoSphereModels.Hexadrone;
		}

		public override Type GetGameControllerType()
		{
			return typeof(VisualSphereGameController);
		}
	}
}
