/*
 * Coroutine that suspends until the button is next clicked, with a listener attached only for that
 * wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.Utils.Extensions
{
    public static class ButtonExtensions
    {
        public static IEnumerator WaitTillClicked(this Button button)
        {
            bool buttonClicked = false;

            UnityAction onButtonClicked = () =>
            {
                buttonClicked = true;
            };

            button.onClick.AddListener(onButtonClicked);

            yield return new WaitUntil(() => buttonClicked);

            // The same delegate instance is removed, so the listener does not outlive the wait. If
            // the coroutine is stopped early, this line is not reached.
            button.onClick.RemoveListener(onButtonClicked);
        }
    }
}
