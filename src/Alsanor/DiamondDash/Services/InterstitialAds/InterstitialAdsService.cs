// Stand-in for the interstitial ads network service (not rebuilt): logs what it is asked; no ad is ever available or shown.
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.InterstitialAds
{
    /// <summary>
    /// Keeps the ad state and dispatches every change of it on InterstitalAdsStatusUpdatedSignal.
    /// Initialize moves the state to Initialized, and a later Refresh moves it to OfferUnavailable.
    /// </summary>
    public class InterstitialAdsService : IInterstitialAdsService
    {
        /// <summary>
        /// Starts as NotInitialized, so Refresh changes nothing until Initialize has run.
        /// </summary>
        private InterstitialAdState _state = InterstitialAdState.NotInitialized;

        /// <summary>
        /// The signals are made here, so listeners can attach before Initialize.
        /// </summary>
        public InterstitialAdsService()
        {
            InterstitalAdsInitialisedSignal = new Signal();
            InterstitalAdsStatusUpdatedSignal = new Signal<InterstitialAdState>();
        }

        public Signal InterstitalAdsInitialisedSignal { get; private set; }
        public Signal<InterstitialAdState> InterstitalAdsStatusUpdatedSignal { get; private set; }

        public void Initialize(bool requestInitialAd = false)
        {
            WooDebug.Log("[ADS] Interstitial stand-in: Initialize requestInitialAd=" + requestInitialAd);
            // The status update is dispatched before the initialised signal, so a listener to the
            // latter already reads Initialized from GetState.
            SetState(InterstitialAdState.Initialized);
            InterstitalAdsInitialisedSignal.Dispatch();
            // With requestInitialAd the state moves straight on to OfferUnavailable, which
            // dispatches a second status update.
            if (requestInitialAd)
            {
                Refresh();
            }
        }

        public void Refresh(bool shouldNotifyUserOnReward = false)
        {
            WooDebug.Log("[ADS] Interstitial stand-in: Refresh");
            if (_state == InterstitialAdState.NotInitialized)
            {
                return;
            }
            SetState(InterstitialAdState.OfferUnavailable);
        }

        /// <summary>
        /// Only logs; the state stays as it is.
        /// </summary>
        public void ShowAd(string origin)
        {
            WooDebug.Log("[ADS] Interstitial stand-in: ShowAd origin=" + origin + " (no ad available)");
        }

        public InterstitialAdState GetState()
        {
            return _state;
        }

        private void SetState(InterstitialAdState state)
        {
            // Setting the current state again sends nothing, so repeated Refresh calls dispatch
            // OfferUnavailable only once.
            if (state == _state)
            {
                return;
            }
            _state = state;
            InterstitalAdsStatusUpdatedSignal.Dispatch(_state);
        }
    }
}
