namespace Fenlano
{
    /// <summary>
    /// Lists the states of a PvP entry, with CONNECTING as the zero default and NONE last.
    /// </summary>
    public enum PVPStatus
    {
        CONNECTING,
        LOCKED,
        CLOSED,
        OPEN,
        FINISHED_WON_REWARD_NOT_COLLECTED,
        FINISHED_LOST_REWARD_NOT_COLLECTED,
        ASK_FOR_RETRY,
        NONE,
    }
}
