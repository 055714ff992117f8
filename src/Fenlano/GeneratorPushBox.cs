/*
 * Builds a box mesh with bevelled edges and corners: GenerateMesh fills an EditableMesh and
 * exports it into the given Unity Mesh. Each of the six faces is split into four corner squares,
 * four margin strips and a middle quad. Each face also gets 45-degree bevel strips on its top and
 * left borders. Eight corner triangles then sit where three bevel strips meet. All geometry reads
 * the static size, edgeSize and cornerSize at call time, so they must be set before GenerateMesh
 * and are shared by every caller.
 */
using UnityEngine;

namespace Fenlano
{
	public static class GeneratorPushBox 
	{
		#region SETTINGS
		/// <summary>
		/// Outer box extents per world axis; the box is centred on the origin, and each face sits
		/// at half the matching extent.
		/// </summary>
		public static Vector3 size = Vector3.one;
		/// <summary>
		/// Width of the bevel band. Face panels stop this far short of each face border, and the
		/// bevel strips and corner triangles fill that band; with size 1 and 0.1, a face panel
		/// spans -0.4 to 0.4.
		/// </summary>
		public static float edgeSize = 0.10f;
		/// <summary>
		/// Side of the square corner patch on each face panel. It also sets the texture scale of
		/// the margin and middle pieces, since both divide by it, so zero makes their UV scales
		/// infinite.
		/// </summary>
		public static float cornerSize = 0.2f;

		/// <summary>
		/// Restores the defaults above; the settings are static, so this affects every later
		/// GenerateMesh call.
		/// </summary>
		public static void ResetSettings()
		{
			size = Vector3.one;
			edgeSize = 0.10f;
			cornerSize = 0.2f;
		}
		#endregion

		#region MESH
		/// <summary>
		/// Builds into a fresh EditableMesh, copies it into mesh through ExportTo, and returns that
		/// builder's stats. The constructor gets 2, and the pieces below use submesh indices 0 and
		/// 1.
		/// </summary>
		public static MeshStats GenerateMesh(ref Mesh mesh)
		{
			EditableMesh editMesh = null;
			editMesh = new EditableMesh(2);
			Generate(ref editMesh);
			editMesh.ExportTo(ref mesh);
			return editMesh.stats;
		}

		static void Generate(ref EditableMesh editMesh)
		{
			// Face indices 0 to 5 match the cases in GetFaceNormal, GetFaceSize, GetFacePosition
			// and GetFaceRotation; other values would fall to their defaults.
			for (int i = 0; i < 6; i ++)
			{
				GenerateFace(ref editMesh, i);
			}

			GenerateCorners(ref editMesh);
		}

		static void GenerateFace(ref EditableMesh editMesh, int faceIndex)
		{
			OrientedPoint faceCenter = GetFaceCenter(faceIndex);
			Vector3 faceNormal = GetFaceNormal(faceIndex);
			Vector2 faceSize = GetFaceSize(faceIndex);
			Vector3[] localFaceFrontVertex = GetFaceFrontLocalVertices(faceSize);

			Vector3[] globalVertices = new Vector3[localFaceFrontVertex.Length];
			for (int i = 0; i < localFaceFrontVertex.Length; i++)
			{
				globalVertices[i] = faceCenter.TransformPoint(localFaceFrontVertex[i]);
			}

			//Corners.
			GenerateFaceCorner(ref editMesh, faceNormal, globalVertices[0], globalVertices[1], globalVertices[3], globalVertices[2]);
			// Like the call above, each corner passes its vertices in order 0, 1, 3, 2, so
			// GenerateRectangle receives top-left, top-right, bottom-left, bottom-right.
			GenerateFaceCorner(ref editMesh, faceNormal, globalVertices[4], globalVertices[5], globalVertices[7], globalVertices[6]);
			GenerateFaceCorner(ref editMesh, faceNormal, globalVertices[8], globalVertices[9], globalVertices[11], globalVertices[10]);
			GenerateFaceCorner(ref editMesh, faceNormal, globalVertices[12], globalVertices[13], globalVertices[15], globalVertices[14]);

			//Margins.
			GenerateFaceMargin(ref editMesh, faceNormal, globalVertices[7], globalVertices[6], globalVertices[1], globalVertices[2]);
			GenerateFaceMargin(ref editMesh, faceNormal, globalVertices[11], globalVertices[10], globalVertices[5], globalVertices[6]);
			GenerateFaceMargin(ref editMesh, faceNormal, globalVertices[15], globalVertices[14], globalVertices[9], globalVertices[10]);
			GenerateFaceMargin(ref editMesh, faceNormal, globalVertices[3], globalVertices[2], globalVertices[13], globalVertices[14]);

			//Middle.
			GenerateFaceMiddle(ref editMesh, faceNormal, globalVertices[2], globalVertices[6], globalVertices[14], globalVertices[10]);

			//Edges.
			GenerateFaceEdgeUp(ref editMesh, faceCenter, faceSize);
			// Only the top and left bevels are built per face, so six faces give twelve strips in
			// all.
			GenerateFaceEdgeLeft(ref editMesh, faceCenter, faceSize);
		}

