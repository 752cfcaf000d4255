/*
 * Controls video ads: initializing with a device blacklist, refreshing, showing, GDPR consent, and
 * reporting VideoAdsService.State through a status signal.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public interface IVideoAdsService
    {
        void Init(List<string> deviceBlacklist, bool requestInitialAd = false);
        void Refresh(bool shouldNotifyUserOnReward = false);
        void ShowAd();
        void SetGdprConsent(bool value);
        VideoAdsService.State GetState();

        Signal<VideoAdsService.State> VideoAdsStatusUpdatedSignal { get; }
        Signal VideoAdsInitialisedSignal { get; }
    }
}
