namespace Fenlano
{
    /// <summary>
    /// There are five groups numbered 0 to 4, matching the digit in each name.
    /// </summary>
    public enum CollectableGroups
    {
        Group0,
        Group1,
        Group2,
        Group3,
        Group4
    }
}
