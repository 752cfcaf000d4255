/*
 * Turns matches into bombs or a cross remover at the active entity's cell. Blocks with a total
 * line length under 5 give bomb argument 3, and four entities give argument 2. Five entities give
 * a cross remover whatever the line count. Trigger handling is passed to CrossRemover.
 */
using UnityEngine;

namespace PuzzleCore
{
    class BombMineCross : Feature
    {
        [Inject]
        private Bomb bomb;

        [Inject]
        private CrossRemover crossRemover;

        [Priority(-100)]
        public bool OnProcessMatch(Match match)
        {
            if (match.blockCount > 0 && match.totalLineLength < 5)
            {
                bomb.Create(match.activeEntity.gridPosition, 3);
                return true;
            }

            if (match.entitiesInLines == 4)
            {
                bomb.Create(match.activeEntity.gridPosition, 2);
                return true;
            }

            // Unlike BombFirecrackerCross, lineCount is not checked, so five entities across two
            // lines also qualify.
            if (match.entitiesInLines == 5)
            {
                crossRemover.Create(match.activeEntity.gridPosition);
                return true;
            }

            return false;
        }

        public bool OnTrigger(Entity e, TriggerType type)
        {
            return crossRemover.OnTrigger(e, type);
        }
    }
}
