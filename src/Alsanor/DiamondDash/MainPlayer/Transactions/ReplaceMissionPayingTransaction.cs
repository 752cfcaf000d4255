/*
 * Charges coins to replace a mission. The same amount is reported to the missions progress tracker
 * as coins spent, so spend-coins missions advance by what was paid.
 */
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Utils;
using UnityEngine;
using MissionType = Alsanor.DiamondDash.Missions.MissionType;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class ReplaceMissionPayingTransaction : MainPlayerModelTransaction
    {
        /// <summary>
        /// Must be injected before Execute runs, because it is dereferenced without a null check.
        /// </summary>
        [Inject] private IMissionsManager _missionsManager;

        private readonly int _coinsAmount;

        public ReplaceMissionPayingTransaction(int coinsAmount)
        {
            _coinsAmount = coinsAmount;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("Replace mission transaction for {0} coins".Fmt(_coinsAmount));
            // No balance check is done here; whether a shortfall is allowed depends on Subtract.
            mainPlayer.CoinsData.Subtract(_coinsAmount);
            _missionsManager.ProgressTracker.TrackProgress(MissionType.MissionCoinsSpend, _coinsAmount);
        }
    }
}
