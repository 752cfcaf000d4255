/*
 * Wraps the ad service with persisted per-type daily view limits and network handling. Initialize
 * must run first: it initialises the service, listens for network changes and loads the limits
 * that the other members read. A reward button is offered only when the service has offers, the
 * type's cap is not reached and the device is online; consuming a reward updates and saves the
 * limits, and coming back online triggers a refresh.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public class VideoAdsManager : IVideoAdsManager
    {
        private const string _cachedDailyLimitsKey = "DailyLimitsCachedModelV2";

        [Inject]
        private IVideoAdsService _adsService;

        [Inject]
        private NetworkStateChangeManager _networkStateChangeManager;

        [Inject]
        private CommandFactory _commandFactory;

        private DailyLimits _cachedDailyLimits;

        public int CurrentDailyViews
        {
            get { return _cachedDailyLimits.Views; }
        }
        public int MaxDailyViews
        {
            get { return _cachedDailyLimits.ViewCap; }
        }

        public bool XpBoostPopupSeen { get; set; }

        public void Initialize(List<string> deviceBlacklist, bool requestInitialAd = false)
        {
            _adsService.Init(deviceBlacklist, requestInitialAd);
            _networkStateChangeManager.OnNetworkReachabilityChange.AddListener(OnNetworkStateChange);

            _cachedDailyLimits = DailyLimits.LoadOrCreate(_cachedDailyLimitsKey, 1);
        }

        public bool IsWachCapReached(RewardType type)
        {
            // May reset the type's count in memory when its reset time has passed; that reset is
            // saved only with the next PersistRewardConsumption.
            return _cachedDailyLimits.IsLimitReached(type);
        }

        public bool IsRewardButtonAvailable(RewardType type)
        {
            return _adsService.GetState() == VideoAdsService.State.OffersAvailable &&
                !IsWachCapReached(type) && NetworkHelper.IsOnline();
        }

        public void PersistRewardConsumption(RewardType type)
        {
            _cachedDailyLimits.UpdateWatchCount(type);
            _cachedDailyLimits.Save(_cachedDailyLimitsKey);
        }

        private void OnNetworkStateChange(NetworkStateChangeManager.OnlineState state)
        {
            if (state != NetworkStateChangeManager.OnlineState.Online)
                return;

            _commandFactory.Get<RefreshVideoAdsCommand>().Execute();
        }
    }
}
