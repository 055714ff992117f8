/*
 * Lists purchase outcomes: Undefined, Success, or one of three reasons for failure.
 */
namespace Fenlano
{
    public enum IAPPurchaseResult
    {
        Undefined,
        Success,
        FailIAPNotInitialised,
        FailProductNotAvailable,
        FailPurchaseFailed,
    }
}
