using UnityEngine;

/// <summary>
/// Common base of the project's own behaviours and of Singleton; it adds nothing to MonoBehaviour.
/// </summary>
public class CustomMonoBehaviour : MonoBehaviour
{
}
