/*
 * Lists a PvP entry's status on the backend, with Pending as the zero default.
 */
namespace Fenlano
{
    public enum BackendPVPStatus
    {
        Pending,
        Completed,
        Playing,
    }
}
