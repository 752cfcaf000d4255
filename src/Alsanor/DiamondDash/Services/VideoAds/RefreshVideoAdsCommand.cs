/*
 * Asks the ad service for new offers unless it is busy or uninitialised, and tracks each request
 * with the current and maximum daily views.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;
using VideoAdsService = Alsanor.DiamondDash.Services.VideoAds.VideoAdsService;

namespace Alsanor.DiamondDash.Services.VideoAds
{
	public class RefreshVideoAdsCommand : BaseCommand
	{
	    [Inject]
		protected IVideoAdsService _videoAdsService;

	    [Inject]
	    private IVideoAdsManager _videoAdsManager;

	    private readonly AdsTracker _adsTracker = new AdsTracker("video_ads");

        public void Execute()
	    {
			var videoAdsServiceState = _videoAdsService.GetState();
			// A refresh while already refreshing, before initialisation or during playback is
			// skipped, and no request is tracked in that case.
			if(videoAdsServiceState == VideoAdsService.State.RefreshingOffers ||
				videoAdsServiceState == VideoAdsService.State.NotInitialized ||
				videoAdsServiceState == VideoAdsService.State.Playing)
		    {
				return;
		    }

			_videoAdsService.Refresh ();
	        _adsTracker.TrackEvent("request", false, _videoAdsManager.CurrentDailyViews, _videoAdsManager.MaxDailyViews);
	    }
	}
}
