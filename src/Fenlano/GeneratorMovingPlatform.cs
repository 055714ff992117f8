/*
 * Builds a box-shaped platform mesh with bevelled vertical edges and cut corners on the top and
 * bottom faces, sized by the static size, edgeSize and cornerSize fields that each generation
 * reads. GenerateMesh fills a three-submesh EditableMesh, writes it into the caller's Mesh and
 * returns its stats; the collider and renderer branches run the same calls. Top and bottom faces
 * are cut from twenty points each into four corner fans, four edge strips and a middle quad, and
 * each side gets a flat strip plus one 45-degree bevel. Every piece adds its own vertices.
 */
using UnityEngine;

namespace Fenlano {
	public static class GeneratorMovingPlatform {

        /// <summary>
        /// Restores the same values the field initializers give, because these settings are static
        /// and persist between generations.
        /// </summary>
        public static void ResetSettings() {
            size = Vector3.one;
            edgeSize = 0.25f;
            cornerSize = 0.6f;
        }

        /// <summary>
        /// Full extents of the box: the mesh spans x and z symmetrically around the origin and y
        /// from -size.y up to 0, so its top surface lies at the origin.
        /// </summary>
        public static Vector3 size = Vector3.one;
        /// <summary>
        /// Width of the cut on each vertical edge: side strips are shortened by twice this, and the
        /// bevel strips bridge the gap diagonally.
        /// </summary>
        public static float edgeSize = 0.25f;
        /// <summary>
        /// Edge length of the top and bottom corner pieces; it also sets the UV scale of the edge
        /// strips and middle quads.
        /// </summary>
        public static float cornerSize = 0.6f;

		/// <summary>
		/// Submesh 0 gets the sides, bevels, corner fans and edge strips, submesh 1 the bottom
		/// middle quad and submesh 2 the top one; ExportTo clears the given mesh before refilling
		/// it.
		/// </summary>
		public static MeshStats GenerateMesh(bool isCollider, ref Mesh mesh) {
			EditableMesh editMesh = null;
			if (isCollider) {
				editMesh = new EditableMesh (3);
				GenerateCollider (ref editMesh);
			} else { //Generate the EditableMesh for the renderer
				editMesh = new EditableMesh (3);
				GenerateRenderer (ref editMesh);
			}
			//Export it to the mesh
			editMesh.ExportTo (ref mesh);
			//Output the mesh stats
			return editMesh.stats;
		}

		/// <summary>
		/// Faces 0 and 1 are bottom and top, and 2 to 5 are the sides; each side is followed by the
		/// bevel at one of its ends, so the four bevels close the four vertical edges.
		/// </summary>
		static void GenerateRenderer (ref EditableMesh editMesh) {
			GenerateFace (ref editMesh, 0);
			GenerateFace (ref editMesh, 1);
			GenerateSide (ref editMesh, 2);
			GenerateCorner(ref editMesh, 2);
			GenerateSide (ref editMesh, 3);
			GenerateCorner(ref editMesh, 3);
			GenerateSide (ref editMesh, 4);
			GenerateCorner(ref editMesh, 4);
			GenerateSide (ref editMesh, 5);
			GenerateCorner(ref editMesh, 5);
		}

		static void GenerateCollider (ref EditableMesh editMesh) {
			GenerateFace (ref editMesh, 0);
			GenerateFace (ref editMesh, 1);
			GenerateSide (ref editMesh, 2);
			GenerateCorner(ref editMesh, 2);
			GenerateSide (ref editMesh, 3);
			GenerateCorner(ref editMesh, 3);
			GenerateSide (ref editMesh, 4);
			GenerateCorner(ref editMesh, 4);
			GenerateSide (ref editMesh, 5);
			GenerateCorner(ref editMesh, 5);
		}

