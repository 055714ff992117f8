/*
 * Edits an object spawner in the editor and passes its settings to an ObjectSpawner component for
 * play. Refresh scales the portal and rebuilds a preview object named SpawingObject, either a ball
 * or a generated box. The preview sits in front of the portal at the distance GetObjectOffset
 * computes. PrepareForGame copies the timing, type, size, rotation and offset into ObjectSpawner
 * and gives it a fresh box when the type is box. It then removes the preview and moves levelObject
 * out from under this item. For boxes, GetObjectOffset reads the preview's mesh, so it must run
 * before the preview is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano {

    public class LevelObjectSpawner : LevelItem {

        #region Private properties

        /// <summary>
        /// Distance from the spawner's origin to each side surface point at size 1; GetSurfacePoint
        /// scales it by size.
        /// </summary>
        private const float radius = 0.735f;
        private ObjectSpawner _objectSpawner;

        #endregion

        #region Public properties

        public float size                       = 1;
        public float interval                   = 1;
        public float delay                      = 0;
        public float intervalVariation          = 0;
        public float spawningSpeed              = 3;
        public ObjectSpawner.ObjectType objectType;
        public GameObject spawningObject;
        public Vector3 objectSize               = Vector3.one;
        public Quaternion objectRotation        = Quaternion.identity;

        #endregion

        #region Private Methods


        /// <summary>
        /// Finds the existing LevelObject child and caches it; this getter does not create one.
        /// </summary>
        protected override GameObject levelObject {
            get {
                if(_levelObject == null) {
                    var child = transform.Find("LevelObject");
                    if(child != null) {
                        _levelObject = child.gameObject;
                    }
                    _levelObject.name = "LevelObject";
                }
                return _levelObject;
            }
        }

        /// <summary>
        /// ObjectSpawner lives on levelObject, so its transform is levelObject's transform;
        /// previews parented to it are the children DestroySpawningObject searches.
        /// </summary>
        public ObjectSpawner objectSpawner {
            get {
                _objectSpawner = _objectSpawner == null ? levelObject.GetComponent<ObjectSpawner>() : _objectSpawner;
                return _objectSpawner;
            }
        }

        #endregion
        
        #region Public Methods
        public override void Init() {
            base.Init();
        }

        public override void PrepareForGame() {
            levelObject.name = "Object Spawner";
            levelObject.transform.SetParent(transform.parent);

            Transform t = levelObject.transform.Find("Arrow");
            if(t != null) {
                DestroyImmediate(t.gameObject);
            }

            objectSpawner.delay             = delay;
            objectSpawner.interval          = interval;
            objectSpawner.intervalVariation = intervalVariation;
            objectSpawner.spawningSpeed     = spawningSpeed;
            objectSpawner.objectType        = objectType;
            objectSpawner.objectSize    = objectSize;
            objectSpawner.objectRotation         = objectRotation;
            // Computed while the preview still exists, because for boxes it measures the preview
            // mesh.
            objectSpawner.objectOffset = GetObjectOffset();
            switch(objectType) {
                case ObjectSpawner.ObjectType.ball : {
                        break;
                    }
                case ObjectSpawner.ObjectType.box : {
                        // The box for play is a new object not named SpawingObject, so
                        // DestroySpawningObject below leaves it in place.
                        objectSpawner.SetSpawningObject(CreateSpawnerBox());
                        break;
                    }
                default : {
                        break;
                    }
            }

            DestroySpawningObject();
            
            base.PrepareForGame();
        }

        /// <summary>
        /// Distance along local forward from the portal to the object's centre: half the object's
        /// depth, plus half the portal's scaled thickness, plus a 0.05 margin; a ball with
        /// objectSize.z 1 sits 0.55 plus that half thickness out.
        /// </summary>
        private float GetObjectOffset() {
            float offsetMargin          = 0.05f;
            if(objectType == ObjectSpawner.ObjectType.ball) {
                return (objectSize.z/2F) + (ObjectSpawner.portalThickness * objectSpawner.portal.transform.localScale.z/2F) +offsetMargin;
            }
            if(objectType == ObjectSpawner.ObjectType.box) {                
                // Uses the box's extent in levelObject space, so a box turned on its side
                // contributes its turned depth.
                Bounds localBounds      = GetLocalBounds(spawningObject.GetComponent<MeshFilter>(), levelObject.transform);
                return localBounds.extents.z + (ObjectSpawner.portalThickness * objectSpawner.portal.transform.localScale.z/2F) + offsetMargin;
            }
            return 0;
        }

        //Calculate bounds to parent
        Bounds GetLocalBounds(MeshFilter target, Transform parent) {
            // Encloses the mesh's eight bounding corners in parent space with the target's local
            // position zeroed, so only its rotation and scale count; the bounds start at the
            // origin, which always stays inside, and the position is restored afterwards.
            Vector3 position = target.transform.localPosition;
            target.transform.localPosition = Vector3.zero;

            OrientedPoint rotation = new OrientedPoint(Vector3.zero,target.transform.rotation);

            Bounds bounds = new Bounds();
            bounds.center = Vector3.zero;

            // encapsulate corners
            Bounds meshBounds = target.sharedMesh.bounds;
            Vector3[] corners = new Vector3[8];
            corners[0] = new Vector3(meshBounds.extents.x, meshBounds.extents.y, meshBounds.extents.z);
            corners[1] = new Vector3(meshBounds.extents.x, -meshBounds.extents.y, meshBounds.extents.z);
            corners[2] = new Vector3(meshBounds.extents.x, meshBounds.extents.y, -meshBounds.extents.z);
            corners[3] = new Vector3(meshBounds.extents.x, -meshBounds.extents.y, -meshBounds.extents.z);
            corners[4] = new Vector3(-meshBounds.extents.x, meshBounds.extents.y, meshBounds.extents.z);
            corners[5] = new Vector3(-meshBounds.extents.x, -meshBounds.extents.y, meshBounds.extents.z);
            corners[6] = new Vector3(-meshBounds.extents.x, meshBounds.extents.y, -meshBounds.extents.z);
            corners[7] = new Vector3(-meshBounds.extents.x, -meshBounds.extents.y, -meshBounds.extents.z);

            //For each corner
            for(int i = 0; i < corners.Length; i++) {
                // - transform rotation
                Vector3 extent = target.transform.TransformPoint(meshBounds.center + corners[i]);
                // - transform position, parent too
                extent = parent.InverseTransformPoint(extent);
                // encapsulate the bounding area
                bounds.Encapsulate(extent);
            }
            //Restore target transformation
            target.transform.localPosition = position;
            return bounds;
        }

        SpawnerBall CreateSpawnerBall() {
            var ball = ResourceHandler.LoadSpawnerBall();
            // size takes objectSize.z, while the scale takes all three components.
            ball.size = objectSize.z;
            ball.name = "Spawner Ball";
            ball.transform.localScale = objectSize;
            return ball;
        }

        /// <summary>
        /// Builds a box GameObject: a generated bevelled mesh sized by objectSize, two materials, a
        /// collider with the PushBox physics material, a Rigidbody and a SpawnerBox on the Obstacle
        /// layer, parented under the spawner.
        /// </summary>
        SpawnerBox CreateSpawnerBox() {
            float edgeSize  = 0.02f;
            float cornerSize= 0.25f;
            var boxGO       = new GameObject("Spawner Box");

            var mesh        = new Mesh();
            mesh.name       = "SpawnerBox_renderer";

            // The generator's static settings are reset before this box's values are written.
            GeneratorPushBox.ResetSettings();
            GeneratorPushBox.size           = objectSize;
            GeneratorPushBox.edgeSize      = edgeSize;
            GeneratorPushBox.cornerSize    = cornerSize;

            GeneratorPushBox.GenerateMesh(ref mesh);

            MeshFilter meshFilter = boxGO.AddComponent< MeshFilter>();
            meshFilter.sharedMesh = mesh;

            var materials = new Material[2];
            materials[0] = UnityEngine.Resources.Load<Material>("Materials/SpawnerBox1");
            materials[1] = UnityEngine.Resources.Load<Material>("Materials/SpawnerBox2");

            var meshRenderer = boxGO.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterials = materials;

            meshRenderer.receiveShadows = true;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

            BoxCollider collider = boxGO.AddComponent<BoxCollider>();
            collider.sharedMaterial = UnityEngine.Resources.Load<PhysicMaterial>("PhysicsMaterials/PushBox");

            boxGO.AddComponent<Rigidbody>();
            SpawnerBox box = boxGO.AddComponent<SpawnerBox>();
            box.gameObject.layer = Layers.Obstacle;
            
            box.gameObject.transform.SetParent(objectSpawner.transform);
            box.size = objectSize;
            return box;
        }

        public override void Refresh() {
            name = "Object Spawner " + instanceId;
            RefreshShape();
            // Rebuilt on each refresh, so changes to type, size and rotation show up.
            RefreshSpawningObject();

            base.Refresh();
        }

        void RefreshShape() {
            objectSpawner.portal.transform.localScale = Vector3.one * size;
        }

        void RefreshSpawningObject() {
            // The old preview is removed first, so only one SpawingObject child exists afterwards.
            DestroySpawningObject();
            if(objectType == ObjectSpawner.ObjectType.ball) {
                spawningObject = CreateSpawnerBall().gameObject;
            } else if(objectType == ObjectSpawner.ObjectType.box) {
                spawningObject = CreateSpawnerBox().gameObject;
            }
            // This name is the key DestroySpawningObject matches, so the two strings must stay
            // identical.
            spawningObject.name = "SpawingObject";
            spawningObject.transform.SetParent(objectSpawner.transform);
            spawningObject.transform.localRotation = objectRotation;
            // Placed along the portal's forward axis at the computed offset.
            spawningObject.transform.localPosition = Vector3.forward * GetObjectOffset();
        }

        void DestroySpawningObject() {
            // Matches are collected first and destroyed afterwards, because destroying inside the
            // index loop would shift later children and skip some.
            List<GameObject> goToDestroy = new List<GameObject>();
            for(int i = 0; i < levelObject.transform.childCount; i++) {
                if(levelObject.transform.GetChild(i).name == "SpawingObject") {
                    goToDestroy.Add(levelObject.transform.GetChild(i).gameObject);
                }
            }
            for(int i = 0; i < goToDestroy.Count; i++) {
                DestroyImmediate(goToDestroy[i]);
            }
            goToDestroy.Clear();
        }
        #endregion
        #region LevelItem
        public override int GetSurfacesCount ()
        {
            return 5;
        }
		
        /// <summary>
        /// Point 0 is the origin; points 1 to 4 sit radius × size below, above, right and left,
        /// each facing back toward the centre, and relativePosition is ignored; size 2 puts them
        /// 1.47 units out.
        /// </summary>
        public override OrientedPoint GetSurfacePoint (int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World)
        {
            OrientedPoint point = OrientedPoint.zero;
            switch(surfaceIndex) {
                case 0 : point = OrientedPoint.zero;
                    break;
                case 1 : point = new OrientedPoint(Vector3.down * radius * size, Quaternion.LookRotation(Vector3.up, Vector3.forward));
                    break;
                case 2 : point = new OrientedPoint(Vector3.up * radius * size, Quaternion.LookRotation(Vector3.down, Vector3.forward));
                    break;
                case 3 : point = new OrientedPoint(Vector3.right * radius * size, Quaternion.LookRotation(Vector3.left, Vector3.forward));
                    break;
                case 4 : point = new OrientedPoint(Vector3.left * radius * size, Quaternion.LookRotation(Vector3.right, Vector3.forward));
                    break;
            }
            if(relativeTo == Space.World) {
                point = TransformOrientedPoint(point);
            }
            return point;
        }

        #endregion

    }
}
