/*
 * Lists the wave shapes: Null is -1, Zero is 0, and the later members count up from 1.
 */
namespace Fenlano
{
    public enum WaveType
    {
        Null = -1,
        Zero = 0,
        Linear,
        Sine,
        Quad,
        Cubic,
        Quart,
        Quint,
        ArcCos,
        ArcSin,
        CircleCos,
        CircleSin,
    }
}