		/// <summary>
		/// Moves the twenty face-local points into model space through the face's frame and then
		/// emits the pieces; corner k uses points 5k to 5k+4, and the middle quad uses the inner
		/// points 0, 5, 10 and 15.
		/// </summary>
		static void GenerateFace(ref EditableMesh editMesh, int faceIndex) {
			OrientedPoint faceCenter = GetFaceCenter (faceIndex);
			Vector3 faceNormal = GetFaceNormal (faceIndex);
			Vector2 faceSize = GetFaceSize (faceIndex);
			Vector3[] vertices = GetFaceFrontLocalVertices (faceSize);
			Vector3[] modelPoints = new Vector3[vertices.Length];
			for (int i = 0; i < vertices.Length; i++) {
				modelPoints[i] = faceCenter.TransformPoint (vertices [i]);
			}

			//Generate Corners
			GenerateFaceCorner(ref editMesh, faceNormal, (1+faceIndex), false, modelPoints[ 0], modelPoints[ 1], modelPoints[ 2], modelPoints[ 3], modelPoints[ 4]);
			// Odd corners get their points in reverse order with flipped set. This yields the same
			// triangles and winding as the forward order but swaps the UVs between the two edges,
			// which mirrors the corner texture.
			GenerateFaceCorner(ref editMesh, faceNormal, (1+faceIndex), true,  modelPoints[ 5], modelPoints[ 9], modelPoints[ 8], modelPoints[ 7], modelPoints[ 6]);
			GenerateFaceCorner(ref editMesh, faceNormal, (1+faceIndex), false, modelPoints[10], modelPoints[11], modelPoints[12], modelPoints[13], modelPoints[14]);
			GenerateFaceCorner(ref editMesh, faceNormal, (1+faceIndex), true,  modelPoints[15], modelPoints[19], modelPoints[18], modelPoints[17], modelPoints[16]);

			//Generate Margins
			GenerateFaceMargin(ref editMesh, faceNormal, faceIndex * 2 + 0, modelPoints[ 6], modelPoints[ 5], modelPoints[ 4], modelPoints[ 0]);
			// Strips on the first and third edges take type faceIndex*2 and those on the second
			// and fourth take faceIndex*2+1, so the bottom face uses types 0 and 1 and the top
			// face 2 and 3, each its own texture column.
			GenerateFaceMargin(ref editMesh, faceNormal, faceIndex * 2 + 1, modelPoints[11], modelPoints[10], modelPoints[ 9], modelPoints[ 5]);
			GenerateFaceMargin(ref editMesh, faceNormal, faceIndex * 2 + 0, modelPoints[16], modelPoints[15], modelPoints[14], modelPoints[10]);
			GenerateFaceMargin(ref editMesh, faceNormal, faceIndex * 2 + 1, modelPoints[ 1], modelPoints[ 0], modelPoints[19], modelPoints[15]);

			// The middle quad goes to submesh 1 + faceIndex, the only geometry outside submesh 0,
			// so the bottom and top centres can carry their own materials.
			GenerateFaceMiddle(ref editMesh, faceNormal, 1 + faceIndex, modelPoints[ 0], modelPoints[ 5], modelPoints[15], modelPoints[10]);
		}

		/// <summary>
		/// Emits one flat quad for a side, centred on the face and inset by edgeSize at both ends;
		/// the frame looks inward, so local x runs along the side and local y points up.
		/// </summary>
		static void GenerateSide(ref EditableMesh editMesh, int faceIndex) {
			Vector3 faceNormal = GetFaceNormal (faceIndex);
			OrientedPoint point = new OrientedPoint (GetFacePosition(faceIndex), Quaternion.LookRotation (-faceNormal, Vector3.up));
			float pointOffset = 0f;
			// Faces 2 and 3 face along z and so run along x, while faces 4 and 5 run along z; with
			// size.x 1 and edgeSize 0.25 the strip is 0.5 long.
			if (faceIndex < 4) {
				pointOffset = size.x - edgeSize * 2f;
			} else {
				pointOffset = size.z - edgeSize * 2f;
			}
			float uvXOffset = 429f / 512f;
			float uvXWidth = 80f / 512f;
			// U runs down the height across a fixed 80/512 column, and V runs along the strip
			// centred on 0.5. For a 0.5 strip with size.y 1 the half-scale is 0.3125 and V spans
			// 0.5 ± 0.078125; a taller box shrinks that spread.
			float uvYHalfScale = (20f/64f) / size.y;

			Point3D upperLeft = new Point3D();
			upperLeft.position = point.TransformPoint (new Vector3(pointOffset/2f, size.y/2f, 0f));
			upperLeft.normal = faceNormal;
			upperLeft.uv = Vector2.right * uvXOffset + Vector2.up * (0.5f + pointOffset/2f*uvYHalfScale);

			Point3D lowerLeft = new Point3D();
			lowerLeft.position = point.TransformPoint (new Vector3(pointOffset/2f, -size.y/2f, 0f) );
			lowerLeft.normal = faceNormal;
			lowerLeft.uv = Vector2.right * (uvXOffset+uvXWidth) + Vector2.up * (0.5f + pointOffset/2f*uvYHalfScale);

			Point3D upperRight = new Point3D();
			upperRight.position = point.TransformPoint (new Vector3(-pointOffset/2f, size.y/2f, 0f) );
			upperRight.normal = faceNormal;
			upperRight.uv = Vector2.right * uvXOffset + Vector2.up * (0.5f - pointOffset/2f*uvYHalfScale );

			Point3D lowerRight = new Point3D();
			lowerRight.position = point.TransformPoint ( new Vector3(-pointOffset/2f, -size.y/2f, 0f) );
			lowerRight.normal = faceNormal;
			lowerRight.uv = Vector2.right * (uvXOffset+uvXWidth) + Vector2.up * (0.5f - pointOffset/2f*uvYHalfScale );

			GenerateRectangle( ref editMesh, 0, upperLeft, lowerLeft, upperRight, lowerRight);
		}

