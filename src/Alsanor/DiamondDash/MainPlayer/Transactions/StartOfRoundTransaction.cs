/*
 * Charges the cost of starting a round. It takes one unit of each enabled boost unless that boost
 * is unlimited, and one life unless lives are unlimited or the caller passed false for subtracting
 * lives. Boosts are charged before the life.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class StartOfRoundTransaction : MainPlayerModelTransaction
    {
        [Inject] private IBoostConfigurations _boostConfigurations;

        [Inject] private IMainPlayer _mainPlayer;

        private readonly List<BoostType> _enabledBoosts;
        private bool _shouldSubtractLives;

        public StartOfRoundTransaction(List<BoostType> enabledBoosts, bool shouldSubtractLives)
        {
            _enabledBoosts = enabledBoosts;
            _shouldSubtractLives = shouldSubtractLives;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            var hasLives = mainPlayer.Lives.HasEnough(1) || mainPlayer.Lives.IsUnlimited() || (!_shouldSubtractLives);

            Debug.Log("Start of Round: removing one life and one boost amount from: " + _enabledBoosts);

            // Each list entry is charged on its own, so a boost type listed twice costs two units
            // of its base boost.
            for (int i = 0; i < _enabledBoosts.Count; i++)
            {
                BoostType boostType = _enabledBoosts[i];
                Resource boostData = mainPlayer.GetBoostData(boostType.Base);
                if (!boostData.IsUnlimited())
                {
                    // No amount check is made here; the result at zero depends on Subtract.
                    boostData.Subtract(1);
                }
            }

            Resource livesData = mainPlayer.LivesData;
            // Passing false for shouldSubtractLives starts the round without touching lives, even
            // when lives are limited.
            if (!livesData.IsUnlimited() && _shouldSubtractLives)
            {
                livesData.Subtract(1);
            }
        }
    }
}
