namespace Fenlano
{
    /// <summary>
    /// Lists the challenge states from INIT to NONE, with INIT as the zero default.
    /// </summary>
    public enum PVPChallengeStatus
    {
        INIT,
        READY,
        PLAYED,
        CANCELED,
        UNAVAILABLE,
        NONE
    }
}
