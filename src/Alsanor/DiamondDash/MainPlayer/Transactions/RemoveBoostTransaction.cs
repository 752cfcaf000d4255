/*
 * Takes one unit of a boost from the player when at least one is held. The log line and the
 * decrement happen only in that case, so this transaction does not push the count below zero.
 */
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class RemoveBoostTransaction : MainPlayerModelTransaction
    {
        [Inject] private IMissionsManager _missionsManager;
        [Inject] private IBoostConfigurations _boostConfigurations;

        private readonly BoostType.BaseType _boostType;

        public RemoveBoostTransaction(BoostType.BaseType boostType)
        {
            _boostType = boostType;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Resource boostData = mainPlayer.GetBoostData(_boostType);

            // A count of zero or less skips both the log and the decrement, leaving the player
            // unchanged. The unlimited state is not consulted here.
            if (boostData.Amount > 0)
            {
                Debug.Log("Removing 1 boost {0} transaction".Fmt(_boostType));
                boostData.Add(-1);
            }
        }
    }
}
