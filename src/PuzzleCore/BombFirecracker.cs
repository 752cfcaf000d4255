/*
 * Creates a bomb at the active entity's cell from a match. A match with blocks and total line
 * length under 5 gets argument 2; otherwise a match of exactly four entities gets argument 1.
 */
using UnityEngine;

namespace PuzzleCore
{
    class BombFirecracker : Feature
    {
        [Inject]
        private Bomb bomb;

        [Priority(-100)]
        public bool OnProcessMatch(Match match)
        {
            if (match.blockCount > 0 && match.totalLineLength < 5)
            {
                bomb.Create(match.activeEntity.gridPosition, 2);
                return true;
            }
            
            // Checked after the block case, so a match meeting both conditions gets only the
            // argument-2 bomb.
            if (match.entitiesInLines == 4)
            {
                bomb.Create(match.activeEntity.gridPosition, 1);
                return true;
            }

            return false;
        }
    }
}
