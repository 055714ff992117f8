/*
 * Ball variant of the spawned falling object: it scales to size, takes the mass of a solid sphere
 * at density 3 and sets clip values on its own material.
 */
namespace Fenlano {
	using UnityEngine;

	public class SpawnerBall : SpawnerFallingObject {
		private const float density = 3;


		public float size = 1;

		private Material material;

		#region Initialization

		public override void Init () {
			base.Init();
			transform.localScale = Vector3.one * size;
			// Sphere volume with radius size/2, times density: size 1 gives 0.5³ * 4/3 * π * 3 ≈
			// 1.57.
			rigidbody.mass = Mathf.Pow( size / 2, 3 ) * 4 / 3 * Mathf.PI * density;
			rigidbody.maxAngularVelocity = 20;

			// Reading renderer.material gives this clone its own material, so its clip settings
			// stay on this ball.
			material = renderer.material;
		}

		#endregion

		protected override void SetClipActive ( bool state ) {
			base.SetClipActive( state );

			renderer.shadowCastingMode = state ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On;

			if ( material != null ) {
				material.SetVector( "_ClipPlane", clipPlane );
				material.SetInt( "_Clip", state ? 1 : 0 );
			}
		}
	}
}
