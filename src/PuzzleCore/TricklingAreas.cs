/*
 * Holds the grid's trickling areas. MakeDefault builds one self-contained area spanning the grid,
 * trickling Down with Up as reverse; e.g. size 9x9 gives bounds (0,0) to (8,8).
 */
namespace PuzzleCore {
    public class TricklingAreas {

        public TricklingArea[] areas;

        public TricklingAreas ()
        {
        }

        public static TricklingAreas MakeDefault (IntVector2 size)
        {
            var tricklingAreas = new TricklingAreas ();
            tricklingAreas.areas = new TricklingArea[] {
                new TricklingArea () {
                    bound = new IntBound () {
                        min = new IntVector2 (0, 0),
                        max = new IntVector2 (size.x - 1, size.y - 1)
                    },
                    direction = Direction.Down,
                    reverseDirection = Direction.Up,
                    SelfContained = true
                }
            };
            return tricklingAreas;
        }
    }
}
