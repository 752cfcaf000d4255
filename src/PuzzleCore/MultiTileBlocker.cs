/*
 * Turns "m" covers into blockers grouped with every connected "m" cover. A group is removed only
 * when the hitpoints of all its tiles add up to zero or less. At level start, each tile not yet in
 * a group starts a flood fill that builds its group. The item under each tile has its trickling,
 * double-tap, interaction, spawn and matching flags saved in lockedComponents and switched off.
 * When a tile is destroyed, those saved flags return to the covered item 0.4 seconds later and it
 * is added to the arriving set.
 */
using System.Collections.Generic;
using System.Linq;

namespace PuzzleCore
{
  public class MultiTileBlocker : Feature
  {
    [Inject]
    private Pool pool;

    [Inject]
    private Grid grid;

    [Inject]
    private ArrivingSystem arrivingSystem;

    private List<Group> groups = new List<Group>();

    public MultiTileBlocker()
    {
    }

    public void OnInitCover(Entity e)
    {
      if (e.definition == "m")
      {
        e.type = "MultiTileBlocker";
        e.blocking = true;
        e.hitBlocking = true;
        e.hittableByNeighbors = true;
        e.trickling = false;
        // Tiles stay on the board at zero hitpoints; OnHit removes the whole group instead.
        e.destroyOnZeroHitpoints = false;
        e.hitpoints = e.ParseConfiguration(0);
      }
    }

    public void OnLevelInitialized()
    {
      foreach(var e in pool)
      {
        if (e.type == "MultiTileBlocker")
        {
          
          // Skips tiles already reached by an earlier flood fill, so each connected area gets
          // exactly one Group.
          if(!groups.Any(g => g.Contains(e)))
          {
            var group = new Group();
            FillFrom(e, group);
            groups.Add(group);
          }
          var coveredItem = grid.GetItem(e.gridPosition);
          if (coveredItem != null)
          {
            // Holds the covered item's original flags so OnEntityDestroyed can restore them
            // through CopyComponents.
            e.lockedComponents = new Entity();
            CopyComponents(coveredItem, e.lockedComponents);
            coveredItem.trickling = false;
            coveredItem.triggerByDoubleTapping = false;
            coveredItem.interactable = false;
            coveredItem.possibleSpawnPosition = false;
            coveredItem.matchable = false;
          }
        }
      }
    }

    /// <summary>
    /// Recursive flood over all directions; group.Contains stops cycles. The start tile is added
    /// first if it is not yet in the group.
    /// </summary>
    private void FillFrom(Entity e, Group group)
    {
      if (!group.Contains(e))
      {
        group.tiles.Add(e);
        e.multiTileBlocker.group = group;
      }
      foreach (var offset in grid.allDirections)
      {
        var pos = e.gridPosition + offset;
        var neighbour = grid.GetCoverIfValid(pos);
        if (neighbour != null && neighbour.type == "MultiTileBlocker" && !group.Contains(neighbour))
        {
          group.tiles.Add(neighbour);
          neighbour.multiTileBlocker.group = group;
          FillFrom(neighbour, group);
        }
      }
    }

    public void OnHit(Entity e, Match match)
    {
      // Group hitpoints are a sum: tiles with 2, 1 and 0 hitpoints give 3, so nothing is removed
      // until the total falls to zero or below. A tile with a nonzero timeToRemove does not start
      // the removal again.
      if(e.type == "MultiTileBlocker" && e.multiTileBlocker.group.hitpoints <= 0 && e.timeToRemove == 0)
      {
        foreach (var tile in e.multiTileBlocker.group.tiles)
        {
          tile.RemoveAnimated();
        }
      }
    }

    public void OnEntityDestroyed(Entity entity)
    {
      if (entity.type == "MultiTileBlocker")
      {
        var coveredItem = grid.GetItem(entity.gridPosition);
        if (coveredItem != null)
        {
          // The delay runs on the covered item. The callback then restores flags from the
          // destroyed tile's lockedComponents and ensures the item is in arrivingEntities.
          coveredItem.After(0.4f, e =>
          {
            CopyComponents(entity.lockedComponents, coveredItem);
            arrivingSystem.arrivingEntities.Ensure(coveredItem);
          });
        }
      }
    }

    private void CopyComponents(Entity source, Entity target)
    {
      target.trickling = source.trickling;
      target.triggerByDoubleTapping = source.triggerByDoubleTapping;
      // Reads canInteract and canMatch from the source but writes interactable and matchable on
      // the target.
      target.interactable = source.canInteract;
      target.possibleSpawnPosition = source.possibleSpawnPosition;
      target.matchable = source.canMatch;
    }

    public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
    {
      brushGroups.AddSimpleBrushGroup(Layer.Cover, "MultiTileBlocker", "m", FilterRule.Create(Layer.Item, null, FilterRule.Type.NotAllowed, "Dirt", "StaticBlocker", "StrongTricklingBlocker", "StrongStaticBlocker"),
      FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField", "HeatField"), FilterRule.Create(Layer.Item, "o", FilterRule.Type.IsEmpty));
    }

    public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
    {
      possibleObjectives.Add(new Objective { type = "MultiTileBlocker", autoAmount = true });
    }

    public class Group
    {
      public List<Entity> tiles = new List<Entity>();

      public int hitpoints
      {
        get
        {
          return tiles.Sum(e => e.hitpoints);
        }
      }

      public bool Contains(Entity e)
      {
        return tiles.Contains(e);
      }
    }
  }
}
