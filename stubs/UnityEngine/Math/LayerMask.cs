// Stand-in for UnityEngine.LayerMask: a bit mask over a fixed layer table (Unity's builtin layers and the layers the project names).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Builtin layers 0-5 as in Unity; user layers from 8 on, in the order GameConfig names them.
        static readonly string[] names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Obstacle", "Terrain Static", "Terrain Dynamic", "Enemy", "FenlanoSphere", "UI3D", "UI_Map", "UI_Background",
            "UI3DINGAME", "TerrainNoVertical", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames) { int layer = NameToLayer(name); if (layer != -1) mask |= 1 << layer; }
            return mask;
        }
    }
}
