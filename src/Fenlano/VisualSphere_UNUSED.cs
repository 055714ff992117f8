/*
 * Drives a display sphere from the data that PhysicalSphere writes into a FenlanoTarget. Update
 * copies the target position every frame. FixedUpdate calls UpdateGiro, which turns this object
 * toward the horizontal spin axis and spins rotationParent by the angular speed. Sync applies
 * UpdateGiro and then snaps straight to lookVelocity, with no blending.
 */
using UnityEngine;

namespace Fenlano
{
	public class VisualSphere_UNUSED : MonoBehaviour
	{
		public Vector3 lookVelocity = Vector3.forward;
		private Vector3 debugGroundUp = Vector3.up;
		private static GameObject parentObject;
		public FenlanoTarget fenlanoTarget;
		public GameObject rotationParent;
		public GameObject dummyBall;

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Sync()
		{
			UpdateGiro();
			transform.rotation = Quaternion.LookRotation(lookVelocity.normalized);
		}

		private void Update()
		{
			if (fenlanoTarget)
				transform.position = fenlanoTarget.position;
		}

		private void FixedUpdate()
		{
			UpdateGiro();
		}

		/// <summary>
		/// lookVelocity takes the spin axis when there is one. When the relative speed is below
		/// 0.001 it takes cross(heading, down), and it is always flattened and flipped by
		/// headingDirection. The blend factor is the squared relative speed, clamped to [floor,
		/// 0.25]. The floor is 0.25 only when the heading is within 1° of horizontal, because num1
		/// is the heading's elevation in degrees. The horizontal angular-speed magnitude is then
		/// applied as degrees about rotationParent's local forward on every call.
		/// </summary>
		public void UpdateGiro()
		{
			if (fenlanoTarget)
			{
				var relativeVelocity = fenlanoTarget.relativeVelocity;
				var relativeVelocityMagnitude = fenlanoTarget.relativeVelocityMagnitude;
				var angularVelocity = fenlanoTarget.angularVelocity;
				var num1 = 90f - Vector3.Angle(Vector3.up, fenlanoTarget.heading);
				if (angularVelocity != Vector3.zero)
					lookVelocity = angularVelocity;
				if (relativeVelocityMagnitude < 9.99999974737875E-4)
					lookVelocity = Vector3.Cross(fenlanoTarget.heading, Vector3.down);
				lookVelocity.y = 0f;
				lookVelocity = lookVelocity * fenlanoTarget.headingDirection;
				if (lookVelocity != Vector3.zero)
				{
					var num3 = relativeVelocity.sqrMagnitude * 1f;
					var num4 = 0.25f;
					if (Mathf.Abs(num1) > 1.0)
						num4 = 0.0f;
					var num5 = Mathf.Clamp(num3, num4, 0.25f);
					transform.rotation = Quaternion.Lerp(transform.rotation,
						Quaternion.LookRotation(
							Vector3.Cross(debugGroundUp, -Vector3.right),
							debugGroundUp) * Quaternion.LookRotation(lookVelocity.normalized), num5);
					
				}

				var vector3 = angularVelocity;
				vector3.y = 0.0f;
				var eulerAngles = Vector3.forward * vector3.magnitude * 1f;
				rotationParent.transform.rotation = rotationParent.transform.rotation * Quaternion.Euler(eulerAngles);
			}
		}
	}
}