		/// <summary>
		/// Emits the 45-degree bevel quad that joins this side's strip end to the next side's strip
		/// start, mapped onto a fixed 80-by-80 texel UV cell.
		/// </summary>
		static void GenerateCorner(ref EditableMesh editMesh, int faceIndex) {
			OrientedPoint point = new OrientedPoint (GetFacePosition(faceIndex), Quaternion.LookRotation ( -GetFaceNormal(faceIndex), Vector3.up));
			float moveD = 0f;
			if(faceIndex < 4){
				moveD = size.x;
			} else {
				moveD = size.z;
			}
			// Midpoint of that diagonal in the side's inward-facing frame: with size.x 1 and
			// edgeSize 0.25 it lies 0.375 along and 0.125 inward, halfway between (0.25, 0) and
			// (0.5, 0.25).
			Vector3 position = point.TransformPoint ( new Vector3((moveD-edgeSize)/2f, 0f, edgeSize/2f));
			Vector3 normal = GetFaceNormal (faceIndex);
			normal = Quaternion.Euler (0, -45, 0) * normal;
			OrientedPoint point2 = new OrientedPoint (position, Quaternion.LookRotation (-normal, Vector3.up));
			
			float width = edgeSize* Mathf.Sqrt(2);
			float uvXOffset = 3f / 512f;
			float uvXWidth = 80f / 512f;
			float uvYOffset = 173f / 256f;
			float uvYWidth = 80f / 256f;
			float uvYHalfScale = (20f/64f) / size.y;

			Point3D upperLeft = new Point3D();
			upperLeft.position = point2.TransformPoint (new Vector3(width/2f, size.y/2f, 0f));
			upperLeft.normal = normal;
			upperLeft.uv = Vector2.right * uvXOffset + Vector2.up * (uvYOffset + uvYWidth);
			
			Point3D lowerLeft = new Point3D();
			lowerLeft.position = point2.TransformPoint (new Vector3(width/2f, -size.y/2f, 0f) );
			lowerLeft.normal = normal;
			lowerLeft.uv = Vector2.right * (uvXOffset+uvXWidth) + Vector2.up * (uvYOffset + uvYWidth);
			
			Point3D upperRight = new Point3D();
			upperRight.position = point2.TransformPoint (new Vector3(-width/2f, size.y/2f, 0f) );
			upperRight.normal = normal;
			upperRight.uv = Vector2.right * uvXOffset + Vector2.up * uvYOffset;
			
			Point3D lowerRight = new Point3D();
			lowerRight.position = point2.TransformPoint ( new Vector3(-width/2f, -size.y/2f, 0f) );
			lowerRight.normal = normal;
			lowerRight.uv = Vector2.right * (uvXOffset+uvXWidth) + Vector2.up * uvYOffset;

			GenerateRectangle( ref editMesh, 0, upperLeft, lowerLeft, upperRight, lowerRight);
		}

