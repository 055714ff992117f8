/*
 * Nova 9 sphere view: the display name has a space, part paths use the model name, and it uses the
 * standard controller.
 */
using System;

namespace Fenlano
{
	public class VisualNova9View : VisualSphereView
	{
		protected override void SetSphereName()
		{
			sphereName = "Nova 9";
			sphereModel = FenlanoSphereModels.Nova9;
		}

		public override Type GetGameControllerType()
		{
			return typeof(VisualSphereGameController);
		}
	}
}
