/*
 * Offers the level editor one "Gem" objective for each color returned by
 * EntityColorExtensions.GetActualColors.
 */
using System.Collections.Generic;

namespace PuzzleCore
{
    public class GemObjective : Feature
    {
        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
            foreach (var color in EntityColorExtensions.GetActualColors())
            {
                possibleObjectives.Add(new Objective()
                {
                    color = color,
                    type = "Gem"
                });
            }
        }
    }
}
