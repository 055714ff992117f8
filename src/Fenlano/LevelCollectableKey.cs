/*
 * Wraps a collectable key as a level item. In the editor its child is kept as LevelObject.
 * PrepareForGame restores the name CollectableKey, moves the child to the item's parent, copies
 * the difficulty onto its CollectableKey component and adds that component to the Level's key
 * list.
 */
using UnityEngine;

namespace Fenlano {
	public class LevelCollectableKey : LevelItem {

		public int difficulty;

		public bool expandTabOwn = true;



		protected override GameObject levelObject {
			get {
				if ( _levelObject == null ) {
					Transform levelObjectTransform = transform.Find("LevelObject");
					if ( levelObjectTransform == null ) {
						levelObjectTransform = transform.Find("CollectableKey");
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
			levelObject.name = "CollectableKey";
			levelObject.transform.SetParent(transform.parent);
			// The component is fetched, not added, so the child must already carry a
			// CollectableKey.
			CollectableKey collectableKey = levelObject.GetComponent<CollectableKey>();
			collectableKey.difficulty = difficulty;
			Level level = LevelController.parentLevelObject.GetComponent<Level>();
			level.collectableKeys.Add(collectableKey);
			base.PrepareForGame();
		}



		public override int GetSurfacesCount () {
			return 1;
		}

		/// <summary>
		/// The point is the item's local origin, turned into world space unless local space is
		/// asked for.
		/// </summary>
		public override OrientedPoint GetSurfacePoint ( int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World ) {
			OrientedPoint surfaceOrientedPoint = OrientedPoint.zero;
            if (relativeTo == Space.World) {
				surfaceOrientedPoint = TransformOrientedPoint(surfaceOrientedPoint);
			}
			return surfaceOrientedPoint;
		}

	}

}
