/*
 * X-shaped link variant that renames its objects, tags them "Slippery" on each refresh and
 * collides with the TerrainSlippery physics material. The geometry comes from LevelTerrainLink.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
    public class LevelTerrainSlipperyLink : LevelTerrainLink
    {
        public override void PrepareForGame()
        {
            // The base runs first, so this name replaces "TerrainLink".
            base.PrepareForGame();
            levelObject.name = "TerrainSlipperyLink";
        }
        public override void Refresh()
        {
            base.Refresh();
            name = "Terrain Slippery Link " + instanceId;
            CaltaLia.Utils.SetTagWithChildren(transform, "Slippery");
        }
        protected override Material[] GetRendererMaterials()
        {
            Material[] mats = new Material[4];

            return mats;
        }
        protected override PhysicMaterial GetPhysicsMaterial() { return Resources.Load<PhysicMaterial>("PhysicsMaterials/TerrainSlippery"); }

    }
}
