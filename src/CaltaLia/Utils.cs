namespace CaltaLia
{
	using System;
	using UnityEngine;

	public static class Utils
	{
		public static string GenerateUniqueID()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// Packs "major.minor.patch" as major * 1000000 + minor * 1000 + patch, so "1.0.6" gives 1000006
		/// and versions compare as ints. Missing parts count as 0; trailing non-digits are ignored.
		/// </summary>
		public static int ConvertVersionToInt(string version)
		{
			string[] parts = version.Split('.');
			int result = 0;
			for (int i = 0; i < 3; i++)
			{
				int part = 0;
				if (i < parts.Length)
					foreach (char c in parts[i].Trim())
					{
						if (!char.IsDigit(c)) break;
						part = part * 10 + (c - '0');
					}
				result = result * 1000 + part;
			}
			return result;
		}

		public static void SetTagWithChildren(Transform root, string tag)
		{
			root.gameObject.tag = tag;
			for (int i = 0; i < root.childCount; i++)
				SetTagWithChildren(root.GetChild(i), tag);
		}

		/// <summary>
		/// Destroys every component on the object except its Transform and those of the kept types
		/// (or types derived from them).
		/// </summary>
		public static void DestroyAllComponents(GameObject gameObject, bool immediate, params Type[] keep)
		{
			foreach (Component component in gameObject.GetComponents<Component>())
			{
				if (component is Transform || Array.Exists(keep, type => type.IsInstanceOfType(component)))
					continue;
				if (immediate)
					UnityEngine.Object.DestroyImmediate(component);
				else
					UnityEngine.Object.Destroy(component);
			}
		}
	}
}
