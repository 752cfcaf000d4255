using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.Utils
{
    /// <summary>
    /// General util class for cell solely due to avoid nasty copy over same logics twice
    /// </summary>
    public class BaseCellUtils
    {
        /// <summary>
        /// Maps a rank and player kind to the sprite set for a leaderboard cell, so every cell type
        /// picks backgrounds the same way.
        /// </summary>
        public static TournamentCellSprites.TournamentCellSpriteMapping GetCellBackgrounds(int rank, bool isMainPlayer, TournamentCellSprites cellSprites)
        {
            TournamentCellType typeToSet = TournamentCellType.Player;
            // Ranks below 1 also count as top here and would shift the index by zero or less.
            bool isInTop = rank <= 3;
                
            //Determine the type of the cell (Not interest about position) -> necessary for setting the background image
            if (isMainPlayer)
            {
                typeToSet = TournamentCellType.MainPlayer;
            }

            //Determine position (1. 2. 3. Place or other)
            //Get according position type
            if (isInTop)
            {
                //Get position of this item and alter it accoring the rank of our player
                var positionOfTypeToSet = System.Array.IndexOf(System.Enum.GetValues(typeToSet.GetType()), typeToSet);

                // Relies on the enum declaring the three top-rank variants right after each base
                // type, in order. For example, MainPlayer at index k with rank 2 picks the value
                // at index k + 2.
                var posToSet = positionOfTypeToSet + rank;
                typeToSet = (TournamentCellType) System.Enum.GetValues(typeToSet.GetType()).GetValue(posToSet);
            }

            //Get mapping according to type
            return cellSprites.GetCellSpriteMapping(typeToSet);
        }
    }
}
