/*
 * Enumerates tournament kinds; Count is 3, the number of real modes declared before it.
 */
using System.Runtime.CompilerServices;

namespace Alsanor.DiamondDash;

public enum TournamentMode
{
    Weekly,
    GlobalTournament,
    TeamBattle,
    Count
}
