/*
 * Shows the one inspector-assigned sprite for every entity, ignoring the entity passed to
 * SetSprite.
 */
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class StaticSpriteView : BaseSpriteView
	{
		[SerializeField] Sprite _staticSprite;

		public override void SetSprite(Entity e)
		{
			SpriteRenderer.sprite = _staticSprite;
		}
	}
}
