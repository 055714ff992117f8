/*
 * Keeps one material per collectable group, each created lazily on first use as a copy of a
 * Standard-shader material, and signals whether a group is enabled by setting its _Color alpha to
 * 1 or 0.2.
 */
using UnityEngine;

namespace Fenlano
{
	public static class CollectableGroupsHelper
	{
		private static bool initialized = false;
		private static Material defaultMaterial;
		private static Material[] materials;

		static void Init()
		{
			if (initialized)
				return;

			defaultMaterial = new Material(Shader.Find("Standard"));
			materials = new Material[(int)CollectableGroups.COUNT];
			for (int i = 0; i < materials.Length; i++)
				materials[i] = new Material(defaultMaterial);

			initialized = true;
		}

		public static Material GetMaterialForGroup(CollectableGroups group)
		{
			return GetMaterialForGroup((int)group);
		}

		static Material GetMaterialForGroup(int groupIndex)
		{
			Init();

			// Indices outside 0..COUNT-1 fall back to the shared default material, so EnableAll's
			// INVALID call changes that material whenever INVALID lies outside the range.
			if (groupIndex >= 0 && groupIndex < (int)CollectableGroups.COUNT)
				return materials[groupIndex];
			else
				return defaultMaterial;
		}

		public static void EnableAll()
		{
			for (int i = 0; i < (int)CollectableGroups.COUNT; i++)
			{
				SetEnabled(i, true);
			}

			SetEnabled((int)CollectableGroups.INVALID, true);
		}

		public static void SetEnabled(CollectableGroups group, bool state)
		{
			SetEnabled((int)group, state);
		}

		static void SetEnabled(int groupIndex, bool state)
		{
			Init();

			float alpha = state ? 1 : 0.2f;

			var mat = GetMaterialForGroup(groupIndex);
			mat.SetColor("_Color", mat.GetColor("_Color").SetAlpha(alpha));
		}
	}
}
