/*
 * Lists the sphere properties, numbered from 1, so zero matches no member.
 */
namespace Fenlano
{
    public enum FenlanoSphereProps
    {
        topSpeed = 1,
        handling = 2,
        energy = 3
    }
}
