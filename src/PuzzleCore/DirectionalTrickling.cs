/*
 * Works out which way items flow, either from the axis of a move between two cells or from
 * spawners found by searching along rows and columns. OnComputeDirection picks a search order from
 * the move. SearchSpawnersToward tries each direction through the grid's SearchTowards helper,
 * using SearchMethod to judge each field. The level editor hooks rotate a spawner's direction on
 * tap and expose the trickling mode as a dropdown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
    [RequiresFeatures(typeof(TricklingSystem))]
    public class DirectionalTrickling : Feature
    {
        [Inject] private Grid grid;
        [Inject] private Spawner spawner;
        [Inject] private Round round;
        [Inject] private Configuration configuration;
        [Inject] private Events events;

        /// <summary>
        /// Reads and writes the current level's config, so round.currentLevel must be set before it
        /// is used.
        /// </summary>
        private TricklingMode TricklingMode
        {
            get => round.currentLevel.tricklingConfig.tricklingMode;
            set => round.currentLevel.tricklingConfig.tricklingMode = value;
        }

        /// <summary>
        /// Created once in the constructor and reused by every search.
        /// </summary>
        private readonly Func<int, int, Alsanor.Coroutines.OptionalResult<Direction>> searchMethod;

        public DirectionalTrickling()
        {
            searchMethod = SearchMethod;
        }

        /// <summary>
        /// Maps each of the four directions to its opposite; None or any other value throws
        /// ArgumentException.
        /// </summary>
        public static Direction Reverse(Direction dir)
        {
            switch (dir)
            {
                case Direction.Down: return Direction.Up;
                case Direction.Up: return Direction.Down;
                case Direction.Right: return Direction.Left;
                case Direction.Left: return Direction.Right;
                default: throw new ArgumentException("Cannot reverse invalid direction " + dir);
            }
        }

        [Default(Direction.Down)]
        public Direction OnComputeDirection(IntVector2 from, IntVector2 to)
        {
            // In swipeDirection mode the result follows the move itself; in any other mode it is
            // looked up from spawners.
            var ignoreSpawner = TricklingMode == TricklingMode.swipeDirection;
            Direction direction = Direction.None;
            // Each branch handles one axis-aligned move. Its search starts opposite to the move,
            // then goes along it, then in the two perpendicular directions. A diagonal move or
            // from equal to to matches no branch.
            if (from.x == to.x && from.y > to.y)
            {
                if (ignoreSpawner)
                {
                    direction = Direction.Down;
                }
                else
                {
                    // For example, from (3,5) to (3,2) gives Down in swipe mode; otherwise it
                    // gives the first spawner direction found searching Up, then Down, Left and
                    // Right from (3,5).
                    direction = SearchSpawnersToward(grid.fields, from.x, from.y, Direction.Up, Direction.Down, Direction.Left, Direction.Right);
                }
            }
            else if (from.x == to.x && from.y < to.y)
            {
                if (ignoreSpawner)
                {
                    direction = Direction.Up;
                }
                else
                {
                    direction = SearchSpawnersToward(grid.fields, from.x, from.y, Direction.Down, Direction.Up, Direction.Left, Direction.Right);
                }
            }
            else if (from.x < to.x && from.y == to.y)
            {
                if (ignoreSpawner)
                {
                    direction = Direction.Right;
                }
                else
                {
                    direction = SearchSpawnersToward(grid.fields, from.x, from.y, Direction.Left, Direction.Right, Direction.Up, Direction.Down);    
                }
            }
            else if (from.x > to.x && from.y == to.y)
            {
                if (ignoreSpawner)
                {
                    direction = Direction.Left;
                }
                else
                {
                    direction = SearchSpawnersToward(grid.fields, from.x, from.y, Direction.Right, Direction.Left, Direction.Up, Direction.Down);    
                }
            }

            // None comes from a non-axis move or from searches that found nothing.
            if (direction == Direction.None)
            {
                direction = Direction.Down;
                Debug.LogWarning("Could not resolve any direction, defaulting to Down");
            }

            return direction;
        }

        /// <summary>
        /// Returns the first result other than None, following the order of searchDirections; it
        /// returns None when all fail or the list is empty. Despite its name, fromY is simply the
        /// start cell's y.
        /// </summary>
        public Direction SearchSpawnersToward(Entity[,] fields, int x, int fromY, params Direction[] searchDirections)
        {
            Direction direction = Direction.None;
            foreach (var searchDirection in searchDirections)
            {
                direction = fields.SearchTowards(x, fromY, searchDirection, searchMethod, Direction.None);
                if (direction != Direction.None) break;
            }

            return direction;
        }

        /// <summary>
        /// A spawning field yields its spawner's direction, and an empty field yields
        /// Direction.None. Any other field yields an empty OptionalResult.
        /// </summary>
        private Alsanor.Coroutines.OptionalResult<Direction> SearchMethod(int x, int y)
        {
            Entity field = grid.fields[x, y];
            if (field.IsSpawning())
            {
                return field.spawning.direction;
            }
            else if (field.IsEmpty())
            {
                return Direction.None;
            }

            return Alsanor.Coroutines.OptionalResult.None;
        }

        public void OnLevelEditorTapEntity(Entity e)
        {
            // Only entities with a view and spawning data are rotated, but the view rotation below
            // runs for every tap.
            if (e != null && e.view != null && e.spawning != null)
            {
                // Cycles Down to Left, Left to Up, Up to Right; Right and None fall to the default
                // and become Down.
                switch (e.spawning.direction)
                {
                    case Direction.Down:
                        e.spawning.direction = Direction.Left; break;
                    case Direction.Up:
                        e.spawning.direction = Direction.Right; break;
                    case Direction.Left:
                        e.spawning.direction = Direction.Up; break;
                    case Direction.None:
                    default:
                        e.spawning.direction = Direction.Down; break;
                }
                // The configuration string becomes the sprite index followed by the spawner's text
                // for the new direction.
                e.configuration = e.spriteIndex + spawner.DirectionToString(e.spawning.direction);
            }

            spawner.RotateViewFromDirection(e);
        }
        
        public void OnLevelEditorExtendAdditionalConfigView(LevelEditorAdditionalConfigView configView, VerticalLayoutGroup layout)
        {
            if (round.IsLevelConfigLoaded())
            {
                // The names are sorted, so dropdown indices refer to this sorted array, not to
                // enum order; parsing falls back to resolveSpawner.
                var choices = Enum.GetNames(typeof(TricklingMode));
                Array.Sort(choices);
                var dropdown = configView.CreateDropdown(layout.gameObject, choices);
                dropdown.value = Array.IndexOf(choices, TricklingMode.ToString());
                dropdown.onValueChanged.AddListener(value => TricklingMode = EnumUtil.Parse<TricklingMode>(choices[value], TricklingMode.resolveSpawner, false));
            }
        }
    }
}
