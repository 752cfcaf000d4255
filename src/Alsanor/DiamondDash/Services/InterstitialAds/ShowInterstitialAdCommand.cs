using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.InterstitialAds
{
    /// <summary>
    /// Shows an interstitial ad through the service, tagged with the origin it is shown from.
    /// </summary>
    public class ShowInterstitialAdCommand : BaseAsyncCommand
    {
        [Inject]
        private IInterstitialAdsService _interstitialAdsService;

        public Coroutine ExecuteAsync(string origin)
        {
            return StartCoroutine(Run(origin));
        }

        private IEnumerator Run(string origin)
        {
            _interstitialAdsService.ShowAd(origin);
            yield break;
        }
    }
}
