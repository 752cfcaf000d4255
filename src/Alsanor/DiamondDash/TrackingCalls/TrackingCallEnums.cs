/*
 * Enumerates payment flows, with Unknown as 0, and payment steps from opening the shop to the
 * validation result, for tracking.
 */
namespace Alsanor.DiamondDash.TrackingCalls
{
    public enum PaymentFlow
    {
        Unknown,
        Gold,
        Coins,
        LevelUpOffer,
        Sale
    }

    public enum PaymentStep
    {
        OpenShop,
        BuyClicked,
        StorePurchaseCancelled,
        Validating,
        ValidationSuccess,
        ValidationFailed
    }
}
