/*
 * Builds a terrain mesh by extruding a 2D cross-section shape along the nodes sampled from a
 * backbone. GenerateMesh samples the nodes and hands them to Extrude. Extrude turns each edge of
 * the shape into a strip, which is a list of 3D edges with one per node. It then lets
 * GeneratorCommon compute the strip's UVs and triangulate it into an EditableMesh, and that mesh
 * is finally exported into the Unity mesh. Before each edge is placed at a node, ApplyFade narrows
 * it or raises it near either end of the backbone, and the lid methods close the ends when bottom
 * fading is on. All settings are static fields that keep their values between calls until
 * ResetSettings runs or they are assigned again.
 */
using UnityEngine;
using System.Collections.Generic;
using CaltaLia;

namespace Fenlano
{
	public static class GeneratorTerrain
	{
		/// <summary>
		/// Passed to GeneratorCommon.AddStripToMesh for each strip; lengthRezolution below is
		/// passed to backbone.GetNodes to decide how the backbone is sampled.
		/// </summary>
		public static float widthRezolution = 1f;
		public static float lengthRezolution = 1f;
		public static Triangulation triangulation;
		/// <summary>
		/// Read by TransformPoint2D to place a shape's -1..1 horizontal range relative to the
		/// node's width.
		/// </summary>
		public static HorizontalAlign backboneAlign;
		public static bool stripAdvanceForward = true;

		/// <summary>
		/// Rear flags act near the first node (small distanceTo0) and front flags near the last
		/// node (small distanceTo1); the two bottom flags also turn on the lid at their end.
		/// </summary>
		public static bool fadeFrontMarginLeft;
		public static bool fadeFrontMarginRight;
		public static bool fadeFrontBottom;
		public static bool fadeRearMarginLeft;
		public static bool fadeRearMarginRight;
		public static bool fadeRearBottom;
		// UVs
		public static Slice3D connectSlice;
		/// <summary>
		/// Passed into the strip UV calculation, and also flips the v direction used by both lids.
		/// </summary>
		public static bool inverseConnect;
		public static float connectDisplacement;

		/// <summary>
		/// Restores every static setting to its default, including clearing connectSlice so no edge
		/// is matched for UVs.
		/// </summary>
		public static void ResetSettings()
		{
			widthRezolution = 1f;
			lengthRezolution = 1f;
			triangulation = Triangulation.None;
			backboneAlign = HorizontalAlign.Center;
			fadeFrontMarginLeft = false;
			fadeFrontMarginRight = false;
			fadeFrontBottom = false;
			fadeRearMarginLeft = false;
			fadeRearMarginRight = false;
			fadeRearBottom = false;
			connectSlice = null;
			stripAdvanceForward = true;
			inverseConnect = false;
			connectDisplacement = 0f;
		}

		public static MeshStats GenerateMesh(Backbone backbone, Slice2D shape, ref Mesh mesh, ref Slice3D slice0, ref Slice3D slice1)
		{
			// Each value is 1 when any of its three fade flags is set and -1 otherwise; the
			// rear-derived value is passed second and the front-derived one third.
			float marginRadius = fadeFrontMarginLeft || fadeFrontMarginRight || fadeFrontBottom ? 1f : -1f;
			float front2Radius = fadeRearMarginLeft || fadeRearMarginRight || fadeRearBottom ? 1f : -1f;
			BackboneNode[] backboneNodes = backbone.GetNodes(lengthRezolution, front2Radius, marginRadius);
			// One submesh per submesh of the shape, so the shape's edges can target their own
			// submeshes.
			EditableMesh editableMesh = new EditableMesh(shape.subMeshCount);

			// Extrude replaces slice0 and slice1 with new Slice3D objects, so whatever the caller
			// passed in is discarded.
			Extrude(shape, backboneNodes, ref editableMesh, ref slice0, ref slice1);

			editableMesh.ExportTo(ref mesh);
			return editableMesh.stats;
		}

