/*
 * Wraps a checkpoint as an editable level item. In the editor its child object is kept under the
 * name LevelObject. PrepareForGame hands that child to the item's parent, gives it the checkpoint
 * number and registers its Checkpoint component with the Level. The item's own name follows the
 * number through Refresh and SetCheckpointNumber.
 */
using UnityEngine;



namespace Fenlano {
	public class LevelCheckpoint : LevelItem {

		public int checkpointNumber;

		
		protected override GameObject levelObject {
			get {
				// The child is looked up by its editing name first, then by its game name.
				// Renaming it to LevelObject lets the first lookup succeed from then on.
				if ( _levelObject == null ) {
					Transform levelObjectTransform = transform.Find("LevelObject");
					if ( levelObjectTransform == null ) {
						levelObjectTransform = transform.Find("Checkpoint");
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
			// The game name is restored and the child moves up to the item's parent, so it no
			// longer sits under the item.
			levelObject.name = "Checkpoint";
			levelObject.transform.SetParent(transform.parent);
			Checkpoint checkpoint = levelObject.GetComponent<Checkpoint>();
			checkpoint.checkpointNumber = checkpointNumber;
			Level level = LevelController.parentLevelObject.GetComponent<Level>();
			level.checkpoints.Add(checkpoint);
			base.PrepareForGame();
		}

		public override void Refresh () {
			UpdateName();
			base.Refresh();
		}



		public override int GetSurfacesCount () {
			return 1;
		}

		public override OrientedPoint GetSurfacePoint ( int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World ) {
			OrientedPoint surfaceOrientedPoint = OrientedPoint.zero;
            if (relativeTo == Space.World) {
				surfaceOrientedPoint = TransformOrientedPoint(surfaceOrientedPoint);
			}
			return surfaceOrientedPoint;
		}


		public void SetCheckpointNumber ( int checkpointNumber ) {
			this.checkpointNumber = checkpointNumber;
			UpdateName();
		}

		private void UpdateName () {
			// A number of 3 gives the name "CP 3".
			name = string.Format("CP {0}", checkpointNumber.ToString());
		}

	}

}
