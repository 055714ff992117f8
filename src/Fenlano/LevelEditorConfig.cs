using UnityEngine;

namespace Fenlano
{
    /// <summary>
    /// Contains hard-coded parameters for the Editor. Overridable by LevelItem members.
    /// </summary>
    public class LevelEditorConfig
    {
        /// <summary>
        /// Equals 1/8192. Being a power of two, this value is stored in a float without rounding.
        /// The surrounding distances below are in world units, and the fade length is added on top
        /// of track height.
        /// </summary>
        public const float tPrecision = 0.00012207031f; // 1/2^13

        //Hard-coded terrain parameters (those parameters are set as exposed in the terrain inspector, but are set hard-coded)

        //Min. lenght of each terrain bit
        public const float lengthRezolution = 1f; // in units; terrain bits will be cut along Z to respect this distance at max.

        //Min. width of each track bit [set on Editor OnEnable()]
        public const float widthRezolution = 1f; // in units; ditto

        //Spline standard terrain height; easily double-checkable in front
        public const float terrainHeight = .4f; // in units

        //Margin outside of the actual track material
        public const float terrainMargin = .4f; // in units

        //Keeps track height + this much so that the ball can actually fly a bit off and see the ground before touching track
        public const float terrainFadeLength = 1f;

        //Sets the radius for the track-bits-are-straight-or-curved algo
        public const float terrainCornerRadius = 1f;
    }
}
