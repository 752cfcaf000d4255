/*
 * Decides whether a game is a lucky game by comparing a random roll in [0,1] with a chance that
 * depends on the tournament mode and, in Weekly tournaments, the player's rank. Qualification
 * rounds do not get one unless the LuckyGame cheat is on.
 */
using Alsanor.DiamondDash.Cheats;

namespace Alsanor.DiamondDash.CoreGame.Models
{
    public class LuckyGameHelper
    {
        public LuckyGameHelper() {}

        public static bool ShouldEnableLuckyGame( TournamentMode tournamentMode, int playerWtRank, bool isQualificationRound )
        {
            return ShouldEnableLuckyGameInternal( tournamentMode, playerWtRank, isQualificationRound, UnityEngine.Random.value );
        }

        /// <summary>
        /// The roll is a parameter so the outcome can be fixed from outside; modes other than
        /// Weekly use a flat 0.2.
        /// </summary>
        public static bool ShouldEnableLuckyGameInternal ( TournamentMode tournamentMode, int playerWtRank, bool isQualificationRound, float randomizedValue )
        {
            if( Cheating.IsEnabled( Cheating.Cheat.LuckyGame ) )
            {
                return true;
            }

            return !isQualificationRound && ( tournamentMode == TournamentMode.Weekly ? randomizedValue <= GetWtThresholdInternal( playerWtRank ) : randomizedValue <= 0.2f );
        }

        /// <summary>
        /// Rank 1 or lower gets 0.1, ranks 2 and 3 get 0.2, and every other rank gets 0.25.
        /// </summary>
        public static float GetWtThresholdInternal( int playerWtRank )
        {
            if( playerWtRank <= 1 )
            {
                return 0.1f;
            }
            if( playerWtRank <= 3 )
            {
                return 0.2f;
            }

            return 0.25f;
        }
    }
}
