/*
 * Drives interstitial ads: initializing, refreshing, showing an ad with an origin string, and
 * reporting InterstitialAdState through a status signal.
 */
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.InterstitialAds
{
    public interface IInterstitialAdsService
    {
        /// <summary>
        /// Default parameter values are bound at each call site, so changing them only takes effect
        /// once callers are recompiled.
        /// </summary>
        void Initialize(bool requestInitialAd = false);
        void Refresh(bool shouldNotifyUserOnReward = false);
        void ShowAd(string origin);
        InterstitialAdState GetState();

        Signal InterstitalAdsInitialisedSignal { get; }
        Signal<InterstitialAdState> InterstitalAdsStatusUpdatedSignal { get; }
    }

    /// <summary>
    /// NotInitialized is 0, so a field left at its default reads as not initialized.
    /// </summary>
    public enum InterstitialAdState
    {
        NotInitialized,
        Initialized,
        RefreshingOffer,
        OfferAvailable,
        OfferUnavailable,
        OfferExpired,
        AbortedOffer,
        CompletedOffer
    }
}
