/*
 * Buys lives with gold. It checks the local gold balance, applies BuyLifeTransaction locally, then
 * sends BuyLifeCall to the backend. On success it applies the server's lives state, tracks the
 * spend and sets Successful. A merged request, a 400 response or an error ends the coroutine
 * early, with Successful left false.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Boosts
{
    public class BuyLifeAsyncCommand : AsyncCommand
    {
        public bool Successful { get; private set; }

        public const long ResponseCodeUnsufficientResources = 400;
        [Inject] private readonly CommandFactory _commandFactory;
        [Inject] private readonly IMainPlayer _mainPlayer;
        [Inject] private readonly IBackend _backend;

        private const ResourceType Currency = ResourceType.Gold;

        public override IEnumerator Run()
        {
            IMainPlayer mainPlayerModel = _mainPlayer;

            // The same literals 3 and 5 appear in this check, in the local transaction, in the
            // backend call and in the spend tracking, so a change must be made in every one of
            // these places.
            bool hasEnoughCurrency = mainPlayerModel.GetResource(ResourceType.Gold).HasEnough(3);
            if (!hasEnoughCurrency)
            {
                yield break;
            }

            // The local purchase is applied before the request; none of the early exits below
            // touch it again.
            _mainPlayer.ExecuteTransaction(new BuyLifeTransaction(ResourceType.Gold, 3, 5));
            BuyLifeCall buyLifeCall = new BuyLifeCall(3, 5);
            yield return _backend.Request(buyLifeCall);

            if (buyLifeCall.Response.WasMerged)
            {
                //buy was cancelled due a merged request
                yield break;
            }
            if (buyLifeCall.Response.ResponseCode == ResponseCodeUnsufficientResources)
            {
                WooDebug.LogWarning("No enough remote resources for buying lives! ");
                yield break;
            }
            if (buyLifeCall.IsError)
            {
                yield break;
            }

            // The lives state from the server response is applied only after the merge, 400 and
            // error checks have all passed.
            BuyLifeCall.GameState newGameState = buyLifeCall.ParseResponse();
            _mainPlayer.ExecuteTransaction(new UpdateLivesAfterPurchaseTransaction(newGameState));

            TrackingCalls.TrackingCalls.TrackSpend("life", "life", 5, ResourceType.Gold, 3);
            Successful = true;
        }
    }
}
