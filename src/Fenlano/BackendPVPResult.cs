/*
 * Lists a PvP result as the backend reports it, with Unknown as the zero default.
 */
namespace Fenlano
{
    public enum BackendPVPResult
    {
        Unknown,
        Won,
        Lost
    }
}
