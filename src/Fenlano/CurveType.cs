/*
 * Lists the easing curve shapes. Null is -1 and Zero is 0, and every member from Linear onward
 * counts up from 1, so reordering members changes their numbers.
 */
namespace Fenlano
{
    public enum CurveType
    {
        Null = -1,
        Zero = 0,
        Linear,
        Cosine,
        Sine,
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuart,
        EaseOutQuart,
        EaseInOutQuart,
        EaseInQuint,
        EaseOutQuint,
        EaseInOutQuint,
    }
}
