/// <summary>
/// The player's answer to a rewarded ad offer, logged by name in the offer analytics event. No
/// caller names a member yet.
/// </summary>
public enum RewardedAdUserAction
{
}
