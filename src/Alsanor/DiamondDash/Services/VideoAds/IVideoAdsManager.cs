/*
 * Counts daily video views against a maximum, checks per RewardType whether a reward button is
 * available, and records reward consumption; Initialize takes a device blacklist.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public interface IVideoAdsManager
    {
        int CurrentDailyViews { get; }
        int MaxDailyViews { get; }

        bool XpBoostPopupSeen { get; set; }

        void Initialize(List<string> deviceBlacklist, bool requestInitialAd = false);

        bool IsRewardButtonAvailable(RewardType type);

        void PersistRewardConsumption(RewardType type);
    }
}
