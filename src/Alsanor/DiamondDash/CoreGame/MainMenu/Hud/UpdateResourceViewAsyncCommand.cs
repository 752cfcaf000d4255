/*
 * Brings a HUD resource display up to the model value. ExecuteWithoutAnimation jumps straight to
 * the final amount. ExecuteAsync launches up to a configured number of flying icons 0.1 seconds
 * apart; each one raises the displayed amount by one step when it lands, and at the end the exact
 * final amount is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.RegularEvents;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud {
    public class UpdateResourceViewAsyncCommand : BaseAsyncCommand {
        [Inject]
        private HudControllerService _hudAnimations;

        [Inject]
        private ViewModelController _viewModel;

        public Coroutine ExecuteAsync(ResourceType resourceType, Vector3 iconSpawnInitialPosition, CanvasScaler canvasScaler) {
            return StartCoroutine(Run(resourceType, iconSpawnInitialPosition, canvasScaler));
        }

        /// <summary>
        /// Adds the model-view delta to the displayed amount in one step.
        /// </summary>
        public void ExecuteWithoutAnimation(ResourceType resourceType) {
            var targetResourceView = _hudAnimations.GetTargetResourceView(resourceType);

            var initialDisplayedAmount = targetResourceView.GetDisplayedAmount();
            int deltaAmount = targetResourceView.GetModelViewDelta();
            int finalAmount = initialDisplayedAmount + deltaAmount;

            targetResourceView.SetDisplayedAmount(finalAmount);
        }

        private IEnumerator Run (ResourceType resourceType, Vector3 iconSpawnInitialPosition, CanvasScaler canvasScaler) {
            var targetResourceView = _hudAnimations.GetTargetResourceView(resourceType);

            var initialDisplayedAmount = targetResourceView.GetDisplayedAmount();
            int deltaAmount = targetResourceView.GetModelViewDelta();
            int finalAmount = initialDisplayedAmount + deltaAmount;

            // One icon per unit of delta, capped by configuration; a zero or negative delta ends
            // here with the displayed amount unchanged.
            var loops = Mathf.Clamp(deltaAmount, 0, DdConfiguration.Menu.Animations.MaxFlyAnimationLoops);

            if (loops == 0) {
                yield break;
            }

            Coroutine lastCoroutine = null;
            // Example: 100 displayed, delta 30, and a cap of 10 give a step of 3.0, so the icons
            // set 103, 106, up to 130.
            float amountStep = (float)(finalAmount - initialDisplayedAmount) / loops;

            for (int i = 0; i < loops; i++) {
                var newAmount = Mathf.RoundToInt(initialDisplayedAmount + amountStep*(i+1));

                // Each icon runs in its own coroutine, so several fly at the same time.
                lastCoroutine = StartCoroutine(FlyAndIncreaseText(targetResourceView, resourceType, iconSpawnInitialPosition, canvasScaler, newAmount));

                yield return new WaitForSeconds(0.1f);
            }

            // Waits only for the most recently started icon.
            yield return lastCoroutine;

            // Sets the exact total, which covers any rounding from the step values.
            targetResourceView.SetDisplayedAmount(finalAmount);
        }

        /// <summary>
        /// Waits for one icon's flight to the HUD, then shows its step amount.
        /// </summary>
        private IEnumerator FlyAndIncreaseText(ResourceView targetResourceView, ResourceType resourceType, Vector3 iconSpawnInitialPosition, CanvasScaler canvasScaler, int newAmount) {
            var flyingIconCoroutine = StartCoroutine(EffectManager.AnimateResourceToHudFrom(resourceType, iconSpawnInitialPosition, canvasScaler));

            yield return flyingIconCoroutine;

            targetResourceView.SetDisplayedAmount(newAmount);
        }
    }
}
