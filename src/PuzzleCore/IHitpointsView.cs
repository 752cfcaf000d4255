/*
 * Defines a view that sets hitpoints and animates one hitpoint index, with an option to destroy at
 * index zero.
 */
namespace PuzzleCore
{  
	public interface IHitpointsView
	{
		void SetHitpoints (int hitpoints);
		void AnimateHitpoints (int index, bool destroyIfIndexZero);
	}
}
