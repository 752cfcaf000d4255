/*
 * Serializable settings that group animation parameters per feature; the hidden-shape feature
 * reads its uncover and flying durations from here to time its tweens.
 */
using System;

namespace PuzzleCore
{
	[Serializable]
	public class AnimationConfig
	{
		public MoveableCollectableAnimationConfig moveableCollectable;
		public HiddenShapeAnimationConfig hiddenShape = new HiddenShapeAnimationConfig();
		public BombGemAnimationConfig bombGem = new BombGemAnimationConfig();
	}

	[Serializable]
	public class HiddenShapeAnimationConfig
	{
		public float scaleTo;
		public float uncoverLength = 0.5f;
		public float flyingLength = 1.0f;
	}
}
