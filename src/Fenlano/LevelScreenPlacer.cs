/*
 * Builds the hex grid of level selectors from a level matrix, both in the editor and on play
 * start. OnEnable syncs with the current map and listens for MapMatrix updates. Sync rebuilds only
 * when the matrix differs from its cached copy: it destroys the old selectors, creates one prefab
 * per non-zero cell and registers each with the Map under its level ID.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{

	[ExecuteInEditMode]
	public class LevelScreenPlacer : MonoBehaviour
	{
		/// <summary>
		/// Also sets the hex cell size in the layout formula.
		/// </summary>
		const int radius = 145; // Level Selector Radius
		
		[SerializeField]
		public Matrix mapData;

		public Transform selectorsHolder;
		Map map;
		Color[] backgroundColors;

		void Awake()
		{
			InitColors();
			// Destroy only takes effect at the end of the frame, so in play mode OnEnable still
			// runs once and builds the grid before the component goes.
			map = GetComponent<Map>();

			// remove this script from the gameObject (Only if we are NOT in editor mode)
			if (Application.isPlaying) 
				Destroy(this);
		}

        void OnEnable()
        {
            Sync(new MapMatrix().GetMap(), radius);
            MapMatrix.OnMapUpdate += OnMapUpdated;
        }

        void OnDisable()
        {
            MapMatrix.OnMapUpdate -= OnMapUpdated;
        }

        void OnMapUpdated(Matrix newMapData)
        {
            Sync(newMapData, radius);
        }

		public void Sync(Matrix newMapData, float radius)
        {
			// Identical data causes no rebuild; a clone is stored rather than the caller's object.
			if (!newMapData.Equals(mapData))
			{
				mapData = newMapData.Clone();
				CreateAndPositionElements(mapData, map, radius);
			}			
		}

		private void CreateAndPositionElements(Matrix newMapData, Map map, float radius)
		{
			TransformUtils.DestroyImmediateChildren(selectorsHolder);
            Economy balancer = new Economy();
            balancer.Init(ABTestSegments.LevelDesign_NotSegmented);
            var levelSettings = balancer.GetAllLevelSettings();
            
			// Sized columns * rows, so any level ID below that fits at its own index.
			map.ClearLevelSelectors(newMapData.columns * newMapData.rows);

			float sqrt3 = Mathf.Sqrt(3);

			for (int y = 0; y < mapData.rows; y++)
			{
				for (int x = 0; x < mapData.columns; x++)
				{
					int item = newMapData.GetItemAt(y, x);

					// Zero marks an empty cell; any other value is the level ID.
					if (item != 0) {
						LevelSelector prefab = LoadLevelSelectorPrefab();
						prefab.SetLevelID(item);
                        prefab.SetupForScreenPlacing(item);
						prefab.transform.SetParent(selectorsHolder, false);
						prefab.transform.localScale = Vector3.one;

						// pos conversion to node hex (non-optimized yet)
						RectTransform rectTransform = prefab.GetComponent<RectTransform>();

						// Odd rows shift right by 1.5 radius, and each row sits half a hex height
						// lower. With radius 145, cell (0, 0) lands at (145, -125.6) and cell (0,
						// 1) at (362.5, -251.1).
						float tx = x * 3 * radius + radius + (y % 2) * 1.5f * radius;
						float ty = -(y + 1) * (radius / 2f) * sqrt3;

						rectTransform.anchoredPosition = new Vector2(tx, ty);
						// Stored at index item, so an ID at or above columns * rows throws.
						map.RegisterLevelSelector(prefab);
					}
				}
			}
		}


		private LevelSelector LoadLevelSelectorPrefab()
		{
            // Instantiates a copy of the Resources prefab; SetupForScreenPlacing renames it again.
            var obj =Resources.Load("Prefabs/_MenuUI/_Map/LevelSelector");
            GameObject go = Instantiate(obj) as GameObject;
            go.name = "LevelSelector";
            return go.GetComponent<LevelSelector>();
        }

		void DebugMap(int[,] mapData)
		{
			string debug = " " + mapData.GetLength(0) + "\n";
			for (int x = 0; x < mapData.GetLength(0); x++)
			{
				for (int y = 0; y < mapData.GetLength(1); y++)
				{
					debug += mapData[x, y] + "  ";
				}
				debug += "\n";
			}

			Debug.Log(debug);
		}

		void InitColors()
		{
			// Filled only once; later calls keep the existing palette.
			if (backgroundColors == null)
			{
				backgroundColors = new Color[7];
				backgroundColors[0] = new Color(Color.black.r, Color.black.g, Color.black.b, 255 / 255f);
				backgroundColors[1] = new Color(110 / 255f, 109 / 255f, 149 / 255f, 255 / 255f);
				backgroundColors[2] = new Color(125 / 255f, 91 / 255f, 72 / 255f, 255 / 255f);
				backgroundColors[3] = new Color(193 / 255f, 106 / 255f, 110 / 255f, 255 / 255f);
				backgroundColors[4] = new Color(215 / 255f, 163 / 255f, 64 / 255f, 255 / 255f);
				backgroundColors[5] = new Color(130 / 255f, 177 / 255f, 207 / 255f, 255 / 255f);
				backgroundColors[6] = new Color(83 / 255f, 139 / 255f, 117 / 255f, 255 / 255f);
			}
		}
	}
}
