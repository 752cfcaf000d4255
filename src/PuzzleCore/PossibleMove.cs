/*
 * Data for a candidate swap: the two entities, a score and two matches.
 */
namespace PuzzleCore
{
    public class PossibleMove
    {
        public Entity origin;
        public Entity target;
        public float score;

        public Match match0;
        public Match match1;
    }
}
