/// <summary>
/// Where a rewarded ad is offered; AdController maps each one to its own placement id and remote
/// switch.
/// </summary>
public enum RewardedAdPlacement
{
    LowEnergy,
    PVPExtraTry,
    PVPTicket
}
