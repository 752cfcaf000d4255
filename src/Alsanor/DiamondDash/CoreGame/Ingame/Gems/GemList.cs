/*
 * Collects gems from a grid, either around a position or along a straight or diagonal line from
 * it. Each Add method clears the list first, so the list holds only the result of the last query.
 * AddGem drops nulls, entities without a view, and types other than "Gem". Upward reads stop below
 * row size.y - 1, while downward reads reach row 0.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems
{
    public class GemList : List<Entity>
    {
        private Grid _grid;

        public GemList(Grid grid) : this(grid, 0)
        {
        }

        public GemList(Grid grid, int capacity) : base(capacity)
        {
            _grid = grid;
        }

        /// <summary>
        /// Adds the up to eight neighbours in this order: x-1, x+1, y-1, y+1, then (x-1,y+1),
        /// (x+1,y+1), (x-1,y-1), (x+1,y-1). For example, in a 7 by 8 grid with center (0,6), only
        /// (1,6), (0,5) and (1,5) pass the bounds checks, because y+1 = 7 is not below 7.
        /// </summary>
        public void AddCenterGems(IntVector2 centerPosition)
        {
            Clear();

            if (centerPosition.x - 1 >= 0)
            {
                AddGem(_grid.GetItem(centerPosition.x - 1, centerPosition.y));
            }

            if (centerPosition.x + 1 < _grid.size.x)
            {
                AddGem(_grid.GetItem(centerPosition.x + 1, centerPosition.y));
            }

            if (centerPosition.y - 1 >= 0)
            {
                AddGem(_grid.GetItem(centerPosition.x, centerPosition.y - 1));
            }

            // The y+1 checks compare against size.y - 1, so the top row index size.y - 1 is never
            // read. For a height of 8, y+1 must be 6 or less.
            if (centerPosition.y + 1 < _grid.size.y - 1)
            {
                AddGem(_grid.GetItem(centerPosition.x, centerPosition.y + 1));
            }

            if (centerPosition.y + 1 < _grid.size.y - 1 && centerPosition.x - 1 >= 0)
            {
                AddGem(_grid.GetItem(centerPosition.x - 1, centerPosition.y + 1));
            }

            if (centerPosition.y + 1 < _grid.size.y - 1 && centerPosition.x + 1 < _grid.size.x)
            {
                AddGem(_grid.GetItem(centerPosition.x + 1, centerPosition.y + 1));
            }

            if (centerPosition.y - 1 >= 0 && centerPosition.x - 1 >= 0)
            {
                AddGem(_grid.GetItem(centerPosition.x - 1, centerPosition.y - 1));
            }

            if (centerPosition.y - 1 >= 0 && centerPosition.x + 1 < _grid.size.x)
            {
                AddGem(_grid.GetItem(centerPosition.x + 1, centerPosition.y - 1));
            }
        }

        public void AddVerticalUp(IntVector2 startPosition)
        {
            Clear();
            // Reads from y+1 up to size.y - 2, nearest first. A start at row 6 in a height-8 grid
            // adds nothing.
            for (int y = startPosition.y + 1; y < _grid.size.y - 1; y++)
            {
                AddGem(_grid.GetItem(startPosition.x, y));
            }
        }

        public void AddVerticalDown(IntVector2 startPosition)
        {
            Clear();
            // Reads from y-1 down to row 0 inclusive, nearest first. The start cell itself is
            // excluded.
            for (int y = startPosition.y - 1; y >= 0; y--)
            {
                AddGem(_grid.GetItem(startPosition.x, y));
            }
        }

        public void AddHorizontalLeft(IntVector2 startPosition)
        {
            Clear();
            for (int x = startPosition.x - 1; x >= 0; x--)
            {
                AddGem(_grid.GetItem(x, startPosition.y));
            }
        }

        public void AddHorizontalRight(IntVector2 startPosition)
        {
            Clear();
            for (int x = startPosition.x + 1; x < _grid.size.x; x++)
            {
                AddGem(_grid.GetItem(x, startPosition.y));
            }
        }

        public void AddDiagonalUpperLeft(IntVector2 startPosition)
        {
            Clear();
            // Both coordinates step together, and the loop stops at the first bound hit. For
            // example, a start of (2,3) in a 7 by 8 grid yields (1,4) and (0,5), then stops at x =
            // -1.
            for (int x = startPosition.x - 1, y = startPosition.y + 1; x >= 0 && y < _grid.size.y - 1; x--, y++)
            {
                AddGem(_grid.GetItem(x, y));
            }
        }

        public void AddDiagonalUpperRight(IntVector2 startPosition)
        {
            Clear();
            for (int x = startPosition.x + 1, y = startPosition.y + 1; x < _grid.size.x && y < _grid.size.y - 1; x++, y++)
            {
                AddGem(_grid.GetItem(x, y));
            }
        }

        public void AddDiagonalLowerLeft(IntVector2 startPosition)
        {
            Clear();
            // The loop stops when either x or y drops below 0, whichever comes first.
            for (int x = startPosition.x - 1, y = startPosition.y - 1; x >= 0 && y >= 0; x--, y--)
            {
                AddGem(_grid.GetItem(x, y));
            }
        }

        public void AddDiagonalLowerRight(IntVector2 startPosition)
        {
            Clear();
            for (int x = startPosition.x + 1, y = startPosition.y - 1; x < _grid.size.x && y >= 0; x++, y--)
            {
                AddGem(_grid.GetItem(x, y));
            }
        }

        /// <summary>
        /// The type is compared against the literal "Gem", the same string that GemSpriteView
        /// checks.
        /// </summary>
        public void AddGem(Entity gem)
        {
            if(gem == null)
            {
                return;
            }
            
            if(gem.HasView() && gem.type == "Gem")
            {
                this.Add(gem);
            }
        }
    }
}
