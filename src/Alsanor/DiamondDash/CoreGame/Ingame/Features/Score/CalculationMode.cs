/*
 * Selects how IScoreCalculator.Process scores a group; Default is that parameter's default
 * argument.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

public enum CalculationMode
{
    Default,
    FireMode
}
