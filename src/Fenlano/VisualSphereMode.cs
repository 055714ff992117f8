/*
 * Lists the two contexts a visual sphere is shown in: the game or the garage.
 */
namespace Fenlano
{
    public enum VisualSphereMode
    {
        GAME,
        GARAGE,
    }
}
