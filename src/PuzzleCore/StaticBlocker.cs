/*
 * Turns "s" items into non-trickling static blockers that neighbours can hit. It builds a
 * level-editor group with one brush per hitpoint sprite, placeable on BackgroundField or HeatField
 * and under Ice covers, and offers an auto-amount objective.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
  public class StaticBlocker : Feature
  {
    [Inject]
    private LevelEditorViewConfig levelEditorViewConfig;

    public StaticBlocker()
    {
    }

    public void OnInitItem(Entity e)
    {
      if (e.definition == "s")
      {
        e.type = "StaticBlocker";
        e.blocking = true;
        e.hittableByNeighbors = true;
        e.trickling = false;
        e.hitpoints = e.ParseConfiguration(1);
      }
    }

    public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
    {
      var brushes = new List<ABrush>();

      // Sprite 0 gets no brush. With four sprites the brushes are "1", "2" and "3", each passing
      // its number as the configuration string.
      for (int hitpoints = 1; hitpoints < LevelEditorSprites.Length; hitpoints++)
      {
        var sprite = LevelEditorSprites[hitpoints];
        var brush = new SimpleBrush(Layer.Item, "StaticBlocker", "s", hitpoints.ToString(), sprite,
          FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField", "HeatField"), FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed, "Ice"));
        brushes.Add(brush);
      }

      // The group icon comes from a separate config sprite, not from the hitpoint sprites.
      var brushGroup = new BrushGroup(GetType().Name + " BrushGroup", levelEditorViewConfig.staticBlockerBrushGroupSprite, brushes);
      brushGroups.Add(brushGroup);
    }

    public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
    {
      possibleObjectives.Add(new Objective { type = "StaticBlocker", autoAmount = true });
    }

    private Sprite[] LevelEditorSprites { get { return levelEditorViewConfig.staticBlockerHitpointsView.sprites; } }
  }
}
