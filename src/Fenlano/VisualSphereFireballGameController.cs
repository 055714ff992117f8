/*
 * Adds an extra roll to the Fireball's tire on top of the base spin. SetView caches the first
 * child of the tire, and of the ghost tire for ghost views, so parts must be loaded before the
 * view is set.
 */
using CaltaLia;
using UnityEngine;

namespace Fenlano
{
	public class VisualSphereFireballGameController : VisualSphereGameController
	{
		Transform spinPart;
		Transform spinPartGhost;

		void Start ()
		{
			
		}

		public override void SetView(VisualSphereView view)
		{
			base.SetView(view);
			
			spinPart = view.tirePart.transform.GetChild(0);

			if (view.IsGhost)
			{
				spinPartGhost = view.tirePartGhost.transform.GetChild(0);
			}
		}

		public override void UpdateGiro()
		{
			base.UpdateGiro();

			if (fenlanoTarget != null)
			{
				Vector3 finalAngulVelocity = fenlanoTarget.angularVelocity;
				finalAngulVelocity.y = 0;

				// A horizontal angular velocity magnitude of 6 gives a turn of -3 degrees about
				// local x per call.
				Vector3 giroSpin = Vector3.right * -(finalAngulVelocity.magnitude / 2);

				spinPart.localRotation = spinPart.localRotation * Quaternion.Euler(giroSpin);

				if (view.IsGhost)
				{
					spinPartGhost.localRotation = spinPartGhost.localRotation * Quaternion.Euler(giroSpin);
				}
			}
		}
	}
}
