/*
 * Hornet sphere view: sets its display name and its model for part loading, and uses the standard
 * sphere game controller.
 */
using System;
using UnityEngine;

namespace Fenlano
{
	public class VisualHornetView : VisualSphereView
	{
		protected override void SetSphereName()
		{
			sphereName = "Hornet";
			sphereModel = FenlanoSphereModels.Hornet;
		}

		public override Type GetGameControllerType()
		{
			return typeof(VisualSphereGameController);
		}
	}
}
