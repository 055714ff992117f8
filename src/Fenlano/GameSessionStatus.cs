/*
 * Lists the screen or phase a game session is in, with Unknown as the zero default.
 */
namespace Fenlano
{
    public enum GameSessionStatus
    {
        Unknown,
        Map,
        LevelInfo,
        SelectSphere,
        InLevel,
        WatchRace,
        FinishAnimation,
        FinishScreen,
        Loading,
        IAP,
        InterstitialAd,
        RewardedAd
    }
}
