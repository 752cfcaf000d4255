/*
 * Turns "G" items into blocking, trickling, hit-blocking Granite and adds a Granite brush group
 * and an auto-amount objective to the level editor. OnInitItem leaves hittableByNeighbors
 * untouched.
 */
namespace PuzzleCore
{
    public class Granite : Feature
    {
        public Granite()
        {
        }

        public void OnInitItem(Entity e)
        {
            if (e.definition == "G")
            {
                e.type = "Granite";
                e.blocking = true;
                e.trickling = true;
                e.hitpoints = e.ParseConfiguration(1);
                e.hitBlocking = true;
            }
        }

        public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
        {
            brushGroups.AddSimpleBrushGroup(Layer.Item, "Granite", "G");
        }

        public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
        {
            possibleObjectives.Add(new Objective { type = "Granite", autoAmount = true });
        }
    }
}
