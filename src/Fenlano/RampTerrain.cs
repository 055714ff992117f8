/*
 * Gives every ramp one shared copy of its third material and scrolls that copy's overlay texture,
 * so a single coroutine animates all ramps. The first instance to start runs the animation; the
 * others only swap in the shared material.
 */
namespace Fenlano {
	using System.Collections;
	using UnityEngine;

	public class RampTerrain : MonoBehaviour {
		public static Material sharedTopMaterial;
		public static GameObject animationPlayer;

		public new Renderer renderer;


		[Space (10)]
		public float speed = 2.5f;


		/* private */
		private Vector2 offset;


		#region Debug

		public bool debugIsAnimating;

		#endregion


		private void Start () {
			var materials = renderer.sharedMaterials;

			if ( sharedTopMaterial == null ) {
				// Requires at least three materials; slot 2 is copied once and reused by every
				// later instance.
				sharedTopMaterial = new Material( materials[2] );
			}
			materials[2] = sharedTopMaterial;
			renderer.sharedMaterials = materials;

			debugIsAnimating = false;


			if ( animationPlayer == null ) {
				offset = sharedTopMaterial.GetTextureOffset( "_OverlayTex" );
				StartCoroutine( Animation() );
				animationPlayer = gameObject;
				debugIsAnimating = true;
			}
		}

		private IEnumerator Animation () {
			while ( true ) {
				yield return null;

				offset.y -= speed * Time.deltaTime;
				// Wraps the offset into 0–1. At speed 2.5 and 0.02 s per frame, the offset drops
				// by 0.05 each frame.
				if ( offset.y < 0 ) {
					offset.y += 1;
				}
				sharedTopMaterial.SetTextureOffset( "_OverlayTex", offset );
			}
		}
	}
}
