/*
 * Builds a resizable checkpoint gate in the editor and converts it for play. Refresh renames the
 * item and rebuilds the middle and end meshes from two source meshes stretched to size. It also
 * places the end pieces and the trigger, and shows the spawnpoint marker and arrow only when
 * isSpawnpoint is set. PrepareForGame copies the number, the spawnpoint flag and the arrow's pose
 * into the CheckpointV2 component, registers it with the Level and removes the arrow.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano {
	public class LevelCheckpointV2 : LevelItem {

		public int checkpointNumber;
		public bool isSpawnpoint = true;
		public float size = 5f;

		[SerializeField] Mesh originalMeshMiddle;
		[SerializeField] Mesh originalMeshSide;


		/// <summary>
		/// The cached lookups below all resolve through levelObject, so the child must exist before
		/// any of them is read.
		/// </summary>
		CheckpointV2 _checkpointV2;
		CheckpointV2 checkpointV2 {
			get {
				if (_checkpointV2 == null) {
					_checkpointV2 = levelObject.GetComponent<CheckpointV2>();
				}
				return _checkpointV2;
			}
		}


		Transform _arrow;
		Transform arrow {
			get {
				if (_arrow == null) {
					_arrow = levelObject.transform.Find("Arrow");
				}
				return _arrow;
			}
		}


		MeshFilter _middleMeshFilter;
		MeshFilter middleMeshFilter {
			get {
				_middleMeshFilter = _middleMeshFilter == null ? checkpointV2.bobyMiddle.GetComponent<MeshFilter>(): _middleMeshFilter;
				return _middleMeshFilter;
			}
		}
			/// <summary>
			/// Each generated mesh is created once per instance and overwritten on every rebuild,
			/// so repeated refreshes reuse the same Mesh objects.
			/// </summary>
			Mesh meshForMiddle;


		MeshFilter _leftMeshFilter;
		MeshFilter leftMeshFilter {
			get {
				_leftMeshFilter = _leftMeshFilter == null ? checkpointV2.bobyEndLeft.GetComponent<MeshFilter>(): _leftMeshFilter;
				return _leftMeshFilter;
			}
		}
			Mesh meshForLeft;


		MeshFilter _rightMeshFilter;
		MeshFilter rightMeshFilter {
			get {
				_rightMeshFilter = _rightMeshFilter == null ? checkpointV2.bobyEndRight.GetComponent<MeshFilter>(): _rightMeshFilter;
				return _rightMeshFilter;
			}
		}
			Mesh meshForRight;


		/// <summary>
		/// This is the width of each end piece. With size 5, the ends sit at ±(2.5 − 0.41) = ±2.09.
		/// </summary>
		const float endsSize = 0.41f;



		protected override GameObject levelObject {
			get {
				if ( _levelObject == null ) {
					Transform levelObjectTransform = transform.Find("LevelObject");
					if ( levelObjectTransform == null ) {
						levelObjectTransform = transform.Find("CheckpointV2");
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
			// Initialization happens only while editing outside play mode, and only once.
			// Otherwise nothing runs here, not even base.Init.
			if ( Application.isEditor && !Application.isPlaying ) {
				if ( !levelItemInitialized ) {
					base.Init();
					Refresh();
				}
			}
		}

		public override void PrepareForGame () {
			levelObject.name = "CheckpointV2";
			levelObject.transform.SetParent(transform.parent);
			// The arrow's pose is read before the arrow is destroyed below. Reversing these steps
			// would lose the spawnpoint.
			checkpointV2.checkpointNumber = checkpointNumber;
			checkpointV2.isSpawnpoint = isSpawnpoint;
			checkpointV2.spawnpoint = new OrientedPoint(arrow.position, arrow.rotation);
			Level level = LevelController.parentLevelObject.GetComponent<Level>();
			level.checkpointsV2.Add(checkpointV2);
			GameObject.DestroyImmediate(arrow.gameObject);
			base.PrepareForGame();
		}

		public override void Refresh () {
			UpdateName();
			RefreshShape();
			RefreshLocation();
		}

		void RefreshShape () {
			RefreshMeshes();
			// Only x is scaled, so the trigger's width matches size while its other axes stay as
			// built.
			checkpointV2.triggerCollider.transform.localScale = new Vector3(size, 1f, 1f);
			checkpointV2.bobyEndLeft.transform.localPosition = Vector3.left*(size/2f-endsSize);
			checkpointV2.bobyEndRight.transform.localPosition = Vector3.right*(size/2f-endsSize);
			checkpointV2.bobySpawnpoint.SetActive(isSpawnpoint);
			arrow.gameObject.SetActive(isSpawnpoint);
		}

		void RefreshMeshes () {
			// With either source mesh unassigned, the meshes are not rebuilt.
			if ( originalMeshSide == null || originalMeshMiddle == null ) {
				Debug.LogError(this.name+"  source mesh not assigned");
				return;
			}
			if ( meshForMiddle == null ) {
				meshForMiddle = new Mesh();
				meshForMiddle.name = this.name+"_middle";
			}
			EditableMesh editableMeshForMiddle = new EditableMesh(originalMeshMiddle);
			// Every middle vertex is pushed to ±(size/2 − endsSize) by the sign of its x, so the
			// strip spans exactly between the two ends. Its u is twice that x: size 5 gives x =
			// ±2.09 and u = ±4.18. A vertex at x = 0 goes to the positive side, because
			// Mathf.Sign(0) is 1.
			for ( int i=0; i<editableMeshForMiddle.vertices.Count; i++ ) {
				float localXForMiddle = 0f;
				localXForMiddle = Mathf.Sign(editableMeshForMiddle.vertices[i].x)*(size/2f-endsSize);
				editableMeshForMiddle.vertices[i] = new Vector3(localXForMiddle, editableMeshForMiddle.vertices[i].y, editableMeshForMiddle.vertices[i].z);
				editableMeshForMiddle.uvs[i] = new Vector2(localXForMiddle*2, editableMeshForMiddle.uvs[i].y);
			}
			editableMeshForMiddle.ExportTo(ref meshForMiddle);
			middleMeshFilter.sharedMesh = meshForMiddle;

			if ( meshForLeft == null ) {
				meshForLeft = new Mesh();
				meshForLeft.name = this.name+"_left";
			}
			EditableMesh editableMeshForLeft = new EditableMesh(originalMeshSide);
			// Only vertices used by submesh 1 get new uvs, and the geometry is kept. A vertex
			// shared by several triangles is visited again but receives the same value. With size
			// 5, a vertex at x = 0.1 gets u = 2·(−2.09 + 0.1) = −3.98.
			for (int j=0; j<editableMeshForLeft.triangles[1].Count; j++) {
				int vIndex = editableMeshForLeft.triangles[1][j];
				float localXForLeft = -(size/2f-endsSize) + editableMeshForLeft.vertices[vIndex].x;
				editableMeshForLeft.uvs[vIndex] = new Vector2(localXForLeft*2, editableMeshForLeft.uvs[vIndex].y);
			}
			editableMeshForLeft.ExportTo(ref meshForLeft);
			leftMeshFilter.sharedMesh = meshForLeft;

			if ( meshForRight == null ) {
				meshForRight = new Mesh();
				meshForRight.name = this.name+"_right";
			}
			EditableMesh editableMeshForRight = new EditableMesh(originalMeshSide);
			for (int j=0; j<editableMeshForRight.triangles[1].Count; j++) {
				int vIndex = editableMeshForRight.triangles[1][j];
				// This mirrors the left end, but the vertex x is subtracted. With size 5, a vertex
				// at x = 0.1 gets u = 2·(2.09 − 0.1) = 3.98.
				float localXForRight = size/2f-endsSize - editableMeshForRight.vertices[vIndex].x;
				editableMeshForRight.uvs[vIndex] = new Vector2(localXForRight*2, editableMeshForRight.uvs[vIndex].y);
			}
			editableMeshForRight.ExportTo(ref meshForRight);
			rightMeshFilter.sharedMesh = meshForRight;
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
			// A number of 3 gives "CP 3 V2", which differs from LevelCheckpoint's "CP 3".
			name = string.Format("CP {0} V2", checkpointNumber.ToString());
		}

	}

}
