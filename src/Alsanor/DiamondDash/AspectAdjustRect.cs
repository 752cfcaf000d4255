/*
 * Fits a UI rect to screens outside the supported aspect range by moving its anchors. Start stores
 * the rect's original anchors, reads the current width/height ratio and applies it once. Screens
 * taller than 9:16 get vertical margins, and screens at least as wide as square get horizontal
 * margins. Anything in between gets the stored anchors back.
 */
using UnityEngine;
using Alsanor.DiamondDash.Utils;
namespace Alsanor.DiamondDash
{
    public class AspectAdjustRect : MonoBehaviour
    {
		private const float deadZone = 0f;

        public RectTransform target;

        public bool AlignBottom;

		public bool DoNotAdjust = false;

        Vector2 _anchorMin;
        Vector2 _anchorMax;
        float _ratio;
        // Use this for initialization
        public void Start()
        {
			// Returning here leaves both the anchors and the target field as they were set in the
			// inspector.
			if (DoNotAdjust) {
				return;
			}

            target = GetComponent<RectTransform>();

			if (target != null) {
				_anchorMin = target.anchorMin;
				_anchorMax = target.anchorMax;

				_ratio = ScreenFormatDetectionHelper.AspectRatio();

				SetAspectRatio(_ratio);
			}
        }
        void SetAspectRatio(float ratio)
        {
			_ratio = ratio;

            // Example at 1080x2400 (ratio 0.45): the unaffected height is 1080/0.5625 = 1920,
            // leaving 480 extra, and 480/2400 = 0.2 halves to 0.1, so the vertical anchors become
            // 0.1 and 0.9.
            if (ratio < ScreenFormatDetectionHelper.MinAspectRatio)
            {
                //ratio = 9 : 16
                float unAffectedSize = Screen.width / ScreenFormatDetectionHelper.MinAspectRatio;
                float diff = Screen.height - unAffectedSize;
                float difInPercentage = diff / Screen.height;
                difInPercentage /= 2;

                if (AlignBottom)
                {
					target.anchorMin = new Vector2(target.anchorMin.x, target.anchorMin.y);
                }
				else
				{
					target.anchorMin = new Vector2(target.anchorMin.x, difInPercentage);
				}
				target.anchorMax = new Vector2(target.anchorMax.x, 1 - difInPercentage);
            }
            else if (ratio >= ScreenFormatDetectionHelper.MaxAspectRatio)
            {
                //ratio = 1 : 1

                float unAffectedSize = Screen.height / ScreenFormatDetectionHelper.MaxAspectRatio;
                float diff = Screen.width - unAffectedSize;
                float difInPercentage = diff / Screen.width;
                difInPercentage /= 2;

				target.anchorMin = new Vector2(difInPercentage, target.anchorMin.y);
				target.anchorMax = new Vector2(1 - difInPercentage, target.anchorMax.y);
            }
            else
            {
				// Restores the anchors captured in Start, so a later call with an in-range ratio
				// undoes an earlier adjustment.
				target.anchorMin = _anchorMin;
				target.anchorMax = _anchorMax;
            }
        }
    }
}
