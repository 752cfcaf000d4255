/*
 * Enumerates cell kinds in a tournament list: main and other player cells with numbered variants,
 * plus ad, sale and Facebook login cells.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;

public enum TournamentCellType
{
    MainPlayer,
    MainPlayer1,
    MainPlayer2,
    MainPlayer3,
    Player,
    Player1,
    Player2,
    Player3,
    Ad,
    Sale,
    FacebookLogin
}
