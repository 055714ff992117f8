/*
 * Declares a source that returns a camera pose as an OrientedPoint and can be reset.
 */
namespace CaltaLia
{
    public interface ICameraPoseProvider
    {
        OrientedPoint GetPose();
        void Reset();
    }
}
