/*
 * Initializes the video ads manager with an empty list and the flag set to true.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.VideoAds;

namespace Alsanor.DiamondDash
{
    public class InitializeAdsServiceCommand : BaseCommand
    {
        [Inject] private IVideoAdsManager _adsManager;

        public void Execute()
        {
            _adsManager.Initialize(new List<string>(), true);
        }
    }
}
