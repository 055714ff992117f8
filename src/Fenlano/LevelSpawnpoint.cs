using System;
using CaltaLia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fenlano {
	/// <summary>
	/// A level item representing a numbered spawnpoint
	/// </summary>
	[Serializable]
	public class LevelSpawnpoint : LevelItem {

		#region Fields
		
		public int spawnpointNumber;
		

		#endregion Fields


		#region Properties

		/// <summary>
		/// Only finds an existing "LevelObject" child and never creates one; the prefab must
		/// provide it.
		/// </summary>
		protected override GameObject levelObject {
			get {
				if (_levelObject == null) {
					Transform f = this.transform.Find("LevelObject");
					if (f != null) {
						_levelObject = f.gameObject;
					}
					_levelObject.name = "LevelObject";
				}
				return _levelObject;
			}
		}
		
		#endregion Properties


		#region Methods
		
		public override void Init() {
			base.Init();
		}

		/// <summary>
		/// Prepare item for game
		/// </summary>
		public override void PrepareForGame() {
			// Level Object
			levelObject.name = "Spawnpoint";
			levelObject.transform.SetParent(this.transform.parent);

			// Script
			Spawnpoint spawnpoint		= levelObject.GetComponent<Spawnpoint>();
			spawnpoint.spawnpointNumber	= spawnpointNumber;

			// Get spawn point from the Arrow object
			Transform spawnpointTransform	= levelObject.transform.Find("Arrow");
			if (spawnpointTransform != null) {
				spawnpoint.spawnPoint	= new OrientedPoint(spawnpointTransform.position, spawnpointTransform.rotation);

				// Delete the object
				GameObject.DestroyImmediate(spawnpointTransform.gameObject);
			}

			// Add spawnpoint to level controller
			Level levelController = LevelController.parentLevelObject.GetComponent<Level>();
			// Each prepared spawnpoint is registered once with the level, so preparing the same
			// item twice adds it twice.
			levelController.spawnpoints.Add(spawnpoint);

			base.PrepareForGame();
		}

		/// <summary>
		/// Refresh item
		/// </summary>
		public override void Refresh() {
			UpdateName();
			
			base.Refresh();
		}
		
		public override int GetSurfacesCount() {
			// 0: Bottom
			return 1;
		}

		/// <summary>
		/// Calculate a oriented point on a surface, at some relative position
		/// </summary>
		/// <param name="surfaceIndex">Index of surface</param>
		/// <param name="relativePosition">Position on the surface, in relative units [0..1]</param>
		/// <param name="relativeTo">World or Local (relative to anchor pivot)</param>
		/// <returns>Oriented point</returns>
		public override OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World) {
			// Every surface index returns the pivot point.
			OrientedPoint p = OrientedPoint.zero;

			// By default, it is returned the position relative to local anchor parent
			if (relativeTo == Space.World) {
				p = TransformOrientedPoint(p);
			}

			return p;
		}

		public void SetSpawnpointNumber(int spawnpointNumber) {
			this.spawnpointNumber = spawnpointNumber;
			UpdateName();
		}

		private void UpdateName() {
			// The scene name always mirrors the number, so SetSpawnpointNumber refreshes it too.
			this.name = String.Format("SP {0}", spawnpointNumber.ToString());
		}
		
		#endregion Methods
	}
}
