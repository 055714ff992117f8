/*
 * Declares how to create an ILevel from a level ID.
 */
namespace Fenlano
{
    public interface ILevelFactory
    {
        ILevel CreateLevel(int levelID);
    }
}
