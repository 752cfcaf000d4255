/*
 * Combines queued backend calls into a single merge request and applies that request's game-state
 * reply to the player. RunMergeCalls drains the given queue. Mergeable calls fold their data into
 * one MergeCall and are marked as processed, while other calls keep their relative order after it.
 * RunUpdateGameStateResponse later copies a successful merge response into the main player through
 * one transaction.
 */
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;

namespace Alsanor.DiamondDash.Commands
{
    public class MergeBackendCallsCommand : BaseCommand
    {
        [Inject] private IMainPlayer _mainPlayer;

        public BackendCallContainers RunMergeCalls(BackendCallContainers backendCallContainers)
        {
            Debug.Log("Merging backend calls");
       

            var result = new BackendCallContainers();
            if (backendCallContainers.Count == 0)
            {
                // With an empty input the result is empty too, and no merge call is created.
                return result;
            }

            var mergeCall = new MergeCall();
            // The merge container is added first so it is sent before every non-mergeable call
            // kept below.
            result.Add(new BackendCallContainer(mergeCall, TimeoutBehaviourType.KeepInQueue));

            while (backendCallContainers.Count > 0)
            {
                var current = backendCallContainers[0];
                // The loop always takes the front item, so the input container is empty when the
                // method returns and the original order is kept.
                backendCallContainers.RemoveAt(0);

                if (current.Call.Mergable)
                {
                    current.Call.Merge(mergeCall);
                    // The call is flagged as merged and marked processed so its own waiting code
                    // sees it as handled without a separate request. StartOfRoundUpdateCommand,
                    // for example, checks WasMerged and stops.
                    current.Call.Response.WasMerged = true;
                    current.MarkAsProcessed();
                }
                else
                {
                    result.Add(current);
                }
            }

            // Level and experience are stamped after the loop, so they reflect the player at merge
            // time and not when each call was queued.
            mergeCall.CurrentLevel = _mainPlayer.Level;
            mergeCall.CurrentXp = _mainPlayer.Experience;

            if (mergeCall.IsEmpty())
            {
                // The merge container was added first, so Dequeue drops it when nothing was folded
                // into it and only the non-mergeable calls remain.
                result.Dequeue();
            }

            return result;
        }
        
        public void RunUpdateGameStateResponse(MergeCall mergeCall)
        {
            // Unsuccessful responses are ignored, so the player keeps its local values.
            if (mergeCall.Response.Successful)
            {
                var response = mergeCall.ParseResponse();
                var data = new UpdateFromGameStateTransaction.GameState
                {
                    Level             = response.CurrentLevel,
                    Experience        = response.CurrentXp,
                    Lives             = response.CurrentLives,
                    AllTimeHighscore  = response.AllTimeHighscore,
                    WeekHighscore     = response.WeekHighscore,
                    Gold              = response.CurrentGold,
                    Coins             = response.CurrentCoins,
                    BombBoosts        = response.BombBoosts,
                    TimeBoosts        = response.TimeBoosts,
                    ColorSplashBoosts = response.ColorBoosts,
                    BlackHoleBoosts   = response.BlackHoleBoosts,
                    SuperCubeBoosts   = response.SuperCubeBoosts
                };
                _mainPlayer.ExecuteTransaction(new UpdateFromGameStateTransaction(data, "Merge call"));
            }
        }
    }
}
