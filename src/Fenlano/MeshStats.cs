/*
 * A serializable pair of counts that holds the vertex and triangle totals for a mesh.
 */
using UnityEngine;

namespace Fenlano
{
    [System.Serializable]
    public struct MeshStats
    {
        public int vertices;
        public int triangles;
        public MeshStats(int vertices, int triangles)
        {
            this.vertices = vertices;
            this.triangles = triangles;
        }
    }
}
