/*
 * Evo sphere view: sets its display name and its model, which names its part prefabs, and uses the
 * standard sphere game controller.
 */
using System;

namespace Fenlano
{
	public class VisualEvoView : VisualSphereView
	{
		protected override void SetSphereName()
		{
			sphereName = "Evo";
			sphereModel = FenlanoSphereModels.Evo;
		}

		public override Type GetGameControllerType()
		{
			return typeof(VisualSphereGameController);
		}
	}
}
