/*
 * Sets up "S" items like static blockers that also block supergem propagation. It adds a
 * level-editor group of per-hitpoint brushes, allowed on BackgroundField or HeatField and under
 * Ice, plus an auto-amount objective.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
  public class StrongStaticBlocker : Feature
  {
    [Inject]
    private LevelEditorViewConfig levelEditorViewConfig;

    public StrongStaticBlocker()
    {
    }

    public void OnInitItem(Entity e)
    {
      if (e.definition == "S")
      {
        e.type = "StrongStaticBlocker";
        e.blocking = true;
        e.blockSupergemPropagation = true;
        e.hittableByNeighbors = true;
        e.trickling = false;
        e.hitpoints = e.ParseConfiguration(1);
      }
    }

    public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
    {
      var brushes = new List<ABrush>();

      // Index 0 gets no brush and serves as the group icon below; three sprites give brushes "1"
      // and "2".
      for (int hitpoints = 1; hitpoints < LevelEditorSprites.Length; hitpoints++)
      {
        var sprite = LevelEditorSprites[hitpoints];
        var brush = new SimpleBrush(Layer.Item, "StrongStaticBlocker", "S", hitpoints.ToString(), sprite,
          FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField", "HeatField"), FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed, "Ice"));
        brushes.Add(brush);
      }

      // The group name is built from the runtime type name, so a subclass would get its own name.
      var brushGroup = new BrushGroup(GetType().Name + " BrushGroup", LevelEditorSprites[0], brushes);
      brushGroups.Add(brushGroup);
    }

    /// <summary>
    /// Read from the config on every access, so each loop pass fetches the array again.
    /// </summary>
    private Sprite[] LevelEditorSprites { get { return levelEditorViewConfig.strongStaticBlockerHitpointsView.sprites; } }

    public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
    {
      possibleObjectives.Add(new Objective { type = "StrongStaticBlocker", autoAmount = true });
    }
  }
}
