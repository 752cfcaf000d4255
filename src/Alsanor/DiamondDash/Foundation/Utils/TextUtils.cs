using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;

namespace Alsanor.DiamondDash.Foundation.Utils
{
    public static class TextUtils
    {
        /// <summary>
        /// Example: 12345 shows as "12,345".
        /// </summary>
        public const string ScoreFormat = "{0:#,###0.#}";

        /// <summary>
        /// Sets the start value at once. The tween then runs by itself, and the enumerator ends
        /// without waiting for it.
        /// </summary>
        public static IEnumerator AnimateAmountChange(this TextMeshProUGUI control, int fromAmount, int toAmount, float duration = 1f)
        {
            var amount = fromAmount;
            control.text = amount.FormatNumber();
            
            if (fromAmount == toAmount)
            {
                yield break;
            }

            DOTween.To(() => amount, value =>
            {
                amount = value;
                control.text = amount.FormatNumber();
            }, toAmount, duration);
        }

        public static void FormatScore(this TextMeshProUGUI control, int amount)
        {
            control.text = amount.FormatNumber();
        }
    }
}
