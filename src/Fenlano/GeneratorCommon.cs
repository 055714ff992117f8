/*
 * Shared mesh-building steps for terrain generators that work on a strip, which is an ordered list
 * of Edge3D rings. CalculateStripUVs writes a uv into every point of every ring. It visits the
 * rings in the chosen direction, so each ring's V continues from the ring visited just before it,
 * or from a connect edge at the head. AddStripToMesh then turns the rings, in list order, into
 * EditableMesh vertices and joins each pair of neighbouring rings with quads, optionally
 * subdivided. Run the UV pass first, because AddStripToMesh copies each point's uv as it stands
 * when the vertex is added.
 */
using System.Collections.Generic;
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
    public static class GeneratorCommon
    {
        /// <summary>
        /// Neighbouring rings are expected to hold the same number of points, because V is read
        /// from the former ring at the same point index. With advanceForward false, both the rings
        /// and each ring's points are walked from the end, and advancementBackwards is used instead
        /// of advancementForward. connectDisplacement only affects VirtualCentered.
        /// </summary>
        public static void CalculateStripUVs(ref List<Edge3D> strip, Edge2D edge2D, Edge3D connectEdge, bool advanceForward, bool inverseConnect, float connectDisplacement)
        {
            int stripCount = strip.Count;

            for (int i = 0; i < stripCount; i++)
            {
                bool isHead = (i == 0);
                // Index of the ring visited i-th: walking forward gives 0, 1, 2 and so on, walking
                // backward gives count-1, count-2 and so on. So when walking backward the head is
                // the last ring in the list.
                int stripFormerIndex = advanceForward ? i : stripCount - i - 1;

                int textureDirection = 1;

                Edge3D thisEdge = strip[stripFormerIndex];

                Edge3D formerEdge = null;
                // The head takes its direction from the connect edge, and every later ring copies
                // the ring visited before it, so the whole strip shares one sign. Example:
                // connected, inverseConnect true, walking backward gives 1, then -1, then 1.
                if (isHead)
                {
                    if (connectEdge != null)
                    {
                        formerEdge = connectEdge;
                        if (inverseConnect)
                            textureDirection *= -1;
                    }
                    textureDirection = textureDirection * (advanceForward ? 1 : -1);
                }
                else
                {
                    // The neighbour toward the head was handled on the previous iteration, so its
                    // uv.y and textureDirection are already written.
                    formerEdge = advanceForward ? strip[stripFormerIndex - 1] : strip[stripFormerIndex + 1];
                    textureDirection = formerEdge.textureDirection;
                }

                thisEdge.textureDirection = textureDirection;

                float shift_y = advanceForward ? thisEdge.advancementForward : thisEdge.advancementBackwards;

                // The sign of the V step is textureDirection times the walk direction. A head
                // walking backward without a connect edge has direction -1, so its step stays
                // positive: -1 times -1.
                shift_y *= textureDirection;
                shift_y *= advanceForward ? 1 : -1;

                // Vector2 is a value type, so uv is a local working value. It starts at the centre
                // (0.5, 0.5), and None leaves it there for every point.
                Vector2 uv = Vector2.one * 0.5f;

                for (int j = 0; j < thisEdge.GetPointsCount(); j++)
                {
                    int edgeIndex = advanceForward ? j : thisEdge.GetPointsCount() - j - 1;

                    Point3D point = thisEdge.GetPoint(edgeIndex);
                    float currentLength = point.lengthwisePosition;
                    float currentWidth = point.centerwisePosition;

                    // Without reverse mirroring, a backward walk measures length from the other
                    // end and flips the width sign. For example, a ring of length 4 with
                    // lengthwisePosition 1 gives 3.
                    if (!edge2D.reverseMirroing && !advanceForward)
                    {
                        currentLength = thisEdge.length - point.lengthwisePosition;
                        currentWidth = -point.centerwisePosition;
                    }


                    if (edge2D.uvMapping == UVMapping.None)
                    {
                        point.uv = uv;
                    }

                    else if (edge2D.uvMapping == UVMapping.LengthwiseStreched)
                    {
                        // U spans 0 to 1 over the ring: position 3 on a ring of length 4 gives
                        // 0.75. V is 0 at an unconnected head; otherwise it is the former point's
                        // V plus the step divided by this ring's length.
                        uv.x = currentLength / thisEdge.length;
                        uv.y = formerEdge == null ? 0 : formerEdge.GetPoint(edgeIndex).uv.y + ((shift_y) / thisEdge.length);
                    }

                    else if (edge2D.uvMapping == UVMapping.FixedU)
                    {
                        uv.x = point.fixedUV.x;
                        uv.y = formerEdge == null ? 0 : formerEdge.GetPoint(edgeIndex).uv.y + ((shift_y) / thisEdge.length);
                    }
                    else
                    {
                        if (edge2D.uvMapping == UVMapping.LengthwiseLeft)
                        {
                            uv.x = currentLength * edge2D.uvScale.x;
                        }
                        else if (edge2D.uvMapping == UVMapping.LengthwiseRight)
                        {
                            uv.x = (thisEdge.length - currentLength) * edge2D.uvScale.x;
                        }
                        else if (edge2D.uvMapping == UVMapping.LengthwiseCenter)
                        {
                            // Mid-length maps to u = 0.5. For length 4, position 3 and uvScale.x
                            // 0.5, u is 0.5 + 1 * 0.5 = 1.0.
                            uv.x = 0.5f + (currentLength - thisEdge.length / 2) * edge2D.uvScale.x;
                        }
                        else if (edge2D.uvMapping == UVMapping.VirtualCentered)
                        {
                            // U follows the width across the strip, offset by connectDisplacement.
                            // Width 0.2, displacement 1 and uvScale.x 0.5 give 1.1, and
                            // inverseConnect negates that to -1.1.
                            uv.x = 0.5f + (currentWidth + connectDisplacement) * 1 * edge2D.uvScale.x * 1;
                            uv.x *= inverseConnect ? -1 : 1;
                        }
                        // In these modes V advances in absolute units scaled by uvScale.y instead
                        // of being divided by ring length. A former V of 0.2, a step of 2 and a
                        // scale of 0.25 give 0.7.
                        uv.y = formerEdge == null ? 0 : formerEdge.GetPoint(edgeIndex).uv.y + (shift_y * edge2D.uvScale.y);
                    }

                    point.uv = uv;
                }
            }
        }
        /// <summary>
        /// rezolution is the target spacing between inserted vertices along a ring segment; it is
        /// only used when triangulation is not None. A strip with no rings adds nothing, and a
        /// single ring adds only vertices.
        /// </summary>
        public static void AddStripToMesh(ref EditableMesh editMesh, List<Edge3D> strip, Triangulation triangulation = Triangulation.None, float rezolution = 1)
        {
            int stripCount = strip.Count;

            int A, B, C, D;

            List<int> formerRingIdices = new List<int>();
            List<int> currentRingIndices = new List<int>();

            // One slot per column between rings. Each slot holds the subdivided vertex indices
            // last created along the current ring's segment, so the next ring pair can reuse them
            // as its former side instead of adding duplicates.
            List<int[]> ringWalkIndices = new List<int[]>();

            for (int i = 0; i < stripCount; i++)
            {
                Edge3D edge = strip[i];

                // Add this ring to mesh
                for (int j = 0; j < strip[i].GetPointsCount(); j++)
                {
                    Point3D point = edge.GetPoint(j);
                    currentRingIndices.Add(editMesh.AddVertex(point.position, point.normal, point.uv));
                    if (i == 0)
                    {
                        // The slots are sized once from the first ring. An empty array never
                        // matches a link count, so the first joined pair builds its former side
                        // fresh.
                        ringWalkIndices.Add(new int[0]);
                    }
                }

                // Close ring if required
                if (edge.tag == "loop")
                {
                    // A loop repeats its first vertex index at the end, so the last quad wraps
                    // back to the start without a duplicate vertex.
                    currentRingIndices.Add(currentRingIndices[0]);
                    if (i == 0)
                        ringWalkIndices.Add(new int[0]);
                }

                // Quads start from the second ring. Both rings must have the same number of
                // indices, or the C lookups run past the end of the former ring.
                if (formerRingIdices.Count > 0)
                {
                    for (int j = 0; j < currentRingIndices.Count - 1; j++)
                    {
                        // A and B lie on the current ring, C and D on the former ring in reverse
                        // order, so A-B-C-D walks the quad's outline and both triangles keep the
                        // same winding.
                        A = currentRingIndices[j];
                        B = currentRingIndices[j + 1];
                        C = formerRingIdices[j + 1];
                        D = formerRingIdices[j];
                        // Triangulation
                        if (triangulation == Triangulation.None)
                        {
                            editMesh.AddTriangle(A, B, C, edge.subMeshIndex);
                            editMesh.AddTriangle(A, C, D, edge.subMeshIndex);
                        }
                        else
                        {
                            float distance = Vector3.Distance(editMesh.GetVertex(A), editMesh.GetVertex(B));
                            // Number of pieces for segment A-B. For example, distance 2.5 with
                            // rezolution 1 gives 3 links and 2 inserted vertices at 1/3 and 2/3.
                            // The count is clamped to 1..100.
                            int linkCount = Mathf.CeilToInt((distance / rezolution).Round_(5));
                            linkCount = Mathf.Clamp(linkCount, 1, 100);

                            // Preparing walk indices for non clean strips
                            int[] thisRingWalkIndices = new int[linkCount + 1];
                            thisRingWalkIndices[0] = A;
                            thisRingWalkIndices[linkCount] = B;
                            int[] formerRingWalkIndices;
                            // The former side is reused only when the previous pair split this
                            // column into the same number of links; otherwise a new set is
                            // interpolated between D and C.
                            if (ringWalkIndices[j].Length == linkCount + 1)
                                formerRingWalkIndices = ringWalkIndices[j];
                            else
                            {
                                formerRingWalkIndices = new int[linkCount + 1];
                                formerRingWalkIndices[0] = D;
                                formerRingWalkIndices[linkCount] = C;
                            }

                            for (int k = 1; k < linkCount; k++)
                            {
                                float percent = 1f / linkCount * k;
                                // nextVertexIndex is read before adding, so it gives the index the
                                // new vertex will receive.
                                thisRingWalkIndices[k] = editMesh.nextVertexIndex;
                                editMesh.AddVertexLerp(A, B, percent);

                                if (ringWalkIndices[j].Length != linkCount + 1)
                                {
                                    formerRingWalkIndices[k] = editMesh.nextVertexIndex;
                                    editMesh.AddVertexLerp(D, C, percent);
                                }
                            }

                            // Update the rings
                            ringWalkIndices[j] = thisRingWalkIndices;

                            // For each link, add triangle according to the triangulation type
                            for (int l = 0; l < linkCount; l++)
                            {
                                A = thisRingWalkIndices[l];
                                B = thisRingWalkIndices[l + 1];
                                C = formerRingWalkIndices[l + 1];
                                D = formerRingWalkIndices[l];

                                if (triangulation == Triangulation.ZigZag)
                                {
                                    editMesh.AddTriangle(A, B, C, edge.subMeshIndex);
                                    editMesh.AddTriangle(A, C, D, edge.subMeshIndex);
                                }
                                else if (triangulation == Triangulation.XCross)
                                {
                                    // XCross adds a centre vertex from the four corners and fans
                                    // four triangles around it, one for each side of the quad.
                                    int E = editMesh.nextVertexIndex;
                                    editMesh.AddVertexMedian(new int[] { A, B, C, D });
                                    editMesh.AddTriangle(A, B, E, edge.subMeshIndex);
                                    editMesh.AddTriangle(B, C, E, edge.subMeshIndex);
                                    editMesh.AddTriangle(C, D, E, edge.subMeshIndex);
                                    editMesh.AddTriangle(D, A, E, edge.subMeshIndex);
                                }
                            }
                        }
                    }
                }
                // A fresh list is made for the next ring, so the former list is never cleared or
                // appended to through a shared reference.
                formerRingIdices = currentRingIndices;
                currentRingIndices = new List<int>();
            }
        }
    }
}
