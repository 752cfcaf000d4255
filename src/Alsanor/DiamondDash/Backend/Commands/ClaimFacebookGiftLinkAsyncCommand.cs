/*
 * Claims a Facebook gift link with the backend and shows the player the outcome.
 * ClaimFacebookGiftLink starts a coroutine that sends a ClaimFacebookGiftCall through the injected
 * backend. A request error shows the offline popup and ends the coroutine. Otherwise the parsed
 * status picks the path. An accepted gift is mapped from its gift type to a RewardType, applied to
 * the main player as a transaction and shown in a reward popup. Expired and already-claimed gifts
 * each show an error popup, and an unrecognized status or gift type throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Commands
{
    public class ClaimFacebookGiftLinkAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        IBackend _backend;

        [Inject]
        IMainPlayer _mainPlayer;

        [Inject]
        CommandFactory _commandFactory;

        public bool Successful { get; private set; }

        /// <summary>
        /// Returns the started coroutine so a caller can yield on it; by default a timed-out
        /// request uses DiscardFromQueue.
        /// </summary>
        public Coroutine ClaimFacebookGiftLink(FacebookGetGiftLinkCommand.FbGiftLink giftLink, TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.DiscardFromQueue)
        {
            return StartCoroutine(ClaimFacebookGiftLinkEnumerator(giftLink, timeoutBehaviourType));
        }

        IEnumerator ClaimFacebookGiftLinkEnumerator(FacebookGetGiftLinkCommand.FbGiftLink giftLink, TimeoutBehaviourType timeoutBehaviourType)
        {
            var claimFbGift = new ClaimFacebookGiftCall(giftLink);

            WooDebug.Log("[FB] GiftLink: claiming 1");

            yield return _backend.Request(claimFbGift, timeoutBehaviourType);
            
            // ParseResponse is reached only after this check, so an errored call is never parsed.
            if (claimFbGift.IsError)
            {
                yield return _commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
                
                yield break;
            }

            WooDebug.Log("[FB] GiftLink: claiming 2");
            
            var response = claimFbGift.ParseResponse();

            switch (response.ClaimStatus)
            {
                case ClaimFacebookGiftCall.Status.Accepted:

                    RewardType type;
                    // Each GiftType has a RewardType of the same name. The default throws before
                    // any transaction or popup, so an unknown gift type grants nothing.
                    switch (response.Type)
                    {
                        case ClaimFacebookGiftCall.GiftType.Life:
                            type = RewardType.Lives;
                            break;
                        case ClaimFacebookGiftCall.GiftType.Coins:
                            type = RewardType.Coins;
                            break;
                        case ClaimFacebookGiftCall.GiftType.Gold:
                            type = RewardType.Gold;
                            break;
                        case ClaimFacebookGiftCall.GiftType.Bomb:
                            type = RewardType.Bomb;
                            break;
                        case ClaimFacebookGiftCall.GiftType.Time:
                            type = RewardType.Time;
                            break;
                        case ClaimFacebookGiftCall.GiftType.Color:
                            type = RewardType.Color;
                            break;
                        case ClaimFacebookGiftCall.GiftType.Sort:
                            type = RewardType.Sort;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

					ClaimFacebookGiftCall.GiftType responseType = response.Type;
					// Picks the plural key suffix: an Amount of 1 gives an empty suffix and 3
					// gives "_pl". A Coins gift of 3 therefore builds the key "income_coins_pl"
					// from the lower-cased enum name.
					string declination = response.Amount > 1 ? "_pl" : string.Empty;
					string subtitle    = $"income_{responseType.ToString().ToLower()}{declination}";

					// The resources are granted before the reward popup is awaited, so the grant
					// happens however the popup ends.
					_mainPlayer.ExecuteTransaction(new RecieptGiftLinkTransaction(response.Type, response.Amount));
                    WooDebug.Log("[FB] GiftLink: claimed " + response.ClaimStatus);

                    // The popup's reward dictionary holds one entry: the mapped RewardType and the
                    // claimed amount.
                    yield return _commandFactory.Get<ShowRewardPopupAsyncCommand>().ExecuteAsync(
						L.Format("income_gift"),
						L.Format(subtitle, response.Amount),
						new Dictionary<RewardType, int>() { { type, response.Amount } },
						true,
						true
                    );
                    break;

                // Expired and already-accepted claims differ only in the label key shown.
                case ClaimFacebookGiftCall.Status.NotAvailable:

                    WooDebug.Log("[FB] GiftLink: claimed " + response.ClaimStatus);

                    yield return _commandFactory.Get<ShowPopupAsyncCommand>().ExecuteAsync(
                        L.Format("gift_expired_text_label"),
                        PopupType.ErrorCrying);
                    break;

                case ClaimFacebookGiftCall.Status.AlreadyAccepted:

                    WooDebug.Log("[FB] GiftLink: claimed " + response.ClaimStatus);

                    yield return _commandFactory.Get<ShowPopupAsyncCommand>().ExecuteAsync(
                        L.Format("gift_already_received_label"),
                        PopupType.ErrorCrying);
                    break;

                default:

                    throw new ArgumentOutOfRangeException();
            }

        }
    }
}