		/// <summary>
		/// Width and height of each face in the frame from GetFaceRotation; an index outside 0 to 5
		/// falls through to (1, 1).
		/// </summary>
		static Vector2 GetFaceSize(int faceIndex) {
			switch (faceIndex) {
			case 0:
				return new Vector2 (size.z, size.x );
			case 1:
				return new Vector2 (size.x, size.z );
			case 2:
				return new Vector2 (size.y, size.x );
			case 3:
				return new Vector2 (size.x, size.y );
			case 4:
				return new Vector2 (size.z, size.y );
			case 5:
				return new Vector2 (size.y, size.z );
			}
			return Vector2.one;
		}

		static OrientedPoint GetFaceCenter(int faceIndex) {
			return new OrientedPoint (GetFacePosition (faceIndex), GetFaceRotation (faceIndex));
		}

		static Vector3 GetFaceNormal(int faceIndex) {
			switch (faceIndex) {
			case 0:
				return Vector3.down;
			case 1:
				return Vector3.up;
			case 2:
				return Vector3.forward;
			case 3:
				return Vector3.back;
			case 4:
				return Vector3.right;
			case 5:
				return Vector3.left;
			}
			return Vector3.zero;
		}
		
		/// <summary>
		/// Offsets the centre along the normal by half the box extent on that axis, then lowers it
		/// by half the height. With size (2, 1, 3), face 2 lands at (0, -0.5, 1.5), the top face at
		/// the origin and the bottom face at (0, -1, 0).
		/// </summary>
		static Vector3 GetFacePosition(int faceIndex) {
			Vector3 docPosition = GetFaceNormal (faceIndex) * 0.5f;
			switch (faceIndex) {
			case 0:
				docPosition = docPosition * size.y;
				break;
			case 1:
				docPosition = docPosition * size.y;
				break;
			case 2:
				docPosition = docPosition * size.z;
				break;
			case 3:
				docPosition = docPosition * size.z;
				break;
			case 4:
				docPosition = docPosition * size.x;
				break;
			case 5:
				docPosition = docPosition * size.x;
				break;
			}
			docPosition.y -= size.y / 2;
			return docPosition;
		}
		
		/// <summary>
		/// The frame's forward points into the box, and the per-face up vector fixes how the
		/// face-local x and y axes, and with them GetFaceSize, lie on that face.
		/// </summary>
		static Quaternion GetFaceRotation(int faceIndex) {
			Vector3 normal = GetFaceNormal (faceIndex);
			Vector3 upNormal = Vector3.zero;
			switch (faceIndex) {
			case 0:
				upNormal = Vector3.right;
				break;
			case 1:
				upNormal = Vector3.forward;
				break;
			case 2:
				upNormal = Vector3.right;
				break;
			case 3:
				upNormal = Vector3.back;
				break;
			case 4:
				upNormal = Vector3.up;
				break;
			case 5:
				upNormal = Vector3.forward;
				break;
			}
			return Quaternion.LookRotation ( -normal, upNormal);
		}

		/// <summary>
		/// Returns five points per corner, stored at i*5 to i*5+4. The first is the inner point,
		/// cornerSize in from both edges. Then come points on one edge at cornerSize and edgeSize
		/// from the corner, and on the other edge at edgeSize and cornerSize, so the corner itself
		/// is cut away between points 2 and 3.
		/// </summary>
		static Vector3[] GetFaceFrontLocalVertices(Vector2 faceSize) {
			Vector3[] vertices = new Vector3[5 * 4];
			for( int i=0; i<4; i++ ) {
				Vector3 offsetDirection = Vector3.zero;
				// The signs give the corners in order: i 0 → (-x, +y), 1 → (+x, +y), 2 → (+x, -y),
				// 3 → (-x, -y); no argument to Sign is ever zero.
				offsetDirection.x = ( faceSize.x/2f ) * Mathf.Sign (i%3-0.5f);
				offsetDirection.y = ( faceSize.y/2f ) * -Mathf.Sign (i-1.5f);
				// Each further -90 degrees aims the corner's local +x along the next edge and its
				// local -y inward, so one set of offsets serves all four corners.
				float rotation = -90 * i;
				OrientedPoint ope = new OrientedPoint(offsetDirection, Quaternion.Euler(0, 0, rotation));
				//Cornersize
				vertices[i*5+0] = ope.TransformPoint( new Vector3(cornerSize, -cornerSize, 0) );
				vertices[i*5+1] = ope.TransformPoint( new Vector3(0, -cornerSize, 0) );
				vertices[i*5+2] = ope.TransformPoint( new Vector3(0, -edgeSize, 0) );

				//Edgesize
				vertices[i*5+3] = ope.TransformPoint( new Vector3(edgeSize, 0, 0) );
				vertices[i*5+4] = ope.TransformPoint( new Vector3(cornerSize, 0, 0) );
			}
			return vertices;
		}

