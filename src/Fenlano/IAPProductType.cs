/*
 * Lists the purchasable products; Undefined comes last, so Diamonds1 is the zero default.
 */
namespace Fenlano
{
    public enum IAPProductType
    {
        Diamonds1,
        Diamonds2,
        Diamonds3,
        Diamonds4,
        Diamonds5,
        RemoveAds,
        Undefined,
    }
}
