/*
 * Enumerates team battle charm kinds; Round is 0 and therefore the default value.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;

public enum TeamBattleCharm
{
    Round,
    Boost,
    Daily
}
