/*
 * Names of animation clips; the uncover name is passed to Unity's Animation.Play when a hidden
 * shape's view has an Animation component.
 */
namespace PuzzleCore
{
	public class Animations
    {
        public const string UncoverHiddenShape = "uncover_hidden_shape";
        public static string Hint = "hint";
        public static string SwapBlocked = "swap_blocked";
        public static string Bounce = "bounce";
    }
}
