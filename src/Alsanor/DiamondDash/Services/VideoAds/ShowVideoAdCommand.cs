/*
 * Plays one video ad as a coroutine and turns the ad service's state signals into a ShowResult.
 * Run subscribes to the status signal, lowers the frame rate and starts the ad, then waits until a
 * terminal state arrives; the handler maps it to End, Cancel or Fail, tracks it, unsubscribes and
 * releases the wait. Afterwards the frame rate is restored and a refresh command asks for the next
 * offer.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;
using VideoAdsService = Alsanor.DiamondDash.Services.VideoAds.VideoAdsService;


namespace Alsanor.DiamondDash.Services.VideoAds
{
	public class ShowVideoAdCommand : BaseAsyncCommand
	{
	    public enum ShowResult
	    {
	        End,
	        Fail,
	        Cancel
	    }
	      
        [Inject]
	    protected IVideoAdsService VideoAdsService;

	    [Inject]
	    private IVideoAdsManager _videoAdsManager;

        [Inject]
	    private CommandFactory _commandFactory;

	    private bool _isShowingAd;

        /// <summary>
        /// Read it only after the coroutine from ExecuteAsync finishes; it is assigned in the same
        /// call that ends the wait.
        /// </summary>
        public ShowResult Result { get; private set; }

	    private readonly AdsTracker _adsTracker = new AdsTracker("video_ads");

	    public Coroutine ExecuteAsync(string trackingOrigin)
	    {
	        return StartCoroutine(Run(trackingOrigin));
	    }

	    private IEnumerator Run(string trackingOrigin)
	    {
	        WooDebug.Log("ShowVideoAdCommand: Starting");
			_isShowingAd = true;
			_adsTracker.SetTrackingOrigin(trackingOrigin);
            _adsTracker.OnAdStarted();
		    _adsTracker.TrackEvent("start", false, _videoAdsManager.CurrentDailyViews, _videoAdsManager.MaxDailyViews);

	        // Subscribing before ShowAd means a state the service dispatches straight away is not
	        // missed.
	        VideoAdsService.VideoAdsStatusUpdatedSignal.AddListener(HandleVideoAdsStatusUpdated);

            UnityEngine.Application.targetFrameRate = 15;

		    VideoAdsService.ShowAd();

	        // Only FinishShowingWithResult clears the flag, so this wait lasts until a state other
	        // than Playing arrives.
	        yield return new WaitUntil(() => !_isShowingAd);
            UnityEngine.Application.targetFrameRate = 60;

            _commandFactory.Get<RefreshVideoAdsCommand>().Execute();

            WooDebug.Log("ShowVideoAdCommand: Finished");
	    }

		private void HandleVideoAdsStatusUpdated(VideoAdsService.State newState)
		{
			switch (newState)
			{
				// Playing is the only state that keeps the wait going; any state not listed, such
				// as Idle, ends it as a failure with a warning in the log.
				case VideoAds.VideoAdsService.State.Playing:
					break;
				case VideoAds.VideoAdsService.State.CompletedOffer:
				    FinishShowingWithResult(ShowResult.End);
					break;
				case VideoAds.VideoAdsService.State.AbortedOffer:
				    FinishShowingWithResult(ShowResult.Cancel);
					break;
				case VideoAds.VideoAdsService.State.OffersUnavailable:
				case VideoAds.VideoAdsService.State.Error:
				case VideoAds.VideoAdsService.State.DeviceBlacklisted:
				    FinishShowingWithResult(ShowResult.Fail);
					break;
				default:
				    FinishShowingWithResult(ShowResult.Fail);
				    WooDebug.Log("[WARNING] Unexpected VideoAdsService state while watching an ad " + newState.ToString());
					break;
			}
		}

	    private void FinishShowingWithResult(ShowResult result)
	    {
	        Debug.Log(result);
		    _adsTracker.OnAdFinished();

	        switch (result)
	        {
		        case ShowResult.End:
			        _adsTracker.TrackEvent("end", true, _videoAdsManager.CurrentDailyViews, _videoAdsManager.MaxDailyViews);

			        break;
		        case ShowResult.Fail:
			        _adsTracker.TrackEvent("fail", true, _videoAdsManager.CurrentDailyViews, _videoAdsManager.MaxDailyViews);
			        break;
		        case ShowResult.Cancel:
			        _adsTracker.TrackEvent("cancel", true, _videoAdsManager.CurrentDailyViews, _videoAdsManager.MaxDailyViews);
			        break;
	        }

            // Removing the listener before clearing the flag keeps the state changes caused by the
            // following refresh from reaching this command.
            VideoAdsService.VideoAdsStatusUpdatedSignal.RemoveListener (HandleVideoAdsStatusUpdated);
		    _isShowingAd = false;
		    this.Result = result;
	    }
	}
}