		/// <summary>
		/// Emits three triangles fanned from the inner point posA across the edge points B to E.
		/// UVs come from an 80-by-80 texel cell whose row depends on modelType: 1 and 2 come from
		/// GenerateFace, and any other value keeps the default row.
		/// </summary>
		static void GenerateFaceCorner(ref EditableMesh editMesh, Vector3 normal, int modelType, bool flipped, Vector3 posA, Vector3 posB, Vector3 posC, Vector3 posD, Vector3 posE) {
			//UV
			float uvXWidth = 80f/512f;
			float uvXStart = 3f/512f;
			float uvYStart = 0.67578125f;
			switch (modelType) {
			case 0:
				uvYStart = (128f+45f) / 256f;
				break;
			case 1:
				uvYStart = 88f/256f;
				break;
			case 2:
				uvYStart = 3f/256f;
				break;
			default:
				break;
			}
			float uvYHeight = 80f / 256f;

			Point3D povUpSide = new Point3D();
			povUpSide.position = posA;
			povUpSide.normal = normal;
			povUpSide.uv = new Vector2(uvXStart + uvXWidth, uvYStart);
			
			Point3D povBottomMidSide = new Point3D();
			povBottomMidSide.position = posB;
			povBottomMidSide.normal = normal;
			povBottomMidSide.uv = new Vector2(uvXStart, uvYStart);
			
			Point3D povBottomSide = new Point3D();
			povBottomSide.position = posC;
			povBottomSide.normal = normal;
			// C and D sit on the cell's edges at the same fractions as on the face, cutting the
			// cell's corner like the bevel: with cornerSize 0.6 and edgeSize 0.25, C is 0.583 up
			// the side and D is 0.417 along the top.
			povBottomSide.uv = new Vector2(uvXStart, uvYStart + uvYHeight * ((cornerSize-edgeSize)/cornerSize));
			
			Point3D povLeftSide = new Point3D();
			povLeftSide.position = posD;
			povLeftSide.normal = normal;
			povLeftSide.uv = new Vector2(uvXStart + uvXWidth * (edgeSize/cornerSize), uvYStart + uvYHeight);
			
			Point3D povUpMidSide = new Point3D();
			povUpMidSide.position = posE;
			povUpMidSide.normal = normal;
			povUpMidSide.uv = new Vector2(uvXStart + uvXWidth, uvYStart + uvYHeight);
			if (flipped) {
				GenerateTriangle( ref editMesh, 0, povUpSide, povBottomSide, povBottomMidSide);
				GenerateTriangle( ref editMesh, 0, povUpSide, povLeftSide, povBottomSide);
				GenerateTriangle( ref editMesh, 0, povUpSide, povUpMidSide, povLeftSide);
			} else {
				GenerateTriangle( ref editMesh, 0, povUpSide, povBottomMidSide, povBottomSide);
				GenerateTriangle( ref editMesh, 0, povUpSide, povBottomSide, povLeftSide);
				GenerateTriangle( ref editMesh, 0, povUpSide, povLeftSide, povUpMidSide);
			}
		}

