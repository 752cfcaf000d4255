/*
 * Stands in for the real ad service by simulating its state changes with coroutines and timers.
 * Init creates the two signals and must run before anything that sets a status; ShowAd reports
 * CompletedOffer after three real-time seconds and uses up one available video, and Refresh
 * reports RefreshingOffers, waits the refresh time, then reports whether videos remain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using VideoAdsService = Alsanor.DiamondDash.Services.VideoAds.VideoAdsService;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.Coroutines;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    /// <summary>
    /// Can be adapted for use in Spirit Bubbles Desktop CI.
    /// </summary>
	public class FakeVideoAdsService : IVideoAdsService
    {
        VideoAdsService.State _state;

        public int availableVideoCount = 5;
        float _refreshTime = 3f;

        public FakeVideoAdsService()
        {
        }

        public void Init(List<string> deviceBlacklist, bool requestInitialAd = false)
        {
            // The state is set without dispatching because the signal does not exist yet; the
            // initialised signal then fires before the first dispatched status, Idle.
            _state = VideoAdsService.State.NotInitialized;
            VideoAdsStatusUpdatedSignal = new Signal<VideoAdsService.State> ();
			VideoAdsInitialisedSignal = new Signal ();

			VideoAdsInitialisedSignal.Dispatch ();
            SetStatus(VideoAdsService.State.Idle);
        }
		
		public void SetGdprConsent (bool value){}

        public void Refresh(bool shouldNotifyUserOnReward = false)
        {
            CoroutineRunner.StartRoutine(RefreshRoutine());
        }

        public void ShowAd()
        {
            CoroutineRunner.StartRoutine(ShowAdRoutine());
        }

        public VideoAdsService.State GetState()
        {
            return _state;
        }

        public Signal<VideoAdsService.State> VideoAdsStatusUpdatedSignal { get; private set; }

		public Signal VideoAdsInitialisedSignal {get; private set;}

        IEnumerator ShowAdRoutine()
        {
            yield return new WaitForSecondsRealtime(3f);
            SetStatus(VideoAdsService.State.CompletedOffer);
            // Example: starting at 5, after five completed ads the next refresh reports
            // OffersUnavailable.
            availableVideoCount--;
        }

		IEnumerator RefreshRoutine()
        {
            SetStatus(VideoAdsService.State.RefreshingOffers);

            // A real-time wait keeps running even when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(_refreshTime);

            SetStatus(availableVideoCount > 0 ? VideoAdsService.State.OffersAvailable : VideoAdsService.State.OffersUnavailable);
        }

		private void SetStatus(VideoAdsService.State state)
        {
            _state = state;
            VideoAdsStatusUpdatedSignal.Dispatch(_state);
        }

        /// <summary>
        /// Calls to the CI_ methods are omitted unless the SPIRIT_BUBBLES_CI symbol is defined
        /// where they are called.
        /// </summary>
        [Conditional("SPIRIT_BUBBLES_CI")]
        public void CI_SetStatus(VideoAdsService.State state)
        {
            SetStatus(state);
        }

        [Conditional("SPIRIT_BUBBLES_CI")]
        public void CI_SetRefreshTime(float newRefreshTime)
        {
            _refreshTime = newRefreshTime;
        }
	}
}
