/*
 * Builds and lays out a fixed-width finish platform in the level editor, then hands the platform
 * over to the running level. The level object child is found lazily by either of two names, and
 * its FinishPlatform component and the middle and end mesh filters are cached from it. In edit
 * mode Init runs Refresh once. Refresh rebuilds the three meshes from the assigned source meshes,
 * places the end pieces and scales the trigger, then positions the item through the base anchoring
 * logic. PrepareForGame moves the platform out of the item, registers it on the Level and lets the
 * base destroy the item.
 */
using UnityEngine;

namespace Fenlano
{
    public class LevelFinish : LevelItem
    {
        /// <summary>
        /// Full platform width along local x. The ends sit at ±(size/2 − endsSize) = ±(3.6 − 0.74)
        /// = ±2.86.
        /// </summary>
        private const float size = 7.20f;

        [SerializeField]
        Mesh originalMeshMiddle;
        [SerializeField]
        Mesh originalMeshSide;

        protected override GameObject levelObject
        {
            get
            {
                // Either name is accepted because the child may carry the name PrepareForGame
                // gives it. Once found it is renamed LevelObject so the first Find matches next
                // time. If neither child exists, null is returned.
                if (_levelObject == null)
                {
                    Transform tr = transform.Find("LevelObject");
                    if (tr == null)
                        tr = transform.Find("FinishPlatform");

                    if (tr != null)
                    {
                        _levelObject = tr.gameObject;
                        _levelObject.name = "LevelObject";
                    }
                }

                return _levelObject;
            }
        }

        FinishPlatform _finishPlatform;
        FinishPlatform finishPlatform
        {
            get
            {
                // Cached on first use, so levelObject must already exist when this is read.
                if (_finishPlatform == null)
                    _finishPlatform = levelObject.GetComponent<FinishPlatform>();
                return _finishPlatform;
            }
        }

        MeshFilter _middleMeshFilter;
        private MeshFilter middleMeshFilter
        {
            get
            {
                _middleMeshFilter = _middleMeshFilter == null ? finishPlatform.bobyMiddle.GetComponent<MeshFilter>() : _middleMeshFilter;
                return _middleMeshFilter;
            }
        }

        MeshFilter _leftMeshFilter;
        private MeshFilter leftMeshFilter
        {
            get
            {
                _leftMeshFilter = _leftMeshFilter == null ? finishPlatform.bobyEndLeft.GetComponent<MeshFilter>() : _leftMeshFilter;
                return _leftMeshFilter;
            }
        }

        MeshFilter _rightMeshFilter;
        private MeshFilter rightMeshFilter
        {
            get
            {
                _rightMeshFilter = _rightMeshFilter == null ? finishPlatform.bobyEndRight.GetComponent<MeshFilter>() : _rightMeshFilter;
                return _rightMeshFilter;
            }
        }

        Mesh meshForMiddle;
        Mesh meshForLeft;
        Mesh meshForRight;

        public override void Init()
        {
            // Only runs in the editor outside play mode, so the platform layout is built at edit
            // time.
            if (!Application.isEditor || Application.isPlaying)
                return;

            if (levelItemInitialized)
                return;

            base.Init();
            Refresh();
        }

        public override void PrepareForGame()
        {
            levelObject.name = "FinishPlatform";
            // The platform is moved to the item's parent before base.PrepareForGame destroys this
            // GameObject, so the platform survives that destruction.
            levelObject.transform.SetParent(transform.parent);
            Level level = LevelController.parentLevelObject.GetComponent<Level>();
            level.finishPlatform = finishPlatform;

            base.PrepareForGame();
        }

        public override void Refresh()
        {
            RefreshShape();
            RefreshLocation();
        }

        void RefreshShape()
        {
            RefreshMeshes();

            // The trigger is stretched along x to the full width of 7.2.
            finishPlatform.triggerCollider.transform.localScale = new Vector3(LevelFinish.size,1,1);
            finishPlatform.bobyEndLeft.transform.localPosition = Vector3.left * (LevelFinish.size / 2.0f - LevelFinish.endsSize);
            finishPlatform.bobyEndRight.transform.localPosition = Vector3.right * (LevelFinish.size / 2.0f - LevelFinish.endsSize);
        }

        const float endsSize = 0.74f;

        void RefreshMeshes()
        {
            // Without source meshes the meshes are not rebuilt.
            if (originalMeshSide == null || originalMeshMiddle == null)
            {
                Debug.LogError(name + "  source mesh not assigned");
                return;
            }

            if (meshForMiddle == null)
            {
                meshForMiddle = new Mesh();
                meshForMiddle.name = name + "_middle";
            }

            EditableMesh em = new EditableMesh(originalMeshMiddle);

            float x = 0;
            for (int i=0;i<em.vertices.Count;i++)
            {
                // Every middle vertex is snapped to ±2.86 by the sign of its x, making the middle
                // 5.72 wide. Mathf.Sign gives 1 for x = 0, so such a vertex goes to +2.86. The u
                // coordinate 2x tiles the texture, e.g. x = −2.86 gives u = −5.72.
                x = Mathf.Sign(em.vertices[i].x) * (LevelFinish.size/2.0f-LevelFinish.endsSize);
                em.vertices[i] = new Vector3(x, em.vertices[i].y, em.vertices[i].z);
                em.uvs[i] = new Vector2(x*2, em.uvs[i].y);
            }

            // Each mesh object is created once and refilled by ExportTo on later refreshes.
            em.ExportTo(ref meshForMiddle);
            middleMeshFilter.sharedMesh = meshForMiddle;

            if (meshForLeft == null)
            {
                meshForLeft = new Mesh();
                meshForLeft.name = name + "_left";
            }

            em = new EditableMesh(originalMeshSide);

            // Only vertices used by submesh 1 get new u values, so the side source mesh needs at
            // least two submeshes. A vertex shared by several triangles is rewritten with the same
            // value. The u coordinate continues from the inner edge, e.g. a vertex at x = 0.5 gets
            // u = (2.86 − 0.5)·2 = 4.72.
            for (int i = 0; i < em.triangles[1].Count; i++)
            {
                int iv = em.triangles[1][i];
                x = (LevelFinish.size / 2.0f - LevelFinish.endsSize) - em.vertices[iv].x;
                em.uvs[iv] = new Vector2(x*2, em.uvs[iv].y);
            }

            em.ExportTo(ref meshForLeft);
            leftMeshFilter.sharedMesh = meshForLeft;

            if (meshForRight == null)
            {
                meshForRight = new Mesh();
                meshForRight.name = name + "_right";
            }

            em = new EditableMesh(originalMeshSide);

            for (int i = 0; i < em.triangles[1].Count; i++)
            {
                int iv = em.triangles[1][i];
                // Mirror of the left side: u grows with x, measured from −2.86.
                x = -(LevelFinish.size / 2.0f - LevelFinish.endsSize) + em.vertices[iv].x;
                em.uvs[iv] = new Vector2(x*2, em.uvs[iv].y);
            }

            em.ExportTo(ref meshForRight);
            rightMeshFilter.sharedMesh = meshForRight;
        }

        public override int GetSurfacesCount()
        {
            return 1;
        }

        /// <summary>
        /// Surface index and relative position are ignored. The single surface point is the level
        /// object's origin, converted to world only when asked.
        /// </summary>
        public override OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World)
        {
            OrientedPoint orientedPoint = OrientedPoint.zero;

            if (relativeTo == Space.World)
                orientedPoint = TransformOrientedPoint(orientedPoint);

            return orientedPoint;
        }
    }
}
