/*
 * Sets a gem's sprite from its color through one of two mappings, normal or miss-click. The
 * entity-based methods reject any entity whose type is not "Gem" with NotSupportedException.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using UnityEngine;
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems
{
    /// <summary>
    /// RequireComponent makes Unity add a SpriteRenderer, which the SpriteRenderer property writes
    /// to.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class GemSpriteView : BaseSpriteView
    {
        [SerializeField]
        protected GemColorToSpriteMapping _spriteMapping;
        [SerializeField]
        protected GemColorToSpriteMapping _missClickGemMapping;

        public GemSpriteView ()
        {
        }
        
        /// <summary>
        /// This overload takes only a color and does no entity type check.
        /// </summary>
        public void SetSprite (EntityColor color)
        {
            SpriteRenderer.sprite = _spriteMapping.GetMappedTypeOfColor (color);
        }

        public override void SetSprite (Entity e)
        {
        	if(e.type != "Gem")
        	{
        		throw new System.NotSupportedException ("Entity not of type EntityType.Gem");
        	}

            SetSprite (e.color);
        }

        /// <summary>
        /// Passing true shows the miss-click sprite for the color. Passing false returns to the
        /// normal sprite through SetSprite(e), which repeats the type check.
        /// </summary>
        public void ToggleMissclick(Entity e, bool value)
        {
            if (e.type != "Gem")
            {
                throw new System.NotSupportedException("Entity not of type EntityType.Gem");
            }

            if (value)
            {
                var sprite = _missClickGemMapping.GetMappedTypeOfColor(e.color);
                SpriteRenderer.sprite = sprite;
            }
            else
            {
                SetSprite(e);
            }
        }
    }
}
