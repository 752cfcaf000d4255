/*
 * Chooses between the common score result screen and the team battle one.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult;

public enum ScoreResultScreenType
{
    Common,
    TeamBattle
}
