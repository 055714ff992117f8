using UnityEngine;

namespace Fenlano {
    /// <summary>
    /// The rectangular area (or other areas) where to anchor the UI with relative position.
    /// </summary>
    public static class AnchoringSurface {
        /// <summary>
        /// Point to project the UI over a rectangular area.
        /// </summary>
        /// <param name="relativePosition">Relative position to project point on the area.</param>
        /// <param name="center">Center point with rotation.</param>
        /// <param name="width">How much width is the area.</param>
        /// <param name="height">How much height is the area.</param>
        /// <returns>Return a new OrientedPoint in the desired relative position.</returns>
        public static OrientedPoint GetRectangularAnchoringPoint(Vector2 relativePosition,
            OrientedPoint center, float width, float height) {
            Vector3 point = Vector3.zero;
            // Relative 0..1 maps to minus half through plus half the size; 0.5 is the center, e.g.
            // x 1 with width 4 gives 2.
            point.x = (relativePosition.x - 0.5f) * width;
            point.y = (relativePosition.y - 0.5f) * height;
            // Offset is in the center's local space, so the rectangle follows its rotation.
            return new OrientedPoint(center.TransformPoint(point), center.rotation);
        }
    }
}
