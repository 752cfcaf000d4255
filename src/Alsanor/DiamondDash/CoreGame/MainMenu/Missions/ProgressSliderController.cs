/*
 * Drives a missions progress slider and four hook-complete markers. Configure has to run first,
 * because it fills the list that the hook update indexes from 0 to 3. UpdateProgress tweens a
 * float from the previous points to the new points over the configured duration. On each step it
 * maps the points to a slider value clamped to 0..1 and refreshes the hooks with the rounded
 * points. ResetProgress sets zero directly without animating.
 */
using System.Collections.Generic;
using DG.Tweening;
using Alsanor.DiamondDash.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
    public class ProgressSliderController : MonoBehaviour
    {
        [SerializeField]
        private Slider _progressSlider;

        [SerializeField]
        private GameObject _progressSliderFillArea;

        [SerializeField]
        private GameObject _hookHandle;

        [SerializeField]
        private GameObject _hook1Complete;

        [SerializeField]
        private GameObject _hook2Complete;

        [SerializeField]
        private GameObject _hook3Complete;

        [SerializeField]
        private GameObject _hook4Complete;

        /// <summary>
        /// Configure fills this in hook1-to-hook4 order. UpdateCompletedHooks indexes 0 to 3, so
        /// the list needs exactly four entries.
        /// </summary>
        private readonly List<GameObject> _completedHooks = new List<GameObject>();

        public void Configure()
        {
            // Clearing first keeps repeated Configure calls from growing the list past four
            // entries.
            _completedHooks.Clear();
            _completedHooks.Add(_hook1Complete);
            _completedHooks.Add(_hook2Complete);
            _completedHooks.Add(_hook3Complete);
            _completedHooks.Add(_hook4Complete);
        }

        public void UpdateProgress(int previousPoints, int points)
        {
            // This local is captured by both the getter and the setter closures. The tween reads
            // and writes it on every step.
            float currentPoints = previousPoints;
            float finalPoints = points;
            DOTween.To(
                () => currentPoints,
                newPoints =>
                {
                    currentPoints = newPoints;
                    // The division is done in floats because currentPoints is a float. For
                    // example, if the max were 10, then 2.5 points would give a slider value of
                    // 0.25.
                    float sliderValue = currentPoints / DdConfiguration.Missions.MissionsProgressMaxPoints;
                    _progressSlider.value = Mathf.Max(0f, Mathf.Min(1f, sliderValue));
                    UpdateCompletedHooks(Mathf.RoundToInt(currentPoints));
                },
                finalPoints,
                DdConfiguration.Missions.ProgressSliderAnimationDuration
            );
        }

        public void ResetProgress()
        {
            _progressSlider.value = 0;
            UpdateCompletedHooks(0);
        }

        /// <summary>
        /// When points is zero or less, it hides the fill area, the handle and every hook.
        /// </summary>
        private void UpdateCompletedHooks(int points)
        {
            if (points <= 0)
            {
                _progressSliderFillArea.SetActive(false);
                _hookHandle.SetActive(false);
                foreach (GameObject completedHook in _completedHooks)
                {
                    completedHook.SetActive(false);
                }
            }
            else
            {
                // The number of hooks shown is points minus one, capped at four. For example, 1
                // point shows none, 3 points show hooks 1 and 2, and 7 points show all four.
                int lastCompleteHookIndex = Mathf.Min(points - 1, 4);
                for (int i = 0; i < lastCompleteHookIndex; i++)
                {
                    _completedHooks[i].SetActive(true);
                }

                for (int i = lastCompleteHookIndex; i < 4; i++)
                {
                    _completedHooks[i].SetActive(false);
                }

                _progressSliderFillArea.SetActive(true);
                // show hook handle
                if (points >= DdConfiguration.Missions.MissionsProgressMaxPoints)
                {
                    _hookHandle.SetActive(false);
                }
                else
                {
                    _hookHandle.SetActive(true);
                }
            }
        }
    }
}
