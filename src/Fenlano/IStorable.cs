/*
 * Declares parameterless Save and Load methods; neither one reports success.
 */
namespace Fenlano
{
    public interface IStorable
    {
        void Save();
        void Load();
    }
}
