/*
 * Plain data types for profile geometry. Point2D, Edge2D and Slice2D describe a 2D cross-section;
 * Point3D, Edge3D and Slice3D hold 3D points, and an Edge3D takes its tag and submesh index from
 * an Edge2D. Apart from copying and list access, the types hold data only. ArcLocks is a
 * serializable set of three axis flags with checks on how many are set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
    /// <summary>
    /// A mutable point holding a relative position, an offset, a 2D normal and a fixed UV that
    /// defaults to zero.
    /// </summary>
    public class Point2D
    {

        public Vector2 normal2D;
        public Vector2 relativePosition;
        public Vector2 offsetPosition;
        public Vector2 fixedUV;

        public Point2D(float relativeX, float relativeY, float offsetX, float offsetY, float normalX, float normalY) : this(new Vector2(relativeX, relativeY), new Vector2(offsetX, offsetY), new Vector2(normalX, normalY), Vector2.zero)
        {
        }

        public Point2D(Vector2 relativePosition, Vector2 offsetPosition, Vector2 normal2D) : this(relativePosition, offsetPosition, normal2D, Vector2.zero)
        {
        }

        public Point2D(Vector2 relativePosition, Vector2 offsetPosition, Vector2 normal2D, Vector2 fixedUV)
        {
            this.relativePosition = relativePosition;
            this.offsetPosition = offsetPosition;
            this.normal2D = normal2D;
            this.fixedUV = fixedUV;
        }

        /// <summary>
        /// Builds a new instance from the field values; Vector2 is a struct, so the copy shares no
        /// state with the original.
        /// </summary>
        public Point2D Copy()
        {
            return new Point2D(relativePosition, offsetPosition, normal2D, fixedUV);
        }

        /// <summary>
        /// Returns a new point on every call, so changing the result does not affect other uses.
        /// </summary>
        public static Point2D Zero
        {
            get
            {
                return new Point2D(Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero);
            }
        }
    }

    public class Edge2D
    {

        private List<Point2D> points;
        public UVMapping uvMapping;
        public Vector2 uvScale;
        public int subMeshIndex;
        public string tag;

        /// <summary>
        /// −1 means no virtual centre; ShapeFactory2D sets 1 for its top edge.
        /// </summary>
        public int virtualCenterIndex = -1;

        public bool reverseMirroing = false;

        /// <summary>
        /// Every other constructor chains here, defaulting to an empty tag, submesh 0, mapping
        /// None, scale (1, 1) and virtual centre −1.
        /// </summary>
        public Edge2D(string tag, int subMeshIndex, UVMapping uvMapping, float scaleU, float scaleV, int virtualCenterIndex)
        {
            points = new List<Point2D>();
            this.tag = tag;
            this.subMeshIndex = subMeshIndex;
            this.uvMapping = uvMapping;
            this.uvScale = new Vector2(scaleU, scaleV);

            this.virtualCenterIndex = virtualCenterIndex;
        }



        public Edge2D(string tag, int subMeshIndex, UVMapping uvMapping, float scaleU, float scaleV) : this(tag, subMeshIndex, uvMapping, scaleU, scaleV, -1)
        {
        }

        public Edge2D(int subMeshIndex, UVMapping uvMapping) : this(string.Empty, subMeshIndex, uvMapping, 1.0f, 1.0f, -1)
        {
        }

        public Edge2D() : this(string.Empty, 0, UVMapping.None, 1.0f, 1.0f, -1)
        {
        }

        /// <summary>
        /// Makes a deep copy: it carries over tag, submesh index, mapping, UV scale and virtual
        /// centre, and clones each point.
        /// </summary>
        public Edge2D Copy()
        {
            Edge2D edge2D = new Edge2D(tag, subMeshIndex, uvMapping, uvScale.x, uvScale.y, virtualCenterIndex);

            for (int i = 0; i < points.Count; ++i)
            {
                edge2D.AddPoint(GetPoint(i).Copy());
            }

            return edge2D;
        }




        public int GetPointsCount()
        {
            return points.Count;
        }

        public Point2D GetPoint(int index)
        {
            return points[index];
        }

        public void AddPoint(Point2D point)
        {
            points.Add(point);
        }

        /// <summary>
        /// Fixed U and V default to 0 when omitted.
        /// </summary>
        public void AddPoint(float relativeX, float relativeY, float offsetX, float offsetY, float normalX, float normalY, float fixedU = 0, float fixedV = 0)
        {
            points.Add(new Point2D(new Vector2(relativeX, relativeY), new Vector2(offsetX, offsetY), new Vector2(normalX, normalY), new Vector2(fixedU, fixedV)));
        }

    }

    public class Slice2D
    {

        public int subMeshCount = 0;

        /// <summary>
        /// Stays null until SetEdges is called.
        /// </summary>
        protected List<Edge2D> edges;

        public Slice2D()
        {

        }

        /// <summary>
        /// Returns a new list holding the same Edge2D objects, so reordering it leaves the slice
        /// unchanged but edits to an edge are shared. It throws ArgumentNullException if SetEdges
        /// was never called, because the List constructor rejects null.
        /// </summary>
        public List<Edge2D> GetEdges()
        {
            return new List<Edge2D>(edges);
        }

        public void SetEdges(List<Edge2D> edges)
        {
            // Stores the caller's list itself, not a copy.
            this.edges = edges;
        }
    }

    public class Point3D
    {

        public Vector3 position;
        public Vector3 normal;
        public Vector2 uv;
        public Vector2 fixedUV;
        public float lengthwisePosition = 0f;
        public float centerwisePosition = 0f;

        public Point3D()
        {

        }

    }

    public class Edge3D
    {

        public string tag = string.Empty;
        public int subMeshIndex = 0;
        public int textureDirection = 1;

        public Vector3 center;
        public float advancementForward = 0.0f;
        public float advancementBackwards = 0.0f;
        public float length = 0f;

        private List<Point3D> points;

        /// <summary>
        /// Takes only the tag and submesh index from the 2D edge; the point list starts empty and
        /// is filled through AddPoint.
        /// </summary>
        public Edge3D(Edge2D edge2D)
        {
            points = new List<Point3D>();
            tag = edge2D.tag;
            subMeshIndex = edge2D.subMeshIndex;
        }

        public int GetPointsCount()
        {
            return points.Count;
        }

        public Point3D GetPoint(int index)
        {
            return points[index];
        }

        public void AddPoint(Point3D point)
        {
            points.Add(point);
        }

        public void RemovePoint(int pointIndex)
        {
            // Points after the removed one shift down by one index.
            points.RemoveAt(pointIndex);
        }

    }

    public class Slice3D
    {
        protected List<Edge3D> edges;

        public Slice3D()
        {
            edges = new List<Edge3D>();
        }

        public void AddEdge(Edge3D edge3D)
        {
            edges.Add(edge3D);
        }

        public Edge3D GetEdge(int index)
        {
            return edges[index];
        }

    }

    [System.Serializable]
    public class ArcLocks
    {

        public bool arcX;
        public bool arcY;
        public bool arcZ;

        public ArcLocks()
        {
        }

        /// <summary>
        /// Number of set flags, from 0 to 3.
        /// </summary>
        private int lockCount
        {
            get
            {
                int count = 0;
                count += arcX ? 1 : 0;
                count += arcY ? 1 : 0;
                count += arcZ ? 1 : 0;
                return count;
            }
        }

        /// <summary>
        /// True only when exactly one flag is set; with none or all three set, both this and
        /// IsValidArc return false.
        /// </summary>
        public bool IsInvalidArc()
        {
            return lockCount == 1;
        }

        /// <summary>
        /// True only when exactly two flags are set, for example arcX and arcZ.
        /// </summary>
        public bool IsValidArc()
        {
            return lockCount == 2;
        }

    }
}