		//0_______1		
		//|       |
		//|       |
		//|_______|
		//3       2	
		static Vector3[] GetFaceFrontLocalVertices(Vector2 faceSize)
		{
			//Four vertices for each corner, clockwise.
			Vector3[] vertices = new Vector3[4 * 4];
			for (int i = 0; i < 4; i++)
			{
				//Generate corner oriented point which also serves as corner plane base;
				Vector3 localCornerCenter = Vector3.zero;
				// i%3 and i-1.5 pick the quadrant: i=0 gives (-,+), 1 gives (+,+), 2 gives (+,-)
				// and 3 gives (-,-), clockwise from top-left as in the diagram. Each corner centre
				// is inset by edgeSize, so with width 1 x is ±0.4.
				localCornerCenter.x = (faceSize.x / 2.0f - edgeSize) * Mathf.Sign(i % 3 - 0.5f);
				localCornerCenter.y = (faceSize.y / 2.0f - edgeSize) * -Mathf.Sign(i - 1.5f);
				// Turning each corner frame a further -90 degrees makes its local +x and -y point
				// into the face, so every square grows inward. For example, corner 1 at (0.4, 0.4)
				// gets (0.4, 0.2) and (0.2, 0.2).
				float zRot = -90 * i;
				OrientedPoint corner = new OrientedPoint(localCornerCenter, Quaternion.Euler(0, 0, zRot));

				// Within each corner, 0 is the outer point, 1 and 3 lie cornerSize along the
				// frame's x and -y, and 2 is the inner diagonal point.
				vertices[i * 4] = corner.TransformPoint(new Vector3(0, 0, 0));
				vertices[i * 4 + 1] = corner.TransformPoint(new Vector3(cornerSize, 0, 0));
				vertices[i * 4 + 2] = corner.TransformPoint(new Vector3(cornerSize, -cornerSize, 0));
				vertices[i * 4 + 3] = corner.TransformPoint(new Vector3(0, -cornerSize, 0));
			}
			return vertices;
		}

		/// <summary>
		/// Returns the box extents along the face frame's local x and y. Each pair matches the axes
		/// produced by GetFaceRotation's LookRotation; for example, face 0 (down) has local x on
		/// world z and y on world x, giving (size.z, size.x).
		/// </summary>
		static Vector2 GetFaceSize(int faceIndex)
		{
			switch (faceIndex)
			{
				case 0: return new Vector2(size.z, size.x);
				case 1: return new Vector2(size.x, size.z);
				case 2: return new Vector2(size.y, size.x);
				case 3: return new Vector2(size.x, size.y);
				case 4: return new Vector2(size.z, size.y);
				case 5: return new Vector2(size.y, size.z);
				default: return Vector2.one;
			}
		}

		static OrientedPoint GetFaceCenter(int faceIndex)
		{ 
			return new OrientedPoint(GetFacePosition(faceIndex), GetFaceRotation(faceIndex));
		}

		static Vector3 GetFaceNormal(int faceIndex)
		{
			switch (faceIndex)
			{
				case 0: return Vector3.down;
				case 1: return Vector3.up;
				case 2: return Vector3.forward;
				case 3: return Vector3.back;
				case 4: return Vector3.right;
				case 5: return Vector3.left;
				default: return Vector3.zero;
			}

		}

