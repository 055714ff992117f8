using UnityEngine;

/// <summary>
/// Where the legacy prototype's ball respawns: one object in the scene, made on first use when
/// none exists, whose transform holds the position and rotation.
/// </summary>
public class SpawnPointOld : MonoBehaviour
{
    /// <summary>
    /// Set when the spawn point is placed at the level start rather than at a checkpoint; true
    /// until a spawn point is placed, so a level found in the scene spawns at its start.
    /// </summary>
    public static bool isLevelStart = true;

    static SpawnPointOld instance;

    public static GameObject GetGameObject()
    {
        if (!instance)
        {
            instance = FindObjectOfType<SpawnPointOld>();

            if (!instance)
            {
                instance = new GameObject("SpawnPoint").AddComponent<SpawnPointOld>();
            }
        }

        return instance.gameObject;
    }

    public static void SetPosition(Vector3 position, bool levelStart)
    {
        GetGameObject().transform.position = position;
        isLevelStart = levelStart;
    }

    public static void SetRotation(Quaternion rotation)
    {
        GetGameObject().transform.rotation = rotation;
    }
}
