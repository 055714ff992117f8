/*
 * Loads prefabs and assets from Resources by fixed paths and instantiates them, and converts
 * between level scene names and level resource names. The game, UI, playtest UI and debug
 * controller are found by object name first, and a new instance is renamed to that lookup name so
 * later calls find it. Level names round-trip: the scene name "012_v03" yields ID 12 and version
 * 3, which format back to "012_v03". The sphere views load their parts through LoadSpherePart.
 */
using UnityEngine;

using Fenlano;

public static class ResourceHandler
{
	/// <summary>
	/// Parses the whole name first, then its first three characters: "7" gives 7, "012_v03" gives
	/// 12, and "abc" gives -1.
	/// </summary>
	public static int ExtractLevelID(string levelSceneName)
	{
		int result = -1;

		if (int.TryParse(levelSceneName, out result))
			return result;

		if (int.TryParse(levelSceneName.Substring(0,3), out result))
			return result;

		return -1;
	}

	/// <summary>
	/// Reads only seven-character names, taking the two digits at positions 5 and 6: "012_v03"
	/// gives 3, and any other length gives -1.
	/// </summary>
	public static int ExtractLevelVersion(string levelSceneName)
	{
		if(levelSceneName.Length == 7)
		{
			int result = -1;

			if (int.TryParse(levelSceneName.Substring(5,2), out result))
				return result;

			return -1;
		}
		else
		{
			return -1;
		}
	}

	public static string ExtractLevelSuffix_UNUSED(string levelSceneName)
	{
		if(levelSceneName.Length > 3)
		{
			return levelSceneName.Substring(3, levelSceneName.Length - 3);
		}
		else
		return string.Empty;
	}

	/// <summary>
	/// Pads the ID to three digits and the version to two, so (12, 3) gives "012_v03". A negative
	/// ID becomes "_" and a negative version is dropped, so (12, -1) gives "012_v".
	/// </summary>
	public static string GetLevelResourceName(int levelID, int levelVersion)
	{
		return string.Format("{0}_v{1}", levelID >= 0 ? levelID.ToString("000") : "_", levelVersion >= 0 ? levelVersion.ToString("00") : string.Empty);
	}

	public static string GetLevelResourcePath(int levelID, int levelVersion)
	{
		return string.Format("LevelPrefabs/{0}", GetLevelResourceName(levelID, levelVersion));
	}

	/// <summary>
	/// Reuses the object named Game if one exists. Otherwise it instantiates the prefab and names
	/// it Game, so the next call finds it instead of making another.
	/// </summary>
	public static IGameplay LoadGameplay()
	{
		GameObject go = GameObject.Find("Game");
		if (go != null)
		{
			return go.GetComponent<IGameplay>();
		}
		else
		{
			Object prefab = Resources.Load("Prefabs/Game");

			GameObject instance = Object.Instantiate(prefab) as GameObject;
			instance.name = "Game";

			return instance.GetComponent<IGameplay>();
		}
	}

	/// <summary>
	/// Same find-or-create pattern as LoadGameplay, keyed on the name PlayTestUI.
	/// </summary>
	public static PlayTestController LoadPlaytestUI()
	{
		GameObject go = GameObject.Find("PlayTestUI");
		if (go != null)
		{
			return go.GetComponent<PlayTestController>();
		}
		else
		{
			Object prefab = Resources.Load("Prefabs/_Playtest/PlayTestUI");

			GameObject instance = Object.Instantiate(prefab) as GameObject;
			instance.name = "PlayTestUI";

			return instance.GetComponent<PlayTestController>();
		}
	}


	/// <summary>
	/// Same find-or-create pattern, keyed on the name DebugController.
	/// </summary>
	public static DebugController LoadDebugController()
	{
		GameObject go = GameObject.Find("DebugController");
		if (go != null)
		{
			return go.GetComponent<DebugController>();
		}
		else
		{
			Object prefab = Resources.Load("Prefabs/DebugController");

			GameObject instance = Object.Instantiate(prefab) as GameObject;
			instance.name = "DebugController";

			return instance.GetComponent<DebugController>();
		}
	}

