/*
 * Picks the center gem of a color splash and gathers the gems it recolors. Center candidates are
 * gems at least ColorSplashBorderPadding cells from every edge that are not assigned to a boost.
 * Collection grows outward one distance step at a time from the center. It trims random gems from
 * the last step so the total never exceeds a target count drawn from the balance data.
 */
using System.Collections.Generic;
using System.Linq;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using InputController = Alsanor.DiamondDash.CoreGame.Ingame.Input.InputController;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash
{
    public class ColorSplashBoostModel : Model
    {
        public const int ColorSplashBorderPadding = 1;
        [Inject] private Grid _grid;
        [Inject] private BoostSystem _boostSystem;

        public ColorSplashBoostModel() : base()
        {
        }

        public Entity GetTargetEntity()
        {
            // Can return null when no gem passes the filter. The controller then falls back to the
            // tapped gem.
            return BoardAccessor.GetRandomValidGem(_grid, BorderPaddedNonBoostedGem);
        }

        public List<Entity> CollectAffectedEntities(ColorSplashBoostBalanceData balanceData, IntVector2 position, Entity trigger)
        {
            var affectedEntities = new List<Entity>();
            var itemInCenter = _grid.GetItem(position);
            // The max is exclusive, so a 20–28 range yields a target from 20 to 27.
            var maxEntities = UnityEngine.Random.Range(balanceData.MinGemsToPaint, balanceData.MaxGemsToPaint);

            // An empty center cell falls back to the tapped entity. The center itself counts only
            // when its type is "Gem".
            if (itemInCenter == null)
            {
                itemInCenter = trigger;
            }

            if (itemInCenter.type == "Gem")
            {
                affectedEntities.Add(itemInCenter);
            }

            int distance = 1;
            // The search stops at the larger grid dimension, so a sparse board can return fewer
            // gems than the target.
            var maxIterations = (_grid.size.x > _grid.size.y) ? _grid.size.x : _grid.size.y;
            while (affectedEntities.Count < maxEntities && distance <= maxIterations)
            {
                var neighbours = BoardAccessor.GetNeighbourGemsOfGemByDistance(_grid, itemInCenter, distance).ToList();
                // Random neighbours are dropped until they fit the remaining room. For example,
                // with a target of 20, 15 collected and 9 at this distance, 4 are removed and 5
                // added, reaching 20 and ending the loop.
                while (affectedEntities.Count + neighbours.Count - maxEntities > 0)
                {
                    neighbours.RemoveAt(UnityEngine.Random.Range(0, neighbours.Count));
                }
                affectedEntities.AddRange(neighbours);
                distance++;
            }

            UnityEngine.Debug.Log("[SPLASH] TINT candidate count is : " + affectedEntities.Count + " - Target count: " + maxEntities);
            return affectedEntities;
        }

        /// <summary>
        /// Example: on a grid 8 wide, x must be between 1 and 6 inclusive; the same rule applies to
        /// y against the height.
        /// </summary>
        private bool BorderPaddedNonBoostedGem(Entity e)
        {
            return e.type == InputController.GemEntity && _boostSystem.IsGemNotAssignedToBoost(e) &&
                    e.gridPosition.x >= ColorSplashBorderPadding &&
                   e.gridPosition.x <= _grid.size.x - 1 - ColorSplashBorderPadding &&
                   e.gridPosition.y >= ColorSplashBorderPadding &&
                   e.gridPosition.y <= _grid.size.y - 1 - ColorSplashBorderPadding;
        }
    }

}
