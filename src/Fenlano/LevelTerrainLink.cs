/*
 * Editor-side level item that builds an X-shaped terrain junction joining two walls with no gap,
 * using an inner width and an outer width. Refresh settles terrainInversConnect, then regenerates
 * a render mesh and a collider mesh through the static GeneratorTerrainLink, resetting its
 * settings before each build, and puts them on a child "LevelObject" GameObject. The render build
 * also fills slice0 and slice1, the cross-sections at its two surfaces that neighbours read
 * through GetSurfaceSlice. PrepareForGame lifts the child to this item's parent and marks it
 * static.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
    // An X shape
    // Connect two walls without a gap
    // A terrain link allows to generate terrain for a X junction between two planes

    public class LevelTerrainLink : LevelItem
    {
        // Shape
        public bool expandTabShape = true;
        /// <summary>
        /// Both widths go to the generator for the render build and the collider build alike.
        /// </summary>
        public float widthIn = 5f;
        public float widthOut = 1f;

        public float cornerRadius = 1f;
        public int meshCornerRezolution = 8;
        // Surface
        private Slice3D slice0;
        private Slice3D slice1;
        // Mesh
        Mesh meshForRenderer;
        Mesh meshForCollider;

        public bool expandTabRenderer = true;

        public bool expandTabCollider = true;

        /// <summary>
        /// Corner subdivision for the collider build only, so the collision mesh can stay coarser
        /// than the render mesh (3 against 8 by default).
        /// </summary>
        public int colliderCornerRezolution = 3;

        protected override GameObject levelObject
        {
            get
            {
                // Looks for an existing "LevelObject" child first so reloads reuse it. Otherwise
                // it creates one on the TerrainStatic layer, parented here and carrying
                // SelectParent.
                if (_levelObject == null)
                {
                    var levelObjectTransform = transform.Find("LevelObject");
                    if (levelObjectTransform != null)
                        _levelObject = levelObjectTransform.gameObject;
                    else
                    {
                        _levelObject = new GameObject();
                        _levelObject.layer = Layers.TerrainStatic;
                        _levelObject.name = "LevelObject";
                        _levelObject.transform.SetParent(transform);
                        _levelObject.AddComponent<SelectParent>();
                    }
                }
                return _levelObject;
            }
        }

        MeshFilter _meshFilter;
        MeshFilter meshFilter
        {
            // Each component property fetches or adds its component on levelObject once and caches
            // the result.
            get { _meshFilter = (_meshFilter == null) ? levelObject.GetOrAddComponent_<MeshFilter>() : _meshFilter; return _meshFilter; }
        }

        MeshRenderer _meshRenderer;
        MeshRenderer meshRenderer
        {
            get { _meshRenderer = (_meshRenderer == null) ? levelObject.GetOrAddComponent_<MeshRenderer>() : _meshRenderer; return _meshRenderer; }
        }

        MeshCollider _meshCollider;
        MeshCollider meshCollider
        {
            get { _meshCollider = (_meshCollider == null) ? levelObject.GetOrAddComponent_<MeshCollider>() : _meshCollider; return _meshCollider; }
        }
        public override void Init()
        {
            // DO only in editor
            if (!Application.isEditor || Application.isPlaying)
                return;

            // Add this to be able to find parent during "refresh"
            levelObject.GetOrAddComponent_<SelectParent>();

            // SelectParent is added before this early return, so even initialized items carry it.
            // The first base.Init and Refresh happen only once.
            if (levelItemInitialized == true)
                return;
            base.Init();

            Refresh();
        }
        /// <summary>
        /// The inverse-connect flag is computed before the meshes are rebuilt, because the render
        /// build reads it. Nested items refresh last.
        /// </summary>
        public override void Refresh()
        {
            name = "Terrain Link " + instanceId;
            // Refresh location
            CalculateInversConnect();
            // Refresh geometry
            RefreshShape();
            // Refresh nested
            base.Refresh();
        }

        public void RefreshShape()
        {
            RefreshRendererMesh();
            RefreshColliderMesh();
        }

        protected virtual Material[] GetRendererMaterials()
        {
            Material[] mats = new Material[4];
            return mats;
        }

        protected virtual PhysicMaterial GetPhysicsMaterial() { return Resources.Load<PhysicMaterial>("PhysicsMaterials/Terrain"); }

        void CalculateInversConnect()
        {
            // The flag is set only when the item is anchored through surface 0 or 1 and the
            // connect displacement is under 0.1 on y and z. It is then (anchorSurfaceIndex == 0)
            // XOR the parent's flag. For example, anchoring on parent surface 1 copies the
            // parent's flag unchanged.
            terrainInversConnect = false;
            if (anchorParent != null)
            {
                if (pivotSurfaceIndex == 0 || pivotSurfaceIndex == 1)
                {
                    Vector3 connectDisplacement = GetConnectDisplacement();
                    if (Mathf.Abs(connectDisplacement.y) < 0.1f && Mathf.Abs(connectDisplacement.z) < 0.1f)
                        terrainInversConnect = anchorSurfaceIndex == 0 ^ anchorParent.terrainInversConnect;
                }
            }
        }
        void RefreshRendererMesh()
        {
            // The mesh is made once and reused afterwards, named after the item at that moment.
            if (meshForRenderer == null)
            {
                meshForRenderer = new Mesh();
                meshForRenderer.name = name + "_renderer";
            }

            // The generator keeps its settings in shared static state, so every build starts from
            // ResetSettings and sets its own values.
            GeneratorTerrainLink.ResetSettings();

            // Shape
            GeneratorTerrainLink.widthIn = widthIn;
            GeneratorTerrainLink.widthOut = widthOut;

            GeneratorTerrainLink.cornerRadius = cornerRadius;

            GeneratorTerrainLink.cornerRezolution = meshCornerRezolution;

            GeneratorTerrainLink.stripAdvanceForward = true;

            // Pivoting on surface 1 makes the render strip advance backward. The collider build
            // does not set this value.
            if (pivotSurfaceIndex == 1)
                GeneratorTerrainLink.stripAdvanceForward = false;

            // Connect
            if (anchorParent != null)
            {
                // Takes the anchor parent's slice so this terrain continues it. Only the x of the
                // cumulated displacement is used.
                GeneratorTerrainLink.connectSlice = anchorParent.GetSurfaceSlice(anchorSurfaceIndex);
                GeneratorTerrainLink.inverseConnect = terrainInversConnect;
                GeneratorTerrainLink.connectDisplacement = GetCumulatedConnectDisplacement().x;
            }

            // The render build fills both slices through ref. They stay as the values handed out
            // by GetSurfaceSlice until the next render build.
            meshStats = GeneratorTerrainLink.GenerateMesh(false, ref meshForRenderer, ref slice0, ref slice1);
            meshFilter.sharedMesh = meshForRenderer;

            meshRenderer.sharedMaterials = GetRendererMaterials();
            meshRenderer.receiveShadows = true;
            // The mesh casts no shadows, still receives them, and is forced to write no motion
            // vectors.
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        }
        void RefreshColliderMesh()
        {
            if (meshForCollider == null)
            {
                meshForCollider = new Mesh();
                meshForCollider.name = name + "_collider";
            }

            GeneratorTerrainLink.ResetSettings();

            // Shape
            GeneratorTerrainLink.widthIn = widthIn;
            GeneratorTerrainLink.widthOut = widthOut;

            GeneratorTerrainLink.cornerRadius = cornerRadius;
            GeneratorTerrainLink.cornerRezolution = colliderCornerRezolution;

            // Throwaway slices keep the collider build from replacing slice0 and slice1.
            Slice3D _slice0 = null;
            Slice3D _slice1 = null;

            colliderStats = GeneratorTerrainLink.GenerateMesh(true, ref meshForCollider, ref _slice0, ref _slice1);

            meshCollider.sharedMesh = meshForCollider;
            meshCollider.sharedMaterial = GetPhysicsMaterial();
        }
        public override void PrepareForGame()
        {
            // The child is renamed and moved under this item's parent, so it lives on in the scene
            // independently.
            levelObject.name = "TerrainLink";
            levelObject.transform.SetParent(transform.parent);
            levelObject.isStatic = true;

            base.PrepareForGame();
        }

        public override int GetSurfacesCount()
        { return 2; }
        public override OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World)
        {
            OrientedPoint p = OrientedPoint.zero;

            switch (surfaceIndex)
            {
                case 0:
                    p = OrientedPoint.zero;
                    break;
                case 1:
                    p = OrientedPoint.zero;
                    // Surface 1 sits two corner radii forward, so cornerRadius 1 puts it 2 units
                    // ahead, and it is turned 180 degrees about y to face surface 0. Unknown
                    // indices give the zero point.
                    p.position += Vector3.forward * 2 * cornerRadius;
                    p.rotation *= Quaternion.Euler(0, 180, 0);

                    break;
                default:
                    break;
            }
            if (relativeTo == Space.World)
                p = TransformOrientedPoint(p);
            return p;
        }
        /// <summary>
        /// Each surface returns the slice from the last render build, or null before the first
        /// build. Other indices fall back to the base.
        /// </summary>
        public override Slice3D GetSurfaceSlice(int surfaceIndex)
        {
            switch (surfaceIndex)
            {
                case 0:
                    return slice0;
                case 1:
                    return slice1;
                default:
                    return base.GetSurfaceSlice(surfaceIndex);
            }
        }
    }
}
