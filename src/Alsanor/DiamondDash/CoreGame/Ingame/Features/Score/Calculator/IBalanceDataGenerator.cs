/*
 * Produces a BalanceData value, the same type that IScoreCalculator.ApplyBalanceData accepts.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;

public interface IBalanceDataGenerator
{
    BalanceData Process();
}
