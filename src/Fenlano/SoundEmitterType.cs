/*
 * Lists the kinds of object a level reports with each new sound emitter.
 */
namespace Fenlano
{
    public enum SoundEmitterType
    {
        PushBox,
        MovingPlatform,
        PushBall,
        Trampoline
    }
}
