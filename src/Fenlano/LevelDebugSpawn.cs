/*
 * Turns an editor marker into the level's debug spawn point. PrepareForGame records the pose of
 * the marker's Arrow child on the Level and then destroys the marker. The child object is found
 * under any of three names and renamed LevelObject.
 */
using UnityEngine;



namespace Fenlano {
	public class LevelDebugSpawn : LevelItem {

		protected override GameObject levelObject {
			get {
				if ( _levelObject == null ) {
					Transform levelObjectTransform = transform.Find("LevelObject");
					if ( levelObjectTransform == null ) {
						levelObjectTransform = transform.Find("SpawnPoint");
					}
					if ( levelObjectTransform == null ) {
						levelObjectTransform = transform.Find("DebugSpawnPoint");
					}
					if ( levelObjectTransform != null ) {
						_levelObject = levelObjectTransform.gameObject;
					}
					_levelObject.name = "LevelObject";
				}
				return _levelObject;
			}
		}



		public override void Init () {
			base.Init();
		}

		public override void PrepareForGame () {
			levelObject.name = "Debug Spawnpoint";
			levelObject.transform.SetParent(transform.parent);
			Transform _arrowTransform = levelObject.transform.Find("Arrow");
			// Without an Arrow, the Level's debug spawn flag and point are left untouched.
			if ( _arrowTransform != null ) {
				Level level = LevelController.parentLevelObject.GetComponent<Level>();
				level.hasSpawnPointDebug = true;
				level.spawnPointDebug = new OrientedPoint(_arrowTransform.position, _arrowTransform.rotation);
			}
			// The marker is destroyed only after the arrow's pose has been copied, so only the
			// OrientedPoint reaches play.
			GameObject.DestroyImmediate(_levelObject);
			base.PrepareForGame();
		}



		public override int GetSurfacesCount () {
			return 1;
		}

		public override OrientedPoint GetSurfacePoint ( int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World ) {
			OrientedPoint surfaceOrientedPoint = OrientedPoint.zero;
			// The point sits half a unit below the origin. Its forward axis is the item's up and
			// its up axis the item's forward, before the optional world transform.
			surfaceOrientedPoint.position.y = -0.5f;
            surfaceOrientedPoint.rotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
            if (relativeTo == Space.World) {
				surfaceOrientedPoint = TransformOrientedPoint(surfaceOrientedPoint);
			}
			return surfaceOrientedPoint;
		}

	}

}
