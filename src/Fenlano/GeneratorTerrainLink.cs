/*
 * Builds a 0.4-deep slab mesh whose width, seen from above, goes from widthIn at z = 0 to widthOut
 * at z = 2 * cornerRadius through an inner and an outer quarter-circle corner on each side. The
 * result is either a render mesh made of six UV-mapped strips or a collider made of one strip.
 * GenerateMesh chooses the path. Each strip generator sweeps one 2D profile edge through both
 * corners and returns a list of 3D cross-section edges, which GeneratorCommon then turns into UVs
 * and mesh geometry. Every generator reads the shared static settings below, so they must be set,
 * or restored with ResetSettings, before GenerateMesh runs.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Fenlano
{
    public static class GeneratorTerrainLink
    {
        /// <summary>
        /// Full width at the near end (z = 0); each side wall starts at x = ±widthIn / 2.
        /// </summary>
        public static float widthIn = 8;
        /// <summary>
        /// Full width at the far end (z = 2 * cornerRadius); the outer corners end at x = ±widthOut
        /// / 2.
        /// </summary>
        public static float widthOut = 5;
        /// <summary>
        /// Radius of both quarter-circle corners; it also sets the z extent, since each corner
        /// advances cornerRadius in z.
        /// </summary>
        public static float cornerRadius = 1;
        /// <summary>
        /// Number of angle steps per 90-degree corner, giving cornerRezolution + 1 edges per
        /// corner. It is a float, so a non-integer value stops the loop short of 90 degrees: 2.5
        /// gives angles 0, 36 and 72.
        /// </summary>
        public static float cornerRezolution = 3;
        /// <summary>
        /// When set, its edge at the same index as the shape edge is handed to CalculateStripUVs
        /// for each render strip; when null, null is passed instead.
        /// </summary>
        public static Slice3D connectSlice = null;
        /// <summary>
        /// This and the next two values are passed unchanged to GeneratorCommon.CalculateStripUVs
        /// for every render strip and are not read anywhere else here.
        /// </summary>
        public static bool stripAdvanceForward = true;
        public static bool inverseConnect = false;
        public static float connectDisplacement = 0;

        /// <summary>
        /// Restores every shared setting to the same values as the field initializers, so a later
        /// call is not affected by settings left over from an earlier one.
        /// </summary>
        public static void ResetSettings()
        {
            GeneratorTerrainLink.widthIn = 8;
            GeneratorTerrainLink.widthOut = 5;
            GeneratorTerrainLink.cornerRadius = 1;
            GeneratorTerrainLink.cornerRezolution = 3;
            GeneratorTerrainLink.connectSlice = null;
            GeneratorTerrainLink.stripAdvanceForward = true;
            GeneratorTerrainLink.inverseConnect = false;
            GeneratorTerrainLink.connectDisplacement = 0;
        }

        public static MeshStats GenerateMesh(bool isCollider,
                                        ref Mesh mesh,
                                        ref Slice3D slice0,
                                        ref Slice3D slice1)
        {
            // Both slices are replaced with new ones before either path runs, so in the collider
            // path the caller gets back two empty slices.
            slice0 = new Slice3D();
            slice1 = new Slice3D();

            EditableMesh editMesh = null;
            if (isCollider)
            {
                editMesh = new EditableMesh(EditableMeshType.Collider);
                GenerateCollider(ref editMesh);
            }
            else
            {
                editMesh = new EditableMesh(EditableMeshType.Renderer);
                GenerateRenderer(ref editMesh, ref slice0, ref slice1);
            }

            // Geometry is built first in the EditableMesh and copied into the caller's Mesh only
            // at the end; the returned stats come from that same EditableMesh.
            editMesh.ExportTo(ref mesh);

            return editMesh.stats;
        }

        /// <summary>
        /// Builds six strips from shape edges 0 to 5 in a fixed order: left side, right side, left
        /// top band, right top band, middle top, and bottom. Edge k of the shape feeds generator k,
        /// so the shape must supply at least six edges in that order.
        /// </summary>
        private static void GenerateRenderer(ref EditableMesh editMesh,
                                             ref Slice3D slice0,
                                             ref Slice3D slice1)
        {
            // The 2D shape supplies only the profile edges; their order decides which generator
            // each one feeds.
            Slice2D shape = ShapeFactory2D.GetTerrainMesh();

            List<Edge2D> edges = shape.GetEdges();
            List<Edge3D> edges3D;
            int edgeIndex = 0;
            Edge2D e2D = edges[edgeIndex];
            // The xSign of -1 mirrors the strip onto the negative-x side; edge 1 below uses +1 for
            // the positive-x side.
            edges3D = GenerateStripSide(e2D, -1);
            // Reads the connect slice at the same index as the shape edge, so edge k of the two
            // slices lines up.
            Edge3D slice3D = (connectSlice == null) ? null : connectSlice.GetEdge(edgeIndex);
            // UVs are computed on the 3D edges before the strip's end edges are recorded in the
            // slices and before the strip is added to the mesh.
            GeneratorCommon.CalculateStripUVs(ref edges3D, e2D, slice3D, stripAdvanceForward, inverseConnect, connectDisplacement);
            // slice0 receives the first cross-section of each strip (the z = 0 end) and slice1 the
            // last one (the far end). Because strips are added in shape-edge order, slice edge k
            // comes from shape edge k.
            slice0.AddEdge(edges3D[0]);
            slice1.AddEdge(edges3D[edges3D.Count - 1]);
            GeneratorCommon.AddStripToMesh(ref editMesh, edges3D, Triangulation.None);

            edgeIndex = 1;
            e2D = edges[edgeIndex];
            edges3D = GenerateStripSide(e2D, 1);
            slice3D = (connectSlice == null) ? null : connectSlice.GetEdge(edgeIndex);
            GeneratorCommon.CalculateStripUVs(ref edges3D, e2D, slice3D, stripAdvanceForward, inverseConnect, connectDisplacement);
			slice0.AddEdge(edges3D[0]);
			slice1.AddEdge(edges3D[edges3D.Count - 1]);
            GeneratorCommon.AddStripToMesh(ref editMesh, edges3D, Triangulation.None);

            edgeIndex = 2;
            e2D = edges[edgeIndex];
            // Top bands are horizontal 0.4-wide rims along the top of each side wall, again
            // mirrored by xSign.
            edges3D = GenerateStripTopSide(e2D, -1);
            slice3D = (connectSlice == null) ? null : connectSlice.GetEdge(edgeIndex);
            GeneratorCommon.CalculateStripUVs(ref edges3D, e2D, slice3D, stripAdvanceForward, inverseConnect, connectDisplacement);
            slice0.AddEdge(edges3D[0]);
            slice1.AddEdge(edges3D[edges3D.Count - 1]);
            GeneratorCommon.AddStripToMesh(ref editMesh, edges3D, Triangulation.None);

            edgeIndex = 3;
            e2D = edges[edgeIndex];
            edges3D = GenerateStripTopSide(e2D, 1);
            slice3D = (connectSlice == null) ? null : connectSlice.GetEdge(edgeIndex);
            GeneratorCommon.CalculateStripUVs(ref edges3D, e2D, slice3D, stripAdvanceForward, inverseConnect, connectDisplacement);
			slice0.AddEdge(edges3D[0]);
			slice1.AddEdge(edges3D[edges3D.Count - 1]);
            GeneratorCommon.AddStripToMesh(ref editMesh, edges3D, Triangulation.None);

            edgeIndex = 4;
            e2D = edges[edgeIndex];
            // The middle top strip spans between the two top bands, and the bottom strip closes
            // the underside.
            edges3D = GenerateStripTop(e2D);
            slice3D = (connectSlice == null) ? null : connectSlice.GetEdge(edgeIndex);
            GeneratorCommon.CalculateStripUVs(ref edges3D, e2D, slice3D, stripAdvanceForward, inverseConnect, connectDisplacement);
			slice0.AddEdge(edges3D[0]);
			slice1.AddEdge(edges3D[edges3D.Count - 1]);
            GeneratorCommon.AddStripToMesh(ref editMesh, edges3D, Triangulation.None);

            edgeIndex = 5;
            e2D = edges[edgeIndex];
            edges3D = GenerateStripBottom(e2D);
            slice3D = (connectSlice == null) ? null : connectSlice.GetEdge(edgeIndex);
            GeneratorCommon.CalculateStripUVs(ref edges3D, e2D, slice3D, stripAdvanceForward, inverseConnect, connectDisplacement);
			slice0.AddEdge(edges3D[0]);
			slice1.AddEdge(edges3D[edges3D.Count - 1]);
            GeneratorCommon.AddStripToMesh(ref editMesh, edges3D, Triangulation.None);
        }

        /// <summary>
        /// The collider uses only edge 0 of the collider shape; any other edges the shape may have
        /// are ignored. No UVs or slices are produced.
        /// </summary>
        private static void GenerateCollider(ref EditableMesh editMesh)
        {
            Slice2D shape = ShapeFactory2D.GetTerrainCollider();

            List<Edge2D> edges = shape.GetEdges();
            List<Edge3D> edges3D;
            int edgeIndex = 0;

            Edge2D e2D = edges[edgeIndex];
            edges3D = GenerateStripCollider(e2D);
            GeneratorCommon.AddStripToMesh(ref editMesh, edges3D, Triangulation.None);
        }

        //	Generate side strip
        //	by default oriented for xSign = -1, for xSign = 1 flip
        private static List<Edge3D> GenerateStripSide(Edge2D edge2D,

                                                      int xSign)
        {
            // Produces vertical wall cross-sections: each 3D edge has one point at y = 0 and one
            // at y = -0.4. It emits cornerRezolution + 1 edges for the inner corner followed by as
            // many for the outer corner.
            List<Edge3D> edges = new List<Edge3D>();

            //	in
            float ang;
            Vector2 point = Vector2.zero;
            Vector2 normal = Vector2.zero;
            // Arc length of one angle step. With cornerRadius 1 and cornerRezolution 3 this is 2π
            // * 1 * 30 / 360 ≈ 0.524.
            float cpDist = 2 * Mathf.PI * cornerRadius * (90 / cornerRezolution) / 360;
            // This is the distance reported between the end of the inner corner and the start of
            // the outer corner: half the width difference less both corner radii, as a length.
            float outLength = Mathf.Abs((widthIn - widthOut) / 2 - 2 * cornerRadius);
            Edge3D edge;
            Point3D p;
            Point3D p2;
            // Inner corner: point moves from (0, 0) at 0° to (r, r) at 90°, so the wall shifts r
            // toward the centre while advancing r in z.
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point.y = Mathf.Sin(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                // The normal points away from the arc centre at (r, 0): it is (-1, 0) at 0° and
                // (0, 1) at 90°.
                normal = (point - Vector2.right * cornerRadius).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                // Advancements give the distance to the neighbouring cross-sections. The first
                // edge has nothing before it, and the last inner edge reaches across the straight
                // gap of outLength to the outer corner.
                edge.advancementForward = ((i == 0) ? (0) : (cpDist));
                edge.advancementBackwards = ((i == cornerRezolution) ? (outLength) : (cpDist));
                edge.length = 0.4f;
                p = new Point3D();
                // For xSign = -1, x = -widthIn / 2 + point.x, so the wall starts at -4 with the
                // defaults and moves toward the centre. Multiplying by -xSign in the normal
                // mirrors it the same way.
                p.position = new Vector3(xSign * widthIn / 2 - point.x * xSign,
                                         0,
                                         point.y);
                p.normal = new Vector3(normal.x * -xSign, 0, normal.y);
                p2 = new Point3D();
                p2.position = new Vector3(xSign * widthIn / 2 - point.x * xSign,
                                          -edge.length,
                                          point.y);
                p2.normal = new Vector3(normal.x * -xSign, 0, normal.y);
                // The point order is reversed on the mirrored side, so the first point added
                // always carries lengthwisePosition 0 and the second edge.length.
                if (xSign < 0)
                {
                    p2.lengthwisePosition = 0;
                    p.lengthwisePosition = edge.length;
                    edge.AddPoint(p2);
                    edge.AddPoint(p);
                }
                else
                {
                    p.lengthwisePosition = 0;
                    p2.lengthwisePosition = edge.length;
                    edge.AddPoint(p);
                    edge.AddPoint(p2);
                }
            }

            //	out
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = Mathf.Sin(ang * Mathf.Deg2Rad);
                point.y = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                // This normal points toward the arc centre at (0, r): it is (0, 1) at 0° and (-1,
                // 0) at 90°.
                normal = (Vector2.up * cornerRadius - point).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                // This mirrors the inner loop: the first outer edge reaches back across outLength,
                // and the last one has nothing after it.
                edge.advancementForward = ((i == 0) ? (outLength) : (cpDist));
                edge.advancementBackwards = ((i == cornerRezolution) ? (0) : (cpDist));
                edge.length = 0.4f;
                p = new Point3D();
                p.position = new Vector3(xSign * (widthOut / 2 + cornerRadius) - point.x * xSign,
                                         0,
                                         point.y + cornerRadius);
                p.normal = new Vector3(normal.x * -xSign, 0, normal.y);
                p2 = new Point3D();
                p2.position = new Vector3(xSign * (widthOut / 2 + cornerRadius) - point.x * xSign,
                                          -edge.length,
                                          point.y + cornerRadius);
                p2.normal = new Vector3(normal.x * -xSign, 0, normal.y);
                if (xSign < 0)
                {
                    p2.lengthwisePosition = 0;
                    p.lengthwisePosition = edge.length;
                    edge.AddPoint(p2);
                    edge.AddPoint(p);
                }
                else
                {
                    p.lengthwisePosition = 0;
                    p2.lengthwisePosition = edge.length;
                    edge.AddPoint(p);
                    edge.AddPoint(p2);
                }
            }

            return edges;
        }

        //	Generate top-side strip
        //	by default oriented for xSign = -1, for xSign = 1 flip
        private static List<Edge3D> GenerateStripTopSide(Edge2D edge2D,

                                                         int xSign)
        {
            // Same corner sweep as the side strip, but both points lie on y = 0 and face up,
            // forming a 0.4-wide horizontal band along the wall's top edge.
            List<Edge3D> edges = new List<Edge3D>();

            //	in
            float ang;
            Vector2 point = Vector2.zero;
            Vector2 normal = Vector2.zero;
            float cpDist = 2 * Mathf.PI * cornerRadius * (90 / cornerRezolution) / 360;
            float outLength = Mathf.Abs((widthIn - widthOut) / 2 - 2 * cornerRadius);
            Edge3D edge;
            Point3D p;
            Point3D p2;
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point.y = Mathf.Sin(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (point - Vector2.right * cornerRadius).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                edge.advancementForward = ((i == 0) ? (0) : (cpDist));
                edge.advancementBackwards = ((i == cornerRezolution) ? (outLength) : (cpDist));
                edge.length = 0.4f;
                p = new Point3D();
                p.position = new Vector3(xSign * widthIn / 2 - point.x * xSign,
                                         0,
                                         point.y);
                // Subtracting the mirrored corner normal moves this point 0.4 away from the wall
                // toward the slab's inside, which sets the band's width.
                p.position -= new Vector3(normal.x * -xSign, 0, normal.y) * edge.length;
                p.normal = Vector3.up;
                p2 = new Point3D();
                p2.position = new Vector3(xSign * widthIn / 2 - point.x * xSign,
                                          0,
                                          point.y);
                // The second point stays on the wall edge itself, so it meets the top of the side
                // strip.
                p2.normal = Vector3.up;
                if (xSign < 0)
                {
                    p2.lengthwisePosition = 0;
                    p.lengthwisePosition = edge.length;
                    edge.AddPoint(p2);
                    edge.AddPoint(p);
                }
                else
                {
                    p.lengthwisePosition = 0;
                    p2.lengthwisePosition = edge.length;
                    edge.AddPoint(p);
                    edge.AddPoint(p2);
                }
            }

            //	out
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = Mathf.Sin(ang * Mathf.Deg2Rad);
                point.y = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (Vector2.up * cornerRadius - point).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                edge.advancementForward = ((i == 0) ? (outLength) : (cpDist));
                edge.advancementBackwards = ((i == cornerRezolution) ? (0) : (cpDist));
                edge.length = 0.4f;
                p = new Point3D();
                p.position = new Vector3(xSign * (widthOut / 2 + cornerRadius) - point.x * xSign,
                                         0,
                                         point.y + cornerRadius);
                p.position -= new Vector3(normal.x * -xSign, 0, normal.y) * edge.length;
                p.normal = Vector3.up;
                p2 = new Point3D();
                p2.position = new Vector3(xSign * (widthOut / 2 + cornerRadius) - point.x * xSign,
                                          0,
                                          point.y + cornerRadius);
                p2.normal = Vector3.up;
                if (xSign < 0)
                {
                    p2.lengthwisePosition = 0;
                    p.lengthwisePosition = edge.length;
                    edge.AddPoint(p2);
                    edge.AddPoint(p);
                }
                else
                {
                    p.lengthwisePosition = 0;
                    p2.lengthwisePosition = edge.length;
                    edge.AddPoint(p);
                    edge.AddPoint(p2);
                }
            }

            return edges;
        }

        //	Generate top medium strip
        private static List<Edge3D> GenerateStripTop(Edge2D edge2D)
        {
            // Builds the middle top surface between the two top bands: each edge joins the inner
            // border of the left band to that of the right band. Unlike the side strips,
            // advancements come from the actual z steps of the offset points.
            List<Edge3D> edges = new List<Edge3D>();

            float ang;
            Vector2 point = Vector2.zero;
            Vector2 normal = Vector2.zero;
            Edge3D edge;
            Edge3D prevEdge = null;
            Point3D p;
            Point3D p2;
            float s;
            float prevS = 0;

            // In               
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point.y = Mathf.Sin(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (point - Vector2.right * cornerRadius).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                s = -1;
                p = new Point3D();
                // The two points mirror each other through s = -1 and s = 1. At i = 0 the left
                // point is (-4, 0, 0) - (-0.4, 0, 0) = (-3.6, 0, 0).
                p.position = new Vector3(s * widthIn / 2 - point.x * s,
                                         0,
                                         point.y);
                // The same 0.4 inset as the top bands. At i = 1 (30°, r = 1), normal (-0.866, 0.5)
                // moves the left point from (-3.866, 0, 0.5) to (-3.52, 0, 0.3).
                p.position -= new Vector3(normal.x * -s, 0, normal.y) * 0.4f;
                p.normal = Vector3.up;

                s = 1;
                p2 = new Point3D();
                p2.position = new Vector3(s * widthIn / 2 - point.x * s,
                                         0,
                                         point.y);
                p2.position -= new Vector3(normal.x * -s, 0, normal.y) * 0.4f;
                p2.normal = Vector3.up;

                // centerwisePosition is simply the x coordinate, so it is negative for the left
                // point and positive for the right.
                p.centerwisePosition = p.position.x;
                p2.centerwisePosition = p2.position.x;
                edge.AddPoint(p);
                edge.AddPoint(p2);

                // Forward advancement is the z step from the previous edge; in the example above,
                // i = 1 gets 0.3 - 0 = 0.3. The previous edge's backward advancement is set to the
                // same value, so the two always agree.
                edge.advancementForward = ((i == 0) ? (0) : (p.position.z - prevS));
                if (i > 0)
                {
                    prevEdge.advancementBackwards = p.position.z - prevS;
                }
                // The last inner edge is capped at 0. Since the outer loop only updates prevEdge
                // when i > 0, this 0 is never overwritten, and the two corner runs stay unlinked
                // here.
                if (i == cornerRezolution)
                {
                    edge.advancementBackwards = 0;
                }

                prevS = p.position.z;
                prevEdge = edge;
            }

            // Out
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = Mathf.Sin(ang * Mathf.Deg2Rad);
                point.y = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (Vector2.up * cornerRadius - point).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                s = -1;
                p = new Point3D();
                p.position = new Vector3(s * (widthOut / 2 + cornerRadius) - point.x * s,
                                         0,
                                         point.y + cornerRadius);
                p.position -= new Vector3(normal.x * -s, 0, normal.y) * 0.4f;
                p.normal = Vector3.up;

                s = 1;
                p2 = new Point3D();
                p2.position = new Vector3(s * (widthOut / 2 + cornerRadius) - point.x * s,
                                         0,
                                         point.y + cornerRadius);
                p2.position -= new Vector3(normal.x * -s, 0, normal.y) * 0.4f;
                p2.normal = Vector3.up;

                p.centerwisePosition = p.position.x;
                p2.centerwisePosition = p2.position.x;
                edge.AddPoint(p);
                edge.AddPoint(p2);

                // prevS still holds the last inner z here, but at i = 0 the forward value is
                // forced to 0, so the first outer edge does not measure the gap back to the inner
                // corner.
                edge.advancementForward = ((i == 0) ? (0) : (p.position.z - prevS));
                if (i > 0)
                {
                    prevEdge.advancementBackwards = p.position.z - prevS;
                }
                if (i == cornerRezolution)
                {
                    edge.advancementBackwards = 0;
                }

                prevS = p.position.z;
                prevEdge = edge;
            }

            return edges;
        }

        //	Generate bottom medium strip
        private static List<Edge3D> GenerateStripBottom(Edge2D edge2D)
        {
            // Builds the underside at y = -0.4 by stretching each point of the profile edge across
            // the current full width, facing down. Profile fixedUV values are copied through.
            List<Edge3D> edges = new List<Edge3D>();

            float ang;
            Vector2 point = Vector2.zero;
            Vector2 normal = Vector2.zero;
            Edge3D edge;
            Point3D p = null;
            float prevS = 0;
            Edge3D prevEdge = null;

            // In               
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point.y = Mathf.Sin(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (point - Vector2.right * cornerRadius).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                // edge2D must have at least one point: p is read after this loop for the
                // advancements, and with none it would still be null on the first pass.
                for (int j = 0; j < edge2D.GetPointsCount(); j++)
                {
                    Point2D p2d = edge2D.GetPoint(j);
                    p = new Point3D();
                    // Each profile point's relativePosition.x is scaled by the current half-width;
                    // at i = 0 with the defaults the half-width is 4, so 0.5 maps to x = 2.
                    p.position = new Vector3(p2d.relativePosition.x * (widthIn / 2 - point.x),
                                             -0.4f,
                                             point.y);
                    p.normal = Vector3.down;
                    p.fixedUV = p2d.fixedUV;
                    edge.AddPoint(p);
                }
                // Full width at this step: 8 at 0° and 6 at 90° with the defaults.
                edge.length = widthIn - 2 * point.x;

                // All points of one edge share the same z, so using the last point's z for the
                // advancement is enough.
                edge.advancementForward = ((i == 0) ? (0) : (p.position.z - prevS));
                if (i > 0)
                {
                    prevEdge.advancementBackwards = p.position.z - prevS;
                }
                if (i == cornerRezolution)
                {
                    edge.advancementBackwards = 0;
                }

                prevS = p.position.z;
                prevEdge = edge;
            }

            // Out
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = Mathf.Sin(ang * Mathf.Deg2Rad);
                point.y = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (Vector2.up * cornerRadius - point).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                for (int j = 0; j < edge2D.GetPointsCount(); j++)
                {
                    Point2D p2d = edge2D.GetPoint(j);
                    p = new Point3D();
                    // Outer half-width runs from widthOut / 2 + r down to widthOut / 2, i.e. from
                    // 3.5 to 2.5 with the defaults, at z from r to 2r.
                    p.position = new Vector3(p2d.relativePosition.x * (widthOut / 2 + cornerRadius - point.x),
                                             -0.4f,
                                             point.y + cornerRadius);
                    p.normal = Vector3.down;
                    p.fixedUV = p2d.fixedUV;
                    edge.AddPoint(p);
                }
                // Matches the half-width above: 7 at 0° and 5 at 90° with the defaults.
                edge.length = widthOut + 2 * cornerRadius - 2 * point.x;

                edge.advancementForward = ((i == 0) ? (0) : (p.position.z - prevS));
                if (i > 0)
                {
                    prevEdge.advancementBackwards = p.position.z - prevS;
                }
                if (i == cornerRezolution)
                {
                    edge.advancementBackwards = 0;
                }

                prevS = p.position.z;
                prevEdge = edge;
            }

            return edges;
        }

        /// <summary>
        /// Builds each collider cross-section as a rectangle of four points: bottom-left, top-left,
        /// top-right, bottom-right, spanning y from -0.4 to 0. Corners and positions follow the
        /// same sweep as the render strips, but no advancements, lengths or lengthwise positions
        /// are set.
        /// </summary>
        private static List<Edge3D> GenerateStripCollider(Edge2D edge2D)
        {
            List<Edge3D> edges = new List<Edge3D>();

            float ang;
            Vector2 point = Vector2.zero;
            Vector2 normal = Vector2.zero;
            Edge3D edge;
            Point3D p = null;

            // In
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point.y = Mathf.Sin(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (point - Vector2.right * cornerRadius).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                p = new Point3D();
                // The -1 factors reproduce the mirrored side-wall formula for the left side: x =
                // -widthIn / 2 + point.x.
                p.position = new Vector3(-1 * widthIn / 2 - point.x * -1, -0.4f, point.y);
                p.normal = Vector3.down;
                edge.AddPoint(p);
                p = new Point3D();
                p.position = new Vector3(-1 * widthIn / 2 - point.x * -1, 0, point.y);
                p.normal = Vector3.up;
                edge.AddPoint(p);
                p = new Point3D();
                p.position = new Vector3(1 * widthIn / 2 - point.x * 1, 0, point.y);
                p.normal = Vector3.up;
                edge.AddPoint(p);
                p = new Point3D();
                p.position = new Vector3(1 * widthIn / 2 - point.x * 1, -0.4f, point.y);
                p.normal = Vector3.down;
                edge.AddPoint(p);
            }

            // Out
            for (int i = 0; i <= cornerRezolution; i++)
            {
                ang = i * (90 / cornerRezolution);
                point.x = Mathf.Sin(ang * Mathf.Deg2Rad);
                point.y = 1 - Mathf.Cos(ang * Mathf.Deg2Rad);
                point = point * cornerRadius;
                normal = (Vector2.up * cornerRadius - point).normalized;

                edges.Add(edge = new Edge3D(edge2D));
                p = new Point3D();
                // Outer-corner rectangles use the same left and right x as the outer side walls,
                // ending at ±widthOut / 2 at z = 2 * cornerRadius.
                p.position = new Vector3(-1 * (widthOut / 2 + cornerRadius) - point.x * -1, -0.4f, point.y + cornerRadius);
                p.normal = Vector3.down;
                edge.AddPoint(p);
                p = new Point3D();
                p.position = new Vector3(-1 * (widthOut / 2 + cornerRadius) - point.x * -1, 0, point.y + cornerRadius);
                p.normal = Vector3.up;
                edge.AddPoint(p);
                p = new Point3D();
                p.position = new Vector3(1 * (widthOut / 2 + cornerRadius) - point.x * 1, 0, point.y + cornerRadius);
                p.normal = Vector3.up;
                edge.AddPoint(p);
                p = new Point3D();
                p.position = new Vector3(1 * (widthOut / 2 + cornerRadius) - point.x * 1, -0.4f, point.y + cornerRadius);
                p.normal = Vector3.down;
                edge.AddPoint(p);
            }

            return edges;
        }
    }
}
