/*
 * Spawns copies of a template falling object at jittered intervals once a level starts. On level
 * init, Init prepares the template: a loaded ball or the assigned box, sized, given a spawn point
 * behind the spawner and a final point in front, then parented and deactivated. FixedUpdate waits
 * delay seconds after level start. After that, each Spawn clones the template, initializes it,
 * gives it a clip plane through the spawner and starts its slide-out. A reset stops spawning, and
 * the next start rearms the delay.
 */
namespace Fenlano {
	using System;
	using UnityEngine;

	public class ObjectSpawner : MonoBehaviour {
		public enum ObjectType {
			ball,
			box
		}

		public static readonly float portalThickness = 0.04f;

		public GameObject portal;
		public float delay;

		public ObjectType objectType;
		public float objectOffset;
		[Space (10)]
		public SpawnerFallingObject spawningObject;

		public float interval = 1;
		public float intervalVariation = 1;
		public float spawningSpeed = 3;

		public Vector3 objectSize = Vector3.one;
		public Quaternion objectRotation = Quaternion.identity;


		/* private */
		private bool isActive;

		private float startTime;

		private bool running;
		private float lastIntervalTime;
		private float nextDuration;

		/// <summary>
		/// Deactivating the object keeps it as a hidden template that Spawn clones.
		/// </summary>
		public void SetSpawningObject ( SpawnerFallingObject spawningObject ) {
			this.spawningObject = spawningObject;
			spawningObject.gameObject.SetActive( false );
		}

		
		#region Initialization

		private void Awake () {
			Level.OnLevelInit += Level_OnLevelInit;
			Level.OnLevelReset += Level_OnLevelReset;
			Level.OnLevelStart += Level_OnLevelStart;
		}

		private void OnDestroy () {
			Level.OnLevelInit -= Level_OnLevelInit;
			Level.OnLevelReset -= Level_OnLevelReset;
			Level.OnLevelStart -= Level_OnLevelStart;
		}

		#endregion


		#region Simulation

		private void FixedUpdate () {
			if ( !isActive ) {
				return;
			}

			// Half a fixed step of tolerance lets the delay end on the nearest physics step.
			if ( (!running) && (Time.time - startTime - delay >= -Time.fixedDeltaTime / 2) ) {
				running = true;

				// Backdating by one interval and using jitter alone makes the first spawn due at
				// once, unless jitter exceeds interval. Example: interval 1 and variation 1 give
				// jitter between -1 and 1, so 1 - jitter is never negative and a spawn happens in
				// this same step.
				lastIntervalTime = Time.time - interval;
				nextDuration = intervalVariation > 0 ? UnityEngine.Random.Range( 0, intervalVariation * 2 ) - intervalVariation : 0;
			}

			if ( running && (Time.time - lastIntervalTime - nextDuration >= -Time.fixedDeltaTime / 2) ) {
				Spawn();

				// Advancing by interval, not to the current time, keeps spawn n near start + n *
				// interval plus its own jitter, so jitter never builds up.
				lastIntervalTime += interval;
				nextDuration = interval + (intervalVariation > 0 ? UnityEngine.Random.Range( 0, intervalVariation * 2 ) - intervalVariation : 0);
			}
		}

		private void Init () {
			switch ( objectType ) {
			case ObjectType.ball:
				var ball = ResourceHandler.LoadSpawnerBall();
				SetSpawningObject( ball );
				ball.size = objectSize.z;
				break;
			case ObjectType.box:
				// Box mode uses the object already assigned; the cast throws if that object is not
				// a SpawnerBox.
				var box = (SpawnerBox) spawningObject;
				box.size = objectSize;
				break;
			}
			// This is the time to cover twice the offset at spawningSpeed: offset 0.5 and speed 3
			// give 0.333 s.
			spawningObject.spawnDuration = objectOffset * 2 / spawningSpeed;
			spawningObject.spawnPosition = transform.TransformPoint( Vector3.back * objectOffset );
			spawningObject.finalPosition = transform.TransformPoint( Vector3.forward * objectOffset );

			spawningObject.gameObject.SetActive( false );
			spawningObject.name = "Original Object";
			spawningObject.transform.SetParent( transform );
			spawningObject.transform.position = spawningObject.spawnPosition;
		}

		private void Spawn () {
			if ( spawningObject != null ) {
				var newObject = Instantiate( spawningObject );
				newObject.name = string.Format( "{0} {1}", objectType.ToString(), Time.time.ToString("f2") );
				newObject.transform.SetParent( transform );
				newObject.transform.position = newObject.spawnPosition;
				newObject.transform.localRotation = objectRotation;

				newObject.Init();
				newObject.SetClipPlane( GetClipPlane() );

				newObject.Spawn();
			} else {
				Debug.LogError( "[ObjectSpawner] cannot spawn object. (spawningObject is null)" );
			}
		}

		/// <summary>
		/// Plane through the spawner position with its normal along the forward axis; w = -dot(n,
		/// p) makes dot(n, x) + w zero for points on the plane.
		/// </summary>
		private Vector4 GetClipPlane () {
			Vector4 plane;
			plane.x = transform.forward.x;
			plane.y = transform.forward.y;
			plane.z = transform.forward.z;
			plane.w = -Vector3.Dot( transform.forward, transform.position );
			return plane;
		}
		
		#endregion


		#region Event Handling

		private void Level_OnLevelInit () {
			Init();
		}

		private void Level_OnLevelReset () {
			isActive = false;
		}

		private void Level_OnLevelStart () {
			isActive = true;
			startTime = Time.time;
			running = false;
		}

		#endregion
	}
}
