/*
 * Builds cross-section profiles as Slice2D data: a textured terrain profile of six edges over four
 * submeshes, and a one-edge collider profile. Each edge lists Point2D entries, each a relative
 * position plus an offset with a normal, along with the edge's UV mapping, UV scale and submesh;
 * any geometry is produced by whatever consumes the slice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
    public static class ShapeFactory2D
    {

        public static Slice2D GetTerrainMesh()
        {

            float height = 0.4f;
            float tiling = 0.4f;


			// SetEdges keeps this list reference, so edges added afterwards become part of the
			// slice.
			Slice2D slice = new Slice2D();
			slice.subMeshCount = 4;
			List<Edge2D> edges = new List<Edge2D>();
			slice.SetEdges(edges);

			//Упорное право
			Edge2D edge;
			edges.Add(edge = new Edge2D());
			edge.uvMapping = UVMapping.LengthwiseCenter;
			edge.subMeshIndex = 0;
			// The UV scale is 1/height · 0.99, which is 2.475 with height 0.4; the opposite wall
			// negates U.
			edge.uvScale = new Vector2(1f / height, 1f / height) * 0.99f;
            edge.reverseMirroing = true;
            edge.AddPoint(new Point2D(-1, 0, 0, -height, -1, 0));
			edge.AddPoint(new Point2D(-1, 0, 0, 0, -1, 0));
            
            //Упорное лево
            edges.Add(edge = new Edge2D());
			edge.uvMapping = UVMapping.LengthwiseCenter;
			edge.subMeshIndex = 0;
			edge.uvScale = new Vector2(-1f / height, 1f / height) * 0.99f;
            edge.reverseMirroing = true;
            edge.AddPoint(new Point2D(1, 0, 0, 0, 1, 0));
			edge.AddPoint(new Point2D(1, 0, 0, -height, 1, 0));


            //Боковой угол лево
            edges.Add(edge = new Edge2D());
            edge.tag = "margin left";
            edge.uvMapping = UVMapping.LengthwiseCenter;
            edge.subMeshIndex = 1;
            edge.reverseMirroing = true;
            edge.uvScale = new Vector2(1f/ tiling, 1f / tiling) * 0.99f;
            // The margin strips run inward by tiling (0.4) from each side at top level; their
            // inner ends are the same points where the top edge starts and ends.
            edge.AddPoint(new Point2D(-1, 0, 0, 0, 0, 1));
            edge.AddPoint(new Point2D(-1, 0, tiling, 0, 0, 1));


            //Боковой угол право
            edges.Add(edge = new Edge2D());
            edge.tag = "margin right";
            edge.uvMapping = UVMapping.LengthwiseCenter;
            edge.subMeshIndex = 1;
            edge.reverseMirroing = true;
            edge.uvScale = new Vector2(-1f / tiling, 1f / tiling) * 0.99f;
            edge.AddPoint(new Point2D(1, 0, -tiling, 0, 0, 1));
            edge.AddPoint(new Point2D(1, 0, 0, 0, 0, 1));


            //Верх
            edges.Add(edge = new Edge2D());
            edge.tag = "top";
			edge.uvMapping = UVMapping.VirtualCentered;
			edge.subMeshIndex = 2;
			edge.uvScale = 0.25f * Vector2.one;
			// Index 1 is the Point2D.Zero point in the middle of this edge.
			edge.virtualCenterIndex = 1;
			edge.AddPoint(new Point2D(-1, 0, tiling, 0, 0, 1));
			edge.AddPoint(Point2D.Zero);
			edge.AddPoint(new Point2D(1, 0, -tiling, 0, 0, 1));

			
			//Низ
			edges.Add(edge = new Edge2D());
			edge.tag = "bottom";
			edge.uvMapping = UVMapping.FixedU;
			edge.subMeshIndex = 3;
			edge.uvScale = 1f * Vector2.one;
			// The bottom has seven points symmetric about the centre, dipping from −height to
			// −1.5·height in the middle. The fixed U values run from 0 on the first point
			// (constructor default) through 0.5 at the centre to 1 on the last.
			edge.AddPoint(new Point2D(1, 0, 0, -height, 0, -1));
			edge.AddPoint(0.34375f, 0, 0, -height, 0, -1, 0.328125f, 0);
			edge.AddPoint(0.2755f, 0f, 0, -height * 1.5f, 0f, -1f, 0.359375f, 0);
			edge.AddPoint(0f, 0f, 0, -height * 1.5f, 0f, -1f, 0.5f, 0);
			edge.AddPoint(-0.2755f, 0f, 0, -height * 1.5f, 0f, -1f, 0.640625f, 0);
			edge.AddPoint(-0.34375f, 0f, 0, -height, 0f, -1f, 0.671875f, 0);
			edge.AddPoint(-1, 0f, 0, -height, 0, -1, 1, 0);
			
		


            return slice;
        }

  

		public static Slice2D GetTerrainCollider()
		{

			float height = 0.4f;


			Slice2D slice = new Slice2D();
			slice.subMeshCount = 1;
			List<Edge2D> edges = new List<Edge2D>();
			slice.SetEdges(edges);


			Edge2D edge;
			edges.Add(edge = new Edge2D());
			edge.tag = "loop";
			edge.uvMapping = UVMapping.None;
			edge.subMeshIndex = 0;
			// Four corners of a height-deep rectangle spanning relative x −1 to +1, listed
			// top-left, top-right, bottom-right, bottom-left, each with a diagonal normal that is
			// not normalized.
			edge.AddPoint(new Point2D(-1, 0, 0, 0, -1, 1));
			edge.AddPoint(new Point2D(1, 0, 0, 0, 1, 1));
			edge.AddPoint(new Point2D(1, 0, 0, -height, 1, -1));
			edge.AddPoint(new Point2D(-1, 0, 0, -height, -1, -1));



			return slice;
		}




	}
}
