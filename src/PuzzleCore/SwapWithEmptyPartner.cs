/*
 * Allows an idle, interactive, swappable entity to swap into an empty cell whose field is not
 * blocking.
 */
namespace PuzzleCore
{
	public class SwapWithEmptyPartner : Feature
	{
		[Default(false)]
		public bool OnCheckForValidSwap(Entity a, Entity b, Entity targetField)
		{
			return a != null && a.canInteract && a.swappable && !a.move.active && (targetField == null || !targetField.blocking) && b == null;
		}
	}
}
