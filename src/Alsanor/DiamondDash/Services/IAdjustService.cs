/*
 * Sends Adjust events by name, and purchases with an amount and a currency code.
 */
namespace Alsanor.DiamondDash.Services
{
    public interface IAdjustService
    {
        void Initialize();
        void Track(string eventName);
        void TrackPurchase(double amount, string currencyCode);
    }
}