		/// <summary>
		/// Needs at least one backbone node, because strip[0] and strip[count - 1] are indexed for
		/// every edge; slice0 collects each strip's edge at the first node and slice1 its edge at
		/// the last node, in shape edge order.
		/// </summary>
		static void Extrude(Slice2D shape, BackboneNode[] backboneNodes, ref EditableMesh editMesh, ref Slice3D slice0, ref Slice3D slice1)
		{
			slice0 = new Slice3D();
			slice1 = new Slice3D();
			int count = backboneNodes.Length;

			List<Edge2D> edge2Ds = shape.GetEdges();

			for (int i = 0; i < edge2Ds.Count; i++)
			{
				Edge2D edge2D = edge2Ds[i];

				List<Edge3D> strip = GenerateStrip(edge2D, backboneNodes);

				// Edges of connectSlice are matched to shape edges by index, so edge i of the
				// shape takes its UV reference from edge i of that slice.
				Edge3D edge3DSlice = connectSlice == null ? null : connectSlice.GetEdge(i);
				GeneratorCommon.CalculateStripUVs(ref strip, edge2D, edge3DSlice, stripAdvanceForward, inverseConnect, connectDisplacement);
				slice0.AddEdge(strip[0]);
				slice1.AddEdge(strip[count - 1]);

				GeneratorCommon.AddStripToMesh(ref editMesh, strip, triangulation, widthRezolution);
			}

			//! Caps

			if (fadeRearBottom)
			{
				// The rear lid sits at the first node and reads its texture start from slice0; the
				// front lid mirrors this at the last node with slice1.
				CreateLidRear(backboneNodes[0], slice0, ref editMesh);
			}

			if (fadeFrontBottom)
			{
				CreateLidFront(backboneNodes[backboneNodes.Length - 1], slice1, ref editMesh);
			}
		}

		/// <summary>
		/// Closes the rear end with two quads, one on each side, each running from a side edge (x =
		/// -1 or 1) to the centre line (x = 0) and from the top down by 0.4 in the offset vector.
		/// Normals point backward along the node. The u coordinate is 1 at the top and 0 at the
		/// bottom. The v coordinate starts at the first UV of the slice's first edge and moves
		/// across the quad by the horizontal distance divided by the quad's height. For example, a
		/// centre point 2 units away from a side edge that is 0.4 tall shifts v by 5.
		/// </summary>
		static void CreateLidRear(BackboneNode backboneNode, Slice3D slice, ref EditableMesh editMesh)
		{
			int v0;
			int v1;
			int v2;
			int v3;

			Point2D point2D;
			Vector3 position;
			Vector3 normal;
			Vector2 uv;

			float refPerimeter;
			float expPerimeter;

			Edge3D edge3DLeft = slice.GetEdge(0);
			float yTexture = edge3DLeft.GetPoint(0).uv.y;
			int directionTexture = edge3DLeft.textureDirection;
			// directionTexture is ±1 and sets whether v grows or shrinks toward the centre;
			// inverseConnect reverses it.
			directionTexture *= inverseConnect ? -1 : 1;

			// Left face
			point2D = new Point2D(new Vector2(-1f, 0f), Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			uv = new Vector2(1f, yTexture);
			v0 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(new Vector2(-1f, 0f), new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			uv = new Vector2(0f, yTexture);
			v3 = editMesh.AddVertex(position, normal, uv);

			// The side height is measured once per face and used as the unit for both of that
			// face's v offsets.
			refPerimeter = Vector3.Distance(editMesh.GetVertex(v0), editMesh.GetVertex(v3));

			point2D = new Point2D(Vector2.zero, Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v0));
			uv = new Vector2(1f, yTexture - directionTexture * expPerimeter / refPerimeter);
			v1 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(Vector2.zero, new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v3));
			uv = new Vector2(0f, yTexture - directionTexture * expPerimeter / refPerimeter);
			v2 = editMesh.AddVertex(position, normal, uv);

			// The left face uses the order (v0, v1, v2), (v0, v2, v3) and the right face reverses
			// it, because the right quad is a mirror image and must face the same way.
			editMesh.AddTriangle(v0, v1, v2);
			editMesh.AddTriangle(v0, v2, v3);

			// Right face
			point2D = new Point2D(new Vector2(1f, 0f), Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			uv = new Vector2(1f, yTexture);
			v0 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(new Vector2(1f, 0f), new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			uv = new Vector2(0f, yTexture);
			v3 = editMesh.AddVertex(position, normal, uv);

			refPerimeter = Vector3.Distance(editMesh.GetVertex(v0), editMesh.GetVertex(v3));

			point2D = new Point2D(Vector2.zero, Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v0));
			uv = new Vector2(1f, yTexture - directionTexture * expPerimeter / refPerimeter);
			v1 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(Vector2.zero, new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.back);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v3));
			uv = new Vector2(0f, yTexture - directionTexture * expPerimeter / refPerimeter);
			v2 = editMesh.AddVertex(position, normal, uv);

			editMesh.AddTriangle(v0, v2, v1);
			editMesh.AddTriangle(v0, v3, v2);
		}

