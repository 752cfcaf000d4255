/*
 * Handles the outcome of a video ad: on End it can first claim a coin reward from the backend and
 * then shows a reward popup, while Fail and Cancel only log and stop. ExecuteAsync runs Run with
 * the backend request enabled; callers of Run can turn it off through the last parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Commands;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public class ShowVideoAdRewardCommand : BaseAsyncCommand
    {
        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private IBackend _backend;

        private bool _isShowingAd;

        public Coroutine ExecuteAsync(ShowVideoAdCommand.ShowResult result, RewardType rewardType, int rewardQuantity)
        {
            return StartCoroutine(Run(result, rewardType, rewardQuantity));
        }

        public IEnumerator Run(ShowVideoAdCommand.ShowResult result, RewardType rewardType, int rewardQuantity, bool rewardViaFyber = true)
        {
            switch (result)
            {
                case ShowVideoAdCommand.ShowResult.End:
                {
                        if (rewardViaFyber)
                        {
                            WooDebug.Log("Ads callback: Finished ads movie");
                            var rewardViaFybeCommand = CommandFactory.Get<RewardViaFyberAsyncCommand>();
                            // The request key joins the current tick count with the user id, and
                            // the amount sent on this path is always the configured coin quantity,
                            // whatever rewardType and rewardQuantity say. Run yields on this
                            // request before building the popup.
                            yield return rewardViaFybeCommand.RewardViaFyber(string.Concat(DateTime.Now.Ticks, _backend.GetUserId()), new Dictionary<string, int>()
                            {
                                {"coins", DdConfiguration.Services.VideoAdsService.CoinsRewardQuantity}
                            });
                        }

                        //From Localization table
                        string headerText = L.Format("income_earned");
                        
                        // The subheader is built from the original quantity before the next line
                        // may zero it; for a type whose amount is hidden, a 5 still reaches the
                        // subheader text while the popup entry gets 0.
                        string subHeaderText = RewardTypeLocalizer.GetSubheaderText(rewardType, rewardQuantity);

                        rewardQuantity = RewardTypeLocalizer.ShowRewardAmountText(rewardType) ? rewardQuantity : 0;

                        yield return
                            _commandFactory
                                .Get<ShowAdOfferRewardPopupAsyncCommand>().ExecuteAsync(headerText, subHeaderText, new Dictionary
                                    <RewardType, int>() { { rewardType, rewardQuantity } }, true);

                        yield break;
                    }
                case ShowVideoAdCommand.ShowResult.Fail:
                case ShowVideoAdCommand.ShowResult.Cancel:
                {
                    WooDebug.Log("Ads callback: Aborted");
                    yield break;
                }
            }
        }
    }
}
