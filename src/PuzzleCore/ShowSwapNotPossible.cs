/*
 * Plays a blocked-swap animation on an interactive, swappable entity that has a view, using a clip
 * suffixed with the move offset such as "_1,0" and falling back to the generic clip.
 */
namespace PuzzleCore
{
	public class ShowSwapNotPossible : Feature
	{
		public void OnShowEntityIsNotSwappableTo(Entity entity, IntVector2 to)
		{
			if (entity.canInteract && entity.swappable && entity.view != null)
			{
				var animation = Animations.SwapBlocked + "_" + GetDirection(entity.gridPosition, to);
				if (!entity.view.HasAnimation(animation))
				{
					animation = Animations.SwapBlocked;
				}
				entity.view.PlayAnimation(animation, true);
			}
		}

		private string GetDirection(IntVector2 pos, IntVector2 to)
		{
			var dif = to - pos;
			return dif.x + "," + dif.y;
		}
	}
}
