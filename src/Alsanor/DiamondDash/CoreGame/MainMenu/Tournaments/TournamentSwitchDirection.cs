/*
 * Gives the direction for switching tournaments: previous or next.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;

public enum TournamentSwitchDirection
{
    Previous,
    Next
}
