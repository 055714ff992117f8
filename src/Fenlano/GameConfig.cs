/*
 * Holds global tuning values for the sphere, camera and input as mutable static fields, and
 * resolves the project's physics and UI layer indices by name so they can be combined into
 * bitmasks for raycasts and culling.
 */
using UnityEngine;

namespace Fenlano
{
    public static class GameConfig
    {
        /// <summary>
        /// Mutable at runtime: Gameplay.SetInputType writes here and then resets the sphere's input
        /// processor so the new type takes effect.
        /// </summary>
        public static int   INPUT_TYPE              = 1;
        public static float BALL_MASS               = 5f;
        public static float BALL_DRAG               = 0.1f;
        public static float CAMERA_DISTANCE         = 3.8f;
        public static float CAMERA_DISTANCE_MAX     = 10f;
        public static float CAMERA_ANGLE_VERTICAL   = 16f;
        public static float CAMERA_VERTICAL_OFFSET  = -0.5f;
        public static float FORCE_POWER_GROUND      = 3.5f;
        public static float FORCE_POWER_AIR         = 0.4f;
        public static float TORQUE_POWER_AIR        = 0.3f;
        public static float FORCE_POWER_SLIPPERY    = 0.25f;
        public static float TORQUE_POWER_SLIPPERY   = 1.5f;
        public static float TOPSPEED_MIN            = 16f;
        public static float TOPSPEED_MAX            = 22f;
        public static float HANDLING_MIN            = 0.9f;
        public static float HANDLING_MAX            = 1.5f;
        public static float VELOCITY_LIMIT          = 30f;
        public static float FORCE_LIMIT_GROUND      = 600f;
    }
        
    public static class Layers
    {
        /// <summary>
        /// Static initializers run in textual order, so every index must be declared above the
        /// masks that use it; a mask declared earlier would read 0 and pick the Default layer
        /// instead.
        /// </summary>
        public static int Default = LayerMask.NameToLayer("Default");
        public static int Obstacle = LayerMask.NameToLayer("Obstacle");
        public static int TerrainStatic = LayerMask.NameToLayer("Terrain Static");
        public static int TerrainDynamic = LayerMask.NameToLayer("Terrain Dynamic");
        public static int Enemy = LayerMask.NameToLayer("Enemy");
        public static int FenlanoSphere = LayerMask.NameToLayer("FenlanoSphere");
        public static int UI3D = LayerMask.NameToLayer("UI3D");
        public static int UI = LayerMask.NameToLayer("UI");
        public static int UIMap = LayerMask.NameToLayer("UI_Map");
        public static int UIBackground = LayerMask.NameToLayer("UI_Background");
        public static int UI3DGame = LayerMask.NameToLayer("UI3DINGAME");
        /// <summary>
        /// Each index n becomes bit 1 &lt;&lt; n; a layer name missing from the project makes
        /// NameToLayer return -1, and since C# masks the shift count, 1 &lt;&lt; -1 sets bit 31.
        /// </summary>
        public static LayerMask Ground = (1 << Obstacle) | (1 << TerrainStatic) | (1 << TerrainDynamic);
        public static LayerMask MovingObjects = (1 << TerrainDynamic);
        public static LayerMask UI_ONLY = (1 << UI);
        public static LayerMask UI_AND_UI3D = (1 << UI) | (1 << UI3D);
        public static LayerMask LightCullingMask = (1 << Default) | (1 << Obstacle) | (1 << TerrainStatic) | (1 << TerrainDynamic) | (1 << Enemy) | (1 << FenlanoSphere);
    }
}
