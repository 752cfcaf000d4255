/*
 * Turns entities whose definition is "b" into background fields. These block water and take their
 * hitpoints from the first configuration value. The file also adds the matching level-editor brush
 * and an objective whose target amount is filled in automatically.
 */
using System.Collections.Generic;

namespace PuzzleCore
{
	public static class EntityBackgroundFieldExtensions
	{
		public static bool IsBackgroundField(this Entity e)
		{
			// Null-tolerant, so a grid lookup that found nothing simply yields false.
			return e != null && e.type == "BackgroundField";
		}
	}

	
	public class BackgroundField : Feature
	{
		[Inject]
		private LevelEditorViewConfig levelEditorViewConfig;
		[Inject]
		private Round round;

		public void OnInitField(Entity e)
		{
			if (e.definition == "b")
			{
				e.type = "BackgroundField";

				e.hitpoints = e.ParseConfiguration(0);
				e.blockWater = true;
			}
		}

		[Priority(100)]
		public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			brushGroups.AddSimpleBrushGroup(Layer.Field, "BackgroundField", "b"); // no filter rules
		}

		public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
		{
			possibleObjectives.Add(new Objective
			{
				type = "BackgroundField",
				autoAmount = true
			});
		}
	}
}