	/// <summary>
	/// Looks the respawner up by type rather than by name, and instantiates the prefab only when
	/// none exists.
	/// </summary>
	public static DebugRespawner LoadDebugRespawner()
	{
		DebugRespawner 	debugRespawner;
			debugRespawner = Object.FindObjectOfType<DebugRespawner>();

		if(debugRespawner == null)
		{
			Object 			prefab 	= Resources.Load("Prefabs/_Debug/DebugRespawner");
			GameObject 		instance = Object.Instantiate(prefab) as GameObject;
							instance.name = "DebugRespawner";
							debugRespawner = instance.GetComponent<DebugRespawner>();
		}

		return debugRespawner;
	}

	/// <summary>
	/// Unlike the find-or-create loaders, every call instantiates a new SessionManager.
	/// </summary>
	public static SessionManager LoadSessionManager()
	{
		Object prefab = Resources.Load("Prefabs/SessionManager");
		GameObject instance = Object.Instantiate(prefab) as GameObject;
		instance.name = "SessionManager";

		return instance.GetComponent<SessionManager>();
	}

	/// <summary>
	/// Same find-or-create pattern, keyed on the name UI.
	/// </summary>
	public static UI LoadUI()
	{
		GameObject go = GameObject.Find("UI");
		if (go != null)
		{
			return go.GetComponent<UI>();
		}
		else
		{
			Object prefab = Resources.Load("Prefabs/UI");

			GameObject instance = Object.Instantiate(prefab) as GameObject;
			instance.name = "UI";

			return instance.GetComponent<UI>();
		}
	}

	/// <summary>
	/// Also instantiates a new instance on every call.
	/// </summary>
	public static Backend LoadBackend()
	{
		Object prefab = Resources.Load("Prefabs/Backend");
		GameObject instance = Object.Instantiate(prefab) as GameObject;
		instance.name = "Backend";

		return instance.GetComponent<Backend>();
	}

	/// <summary>
	/// Turns a level already in the scene into a playable one: PrepareForGame runs, then only the
	/// LevelController component is removed, and the ILevel on the same object is returned. Returns
	/// null when the scene has no LevelController.
	/// </summary>
	public static ILevel LoadExistingLevel()
	{
		LevelController lc = Object.FindObjectOfType<LevelController>();
		if(lc != null)
		{
			GameObject levelOBJ = lc.gameObject;
			lc.PrepareForGame();
			Object.Destroy(lc);
			return levelOBJ.GetComponent<ILevel>();
		}
		else
		{
			return null;
		}
	}

	public static ILevel LoadLevel(int levelID, int levelVersion)
	{
		// The prefab sits in a folder named after itself, so ID 12 with version 3 loads
		// LevelPrefabs/012_v03/012_v03.
		Object prefab = Resources.Load(ResourceHandler.GetLevelResourcePath(levelID, levelVersion) + "/" + ResourceHandler.GetLevelResourceName(levelID, levelVersion));

		// A missing prefab logs an error and returns null instead of instantiating anything.
		if (prefab != null)
		{
			GameObject instance = Object.Instantiate(prefab) as GameObject;
			instance.name = "LEVEL";

			return instance.GetComponent<ILevel>();
		}
		else
		{
			Debug.LogError(string.Format("Level prefab not found for levelID:{0} levelVersion:{1}", levelID, levelVersion));
			return null;
		}
	}

	/// <summary>
	/// Loads from Prefabs/_Spheres/ plus the path and names the instance after name, which can
	/// differ from the file name in the path.
	/// </summary>
	public static GameObject LoadSpherePart(string name, string path)
	{
		Object prefab = Resources.Load("Prefabs/_Spheres/" + path);

		if (prefab == null)
		{
			Debug.LogError("PART '" + name + "' NOT FOUND at Resources/Prefabs/_Spheres/" + path);
		}

		GameObject instance = Object.Instantiate(prefab) as GameObject;
		instance.name = name;

		return instance;
	}

