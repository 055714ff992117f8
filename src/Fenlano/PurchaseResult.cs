/*
 * Lists purchase outcomes by payment method: successes with coins, diamonds, a ticket or a
 * rewarded ad; quits, split by whether coins or diamonds were available; and failures.
 */
namespace Fenlano
{
    public enum PurchaseResult
    {
        SuccessCoins,
        SuccessDiamonds,
        SuccessTicket,
        SuccessRewardedAd,
        QuitCoinsAvailable,
        QuitCoinsUnavailable,
        QuitDiamondsAvailable,
        QuitDiamondsUnavailable,
        FailDiamonds,
        FailTicket,
        FailRewardedAd
    }
}
