/*
 * Requests a new interstitial ad offer from the injected service, gated by a single read of the
 * service's state.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.InterstitialAds
{
    public class RefreshInterstitialAdCommand : BaseCommand
    {
        /// <summary>
        /// Set by an Injector's scan for [Inject] members; Execute relies on it being filled before
        /// it runs.
        /// </summary>
        [Inject]
        private IInterstitialAdsService _interstitialAdsService;

        /// <summary>
        /// Skips the refresh while the service is not initialized or already refreshing.
        /// </summary>
        public void Execute()
        {
            InterstitialAdState state = _interstitialAdsService.GetState();
            if (state == InterstitialAdState.NotInitialized || state == InterstitialAdState.RefreshingOffer)
            {
                return;
            }

            _interstitialAdsService.Refresh();
        }
    }
}
