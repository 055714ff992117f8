/*
 * Lists the outcomes of IEconomy.StartSession: SUCCESS is zero, and each FAIL value names one
 * reason.
 */
namespace Fenlano
{
    public enum StartSessionStatus
    {
        SUCCESS,
        FAIL_NO_ENERGY,
        FAIL_LEVEL_LOCKED,
        FAIL_NO_SPHERE_SELECTED,
        FAIL_PVP_UNAVAILABLE,
        FAIL_PVP_NO_TICKETS,
        FAIL_OTHER,
    }
}
