/*
 * Base for tournament table cells that set a background sprite. Setting the color to white shows
 * the sprite untinted, whatever tint the Image had before.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public abstract class NewBaseCellController : Tacticsoft.TableViewCell
    {
        [IgnoreReferenceCheck]
        [SerializeField] 
        protected Image _cellBackground;

        protected void ConfigureBackgroundSprite(Sprite sprite)
        {
            _cellBackground.sprite = sprite;
            _cellBackground.color = Color.white;
        }
    }
}