		/// <summary>
		/// Pushes the face centre out along its normal by half the box extent on that axis, so face
		/// 4 with size.x 2 sits at (1, 0, 0). Unknown indices give the origin.
		/// </summary>
		static Vector3 GetFacePosition(int faceIndex)
		{ 
			Vector3 facePosition = GetFaceNormal(faceIndex) * 0.5f;
			switch (faceIndex)
			{
				case 0: facePosition *= size.y; break;
				case 1: facePosition *= size.y; break;
				case 2: facePosition *= size.z; break;
				case 3: facePosition *= size.z; break;
				case 4: facePosition *= size.x; break;
				case 5: facePosition *= size.x; break;
				default:       break;
			}
			return facePosition;
		}

		/// <summary>
		/// LookRotation with -normal makes local +z point into the box, so a positive local z in
		/// the edge builders moves inward. faceUp chooses which box axis becomes local y.
		/// </summary>
		static Quaternion GetFaceRotation(int faceIndex)
		{
			Vector3 faceNormal = GetFaceNormal(faceIndex);
			Vector3 faceUp = Vector3.zero;

			switch (faceIndex)
			{
				case 0: faceUp = Vector3.right; break;
				case 1: faceUp = Vector3.forward; break;
				case 2: faceUp = Vector3.right; break;
				case 3: faceUp = Vector3.up; break;
				case 4: faceUp = Vector3.up; break;
				case 5: faceUp = Vector3.forward; break;
				default: break;
			}

			return Quaternion.LookRotation(-faceNormal, faceUp);
		}

		/// <summary>
		/// Maps the corner square to a fixed texture patch: u from 10 to 410 and v from 112 to 912,
		/// out of 1024. Since A to D follow each corner's rotated frame, the patch turns with its
		/// corner.
		/// </summary>
		static void GenerateFaceCorner(ref EditableMesh editMesh, Vector3 normal, Vector3 posA, Vector3 posB, Vector3 posC, Vector3 posD)
		{
			//0_______1		
			//|       |
			//|       |
			//|_______|
			//3       2	
			float margLeft = 10.0f / 1024.0f;
			float cornerMargin = 400.0f / 1024.0f;
			float marginTop = 112.0f / 1024.0f;
			float marginMiddle = 800.0f / 1024.0f;

			Point3D pointA = new Point3D();
			pointA.position = posA;
			pointA.normal = normal;
			pointA.uv = new Vector2(margLeft, marginTop + marginMiddle);

			Point3D pointB = new Point3D();
			pointB.position = posB;
			pointB.normal = normal;
			pointB.uv = new Vector2(margLeft + cornerMargin, marginTop + marginMiddle);

			Point3D pointC = new Point3D();
			pointC.position = posC;
			pointC.normal = normal;
			pointC.uv = new Vector2(margLeft, marginTop);

			Point3D pointD = new Point3D();
			pointD.position = posD;
			pointD.normal = normal;
			pointD.uv = new Vector2(margLeft + cornerMargin, marginTop);

			GenerateRectangle(ref editMesh, 0, pointA, pointB, pointC, pointD);	
		}

		static void GenerateFaceMargin(ref EditableMesh editMesh, Vector3 normal, Vector3 posA, Vector3 posB, Vector3 posC, Vector3 posD)
		{
			float margLeft = 430.0f / 1024.0f;
			float cornerMargin = 400.0f / 1024.0f;
			// Gives the same v per unit as the corner patch (800/1024 over cornerSize), so the
			// margin keeps the corner's texture scale whatever its length.
			float margStretch = (800.0f / 1024.0f) / cornerSize;

			// A to C runs along the strip, so length is the gap between the two corners. With the
			// defaults it is 0.4, and v spans 0.5 ± 0.78125, centred on the texture.
			float length = Vector3.Distance(posA, posC);

			Point3D pointA = new Point3D();
			pointA.position = posA;
			pointA.normal = normal;
			pointA.uv = (Vector2.right * margLeft) + Vector2.up * (0.5f + length / 2.0f * margStretch);

			Point3D pointB = new Point3D();
			pointB.position = posB;
			pointB.normal = normal;
			pointB.uv = (Vector2.right * (margLeft + cornerMargin)) + Vector2.up * (0.5f + length / 2.0f * margStretch);

			Point3D pointC = new Point3D();
			pointC.position = posC;
			pointC.normal = normal;
			pointC.uv = (Vector2.right * margLeft) + Vector2.up * (0.5f - length / 2.0f * margStretch);

			Point3D pointD = new Point3D();
			pointD.position = posD;
			pointD.normal = normal;
			pointD.uv = (Vector2.right * (margLeft + cornerMargin)) + Vector2.up * (0.5f - length / 2.0f * margStretch);

			GenerateRectangle(ref editMesh, 0, pointA, pointB, pointC, pointD);	
		}