		/// <summary>
		/// Mirrors CreateLidRear: normals point forward, v offsets are added instead of subtracted,
		/// and each face's winding is the reverse of its rear counterpart.
		/// </summary>
		static void CreateLidFront(BackboneNode backboneNode, Slice3D slice, ref EditableMesh editMesh)
		{
			int v0;
			int v1;
			int v2;
			int v3;

			Point2D point2D;
			Vector3 position;
			Vector3 normal;
			Vector2 uv;

			float refPerimeter;
			float expPerimeter;

			Edge3D edge3DLeft = slice.GetEdge(0);
			float yTexture = edge3DLeft.GetPoint(0).uv.y;
			int directionTexture = edge3DLeft.textureDirection;
			directionTexture *= inverseConnect ? -1 : 1;

			// Left face
			point2D = new Point2D(new Vector2(-1f, 0f), Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			uv = new Vector2(1f, yTexture);
			v0 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(new Vector2(-1f, 0f), new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			uv = new Vector2(0f, yTexture);
			v3 = editMesh.AddVertex(position, normal, uv);

			refPerimeter = Vector3.Distance(editMesh.GetVertex(v0), editMesh.GetVertex(v3));

			point2D = new Point2D(Vector2.zero, Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v0));
			uv = new Vector2(1f, yTexture + directionTexture * expPerimeter / refPerimeter);
			v1 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(Vector2.zero, new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v3));
			uv = new Vector2(0f, yTexture + directionTexture * expPerimeter / refPerimeter);
			v2 = editMesh.AddVertex(position, normal, uv);

			editMesh.AddTriangle(v0, v2, v1);
			editMesh.AddTriangle(v0, v3, v2);

			// Right face
			point2D = new Point2D(new Vector2(1f, 0f), Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			uv = new Vector2(1f, yTexture);
			v0 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(new Vector2(1f, 0f), new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			uv = new Vector2(0f, yTexture);
			v3 = editMesh.AddVertex(position, normal, uv);

			refPerimeter = Vector3.Distance(editMesh.GetVertex(v0), editMesh.GetVertex(v3));

			point2D = new Point2D(Vector2.zero, Vector2.zero, Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v0));
			uv = new Vector2(1f, yTexture + directionTexture * expPerimeter / refPerimeter);
			v1 = editMesh.AddVertex(position, normal, uv);

			point2D = new Point2D(Vector2.zero, new Vector2(0f, -0.4f), Vector2.up);
			position = TransformPoint2D(point2D, backboneNode);
			normal = backboneNode.TransformDirection(Vector3.forward);
			expPerimeter = Vector3.Distance(position, editMesh.GetVertex(v3));
			uv = new Vector2(0f, yTexture + directionTexture * expPerimeter / refPerimeter);
			v2 = editMesh.AddVertex(position, normal, uv);

			editMesh.AddTriangle(v0, v1, v2);
			editMesh.AddTriangle(v0, v2, v3);
		}

		/// <summary>
		/// Produces one 3D edge per node, in node order. advancementForward is the gap back to the
		/// previous node, measured by distanceTo0, and advancementBackwards is the gap on to the
		/// next node, measured by distanceTo1; the end edges get 0. For example, with distanceTo0
		/// values 0, 1.5 and 3, the forward values are 0, 1.5 and 1.5.
		/// </summary>
		static List<Edge3D> GenerateStrip(Edge2D edge2D, BackboneNode[] backboneNodes)
		{
			List<Edge3D> strip = new List<Edge3D>();
			int count = backboneNodes.Length;
			for (int j = 0; j < count; j++)
			{
				Edge2D edge2DFaded = ApplyFade(edge2D, backboneNodes[j]);
				Edge3D edge3D = GenerateEdge3D(edge2DFaded, backboneNodes[j]);
				edge3D.advancementForward = j == 0 ? 0f : backboneNodes[j].distanceTo0 - backboneNodes[j - 1].distanceTo0;
				edge3D.advancementBackwards = j == count - 1 ? 0f : backboneNodes[j].distanceTo1 - backboneNodes[j + 1].distanceTo1;
				strip.Add(edge3D);
			}
			return strip;
		}

		static Edge2D ApplyFade(Edge2D edge2D, BackboneNode backboneNode)
		{
			// The same shape edge is faded again at every node, so the changes go to edge2D.Copy()
			// and not to edge2D itself.
			Edge2D edge2DFaded = edge2D.Copy();
			Point2D point2D;

			// At nodes narrower than 0.8, the x offsets of the named points are clamped to
			// ±width/2. For example, at width 0.6 an offset of 0.5 becomes 0.3.
			if (backboneNode.width < 0.8f)
			{
				if (edge2D.tag == "top")
				{
					point2D = edge2DFaded.GetPoint(0);
					point2D.offsetPosition.x = Mathf.Clamp(point2D.offsetPosition.x, -backboneNode.width / 2f, backboneNode.width / 2f);
					point2D = edge2DFaded.GetPoint(2);
					point2D.offsetPosition.x = Mathf.Clamp(point2D.offsetPosition.x, -backboneNode.width / 2f, backboneNode.width / 2f);
				}
				if (edge2D.tag == "margin right")
				{
					point2D = edge2DFaded.GetPoint(0);
					point2D.offsetPosition.x = Mathf.Clamp(point2D.offsetPosition.x, -backboneNode.width / 2f, backboneNode.width / 2f);
				}
				if (edge2D.tag == "margin left")
				{
					point2D = edge2DFaded.GetPoint(1);
					point2D.offsetPosition.x = Mathf.Clamp(point2D.offsetPosition.x, -backboneNode.width / 2f, backboneNode.width / 2f);
				}
			}

			// Fades normally act over 1 unit at each end. On a backbone shorter than 2 units the
			// fade length drops to half the total, so the front and rear zones meet but don't
			// overlap. For example, a total of 1.2 gives 0.6, and a node at distanceTo0 0.3 then
			// scales the offsets by 0.5.
			float attenuation = 1f;
			float totalLength = backboneNode.distanceTo0 + backboneNode.distanceTo1;
			if (totalLength < attenuation * 2f)
			{
				attenuation = totalLength / 2f;
			}
			// The left-side fades scale "top" point 0 and "margin left" point 1, and the
			// right-side fades scale "top" point 2 and "margin right" point 0. Each x offset
			// shrinks linearly to 0 at the end node.
			if (fadeRearMarginLeft && backboneNode.distanceTo0 < attenuation)
			{
				if (edge2D.tag == "top")
				{
					point2D = edge2DFaded.GetPoint(0);
					point2D.offsetPosition.x *= backboneNode.distanceTo0 / attenuation;
				}
				if (edge2D.tag == "margin left")
				{
					point2D = edge2DFaded.GetPoint(1);
					point2D.offsetPosition.x *= backboneNode.distanceTo0 / attenuation;
				}
			}
			if (fadeFrontMarginLeft && backboneNode.distanceTo1 < attenuation)
			{
				if (edge2D.tag == "top")
				{
					point2D = edge2DFaded.GetPoint(0);
					point2D.offsetPosition.x *= backboneNode.distanceTo1 / attenuation;
				}
				if (edge2D.tag == "margin left")
				{
					point2D = edge2DFaded.GetPoint(1);
					point2D.offsetPosition.x *= backboneNode.distanceTo1 / attenuation;
				}
			}
			if (fadeRearMarginRight && backboneNode.distanceTo0 < attenuation)
			{
				if (edge2D.tag == "top")
				{
					point2D = edge2DFaded.GetPoint(2);
					point2D.offsetPosition.x *= backboneNode.distanceTo0 / attenuation;
				}
				if (edge2D.tag == "margin right")
				{
					point2D = edge2DFaded.GetPoint(0);
					point2D.offsetPosition.x *= backboneNode.distanceTo0 / attenuation;
				}
			}
			if (fadeFrontMarginRight && backboneNode.distanceTo1 < attenuation)
			{
				if (edge2D.tag == "top")
				{
					point2D = edge2DFaded.GetPoint(2);
					point2D.offsetPosition.x *= backboneNode.distanceTo1 / attenuation;
				}
				if (edge2D.tag == "margin right")
				{
					point2D = edge2DFaded.GetPoint(0);
					point2D.offsetPosition.x *= backboneNode.distanceTo1 / attenuation;
				}
			}
			// Points 2 to 4 of the "bottom" edge are raised by (1 - d/attenuation) × 0.2. That
			// gives 0.2 at the end node, half of the 0.4 lid depth, and 0.1 halfway through a
			// 1-unit fade.
			if (fadeRearBottom && backboneNode.distanceTo0 < attenuation && edge2D.tag == "bottom")
			{
				point2D = edge2DFaded.GetPoint(2);
				point2D.offsetPosition.y += (1f - backboneNode.distanceTo0 / attenuation) * 0.4f * 0.5f;
				point2D = edge2DFaded.GetPoint(3);
				point2D.offsetPosition.y += (1f - backboneNode.distanceTo0 / attenuation) * 0.4f * 0.5f;
				point2D = edge2DFaded.GetPoint(4);
				point2D.offsetPosition.y += (1f - backboneNode.distanceTo0 / attenuation) * 0.4f * 0.5f;
			}
			if (fadeFrontBottom && backboneNode.distanceTo1 < attenuation && edge2D.tag == "bottom")
			{
				point2D = edge2DFaded.GetPoint(2);
				point2D.offsetPosition.y += (1f - backboneNode.distanceTo1 / attenuation) * 0.4f * 0.5f;
				point2D = edge2DFaded.GetPoint(3);
				point2D.offsetPosition.y += (1f - backboneNode.distanceTo1 / attenuation) * 0.4f * 0.5f;
				point2D = edge2DFaded.GetPoint(4);
				point2D.offsetPosition.y += (1f - backboneNode.distanceTo1 / attenuation) * 0.4f * 0.5f;
			}
			return edge2DFaded;
		}

		/// <summary>
		/// Places each point at the node, then records the running distance along the edge as
		/// lengthwisePosition. If the edge has a virtual centre, each point also gets its distance
		/// from that centre. For example, lengths 0, 1 and 3 with the centre at index 1 give -1, 0
		/// and 2. The centre point is then removed, so it shapes the distances but produces no
		/// vertex.
		/// </summary>
		static Edge3D GenerateEdge3D(Edge2D edge2D, BackboneNode backboneNode)
		{
			Edge3D edge3D = new Edge3D(edge2D);
			int pointsCount = edge2D.GetPointsCount();
			Point2D point2D;
			Point3D point3D;

			for (int i = 0; i < pointsCount; i++)
			{
				point2D = edge2D.GetPoint(i);
				point3D = new Point3D();

				point3D.position = TransformPoint2D(point2D, backboneNode);
				point3D.normal = backboneNode.TransformDirection(point2D.normal2D);
				point3D.fixedUV = point2D.fixedUV;
				edge3D.AddPoint(point3D);
			}

			float distance = 0f;
			for (int i = 0; i < pointsCount; i++)
			{
				distance += (i == 0) ? 0f : Vector3.Distance(edge3D.GetPoint(i).position, edge3D.GetPoint(i - 1).position);
				edge3D.GetPoint(i).lengthwisePosition = distance;
			}
			// The total length is measured before the virtual centre is removed, so it includes
			// the segments through that centre.
			edge3D.length = distance;

			if (edge2D.virtualCenterIndex > -1)
			{
				Point3D center = edge3D.GetPoint(edge2D.virtualCenterIndex);
				for (int i = 0; i < pointsCount; i++)
				{
					point3D = edge3D.GetPoint(i);
					point3D.centerwisePosition = point3D.lengthwisePosition - center.lengthwisePosition;
				}
				edge3D.RemovePoint(edge2D.virtualCenterIndex);
			}

			return edge3D;
		}

		/// <summary>
		/// The shape's x in -1..1 is scaled by half the node width according to backboneAlign:
		/// Center gives -w/2..w/2, Left gives 0..w and Right gives -w..0. For example, with w = 4
		/// and x = 0.5, the results are 1, 3 and -1. offsetPosition is then added unscaled, and the
		/// node turns the result into a world position.
		/// </summary>
		static Vector3 TransformPoint2D(Point2D point2D, BackboneNode backboneNode)
		{
			Vector3 position = point2D.relativePosition;
			switch (backboneAlign)
			{
			case HorizontalAlign.Center:
				position.x *= backboneNode.width / 2f;
				break;
			case HorizontalAlign.Left:
				position.x = (position.x + 1f) * backboneNode.width / 2f;
				break;
			case HorizontalAlign.Right:
				position.x = (position.x - 1f) * backboneNode.width / 2f;
				break;
			}
			position += (Vector3)point2D.offsetPosition;

			return backboneNode.TransformPoint(position);
		}

		/// <summary>
		/// For fewer than 2 segments only the two endpoints are returned. Otherwise it returns
		/// segments + 1 evenly spaced points, so 4 segments give t = 0, 0.25, 0.5, 0.75 and 1.
		/// </summary>
		static Vector3[] Split(Vector3 v0, Vector3 v1, int segments)
		{
			if (segments < 2)
			{
				return new Vector3[] { v0, v1 };
			}

			Vector3[] v = new Vector3[segments + 1];
			// The endpoints are set directly rather than interpolated, so the first and last
			// entries equal v0 and v1 exactly.
			v[0] = v0;
			v[segments] = v1;

			for (int i = 1; i < segments; i++)
			{
				v[i] = Vector3.Lerp(v0, v1, 1f / segments * i);
			}

			return v;
		}
	}
}
