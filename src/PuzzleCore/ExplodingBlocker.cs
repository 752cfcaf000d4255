/*
 * Turns "e" items into swappable, trickling blockers that start unhittable. They become hittable
 * when the level is initialized, or 0.2 seconds after arriving. A hit records its time and, when
 * it comes from a match, also hits whatever sits at the blocker's own position. 0.1 seconds later
 * the hit spreads to every neighbour: other exploding blockers are hit in a chain, and other
 * neighbour-hittable entities are hit once. The per-blocker lastHitTime and the one-second window
 * stop two blockers from hitting each other back and forth.
 */
using UnityEngine;
namespace PuzzleCore
{
  public class ExplodingBlocker : Feature
  {
    [Inject]
    private Grid grid;

    [Inject]
    private HitEntity hitEntity;

    [Inject]
    private DelayedActionSystem delayedAction;

    [Inject]
    private Pool pool;

    [Inject]
    private Explosions explosions;

    private const float spreadDelay = 0.1f;
    /// <summary>
    /// The chain hits a blocker again only if its last hit is more than this many seconds old.
    /// </summary>
    private const float doubleSpreadPreventionInteval = 1f;
    private const float spawnHitDelay = 0.2f;

    private readonly AssetProxy<GameObject> hitEffectPrefab = AssetLoader.LoadLater("FX/fx_ice_break");
    
    public ExplodingBlocker()
    {
    }

    public void OnInitItem(Entity e)
    {
      if (e.definition == "e")
      {
        e.type = "ExplodingBlocker";
        e.blocking = true;
        // Stays unhittable until OnLevelInitialized or the delayed callback in OnEntityArrived
        // enables hitting.
        e.hitable = false;
        e.trickling = true;
        e.swappable = true;
        e.hitpoints = e.ParseConfiguration(1);
        e.colorRemover.targetable = true;
      }
    }

    public void OnLevelInitialized()
    {
      foreach(var e in pool.entities)
      {
        if(e.type == "ExplodingBlocker")
        {
          e.hittableByNeighbors = true;
          e.hitable = true;
        }
      }
    }

    public void OnEntityArrived(Entity subject)
    {
      if (subject.type == "ExplodingBlocker")
      {
        delayedAction.After(spawnHitDelay, delegate{
          subject.hittableByNeighbors = true;
          subject.hitable = true;
        });
        
      }
    }

    public void OnHit(Entity subject, Match match)
    {
      if(subject.type == "ExplodingBlocker")
      {
        // Stamped before the spread is scheduled, so neighbours' delayed Spread calls see this
        // hit. Example: A is hit at 5.0 and spreads to B at 5.1. B spreads back at 5.2, but 5.2 is
        // not later than 5.0 + 1, so A is not hit again.
        subject.explodingBlocker.lastHitTime = Engine.time;
        var pos = subject.gridPosition;
        // Only a match whose active entity is not itself an exploding blocker passes the hit on to
        // this same position.
        if(match != null && match.activeEntity.type != "ExplodingBlocker")
        {
          var otherExplodingBlocker = grid.GetItemIfValid(pos);
          if (otherExplodingBlocker != null && otherExplodingBlocker.type == "ExplodingBlocker"
            && Engine.time > (otherExplodingBlocker.explodingBlocker.lastHitTime + doubleSpreadPreventionInteval))
          {
            hitEntity.HitPosition(otherExplodingBlocker);
          }
          else
          {
            var otherHittableEntity = grid.GetHighestEntityIfValid(pos);
            if(otherHittableEntity != null && otherHittableEntity.hittableByNeighbors && otherHittableEntity.type != "ExplodingBlocker")
            {
              hitEntity.HitPosition(otherHittableEntity);
            }
          }
        }
        // The delegate reads subject.gridPosition when it runs, after the delay, not at hit time.
        delayedAction.After(spreadDelay, delegate {Spread(subject.gridPosition);});
        if (subject.view != null)
        {
          Obj.CreateGameObject(hitEffectPrefab, subject.view.gameObject);
        }
      }
    }

    public void Spread(IntVector2 pos)
    {
      foreach (var offset in grid.allDirections)
      {
        var neighbour = grid.GetItemIfValid(pos + offset);
        if (neighbour != null && neighbour.type == "ExplodingBlocker"
          && Engine.time > neighbour.explodingBlocker.lastHitTime + doubleSpreadPreventionInteval) // Start Explosion only when this not happened in last tick
        {
          hitEntity.HitPosition(neighbour);
        }
        else 
        {
          var blockingEntity = grid.GetHighestEntityIfValid(pos + offset);
          if (blockingEntity != null && blockingEntity.hittableByNeighbors && blockingEntity.type != "ExplodingBlocker")
            hitEntity.HitPosition(blockingEntity);
        }
      }
    }


    public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
    {
      brushGroups.AddSimpleBrushGroup(Layer.Item, "ExplodingBlocker", "e", true, FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField"));
    }

    public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
    {
      possibleObjectives.Add(new Objective { type = "ExplodingBlocker", autoAmount = true });
    }
  }
}
