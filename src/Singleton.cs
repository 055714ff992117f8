/*
 * Gives lazy static access to the one scene object of type T. The first access searches the scene
 * and caches the result. If none is found it logs an error and returns null, and the search runs
 * again on the next access.
 */
using UnityEngine;

//maintain a single instance of object, (referable by someValue.Instance).

public class Singleton<T> : CustomMonoBehaviour where T : CustomMonoBehaviour
{
    protected static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    Debug.LogError("An instance of '" + typeof(T) + "' is needed in the scene, but there is none.");
                }
            }
            return _instance;
        }
    }

}
