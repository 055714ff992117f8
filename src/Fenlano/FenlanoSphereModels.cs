/*
 * Lists the sphere models, with none as the zero default value.
 */
namespace Fenlano
{
    public enum FenlanoSphereModels
    {
        none,
        Hexadrone,
        Hornet,
        Fireball,
        SpeedRay,
        Evo,
        Nova9
    }
}
