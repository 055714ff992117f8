namespace Fenlano
{
    /// <summary>
    /// There are five groups numbered 0 to 4, matching the digit in each name; COUNT follows
    /// them and INVALID (-1) is no group.
    /// </summary>
    public enum CollectableGroups
    {
        INVALID = -1,
        Group0,
        Group1,
        Group2,
        Group3,
        Group4,
        COUNT
    }
}
