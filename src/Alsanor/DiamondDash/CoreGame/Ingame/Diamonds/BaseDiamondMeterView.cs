/*
 * Progress bar that shows a value from 0 to 1 by moving the x of a RectTransform's anchorMax. Init
 * shows the bar full.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class BaseDiamondMeterView : MonoBehaviour
    {
        [SerializeField] protected RectTransform _progressBarRect;
        [SerializeField] protected Image _progressSprite;

        public virtual void Init()
        {
            UpdateProgressInternal(1);
        }

        public virtual void UpdateProgress(float progress)
        {
            UpdateProgressInternal(progress);
        }

        private void UpdateProgressInternal(float percentage)
        {
            // Out-of-range input is clamped: 1.4 shows a full bar and -0.2 an empty one. Only
            // anchorMax.x changes; y is kept.
            var clamped = Mathf.Clamp(percentage, 0.0f, 1.0f);
            var anchor = new Vector2(clamped, _progressBarRect.anchorMax.y);
            _progressBarRect.anchorMax = anchor;
        }
    }
}
