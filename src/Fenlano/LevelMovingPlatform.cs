/*
 * Edits a moving platform in the editor and turns it into a runtime platform for play. Init runs
 * only in edit mode and ends by calling Refresh. Refresh clears extra children and rebuilds
 * allNodes from the chained backbone segments. It then builds the platform mesh and collider and
 * places the platform at its start point. Every position, surface and anchoring lookup
 * interpolates over allNodes, so RefreshPath must have run first. PrepareForGame copies the path
 * in world space, plus the timing settings, into a MovingPlatform on the platform object, then
 * destroys this item's GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CaltaLia;

namespace Fenlano {
	public class LevelMovingPlatform : LevelItem {
		/// <summary>
		/// Runs parallel to allNodes: entry i holds the index of the backbone segment that node i
		/// came from.
		/// </summary>
		public List<int> editorNodesBackbones;
		/// <summary>
		/// RefreshPath sets this when any segment fails IsValid; allNodes then keeps its previous
		/// contents.
		/// </summary>
		public bool editorWarningInvalidBackbone;

		/// <summary>
		/// Path segments in order; each one is laid out in the frame of the previous segment's last
		/// node.
		/// </summary>
		public List<Backbone> backbones;
		/// <summary>
		/// Flattened path nodes in levelObject local space, rebuilt by RefreshPath.
		/// </summary>
		public List<BackboneNode> allNodes;
		
		// platform width&length
		public float platformWidth = 4; // x
		public float platformLength= 4; // z
		
		/// <summary>
		/// Bevel sizes handed to the mesh generator in RefreshRendererMesh.
		/// </summary>
		private float edgeSize      = 0.25f;
		private float cornerSize    = 0.6f;

		/// <summary>
		/// Inset removed from each side of the collider on x and z, so a 4 by 4 platform gets a
		/// 3.94 by 3.94 box.
		/// </summary>
		private float colliderPadding = 0.03f;
		
		// space
		private const float nodeRezolution = 0.5f;
		public float startDelay = 0;
		public Quaternion startRotation = Quaternion.identity;
		/// <summary>
		/// Fraction of the path, 0 to 1, where the platform starts; it is measured from the path
		/// end when startDirection is negative.
		/// </summary>
		public float startT = 0;
		public bool followPathRotation = true;
		
		// movement settings
		public int startDirection       = 1;     //1: forward, -1: backwards
		public float forwardDuration    = 1;     // seconds
		public float forwardPause       = 1;
		public CurveType forwardCurve   = CurveType.Linear;

		public float backwardsDuration  = 1;     //seconds
		public float backwardsPause     = 1;
		public CurveType backwardsCurve = CurveType.Linear;

		public MovingPlatform.LoopType loopType;
		
		
		#region Private Properties

		private GameObject _platformObject;
		private MeshFilter _meshFilter;
		private MeshRenderer _meshRenderer;
		private BoxCollider _collider;
		private Mesh meshForRenderer;
		
		/// <summary>
		/// Platform thickness is fixed at 0.4; width and length come from the public fields.
		/// </summary>
		Vector3 size { get { return new Vector3(platformWidth, 0.4f, platformLength); } }

		#endregion
		
		#region Public Properties
		/// <summary>
		/// Looks up the child named LevelObject, or creates it with a SelectParent component, and
		/// caches it.
		/// </summary>
		protected override GameObject levelObject {
			get {
				if(_levelObject == null) {
					var child = transform.Find("LevelObject");
					if(child != null) {
						_levelObject = child.gameObject;
					} else {
						_levelObject = new GameObject();
						_levelObject.name = "LevelObject";
						_levelObject.transform.SetParent(transform);
						// temporarily LevelObject has SelectParent component to forward any selection events to a LevelItem instance. In Play mode there is another less expensive way
						_levelObject.AddComponent<SelectParent>();
					}
				}
				return _levelObject;
			}
		}
		

		/// <summary>
		/// Finds or creates PlatformObject under levelObject on the TerrainDynamic layer; this is
		/// the object that is kept for play.
		/// </summary>
		GameObject platformObject {
			get {
				if(_platformObject == null) {
					var child = levelObject.transform.Find("PlatformObject");
					if(child != null) {
						_platformObject = child.gameObject;
					} else {
						_platformObject = new GameObject();
						_platformObject.layer = Layers.TerrainDynamic;
						_platformObject.transform.SetParent(levelObject.transform);
						_platformObject.AddComponent<SelectParent>();
					}
					_platformObject.name = "PlatformObject";
				}
				return _platformObject;
			}
		}

		/// <summary>
		/// The components below are fetched or added on first use and then cached.
		/// </summary>
		MeshFilter meshFilter {
			get {
				_meshFilter = _meshFilter == null ? platformObject.GetOrAddComponent_<MeshFilter>() : _meshFilter;
				return _meshFilter;
			}
		}

		MeshRenderer meshRenderer {
			get {
				_meshRenderer = _meshRenderer == null ? platformObject.GetOrAddComponent_<MeshRenderer>() : _meshRenderer;
				return _meshRenderer;
			}
		}

		BoxCollider collider {
			get {
				_collider = _collider == null ? platformObject.GetOrAddComponent_<BoxCollider>() : _collider;
				return _collider;
			}
		}

		#endregion
		
		#region Public Methods
		public override void Init ()
		{
			// Runs only in the editor outside play mode.
			if(!Application.isEditor || Application.isPlaying) {
				return;
			}

			// Ensured on every call, even when the item is already initialized.
			levelObject.GetOrAddComponent_<SelectParent>();		// in Play mode there is another less expensive way
			
			if(levelItemInitialized) {
				return;
			}

			base.Init();
			
			// A new item starts with a single default segment.
			if(backbones == null) {
				backbones = new List<Backbone>();
				AddPathSegment();
			}

			Refresh();
		}

		
		public void AddPathSegment() {
			backbones.Add(new Backbone());
		}
		
		public void RemovePathSegment(int index) {
			backbones.RemoveAt(index);
		}

		public override void Refresh ()
		{
			// Deletes children from both ends of levelObject's child list, skipping the cached
			// platform object, until one child is left.
			if(levelObject.transform.childCount > 0) {
				for(int i = levelObject.transform.childCount; i > 1 ; i = levelObject.transform.childCount) {
					Transform child = levelObject.transform.GetChild(i - 1);
					if(child.gameObject != _platformObject) {
						DestroyImmediate(child.gameObject);
					}
					child = levelObject.transform.GetChild(0);
					if(child.gameObject != _platformObject) {
						DestroyImmediate(child.gameObject);
					}
				}
			}
			name = "Moving Platform " + instanceId;
			// Order matters: RefreshLocation and RefreshPlatform come after the node list built
			// here, and RefreshPlatform reads it to place the platform.
			RefreshPath();
			RefreshLocation();
			RefreshPlatform();
		}

		void RefreshPath() {
			for(int i = 0; i < backbones.Count; i++) {
				
				// A single invalid segment aborts the whole rebuild.
				if(!backbones[i].IsValid()) {
					editorWarningInvalidBackbone = true;
					string message = "Backbone not valid for '" + name + "' and path " + (i + 1);
					Debug.Log("MovingPlatform->RefreshPath: " + message);
					return;
				}
			}
			editorWarningInvalidBackbone = false;
			
			if(allNodes == null) {
				allNodes = new List<BackboneNode>();
				editorNodesBackbones = new List<int>();
			}
			allNodes.Clear();
			editorNodesBackbones.Clear();
			
			// Running end pose; it starts at the origin, so the first segment is placed as it is.
			OrientedPoint end = OrientedPoint.zero;
			for(int j = 0; j < backbones.Count; j++) {
				BackboneNode[] nodes = backbones[j].GetNodes(nodeRezolution);
				int l = nodes.Length;
				for(int i = 0; i < l; i++) {
					BackboneNode node = nodes[i];
					// Moves the node from its segment's local frame into the frame of the previous
					// segment's end.
					node.position = end.TransformPoint(node.position);
					
					node.rotation = end.rotation * node.rotation;
					
					//Avoid adding the last nodes from each piece exept from the last one
					if(i < l - 1 || j == backbones.Count - 1) {
						// For two segments of 5 nodes each, this keeps 4 from the first and all 5
						// from the last, 9 in total.
						allNodes.Add(node);
						editorNodesBackbones.Add(j);
					}
				}
				
				// The pose of this segment's last node becomes the frame for the next segment.
				end = new OrientedPoint(nodes[l - 1].position, nodes[l - 1].rotation);
			}
		}
		
		public void RefreshPlatform() {
			RefreshShape();
			
			{
				// Example: startT 0.25 with startDirection -1 places the platform at t 0.75.
				float t = startDirection > 0 ? startT : 1 - startT;
				OrientedPoint point = GetPointOnPath(t);
				platformObject.transform.localPosition = point.position;
				// startRotation is applied on top of the path rotation, or alone when the path
				// rotation is ignored.
				if(followPathRotation) {
					platformObject.transform.localRotation = point.rotation * startRotation;
				} else {
					platformObject.transform.localRotation = startRotation;
				}
			}
		}

		public void RefreshShape() {
			platformObject.transform.localScale = Vector3.one;
			RefreshRendererMesh();
			RefreshCollider();
		}

		protected virtual Material[] GetRendererMaterials() {
			var materials = new Material[3];
			var path = "Assets/_Art/Level/MovingPlatform/";
			return materials;
		}

		protected virtual PhysicMaterial GetPhysicsMaterial() {
			return UnityEngine.Resources.Load<PhysicMaterial>("PhysicsMaterials/MovingPlatform");
		}

		void RefreshRendererMesh() {
			//it is better to uste mesh renderer & filter, since it gets really compicated to use procedural mesh with optimal tangent basis.
			if(meshForRenderer == null) {
				meshForRenderer = new Mesh();
				meshForRenderer.name = name + "_renderer";
			}
			
			// GeneratorMovingPlatform is configured through static fields, so its settings are
			// reset before this platform's values are written.
			GeneratorMovingPlatform.ResetSettings();
			GeneratorMovingPlatform.size         = size;
			GeneratorMovingPlatform.edgeSize     = edgeSize;
			GeneratorMovingPlatform.cornerSize   = cornerSize;
			
			// Writes into meshForRenderer, which is created once and reused across refreshes.
			this.meshStats = GeneratorMovingPlatform.GenerateMesh(false, ref meshForRenderer);

			meshFilter.sharedMesh = meshForRenderer;
			
			meshRenderer.sharedMaterials = GetRendererMaterials();
			
			meshRenderer.receiveShadows = true;
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
		}

		void RefreshCollider() {
			float padding = colliderPadding;
			// Shifts the box down by half its height (0.2), so its top face sits at the platform
			// object's origin.
			collider.center = Vector3.down * size.y / 2F;
			collider.size = new Vector3(size.x  - (2 * padding), size.y , size.z  - (2 * padding));
			collider.sharedMaterial = GetPhysicsMaterial();
		}
		
		public override void PrepareForGame ()
		{
			platformObject.name = "Moving Platform";
			// Reparented before the destroy at the end of this method, so the platform object is
			// not deleted along with this item.
			platformObject.transform.SetParent(transform.parent);			

			Rigidbody rigidbody = platformObject.GetOrAddComponent_<Rigidbody>();
			rigidbody.isKinematic = true;

			var soundEmitter = platformObject.GetOrAddComponent_<SoundEmitter>();
			soundEmitter.type = SoundEmitterType.MovingPlatform;
			
			MovingPlatform component = platformObject.GetOrAddComponent_<MovingPlatform>();
			component.rigidbody = rigidbody;
			OrientedPoint[] nodes = new OrientedPoint[allNodes.Count];
			for(int i = 0; i < allNodes.Count; i++) {
				Quaternion rotation  = Quaternion.identity;
				if(followPathRotation) {
					rotation = allNodes[i].rotation * startRotation;
				} else {
					rotation = startRotation;
				}
				
				// Converts positions and rotations from levelObject space to world space while
				// levelObject still exists; the rotation follows the same startRotation rule as
				// RefreshPlatform.
				nodes[i] = new OrientedPoint(levelObject.transform.TransformPoint(allNodes[i].position), levelObject.transform.rotation * rotation);
			}
			component.path = nodes;
			
			component.startDelay = startDelay;
			component.startDirection = startDirection;
			component.startT = startT;
			component.loopType = loopType;
			
			component.forwardCurve = forwardCurve;
			component.forwardDuration = forwardDuration;
			component.forwardPause = forwardPause;
			
			component.backwardsCurve = backwardsCurve;
			component.backwardsDuration = backwardsDuration;
			component.backwardsPause = backwardsPause;

			// Removes the editor item, including levelObject; only the detached platform object
			// remains.
			DestroyImmediate(gameObject);
		}
		#endregion


		#region LevelItem
		public override int GetSurfacesCount ()
		{
			return 5;
		}
		
		/// <summary>
		/// Surface 0 defaults to the path start (y 0), surface 1 to the path end (y 1), and the
		/// rest to the middle.
		/// </summary>
		public override Vector2 GetSurfaceDefaultRelativePosition (int surfaceIndex)
		{
			switch(surfaceIndex) {
				case 0 : return new Vector2(0.5f, 0.0f);
				case 1 : return new Vector2(0.5f, 1.0f);
				case 2 : return new Vector2(0.5f, 0.5f);
				case 3 : return new Vector2(0.5f, 0.5f);
				case 4 : return new Vector2(0.5f, 0.5f);
				default : return Vector2.one * 0.5f;
			}
		}
		
		/// <summary>
		/// relativePosition.y picks the spot along the path and relativePosition.x the spot along
		/// an edge; each point is built in that node's frame.
		/// </summary>
		public override OrientedPoint GetSurfacePoint (int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World)
		{
			OrientedPoint point = OrientedPoint.zero;
			
			float yPercent = Mathf.Clamp(relativePosition.y, 0, 1);			//path position percentage

			BackboneNode node = GetBackboneNodeOnPath(yPercent);
			
			switch(surfaceIndex) {
			case 0 : {
				// Front edge at -z; with width 4 and x 0.75, the point lies 1 unit toward +x.
				Vector3 relativePoint = new Vector3(platformWidth * (relativePosition.x - 0.5f), 0, -platformLength / 2f);
				point = new OrientedPoint(node.TransformPoint(relativePoint), node.rotation);
			}
				break;
			case 1 : {
				// Back edge at +z, with x mirrored and the point turned 180 degrees, so the edge
				// runs the other way from its own facing.
				Vector3 relativePoint = new Vector3(-platformWidth * (relativePosition.x - 0.5f), 0, platformLength / 2f);
				point = new OrientedPoint(node.TransformPoint(relativePoint), node.rotation * Quaternion.Euler(0, 180, 0));
			}
				break;
			case 2 : {
				// Surfaces 2 and 3 are the -x and +x edges; x runs along the platform length and
				// each point is turned to face across the platform.
				Vector3 relativePoint = new Vector3(-platformWidth * 0.5f, 0, -platformLength * (relativePosition.x - 0.5f));
				point = new OrientedPoint(node.TransformPoint(relativePoint), node.rotation * Quaternion.Euler(0, 90, 0));
			}
				break;
			case 3 : {
				Vector3 relativePoint = new Vector3(platformWidth * 0.5f, 0, platformLength * (relativePosition.x - 0.5f));
				point = new OrientedPoint(node.TransformPoint(relativePoint), node.rotation * Quaternion.Euler(0, -90, 0));
			}
				break;
			case 4 : {
				// Centre of the platform, tilted 90 degrees about x.
				point = new OrientedPoint(node.position, node.rotation * Quaternion.Euler(90, 0, 0));
			}
				break;
			}
			if(relativeTo == Space.World) {
				point = TransformOrientedPoint(point);
			}
			
			return point;
		}

		/// <summary>
		/// Anchors at the middle of the edge, at the same path fraction RefreshPlatform uses.
		/// </summary>
		public override OrientedPoint GetVisualAnchoringPoint(int surfaceIndex) {
			return GetSurfacePoint(surfaceIndex, new Vector2(0.5f, startDirection > 0 ? startT : 1 - startT), Space.World);
		}
		#endregion

		BackboneNode GetBackboneNodeOnPath(float t) {
			BackboneNode position = allNodes[0];
			if (t < 1) {
				// Example: with 9 nodes and t 0.3, number is 2.4, so the result lies 40 percent of
				// the way from node 2 to node 3.
				float number = (allNodes.Count - 1) * t;
				int index = Mathf.FloorToInt (number);
				position = BackboneNode.Lerp (allNodes [index], allNodes [index + 1], number - index);
			} else {
				// A t of 1 or more returns the last node, which keeps index + 1 from running past
				// the list at t 1.
				position = allNodes [allNodes.Count - 1];
			}
			return position;
		}

		
		OrientedPoint GetPointOnPath(float t) {
			BackboneNode node = GetBackboneNodeOnPath(t);
			return new OrientedPoint(node.position, node.rotation);
		}
	}
}
