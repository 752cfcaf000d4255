/*
 * Settles a video-ad reward with the backend and then grants it locally. RewardViaFyber starts a
 * coroutine that sends a Fyber2Call with the transaction ID and reward map. An already-settled
 * code, a request error or a reply message other than "ok" each end it without granting anything.
 * On success, each entry of the caller's reward map is granted, recorded with the ads manager and
 * tracked under the same transaction ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.GameResources;

namespace Alsanor.DiamondDash.Backend.Commands
{
    public class RewardViaFyberAsyncCommand : BaseAsyncCommand
    {
        /// <summary>
        /// Response code treated as a transaction that is already settled.
        /// </summary>
        public const long ResponseCodeAlreadySettled = 400;

        [Inject]
        IBackend _backend;

        [Inject]
        IMainPlayer _mainPlayer;

        [Inject]
        IVideoAdsManager _adsManager;

        [Inject]
        ViewModelController _viewModelC;

        public bool Successful { get; private set; }

        public Coroutine RewardViaFyber(string transactionId, Dictionary<string, int> rewards)
        {
            return StartCoroutine(RewardViaFyberEnumerator(transactionId, rewards));
        }

        IEnumerator RewardViaFyberEnumerator(string transactionId, Dictionary<string, int> rewards)
        {
            var rewardViaFyber = new Fyber2Call(transactionId, rewards);

            yield return _backend.Request(rewardViaFyber);

            // Checked ahead of IsError, so a 400 response always takes this branch and sets
            // Successful to false, whatever IsError reports.
            if (rewardViaFyber.Response.ResponseCode == ResponseCodeAlreadySettled)
            {
                Successful = false;

                WooDebug.LogWarning("The given transaction id '" + transactionId + "' is aready settled.");
                yield break;
            }

            if (rewardViaFyber.IsError)
            {
                yield break;
            }

            var response = rewardViaFyber.ParseResponse();

            // Exact, case-sensitive comparison: "OK" would also count as unexpected.
            if (response.ResponseMessage != "ok")
            {
                WooDebug.LogWarning("Unexpected api response: " + response);
                yield break;
            }

            // Grants come from the caller's rewards map, not the response. For example, {"gold":
            // 5, "lives": 1} runs two transactions, 5 gold and 1 life.
            foreach (var reward in rewards)
            {
                switch (reward.Key)
                {
                    // Each known key runs the same three steps with its own RewardType and
                    // ResourceType; "lives" maps to ResourceType.Live.
                    case "gold":
                        _mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, reward.Value));
                        _adsManager.PersistRewardConsumption(RewardType.Gold);
                        TrackingCalls.TrackingCalls.TrackResourceIncrease("mainmenu", "video_ads", ResourceType.Gold, reward.Value, transactionId);
                        break;
                    case "coins":
                        _mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Coins, reward.Value));
                        _adsManager.PersistRewardConsumption(RewardType.Coins);
                        TrackingCalls.TrackingCalls.TrackResourceIncrease("mainmenu", "video_ads", ResourceType.Coins, reward.Value, transactionId); 
                        break;
                    case "lives":
                        _mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Lives, reward.Value));
                        _adsManager.PersistRewardConsumption(RewardType.Lives);
                        TrackingCalls.TrackingCalls.TrackResourceIncrease("mainmenu", "video_ads", ResourceType.Live, reward.Value, transactionId); 
                        break;
                    // Unknown keys are logged and skipped, while the remaining entries are still
                    // granted.
                    default:
                        WooDebug.LogWarning("Undefined outcome for given ads reward: " + reward.Key);
                        break;
                }
            }
        }
    }
}
