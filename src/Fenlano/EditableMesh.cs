/*
 * Collects vertex attributes in parallel lists and triangle indices per submesh, so geometry can
 * be appended piece by piece and then written into a Unity Mesh. AddVertex, or a helper that
 * derives a vertex from existing ones, returns the index that AddTriangle then takes. ExportTo
 * copies everything into a Mesh in one pass. The Mesh constructor seeds the lists from an existing
 * mesh so that it can be extended the same way.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenlano {
	/// <summary>
	/// Allows the building of a mesh step by step.
	/// </summary>
	public class EditableMesh {

		#region General Fields

		/// <summary>
		/// Index the next AddVertex returns; it matches vertices.Count while vertices are added
		/// only through AddVertex, e.g. after three calls it is 3 and the last call returned 2.
		/// </summary>
		public int nextVertexIndex { get; private set; }

		public List<Vector3> vertices;
		public List<Vector3> normals;
		public List<Vector2> uvs;
		public List<Color32> colors32;
		public List<int>[] triangles;

		#endregion

		#region Constructors

		public EditableMesh (int subMeshCount) {
			nextVertexIndex = 0;
			vertices = new List<Vector3> ();
			normals = new List<Vector3>();
			uvs = new List<Vector2>();
			colors32 = new List<Color32> ();
			triangles = new List<int>[subMeshCount];
			for( int i=0; i<subMeshCount; i++) {
				triangles[i] = new List<int>();
			}
        }

		/// <summary>
		/// Submeshes of the terrain shapes (ShapeFactory2D): one for the collider, four for the renderer.
		/// </summary>
		public EditableMesh (EditableMeshType type) : this(type == EditableMeshType.Collider ? 1 : 4) {
		}

		/// <summary>
		/// Copies positions, normals, UVs, colors and every submesh's indices, and starts the
		/// counter at the vertex count so new vertices are numbered after the existing ones.
		/// </summary>
		public EditableMesh (Mesh originalMesh) {
			nextVertexIndex = originalMesh.vertices.Length;
			vertices = new List<Vector3> (originalMesh.vertices);
			normals = new List<Vector3> (originalMesh.normals);
			uvs = new List<Vector2> (originalMesh.uv);
			colors32 = new List<Color32> (originalMesh.colors32);
			triangles = new List<int>[originalMesh.subMeshCount];
			for( int i=0; i<originalMesh.subMeshCount; i++) {
				triangles[i] = new List<int>( originalMesh.GetTriangles(i));
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Sums the lengths of the index lists, so triCount counts indices: one triangle adds 3.
		/// </summary>
		public MeshStats stats { get {
				int triCount = 0;
				for( int i=0; i<triangles.Length; i++) 
					triCount += triangles[i].Count;
				return new MeshStats(vertices.Count, triCount);
			}}

		#endregion

		#region Exporters

		public void ExportTo(ref Mesh mesh) {
			// Clearing first drops the old data so no stale vertices remain. Positions go in
			// before triangles because the mesh checks indices against the vertex count, and
			// subMeshCount is set before SetTriangles so that each submesh slot exists.
			mesh.Clear();
			mesh.SetVertices (vertices);
			mesh.SetNormals (normals);
			mesh.SetUVs (0, uvs);
			mesh.SetColors (colors32);
			mesh.subMeshCount = triangles.Length;
			for( int i=0; i<triangles.Length; i++) {
				mesh.SetTriangles(triangles[i], i);
			}
		}

		#endregion

		#region Vertex methods

		public Vector3 GetVertex(int vertexIndex) {
			return vertices [vertexIndex];
		}

		public Vector3 GetNormal(int vertexIndex) {
			return normals[vertexIndex];
		}

		public Vector2 GetUV(int vertexIndex) {
			return uvs[vertexIndex];
		}

		/// <summary>
		/// Appends to all four lists together, with the color fixed to white, and returns the new
		/// index: with 5 vertices present it returns 5.
		/// </summary>
		public int AddVertex (Vector3 position, Vector3 normal, Vector2 uv) {
			vertices.Add (position);
			normals.Add (normal);
			uvs.Add (uv);
			colors32.Add (Color.white);
			nextVertexIndex++;
			return nextVertexIndex-1;
		}

		/// <summary>
		/// Averages positions, normals and UVs of the given vertices into a new vertex, e.g.
		/// (0,0,0) and (2,0,0) give (1,0,0); the array length is the divisor, so it must not be
		/// empty.
		/// </summary>
		public int AddVertexMedian(int[] vertexIndices) {
			Vector3 point = Vector3.zero;
			Vector3 normal = Vector3.zero;
			Vector2 uv = Vector2.zero;
			foreach( int index in vertexIndices){
				point += vertices[index];
				normal += normals[index];
				uv += uvs [index];
			}
			point /= vertexIndices.Length;
			normal /= vertexIndices.Length;
			uv /= vertexIndices.Length;
			return AddVertex (point, normal, uv);
		}

		public int AddVertexLerp(int vertexIndex0, int vertexIndex1, float lerpFactor ) {
			Vector3 point = Vector3.Lerp (vertices[vertexIndex0], vertices[vertexIndex1], lerpFactor);
			Vector3 normal = Vector3.Lerp (normals[vertexIndex0], normals[vertexIndex1], lerpFactor);
			Vector2 uv = Vector2.Lerp (uvs[vertexIndex0], uvs[vertexIndex1], lerpFactor);
			return AddVertex (point, normal, uv);
		}

		#endregion

		#region Triangle methods

		public void AddTriangle(int vertexIndex0, int vertexIndex1, int vertexIndex2, int submeshIndex = 0) {
			triangles[submeshIndex].Add (vertexIndex0);
			triangles[submeshIndex].Add (vertexIndex1);
			triangles[submeshIndex].Add (vertexIndex2);
		}

		#endregion

		#region UV methods

		/// <summary>
		/// A frame at neighbour 1 facing neighbour 2, with up along the normal of the triangle the
		/// three points form, turns the vertex into a local offset. That offset, scaled by uvScale,
		/// is placed into the matching frame at neighbour 1's UV facing neighbour 2's UV, and the
		/// result's x and z become u and v.
		/// </summary>
		public Vector2 CalculateUV (Vector3 vertexPosition, int neighbour1Index, int neighbour2Index, float uvScale = 1f) {
			Vector3 lookPosition = GetVertex (neighbour1Index);
			Vector3 zeroUpPosition = GetVertex (neighbour2Index);
            OrientedPoint step = OrientedPoint.zero;
			step.position = lookPosition;
			step.rotation.SetLookRotation ((zeroUpPosition-lookPosition).normalized, Vector3.Cross (vertexPosition-lookPosition,zeroUpPosition-lookPosition).normalized);
			Vector3 localPos = step.InverseTransformPoint (vertexPosition);
			localPos *= uvScale;
			Vector3 neighbour1uv = (Vector3)GetUV(neighbour1Index);
			Vector3 neighbour2uv = (Vector3)GetUV(neighbour2Index);
			Vector3 neighbour1uv3 = new Vector3 (neighbour1uv.x, 0f, neighbour1uv.y);
			Vector3 neighbour2uv3 = new Vector3 (neighbour2uv.x, 0f, neighbour2uv.y);
			step = OrientedPoint.zero;
			step.position = neighbour1uv3;
			step.rotation.SetLookRotation ((neighbour2uv3 - neighbour1uv3).normalized, Vector3.up );
			Vector3 result = step.TransformPoint(localPos);
			return new Vector2(result.x, result.z);
		}

		#endregion

	}

}
