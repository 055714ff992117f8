/*
 * Box variant of the spawned falling object: its mass comes from the volume of size at density 3,
 * and clip values are set on each of its per-instance materials.
 */
namespace Fenlano {
	using UnityEngine;

	public class SpawnerBox : SpawnerFallingObject {
		private const float density = 3;


		public Vector3 size = Vector3.one;

		private Material[] materials;

		#region Initialization

		public override void Init () {
			base.Init();
			// Scale stays at 1, so size only affects mass: 2 × 1 × 0.5 at density 3 gives 3.
			transform.localScale = Vector3.one;
			rigidbody.mass = size.x * size.y * size.z * density;
			rigidbody.maxAngularVelocity = 20;

			// renderer.materials returns per-instance copies, so clip values stay on this box.
			materials = renderer.materials;
		}

		#endregion

		protected override void SetClipActive ( bool state ) {
			base.SetClipActive( state );

			renderer.shadowCastingMode = state ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On;

			if ( materials != null ) {
				for ( var i = 0; i < materials.Length; i++ ) {
					materials[i].SetVector( "_ClipPlane", clipPlane );
					materials[i].SetInt( "_Clip", state ? 1 : 0 );
				}
			}
		}
	}
}