		/// <summary>
		/// A, B, C and D are the inner diagonal points of corners 0, 1, 3 and 2, so this quad fills
		/// the area left by the corners and margins.
		/// </summary>
		static void GenerateFaceMiddle(ref EditableMesh editMesh, Vector3 normal, Vector3 posA, Vector3 posB, Vector3 posC, Vector3 posD)
		{
			float widthOrig = Vector3.Distance(posA, posB);
			float heightOrig = Vector3.Distance(posA, posC);

			// Ties the middle texture to cornerSize: 0.2 gives 200/0.2/64 = 15.625 per unit, so a
			// 0.4 square middle gets u and v of 0.5 ± 3.125.
			float middleDopScale = (200.0f / cornerSize) / 64;

			Point3D pointA = new Point3D();
			pointA.position = posA;
			pointA.normal = normal;
			Vector2 uvA = (Vector2.right * (0.5f - widthOrig / 2 * middleDopScale) );
			uvA += Vector2.up * (0.5f + heightOrig / 2 * middleDopScale);
			pointA.uv = uvA;

			Point3D pointB = new Point3D();
			pointB.position = posB;
			pointB.normal = normal;
			Vector2 uvB = (Vector2.right * (0.5f + widthOrig / 2 * middleDopScale));
			uvB += Vector2.up * (0.5f + heightOrig / 2 * middleDopScale);
			pointB.uv = uvB;

			Point3D pointC = new Point3D();
			pointC.position = posC;
			pointC.normal = normal;
			Vector2 uvC = (Vector2.right * (0.5f - widthOrig / 2 * middleDopScale) );
			uvC += Vector2.up * (0.5f - heightOrig / 2 * middleDopScale);
			pointC.uv = uvC;

			Point3D pointD = new Point3D();
			pointD.position = posD;
			pointD.normal = normal;
			Vector2 uvD = (Vector2.right * (0.5f + widthOrig / 2 * middleDopScale));
			uvD += Vector2.up * (0.5f - heightOrig / 2 * middleDopScale);
			pointD.uv = uvD;

			// Only the middle quad goes to submesh 1.
			GenerateRectangle(ref editMesh, 1, pointA, pointB, pointC, pointD);	

		}

