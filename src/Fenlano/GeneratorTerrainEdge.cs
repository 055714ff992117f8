/*
 * Builds the mesh of a straight terrain edge piece with rounded quarter-circle corners, either a
 * textured renderer mesh or a collider mesh, using the shared static settings. GenerateMesh picks
 * the path. The renderer path turns each of six 2D edges of the terrain shape into a strip of 3D
 * cross-sections, gives each strip UVs (matched to the same-index edge of connectSlice when one is
 * set), and records each strip's first section in slice0. The collider path builds one four-point
 * strip and caps its far end with a lid. Settings persist across calls until changed or reset by
 * ResetSettings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
	public static class GeneratorTerrainEdge
	{
		/// <summary>
		/// Full width along x: the piece's start section spans from -width/2 to +width/2, and every
		/// corner arc is placed from these outer sides.
		/// </summary>
		public static float width				= 8f;
		public static float cornerRadius		= 1;
		/// <summary>
		/// Arc steps per corner. Loops run from 0 to this value inclusive, so the default 3 gives
		/// sections at 0, 30, 60 and 90 degrees.
		/// </summary>
		public static float cornerRezolution	= 3;
		public static Slice3D connectSlice;										// The next slice to connect with (smooth the UVs)
		public static bool stripAdvanceForward	= true;							// The advancement going forward is added to the UVs (a.k.a z direction)
		public static bool inverseConnect		= false;	 					// The advancement going backward is added to the UVs
		public static float connectDisplacement	= 0f;							// UV offset from the connection edge

		/// <summary>
		/// Restores every setting to its initializer value; without this, values set for one piece
		/// carry over into the next call.
		/// </summary>
		public static void ResetSettings()
		{
			width				= 8f;
			cornerRadius		= 1;
			cornerRezolution	= 3;
			connectSlice		= null;
			stripAdvanceForward	= true;
			inverseConnect		= false;
			connectDisplacement	= 0f;
		}


		/// <summary>
		/// slice0 is replaced with a new slice on both paths, but only the renderer path adds edges
		/// to it. Collider meshes get one submesh and renderer meshes four.
		/// </summary>
		public static MeshStats GenerateMesh( bool isCollider, ref Mesh mesh, ref Slice3D slice0 )
		{
			slice0 = new Slice3D();
			EditableMesh editMesh = null;

			if( isCollider )
			{
				editMesh = new EditableMesh( 1 );
				GenerateCollider( ref editMesh );
			}
			else
			{
				editMesh = new EditableMesh( 4 );
				GenerateRenderer( ref editMesh, ref slice0 );
			}

			editMesh.ExportTo( ref mesh );
			
			return editMesh.stats;
		}


		/// <summary>
		/// Needs at least six edges in the terrain shape and handles them by index: 0 and 1 are the
		/// left and right outer walls, 2 and 3 the left and right top margins, 4 the top and 5 the
		/// bottom. Each edge builds a strip, computes its UVs against connectSlice's edge with the
		/// same index (null when unset), adds the strip's first section to slice0, and then adds
		/// the strip to the mesh.
		/// </summary>
		static void GenerateRenderer( ref EditableMesh editMesh, ref Slice3D slice0 )
		{
			Slice2D slice2D = ShapeFactory2D.GetTerrainMesh();
			List<Edge2D> edges2D = slice2D.GetEdges();

			// Join Slices
			Edge3D edge3DConnect;
			int edgeIndex = 0;
			Edge2D edge = edges2D[edgeIndex];
			List<Edge3D> newStrip = GenerateStripSide( edge, -1 );
			
			// Reading connectSlice and filling slice0 with the same indexes keeps both slices
			// aligned edge by edge, so UVs can continue from a slice produced by another piece.
			edge3DConnect = connectSlice==null ? null : connectSlice.GetEdge( edgeIndex );
			GeneratorCommon.CalculateStripUVs( ref newStrip, edge, edge3DConnect, stripAdvanceForward, inverseConnect, connectDisplacement );
			
			slice0.AddEdge( newStrip[0] );
			GeneratorCommon.AddStripToMesh( ref editMesh, newStrip, Triangulation.None );


			edgeIndex = 1;
			edge = edges2D[edgeIndex];
			newStrip = GenerateStripSide( edge, 1 );
			
			edge3DConnect = connectSlice==null ? null : connectSlice.GetEdge( edgeIndex );
			GeneratorCommon.CalculateStripUVs( ref newStrip, edge, edge3DConnect, stripAdvanceForward, inverseConnect, connectDisplacement );
			
			slice0.AddEdge( newStrip[0] );
			GeneratorCommon.AddStripToMesh( ref editMesh, newStrip, Triangulation.None );


			edgeIndex = 2;
			edge = edges2D[edgeIndex];
			newStrip = GenerateStripTopSide( edge, -1 );
			
			edge3DConnect = connectSlice==null ? null : connectSlice.GetEdge( edgeIndex );
			GeneratorCommon.CalculateStripUVs( ref newStrip, edge, edge3DConnect, stripAdvanceForward, inverseConnect, connectDisplacement );
			
			slice0.AddEdge( newStrip[0] );
			GeneratorCommon.AddStripToMesh( ref editMesh, newStrip, Triangulation.None );


			edgeIndex = 3;
			edge = edges2D[edgeIndex];
			newStrip = GenerateStripTopSide( edge, 1 );
			
			edge3DConnect = connectSlice==null ? null : connectSlice.GetEdge( edgeIndex );
			GeneratorCommon.CalculateStripUVs( ref newStrip, edge, edge3DConnect, stripAdvanceForward, inverseConnect, connectDisplacement );
			
			slice0.AddEdge( newStrip[0] );
			GeneratorCommon.AddStripToMesh( ref editMesh, newStrip, Triangulation.None );


			edgeIndex = 4;
			edge = edges2D[edgeIndex];
			newStrip = GenerateStripTop( edge );

			edge3DConnect = connectSlice==null ? null : connectSlice.GetEdge( edgeIndex );
			GeneratorCommon.CalculateStripUVs( ref newStrip, edge, edge3DConnect, stripAdvanceForward, inverseConnect, connectDisplacement );
			
			slice0.AddEdge( newStrip[0] );
			GeneratorCommon.AddStripToMesh( ref editMesh, newStrip, Triangulation.None );


			edgeIndex = 5;
			edge = edges2D[edgeIndex];
			newStrip = GenerateStripBottom( edge );

			edge3DConnect = connectSlice==null ? null : connectSlice.GetEdge( edgeIndex );
			GeneratorCommon.CalculateStripUVs( ref newStrip, edge, edge3DConnect, stripAdvanceForward, inverseConnect, connectDisplacement );
			
			slice0.AddEdge( newStrip[0] );
			GeneratorCommon.AddStripToMesh( ref editMesh, newStrip, Triangulation.None );
		}
		
		/// <summary>
		/// Only the first collider edge is used. Positions come from the settings alone, not from
		/// the 2D points.
		/// </summary>
		static void GenerateCollider( ref EditableMesh editMesh )
		{
			Slice2D slice2D = ShapeFactory2D.GetTerrainCollider();
			List<Edge2D> edges2D = slice2D.GetEdges();
			
			Edge2D edge = edges2D[0];
			
			List<Edge3D> newStrip = GenerateStripCollider( edge );
			GeneratorCommon.AddStripToMesh( ref editMesh, newStrip, Triangulation.None );
			
			CreateColliderLid( ref editMesh );
		}

		
		/// <summary>
		/// Builds a vertical wall 0.4 deep along one corner arc, then adds a closing section on the
		/// centre line x = 0; xSign -1 gives the left corner and +1 the right. With width 8 and
		/// radius 1, the left wall runs from x = -4, z = 0 to x = -3, z = 1.
		/// </summary>
		static List<Edge3D> GenerateStripSide( Edge2D edge2D, int xSign )
		{
			List<Edge3D> newStrip = new List<Edge3D>();

			float degree;
			Vector2 innerCornerStepRelative	= Vector2.zero;
			Vector2 outerCornerStepRelative	= Vector2.zero;
			// Arc length of one step: 2*pi*r times the step angle, divided by 360. With radius 1
			// and resolution 3 this is pi/6, about 0.52.
			float ss	= 2f*Mathf.PI*cornerRadius * (90f/cornerRezolution) /360f;
			for( int i=0; i<=cornerRezolution; i++ )
			{
				degree = i * ( 90f / cornerRezolution );
				innerCornerStepRelative.x = ( 1f - Mathf.Cos( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative.y = ( 0f + Mathf.Sin( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative *= cornerRadius;
				// Normalized vector from the arc centre to the arc point, which is the outward
				// normal: (-1, 0) at the start of the arc and (0, 1) at its end. Its x is flipped
				// by -xSign for the mirrored side.
				outerCornerStepRelative = ( innerCornerStepRelative - Vector2.right * cornerRadius ).normalized;
				
				Edge3D edge = new Edge3D( edge2D );
				edge.advancementForward = (i==0)?0:ss;
				// The last arc section's backward gap is the straight run to the centre section,
				// width/2 - cornerRadius (3 with the defaults); every other gap is one arc step.
				edge.advancementBackwards = (i==cornerRezolution)?(width/2f - cornerRadius):ss;
				edge.length = 0.4f;

				Point3D outPoint3D = new Point3D();
				outPoint3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, 0, innerCornerStepRelative.y );
				outPoint3D.normal = new Vector3( outerCornerStepRelative.x * -xSign, 0, outerCornerStepRelative.y );

				Point3D inPoint3D = new Point3D();
				inPoint3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, -0.4f, innerCornerStepRelative.y );
				inPoint3D.normal = new Vector3( outerCornerStepRelative.x * -xSign, 0, outerCornerStepRelative.y );

				// The two sides add their points in opposite order. lengthwisePosition 0 goes to
				// whichever point is added first: the lower point on the left side, the upper
				// point on the right.
				if( xSign<0 )
				{
					inPoint3D.lengthwisePosition = 0;
					outPoint3D.lengthwisePosition = 0.4f;
					edge.AddPoint( inPoint3D );
					edge.AddPoint( outPoint3D );
				}
				else
				{
					outPoint3D.lengthwisePosition = 0;
					inPoint3D.lengthwisePosition = 0.4f;
					edge.AddPoint( outPoint3D );
					edge.AddPoint( inPoint3D );
				}
				
				
				newStrip.Add( edge );
			}
			
			// This section's forward advancement equals the last arc section's backward gap, so
			// both ends agree on the straight run.
			Edge3D edge2 = new Edge3D( edge2D );
			edge2.advancementForward = (width/2f - cornerRadius);
			edge2.advancementBackwards = 0;
			edge2.length = 0.4f;
			
			Point3D outPoint3D2 = new Point3D();
			outPoint3D2.position = new Vector3( 0, 0, cornerRadius );
			outPoint3D2.normal = Vector3.forward;

			Point3D inPoint3D2 = new Point3D();
			inPoint3D2.position = new Vector3( 0, -0.4f, cornerRadius );
			inPoint3D2.normal = Vector3.forward;

			if( xSign<0 )
			{
				inPoint3D2.lengthwisePosition = 0;
				outPoint3D2.lengthwisePosition = 0.4f;
				edge2.AddPoint( inPoint3D2 );
				edge2.AddPoint( outPoint3D2 );
			}
			else
			{
				outPoint3D2.lengthwisePosition = 0;
				inPoint3D2.lengthwisePosition = 0.4f;
				edge2.AddPoint( outPoint3D2 );
				edge2.AddPoint( inPoint3D2 );
			}
			
			newStrip.Add( edge2 );
			
			return newStrip;
		}


		/// <summary>
		/// Uses the same corner walk as GenerateStripSide, but each section lies flat at y = 0 and
		/// faces up, pairing an arc point with a point 0.4 further inward. The result is a 0.4-wide
		/// margin along the top edge.
		/// </summary>
		static List<Edge3D> GenerateStripTopSide( Edge2D edge2D, int xSign )
		{
			List<Edge3D> newStrip = new List<Edge3D>();

			float degree;
			Vector2 innerCornerStepRelative	= Vector2.zero;
			Vector2 outerCornerStepRelative	= Vector2.zero;
			float ss	= 2f*Mathf.PI*cornerRadius * (90f/cornerRezolution) /360f;
			for( int i=0; i<=cornerRezolution; i++ )
			{
				degree = i * ( 90f / cornerRezolution );
				innerCornerStepRelative.x = ( 1f - Mathf.Cos( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative.y = ( 0f + Mathf.Sin( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative *= cornerRadius;
				outerCornerStepRelative = ( innerCornerStepRelative - Vector2.right * cornerRadius ).normalized;
				
				Edge3D edge = new Edge3D( edge2D );
				edge.advancementForward = (i==0)?0:ss;
				edge.advancementBackwards = (i==cornerRezolution)?(width/2f - cornerRadius):ss;
				edge.length = 0.4f;

				Point3D outPoint3D = new Point3D();
				outPoint3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, 0, innerCornerStepRelative.y );
				// Subtracting the outward normal times 0.4 moves the point toward the arc centre;
				// at the start of the left arc this is from x = -4 to x = -3.6.
				outPoint3D.position -= new Vector3( outerCornerStepRelative.x * -xSign, 0, outerCornerStepRelative.y ) * 0.4f;
				outPoint3D.normal = Vector3.up;

				Point3D inPoint3D = new Point3D();
				inPoint3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, 0, innerCornerStepRelative.y );
				inPoint3D.normal = Vector3.up;

				if( xSign<0 )
				{
					inPoint3D.lengthwisePosition = 0;
					outPoint3D.lengthwisePosition = 0.4f;
					edge.AddPoint( inPoint3D );
					edge.AddPoint( outPoint3D );
				}
				else
				{
					outPoint3D.lengthwisePosition = 0;
					inPoint3D.lengthwisePosition = 0.4f;
					edge.AddPoint( outPoint3D );
					edge.AddPoint( inPoint3D );
				}
				
				
				newStrip.Add( edge );
			}
			
			Edge3D edge2 = new Edge3D( edge2D );
			edge2.advancementForward = (width/2f - cornerRadius);
			edge2.advancementBackwards = 0;
			edge2.length = 0.4f;
			
			Point3D outPoint3D2 = new Point3D();
			// This is the point 0.4 behind the edge, matching the inward point of the last arc
			// section.
			outPoint3D2.position = new Vector3( 0, 0, cornerRadius-0.4f );
			outPoint3D2.normal = Vector3.up;

			Point3D inPoint3D2 = new Point3D();
			inPoint3D2.position = new Vector3( 0, 0, cornerRadius );
			inPoint3D2.normal = Vector3.up;

			if( xSign<0 )
			{
				inPoint3D2.lengthwisePosition = 0;
				outPoint3D2.lengthwisePosition = 0.4f;
				edge2.AddPoint( inPoint3D2 );
				edge2.AddPoint( outPoint3D2 );
			}
			else
			{
				outPoint3D2.lengthwisePosition = 0;
				inPoint3D2.lengthwisePosition = 0.4f;
				edge2.AddPoint( outPoint3D2 );
				edge2.AddPoint( inPoint3D2 );
			}
			
			newStrip.Add( edge2 );
			
			return newStrip;
		}

		/// <summary>
		/// Builds the flat top between the two margins, with each section spanning from the inset
		/// point on the left arc to its mirror on the right. Both points share one z, so each gap
		/// is a z difference.
		/// </summary>
		static List<Edge3D> GenerateStripTop( Edge2D edge2D )
		{
			List<Edge3D> newStrip = new List<Edge3D>();

			float degree, xSign;
			Vector2 innerCornerStepRelative	= Vector2.zero;
			Vector2 outerCornerStepRelative	= Vector2.zero;
			Edge3D edge;

			float retrocedeLength = 0;
			Edge3D lastEdge = null;
			for( int i=0; i<=cornerRezolution; i++ )
			{
				degree = i * ( 90f / cornerRezolution );
				innerCornerStepRelative.x = ( 1f - Mathf.Cos( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative.y = ( 0f + Mathf.Sin( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative *= cornerRadius;
				outerCornerStepRelative = ( innerCornerStepRelative - Vector2.right * cornerRadius ).normalized;
				
				edge = new Edge3D( edge2D );
				
				xSign = -1;
				Point3D outPoint3D = new Point3D();
				outPoint3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, 0, innerCornerStepRelative.y );
				outPoint3D.position -= new Vector3( outerCornerStepRelative.x * -xSign, 0, outerCornerStepRelative.y ) * 0.4f;
				outPoint3D.normal = Vector3.up;

				xSign = 1;
				Point3D inPoint3D = new Point3D();
				inPoint3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, 0, innerCornerStepRelative.y );
				inPoint3D.position -= new Vector3( outerCornerStepRelative.x * -xSign, 0, outerCornerStepRelative.y ) * 0.4f;
				inPoint3D.normal = Vector3.up;

				outPoint3D.centerwisePosition = outPoint3D.position.x;
				inPoint3D.centerwisePosition = inPoint3D.position.x;
				edge.AddPoint( outPoint3D );
				edge.AddPoint( inPoint3D );
				
				
				// Gaps use real z distances because the inset sections are unevenly spaced. With
				// width 8, radius 1 and resolution 3, z is 0, 0.3, about 0.52 and 0.6, giving gaps
				// of 0.3, 0.22 and 0.08.
				edge.advancementForward = (i==0)?0:(outPoint3D.position.z - retrocedeLength);
				if( i>0 ) {
					// Each section except the last receives its backward gap one pass later, once
					// the next section's z is known.
					lastEdge.advancementBackwards = outPoint3D.position.z - retrocedeLength;
				}
				if( i==cornerRezolution ) {
					edge.advancementBackwards = 0;
				}
				retrocedeLength = outPoint3D.position.z;
				lastEdge = edge;
			
				newStrip.Add( edge );
			}
			
			return newStrip;
		}

		/// <summary>
		/// Builds the underside at y = -0.4, facing down, from the 2D edge's own points. Each
		/// relativePosition.x is scaled by the half-width left at that step, so the section narrows
		/// from width to width - 2*cornerRadius (8 to 6 with the defaults).
		/// </summary>
		static List<Edge3D> GenerateStripBottom( Edge2D edge2D )
		{
			List<Edge3D> newStrip = new List<Edge3D>();

			float degree;
			Vector2 innerCornerStepRelative	= Vector2.zero;
			Vector2 outerCornerStepRelative	= Vector2.zero;
			Edge3D edge;

			Point3D point3D = null;
			float retrocedeLength = 0;
			Edge3D lastEdge = null;
			for( int i=0; i<=cornerRezolution; i++ )
			{
				degree = i * ( 90f / cornerRezolution );
				innerCornerStepRelative.x = ( 1f - Mathf.Cos( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative.y = ( 0f + Mathf.Sin( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative *= cornerRadius;
				outerCornerStepRelative = ( innerCornerStepRelative - Vector2.right * cornerRadius ).normalized;
				
				edge = new Edge3D( edge2D );
				
				for( int j=0; j<edge2D.GetPointsCount(); j++ )
				{
					Point2D point2D = edge2D.GetPoint( j );
					point3D = new Point3D();
					point3D.position = new Vector3(	point2D.relativePosition.x * (width/2f - innerCornerStepRelative.x),
													- 0.4f,
													innerCornerStepRelative.y );
					point3D.normal = Vector3.down;
					point3D.fixedUV = point2D.fixedUV;
					edge.AddPoint( point3D );
				}
				
				edge.length = width - 2*innerCornerStepRelative.x;

				// Needs at least one point in the edge, because point3D (the last point added)
				// supplies z. Here the gaps follow the arc: z is 0, 0.5, about 0.87 and 1 with the
				// defaults.
				edge.advancementForward = (i==0)?0:(point3D.position.z - retrocedeLength);
				if( i>0 ) {
					lastEdge.advancementBackwards = point3D.position.z - retrocedeLength;
				}
				if( i==cornerRezolution ) {
					edge.advancementBackwards = 0;
				}
				retrocedeLength = point3D.position.z;
				lastEdge = edge;
			
				newStrip.Add( edge );
			}
			
			return newStrip;
		}
		
		/// <summary>
		/// Each section holds four points in order: bottom-left, top-left, top-right, bottom-right.
		/// No advancement or length is set because the collider path computes no UVs.
		/// </summary>
		static List<Edge3D> GenerateStripCollider( Edge2D edge2D )
		{
			List<Edge3D> newStrip = new List<Edge3D>();

			float degree, xSign;
			Vector2 innerCornerStepRelative	= Vector2.zero;
			Vector2 outerCornerStepRelative	= Vector2.zero;
			Edge3D edge;

			Point3D point3D = null;
			for( int i=0; i<=cornerRezolution; i++ )
			{
				degree = i * ( 90f / cornerRezolution );
				innerCornerStepRelative.x = ( 1f - Mathf.Cos( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative.y = ( 0f + Mathf.Sin( degree * Mathf.Deg2Rad ) );
				innerCornerStepRelative *= cornerRadius;
				outerCornerStepRelative = ( innerCornerStepRelative - Vector2.right * cornerRadius ).normalized;
				
				edge = new Edge3D( edge2D );

				point3D = new Point3D();
				xSign = -1;
				point3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, -0.4f, innerCornerStepRelative.y );
				point3D.normal = Vector3.down;
				edge.AddPoint( point3D );

				point3D = new Point3D();
				xSign = -1;
				point3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, 0, innerCornerStepRelative.y );
				point3D.normal = Vector3.up;
				edge.AddPoint( point3D );

				point3D = new Point3D();
				xSign = 1;
				point3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, 0, innerCornerStepRelative.y );
				point3D.normal = Vector3.up;
				edge.AddPoint( point3D );

				point3D = new Point3D();
				xSign = 1;
				point3D.position = new Vector3( xSign * width/2f - innerCornerStepRelative.x * xSign, -0.4f, innerCornerStepRelative.y );
				point3D.normal = Vector3.down;
				edge.AddPoint( point3D );
			
				newStrip.Add( edge );
			}
			
			return newStrip;
		}

		/// <summary>
		/// Adds one forward-facing quad at z = cornerRadius from x = -width/2 + cornerRadius to
		/// width/2 - cornerRadius and from y 0 to -0.4, which is the outline of the 90-degree
		/// collider section. All four vertices share the centre UV, and the quad is split along the
		/// top-left to bottom-right diagonal.
		/// </summary>
		static void CreateColliderLid( ref EditableMesh editMesh )
		{
			int i1, i2, i3, i4;
			Vector3 pos;
			Vector3 normal	= Vector3.forward;
			Vector2 uv		= Vector2.one * 0.5f;

			pos = new Vector3( -width/2 + cornerRadius, 0, cornerRadius );
			i1 = editMesh.AddVertex( pos, normal, uv );
			
			pos = new Vector3( -width/2 + cornerRadius, -0.4f, cornerRadius );
			i4 = editMesh.AddVertex( pos, normal, uv );
			
			pos = new Vector3( width/2 - cornerRadius, 0, cornerRadius );
			i2 = editMesh.AddVertex( pos, normal, uv );
		
			pos = new Vector3( width/2 - cornerRadius, -0.4f, cornerRadius );
			i3 = editMesh.AddVertex( pos, normal, uv );
			
			editMesh.AddTriangle( i1, i3, i2, 0 );
			editMesh.AddTriangle( i1, i4, i3, 0 );
		}
	}
}
