/*
 * Sets a number on a TextMeshProUGUI label. The animated path starts a one-second animation
 * coroutine on the label itself and returns it. The direct path writes the text at once and
 * returns null.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Utils;

namespace Alsanor.DiamondDash.Utils.Extensions
{
    public static class TextExtensions
    {
        public static Coroutine UpdateResourceAmount(this TMPro.TextMeshProUGUI control, int newValue, bool animated)
        {
            if (animated)
            {
                return control.StartCoroutine(TextUtils.AnimateAmountChange(control, newValue, 1f));
            }
            else
            {
                control.text = newValue.ToString();
            }
            return null;
        }
    }
}
