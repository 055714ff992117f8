/*
 * Lists the background music states, with Undefined as the zero default.
 */
namespace Fenlano
{
    public enum BackgroundMusicState
    {
        Undefined,
        Garage,
        Map,
        PVP,
        Gameplay
    }
}
