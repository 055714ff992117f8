/*
 * Destroys every child of a transform, either deferred or at once.
 */
namespace CaltaLia
{
	using UnityEngine;

	public static class TransformUtils
	{
		public static void DestroyChildren(Transform transform)
		{
			// Destroy is deferred, so childCount stays fixed while this loop indexes forward.
			for (int i = 0; i < transform.childCount; i++)
				Object.Destroy(transform.GetChild(i).gameObject);
		}

		public static void DestroyImmediateChildren(this Transform transform)
		{
			// Each removal is immediate, so index 0 is always the next child.
			while (transform.childCount > 0)
				Object.DestroyImmediate(transform.GetChild(0).gameObject);
		}
	}
}
