/*
 * Turns entities defined as "d" into blocking, trickling, hit-blocking Dirt items that neighbours
 * can hit. In the level editor it either adds per-hitpoint Dirt brushes to an existing Gold or
 * DirtWithItem group, or registers its own brush group, and it offers an auto-amount objective.
 */
namespace PuzzleCore
{
  public class Dirt : Feature
  {
    [Inject]
    private LevelEditorViewConfig levelEditorViewConfig;

    public Dirt()
    {
    }

    public void OnInitItem(Entity e)
    {
      if (e.definition == "d")
      {
        e.type = "Dirt";
        e.blocking = true;
        e.hittableByNeighbors = true;
        e.trickling = true;
        e.hitpoints = e.ParseConfiguration(1);
        e.hitBlocking = true;
      }
    }

    public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
    {
      var goldBrushGroup = brushGroups.Find(e => e.name == "Gold" || e.name == "DirtWithItem");
      if (goldBrushGroup != null)
      {
        var sprites = this.levelEditorViewConfig.DirtHitpointsView.sprites;
        // One brush per hitpoint sprite, starting at index 1. Each brush is inserted at Count - 1,
        // so the group's last brush stays last: brushes [a, b, c] with three sprites become [a, b,
        // d1, d2, c].
        for (int i = 1; i < sprites.Length; i++)
        {
          goldBrushGroup.brushes.Insert(goldBrushGroup.brushes.Count - 1,
            new SimpleBrush(Layer.Item, "Dirt", "d", i.ToString(), sprites[i], FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField")));
        }
        return;
      }

      brushGroups.AddSimpleBrushGroup(Layer.Item, "Dirt", "d",
        FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField"));
    }

    public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
    {
      possibleObjectives.Add(new Objective { type = "Dirt", autoAmount = true });
    }
  }
}
