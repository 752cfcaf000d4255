/*
 * Grants free boosts. It applies the boost deltas to the local player through a transaction,
 * records a funnel event, and then sends the same deltas to the backend in a MissionEoRCall,
 * waiting for the reply. The local grant happens before the request, and a failed request only
 * logs a warning without undoing the local change.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.GameTracking;
using RewardsDelta = Alsanor.DiamondDash.Backend.Calls.MissionEoRCall.RewardsDelta;

namespace Alsanor.DiamondDash.FreeBoostsGranting
{
    public class GrantFreeBoostsAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private IBackend _backend;

        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private IFunnelTracking _funnelTracking;
        
        public IEnumerator Run(RewardsDelta delta)
        {
            // Only the five boost deltas are copied into a fresh RewardsDelta, so any other fields
            // of the input keep their defaults in both the transaction and the call.
            RewardsDelta rewardsDelta = new RewardsDelta
            {
                BombBoostsDelta = delta.BombBoostsDelta,
                TimeBoostsDelta = delta.TimeBoostsDelta,
                ColorBoostsDelta = delta.ColorBoostsDelta,
                BlackHoleBoostsDelta = delta.BlackHoleBoostsDelta,
                SuperCubeBoostsDelta = delta.SuperCubeBoostsDelta
            };

            _mainPlayer.ExecuteTransaction(new FreeBoostsGrantingTransaction(rewardsDelta));
            _funnelTracking.TrackFreeGiftBoost();
            
            MissionEoRCall grantCall = new MissionEoRCall(rewardsDelta);
            yield return _backend.Request(grantCall);

            // IsError is checked only after the yielded request has finished.
            if (grantCall.IsError)
            {
                Debug.LogWarning("Grant free boosts: Error sending backend call.");
            }
        }
    }
}
