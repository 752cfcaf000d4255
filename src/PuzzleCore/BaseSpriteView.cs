/*
 * Base for views that draw an entity's sprite: Awake caches the first child SpriteRenderer,
 * inactive ones included, for subclasses' SetSprite to use.
 */
using UnityEngine;

namespace PuzzleCore
{
	public abstract class BaseSpriteView : View
	{
		public SpriteRenderer SpriteRenderer { get; protected set; }

		protected override void Awake()
		{
			base.Awake();
			SpriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
		}

		abstract public void SetSprite(Entity e);

	}
}
