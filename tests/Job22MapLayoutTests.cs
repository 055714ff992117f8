using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fenlano.Tests
{
    public class Job22MapLayoutTests : EngineTest
    {
        static GameObject Child(GameObject parent, string name, params System.Type[] types)
        {
            var go = new GameObject(name, types);
            go.transform.SetParent(parent.transform);
            return go;
        }

        static void AddLevelSelectorPrefab()
        {
            var go = new GameObject("LevelSelector");
            Resources.AddAsset("Prefabs/_MenuUI/_Map/LevelSelector", go);
            go.AddComponent<RectTransform>();
            var sel = go.AddComponent<LevelSelector>();
            sel.backgroundImage = Child(go, "bg", typeof(Image)).GetComponent<Image>();
            sel.levelNumberField = Child(go, "nr", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            sel.lockImage = Child(go, "lock", typeof(Image)).GetComponent<Image>();
            sel.labelBg = Child(go, "labelBg", typeof(Image)).GetComponent<Image>();
            sel.labelText = Child(go, "label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            sel.starsDisplay = Child(go, "stars", typeof(StarsDisplay)).GetComponent<StarsDisplay>();
            sel.hotspotButton = Child(go, "hotspot", typeof(Button)).GetComponent<Button>();
        }

        // Job: LevelScreenPlacer (on the map object) reads the layout, on a fresh install the
        // shipped one, and places one LevelSelector per level on the hex grid; a layout edited in
        // MapMatrix and saved as JSON is placed again.
        [Fact]
        public void ShippedAndEditedLayoutsArePlacedAsLevelSelectors()
        {
            AddLevelSelectorPrefab();
            var mapPrefab = new GameObject("Map");
            Resources.AddAsset("test/Map", mapPrefab);
            mapPrefab.AddComponent<Map>();
            var placerPrefab = mapPrefab.AddComponent<LevelScreenPlacer>();
            placerPrefab.selectorsHolder = Child(mapPrefab, "Selectors").transform;

            var mapObject = Object.Instantiate(mapPrefab);
            var map = mapObject.GetComponent<Map>();

            Assert.Equal(22 * 30, map.levelSelectors.Length);
            Assert.Equal(10, mapObject.transform.Find("Selectors").childCount);
            Assert.Equal("Level 1", map.levelSelectors[1].name);
            Assert.Equal(new Vector2(145, -72.5f * Mathf.Sqrt(3)), map.levelSelectors[1].rectTransform.anchoredPosition);

            // A later save of the layout re-places the selectors while the placer listens.
            var layout = new MapMatrix();
            layout.MoveRight(4, 1); // level 10 goes to column 5, row 1
            layout.Save();
            var tenth = map.levelSelectors[10].rectTransform.anchoredPosition;
            Assert.Equal(5 * 3 * 145 + 145 + 1.5f * 145, tenth.x, 2);
            Assert.Equal(-2 * 72.5f * Mathf.Sqrt(3), tenth.y, 2);
        }

        // Rules: a tile moves only into an empty cell inside the map (edges and filled cells
        // block); a missing layout file gives an all-zero map that is written at once; the saved
        // JSON restores the same layout.
        [Fact]
        public void MovesAreBlockedByEdgesAndTilesAndLayoutRoundTrips()
        {
            string shipped = System.Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", dataPath); // none shipped
            var layout = new MapMatrix();
            System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", shipped);
            Assert.True(File.Exists(Path.Combine(dataPath, "MapLayout.json")));
            Assert.True(layout.GetMap().Equals(new Matrix(22, 30)));

            layout.SetItem(0, 0, 7);
            layout.SetItem(1, 0, 8);
            layout.MoveUp(0, 0);     // top edge
            layout.MoveLeft(0, 0);   // left edge
            layout.MoveRight(0, 0);  // cell taken by 8
            Assert.Equal(7, layout.Item(0, 0));
            Assert.Equal(8, layout.Item(1, 0));

            layout.MoveDown(0, 0);
            Assert.Equal(0, layout.Item(0, 0));
            Assert.Equal(7, layout.Item(0, 1));
            layout.MoveLeft(1, 0);
            Assert.Equal(8, layout.Item(0, 0));

            layout.SetItem(29, 21, 9);
            layout.MoveRight(29, 21); // right edge
            layout.MoveDown(29, 21);  // bottom edge
            Assert.Equal(9, layout.Item(29, 21));
            layout.MoveUp(29, 21);
            Assert.Equal(9, layout.Item(29, 20));

            Matrix copy = layout.GetMap().Clone();
            layout.Save();
            copy.SetItemAt(0, 0, 0);
            Assert.False(copy.Equals(layout.GetMap()));

            Matrix reloaded = new MapMatrix().GetMap();
            Assert.True(reloaded.Equals(layout.GetMap()));
            Assert.Equal(7, reloaded.GetItemAt(1, 0));
            Assert.Equal(9, reloaded.GetItemAt(20, 29));
        }
    }
}
