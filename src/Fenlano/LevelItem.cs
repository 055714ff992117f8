/*
 * Keeps a level element placed relative to a surface point of another element while the level is
 * edited. Each item stores an anchor parent with a surface index and point, its own pivot surface
 * point, and a position and rotation offset in the parent's anchor frame. Subclasses supply
 * GetSurfacePoint, which turns those indices into oriented points. In edit mode Update calls
 * RefreshLocation every frame. That keeps the root under the level object, honours a parent's lock
 * flags through cached world values, puts the pivot at the root origin and places the root at the
 * anchor. Parents keep a list of anchored children, which anchoring, duplication and destruction
 * keep in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
    /// <summary>
    /// Frames used by Get/SetPosition and Get/SetRotation. Pivot is the anchor frame further turned
    /// by offsetRotation, Parent is the raw offset in the anchor frame, and World is scene space.
    /// </summary>
    public enum EditSpace
    {
        Pivot,
        Parent,
        World
    }

    /// <summary>
    /// ExecuteInEditMode lets Awake, Update and OnDestroy run in the editor. Each returns at once
    /// outside edit mode, so the anchoring logic only works while editing.
    /// </summary>
    [ExecuteInEditMode]
    [SelectionBase]
    public class LevelItem : CustomMonoBehaviour
    {
        // ------------- [DATA:AnchoringSurface]
        public LevelItem anchorParent;
        /// <summary>
        /// Stays -1 until an anchor is set; GetParentAnchoringPoint passes it unchanged to the
        /// parent's GetSurfacePoint.
        /// </summary>
        public int anchorSurfaceIndex = -1;
        public Vector2 anchorSurfacePoint = Vector2.one * 0.5f;

        // ------------- [DATA:AnchoredSurface]
        public int pivotSurfaceIndex;
        public Vector2 pivotSurfacePoint = Vector2.one * 0.5f;
        /// <summary>
        /// UpdateSceneTransfom applies this in the pivot point's own frame, with z negated.
        /// </summary>
        public Vector3 pivotSurfacePointOffset = Vector3.zero;

        // ------------- [DATA:ALL]
        public Vector3 offsetPosition = Vector3.zero; // position of pivot child relative to anchor parent
        public Quaternion offsetRotation = Quaternion.identity; // rotation of pivot child relative to anchor parent

        /// <summary>
        /// RefreshLocation re-applies these when the anchor parent locks children position or
        /// rotation, so the child keeps its world pose while the parent moves.
        /// </summary>
        public Vector3 worldPosition = Vector3.zero; // cached, compared against on update, because OnDestroy would make the item disappear
        public Quaternion worldRotation = Quaternion.identity; // cached, compared against on update, because OnDestroy would make the item disappear

        // ------------- [REFS]
        [SerializeField]
        protected int instanceId;
        [SerializeField]
        protected bool levelItemInitialized;
        [SerializeField]
        protected List<LevelItem> anchoredChildren;

        // ------------- [CONNECT]
        public bool terrainInversConnect;

        // ------------- [MOVE_WITH_PARENT]
        public bool lockChildrenPosition;
        public bool lockChildrenRotation;

        public MeshStats meshStats;
        public MeshStats colliderStats;

        protected virtual GameObject levelObject
        {
            get
            {
                return _levelObject;
            }
        }

        protected GameObject _levelObject;

        /// <summary>
        /// Set by code that makes a copy itself, so Awake clears the flag instead of running
        /// OnDuplicated.
        /// </summary>
        public bool cloned;

        private bool preparingForGame;


        public virtual void Awake()
        {
            if (!Application.isEditor || Application.isPlaying)
                return;

            if (instanceId == 0)
                instanceId = GetInstanceID();

            // A stored id that differs from the current one, with a negative current id, is
            // treated as a duplicate.
            if (instanceId != GetInstanceID() && GetInstanceID() < 0)
            {
                instanceId = GetInstanceID();
                if (cloned)
                {
                    cloned = false;
                }
                else
                    OnDuplicated();
            }

            Init();
        }

        /// <summary>
        /// Runs every editor frame, so items follow parents that are moved in the scene.
        /// </summary>
        public virtual void Update()
        {
            if (!Application.isEditor || Application.isPlaying)
                return;

            RefreshLocation();
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        void OnDestroy()
        {
            if (!Application.isEditor || Application.isPlaying)
                return;

            if (preparingForGame)
                return;

            // When the item is deleted in the editor, it leaves its parent's child list.
            if (anchorParent != null)
                anchorParent.RemoveAnchoredChild(this);
        }

        void OnDuplicated()
        {
            // The copy starts with no children. It then registers as an extra child of the same
            // parent and shifts by (1,1,1) in world, so it doesn't cover the item it was copied
            // from.
            anchoredChildren.Clear();
            if (anchorParent != null)
                anchorParent.AddAnchoredChild(this);

            SetPosition(GetPosition(EditSpace.World) + Vector3.one, EditSpace.World);
        }

        public virtual void Init()
        {
            if (levelItemInitialized)
                return;

            if (anchoredChildren == null)
                anchoredChildren = new List<LevelItem>();

            // Resets the pivot point to the surface's default, which is (0.5, 0.5) unless
            // overridden.
            pivotSurfacePoint = GetSurfaceDefaultRelativePosition(pivotSurfaceIndex);
            levelItemInitialized = true;
        }

        public virtual void Refresh()
        {
            RefreshLocation();
        }

        public void RefreshLocation()
        {
            AssureSceneParenting();
            
            // make sure LevelElementsController position is the one it should be (because of LockChildren) -----------
            if (anchorParent && anchorParent.lockChildrenPosition)
            {
                SetPosition(worldPosition, EditSpace.World);
            }
            else
            {
                // Otherwise the cache follows the offsets. Position and rotation each read only
                // the parent anchoring point, so neither step depends on the other.
                worldPosition = GetPosition(EditSpace.World);
            }

            if (anchorParent && anchorParent.lockChildrenRotation)
            {
                SetRotation(worldRotation, EditSpace.World);
            }
            else
            {
                worldRotation = GetRotation(EditSpace.World);
            }

            // Runs last so the scene transforms reflect any offsets rewritten above.
            UpdateSceneTransfom();
        }

        public void UpdateWorldLocation()
        {
            worldPosition = GetPosition(EditSpace.World);
            worldRotation = GetRotation(EditSpace.World);
        }

        private void AssureSceneParenting()
        {
            // Every item is a direct child of the level object. Anchoring lives in anchorParent,
            // not in the transform hierarchy.
            if (transform.parent != LevelController.parentLevelObject.transform)
                transform.parent = LevelController.parentLevelObject.transform;
        }

        public virtual void PrepareForGame()
        {
            // Destroys the item at once, so overrides must move out anything that has to survive
            // before calling this.
            DestroyImmediate(gameObject);
        }

        // General surface methods -----------------------------------------------------------------------------

        public virtual Vector2 GetSurfaceDefaultRelativePosition(int surfaceIndex)
        {
            return Vector2.one * 0.5f;
        }

        public virtual OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo)
        {
            // Subclasses must override this and GetSurfacesCount, because the base versions throw.
            throw new Exception("GetSurfacePoint not implemented for: " + name);
        }

        public virtual int GetSurfacesCount()
        {
            throw new Exception("GetAnchoringSurfacesCount not implemented for: " + name);
        }

        public virtual Slice3D GetSurfaceSlice(int surfaceIndex)
        {
            return null;
        }

        // Anchored surface methods ---------------------------------------------------------------------------

        public virtual OrientedPoint GetVisualAnchoringPoint(int surfaceIndex)
        {
            return GetSurfacePoint(surfaceIndex, Vector2.one * 0.5f, Space.World);
        }

        // position - offsets ----------------------------------------------------------------------------------------

        public void SetPivot(int pivotSurfaceIndex, Vector2 pivotSurfacePoint, bool lockWorld=false, bool lockParent=false)
        {
            if (lockWorld)
            {
                // Anchor frame, turned 180° about y as in GetPosition.
                OrientedPoint orientedPoint = GetParentAnchoringPoint();
                orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);

                OrientedPoint currentSurfacePoint = GetSurfacePoint(this.pivotSurfaceIndex, this.pivotSurfacePoint, Space.World);
                // Both points are taken before the fields are overwritten below. The parameters
                // shadow the fields, hence the use of this.
                OrientedPoint futureSurfacePoint = GetSurfacePoint(pivotSurfaceIndex, pivotSurfacePoint, Space.World);

                // The shift between the old and new pivot, expressed in the anchor frame, is added
                // so the item stays in place in world. The rotation gets the relative turn between
                // the two surface orientations.
                offsetPosition += orientedPoint.InverseTransformPoint(futureSurfacePoint.position) - orientedPoint.InverseTransformPoint(currentSurfacePoint.position);
                offsetRotation = offsetRotation * (Quaternion.Inverse(currentSurfacePoint.rotation) * futureSurfacePoint.rotation);
            }
            else if (!lockParent)
            {
                // With neither lock the offsets reset and the new pivot snaps onto the anchor
                // point. lockParent alone keeps the offsets as they are.
                offsetPosition = Vector3.zero;
                offsetRotation = Quaternion.identity;
            }

            this.pivotSurfaceIndex = pivotSurfaceIndex;
            this.pivotSurfacePoint = pivotSurfacePoint;
        }

        public Vector3 GetPosition(EditSpace space)
        {
            switch (space)
            {
                case EditSpace.Pivot:
                    OrientedPoint orientedPoint = GetParentAnchoringPoint();
                    // Pivot case: the world position seen from the anchor frame further turned by
                    // offsetRotation.
                    orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);
                    orientedPoint.rotation *= offsetRotation;
                    Vector3 p = GetPosition(EditSpace.World);
                    return orientedPoint.InverseTransformPoint(p);                    
                case EditSpace.Parent:
                    return offsetPosition;
                case EditSpace.World:
                    // Example: with no parent the rotation is 180°·180° = identity at the origin,
                    // so an offsetPosition of (1,0,2) gives a world position of (1,0,2).
                    orientedPoint = GetParentAnchoringPoint();
                    orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);
                    return orientedPoint.TransformPoint(offsetPosition);
                default:
                    return Vector3.zero;                    
            }
        }

        public void SetPosition(Vector3 position, EditSpace space)
        {
            switch (space)
            {
                case EditSpace.Pivot:
                    OrientedPoint orientedPoint = GetParentAnchoringPoint();
                    orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);
                    orientedPoint.rotation *= offsetRotation;
                    // Converts Pivot to world, then the World case converts to Parent, which
                    // stores offsetPosition.
                    SetPosition(orientedPoint.TransformPoint(position), EditSpace.World);
                    break;
                case EditSpace.Parent:
                    offsetPosition = position;
                    break;
                case EditSpace.World:
                    orientedPoint = GetParentAnchoringPoint();
                    orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);
                    SetPosition(orientedPoint.InverseTransformPoint(position), EditSpace.Parent);
                    break;
            }
        }

        public Quaternion GetRotation(EditSpace space)
        {
            switch (space)
            {
                case EditSpace.Pivot:
                    return Quaternion.identity;
                case EditSpace.Parent:
                    return offsetRotation;
                case EditSpace.World:
                    OrientedPoint orientedPoint = GetParentAnchoringPoint();
                    orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);
                    return orientedPoint.rotation * offsetRotation; 
                default:
                    return Quaternion.identity;                    
            }
        }

        public void SetRotation(Quaternion rotation, EditSpace space)
        {
            switch (space)
            {
                case EditSpace.Pivot:

                    break;
                case EditSpace.Parent:
                    offsetRotation = rotation;
                    break;
                case EditSpace.World:
                    OrientedPoint orientedPoint = GetParentAnchoringPoint();
                    orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);

                    // Solves anchorRotation · offset = rotation for the offset.
                    offsetRotation = Quaternion.Inverse(orientedPoint.rotation) * rotation;
                    break;
            }
        }

        public OrientedPoint TransformOrientedPoint(OrientedPoint orientedPoint)
        {
            orientedPoint.position = TransformPoint(orientedPoint.position);
            // Surface points are given in levelObject's local space. The position goes through
            // TransformPointUnscaled_, and the rotation is prefixed by levelObject's world
            // rotation.
            orientedPoint.rotation = levelObject.transform.rotation * orientedPoint.rotation;

            return orientedPoint;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            point = levelObject.transform.TransformPointUnscaled_(point);

            return point;
        }

        public Quaternion GetLevelObjectRotation()
        {
            return levelObject.transform.rotation;
        }

        public Quaternion GetLevelObjectLocalRotation()
        {
            return levelObject.transform.localRotation;
        }

        void UpdateSceneTransfom()
        {
            // Pivot transform
            OrientedPoint orientedPoint = GetSurfacePoint(pivotSurfaceIndex, pivotSurfacePoint, Space.Self);

            // surface offset
            Vector3 translate = pivotSurfacePointOffset;
            translate.z *= -1;
            orientedPoint.position = orientedPoint.TransformPoint(translate);
            // Inverting the pivot's pose puts that point at the root's origin with identity
            // orientation: localRotation·p + localPosition = R⁻¹p − R⁻¹p = 0.
            levelObject.transform.localPosition = Quaternion.Inverse(orientedPoint.rotation) * -orientedPoint.position;
            levelObject.transform.localRotation = Quaternion.Inverse(orientedPoint.rotation);

            // Self transform
            OrientedPoint anchoringPoint = GetParentAnchoringPoint();
            anchoringPoint.rotation *= Quaternion.Euler(0, 180, 0);

            // The root is then placed at the offset within the anchor frame, and its scale is
            // forced to 1.
            transform.position = anchoringPoint.TransformPoint(offsetPosition);
            transform.rotation = anchoringPoint.rotation * offsetRotation;
            transform.localScale = Vector3.one;
        }

        public void SetParentAchoringPoint(LevelItem anchoringParent, int anchoringSurfaceIndex, Vector2 anchoringSurfacePoint, bool lockWorld = false, bool lockParent = false)
        {
            // The item leaves the old parent's list before joining the new one; a null parent just
            // detaches it.
            if (anchorParent != null)
                anchorParent.RemoveAnchoredChild(this);

            anchorParent = anchoringParent;
            
            anchorSurfaceIndex = anchoringSurfaceIndex;
            anchorSurfacePoint = anchoringSurfacePoint;

            if (anchorParent != null)
                anchorParent.AddAnchoredChild(this);

            // lockWorld keeps the current world pose by deriving the offsets from the transform.
            // lockParent keeps the old offsets, now read against the new anchor. Otherwise the
            // offsets reset so the item sits on the anchor.
            if (lockWorld)
            {
                OrientedPoint orientedPoint = GetParentAnchoringPoint();
                orientedPoint.rotation *= Quaternion.Euler(0, 180, 0);

                offsetPosition = orientedPoint.InverseTransformPoint(transform.position);
                offsetRotation = Quaternion.Inverse(orientedPoint.rotation) * transform.rotation;
            }
            else if (!lockParent)
            {
                offsetPosition = Vector3.zero;
                offsetRotation = Quaternion.identity;
            }
        }

        public OrientedPoint GetParentAnchoringPoint()
        {
            // Without a parent the anchor is the origin turned 180° about y, and the callers'
            // extra 180° turn cancels that to identity.
            if (anchorParent == null)
                return new OrientedPoint(Vector3.zero, Quaternion.Euler(0, 180, 0));
            return anchorParent.GetSurfacePoint(anchorSurfaceIndex, anchorSurfacePoint, Space.World);
        }

        // get the dispacement caused by the parent anchorpoint (useful to leave a surface)
        public Vector3 GetCumulatedConnectDisplacement()
        {
            Vector3 cumulatedDisplacement = Vector3.zero;
            if (anchorParent != null)
            {
                Vector3 connectDisplacement = GetConnectDisplacement();

                // detect infinite displacement because too large or small offset
                if (Mathf.Abs(connectDisplacement.y) < 0.1f && Mathf.Abs(connectDisplacement.z) < 0.1f)
                {
                    // Climbs the anchor chain while each step's y and z stay under 0.1; x is
                    // unbounded. The parent's sum is negated when the item is anchored to surface
                    // 0. E.g. (0.3, 0.05, 0) is added, while (0, 0.2, 0) gives zero and stops the
                    // climb.
                    cumulatedDisplacement += connectDisplacement;

                    cumulatedDisplacement += anchorParent.GetCumulatedConnectDisplacement() * (anchorSurfaceIndex == 0 ? -1 : 1);
                }
            }

            return cumulatedDisplacement;
        }

        public Vector3 GetConnectDisplacement()
        {
            Vector3 displacement = Vector3.zero;
            if (anchorParent != null)
            {
                OrientedPoint anchorPoint = new OrientedPoint(Vector3.zero, Quaternion.Euler(0, 180, 0));
                // Uses the centres (0.5, 0.5) of both surfaces, not the stored anchor and pivot
                // points. The result is the pivot centre in the parent surface's frame turned 180°
                // about y.
                anchorPoint = anchorParent.GetSurfacePoint(anchorSurfaceIndex, Vector2.one * 0.5f, Space.World);
                anchorPoint.rotation *= Quaternion.Euler(0, 180, 0);
                Vector3 pivotPoint = GetSurfacePoint(pivotSurfaceIndex, Vector2.one * 0.5f, Space.World).position;
                displacement += anchorPoint.InverseTransformPoint(pivotPoint);
            }

            return displacement;
        }

        // children items management ----------------------------------------------------------------------

        public bool HasChild(LevelItem item)
        {
            // A null list means no children yet. Add and Remove create the list on demand, and
            // Remove returns false when the item was not in it.
            if (anchoredChildren == null)
                    return false;
            return anchoredChildren.Contains(item);
        }

        public void AddAnchoredChild(LevelItem item)
        {
            if (anchoredChildren == null)
                anchoredChildren = new List<LevelItem>();
            anchoredChildren.Add(item);
        }

        public bool RemoveAnchoredChild(LevelItem item)
        {
            if (anchoredChildren == null)
                anchoredChildren = new List<LevelItem>();
            return anchoredChildren.Remove(item);
        }

        public List<LevelItem> GetAnchoredChildren()
        {
            // Returns a copy, so callers can re-anchor children while iterating without changing
            // this list under them.
            return new List<LevelItem>(anchoredChildren);
        }

        public void GetAnchoredChildrenRecursive(ref List<LevelItem> allChildren)
        {
            // All direct children are appended before any grandchildren, so each item's children
            // come before their descendants. Destroyed (null) entries are skipped. The list must
            // exist, as it does after Init.
            foreach (LevelItem child in anchoredChildren)
            {
                if (child != null)
                    allChildren.Add(child);
            }

            foreach (LevelItem child in anchoredChildren)
            {
                if (child != null)
                    child.GetAnchoredChildrenRecursive(ref allChildren);
            }
        }

        /// <summary>
        /// Depth-first search through the whole anchored subtree, skipping null entries.
        /// </summary>
        public bool ExistsInChildren(LevelItem item)
        {
            foreach(LevelItem child in anchoredChildren)
            {
                if (child == null)
                    continue;

                if (child == item)
                    return true;
                else if (child.ExistsInChildren(item))
                    return true;
            }
            return false;
        }

        public void RefreshWithChildren()
        {
            // The parent refreshes first, because children's positions are read from the parent's
            // surface points.
            Refresh();
            foreach (LevelItem child in anchoredChildren)
            {
                if (child != null)
                    child.RefreshWithChildren();
            }
        }
    }
}
