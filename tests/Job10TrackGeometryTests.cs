/*
 * Checks that calling Refresh on LevelTerrain and other level items generates their meshes. Each
 * test builds a fresh item, sets its options before Refresh, then reads the results from the
 * "LevelObject" child's MeshFilter and MeshCollider, or from the item's meshStats and nodes.
 * Expected counts come from the default Backbone: straight, 4 long, 4 wide.
 */
using Fenlano;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job10TrackGeometryTests : EngineTest
    {
        /// <summary>
        /// Each test gets its own GameObject and a new Backbone, so the settings changed in one
        /// test never carry into another.
        /// </summary>
        static LevelTerrain NewTerrain()
        {
            var go = new GameObject("terrain");
            var terrain = go.AddComponent<LevelTerrain>();
            terrain.backbone = new Backbone();
            return terrain;
        }

        /// <summary>
        /// Both helpers look the child up by the name "LevelObject", so they only work once Refresh
        /// has created it.
        /// </summary>
        static Mesh RendererMesh(LevelTerrain t) { return t.transform.Find("LevelObject").GetComponent<MeshFilter>().sharedMesh; }
        static Mesh ColliderMesh(LevelTerrain t) { return t.transform.Find("LevelObject").GetComponent<MeshCollider>().sharedMesh; }

        [Fact]
        public void Job10_LevelTerrainRefresh_BuildsRendererAndColliderMeshes()
        {
            // Default backbone: straight, 4 long, 4 wide -> 4 segments, 5 rings.
            var terrain = NewTerrain();
            terrain.Refresh();

            Mesh render = RendererMesh(terrain);
            Mesh collider = ColliderMesh(terrain);
            // Terrain shape: 17 vertices a ring (top edge's virtual centre dropped), 4 submeshes.
            Assert.Equal(17 * 5, render.vertexCount);
            Assert.Equal(4, render.subMeshCount);
            Assert.Equal(4 * 5, collider.vertexCount);
            // 264 is 11 quads × 2 triangles × 3 indices × 4 ring gaps, so meshStats counts
            // indices, not triangles.
            Assert.Equal(new MeshStats(85, 11 * 2 * 3 * 4), terrain.meshStats);
            // Collider loop closes: 4 quads a ring gap.
            Assert.Equal(4 * 2 * 3 * 4, collider.GetTriangles(0).Length);
            // Track is 4 wide along z: the widest vertex sits at x = +-2, the end ring at z = 4.
            float maxX = 0, maxZ = 0;
            // Zero is a safe start for both maxima because the half-width and the end ring are
            // both positive.
            foreach (var v in render.vertices) { maxX = Mathf.Max(maxX, Mathf.Abs(v.x)); maxZ = Mathf.Max(maxZ, v.z); }
            Assert.Equal(2f, maxX, 3);
            Assert.Equal(4f, maxZ, 3);
        }

        [Theory]
        [InlineData(Triangulation.ZigZag, 110)]   // long sides split into ~1-unit links, shared between rings
        [InlineData(Triangulation.XCross, 174)]   // plus one centre vertex for every link
        public void Job10_Triangulation_SplitsLongSidesAndReusesRingVertices(Triangulation triangulation, int vertices)
        {
            var terrain = NewTerrain();
            terrain.meshTriangulation = triangulation;
            terrain.Refresh();

            Mesh render = RendererMesh(terrain);
            Assert.Equal(vertices, render.vertexCount);
            // Every index in every submesh must fall inside the vertex array; reused ring vertices
            // with a bad offset would show up here.
            for (int s = 0; s < render.subMeshCount; s++)
                foreach (int i in render.GetTriangles(s)) Assert.InRange(i, 0, vertices - 1);
            // The collider copies the renderer's triangulation.
            Assert.Equal(triangulation, terrain.colliderTriangulation);
        }

        [Fact]
        public void Job10_FrontBottomFade_AddsCapAndRaisesBottom()
        {
            var terrain = NewTerrain();
            terrain.meshShrinkFrontBottom = true;
            terrain.Refresh();

            Mesh render = RendererMesh(terrain);
            // Same 5 rings plus the front lid: two quads of 4 vertices, 4 triangles.
            Assert.Equal(85 + 8, render.vertexCount);
            // The lid adds 4 triangles, which is 12 indices.
            Assert.Equal(264 + 12, terrain.meshStats.triangles);
            // Zero is a safe start because the keel reaches below zero at both ends.
            float minYFront = 0, minYRear = 0;
            foreach (var v in render.vertices)
            {
                // Vertices at z = 4 belong to the front ring and its lid, and vertices at z = 0
                // belong to the rear ring.
                if (Mathf.Abs(v.z - 4f) < 0.001f) minYFront = Mathf.Min(minYFront, v.y);
                if (Mathf.Abs(v.z) < 0.001f) minYRear = Mathf.Min(minYRear, v.y);
            }
            // The keel (1.5 x 0.4 deep) is raised by 0.2 at the faded front end only.
            Assert.Equal(-0.4f, minYFront, 3);
            // The rear keeps its full depth of -0.6, and the front sits 0.2 higher at -0.4.
            Assert.Equal(-0.6f, minYRear, 3);
        }

        [Fact]
        public void Job10_SineBackbone_FollowsWaveAndCurve()
        {
            var terrain = NewTerrain();
            terrain.backbone.yWave = WaveType.Sine;   // one period: up to 2 at the middle, back to 0
            terrain.backbone.yFinish = 1;
            terrain.backbone.yScale = 2;
            terrain.Refresh();

            // First quarter is the ease-in-sine curve, halved; the middle is the top.
            Assert.Equal(0.5f * (1 - Mathf.Cos(Mathf.PI / 4)), Wave.GetValue(0.125f, WaveType.Sine, 0, 1), 4);
            Assert.Equal(1f, Wave.GetValue(0.5f, WaveType.Sine, 0, 1), 4);
            // colliderNodes is only filled by the Refresh above, and there must be more than 5 of
            // them here.
            BackboneNode[] nodes = terrain.colliderNodes;
            Assert.True(nodes.Length > 5);
            foreach (var node in nodes)
            {
                // Each node's height is yScale times the wave, so t = 0.5 gives 2 × 1 = 2, the
                // top.
                Assert.Equal(2 * Wave.GetValue(node.t, WaveType.Sine, 0, 1), node.position.y, 3);
                // The margins skip t = 0, 0.5 and 1, where the curve is flat and forward.y may be
                // zero.
                if (node.t > 0.01f && node.t < 0.49f) Assert.True(node.forward.y > 0, "rising at " + node.t);
                if (node.t > 0.51f && node.t < 0.99f) Assert.True(node.forward.y < 0, "falling at " + node.t);
            }
            Assert.Equal(0f, nodes[nodes.Length - 1].position.y, 3);
        }

        [Fact]
        public void Job10_InvalidBackbone_KeepsNoMeshAndWarns()
        {
            var flat = NewTerrain();
            flat.backbone.zScale = 0;              // zero length
            flat.Refresh();
            // A zero-length backbone sets the warning and yields no nodes at step 1.
            Assert.True(flat.editorWarningInvalidBackbone);
            Assert.Empty(flat.backbone.GetNodes(1f));

            var halfArc = NewTerrain();
            halfArc.backbone.xWave = WaveType.ArcCos;   // an ArcCos with no ArcSin is no arc
            halfArc.backbone.xScale = 4;
            halfArc.Refresh();
            Assert.True(halfArc.editorWarningInvalidBackbone);
            // Passing true also searches inactive children, so no mesh was built at all.
            Assert.Null(halfArc.GetComponentInChildren<MeshFilter>(true));
        }

        [Theory]
        [InlineData(typeof(LevelTerrainEdge), 161)]
        [InlineData(typeof(LevelTerrainLink), 306)]
        [InlineData(typeof(LevelMovingPlatform), 144)]
        [InlineData(typeof(LevelPushBox), 288)]
        public void Job10_OtherLevelPieces_RefreshExportsTheirGeneratedMesh(System.Type type, int vertices)
        {
            // Each theory type must derive from LevelItem, or this cast throws.
            var item = (LevelItem)new GameObject("item").AddComponent(type);
            var platform = item as LevelMovingPlatform;
            // A moving platform needs a path before Refresh: an empty backbone list plus one added
            // segment.
            if (platform != null) { platform.backbones = new System.Collections.Generic.List<Backbone>(); platform.AddPathSegment(); }
            item.Refresh();

            Mesh mesh = null;
            // If there are several MeshFilters, the last one found is the mesh that gets checked.
            foreach (var mf in item.GetComponentsInChildren<MeshFilter>(true)) mesh = mf.sharedMesh;
            Assert.NotNull(mesh);
            Assert.Equal(vertices, mesh.vertexCount);
            Assert.Equal(vertices, item.meshStats.vertices);
            int indices = 0;
            for (int s = 0; s < mesh.subMeshCount; s++)
                foreach (int i in mesh.GetTriangles(s)) { Assert.InRange(i, 0, vertices - 1); indices++; }
            // The indices summed over all submeshes must equal meshStats.triangles.
            Assert.Equal(item.meshStats.triangles, indices);
        }
    }
}
