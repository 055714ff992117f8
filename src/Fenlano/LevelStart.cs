using System;
using CaltaLia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fenlano {
	/// <summary>
	/// A level item representing a starting platform
	/// </summary>
	[Serializable]
	public class LevelStart : LevelItem {

		#region Fields
		#endregion Fields


		#region Properties

		protected override GameObject levelObject {
			get {
				if (_levelObject == null) {
					Transform f = this.transform.Find("LevelObject");

					// Check if the old variable StartPlatform is still used in this level node
					if (f == null) {
						// Falls back to a "StartPlatform" child for level nodes that still use
						// that name.
						f = this.transform.Find("StartPlatform");
					}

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
			// The platform must be a child of the level object; it is moved to this item's parent
			// so it survives at runtime.
			Transform startPlatformTransform	= levelObject.transform.Find("StartPlatform");
			startPlatformTransform.SetParent(this.transform.parent);

			// Get start position and rotation from the Arrow object
			Transform startPointTransform	= levelObject.transform.Find("Arrow");
			// Without an Arrow child the level keeps no start pose and hasSpawnPointStart is left
			// unchanged.
			if (startPointTransform != null) {

				// Set the start position and rotation on the level object (in which this is a child)
				Level levelController = LevelController.parentLevelObject.GetComponent<Level>();
				levelController.hasSpawnPointStart	= true;
				levelController.spawnPointStart		= new OrientedPoint(startPointTransform.position, startPointTransform.rotation);

				// Delete the object
				GameObject.DestroyImmediate(startPointTransform.gameObject);
			}

			base.PrepareForGame();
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
			// The start platform exposes one surface whose point is always the pivot.
			OrientedPoint p = OrientedPoint.zero;

			// By default, it is returned the position relative to local anchor parent
			if (relativeTo == Space.World) {
				p = TransformOrientedPoint(p);
			}

			return p;
		}

		#endregion Methods
	}
}