	public static CarouselItem LoadCarouselItem_UNUSED(FenlanoSphereModels model)
	{
		string name = "CarouselItem_" + model.ToString();
		Object prefab = Resources.Load("Prefabs/_Spheres/_ShopDisplay/" + name);

		if (prefab == null)
		{
			Debug.LogError("Carousel item '" + name + "' NOT FOUND in Prefabs/_Spheres/_ShopDisplay!");
		}

		GameObject instance = Object.Instantiate(prefab) as GameObject;
		instance.name = name;

		return instance.GetComponent<CarouselItem>();
	}

	/// <summary>
	/// Maps each collectable type to its prefab name under Prefabs/_Level/, and that name also
	/// becomes the instance name.
	/// </summary>
	public static Collectable LoadCollectable(CollectableTypes collectableType)
	{
		string collectableName = string.Empty;

		switch (collectableType)
		{
			case CollectableTypes.dummy:
			collectableName = "CollectableDummy";
			break;

			case CollectableTypes.coin:
			collectableName = "CollectableCoin";
			break;

			case CollectableTypes.energy:
			collectableName = "CollectableEnergy";
			break;
		}

		Object prefab = Resources.Load("Prefabs/_Level/" + collectableName);

		if (prefab == null)
		{
			Debug.LogError("Collectable of type " + collectableType + " NOT FOUND in Resources/Prefabs/_Level/!");
		}

		GameObject instance = Object.Instantiate(prefab) as GameObject;
		instance.name = collectableName;

		return instance.GetComponent<Collectable>();
	}

	/// <summary>
	/// Returns the loaded asset cast to Environment without instantiating it.
	/// </summary>
	public static Environment LoadEnvironment(int environmentID)
	{
		return (Environment)Resources.Load("Environments/Environment_" + environmentID);
	}

	/// <summary>
	/// These loaders instantiate a fixed prefab and return the GameObject without renaming it, so
	/// it keeps Unity's "(Clone)" suffix.
	/// </summary>
	public static GameObject LoadACollectableKey()
	{
		Object prefab = Resources.Load("Prefabs/_Level/CollectableKey");
		return Object.Instantiate(prefab) as GameObject;
	}

	public static GameObject LoadACheckpoint()
	{
		Object prefab = Resources.Load("Prefabs/_Level/Checkpoint");
		return Object.Instantiate(prefab) as GameObject;
	}

	public static GameObject LoadACollectableCoin()
	{
		Object prefab = Resources.Load("Prefabs/_Level/CollectableCoin");
		return Object.Instantiate(prefab) as GameObject;
	}

	public static GameObject LoadACollectableEnergy()
	{
		Object prefab = Resources.Load("Prefabs/_Level/CollectableEnergy");
		return Object.Instantiate(prefab) as GameObject;
	}

	/// <summary>
	/// Returns the component from a fresh instance on each call.
	/// </summary>
	public static SelectCurrentSphereCarouselItem LoadSelectCurrentSphereCarouselItem()
	{
		Object prefab = Resources.Load("Prefabs/_MenuUI/SelectCurrentSphereCarouselItem");
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		return obj.GetComponent<SelectCurrentSphereCarouselItem>();
	}

	/// <summary>
	/// Each call spawns a new effect instance.
	/// </summary>
	public static ParticlePuff LoadParticlePuff()
	{
		Object prefab = Resources.Load("Fx/ParticlePuff/ParticlePuffPrefab");
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		return obj.GetComponent<ParticlePuff>();
	}

	public static ParticleHit LoadParticleHit()
	{
		Object prefab = Resources.Load("Fx/ParticleHit/ParticleHitPrefab");
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		return obj.GetComponent<ParticleHit>();
	}

	public static SpawnerBall LoadSpawnerBall()
	{
		Object prefab = Resources.Load("Prefabs/_Level/SpawnerBall");
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		return obj.GetComponent<SpawnerBall>();
	}
}
