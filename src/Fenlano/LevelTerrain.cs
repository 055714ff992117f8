using System;
using CaltaLia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fenlano {
	/// <summary>
	/// A level item representing a terrain
	/// </summary>
	[Serializable]
	public class LevelTerrain : LevelItem {

		public enum Appearance {
			Normal,		// Used by the player to run on
			Ramp		// Redirect the player on a new direction
		}

		#region Fields
		/// <summary>
		/// Editor display flags; editorWarningInvalidBackbone is set when the backbone fails
		/// validation.
		/// </summary>
		public bool editorShowBackbone;
		public bool editorWarningInvalidBackbone;

		public Appearance appearance;

		/// <summary>
		/// Keeps data serialized under the older field name.
		/// </summary>
		[FormerlySerializedAs("editorShowNodes")]
		public BackboneNode[] colliderNodes;
		public Backbone backbone;

		public HorizontalAlign backboneHAlign;
		public VerticalAlign backboneVAlign;
		public Triangulation meshTriangulation;
		public Triangulation colliderTriangulation;
		
		public bool	meshShrinkFrontMarginLeft;
		public bool	meshShrinkFrontMarginRight;
		public bool	meshShrinkFrontBottom;

		public bool	meshShrinkRearMarginLeft;
		public bool	meshShrinkRearMarginRight;
		public bool	meshShrinkRearBottom;
		
		/// <summary>
		/// Mesh resolutions along and across the strip; the collider values are overwritten from
		/// these on each shape refresh.
		/// </summary>
		public float meshLengthRezolution   = 1f;
		public float meshWidthRezolution    = 1f;
		public float colliderLengthRezolution   = 1f;
		public float colliderWidthRezolution    = 1f;

		
		/// <summary>
		/// End slices from the last render mesh generation, returned as surfaces 0 and 1 so a
		/// connected terrain can match its edge.
		/// </summary>
		private Slice3D slice0;
		private Slice3D slice1;

		
		private Mesh meshForRenderer;
		private Mesh meshForCollider;
		
		protected MeshFilter _meshFilter;
		protected MeshRenderer _meshRenderer;
		protected MeshCollider _meshCollider;
		
		#endregion Fields

		
		#region Properties


		/// <summary>
		/// Unlike the other items, the name is set only when the object is created here.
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
						_levelObject.layer = Layers.TerrainStatic;
						_levelObject.name = "LevelObject";

						_levelObject.transform.SetParent(this.transform);
						_levelObject.AddComponent<SelectParent>();
					}
				}
				return _levelObject;
			}
		}


		/// <summary>
		/// My mesh filter. Only valid after a call to Refresh
		/// </summary>
		protected MeshFilter meshFilter {
			get {
				_meshFilter = (_meshFilter == null) ? levelObject.GetOrAddComponent_<MeshFilter>() : _meshFilter;
				return _meshFilter;
			}
		}
		
		/// <summary>
		/// My mesh reneder. Only valid after a call to Refresh
		/// </summary>
		protected MeshRenderer meshRenderer {
			get {
				_meshRenderer = (_meshRenderer == null) ? levelObject.GetOrAddComponent_<MeshRenderer>() : _meshRenderer;
				return _meshRenderer;
			}
		}
		
		/// <summary>
		/// My mesh collider. Only valid after a call to Refresh
		/// </summary>
		protected MeshCollider meshCollider {
			get {
				_meshCollider = (_meshCollider == null) ? levelObject.GetOrAddComponent_<MeshCollider>() : _meshCollider;
				return _meshCollider;
			}
		}
		
		#endregion Properties


		#region Methods
		
		public override void Init()
		{
			// Generation runs only in the editor outside play mode.
			if (!Application.isEditor || Application.isPlaying) return;

			// Added before the initialized check, so older terrains also get SelectParent.
			levelObject.GetOrAddComponent_<SelectParent>();

			if (levelItemInitialized) return;
			base.Init();

			// A serialized terrain may lack a backbone; one is created before Refresh uses it.
			if (backbone == null) {
				backbone = new Backbone();
			}

			Refresh();
		}

		/// <summary>
		/// Refresh item
		/// </summary>
		public override void Refresh()
		{
			// A name starting with "error" is kept so the marker stays visible.
			if (!this.name.StartsWith("error")) {
				this.name = "Terrain " + this.instanceId;
			}

			// Inverse connect must be known before the meshes are generated, since the renderer
			// passes it to the generator.
			CalculateInversConnect();
			RefreshShape();
			RefreshLocation();
		}

		/// <summary>
		/// Recalculate mesh and coliders
		/// </summary>
		private void RefreshShape()
		{
			// First, validate backone
			backbone.SetDirty();
			if (!backbone.IsValid()) {
				string message = " Canceled! Backbone not valid for '" + this.name + "'";
                Debug.Log("TerrainBlock->RefreshShape: " + message);
				editorWarningInvalidBackbone	= true;
				// On an invalid backbone the previous meshes and nodes stay, and GetSurfacePoint
				// keeps using those nodes.
				return;
			} 
			editorWarningInvalidBackbone = false;
			
			// Copy values from mesh triangulation and mesh rezolution
			colliderTriangulation			= meshTriangulation;
			colliderLengthRezolution		= meshLengthRezolution;
			colliderWidthRezolution			= meshWidthRezolution;
			// Copy presentation nodes to collider nodes
			colliderNodes				= backbone.GetNodes(colliderLengthRezolution);
			
			// Refresh presentation objects
			RefreshRendererMesh();
			
			// Refresh Collider objects
			RefreshColliderMesh();
		}


		/// <summary>
		/// Create the materials for presentation
		/// </summary>
		protected virtual Material[] GetRendererMaterials()
		{
			Material[] materials = new Material[4];

			return materials;
		}

		/// <summary>
		/// Create the material for physics
		/// </summary>
		protected virtual PhysicMaterial GetPhysicsMaterial()
		{
			return Resources.Load<PhysicMaterial>("PhysicsMaterials/Terrain");
		}


		private void CalculateInversConnect()
		{
			// Stays false without a parent or when this terrain is not attached end to end.
			terrainInversConnect = false;
			if (anchorParent != null) {
				// Conditions to be tested
				if (pivotSurfaceIndex==0 || pivotSurfaceIndex==1) {
					Vector3 displacement = GetConnectDisplacement();
					// Only a connection with under 0.1 offset in y and z counts as continuing the
					// parent strip.
					if (Mathf.Abs(displacement.y)<0.1f && Mathf.Abs(displacement.z)<0.1f) {
						// XOR chains inversion along connected terrains: attaching at surface 0
						// flips the parent's state.
						terrainInversConnect	= (this.anchorSurfaceIndex==0) ^ anchorParent.terrainInversConnect;
					}
				}
			}

		}
			


		/// <summary>
		/// Recalculate the mesh for presentation
		/// </summary>
		private void RefreshRendererMesh() {
			if (meshForRenderer == null) {
				meshForRenderer = new Mesh();
				meshForRenderer.name = this.name;
			}

			// Set generator settings
			GeneratorTerrain.ResetSettings();
			GeneratorTerrain.widthRezolution		= meshWidthRezolution;
			GeneratorTerrain.lengthRezolution		= meshLengthRezolution;
			GeneratorTerrain.triangulation			= meshTriangulation;
			GeneratorTerrain.backboneAlign			= backboneHAlign;
			GeneratorTerrain.fadeFrontBottom		= meshShrinkFrontBottom;
			GeneratorTerrain.fadeFrontMarginLeft	= meshShrinkFrontMarginLeft;
			GeneratorTerrain.fadeFrontMarginRight	= meshShrinkFrontMarginRight;
			GeneratorTerrain.fadeRearBottom			= meshShrinkRearBottom;
			GeneratorTerrain.fadeRearMarginLeft		= meshShrinkRearMarginLeft;
			GeneratorTerrain.fadeRearMarginRight	= meshShrinkRearMarginRight;
			// Attaching by surface 1 makes the strip advance backwards.
			GeneratorTerrain.stripAdvanceForward	= pivotSurfaceIndex != 1;

			
			// Conditions to be tested
			if (anchorParent != null) {
				if (pivotSurfaceIndex==0 || pivotSurfaceIndex==1) {
					Vector3 displacement = GetConnectDisplacement();
					if (Mathf.Abs(displacement.y)<0.1f && Mathf.Abs(displacement.z)<0.1f) {
						// The parent's end slice lets this strip join its neighbour seamlessly.
						GeneratorTerrain.connectSlice		= anchorParent.GetSurfaceSlice(anchorSurfaceIndex);
						GeneratorTerrain.inverseConnect		= terrainInversConnect;
						if (appearance == Appearance.Normal) {
							// Only normal terrain carries on the parent's accumulated x offset;
							// ramps start fresh.
							GeneratorTerrain.connectDisplacement = GetCumulatedConnectDisplacement().x;
						}
					}
				}
			}
	
			// Precalculate the only mesh component var that dosen't change
			Slice2D terrainMesh = ShapeFactory2D.GetTerrainMesh();

			// Do generate mesh
			meshStats = GeneratorTerrain.GenerateMesh(backbone, terrainMesh, ref meshForRenderer, ref slice0, ref slice1);

			// Assign mesh
			meshFilter.sharedMesh = meshForRenderer;

			// Assign materials
			meshRenderer.sharedMaterials = GetRendererMaterials();
			
			// Renderer Settings
			meshRenderer.receiveShadows             = true;
			meshRenderer.shadowCastingMode          = UnityEngine.Rendering.ShadowCastingMode.Off;
			meshRenderer.motionVectorGenerationMode	= MotionVectorGenerationMode.ForceNoMotion;
			meshRenderer.lightProbeUsage            = UnityEngine.Rendering.LightProbeUsage.Off;
			meshRenderer.reflectionProbeUsage       = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		}

		/// <summary>
		/// Recalculate the mesh for colliders
		/// </summary>
		private void RefreshColliderMesh() {
			// Material and mesh are assigned on creation; the mesh is reassigned after
			// regeneration so the collider picks up the new shape.
			if (meshForCollider == null) {
				meshForCollider = new Mesh();
				meshForCollider.name = this.name + "_collider";

				// Collider does not need to be generated in each refresh
				meshCollider.sharedMesh = meshForCollider;
				// Precalculate the only mesh component var that dosen't change
				meshCollider.sharedMaterial = GetPhysicsMaterial();
			}

			// Set generator settings
			GeneratorTerrain.ResetSettings();
			GeneratorTerrain.widthRezolution        = colliderWidthRezolution;
			GeneratorTerrain.lengthRezolution       = colliderLengthRezolution;
			GeneratorTerrain.triangulation          = colliderTriangulation;
			GeneratorTerrain.backboneAlign          = backboneHAlign;
			GeneratorTerrain.fadeFrontBottom        = meshShrinkFrontBottom;
			// Only bottom fading applies to the collider; margin fades are left at reset defaults.
			GeneratorTerrain.fadeRearBottom         = meshShrinkRearBottom;
			
			// Precalculate the only mesh component var that dosen't change
			Slice3D terrainSlice = null;
			Slice3D terrainBackSlice = null;
			Slice2D terrainMesh = ShapeFactory2D.GetTerrainCollider();

			// Do generate mesh
			colliderStats = GeneratorTerrain.GenerateMesh(backbone, terrainMesh, ref meshForCollider, ref terrainSlice, ref terrainBackSlice);

			// Assign mesh
			meshCollider.sharedMesh = meshForCollider;
		}
		
		
		/// <summary>
		/// Prepare item for game
		/// </summary>
		public override void PrepareForGame()
		{
			// Level Object
			levelObject.name    = "Terrain " + appearance.ToString();
			levelObject.transform.SetParent(this.transform.parent);
			// Static so Unity can batch and bake the terrain at runtime.
			levelObject.isStatic = true;

			if (appearance == Appearance.Ramp) {
				RampTerrain script = levelObject.AddComponent<RampTerrain>();
				script.renderer = meshRenderer;
			}

			// Eliberate update object
			GameObject.DestroyImmediate(base.gameObject);
		}
		

		public override int GetSurfacesCount() {
			// 0: Left surface
			// 1: Right surface
			// 2: Upper surface
			return 3;
		}
		
		/// <summary>
		/// Calculate a oriented point on a surface, at some relative position
		/// </summary>
		/// <param name="surfaceIndex">Index of surface</param>
		/// <param name="relativePosition">Position on the surface, in relative units [0..1]</param>
		/// <param name="relativeTo">World or Local (relative to anchor pivot)</param>
		/// <returns>Oriented point</returns>
		public override OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World) {
			Vector3 displacement;
			OrientedPoint point = OrientedPoint.zero;

			// If there is no backbone, we will use the nodes
			if (colliderNodes == null || colliderNodes.Length == 0) {
				if (!backbone.IsValid()) {
					string message = "Backbone not valid and no previous valid state found for '" + this.name + "'";
					Debug.Log("TerrainBlock->GetSurfacePoint: " + message + ". Returning Zero ... ");
					backbone.SetDirty();
					return point;
				}
				// Recalculate node with default values
				colliderNodes = backbone.GetNodes(colliderLengthRezolution);
			}

			switch (surfaceIndex) {
				case 0:
					displacement			= Vector3.zero;
					BackboneNode leftNode	= colliderNodes[0];
					displacement			-= GetBackboneCenterDisplacement(leftNode, backboneHAlign);
					OrientedPoint leftCenter= new OrientedPoint( leftNode.TransformPoint(displacement), leftNode.rotation);
					point					= GetRectangleSurfacePoint(relativePosition, leftCenter, leftNode.width, 0.0f);
					break;
				case 1:
					displacement			= Vector3.zero;
					BackboneNode rightNode	= colliderNodes[ colliderNodes.Length-1 ];
					displacement			-= GetBackboneCenterDisplacement(rightNode, backboneHAlign);
					OrientedPoint rightCenter= new OrientedPoint( rightNode.TransformPoint(displacement), rightNode.rotation);
					// The right end faces the other way, so its rotation is turned 180 degrees
					// about y.
					rightCenter.rotation    *= Quaternion.Euler(0.0f, 180.0f, 0.0f);
					// End surfaces have zero height, so only relativePosition.x moves along the
					// strip width.
					point					= GetRectangleSurfacePoint(relativePosition, rightCenter, rightNode.width, 0.0f);
					break;
				case 2:
					point				= GetTopSurfacePoint(relativePosition);
					break;
			}

			// By default, it is returned the position relative to local anchor parent
			if (relativeTo == Space.World) {
				point = TransformOrientedPoint(point);
			}

			return point;
		}


		public override Slice3D GetSurfaceSlice(int surfaceIndex) {
			switch (surfaceIndex) {
				case 0:
					return slice0;
				case 1:
					return slice1;
				default:
					return base.GetSurfaceSlice(surfaceIndex);
			}
		}

		/// <summary>
		/// Calculate displacement caused by backbone alignment referring to the center of the backbone
		/// </summary>
		/// <returns>The backbone center displacement.</returns>
		/// <param name="backboneNode">Backbone node.</param>
		/// <param name="backboneHAlign">Left, Center or Right alignment.</param>
		private Vector3 GetBackboneCenterDisplacement(BackboneNode backboneNode, HorizontalAlign backboneHAlign) {
			Vector3 result = Vector3.zero;
			switch (backboneHAlign) {
				case HorizontalAlign.Left:
					// Left alignment places the backbone at the left edge, so the centre lies half
					// a width off.
					result.x -= backboneNode.width / 2; 
					break;
				case HorizontalAlign.Right:
					result.x += backboneNode.width / 2;
					break;
			}
			return result;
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
			Vector3 localPos	= Vector3.zero;
			localPos.x			= (relativePosition.x - 0.5f) * width;
			localPos.y			= (relativePosition.y - 0.5f) * height;
			return new OrientedPoint(center.TransformPoint(localPos), center.rotation);
		}


		/// <summary>
		/// Returns a point on top suface. The point is defined by relative position x on suface and y on backbone path
		/// </summary>
		/// <returns>The top surface point.</returns>
		/// <param name="relativePosition">Relative position.</param>
		private OrientedPoint GetTopSurfacePoint(Vector2 relativePosition) {
			// Clamped so the bracketing search always finds a pair or stays at the first node.
			relativePosition.y	= Mathf.Clamp(relativePosition.y, 0.0f, 1.0f);

			// Interpolate colliderNodes to find the nearest backbone point
			// First, search where relative position is bracketed on colliderNodes
			BackboneNode node	= colliderNodes[0];
			for (int i = 1; i<colliderNodes.Length; i++) {
				// Assumes node t values rise from 0 to 1; the first node with t at or past y
				// brackets it with its predecessor.
				if (colliderNodes[i].t >= relativePosition.y) {
					// Found! Now, we have to interpolate
					float lerpT 	= (relativePosition.y - colliderNodes[i-1].t) / (colliderNodes[i].t - colliderNodes[i-1].t);
					node			= BackboneNode.Lerp(colliderNodes[i-1], colliderNodes[i], lerpT);
					break;
				}
			}

			Vector3 displacement	= Vector3.zero;
			// Maps x 0..1 across the width; 0.25 on width 4 gives -1 from the backbone before
			// alignment.
			displacement.x			= relativePosition.x*node.width - node.width/2;
			displacement.y			= 0.0f;
			displacement			-= GetBackboneCenterDisplacement(node, backboneHAlign);

			// Tilted 90 degrees about x so the point faces out of the top surface.
			return new OrientedPoint(node.TransformPoint(displacement), node.rotation * Quaternion.Euler(90.0f, 0.0f, 0.0f));
		}



		#endregion Methods
	}
}
