/*
 * Scores a group by multiplying its size by FrenzyCoinMultiplier and rounding up.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode
{
	public class FrenzyCoinGemGroupCalculator : BaseCalculator, IScoreCalculator
	{
		public virtual int Process(int groupSize, CalculationMode mode = CalculationMode.Default)
		{
			// Example: 3 gems × 2.3 = 6.9, which gives 7. ApplyBalanceData must run first.
			return (int)Mathf.Ceil(groupSize * Data.FrenzyCoinMultiplier);
		}
	}
}
