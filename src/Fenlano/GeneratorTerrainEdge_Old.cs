/*
 * Builds a terrain edge piece in one pass from two 2D outlines traced around two quarter-circle
 * corners: an outer one along the edge and an inner one 0.4 inside it. The renderer path adds a
 * fanned top inside the inner outline and a margin band between the outlines, while the collider
 * path covers the outer outline with a single top. Both paths then add the 0.4-deep outer wall and
 * the bottom.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
	public static class GeneratorTerrainEdge_Old
	{
		public static float width				= 8f;
		public static float cornerRadius		= 1;
		public static float cornerRezolution	= 3;
		/// <summary>
		/// Used for both paths: 0 is the top, 1 the margin, 2 the wall, and 3 both the bottom and
		/// the collider top.
		/// </summary>
		static int submeshCount = 4;
		

		public static MeshStats GenerateMesh( ref Mesh mesh, bool isCollider )
		{
			EditableMesh editMesh = new EditableMesh( submeshCount );
			
			Generate( ref editMesh, isCollider );

			editMesh.ExportTo( ref mesh );
			
			return editMesh.stats;
		}


		static void Generate( ref EditableMesh editMesh, bool isCollider )
		{
			// Both lists end up with 2*(cornerRezolution+1) points (8 with the defaults), and
			// index i in one matches index i in the other.
			List<Point2D> shapeOuter = new List<Point2D>();
			List<Point2D> shapeInner = new List<Point2D>();
			
			// Corner arc centres at z = 0, which transform to x = -3 and x = 3 with width 8 and
			// radius 1.
			Point2D cornerCenterLeft	= new Point2D( new Vector2( -1, 0 ), new Vector2( cornerRadius, 0 ), Vector2.up );
			Point2D cornerCenterRight	= new Point2D( new Vector2( 1, 0 ), new Vector2( -cornerRadius, 0 ), Vector2.up );

			float degree;
			Point2D point2D = null;
			Vector2 innerCornerStepRelative	= Vector2.zero;

			for( int i=0; i<=cornerRezolution; i++ )
			{
				degree = i * ( 90f / cornerRezolution );
				innerCornerStepRelative.x = ( 1f - Mathf.Cos( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative.y = ( 0f + Mathf.Sin( degree * Mathf.Deg2Rad ) );
				// The unit step is scaled by cornerRadius in the offset, so the left outer arc
				// runs from x = -4, z = 0 to x = -3, z = 1.
				point2D = new Point2D( new Vector2( -1, 0 ), new Vector2( innerCornerStepRelative.x * cornerRadius, innerCornerStepRelative.y * cornerRadius ), ( innerCornerStepRelative - Vector2.right * cornerRadius ).normalized );
				shapeOuter.Add( point2D );

				// Lies on a concentric arc of radius cornerRadius - 0.4, from x = -3.6, z = 0 to x
				// = -3, z = 0.6.
				point2D = new Point2D( new Vector2( -1, 0 ), new Vector2( innerCornerStepRelative.x * (cornerRadius-0.4f) + 0.4f, innerCornerStepRelative.y * (cornerRadius-0.4f) ), ( innerCornerStepRelative - Vector2.right * cornerRadius ).normalized );
				shapeInner.Add( point2D );
			}
			for( int i=0; i<=cornerRezolution; i++ )
			{
				// The right corner is walked from 90 down to 0 degrees with x negated, so the
				// outline continues from (3, 1) to (4, 0).
				degree = 90 - ( i * ( 90f / cornerRezolution ) );
				innerCornerStepRelative.x = -( 1f - Mathf.Cos( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative.y = ( 0f + Mathf.Sin( degree * Mathf.Deg2Rad ) );
				point2D = new Point2D( new Vector2( 1, 0 ), new Vector2( innerCornerStepRelative.x * cornerRadius, innerCornerStepRelative.y * cornerRadius ), ( innerCornerStepRelative - Vector2.left * cornerRadius ).normalized );
				shapeOuter.Add( point2D );

				point2D = new Point2D( new Vector2( 1, 0 ), new Vector2( innerCornerStepRelative.x * (cornerRadius-0.4f) - 0.4f, innerCornerStepRelative.y * (cornerRadius-0.4f) ), ( innerCornerStepRelative - Vector2.left * cornerRadius ).normalized );
				shapeInner.Add( point2D );
			}

			if( isCollider )
			{
				GeometryForTopCollider( ref editMesh, shapeOuter );
			}
			else
			{
				GeometryForTop( ref editMesh, shapeOuter, shapeInner, cornerCenterLeft, cornerCenterRight );
				GeometryForTopMargin( ref editMesh, shapeOuter, shapeInner );
			}
			GeometryForSide( ref editMesh, shapeOuter );
			GeometryForBottom( ref editMesh, shapeOuter );
		}
		
		
		/// <summary>
		/// Arc segments fan around their own corner centre. The segment at index cornerRezolution,
		/// which joins the two arcs, becomes a quad with both centres.
		/// </summary>
		static void GeometryForTop( ref EditableMesh editMesh, List<Point2D> shapeOuter, List<Point2D> shapeInner, Point2D cornerCenterLeft, Point2D cornerCenterRight )
		{
			int i1, i2, i3, i4;
			
			Vector3 pos;
			float uvScale = 0.25f;
			
			int iOrigen, iDestin;
			int cornerCenterLeftIndex,cornerCenterRightIndex;
			int[] iShapeInner = new int[shapeInner.Count];
			
			iOrigen = editMesh.AddVertex( TransformPoint2DPosition(shapeInner[0]), Vector3.up, ( Vector2.zero) );
			// The end vertex gets u equal to its distance from the start times 0.25 (7.2 * 0.25 =
			// 1.8 with the defaults). CalculateUV places every later vertex relative to these two,
			// so both are added first.
			iDestin = editMesh.AddVertex( TransformPoint2DPosition(shapeInner[shapeInner.Count-1]), Vector3.up, ( new Vector2( Vector3.Distance( TransformPoint2DPosition(shapeInner[0]), TransformPoint2DPosition(shapeInner[shapeInner.Count-1]) ) * uvScale, 0 ) ) );
			iShapeInner[0] = iOrigen;
			iShapeInner[shapeInner.Count-1] = iDestin;
			
			for( int i=1; i<shapeInner.Count-1; i++ )
			{
				pos = TransformPoint2DPosition(shapeInner[i]);
				iShapeInner[i] = editMesh.AddVertex( pos, Vector3.up, editMesh.CalculateUV( pos, iOrigen, iDestin, uvScale ) );
			}
			
			pos = TransformPoint2DPosition(cornerCenterLeft);
			cornerCenterLeftIndex = editMesh.AddVertex( pos, Vector3.up, editMesh.CalculateUV( pos, iOrigen, iDestin, uvScale ) );
			
			pos = TransformPoint2DPosition(cornerCenterRight);
			cornerCenterRightIndex = editMesh.AddVertex( pos, Vector3.up, editMesh.CalculateUV( pos, iOrigen, iDestin, uvScale ) );
			
			for( int i=0; i<shapeOuter.Count-1; i++ )
			{
				if( i<cornerRezolution )
				{
					i1 = iShapeInner[i];
					i2 = iShapeInner[i+1];
					i3 = cornerCenterLeftIndex;
					editMesh.AddTriangle( i1, i2, i3, 0 );
				}
				else if( i == cornerRezolution )
				{
					i1 = iShapeInner[i];
					i2 = iShapeInner[i+1];
					i3 = cornerCenterRightIndex;
					i4 = cornerCenterLeftIndex;
					editMesh.AddTriangle( i1, i2, i3, 0 );
					editMesh.AddTriangle( i1, i3, i4, 0 );
				}
				else
				{
					i1 = iShapeInner[i];
					i2 = iShapeInner[i+1];
					i3 = cornerCenterRightIndex;
					editMesh.AddTriangle( i1, i2, i3, 0 );
				}
			}
		}
		
		
		/// <summary>
		/// Adds one quad per consecutive index pair. u runs from 0 on the outer side to 1 on the
		/// inner side, and v grows by the midpoint distance divided by 0.4, keeping texels square
		/// along the band.
		/// </summary>
		static void GeometryForTopMargin( ref EditableMesh editMesh, List<Point2D> shapeOuter, List<Point2D> shapeInner )
		{
			int i1, i2, i3, i4;
			Vector2 uv;

			float uvScale = 1f;

			i1 = editMesh.AddVertex( TransformPoint2DPosition(shapeOuter[0]), Vector3.up, ( Vector2.zero ) );
			i4 = editMesh.AddVertex( TransformPoint2DPosition(shapeInner[0]), Vector3.up, ( Vector2.right ) );

			for( int i=1; i<shapeOuter.Count; i++ )
			{
				uv = Vector2.zero;
				uv.y = editMesh.GetUV( i1 ).y;
				if( i != cornerRezolution * 2 + 2 )
				{
					uv.y += Vector3.Distance( ( editMesh.GetVertex( i1 ) + editMesh.GetVertex( i4 ) ) / 2, ( TransformPoint2DPosition(shapeOuter[i]) + TransformPoint2DPosition(shapeInner[i]) ) / 2 ) / 0.4f * uvScale;
				}

				uv.x = 0f;
				i2 = editMesh.AddVertex( TransformPoint2DPosition(shapeOuter[i]), Vector3.up, uv );
				uv.x = 1f;
				i3 = editMesh.AddVertex( TransformPoint2DPosition(shapeInner[i]), Vector3.up, uv );

				if( i != cornerRezolution * 2 + 2 )
				{
					editMesh.AddTriangle( i1, i2, i3, 1 );
					editMesh.AddTriangle( i1, i3, i4, 1 );
				}

				// The pair just added becomes the start of the next quad, so consecutive quads
				// share vertices and v keeps accumulating.
				i1 = i2;
				i4 = i3;
			}
		}
		
		
		/// <summary>
		/// Covers the outer outline by pairing points inward from both ends. With 8 points the
		/// pairs are (0,7), (1,6), (2,5) and (3,4), and one quad is added between each pair and the
		/// next.
		/// </summary>
		static void GeometryForTopCollider( ref EditableMesh editMesh, List<Point2D> shapeOuter )
		{
			int i1, i2, i3, i4;
			Vector3 pos;
			float uvScale = 1f;

			int originIndex, destinIndex;
			int[] iShapeInner = new int[shapeOuter.Count];
			
			originIndex = editMesh.AddVertex( TransformPoint2DPosition( shapeOuter[0] ),
											Vector3.up,
											( Vector2.zero) );
			destinIndex = editMesh.AddVertex( TransformPoint2DPosition( shapeOuter[shapeOuter.Count-1] ),
											Vector3.up,
											( Vector2.right ) );
			iShapeInner[0] = originIndex;
			iShapeInner[shapeOuter.Count-1] = destinIndex;
			
			for( int i=1; i<shapeOuter.Count-1; i++ )
			{
				pos = TransformPoint2DPosition( shapeOuter[i] );
				iShapeInner[i] = editMesh.AddVertex( pos,
													Vector3.up,
													editMesh.CalculateUV( pos, originIndex, destinIndex, uvScale ) );
			}
			
			i1 = originIndex;
			i2 = destinIndex;
			
			for( int i=1; i<shapeOuter.Count/2; i++ )
			{
				i3 = iShapeInner[shapeOuter.Count-i-1];
				i4 = iShapeInner[i];
				
				editMesh.AddTriangle( i1, i3, i2, 3 );
				editMesh.AddTriangle( i1, i4, i3, 3 );
				
				i1 = i4;
				i2 = i3;
			}
		}
		
		
		/// <summary>
		/// Extrudes the outer outline 0.4 downward using the outline normals. u is 0 at the top and
		/// 1 at the bottom, and v grows by each top segment's length divided by 0.4.
		/// </summary>
		static void GeometryForSide( ref EditableMesh editMesh, List<Point2D> shapeOuter )
		{
			int i1, i2, i3, i4;
			Vector2 uv;

			float uvScale = 1f;

			i1 = editMesh.AddVertex( TransformPoint2DPosition(shapeOuter[0]),
									TransformPoint2DNormal(shapeOuter[0]),									
									( Vector2.zero ) );
			i4 = editMesh.AddVertex( TransformPoint2DPosition(shapeOuter[0]) + ( Vector3.down * 0.4f ),
									TransformPoint2DNormal(shapeOuter[0]),
									( Vector2.right ) );

			for( int i=1; i<shapeOuter.Count; i++ )
			{
				uv = Vector2.zero;
				uv.y = editMesh.GetUV( i1 ).y;
				if( i != cornerRezolution * 2 + 2 )
				{
					uv.y += Vector3.Distance( editMesh.GetVertex( i1 ), TransformPoint2DPosition(shapeOuter[i]) ) / 0.4f * uvScale;
				}

				uv.x = 0f;
				i2 = editMesh.AddVertex( TransformPoint2DPosition(shapeOuter[i]),
										TransformPoint2DNormal(shapeOuter[i]),
										uv );
				uv.x = 1f;
				i3 = editMesh.AddVertex( TransformPoint2DPosition(shapeOuter[i]) + ( Vector3.down * 0.4f ),
										TransformPoint2DNormal(shapeOuter[i]),
										uv );
		
				if( i != cornerRezolution * 2 + 2 )
				{
					editMesh.AddTriangle( i1, i3, i2, 2 );
					editMesh.AddTriangle( i1, i4, i3, 2 );
				}

				i1 = i2;
				i4 = i3;
			}
		}
		
		
		/// <summary>
		/// Uses the same pairing as GeometryForTopCollider, but 0.4 lower with reversed winding. u
		/// = (x - first x) / width and v = z / width, which reproduces the fixed end UVs (0,0) and
		/// (1,0).
		/// </summary>
		static void GeometryForBottom( ref EditableMesh editMesh, List<Point2D> shapeOuter )
		{
			int i1, i2, i3, i4;
			Vector3 pos;
			Vector2 uv;

			int originIndex, destinIndex;
			int[] iShapeInner = new int[shapeOuter.Count];
			
			originIndex = editMesh.AddVertex( ( TransformPoint2DPosition(shapeOuter[0]) + ( Vector3.down * 0.4f ) ),
											Vector3.down,
											( Vector2.zero) );
			destinIndex = editMesh.AddVertex( ( TransformPoint2DPosition(shapeOuter[shapeOuter.Count-1]) + ( Vector3.down * 0.4f ) ),
											Vector3.down,
											( Vector2.right ) );
			iShapeInner[0] = originIndex;
			iShapeInner[shapeOuter.Count-1] = destinIndex;
			
			for( int i=1; i<shapeOuter.Count-1; i++ )
			{
				pos = TransformPoint2DPosition(shapeOuter[i]) + ( Vector3.down * 0.4f );
				uv.x = ( pos.x - editMesh.GetVertex( originIndex ).x ) / width;
				uv.y = ( pos.z / width );
				iShapeInner[i] = editMesh.AddVertex( pos,
													Vector3.down,
													uv );
			}
			
			i1 = originIndex;
			i2 = destinIndex;
			
			for( int i=1; i<shapeOuter.Count/2; i++ )
			{
				i3 = iShapeInner[shapeOuter.Count-i-1];
				i4 = iShapeInner[i];
				
				editMesh.AddTriangle( i1, i2, i3, 3 );
				editMesh.AddTriangle( i1, i3, i4, 3 );
				
				i1 = i4;
				i2 = i3;
			}
		}
		
		
		/// <summary>
		/// For cornerCenterLeft this gives x = -1 * 4 + 1 = -3 with the defaults.
		/// </summary>
		static Vector3 TransformPoint2DPosition( Point2D point2D )
		{
			Vector3 pos = Vector3.zero;	// 3D position related to start point
			pos.x = point2D.relativePosition.x;
			pos.z = point2D.relativePosition.y;	// Relative position is z 2D direction
			pos.x *= (width/2f);				// Scale width/2
			pos.x += point2D.offsetPosition.x;
			pos.z += point2D.offsetPosition.y;
			
			return pos;
		}
		
		
		static Vector3 TransformPoint2DNormal( Point2D point2D )
		{
			Vector3 normal = Vector3.zero;
			normal.x = point2D.normal2D.x;
			normal.z = point2D.normal2D.y;
			
			return normal;
		}
	}
}
