/*
 * Collectable whose renderer takes the material that CollectableGroupsHelper gives for its group.
 */
using UnityEngine;

namespace Fenlano
{
	public class CollectableDummy : Collectable
	{
        public new Renderer renderer;

        public override void SetAppearanceForGroup(CollectableGroups collectableGroup)
        {
            renderer.sharedMaterial = CollectableGroupsHelper.GetMaterialForGroup(collectableGroup);
        }
	}
}
