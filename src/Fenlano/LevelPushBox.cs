using System;
using CaltaLia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fenlano {
	/// <summary>
	/// A level item representing a push box that can be pushed by the player
	/// </summary>
	[Serializable]
	public class LevelPushBox : LevelItem {

		#region Fields

		/// <summary>
		/// Used to derive the rigidbody mass from the box volume; a 2 x 1 x 1 box weighs 6 kg.
		/// </summary>
		private const float density = 3.0f;	// kg / m3
		public Vector3 size = Vector3.one;
		public float edgeSize = 0.02f;
		public float cornerSize = 0.25f;

		/// <summary>
		/// My mesh filter. Only valid after a call to Refresh
		/// </summary>
		private MeshFilter _meshFilter;
		/// <summary>
		/// My mesh reneder. Only valid after a call to Refresh
		/// </summary>
		private MeshRenderer _meshRenderer;
		/// <summary>
		/// My box collider. Only valid after a call to Refresh
		/// </summary>
		private BoxCollider _collider;
		/// <summary>
		/// The mesh used on renderer
		/// </summary>
		private Mesh meshForRenderer;


		#endregion Fields


		#region Properties

		/// <summary>
		/// Reuses an existing "LevelObject" child so repeated refreshes do not stack new children;
		/// otherwise creates one on the obstacle layer with SelectParent.
		/// </summary>
		protected override GameObject levelObject {
			get {
				if (_levelObject == null) {
					Transform f = this.transform.Find("LevelObject");
					if (f != null) {
						_levelObject = f.gameObject;
					}
					else {
						_levelObject = new GameObject();
						_levelObject.layer = Layers.Obstacle;
						_levelObject.transform.SetParent(this.transform);
						_levelObject.AddComponent<SelectParent>();
					}
					// The name is reassigned on every first lookup, so the next Find still
					// succeeds.
					_levelObject.name = "LevelObject";
				}
				return _levelObject;
			}
		}

		private MeshFilter meshFilter {
			get {
				// Cached after the first lookup; GetOrAddComponent_ keeps one MeshFilter on the
				// level object however often this runs.
				_meshFilter = (_meshFilter == null) ? levelObject.GetOrAddComponent_<MeshFilter>() : _meshFilter;
				return _meshFilter;
			}
		}

		private MeshRenderer meshRenderer {
			get {
				_meshRenderer = (_meshRenderer == null) ? levelObject.GetOrAddComponent_<MeshRenderer>() : _meshRenderer;
				return _meshRenderer;
			}
		}

		private BoxCollider collider {
			get {
				_collider = (_collider == null) ? levelObject.GetOrAddComponent_<BoxCollider>() : _collider;
				return _collider;
			}
		}


		#endregion Properties


		#region Methods
		
		public override void Init() {
			// Mesh generation runs only in the editor outside play mode; in a build or in play
			// mode the prepared object is used as is.
			if (!Application.isEditor || Application.isPlaying) return;
			// An item already initialized keeps its generated mesh until Refresh is called.
			if (levelItemInitialized) return;
			base.Init();
			this.Refresh();
		}

		/// <summary>
		/// Prepare item for game
		/// </summary>
		public override void PrepareForGame() {
			// Level Object
			levelObject.name = "Push Box";
			levelObject.tag = "PushBox";
			// Moving the level object to this item's parent lets it live on as the runtime push
			// box, independent of this editor node.
			levelObject.transform.SetParent(this.transform.parent);

			//	Rigidbody
			Rigidbody rigidbody	= levelObject.GetOrAddComponent_<Rigidbody>();
			// Mass scales with volume, so doubling every side multiplies mass by eight.
			rigidbody.mass = size.x * size.y * size.z * density;
			rigidbody.maxAngularVelocity =	20f;

			// Item script
			PushObject pushObject = levelObject.GetOrAddComponent_<PushObject>();

			// Sound
			SoundEmitter soundEmitter		= levelObject.GetOrAddComponent_<SoundEmitter>();
			soundEmitter.type                   = SoundEmitterType.PushBox;


			// Runs after the runtime components are added, so the base step sees the finished
			// object.
			base.PrepareForGame();
		}

		/// <summary>
		/// Refresh item
		/// </summary>
		public override void Refresh() {
			this.name = "Push Box " + this.instanceId;
			RefreshShape();

			base.Refresh();
		}

		/// <summary>
		/// Recalculate mesh and colliders
		/// </summary>
		public void RefreshShape() {
			// Scale is forced to one because the mesh and collider already carry the real size;
			// any other scale would apply it twice.
			levelObject.transform.localScale = Vector3.one;
			RefreshRendererMesh();
			RefreshCollider();
		}

		protected virtual Material[] GetRendererMaterials() {
			// Two slots, left null here; subclasses fill them with the materials the generated
			// mesh expects.
			Material[] materials = new Material[2];
			
			return materials;
		}

		protected virtual PhysicMaterial GetPhysicsMaterial() {
			return Resources.Load<PhysicMaterial>("PhysicsMaterials/PushBox");
		}

		/// <summary>
		/// Recalculate mesh for renderer
		/// </summary>
		private void RefreshRendererMesh() {
			// The mesh is created once and regenerated in place, so the filter keeps the same mesh
			// instance.
			if (meshForRenderer == null) {
				meshForRenderer = new Mesh();
				meshForRenderer.name = this.name + "_renderer";
			}

			// Setup generator
			GeneratorPushBox.ResetSettings();
			GeneratorPushBox.size = size;
			GeneratorPushBox.edgeSize = edgeSize;
			GeneratorPushBox.cornerSize = cornerSize;

			// Generate mesh
			this.meshStats = GeneratorPushBox.GenerateMesh(ref meshForRenderer);

			// Assign mesh
			meshFilter.sharedMesh = meshForRenderer;

			// Assign materials
			meshRenderer.sharedMaterials = GetRendererMaterials();
			
			// Renderer Settings
			meshRenderer.receiveShadows	            = true;
			meshRenderer.shadowCastingMode	        = UnityEngine.Rendering.ShadowCastingMode.On;
			meshRenderer.motionVectorGenerationMode	= MotionVectorGenerationMode.ForceNoMotion;
		}

		/// <summary>
		/// Recalculate mesh for collider
		/// </summary>
		private void RefreshCollider() {
			// The collider matches the box size exactly, while the rendered mesh uses edge and
			// corner sizes.
			collider.size = size;
			collider.sharedMaterial = GetPhysicsMaterial();
		}

			/// <summary>
			/// Surface indexes are fixed; GetSurfacePoint uses the same numbering.
			/// </summary>
			public override int GetSurfacesCount() {
			// 0: XZ Bottom
			// 1: XZ Top
			// 2: XY Front
			// 3: XY Back
			// 4: -ZY Right
			// 5: -ZY Left
			return 6;
		}

		/// <summary>
		/// Calculate a oriented point on a surface, at some relative position
		/// </summary>
		/// <param name="surfaceIndex">Index of surface</param>
		/// <param name="relativePosition">Position on the surface, in relative units [0..1]</param>
		/// <param name="relativeTo">World or Local (relative to anchor pivot)</param>
		/// <returns>Oriented point</returns>
		public override OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World) {
			OrientedPoint p = OrientedPoint.zero;
			switch (surfaceIndex) {
				case 0:
					// Each face centre sits half a size from the pivot along its axis, rotated to
					// look back into the box.
					OrientedPoint c0 = new OrientedPoint(Vector3.down * size.y / 2, Quaternion.LookRotation(Vector3.up, Vector3.back));
					// Width and height passed here must match the face axes: x by z for top and
					// bottom, x by y for front and back, z by y for the sides.
					p = GetRectangleSurfacePoint(relativePosition, c0, size.x, size.z);
					break;
				case 1:
					OrientedPoint c1 = new OrientedPoint(Vector3.up * size.y / 2, Quaternion.LookRotation(Vector3.down));
					p = GetRectangleSurfacePoint(relativePosition, c1, size.x, size.z);
					break;
				case 2:
					OrientedPoint c2 = new OrientedPoint(Vector3.forward * size.z / 2, Quaternion.LookRotation(Vector3.back));
					p = GetRectangleSurfacePoint(relativePosition, c2, size.x, size.y);
					break;
				case 3:
					OrientedPoint c3 = new OrientedPoint(Vector3.back * size.z / 2, Quaternion.LookRotation(Vector3.forward));
					p = GetRectangleSurfacePoint(relativePosition, c3, size.x, size.y);
					break;
				case 4:
					OrientedPoint c4 = new OrientedPoint(Vector3.right * size.x / 2, Quaternion.LookRotation(Vector3.left));
					p = GetRectangleSurfacePoint(relativePosition, c4, size.z, size.y);
					break;
				case 5:
					OrientedPoint c5 = new OrientedPoint(Vector3.left * size.x / 2, Quaternion.LookRotation(Vector3.right));
					p = GetRectangleSurfacePoint(relativePosition, c5, size.z, size.y);
					break;
			}

			// By default, it is returned the position relative to local anchor parent
			if (relativeTo == Space.World) {
				p = TransformOrientedPoint(p);
			}

			return p;
		}

		/// <summary>
		/// Calculate a point on a rectangle defined by a center and measures for width (local x) and height (local y)
		/// </summary>
		/// <returns>Position of rectangle surface point</returns>
		/// <param name="relativePosition">A point in the [0..1] range for both coordinates</param>
		/// <param name="center">Center.</param>
		/// <param name="width">Rectangle width</param>
		/// <param name="height">Rectangle height</param>
		private OrientedPoint GetRectangleSurfacePoint(Vector2 relativePosition, OrientedPoint center, float width, float height) {
			Vector3 localPos = Vector3.zero;
			// Maps 0..1 to -width/2..width/2 about the centre; 0.75 on a width of 2 gives 0.5.
			localPos.x = (relativePosition.x - 0.5f) * width;
			localPos.y = (relativePosition.y - 0.5f) * height;
			return new OrientedPoint(center.TransformPoint(localPos), center.rotation);
		}

		#endregion Methods
	}
}
