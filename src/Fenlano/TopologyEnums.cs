namespace Fenlano
{
    /// <summary>
    /// None is value 0, the default for unset fields.
    /// </summary>
    public enum Triangulation
    {
        None,
        ZigZag,
        XCross,
    }

    /// <summary>
    /// None is value 0; each remaining mode is described inline beside its member.
    /// </summary>
    public enum UVMapping
    {
        None,
        Tiled,                  // Internal tilling on each segment itself
        LengthwiseStreched,     // Map smoothly the whole curve throughout the spline
        LengthwiseLeft,         // Map smoothly the whole curve throughout the spline, but left-aligned
        LengthwiseRight,        // Map smoothly the whole curve throughout the spline, but right-aligned
        LengthwiseCenter,       // Map smoothly the whole curve throughout the spline, but centered
        VirtualCentered,        // Map centered a virtual child, whichever the offset
        FixedU,                 // Map a single u-coordinate for the whole spline
    }
}