		/// <summary>
		/// Emits the strip between two corner pieces; modelType picks the texture column, and V is
		/// centred on 0.5 with a spread set by the strip's length.
		/// </summary>
		static void GenerateFaceMargin(ref EditableMesh editMesh, Vector3 normal, int modelType, Vector3 posA, Vector3 posB, Vector3 posC, Vector3 posD ) {
			//UV
			float uvXOffset = 0;
			switch (modelType) {
			case 0:
				uvXOffset = 87f / 512f;
				break;
			case 1:
				uvXOffset = 173f/512f;
				break;
			case 2:
				uvXOffset = 256f;
				uvXOffset /= 512f;
				break;
			case 3:
				uvXOffset = 343f;
				uvXOffset /= 512f;
				break;
			case 4:
				uvXOffset = 429f/512f;
				break;
			}
			float uvXWidth = 80f / 512f;
			float halfUVHeight = (20f/64f)/cornerSize;
			// The distance from A to C is the strip length, the face's extent minus twice
			// cornerSize. An extent of 2 with cornerSize 0.6 gives 0.8, a half-scale of about
			// 0.521, and V from 0.292 to 0.708.
			float margin = Vector3.Distance(posA, posC);

			Point3D povTopLeft = new Point3D();
			povTopLeft.position = posA;
			povTopLeft.normal = normal;
			povTopLeft.uv = Vector2.right * uvXOffset + Vector2.up * (0.5f + margin/2f*halfUVHeight);
			
			Point3D povTopRight = new Point3D();
			povTopRight.position = posB;
			povTopRight.normal = normal;
			povTopRight.uv = Vector2.right * (uvXOffset + uvXWidth) + Vector2.up * (0.5f + margin/2f*halfUVHeight);
			
			Point3D povBottomLeft = new Point3D();
			povBottomLeft.position = posC;
			povBottomLeft.normal = normal;
			povBottomLeft.uv = Vector2.right * uvXOffset + Vector2.up * (0.5f - margin/2f*halfUVHeight);
			
			Point3D povBottomRight = new Point3D();
			povBottomRight.position = posD;
			povBottomRight.normal = normal;
			povBottomRight.uv = Vector2.right * (uvXOffset + uvXWidth) + Vector2.up * (0.5f - margin/2f*halfUVHeight);

			GenerateRectangle( ref editMesh, 0, povTopLeft, povTopRight, povBottomLeft, povBottomRight);
		}

		/// <summary>
		/// Emits the quad between the four inner corner points, with UVs centred on (0.5, 0.5) and
		/// spreading in proportion to its width and height, so larger faces cover more texture
		/// space instead of stretching one copy.
		/// </summary>
		static void GenerateFaceMiddle(ref EditableMesh editMesh, Vector3 normal, int submeshIndex, Vector3 posA, Vector3 posB, Vector3 posC, Vector3 posD ) {
			float widthWidth = Vector3.Distance(posA, posB);
			float heightHeight = Vector3.Distance(posA, posC);
			// With cornerSize 0.6 this is about 5.21 per unit, so a 0.8-wide middle spans U from
			// 0.5 - 2.08 to 0.5 + 2.08.
			float uvHalfScale = 200f / cornerSize / 64f;
			Point3D povTopLeft = new Point3D();
			povTopLeft.position = posA;
			povTopLeft.normal = normal;
			povTopLeft.uv = Vector2.right * (0.5f - widthWidth*0.5f*uvHalfScale) + Vector2.up * (0.5f + heightHeight*0.5f* uvHalfScale);
			
			Point3D povTopRight = new Point3D();
			povTopRight.position = posB;
			povTopRight.normal = normal;
			povTopRight.uv = Vector2.right * (0.5f + widthWidth*0.5f*uvHalfScale) + Vector2.up * (0.5f + heightHeight*0.5f* uvHalfScale);
			
			Point3D povBottomLeft = new Point3D();
			povBottomLeft.position = posC;
			povBottomLeft.normal = normal;
			povBottomLeft.uv = Vector2.right * (0.5f - widthWidth*0.5f*uvHalfScale) + Vector2.up * (0.5f - heightHeight*0.5f* uvHalfScale );
			
			Point3D povBottomRight = new Point3D();
			povBottomRight.position = posD;
			povBottomRight.normal = normal;
			povBottomRight.uv = Vector2.right * (0.5f + widthWidth*0.5f*uvHalfScale) + Vector2.up * (0.5f - heightHeight*0.5f* uvHalfScale );

			GenerateRectangle( ref editMesh, submeshIndex, povTopLeft, povTopRight, povBottomLeft, povBottomRight);
		}

