/*
 * Makes non-trickling ">" blockers grow. After a move, once entities settle, one random
 * interactable Gem next to a growing blocker is replaced by a new one. A running count and two
 * flags, set by OnMoveMade and OnEntityDestroyed, decide whether growth happens. A move that
 * destroys a growing blocker suppresses growth. Each new blocker also raises the target of an
 * auto-amount objective.
 */
using UnityEngine;

namespace PuzzleCore
{
  public class GrowingStaticBlocker : Feature
  {
    [Inject]
    private Pool pool;

    [Inject]
    private Grid grid;

    [Inject]
    private Round round;

    [Inject]
    private Events events;

    [Inject]
    private ViewFactory viewFactory;

    /// <summary>
    /// Reused buffer that FindTarget refills on each call.
    /// </summary>
    private readonly EntityList targets = new EntityList();
    /// <summary>
    /// Only these four orthogonal neighbours count as adjacent for growth.
    /// </summary>
    private readonly IntVector2[] neighborOffset = new IntVector2[]
    {
      new IntVector2( 0,-1),
      new IntVector2(-1, 0),
      new IntVector2( 1, 0),
      new IntVector2( 0, 1)
    };

    private bool madeMove;
    private bool hitGrowingBlocker;
    /// <summary>
    /// Number of growing blockers on the grid: counted at level start, lowered on destruction,
    /// raised on creation.
    /// </summary>
    private int currentAmount;

    public GrowingStaticBlocker()
    {
    }

    public void OnInitItem(Entity e)
    {
      if (e.definition == ">")
      {
        e.type = "GrowingStaticBlocker";
        e.layer = Layer.Item;
        e.blocking = true;
        e.hittableByNeighbors = true;
        e.trickling = false;
        e.hitpoints = e.ParseConfiguration(1);
      }
    }

    public void OnLevelInitialized()
    {
      currentAmount = grid.items.Find(i => i != null
        && i.type == "GrowingStaticBlocker").Count;
    }

    public void OnEntityDestroyed(Entity e)
    {
      if(e.type == "GrowingStaticBlocker")
      {
        hitGrowingBlocker = true;
        currentAmount--;
      }
    }

    public void OnMoveMade()
    {
      madeMove = true;
      hitGrowingBlocker = false;
    }

    public void OnEntitiesSettled()
    {
      // Growth needs a move made with no growing blocker destroyed since, a round still playing,
      // and at least one growing blocker left.
      if (hitGrowingBlocker || !madeMove || !round.playing || currentAmount <= 0)
      {
        return;
      }

      var replacedEntity = FindTarget();
      if (replacedEntity == null)
      {
        return;
      }

      pool.DestroyEntity(replacedEntity);

      if (replacedEntity.view != null)
      {
        Obj.Destroy(replacedEntity.view);
      }

      // The replacement takes the gem's position and grid target. It then goes through the
      // InitItem event, so OnInitItem gives it the ">" settings before its view is built.
      CreateNewGrowingBlocker(replacedEntity);
      UpdateObjective();

      hitGrowingBlocker = false;
      // Clearing madeMove limits growth to one blocker per move.
      madeMove = false;
    }

    private Entity FindTarget()
    {
      targets.Set(e => e.type == "Gem" && e.canInteract && HasGrowingBlockerNeighbour(e));

      if (targets.Count == 0)
      {
        return null;
      }

      return targets.Random();
    }

    private bool HasGrowingBlockerNeighbour(Entity entity)
    {
      foreach (var offset in neighborOffset)
      {
        var neighbour = grid.GetItemIfValid(entity.gridPosition + offset);
        if (neighbour != null && neighbour.type == "GrowingStaticBlocker")
        {
          return true;
        }
      }

      return false;
    }

    private void CreateNewGrowingBlocker(Entity replacedEntity)
    {
      var newSB = pool.CreateEntity();
      newSB.layer = Layer.Item;
      newSB.definition = ">";
      newSB.position = replacedEntity.position;
      newSB.move.target = replacedEntity.gridPosition;

      events.InitItem(newSB);
      viewFactory.Create(newSB);

      currentAmount++;
    }

    private void UpdateObjective()
    {
      var objective = round.objectiveProgress.Find(o => o.type == "GrowingStaticBlocker");
      if (objective != null && objective.autoAmount)
        objective.targetAmount++;
    }

    public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
    {
      brushGroups.AddSimpleBrushGroup(Layer.Item, "GrowingStaticBlocker", ">");
    }

    public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
    {
      possibleObjectives.Add(new Objective { type = "GrowingStaticBlocker", autoAmount = true });
    }
  }
}
