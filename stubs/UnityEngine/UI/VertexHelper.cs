// Stand-in for UnityEngine.UI's VertexHelper, UIVertex, IMeshModifier and BaseMeshEffect: real vertex lists read from and written to a Mesh.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0, uv1, uv2, uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = new Vector3(0f, 0f, -1f), tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero, uv1 = Vector2.zero, uv2 = Vector2.zero, uv3 = Vector2.zero
        };
    }

    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> positions, normals;
        readonly List<Color32> colors;
        readonly List<Vector2> uv0, uv1 = new List<Vector2>(), uv2 = new List<Vector2>(), uv3 = new List<Vector2>();
        readonly List<Vector4> tangents = new List<Vector4>();
        readonly List<int> indices;

        /// <summary>
        /// Unity copies every list from the mesh as it is. Here only positions, normals, colours,
        /// uv channel 0 and submesh 0's triangles are read, and shorter lists are padded to the
        /// vertex count with simpleVert's normal, colour and tangent or with zero, so mesh tangents
        /// and uv channels 1 to 3 are never read.
        /// </summary>
        public VertexHelper(Mesh m)
        {
            positions = new List<Vector3>(m.vertices);
            normals = new List<Vector3>(m.normals);
            colors = new List<Color32>(m.colors32);
            uv0 = new List<Vector2>(m.uv);
            indices = new List<int>(m.GetTriangles(0));
            int n = positions.Count;
            Pad(normals, n, UIVertex.simpleVert.normal); Pad(colors, n, UIVertex.simpleVert.color); Pad(uv0, n, Vector2.zero);
            Pad(uv1, n, Vector2.zero); Pad(uv2, n, Vector2.zero); Pad(uv3, n, Vector2.zero); Pad(tangents, n, UIVertex.simpleVert.tangent);
        }

        static void Pad<T>(List<T> list, int n, T value) { while (list.Count < n) list.Add(value); }

        public int currentVertCount { get { return positions.Count; } }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = positions[i]; vertex.normal = normals[i]; vertex.tangent = tangents[i]; vertex.color = colors[i];
            vertex.uv0 = uv0[i]; vertex.uv1 = uv1[i]; vertex.uv2 = uv2[i]; vertex.uv3 = uv3[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            positions[i] = vertex.position; normals[i] = vertex.normal; tangents[i] = vertex.tangent; colors[i] = vertex.color;
            uv0[i] = vertex.uv0; uv1[i] = vertex.uv1; uv2[i] = vertex.uv2; uv3[i] = vertex.uv3;
        }

        // Tangents are kept in the helper only: the Mesh stand-in holds positions, normals, colours, uvs and triangles.
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.SetVertices(positions);
            mesh.SetNormals(normals);
            mesh.SetColors(colors);
            mesh.SetUVs(0, uv0); mesh.SetUVs(1, uv1); mesh.SetUVs(2, uv2); mesh.SetUVs(3, uv3);
            mesh.SetTriangles(indices, 0);
        }

        public void Dispose() { }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(Mesh mesh);
        void ModifyMesh(VertexHelper verts);
    }

    [ExecuteInEditMode]
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public virtual void ModifyMesh(Mesh mesh)
        {
            using (var vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
