/*
 * Tweens a ScrollRect's vertical normalized position toward a child, chosen by its index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.Utils.Extensions
{
    public static class ScrollRectExtensions
    {
        public static void ScrollToChild(this ScrollRect scrollRect, int childNumber, int childCount,
            Ease ease = Ease.InOutCubic, float duration = 0.5f, float delay = 0)
        {
            if (childCount == 0)
            {
                return;
            }

            // Index 0 maps to 1, the top; with 4 children, index 1 gives 0.75. A zero count
            // returned earlier, which avoids dividing by zero.
            float value = Mathf.Clamp01(1 - (childNumber / (float)childCount));
            DOTween.Sequence().Insert(delay, scrollRect.DOVerticalNormalizedPos(value, duration).SetEase(ease));
        }
    }
}
