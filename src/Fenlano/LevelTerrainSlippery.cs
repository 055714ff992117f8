/*
 * Terrain variant that is tagged "Slippery" and uses the TerrainSlippery physics material. The
 * mesh building is inherited from LevelTerrain.
 */
using UnityEngine;

namespace Fenlano
{
    public class LevelTerrainSlippery : LevelTerrain
    {
        public override void PrepareForGame()
        {
            // The base runs first, so this name replaces whatever the base set.
            base.PrepareForGame();
            levelObject.name = "TerrainSlippery";
        }
        public override void Refresh()
        {
            base.Refresh();
            name = "Terrain Slippery " + instanceId;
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