		static void GenerateFaceEdgeUp_NOUSE(ref EditableMesh editMesh, OrientedPoint faceCenter, Vector2 faceSize) {
			float uvOffsetX = (512f-87f) / 512f;
			float uvYWidth = 83f / 512f;
			float length = faceSize.x - edgeSize * 2;
			Vector3 normal = faceCenter.TransformDirection ( new Vector3(0, 1, -1));

			Point3D povLeft = new Point3D();
			povLeft.position = faceCenter.TransformPoint( new Vector3(-faceSize.x/2f+edgeSize, faceSize.y/2f, edgeSize));
			povLeft.normal = normal;
			povLeft.uv = Vector2.right * uvOffsetX + Vector2.up * (0.5f - length/2f/uvYWidth);

			Point3D povRight = new Point3D();
			povRight.position = faceCenter.TransformPoint( new Vector3(faceSize.x/2-edgeSize, faceSize.y/2, edgeSize));
			povRight.normal = normal;
			povRight.uv = Vector2.right * uvOffsetX + Vector2.up * (0.5f + length/2f/uvYWidth);

			Point3D povLeft2 = new Point3D ();
			povLeft2.position = faceCenter.TransformPoint( new Vector3(-faceSize.x/2+edgeSize, faceSize.y/2-edgeSize, 0));
			povLeft2.normal = normal;
			povLeft2.uv = Vector2.right * (uvOffsetX+uvYWidth) + Vector2.up * (0.5f - length/2f/uvYWidth);
			
			Point3D povRight2 = new Point3D ();
			povRight2.position = faceCenter.TransformPoint( new Vector3(faceSize.x/2-edgeSize, faceSize.y/2-edgeSize, 0));
			povRight2.normal = normal;
			povRight2.uv = Vector2.right * (uvOffsetX+uvYWidth) + Vector2.up * (0.5f + length/2f/uvYWidth);

			GenerateRectangle( ref editMesh, 0, povLeft, povRight, povLeft2, povRight2);
		}

		static void GenerateFaceEdgeLeft_NOUSE(ref EditableMesh editMesh, OrientedPoint faceCenter, Vector2 faceSize) {
			float uvOffsetX = (512-87f) / 512f;
			float uvYWidth = 83f / 512f;
			float length = faceSize.y - edgeSize * 2;
			Vector3 normal = faceCenter.TransformDirection (new Vector3(-1, 0, -1));
			
			Point3D povLeft = new Point3D();
			povLeft.position = faceCenter.TransformPoint( new Vector3(-faceSize.x/2f, -faceSize.y/2f+edgeSize, edgeSize));
			povLeft.normal = normal;
			povLeft.uv = Vector2.right * uvOffsetX + Vector2.up * (0.5f - length/2f/uvYWidth);
			
			Point3D povRight = new Point3D();
			povRight.position = faceCenter.TransformPoint( new Vector3(-faceSize.x/2f, faceSize.y/2-edgeSize, edgeSize));
			povRight.normal = normal;
			povRight.uv = Vector2.right * uvOffsetX + Vector2.up * (0.5f + length/2f/uvYWidth);
			
			Point3D povLeft2 = new Point3D ();
			povLeft2.position = faceCenter.TransformPoint( new Vector3(-faceSize.x/2+edgeSize, -faceSize.y/2+edgeSize, 0));
			povLeft2.normal = normal;
			povLeft2.uv = Vector2.right * (uvOffsetX+uvYWidth) + Vector2.up * (0.5f - length/2f/uvYWidth);
			
			Point3D povRight2 = new Point3D ();
			povRight2.position = faceCenter.TransformPoint( new Vector3(-faceSize.x/2+edgeSize, faceSize.y/2-edgeSize, 0));
			povRight2.normal = normal;
			povRight2.uv = Vector2.right * (uvOffsetX+uvYWidth) + Vector2.up * (0.5f + length/2f/uvYWidth);
			
			GenerateRectangle( ref editMesh, 0, povLeft, povRight, povLeft2, povRight2);
		}

