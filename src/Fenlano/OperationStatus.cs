namespace Fenlano
{
    /// <summary>
    /// Holds byte-sized flag values: OK is bit 0, UserDataOnly is bit 1, and NoData is zero.
    /// </summary>
    public enum OperationStatus : byte
    {
        NoData = 0,
        OK = 1 << 0,
        UserDataOnly = 1 << 1
    }
}
