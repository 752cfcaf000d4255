/*
 * Scores a group size under a CalculationMode that defaults to Default; balance data is supplied
 * separately through ApplyBalanceData.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

public interface IScoreCalculator
{
    void ApplyBalanceData(BalanceData data);
    int Process(int groupSize, CalculationMode mode = CalculationMode.Default);
}
