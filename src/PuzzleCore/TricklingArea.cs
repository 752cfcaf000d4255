/*
 * A rectangular region of the grid with its own trickle direction, plus the state that alternates
 * which diagonal neighbour fills an empty cell. Two counters are kept: one advanced by real moves
 * and one by prediction passes. ResetDiagonalPredictions syncs the prediction counter to the real
 * one before each trickle. The parity of the selected counter picks the secondary direction and
 * the first diagonal candidate, and geometry helpers test overlap and containment and merge
 * bounds.
 */
using UnityEngine;

namespace PuzzleCore {
    public class TricklingArea {
        public IntBound bound;
        public Direction direction;
        public Direction reverseDirection;
        /// <summary>
        /// Only meaningful after EvaluateSecondaryDirection has run for the current pass.
        /// </summary>
        Direction secondaryDirection;
        int diagonalDirection;
        int predictionDiagonalDirection;

        /// <summary>
        /// Reused buffer: each GetDiagonalPositions call overwrites it and returns the same array,
        /// so callers must read both cells before the next call.
        /// </summary>
        IntVector2[] possiblePosition = new IntVector2 [2];

        public bool SelfContained { get; set; }

        public TricklingArea ()
        {
        }

        public Direction GetSecondaryDirection (bool useDiagonalDirection)
        {
            if (useDiagonalDirection) {
                return secondaryDirection;
            } else {
                // Without the diagonal, the result is fixed: Left for vertical areas and Up for
                // horizontal ones.
                return direction == Direction.Up || direction == Direction.Down ? Direction.Left : Direction.Up;
            }
        }

        public void ResetArea ()
        {
            diagonalDirection = 0;
            predictionDiagonalDirection = 0;
        }

        public void ResetDiagonalPredictions ()
        {
            predictionDiagonalDirection = diagonalDirection;
        }

        public void EvaluateSecondaryDirection (bool actuallyMoveEntity)
        {
            switch (direction) {
            case Direction.Up:
            case Direction.Down:
            default:
                // Example: with a counter of 3 (odd) a Down area gets Right; with 4 it gets Left.
                secondaryDirection = GetDiagonalDirection (actuallyMoveEntity) % 2 == 0 ? Direction.Left : Direction.Right;
                    
                break;
            case Direction.Right:
            case Direction.Left:    
                secondaryDirection = GetDiagonalDirection (actuallyMoveEntity) % 2 == 0 ? Direction.Up : Direction.Down;
                    
                break;    
            }
        }

        /// <summary>
        /// Returns the two diagonal neighbours one step along dir; e.g. pos (2,5) with Down gives
        /// (1,4) and (3,4).
        /// </summary>
        public IntVector2[] GetDiagonalPositions (IntVector2 pos, Direction dir)
        {
            switch (dir) {
            case Direction.Up:
                possiblePosition [0] = new IntVector2 (pos.x - 1, pos.y + 1);
                possiblePosition [1] = new IntVector2 (pos.x + 1, pos.y + 1);
                break;
            case Direction.Down:
                possiblePosition [0] = new IntVector2 (pos.x - 1, pos.y - 1);
                possiblePosition [1] = new IntVector2 (pos.x + 1, pos.y - 1);
                    
                break;
            case Direction.Right:
                possiblePosition [0] = new IntVector2 (pos.x + 1, pos.y + 1);
                possiblePosition [1] = new IntVector2 (pos.x + 1, pos.y - 1);
                    
                break;
            case Direction.Left:   
                possiblePosition [0] = new IntVector2 (pos.x - 1, pos.y + 1);
                possiblePosition [1] = new IntVector2 (pos.x - 1, pos.y - 1);
                    
                break;    
            default:
                    
                possiblePosition [0] = new IntVector2 (pos.x - 1, pos.y + 1);
                possiblePosition [1] = new IntVector2 (pos.x + 1, pos.y + 1);
                break;    
            }
            return possiblePosition;
        }

        /// <summary>
        /// True selects the counter for real moves, false the prediction counter.
        /// </summary>
        public int GetDiagonalDirection (bool actuallyMoveEntity)
        {
            return actuallyMoveEntity ? diagonalDirection : predictionDiagonalDirection;
        }

        public void SetDiagonalDirection (bool actuallyMoveEntity)
        {
            if (actuallyMoveEntity) {
                diagonalDirection++;
            } else {
                predictionDiagonalDirection++;
            }
        }

        public bool Intersects (TricklingArea area)
        {
            // Strict comparisons: areas that only share an edge coordinate, such as one with max.x
            // 4 and another with min.x 4, do not count as intersecting.
            return !(area.bound.min.x >= this.bound.max.x || area.bound.min.y >= this.bound.max.y || area.bound.max.x <= this.bound.min.x || area.bound.max.y <= this.bound.min.y);
        }

        public void Merge (TricklingArea area)
        {
            var otherBounds = area.bound;
            // Grows this bound to the smallest rectangle enclosing both; the other area's
            // direction is ignored.
            this.bound.min = new IntVector2 (Mathf.Min (otherBounds.min.x, this.bound.min.x), Mathf.Min (otherBounds.min.y, this.bound.min.y));
            this.bound.max = new IntVector2 (Mathf.Max (otherBounds.max.x, this.bound.max.x), Mathf.Max (otherBounds.max.y, this.bound.max.y));
        }

        public bool IsContained (TricklingArea area)
        {
            return IsInside (this, area);
        }

        public bool Contains (TricklingArea area)
        {
            return IsInside (area, this);
        }

        bool IsInside (TricklingArea inside, TricklingArea container)
        {
            // Inclusive on every side, so an area contains an identical one.
            return container.bound.min.x <= inside.bound.min.x && container.bound.min.y <= inside.bound.min.y && container.bound.max.x >= inside.bound.max.x && container.bound.max.y >= inside.bound.max.y;
        }

        public override string ToString ()
        {
            return string.Format ("Area :{0} -> {1}", bound, direction);
        }
    }
}
