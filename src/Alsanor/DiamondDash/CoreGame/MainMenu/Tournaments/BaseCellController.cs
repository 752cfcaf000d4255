/*
 * Base for table cells that tint their own required Image. Rows either get alternating even and
 * odd colours with no sprite, or show a sprite untinted in white.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Tacticsoft;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    [RequireComponent(typeof(Image))]
    public abstract class BaseCellController : TableViewCell
    {
        [SerializeField] protected Color _evenBgCol;
        [SerializeField] protected Color _oddBgCol;
        protected Image BackgroundImage;

        protected void ConfigureBackgroundAlternating(int row)
        {
            BackgroundImage.sprite = null;
            BackgroundImage.color = row % 2 == 0 ? _evenBgCol : _oddBgCol;
        }

        protected void ConfigureBackgroundSprite(Sprite sprite)
        {
            BackgroundImage.sprite = sprite;
            BackgroundImage.color = Color.white;
        }

        /// <summary>
        /// Subclasses overriding Awake must call base so BackgroundImage is set before either
        /// configure method runs.
        /// </summary>
        protected virtual void Awake()
        {
            BackgroundImage = GetComponent<Image>();
        }
    }
}
