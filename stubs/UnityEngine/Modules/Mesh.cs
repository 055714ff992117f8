// Stand-in for UnityEngine.Mesh, MeshFilter and CombineInstance: vertex data is held; bounds and combining (normals included) are computed for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Color32[] m_Colors = new Color32[0];
        readonly Vector2[][] m_UVs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh() { name = ""; }

        public Bounds bounds { get; set; }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return GetUV(0); } set { m_UVs[0] = Copy(value); } }
        public Color32[] colors32 { get { return (Color32[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                if (value < 0) throw new ArgumentException("subMeshCount");
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
                if (m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
        Vector2[] GetUV(int ch) { return (Vector2[])m_UVs[ch].Clone(); }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Colors = new Color32[0];
            for (int i = 0; i < 4; i++) m_UVs[i] = new Vector2[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        public void SetVertices(List<Vector3> inVertices) { m_Vertices = inVertices.ToArray(); }
        public void SetNormals(List<Vector3> inNormals) { m_Normals = inNormals.ToArray(); }
        public void SetColors(List<Color32> inColors) { m_Colors = inColors.ToArray(); }
        /// <summary>
        /// Unity accepts UV channels 0 to 7, but only channels 0 to 3 are stored here. A higher
        /// channel throws IndexOutOfRangeException from the array.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { m_UVs[channel] = uvs.ToArray(); }

        public int[] GetTriangles(int submesh) { CheckSubMesh(submesh); return (int[])m_SubMeshes[submesh].Clone(); }
        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh, true); }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            CheckSubMesh(submesh);
            int[] indices = Copy(triangles);
            if (indices.Length % 3 != 0) throw new ArgumentException("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
            foreach (int i in indices)
                if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
            m_SubMeshes[submesh] = indices;
            if (calculateBounds) RecalculateBounds();
        }
        void CheckSubMesh(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }

        // Vertices and normals are carried through each instance's matrix; one submesh per instance unless merged.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var cols = new List<Color32>();
            var uvs = new List<Vector2>[4]; for (int i = 0; i < 4; i++) uvs[i] = new List<Vector2>();
            var subs = new List<int[]>(); var merged = new List<int>();
            bool anyNormals = false, anyColors = false;
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 mx = useMatrices ? ci.transform : Matrix4x4.identity;
                int baseIndex = verts.Count, n = m.m_Vertices.Length;
                for (int i = 0; i < n; i++)
                {
                    verts.Add(mx.MultiplyPoint3x4(m.m_Vertices[i]));
                    norms.Add(i < m.m_Normals.Length ? mx.MultiplyVector(m.m_Normals[i]).normalized : Vector3.zero);
                    cols.Add(i < m.m_Colors.Length ? m.m_Colors[i] : new Color32(255, 255, 255, 255));
                    for (int c = 0; c < 4; c++) uvs[c].Add(i < m.m_UVs[c].Length ? m.m_UVs[c][i] : Vector2.zero);
                }
                anyNormals |= m.m_Normals.Length > 0; anyColors |= m.m_Colors.Length > 0;
                int[] tris = m.GetTriangles(ci.subMeshIndex);
                for (int i = 0; i < tris.Length; i++) tris[i] += baseIndex;
                if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
            }
            Clear();
            m_Vertices = verts.ToArray();
            if (anyNormals) m_Normals = norms.ToArray();
            if (anyColors) m_Colors = cols.ToArray();
            for (int c = 0; c < 4; c++) if (uvs[c].Exists(u => u != Vector2.zero)) m_UVs[c] = uvs[c].ToArray();
            m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
            RecalculateBounds();
        }

        internal Mesh Duplicate()
        {
            var m = new Mesh { name = name + " Instance", m_Vertices = m_Vertices, m_Normals = m_Normals, m_Colors = m_Colors, bounds = bounds };
            for (int i = 0; i < 4; i++) m.m_UVs[i] = m_UVs[i];
            m.m_SubMeshes = new List<int[]>(m_SubMeshes);
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Owned;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }
        // As in Unity, reading mesh gives this filter its own copy of the shared mesh (an empty one when there is none).
        public Mesh mesh
        {
            get
            {
                if (!m_Owned || m_Mesh == null) { m_Mesh = m_Mesh != null ? m_Mesh.Duplicate() : new Mesh(); m_Owned = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }
}
