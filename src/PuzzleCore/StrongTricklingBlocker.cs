/*
 * Turns "ß" items into trickling blockers that neighbours can hit and that block supergem
 * propagation. It registers a single editor brush, allowed on BackgroundField or HeatField and
 * under Ice, plus an auto-amount objective.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
  public class StrongTricklingBlocker : Feature
  {
    [Inject]
    private LevelEditorViewConfig levelEditorViewConfig;

    public StrongTricklingBlocker()
    {
    }

    public void OnInitItem(Entity e)
    {
      if (e.definition == "ß")
      {
        e.type = "StrongTricklingBlocker";
        e.blocking = true;
        e.hittableByNeighbors = true;
        e.trickling = true;
        e.blockSupergemPropagation = true;
        e.hitpoints = e.ParseConfiguration(1);
      }
    }
    public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
    {
      var brushes = new List<ABrush>();
      // There is only one brush, and it has an empty configuration string. The same sprite serves
      // as both the brush image and the group icon.
      var brush = new SimpleBrush(Layer.Item, "StrongTricklingBlocker", "ß", string.Empty, levelEditorViewConfig.strongTricklingBlockerSprite,
          FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField", "HeatField"), FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed, "Ice"));
      brushes.Add(brush);
      var brushGroup = new BrushGroup("StrongTricklingBlocker BrushGroup", levelEditorViewConfig.strongTricklingBlockerSprite, brushes);
      brushGroups.Add(brushGroup);
    }

    public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
    {
      possibleObjectives.Add(new Objective { type = "StrongTricklingBlocker", autoAmount = true });
    }
  }
}
