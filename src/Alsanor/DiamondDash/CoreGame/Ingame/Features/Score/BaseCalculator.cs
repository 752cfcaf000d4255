/*
 * Holds the balance data that calculators read and a mode multiplier that is 1 unless a subclass
 * overrides it.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score
{
    public abstract class BaseCalculator
    {
        /// <summary>
        /// Stays null until ApplyBalanceData is called.
        /// </summary>
        protected BalanceData Data;

        public void ApplyBalanceData(BalanceData data)
        {
            Data = data;
        }

        protected virtual float GetModeMultiplier(CalculationMode mode)
        {
            return 1;
        }
    }
}
