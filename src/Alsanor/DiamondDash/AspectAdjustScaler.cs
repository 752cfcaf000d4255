/*
 * Switches a CanvasScaler's width/height match for screens outside the supported aspect range and
 * keeps the inspector value for screens in between; the scaler field must be assigned before Start
 * runs.
 */
using UnityEngine;
using Alsanor.DiamondDash.Utils;
using UnityEngine.UI;

namespace Alsanor.DiamondDash
{
    public class AspectAdjustScaler : MonoBehaviour
    {
        public CanvasScaler scaler;
        float _ratio, _matchWidthOrHeight;

        void Start()
        {
            _matchWidthOrHeight = scaler.matchWidthOrHeight;
            _ratio = ScreenFormatDetectionHelper.AspectRatio();

            SetAspectRatio(_ratio);
        }

        void SetAspectRatio(float ratio)
        {
            _ratio = ratio;

            // Square or wider screens match height (1), and screens taller than 9:16 match width
            // (0).
            if (_ratio >= ScreenFormatDetectionHelper.MaxAspectRatio)
            {
                //ratio = 1 : 1
                scaler.matchWidthOrHeight = 1f;
            }
            else if (_ratio < ScreenFormatDetectionHelper.MinAspectRatio)
            {
                scaler.matchWidthOrHeight = 0;
            }
            else
            {
                scaler.matchWidthOrHeight = _matchWidthOrHeight;
            }
        }
    }
}
