/*
 * Builds a flat slab mesh shaped like a link: a base of width widthIn narrows through rounded
 * corners into a neck of width widthOut, 0.4 units thick. Generate traces the outline once as two
 * 2D polylines, the outer edge and a copy inset by 0.4. It then passes the same lists to the
 * Geometry* builders, which append vertices and triangles to one EditableMesh, each part in its
 * own submesh. The builders read the shared static settings and depend on the point order Generate
 * produces, so the outline loops and the builders' index checks must change together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenlano
{
    public static class GeneratorTerrainLink_Old
    {
        /// <summary>
        /// Submeshes used: 0 top fill, 1 top margin, 2 side wall, 3 bottom and collider top.
        /// </summary>
        static int submeshCount = 4;


        /// <summary>
        /// Base width along x; the convex base corners are centred at (±(widthIn/2 − cornerRadius),
        /// 0), which is (±3, 0) with defaults.
        /// </summary>
        public static float widthIn = 8f;
        /// <summary>
        /// Neck width; the concave neck corners are centred at (±(widthOut/2 + cornerRadius),
        /// 2·cornerRadius), which is (±3.5, 2) with defaults.
        /// </summary>
        public static float widthOut = 5f;
        /// <summary>
        /// Radius of the outer arcs. The inset base-corner arcs use cornerRadius − 0.4, so it must
        /// stay above 0.4 for those arcs to keep a positive radius.
        /// </summary>
        public static float cornerRadius = 1f;

        /// <summary>
        /// Segments per quarter arc: each arc gets cornerRezolution + 1 points spaced
        /// 90/cornerRezolution degrees apart (0°, 30°, 60°, 90° for 3). Integer indices are
        /// compared against it throughout, so it must hold a whole number.
        /// </summary>
        public static float cornerRezolution = 3;


        public static void ResetSettings()
        {

        }

        /// <summary>
        /// Fills a new builder and writes it into mesh. isCollider replaces the textured top fill
        /// and margin with one cap over the outer outline; the side and bottom are built either
        /// way.
        /// </summary>
        public static MeshStats GenerateMesh(ref Mesh mesh, bool isCollider)
        {
            EditableMesh editMesh = new EditableMesh(submeshCount);
            Generate(ref editMesh, isCollider);
            editMesh.ExportTo(ref mesh);
            return editMesh.stats;
        }




        /// <summary>
        /// Appends four arcs to each list in order: left base corner, left neck corner, right neck
        /// corner, right base corner. That gives 4·(cornerRezolution + 1) points, 16 by default, at
        /// indices 0–3, 4–7, 8–11 and 12–15. Points 7 and 8 (2·cornerRezolution + 1 and + 2) bound
        /// the open neck end at y = 2·cornerRadius; the base line y = 0 between the first and last
        /// points is also left open.
        /// </summary>
        private static void Generate(ref EditableMesh editMesh, bool isCollider)
        {


            List<Point2D> shapeOuter = new List<Point2D>();
            List<Point2D> shapeInner = new List<Point2D>();


            Point2D cornerOutsideLeftCenter = new Point2D(Vector2.zero, new Vector2(-widthIn / 2 + cornerRadius, 0), Vector2.up);
            Point2D cornerOutsideRightCenter = new Point2D(Vector2.zero, new Vector2(+widthIn / 2 - cornerRadius, 0), Vector2.up);

            Point2D cornerInsideLeftCenter = new Point2D(Vector2.zero, new Vector2(-widthOut / 2 - cornerRadius, cornerRadius * 2), Vector2.up);
            Point2D cornerInsideRightCenter = new Point2D(Vector2.zero, new Vector2(+widthOut / 2 + cornerRadius, cornerRadius * 2), Vector2.up);


            Vector2 pos = Vector2.zero;

            // pos = (1 − cos, sin) walks a unit quarter arc, so the outer points run from (−4, 0)
            // to (−3, 1) around centre (−3, 0).
            for (int i = 0; i <= cornerRezolution; i++)
            {

                float angle = i * (90 / cornerRezolution);
                pos.x = 1 - Mathf.Cos(angle * Mathf.Deg2Rad);
                pos.y = Mathf.Sin(angle * Mathf.Deg2Rad);
                Vector2 outsidePos = new Vector2(-widthIn / 2 + pos.x * cornerRadius, pos.y * cornerRadius);
                // With cornerRadius 1 this is (−cos, sin), the unit direction from the arc centre
                // outward.
                Vector2 outsideNormal = (pos - Vector2.right * cornerRadius).normalized;
                Point2D outsideCorner = new Point2D(Vector2.zero, outsidePos, outsideNormal);
                shapeOuter.Add(outsideCorner);

                // Inset arc of radius cornerRadius − 0.4, shifted +0.4 in x so it keeps the same
                // centre: (−3.6, 0) at 0° and (−3, 0.6) at 90°.
                Vector2 insidePos = new Vector2(-widthIn / 2 + pos.x * (cornerRadius - 0.4f) + 0.4f, pos.y * (cornerRadius - 0.4f));
                Vector2 insideNormal = (pos - Vector2.right * cornerRadius).normalized;
                Point2D insideCorner = new Point2D(Vector2.zero, insidePos, insideNormal);
                shapeInner.Add(insideCorner);

            }

            // Concave neck corner: outer points run from (−3.5, 1) to (−2.5, 2) around (−3.5, 2),
            // and the normals point towards that centre.
            for (int i = 0; i <= cornerRezolution; i++)
            {

                float angle = i * (90 / cornerRezolution);
                pos.x = Mathf.Sin(angle * Mathf.Deg2Rad);
                pos.y = 1 - Mathf.Cos(angle * Mathf.Deg2Rad);
                Vector2 outsidePos = new Vector2(-widthOut / 2 + pos.x * cornerRadius - cornerRadius, pos.y * cornerRadius + cornerRadius);
                Vector2 outsideNormal = (cornerInsideLeftCenter.offsetPosition - outsidePos).normalized;
                Point2D outsideCorner = new Point2D(Vector2.zero, outsidePos, outsideNormal);
                shapeOuter.Add(outsideCorner);

                // Here the inset radius is cornerRadius + 0.4, ending at (−2.1, 2), the inner
                // corner of the neck.
                Vector2 insidePos = new Vector2(-widthOut / 2 + pos.x * (cornerRadius + 0.4f) - cornerRadius, pos.y * (cornerRadius + 0.4f) + cornerRadius - 0.4f);
                Vector2 insideNormal = (cornerInsideLeftCenter.offsetPosition - insidePos).normalized;
                Point2D insideCorner = new Point2D(Vector2.zero, insidePos, insideNormal);
                shapeInner.Add(insideCorner);

            }

            // Mirrors the left neck corner, with outer points from (2.5, 2) down to (3.5, 1), so
            // the list continues across the neck instead of doubling back.
            for (int i = 0; i <= cornerRezolution; i++)
            {

                float angle = i * (90 / cornerRezolution);
                pos.x = 1 - Mathf.Cos(angle * Mathf.Deg2Rad);
                pos.y = 1 - Mathf.Sin(angle * Mathf.Deg2Rad);
                Vector2 outsidePos = new Vector2(+widthOut / 2 + pos.x * cornerRadius, pos.y * cornerRadius + cornerRadius);
                Vector2 outsideNormal = (cornerInsideRightCenter.offsetPosition - outsidePos).normalized;
                Point2D outsideCorner = new Point2D(Vector2.zero, outsidePos, outsideNormal);
                shapeOuter.Add(outsideCorner);


                Vector2 insidePos = new Vector2(+widthOut / 2 + pos.x * (cornerRadius + 0.4f) - 0.4f, pos.y * (cornerRadius + 0.4f) + cornerRadius - 0.4f);
                Vector2 insideNormal = (cornerInsideRightCenter.offsetPosition - insidePos).normalized;
                Point2D insideCorner = new Point2D(Vector2.zero, insidePos, insideNormal);
                shapeInner.Add(insideCorner);

            }

            // The angle counts down from 90°, so points run from (3, 1) to (4, 0) and the outline
            // ends on the base line opposite its first point.
            for (int i = 0; i <= cornerRezolution; i++)
            {
                float angle = 90 - i * (90 / cornerRezolution);
                pos.x = -(1 - Mathf.Cos(angle * Mathf.Deg2Rad));
                pos.y = Mathf.Sin(angle * Mathf.Deg2Rad);
                Vector2 outsidePos = new Vector2(+widthIn / 2 + pos.x * cornerRadius, pos.y * cornerRadius);
                Vector2 outsideNormal = (pos - Vector2.left * cornerRadius).normalized;
                Point2D outsideCorner = new Point2D(Vector2.zero, outsidePos, outsideNormal);
                shapeOuter.Add(outsideCorner);

                Vector2 insidePos = new Vector2(+widthIn / 2 + pos.x * (cornerRadius - 0.4f) - 0.4f, pos.y * (cornerRadius - 0.4f));
                Vector2 insideNormal = (pos - Vector2.left * cornerRadius).normalized;
                Point2D insideCorner = new Point2D(Vector2.zero, insidePos, insideNormal);
                shapeInner.Add(insideCorner);

            }


            if (isCollider)
            {
                GeometryForTopCollider(ref editMesh, shapeOuter);
            }
            else
            {
                GeometryForTop(ref editMesh, shapeOuter, shapeInner, cornerOutsideLeftCenter, cornerOutsideRightCenter, cornerInsideLeftCenter, cornerInsideRightCenter);
                GeometryForTopMargin(ref editMesh, shapeOuter, shapeInner);
            }
            
            GeometryForSide(ref editMesh, shapeOuter);
            GeometryForBottom(ref editMesh,shapeOuter);
        }

        /// <summary>
        /// Covers the area inside the inset outline, down to the base line y = 0, with up-facing
        /// triangles in submesh 0. Each inset segment i → i+1 is joined to a hub vertex.
        /// Base-corner arcs fan to their centres, and neck arcs fan to hubs on y = 0 at x =
        /// ±(widthOut/2 − 0.4). Segments between arcs get a quad that reaches the next hub.
        /// </summary>
        private static void GeometryForTop(ref EditableMesh editMesh, List<Point2D> shapeOuter, List<Point2D> shapeInner, Point2D cornerOutsideLeftCenter, Point2D cornerOutsideRightCenter, Point2D cornerInsideLeftCenter, Point2D cornerInsideRightCenter)
        {
            
            Point2D tempPoint2d = Point2D.Zero;
            int a, b, c, d;

            Vector3 pos;
            int cornerOutsideLeftCenterIndex;
            int cornerOutsideRightCenterIndex;
            int cornerInsideLeftCenterIndex;
            int cornerInsideRightCenterIndex;
            float uvscaler = 1f / 4f;
            int lastInnerIndex, firstInnerIndex;
            int[] innerIndecies = new int[shapeInner.Count];


            // The two end vertices are added first so CalculateUV can place every other vertex
            // relative to them. They get (0, 0) and (distance · 0.25, 0), which is 7.2 · 0.25 =
            // 1.8 with defaults.
            firstInnerIndex = editMesh.AddVertex(TransformPoint2DPosition(shapeInner[0]), Vector3.up, Vector2.zero);
            lastInnerIndex = editMesh.AddVertex(TransformPoint2DPosition(shapeInner[shapeInner.Count - 1]), Vector3.up, new Vector2(Vector3.Distance(TransformPoint2DPosition(shapeInner[0]), TransformPoint2DPosition(shapeInner[shapeInner.Count - 1])) * uvscaler, 0));
            innerIndecies[0] = firstInnerIndex;
            innerIndecies[shapeInner.Count - 1] = lastInnerIndex;


            for (int i = 1; i < shapeInner.Count - 1; i++)
            {
                pos = TransformPoint2DPosition(shapeInner[i]);
                innerIndecies[i] = editMesh.AddVertex(pos, Vector3.up, editMesh.CalculateUV(pos, firstInnerIndex, lastInnerIndex, uvscaler));
            }

            pos = TransformPoint2DPosition(cornerOutsideLeftCenter);
            cornerOutsideLeftCenterIndex = editMesh.AddVertex(pos, Vector3.up, editMesh.CalculateUV(pos, firstInnerIndex, lastInnerIndex, uvscaler));

            pos = TransformPoint2DPosition(cornerOutsideRightCenter);
            cornerOutsideRightCenterIndex = editMesh.AddVertex(pos, Vector3.up, editMesh.CalculateUV(pos, firstInnerIndex, lastInnerIndex, uvscaler));

            tempPoint2d = new Point2D(Vector2.zero, new Vector2(-widthOut / 2 + 0.4f, 0), Vector2.up);
            pos = TransformPoint2DPosition(tempPoint2d);
            cornerInsideLeftCenterIndex = editMesh.AddVertex(pos, Vector3.up, editMesh.CalculateUV(pos, firstInnerIndex, lastInnerIndex, uvscaler));

            tempPoint2d = new Point2D(Vector2.zero, new Vector2(widthOut / 2 - 0.4f, 0), Vector2.up);
            pos = TransformPoint2DPosition(tempPoint2d);
            cornerInsideRightCenterIndex = editMesh.AddVertex(pos, Vector3.up, editMesh.CalculateUV(pos, firstInnerIndex, lastInnerIndex, uvscaler));


            // Bounds use shapeOuter.Count, which equals shapeInner.Count. With cornerRezolution 3:
            // i 0–2 fan to the left base hub, 3 is a quad between the left arcs, and 4–6 fan to
            // the left neck hub. 7 is the neck rectangle from x −2.1 to 2.1 and y 0 to 2. 8–10 fan
            // to the right neck hub, 11 is a quad between the right arcs, and 12–14 fan to the
            // right base hub.
            for (int i = 0; i < shapeOuter.Count - 1; i++)
            {
                if (i < cornerRezolution)
                {
                    a = innerIndecies[i];
                    b = innerIndecies[i + 1];
                    c = cornerOutsideLeftCenterIndex;

                    editMesh.AddTriangle(a, b, c, 0);

                }
                else if (i == cornerRezolution)
                {
                    a = innerIndecies[i];
                    b = innerIndecies[i + 1];
                    c = cornerInsideLeftCenterIndex;
                    d = cornerOutsideLeftCenterIndex;

                    editMesh.AddTriangle(a, b, c, 0);
                    editMesh.AddTriangle(a, c, d, 0);
                }
                else if (i <= cornerRezolution * 2)
                {
                    a = innerIndecies[i];
                    b = innerIndecies[i + 1];
                    c = cornerInsideLeftCenterIndex;

                    editMesh.AddTriangle(a, b, c, 0);

                }

                else if (i == cornerRezolution * 2 + 1)
                {
                    a = innerIndecies[i];
                    b = innerIndecies[i + 1];
                    c = cornerInsideRightCenterIndex;
                    d = cornerInsideLeftCenterIndex;

                    editMesh.AddTriangle(a, b, c, 0);
                    editMesh.AddTriangle(a, c, d, 0);
                }
                else if (i <= cornerRezolution * 3 + 1)
                {
                    a = innerIndecies[i];
                    b = innerIndecies[i + 1];
                    c = cornerInsideRightCenterIndex;

                    editMesh.AddTriangle(a, b, c, 0);

                }
                else if (i == cornerRezolution * 3 + 2)
                {
                    a = innerIndecies[i];
                    b = innerIndecies[i + 1];
                    c = cornerOutsideRightCenterIndex;
                    d = cornerInsideRightCenterIndex;

                    editMesh.AddTriangle(a, b, c, 0);
                    editMesh.AddTriangle(a, c, d, 0);
                }
                else
                {
                    a = innerIndecies[i];
                    b = innerIndecies[i + 1];
                    c = cornerOutsideRightCenterIndex;

                    editMesh.AddTriangle(a, b, c, 0);

                }

            }

        }

        /// <summary>
        /// Builds the 0.4-wide strip between the outer and inset outlines as quads in submesh 1,
        /// with U 0 on the outside and 1 on the inside. V carries on from the previous pair and
        /// grows by the distance between segment midpoints divided by 0.4, so one V unit spans
        /// about one strip width.
        /// </summary>
        private static void GeometryForTopMargin(ref EditableMesh editMesh, List<Point2D> shapeOuter, List<Point2D> shapeInner)
        {
            int a, b, c, d;
            Vector2 uvs = new Vector2();
            float vScaler = 1f / 4f;
            vScaler = 1;

            a = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[0]), Vector3.up, Vector2.zero);
            d = editMesh.AddVertex(TransformPoint2DPosition(shapeInner[0]), Vector3.up, Vector2.right);
        
            for (int i = 1; i < shapeOuter.Count; i++)
            {
                uvs.y = editMesh.GetUV(a).y;

                // Index 2·cornerRezolution + 2 (8 by default) starts the right half past the open
                // neck. There V is not advanced and no quad is made, so the strip is not bridged
                // across the neck, but the new pair still starts the next run.
                if (i != cornerRezolution * 2 + 2)
                {
                    uvs.y += Vector3.Distance((editMesh.GetVertex(a) + editMesh.GetVertex(d)) / 2, (TransformPoint2DPosition(shapeOuter[i]) + TransformPoint2DPosition(shapeInner[i])) / 2) / 0.4f * vScaler;
                }
                

                uvs.x = 0;
                b = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[i]), Vector3.up, uvs);
                uvs.x = 1;
                c = editMesh.AddVertex(TransformPoint2DPosition(shapeInner[i]), Vector3.up, uvs);

                if (i != cornerRezolution * 2 + 2)
                {
                    editMesh.AddTriangle(a, b, c, 1);
                    editMesh.AddTriangle(a, c, d, 1);
                }

                a = b;
                d = c;

            }
        }

        /// <summary>
        /// Caps the outer outline in submesh 3 by zipping it from both ends: point i pairs with
        /// point Count − 1 − i, which relies on the outline being mirror-symmetric with an even
        /// count. With 16 points, i runs 1..7, giving 7 quads from pair (0, 15) to pair (7, 8) at
        /// the neck.
        /// </summary>
        private static void GeometryForTopCollider(ref EditableMesh editMesh, List<Point2D> shapeOuter)
        {
            int a, b, c, d;
            Vector3 pos;
            float uvscaler = 1;
            int lastOuterIndex, firstOuterIndex;
            int[] outerIndecies = new int[shapeOuter.Count];


            // The remaining UVs come from CalculateUV between these two ends at scale 1; the ends
            // themselves get (0, 0) and (1, 0).
            firstOuterIndex = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[0]), Vector3.up, Vector2.zero);
            lastOuterIndex = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[shapeOuter.Count - 1]), Vector3.up, Vector2.right);
            outerIndecies[0] = firstOuterIndex;
            outerIndecies[shapeOuter.Count - 1] = lastOuterIndex;

            for (int i = 1; i < shapeOuter.Count - 1; i++)
            {
                pos = TransformPoint2DPosition(shapeOuter[i]);
                outerIndecies[i] = editMesh.AddVertex(pos, Vector3.up, editMesh.CalculateUV(pos, firstOuterIndex, lastOuterIndex, uvscaler));
            }

          

            a = firstOuterIndex;
            b = lastOuterIndex;




            for (int i = 1; i < shapeOuter.Count / 2; i++)
            {
               
                
                    c = outerIndecies[shapeOuter.Count - i - 1];
                    d = outerIndecies[i];
      

                    editMesh.AddTriangle(a, c, b, 3);  
                    editMesh.AddTriangle(a, d, c, 3);

                    a = d;
                    b = c;
                
            }

        }

        /// <summary>
        /// Drops the outer outline 0.4 units down into a wall in submesh 2, each point giving a top
        /// and a bottom vertex with its horizontal normal. U is 0 at the top and 1 at the bottom,
        /// and V grows by the top edge's length divided by 0.4. As in the margin, the neck segment
        /// gets no quad.
        /// </summary>
        private static void GeometryForSide(ref EditableMesh editMesh, List<Point2D> shapeOuter)
        {
            int a, b, c, d;

            Vector2 uvs = new Vector2();
            float vScaler = 1f / 4f;
            vScaler = 1;

            a = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[0]), TransformPoint2DNormal(shapeOuter[0]), Vector2.zero);
            d = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[0]) + (Vector3.down * 0.4f), TransformPoint2DNormal(shapeOuter[0]), Vector2.right);


            for (int i = 1; i < shapeOuter.Count; i++)
            {


                uvs.y = editMesh.GetUV(a).y;

                if (i != cornerRezolution * 2 + 2)
                {
                    uvs.y += Vector3.Distance(editMesh.GetVertex(a), TransformPoint2DPosition(shapeOuter[i])) / 0.4f * vScaler;
                }
                

                uvs.x = 0;
                b = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[i]), TransformPoint2DNormal(shapeOuter[i]), uvs);
                uvs.x = 1;
                c = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[i]) + (Vector3.down * 0.4f), TransformPoint2DNormal(shapeOuter[i]), uvs);

                if (i != cornerRezolution * 2 + 2)
                {
                    editMesh.AddTriangle(a, c, b, 2);
                    editMesh.AddTriangle(a, d, c, 2);
                }

                a = b;
                d = c;

            }
        }

        /// <summary>
        /// Builds a down-facing cap at y = −0.4 in submesh 3, zipped from both ends like
        /// GeometryForTopCollider, so the same symmetry rule applies; the vertex order is reversed
        /// to match the opposite normal.
        /// </summary>
        private static void GeometryForBottom(ref EditableMesh editMesh, List<Point2D> shapeOuter)
        {
            int a, b, c, d;

            Vector3 pos;
            Vector2 uvs;
            int lastOuterIndex, firstOuterIndex;
            int[] outerIndecies = new int[shapeOuter.Count];


            firstOuterIndex = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[0]) + (Vector3.down * 0.4f), Vector3.down, Vector2.zero);
            lastOuterIndex = editMesh.AddVertex(TransformPoint2DPosition(shapeOuter[shapeOuter.Count - 1]) + (Vector3.down * 0.4f), Vector3.down, Vector2.right);
            outerIndecies[0] = firstOuterIndex;
            outerIndecies[shapeOuter.Count - 1] = lastOuterIndex;

            for (int i = 1; i < shapeOuter.Count - 1; i++)
            {
                pos = TransformPoint2DPosition(shapeOuter[i]) + (Vector3.down * 0.4f);
                // U is 0 for the left half of the outline and 1 for the right. V is z / widthIn,
                // so neck points at z = 2 get 2/8 = 0.25, while the two end vertices keep V 0.
                uvs.x = i < shapeOuter.Count/2 ? 0 : 1;
                uvs.y = pos.z/widthIn;
                outerIndecies[i] = editMesh.AddVertex(pos, Vector3.down, uvs);
            }



            a = firstOuterIndex;
            b = lastOuterIndex;




            for (int i = 1; i < shapeOuter.Count / 2; i++)
            {


                c = outerIndecies[shapeOuter.Count - i - 1];
                d = outerIndecies[i];


                editMesh.AddTriangle(a, b, c, 3);
                editMesh.AddTriangle(a, c, d, 3);

                a = d;
                b = c;

            }
        }

        /// <summary>
        /// Places a 2D point in the XZ plane at height 0, with 2D y becoming z. relativePosition is
        /// not read, and callers add any vertical offset.
        /// </summary>
        private static Vector3 TransformPoint2DPosition(Point2D point2D)
        {
            Vector3 temp = Vector3.zero;
            temp.x += point2D.offsetPosition.x;
            temp.z += point2D.offsetPosition.y;
            return temp;
        }

        /// <summary>
        /// Uses the same mapping for the normal, keeping its length.
        /// </summary>
        private static Vector3 TransformPoint2DNormal(Point2D point2D)
        {
            Vector3 temp = Vector3.zero;
            temp.x = point2D.normal2D.x;
            temp.z = point2D.normal2D.y;
            return temp;
        }



    }
}
