/*
 * Describes a barrier at a column x and/or row y, chosen by waitX and waitY, with lists of path
 * ids marked as waiting or turned.
 */
using System.Collections.Generic;

namespace PuzzleCore
{
    public class FluidTricklingBarrier
    {
        public bool isNew;
        public bool waitX;
        public int x;
        public bool waitY;
        public int y;
        public List<int> waitingIds = new List<int>();
        public List<int> turnedIds = new List<int>();

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the waitingIds check applies only to the x
        /// test. Any path whose pos.y equals y counts as reached while waitY is set.
        /// </summary>
        public bool DidReached(FluidPath path, IntVector2 pos)
        {
            return
                !waitingIds.Contains(path.id) &&
                waitX && pos.x == x || waitY && pos.y == y;
        }

        /// <summary>
        /// Copies only the coordinates being waited on, then clears isNew.
        /// </summary>
        public void SetBarrierPosition(IntVector2 pos)
        {
            if (waitX)
            {
                x = pos.x;
            }

            if (waitY)
            {
                y = pos.y;
            }

            isNew = false;
        }
    }
}
