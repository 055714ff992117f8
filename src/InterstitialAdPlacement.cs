/// <summary>
/// Where an interstitial ad is offered; AdController maps each one to its own placement id and
/// remote switch.
/// </summary>
public enum InterstitialAdPlacement
{
    ChangeScreen,
    FinishLevel,
    Respawn
}
