/*
 * The view follows a FenlanoTarget that is set from outside. Each frame moves the view there and
 * eases its tilt, and each physics step turns its heading and spin. Ghost views switch part sets
 * by distance to the player. SetView puts the view into game mode, which re-parents and resets its
 * parts, so levels must already be loaded.
 */
using CaltaLia;
using UnityEngine;

namespace Fenlano
{
	/// <summary>
	/// Moves the view to its FenlanoTarget. It turns the heading container toward the motion, eases
	/// the tilt container onto the ground normal and spins the spin container from angular
	/// velocity.
	/// </summary>
	public class VisualSphereGameController : VisualSphereBaseController
	{
		protected FenlanoTarget fenlanoTarget;

		protected Vector3 lookDirection = Vector3.forward;
		protected Vector3 debugGroundUp = Vector3.up;
		private FinishAnimator finishAnimator;

		
		public override void Hide()
		{
			StopAnimations();
			base.Hide();
		}

		public override void SetView(VisualSphereView view)
		{
			view.SetMode(VisualSphereMode.GAME);
			this.view = view;
		}

		public void SetFenlanoTarget(FenlanoTarget fenlanoTarget)
		{
			this.fenlanoTarget = fenlanoTarget;
		}

		/// <summary>
		/// Snaps heading and tilt at once with no easing. It needs a fenlanoTarget, because its ground
		/// normal is read without a check.
		/// </summary>
		public void Sync()
		{
			UpdateGiro();

			view.headingContainer.transform.localRotation = Quaternion.LookRotation(lookDirection.normalized);

			view.tiltContainer.transform.rotation = Quaternion.LookRotation
			(
				Vector3.Cross(view.headingContainer.transform.right, fenlanoTarget.groundNormal),
				fenlanoTarget.groundNormal
			);
		}

		void Update()
		{
			if (fenlanoTarget)
			{
				view.transform.position = fenlanoTarget.position;
				// Eases the tilt toward the ground normal by at most 45 degrees per second.
				// Forward is the heading's right crossed with the normal, so the tilt keeps the
				// heading's facing.
				float finalSpeed = 45 * Time.deltaTime;
				view.tiltContainer.transform.rotation = Quaternion.RotateTowards(
					view.tiltContainer.transform.rotation, 
					Quaternion.LookRotation
					(
						Vector3.Cross(view.headingContainer.transform.right, fenlanoTarget.groundNormal),
						fenlanoTarget.groundNormal
					),
					finalSpeed
				);

				if (view.IsGhost)
				{
					view.SetTransparrent(fenlanoTarget.sqrDistanceFromPlayer);
				}
			}
		}

		void FixedUpdate()
		{
			UpdateGiro();
		}

		public virtual void UpdateGiro()
		{
			if (fenlanoTarget)
			{
				float speed = fenlanoTarget.relativeVelocityMagnitude;
				Vector3 angulVelocity = fenlanoTarget.angularVelocity;
				// This is the heading's elevation in degrees: a level heading gives 0, and one
				// pitched up 30 degrees gives 30.
				float currentDistanceFromGround = 90 - Vector3.Angle(Vector3.up, fenlanoTarget.heading);

				//TURN - HEAD DIRECTION
				if (angulVelocity != Vector3.zero)
				{
					// A sphere rolling about axis w moves along w × up, so this gives the
					// direction of travel.
					lookDirection = Vector3.Cross(angulVelocity, Vector3.up);
				}
				if (speed < 0.001f)
				{
					lookDirection = fenlanoTarget.heading;
				}

				lookDirection.y = 0;
				lookDirection *= (float)fenlanoTarget.headingDirection;

				if (lookDirection != Vector3.zero)
				{
					// The turn per step is speed squared, capped at 0.25, and on a level heading
					// it is also at least 0.25. Speed 0.3 gives 0.09, which is raised to 0.25 when
					// the elevation is within 1 degree and stays 0.09 otherwise.
					float finalAmount = (speed * speed);
					float minLookAmount = 0.25f;
					if (Mathf.Abs(currentDistanceFromGround) > 1f)
					{
						minLookAmount = 0;
					}
					finalAmount = Mathf.Clamp(finalAmount, minLookAmount, 0.25f);
					view.headingContainer.transform.localRotation = Quaternion.Lerp(view.headingContainer.transform.localRotation, Quaternion.LookRotation(lookDirection.normalized), finalAmount);
				}

				// The spin about local x equals the horizontal angular velocity magnitude, taken
				// as degrees per call. For example, (3, 0, 4) adds 5 degrees each fixed step,
				// reversed when headingDirection is negative.
				Vector3 giroSpin = angulVelocity;
				giroSpin.y = 0;
				Vector3 finalAngulVelocity = Vector3.right * giroSpin.magnitude;
				finalAngulVelocity *= (float)fenlanoTarget.headingDirection;

				view.spinContainer.transform.localRotation = view.spinContainer.transform.localRotation * Quaternion.Euler(finalAngulVelocity);
			}
		}

		public void StopAnimations()
		{
			if (finishAnimator != null)
			{
				finishAnimator.Stop();
			}
		}

		public void StartFinishAnimation(OrientedPoint finishPoint)
		{
			if (finishAnimator == null)
			{
				finishAnimator = gameObject.GetOrAddComponent_<FinishAnimator>();
			}

			finishAnimator.fenlanoTarget = fenlanoTarget;
			finishAnimator.finishPoint = finishPoint;
			finishAnimator.Play();
		}
	}
}
