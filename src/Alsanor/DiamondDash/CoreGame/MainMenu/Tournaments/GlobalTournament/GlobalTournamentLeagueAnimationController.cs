/*
 * Forwards league progression playback, with the given league index, to the global tournament root
 * assigned in the Inspector.
 */
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.EndOfTournament;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GlobalTournamentLeagueAnimationController : MonoBehaviour
    {
        public GlobalTournamentRoot _gtRoot;

        public void PlayLeagueProgression(int leagueIndex)
        {
            _gtRoot.PlayLeagueProgression(leagueIndex);
        }
    }
}
