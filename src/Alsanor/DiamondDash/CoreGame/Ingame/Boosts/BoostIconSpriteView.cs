/*
 * Shows the icon sprite mapped to a gem entity's color on the required SpriteRenderer.
 */
using UnityEngine;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Boosts
{

    [RequireComponent(typeof(SpriteRenderer))]
    public class BoostIconSpriteView : BaseSpriteView
    {
        [SerializeField]
        protected GemColorToSpriteMapping GemIconMapping;

        /// <summary>
        /// Non-Gem entities throw; a color with no mapped sprite leaves the current sprite in
        /// place.
        /// </summary>
        public override void SetSprite(Entity entity)
        {
            if (entity.type != "Gem")
            {
                throw new System.NotSupportedException("Entity not of type EntityType.Gem");
            }
            Sprite sprite = GemIconMapping.GetMappedTypeOfColor(entity.color);

            if (sprite != null)
            {
                SpriteRenderer.sprite = sprite;
            }
        }
    }

}
