/*
 * Places a collectable in the editor as a level item whose child object carries a
 * CollectableContainer. Refresh makes the container show a placeholder of the type the parent
 * level assigns to the item's group. That placeholder is shown or hidden by the group's enabled
 * state. PrepareForGame clears the placeholder, hands the container its group and registers the
 * container with the Level.
 */
using UnityEngine;
using CaltaLia;



namespace Fenlano {
	public class LevelCollectable : LevelItem {

		public CollectableGroups collectableGroup;

		[SerializeField] CollectableContainer _collectableContainer;
		CollectableContainer collectableContainer {
			get {
				if (_collectableContainer == null) {
					// If the child has no container, one is added, so later calls can rely on it.
					_collectableContainer = levelObject.GetOrAddComponent_<CollectableContainer>();
				}
				return _collectableContainer;
			}
		}


		/// <summary>
		/// This remembers which type the current placeholder was loaded for, so Refresh can skip
		/// reloading while the group's type is unchanged.
		/// </summary>
		[SerializeField] CollectableTypes collectablePlaceholderType;


		protected override GameObject levelObject {
			get {
				if ( _levelObject == null ) {
					Transform levelObjectTransform = transform.Find("LevelObject");
					if ( levelObjectTransform != null ) {
						_levelObject = levelObjectTransform.gameObject;
					}
					_levelObject.name = "LevelObject";
				}
				return _levelObject;
			}
		}

		public bool expandTabOwn = true;



		public override void Init () {
			base.Init();
		}

		public override void Refresh () {
			RefreshCollectablePlaceholder();
			base.Refresh();
		}

		public override void PrepareForGame () {
			levelObject.name = "CollectableContainer";
			levelObject.transform.SetParent(transform.parent);
			// The editor placeholder is destroyed, and the container receives the group instead.
			collectableContainer.DestroyCollectable(true);
			collectableContainer.collectableGroup = collectableGroup;
			Level level = LevelController.parentLevelObject.GetComponent<Level>();
			level.collectableContainers.Add(collectableContainer);
			base.PrepareForGame();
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


		private void RefreshCollectablePlaceholder () {
			CollectableTypes localCollectablePlaceholderType = GetCollectableType();
			// The collectable is reloaded only when the group's type changed or none exists.
			// Visibility and group appearance are reapplied on every refresh either way.
			if ( collectablePlaceholderType != localCollectablePlaceholderType || collectableContainer.collectable == null ) {
				collectablePlaceholderType = localCollectablePlaceholderType;
				collectableContainer.DestroyCollectable(true);
				collectableContainer.LoadCollectable(collectablePlaceholderType);
			}
			collectableContainer.collectable.gameObject.SetActive(GetCollectableVisibility());
			collectableContainer.collectable.SetAppearanceForGroup(collectableGroup);
		}

		private CollectableTypes GetCollectableType () {
			int collectableId = (int)collectableGroup;
			// The group's enum value indexes the level's per-group arrays, so those arrays need an
			// entry for every value; group 2 reads element 2.
			CollectableTypes type = LevelController.parentLevel.collectableGroupsTypes[collectableId];
			return type;
		}

		private bool GetCollectableVisibility () {
			int collectableId = (int)collectableGroup;
			bool visibility = LevelController.parentLevel.collectableGroupsEnabledStates[collectableId];
			return visibility;
		}

	}

}