		static void GenerateFaceEdgeUp(ref EditableMesh editMesh, OrientedPoint faceCenter, Vector2 faceSize)
		{
			//0(UpLeft)_______1(UpRight)
			//|       		  |
			//|       		  |
			//|_______		  |
			//2(LowLeft)	3(LowRight)	
			float margLeft = 850.0f / 1024.0f;
			float edgeMargin = 166.0f / 1024.0f;
			// The strip runs from the face panel's top border at local z 0 to the face border at
			// local z edgeSize. That is one edgeSize up and one inward, a 45-degree bevel whose
			// length excludes both side insets.
			float edgeLength = faceSize.x - 2.0f * edgeSize;

			// Local (0, 1, -1) points up and outward, since local -z faces out, halfway between
			// this face's normal and its top neighbour's.
			Vector3 faceNormal = faceCenter.TransformDirection(new Vector3(0, 1, -1));

			Point3D pointA = new Point3D(); //0(UpLeft)
			pointA.position = faceCenter.TransformPoint(new Vector3(-faceSize.x / 2 + edgeSize, faceSize.y / 2.0f, edgeSize));
			pointA.normal = faceNormal;
			// v is centred on 0.5 and scaled by 1/edgeMargin; with width 1 and edge 0.1 the length
			// 0.8 gives 0.5 ± 2.47. u spans 850 to 1016 out of 1024 across the bevel.
			pointA.uv = (Vector2.right * margLeft) + Vector2.up * (0.5f - edgeLength / 2.0f / edgeMargin);

			Point3D pointB = new Point3D(); //1(UpRight)
			pointB.position = faceCenter.TransformPoint(new Vector3(faceSize.x / 2 - edgeSize, faceSize.y / 2.0f, edgeSize));
			pointB.normal = faceNormal;
			pointB.uv = (Vector2.right * margLeft ) + Vector2.up * (0.5f + edgeLength / 2.0f / edgeMargin);

			Point3D pointC = new Point3D(); //2(LowLeft)
			pointC.position = faceCenter.TransformPoint(new Vector3(-faceSize.x / 2 + edgeSize, faceSize.y / 2.0f - edgeSize, 0 ));
			pointC.normal = faceNormal;
			pointC.uv = (Vector2.right * (margLeft + edgeMargin)) + Vector2.up * (0.5f - edgeLength / 2.0f / edgeMargin);

			Point3D pointD = new Point3D(); //3(LowRight)	
			pointD.position = faceCenter.TransformPoint(new Vector3(faceSize.x / 2 - edgeSize, faceSize.y / 2.0f - edgeSize, 0));
			pointD.normal = faceNormal;
			pointD.uv = (Vector2.right * (margLeft + edgeMargin)) + Vector2.up * (0.5f + edgeLength / 2.0f / edgeMargin);

			GenerateRectangle(ref editMesh, 0, pointA, pointB, pointC, pointD);	
		}

		/// <summary>
		/// Same bevel as GenerateFaceEdgeUp, but along the left border, with points running along
		/// local y. The outer points sit at x = -w/2 and one edgeSize inward, and the normal leans
		/// left and outward.
		/// </summary>
		static void GenerateFaceEdgeLeft(ref EditableMesh editMesh, OrientedPoint faceCenter, Vector2 faceSize)
		{
			//0(UpLeft)_______1(UpRight)
			//|       		  |
			//|       		  |
			//|_______		  |
			//2(LowLeft)	3(LowRight)	
			float margLeft = 850.0f / 1024.0f;
			float edgeMargin = 166.0f / 1024.0f;
			float edgeLength = faceSize.y - 2.0f * edgeSize;

			Vector3 faceNormal = faceCenter.TransformDirection(new Vector3(-1, 0, -1));

			Point3D pointA = new Point3D(); //0 (UpLeft)
			pointA.position = faceCenter.TransformPoint(new Vector3(-faceSize.x / 2.0f, -faceSize.y / 2.0f + edgeSize, edgeSize));
			pointA.normal = faceNormal;
			pointA.uv = (Vector2.right * margLeft ) + Vector2.up * (0.5f - edgeLength / 2.0f / edgeMargin);

			Point3D pointB = new Point3D(); //1 (UpRight)
			pointB.position = faceCenter.TransformPoint(new Vector3(-faceSize.x / 2.0f, faceSize.y / 2.0f - edgeSize, edgeSize));
			pointB.normal = faceNormal;
			pointB.uv = (Vector2.right * margLeft ) + Vector2.up * (0.5f + edgeLength / 2.0f / edgeMargin);

			Point3D pointC = new Point3D(); //2 (LowLeft)
			pointC.position = faceCenter.TransformPoint(new Vector3(-faceSize.x / 2.0f + edgeSize, -faceSize.y / 2.0f + edgeSize, 0) );
			pointC.normal = faceNormal;
			pointC.uv = (Vector2.right * (margLeft + edgeMargin) ) + Vector2.up * (0.5f - edgeLength / 2.0f / edgeMargin);

			Point3D pointD = new Point3D(); //3 (LowRight)
			pointD.position = faceCenter.TransformPoint(new Vector3(-faceSize.x / 2.0f + edgeSize, faceSize.y / 2.0f - edgeSize, 0));
			pointD.normal = faceNormal;
			pointD.uv = (Vector2.right * (margLeft + edgeMargin)) + Vector2.up * (0.5f + edgeLength / 2.0f / edgeMargin);

			GenerateRectangle(ref editMesh, 0, pointA, pointB, pointC, pointD);	
		}