		static void GenerateCorners_NOUSE(ref EditableMesh editMesh) {
			float uvOffsetX = 434f / 512f;
			float uvWidth = 64f/512f;
			float uvRatioY = (2f*uvWidth/1.7320508f);
			Vector3 halfSize = size/2;
			for (int i = 0; i < 8; i++) {
				int i1 = i & 1;
				int i2 = i >> 1 & 1;
				int i3 = i >> 2 & 1;
				float cx = (i1-0.5f) * size.x;
				float cy = (i2-0.5f) * size.y;
				float cz = (i3-0.5f) * size.z;
				float cosX = Mathf.Sign(cx);
				float cosY = Mathf.Sign(cy);
				float cosZ = Mathf.Sign(cz);
				Vector3 normal = new Vector3(cosX, cosY, cosZ).normalized;

				Point3D povUpSide = new Point3D();
				povUpSide.position = new Vector3 (cosX * (halfSize.x - edgeSize), cy, cosZ * (halfSize.z - edgeSize));
				povUpSide.normal = normal;
				povUpSide.uv = Vector2.right * uvOffsetX + Vector2.up * 0.5f;

				Point3D povBottomMidSide = new Point3D ();
				povBottomMidSide.normal = normal;
				povBottomMidSide.position = new Vector3(
					cosX * (halfSize.x - edgeSize),
					cosY * (halfSize.y - edgeSize),
					cz);
				povBottomMidSide.uv = Vector2.right * (uvOffsetX + uvWidth) + Vector2.up * (0.5f + uvRatioY/2f);
				
				Point3D povBottomSide = new Point3D();
				povBottomSide.position = new Vector3 (cx, cosY * (halfSize.y - edgeSize), cosZ * (halfSize.z - edgeSize));
				povBottomSide.normal = normal;
				povBottomSide.uv = Vector2.right * (uvOffsetX + uvWidth) + Vector2.up * (0.5f - uvRatioY/2f);

				int a = editMesh.AddVertex (povUpSide.position, povUpSide.normal, povUpSide.uv);
				int b = editMesh.AddVertex (povBottomMidSide.position, povBottomMidSide.normal, povBottomMidSide.uv);
				int c = editMesh.AddVertex (povBottomSide.position, povBottomSide.normal, povBottomSide.uv);

				if (i == 0 || i == 3 || i == 5 || i == 6 ) {
					editMesh.AddTriangle (a, c, b, 0);
				} else {
					editMesh.AddTriangle (a, b, c, 0);
				}
			}
		}

		/// <summary>
		/// Adds four new vertices and the triangles (A, B, C) and (C, B, D), which share the B-C
		/// diagonal, so callers pass A and B along one edge and C and D along the opposite edge in
		/// the same order.
		/// </summary>
		static void GenerateRectangle( ref EditableMesh editMesh, int submeshIndex, Point3D pointA, Point3D pointB, Point3D pointC, Point3D pointD ) {
			int ptIndexA = editMesh.AddVertex (pointA.position, pointA.normal, pointA.uv);
			int ptIndexB = editMesh.AddVertex (pointB.position, pointB.normal, pointB.uv);
			int ptIndexC = editMesh.AddVertex (pointC.position, pointC.normal, pointC.uv);
			int ptIndexD = editMesh.AddVertex (pointD.position, pointD.normal, pointD.uv);

			editMesh.AddTriangle (ptIndexA, ptIndexB, ptIndexC, submeshIndex);
			editMesh.AddTriangle (ptIndexC, ptIndexB, ptIndexD, submeshIndex);
		}

		/// <summary>
		/// Adds three new vertices and one triangle in the given order, which decides its winding.
		/// </summary>
		static void GenerateTriangle( ref EditableMesh editMesh, int submeshIndex, Point3D pointA, Point3D pointB, Point3D pointC) {
			int ptIndexA = editMesh.AddVertex (pointA.position, pointA.normal, pointA.uv);
			int ptIndexB = editMesh.AddVertex (pointB.position, pointB.normal, pointB.uv);
			int ptIndexC = editMesh.AddVertex (pointC.position, pointC.normal, pointC.uv);
			editMesh.AddTriangle (ptIndexA, ptIndexB, ptIndexC, submeshIndex);
		}

	}

}
