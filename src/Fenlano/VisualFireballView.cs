/*
 * Fireball sphere view: sets its display name and its model for part loading, and is driven by the
 * Fireball controller, which adds tire spin.
 */
using System;

namespace Fenlano
{
	public class VisualFireballView : VisualSphereView
	{
		protected override void SetSphereName()
		{
			sphereName = "Fireball";
			sphereModel = FenlanoSphereModels.Fireball;
		}

		public override Type GetGameControllerType()
		{
			return typeof(VisualSphereFireballGameController);
		}
	}
}
