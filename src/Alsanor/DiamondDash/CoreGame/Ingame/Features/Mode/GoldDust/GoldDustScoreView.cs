/*
 * Shows raw points as whole gold dust units, with a progress bar for the fraction toward the next
 * unit.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.FrenzyCoin;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.GoldDust
{
	public class GoldDustScoreView : CoinScoreView
	{
		[SerializeField] private Image _progressBar;

		public override void UpdateScore(int newScore)
		{
			float fraction;
			int goldDustScore;
			GoldDustGemGroupCalculator.ConvertScoreToGoldDustScore(newScore, out fraction, out goldDustScore);
			// Example: 250 points shows 2 and fills the bar to 0.5.
			base.UpdateScore(goldDustScore);
			_progressBar.fillAmount = fraction;
		}
	}
}
