/*
 * X-shaped link variant whose level object receives a TemporaryTerrain component set to this
 * item's fadeTime when the level is prepared. It collides with the TerrainTemporary physics
 * material.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
    public class LevelTerrainTemporaryLink : LevelTerrainLink
    {
        public float fadeTime = 2f;
        public override void PrepareForGame()
        {
            base.PrepareForGame();
            levelObject.name = "TerrainTemporaryLink";

            // The base runs first, so the child is already renamed and lifted to this item's
            // parent when fadeTime is applied.
            TemporaryTerrain _temporaryTerrain = levelObject.GetOrAddComponent_<TemporaryTerrain>();
            _temporaryTerrain.fadeTime = fadeTime;
        }
        public override void Refresh()
        {
            base.Refresh();
            name = "Terrain Temporary Link " + instanceId;
        }
        protected override Material[] GetRendererMaterials()
        {
            Material[] mats = new Material[4];

            return mats;
        }
        protected override PhysicMaterial GetPhysicsMaterial() { return Resources.Load<PhysicMaterial>("PhysicsMaterials/TerrainTemporary"); }

    }
}
