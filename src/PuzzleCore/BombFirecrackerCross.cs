/*
 * Builds on the firecracker rules: matches with blocks and under 5 in total line length create a
 * bomb with argument 2, and four-entity matches create one with argument 1. A single straight line
 * of exactly five creates a cross remover. Triggers go to CrossRemover.
 */
using UnityEngine;

namespace PuzzleCore
{
    class BombFirecrackerCross : Feature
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
                bomb.Create(match.activeEntity.gridPosition, 2);
                return true;
            }

            if (match.entitiesInLines == 4)
            {
                bomb.Create(match.activeEntity.gridPosition, 1);
                return true;
            }

            // Five entities spread over more than one line fall through and return false.
            if (match.entitiesInLines == 5 && match.lineCount == 1)
            {
                crossRemover.Create(match.activeEntity.gridPosition);
                return true;
            }

            return false;
        }

        public bool OnTrigger(Entity e, TriggerType type)
        {
            // The CrossRemover result is returned unchanged.
            return crossRemover.OnTrigger(e, type);
        }
    }
}
