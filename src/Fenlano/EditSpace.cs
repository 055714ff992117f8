/*
 * Lists the reference spaces an edit can use: pivot, parent or world.
 */
namespace Fenlano
{
    public enum EditSpace
    {
        Pivot,
        Parent,
        World,
    }
}