		static void GenerateCorners(ref EditableMesh editMesh)
		{
			float margLeft = 868.0f / 1024.0f;
			float cornerWidth = 128.0f / 1024.0f;
			// Side of an equilateral triangle whose height is cornerWidth: 2 × 0.125/√3 ≈ 0.144. B
			// and C therefore sit at v 0.5 ± 0.072, with A at the apex.
			float cornerMargin = 2.0f * cornerWidth / Mathf.Sqrt(3.0f);
			Vector3 halfSize = size/2;

			for (int i = 0; i < 8; i++)
			{
				//Corner id.
				int n0 = (i & 0x1) >> 0;
				int n1 = (i & 0x2) >> 1;
				int n2 = (i & 0x4) >> 2;

				//Corner center.
				float x = (n0 - 0.5f) * size.x;
				float y = (n1 - 0.5f) * size.y;
				float z = (n2 - 0.5f) * size.z;

				//Corner directions.
				float dx = Mathf.Sign(x);
				float dy = Mathf.Sign(y);
				float dz = Mathf.Sign(z);

				Vector3 normal = new Vector3(dx, dy, dz).normalized;

				//Mesh data.
				Point3D pointA = new Point3D();
				// Each point lies on one box face, with its other two coordinates inset by
				// edgeSize, where three bevel strips end. A is on the y face, B on the z face and
				// C on the x face.
				pointA.position = new Vector3(dx * (halfSize.x - edgeSize), y, dz * (halfSize.z - edgeSize));
				pointA.normal = normal;
				pointA.uv = Vector2.right * margLeft + Vector2.up * 0.5f;

				Point3D pointB = new Point3D();
				pointB.normal = normal;
				pointB.position = new Vector3(dx * (halfSize.x - edgeSize), dy * (halfSize.y - edgeSize), z);
				pointB.uv = Vector2.right * (margLeft + cornerWidth) + Vector2.up * (0.5f + cornerMargin / 2.0f);

				Point3D pointC = new Point3D();
				pointC.position = new Vector3(x, dy * (halfSize.y - edgeSize), dz * (halfSize.z - edgeSize));
				pointC.normal = normal;
				pointC.uv = Vector2.right * (margLeft + cornerWidth) + Vector2.up * (0.5f - cornerMargin / 2.0f);

				//Generate triangle.
				int i0 = editMesh.AddVertex(pointA.position, pointA.normal, pointA.uv);
				int i1 = editMesh.AddVertex(pointB.position, pointB.normal, pointB.uv);
				int i2 = editMesh.AddVertex(pointC.position, pointC.normal, pointC.uv);

				// Corners 0, 3, 5 and 6 have an odd number of negative axes. They are mirror
				// images of the (+,+,+) corner through an odd number of planes, which reverses
				// winding, so their index order is swapped to face the same way.
				if ( i == 0 || i == 3 || i == 5 || i == 6)
				editMesh.AddTriangle(i0, i2, i1, 0);
				else
					editMesh.AddTriangle(i0, i1, i2, 0);
			}
		}

		/// <summary>
		/// Expects A, B, C and D as top-left, top-right, bottom-left and bottom-right. Triangles
		/// (A,B,C) and (C,B,D) share the B–C diagonal and wind the same way, so a caller that
		/// breaks this order turns the quad inside out or twists it.
		/// </summary>
		static void GenerateRectangle(ref EditableMesh editMesh, int submeshIndex, Point3D pointA, Point3D pointB, Point3D pointC, Point3D pointD)
		{
			int i0 = editMesh.AddVertex(pointA.position, pointA.normal, pointA.uv);
			int i1 = editMesh.AddVertex(pointB.position, pointB.normal, pointB.uv);
			int i2 = editMesh.AddVertex(pointC.position, pointC.normal, pointC.uv);
			int i3 = editMesh.AddVertex(pointD.position, pointD.normal, pointD.uv);

			editMesh.AddTriangle(i0, i1, i2, submeshIndex);
			editMesh.AddTriangle(i2, i1, i3, submeshIndex);
		}
		#endregion
	}
}
