/*
 * Keeps the board supplied with at least two removable gem groups. A group list that arrives while
 * nothing is moving and the flow is playing triggers ResolveGroupIssue if it holds fewer than two
 * groups. That method copies one gem's sprite and color onto a random neighbour of the first
 * size-2 group it finds.
 */
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Gems
{
    public class NoGroupResolver : Feature
    {
        private const int MIN_NUM_GROUPS = 2;

        [Inject] private Grid _grid;
        [Inject] private GemSystem _gemSystem;
        [Inject] private ViewFactory _viewFactory;
        [Inject] private MoveSystem _moveSystem;
        [Inject] private DiamondDashFlow _flow;

        public void OnProcessGemGroupList(System.Collections.Generic.List<GemGroup> listGroups)
        {
            // Always a bit later, to be sure all previous gem group processes are done!
            if (_moveSystem.HasMovingEntities)
            {
                return;
            }

            if (!_flow.IsPlaying)
            {
                return;
            }

            // Example: an empty list or a list with one group triggers the resolver. Two or more
            // groups leave the board unchanged.
            if (listGroups.Count < MIN_NUM_GROUPS)
            {
                // At least two groups!!!
                ResolveGroupIssue();
            }
        }

        public void ResolveGroupIssue()
        {
            // groups must contain at least 2 items
            const int lookupGroupSize = 2;

            // Scans row by row from y = 0, and column by column within each row. It stops at the
            // first item whose size-2 group has any neighbour gem, so at most one gem changes per
            // call.
            for (var y = 0; y < _grid.size.y - 1; y++)
            // minus 1 because gem groups are always created with the actual item on its right side
            {
                for (var x = 0; x < _grid.size.x; x++)
                {
                    var item = _grid.GetItem(x, y);
                    if (item != null)
                    {
                        // A null result means no group of the lookup size can be assembled from
                        // this item, and the scan moves on.
                        var gemGroup = _gemSystem.AssembleGemGroupWithSize(item, lookupGroupSize);
                        if (gemGroup != null)
                        {
                            var surroundingGems = BoardAccessor.GetNeighbourGemsOfGemGroup(_grid, gemGroup, false);

                            if (surroundingGems != null && surroundingGems.Count > 0)
                            {
                                // The neighbour set is turned into a list so that Random can pick
                                // one entry from it.
                                ConvertToGroupItem(item,
                                    GemGroupController.CreateEntityListFromHashList(surroundingGems).Random());
                                return;
                            }
                        }
                    }
                }
            }
            // Reached only when no item in the scanned rows yields such a group with neighbours.
            // The board is left unchanged in that case.
            Debug.LogWarning(">>> NO-GROUP-RESOLVER: Impossible to solve the group issue!");
        }

        private void ConvertToGroupItem(Entity groupItem, Entity newGroupItem)
        {
            // Only the sprite index and color are copied; the entity keeps its id. Its view is
            // refreshed so the change shows at once.
            Debug.Log(">>> NO-GROUP-RESOLVER: Entity " + newGroupItem.id + " converted to group item!");

            newGroupItem.spriteIndex = groupItem.spriteIndex;
            newGroupItem.color = groupItem.color;
            newGroupItem.view.UpdateSprite();
            newGroupItem.view.UpdateView();
        }
    }
}
