/*
 * Buys one boost optimistically. After a local balance check, it applies the purchase to the main
 * player and to tournament spend tracking, and only then confirms with the backend. A merged
 * request ends the coroutine with nothing further changed. A 400 response or any other error
 * removes the boost again and starts a game setup update. Only a confirmed purchase is tracked as
 * spend, replaces the boost state with the server's game state, and sets Successful.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.TrackingCalls;
using static Alsanor.DiamondDash.CoreGame.Models.BoostType;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Boosts
{
    public class BuyBoostAsyncCommand : BaseAsyncCommand
    {
        public bool Successful { get; private set; }

        public const long ResponseCodeUnsufficientResources = 400;

        [Inject] private IBoostConfigurations _boostConfigurations;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IBackend _backend;
        [Inject] private TournamentTracking _tournamentTracking;

        /// <summary>
        /// Returns the coroutine so callers can yield on it and read Successful afterwards; every
        /// early exit leaves Successful unset by this run.
        /// </summary>
        public Coroutine BuyBoost(TournamentMode tournamentMode, BaseType boostBaseType)
        {
            return StartCoroutine(BuyBoostEnumerator(tournamentMode, boostBaseType));
        }

        private IEnumerator BuyBoostEnumerator(TournamentMode tournamentMode, BaseType boostBaseType)
        {
            IMainPlayer mainPlayerModel = _mainPlayer;
            BoostConfiguration boostConfiguration = _boostConfigurations[boostBaseType];

            ResourceType resourceType = boostConfiguration.ResourceType;
            int boostPrice = boostConfiguration.Price;

            bool hasEnoughCurrency = mainPlayerModel.GetResource(resourceType).HasEnough(boostPrice);

            // With too little local balance the coroutine stops before any state change or backend
            // call.
            if (!hasEnoughCurrency)
            {
                yield break;
            }

            // Local state changes before the request is sent, which is why the failure branches
            // below must undo them with RemoveBoostTransaction.
            _mainPlayer.ExecuteTransaction(new BuyBoostTransaction(boostBaseType));
            _tournamentTracking.AddSpentCurrency(resourceType, tournamentMode, boostPrice);

            BuyBoostCall buyBoostCall = new BuyBoostCall(boostBaseType, _boostConfigurations[boostBaseType]);
            yield return _backend.Request(buyBoostCall);

            // This exit applies no rollback and no server state, so the local transaction and the
            // tracked tournament spend remain as they were applied.
            if (buyBoostCall.Response.WasMerged)
            {
                //buy was cancelled due a merged request
                yield break;
            }
            // Checked before IsError so that a 400 logs its own warning; both branches then undo
            // the purchase in the same way.
            if (buyBoostCall.Response.ResponseCode == ResponseCodeUnsufficientResources)
            {
                WooDebug.LogWarning("No enough remote resources for buying boost! " + boostBaseType);
                _mainPlayer.ExecuteTransaction(new RemoveBoostTransaction(boostBaseType));
                CommandFactory.Get<GameSetupUpdateCommand>().ExecuteAsync();
                yield break;
            }
 
            if (buyBoostCall.IsError)
            {
				_mainPlayer.ExecuteTransaction(new RemoveBoostTransaction(boostBaseType));
                CommandFactory.Get<GameSetupUpdateCommand>().ExecuteAsync();
                yield break;
            }

            TrackingCalls.TrackingCalls.TrackSpend("boost", boostBaseType.ToString(), 1, resourceType, boostPrice);

            // The server's game state is applied last and only on success, replacing the
            // optimistic local result.
            BuyBoostCall.GameState newGameState = buyBoostCall.ParseResponse();
            _mainPlayer.ExecuteTransaction(new UpdateBoostsAfterPurchaseTransaction(newGameState));
            Successful = true;
        }
    }
}
