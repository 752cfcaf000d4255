/*
 * Extension methods that write integers into TextMeshPro labels with FormatNumber, either
 * immediately or counted from one value to another by a DOTween tween.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;

namespace Alsanor.DiamondDash.Foundation.Utils
{
    public static class TextUtils
    {
        public const string ScoreFormat = "{0:#,###0.#}";

        public static IEnumerator AnimateAmountChange(this TextMeshProUGUI control, int fromAmount, int toAmount, float duration = 1f)
        {
            var amount = fromAmount;
            // Nothing happens until the coroutine is started; the first step writes the start
            // value at once.
            control.text = amount.FormatNumber();
            
            if (fromAmount == toAmount)
            {
                yield break;
            }

            // The tween is started but not awaited, so this coroutine ends right away while the
            // text keeps changing for duration seconds.
            DOTween.To(() => amount, value =>
            {
                amount = value;
                control.text = amount.FormatNumber();
            }, toAmount, duration);
        }

        /// <summary>
        /// Counts from the amount the text shows now (its digits; toAmount when it shows none).
        /// </summary>
        public static IEnumerator AnimateAmountChange(this TextMeshProUGUI control, int toAmount, float duration)
        {
            // Example: "1,250" gives digits "1250" and so 1250, and "-5" gives 5 because the sign
            // is dropped. Digits beyond int range fail to parse and fall back to toAmount.
            var digits = new string((control.text ?? string.Empty).Where(char.IsDigit).ToArray());
            int fromAmount;
            if (!int.TryParse(digits, out fromAmount))
            {
                fromAmount = toAmount;
            }
            // This overload is not an iterator, so the current text is read at call time, not when
            // the returned coroutine starts.
            return AnimateAmountChange(control, fromAmount, toAmount, duration);
        }

        public static void FormatScore(this TextMeshProUGUI control, int amount)
        {
            control.text = amount.FormatNumber();
        }
    }
}
