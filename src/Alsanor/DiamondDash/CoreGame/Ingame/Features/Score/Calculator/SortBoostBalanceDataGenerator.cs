/*
 * Balance generator that takes the default generator's values and overrides a few multipliers
 * depending on platform and screen orientation.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator {
    public class SortBoostBalanceDataGenerator : DefaultBalanceDataGenerator {

        #region DefaultBalanceDataGenerator Extension

        public override BalanceData Process() {
            BalanceData balanceData = base.Process();
            // WebGL is checked first, so it wins even in landscape; only the remaining case,
            // neither WebGL nor landscape, also raises the big-group multiplier.
            if (DiamondDash.Utils.ScreenFormatDetectionHelper.IsWebGL()) {
                balanceData.ScoreMediumGroupMultiplier = 2.5f;
                balanceData.MagicFireMultiplier = 3.5f;
            } else if (DiamondDash.Utils.ScreenFormatDetectionHelper.IsLandscape()) {
                balanceData.ScoreMediumGroupMultiplier = 2.0f;
                balanceData.MagicFireMultiplier = 2.75f;
            } else {
                balanceData.ScoreBigGroupMultiplier = 4.5f;
                balanceData.ScoreMediumGroupMultiplier = 2.5f;
                balanceData.MagicFireMultiplier = 4.25f;
            }
            // BalanceData is a struct, so the edits apply only to this returned copy.
            return balanceData;
        }

        #endregion DefaultBalanceDataGenerator Extension
    }

}
