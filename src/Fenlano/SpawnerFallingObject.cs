/*
 * Slides a spawned object from its spawn point to its final point with a tween, then hands it to
 * physics at a matching speed and turns clipping off. While falling, it shrinks once it is more
 * than 270 units below the spawn point, until the base class destroys it at 300. Pausing has no
 * effect on it.
 */
namespace Fenlano {
	using DG.Tweening;
	using UnityEngine;

	public class SpawnerFallingObject : SpawnerObject {
		public float spawnDuration = 0.3f;

		protected override void LateUpdate () {
			base.LateUpdate();

			if ( !dead ) {
				if ( spawnPosition.y - transform.position.y > 270 ) {
					// Linear shrink: scale is 1 at 270 below, 0.5 at 285 and 0 at 300.
					transform.localScale = Vector3.one * ((fallDistance - (spawnPosition.y - transform.position.y)) / 30);
				}
			}
		}

		public override void Init () {
			base.Init();
		}

		public override void Spawn () {
			SetClipActive( true );

			gameObject.SetActive( true );

			DOTween.To( SetTransitionValue, 0, 1, spawnDuration )
				.SetEase( Ease.InSine )
				.OnComplete( OnSpawnFinish );
		}

		private void SetTransitionValue ( float value ) {
			rigidbody.transform.position = Vector3.Lerp( spawnPosition, finalPosition, value );
		}

		private void OnSpawnFinish () {
			rigidbody.isKinematic = false;
			// A velocity change of distance over duration keeps the tween's average speed: 1 unit
			// over 0.333 s gives 3.
			rigidbody.AddForce( (finalPosition - spawnPosition) / spawnDuration, ForceMode.VelocityChange );

			SetClipActive( false );
		}

		protected override void Freeze () { }

		protected override void Unfreeze () { }
	}
}
