/*
 * Lists the kinds of collectable in lower case, with dummy as the zero default.
 */
namespace Fenlano
{
    public enum CollectableTypes
    {
        dummy,
        coin,
        energy
    }
}
