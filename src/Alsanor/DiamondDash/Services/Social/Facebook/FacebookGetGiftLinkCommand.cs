/*
 * Fetches the app link reported by the Facebook SDK and extracts its gift_link value into Result.
 * Run waits until the app link callback clears _loading. If the SDK is not initialised, Run ends
 * at once and Result stays unset.
 */
using Facebook.Unity;
using Newtonsoft.Json;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookGetGiftLinkCommand : BaseAsyncCommand
    {
        [Inject] IFacebookIntegrationService _facebookService;
        [Inject] CommandFactory _commandFactory;

        private bool _loading;

        public FbGiftLink Result { get; set; }

        public Coroutine ExecuteAsync()
        {
            return CoroutineRunner.StartCoroutine(Run());
        }

        public IEnumerator Run()
        {
            // Reset on each run, so the wait below passes immediately when no request is made.
            _loading = false;

            if (_facebookService.InitializationState == InitializationState.Initialized)
            {
                _loading = true;
                FB.GetAppLink(OnAppLinkReceivedComplete);
            }

            yield return new WaitUntil(() => !_loading);
        }

        void OnAppLinkReceivedComplete(IAppLinkResult result)
        {
            var appLink = result.TargetUrl;
            if (!string.IsNullOrEmpty(appLink))
            {
                var untrackedDynamicLink = System.Uri.UnescapeDataString(appLink);
                // The leading .* is greedy, so group 1 takes everything after the last
                // "gift_link=". For example, "x?gift_link=abc%253A1" unescapes to "abc%3A1", and
                // the Replace below turns that into "abc:1".
                var regex = new Regex(@"(?:.*gift_link=)(.*)(?:.*$)");
                var giftLinkMatch = regex.Match(untrackedDynamicLink);

                // If the pattern does not match, group 1 is empty and GiftHash becomes an empty
                // string. Ref is never set here.
                Result = new FbGiftLink
                {
                    GiftHash = giftLinkMatch.Groups[1].ToString().Replace("%3A", ":")
                };
            }

            else
            {
                WooDebug.Log("[FB] GiftLink: No appLink found");
            }

            _loading = false;
        }

        public class FbGiftLink
        {
            [JsonProperty("ref")]
            public string Ref;
            [JsonProperty("gift_link")]
            public string GiftHash;
        }
    }
}
