/*
 * Shows a score on a label that counts through a list of score steps as _scoreProgress moves
 * between 0 and 3, and also runs in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Alsanor.DiamondDash
{
    [ExecuteInEditMode]
    public class ScoreCueAnimation : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _label;

        [Range(0, 3)]
        [SerializeField] private float _scoreProgress;

        private List<int> _scoreValues = new List<int>
        {
            500000,
            750000,
            1000000,
            1100000
        };

        /// <summary>
        /// Starting at -1, outside the 0 to 3 range, makes the first Update write the label.
        /// </summary>
        private float _prevProgress = -1;

        public void Configure(List<int> scores)
        {
            _scoreValues = scores;
        }

        private void Update()
        {
            if (_prevProgress != _scoreProgress && _label != null)
            {
                _prevProgress = _scoreProgress;
                SetScore(SampleList(_scoreValues, _scoreProgress));
            }
        }

        /// <summary>
        /// Interpolates between neighbouring entries with indices clamped to the list: s=1.25 over
        /// 100, 200, 400 gives floor 1, ceil 2, amount 0.25 and a result of 250. With two entries,
        /// s=2.5 reads the last value twice. The list needs at least one entry.
        /// </summary>
        private int SampleList(List<int> list, float s)
        {
            var floor = Mathf.FloorToInt(s);
            var ceil = Mathf.CeilToInt(s);
            var amnt = s - floor;
            var lastIdx = list.Count - 1;

            var floorValue = list[Mathf.Max(0, Mathf.Min(floor, lastIdx))];
            var ceilValue = list[Mathf.Max(0, Mathf.Min(ceil, lastIdx))];

            return Mathf.RoundToInt(Mathf.Lerp(floorValue, ceilValue, amnt));
        }

        private void SetScore(int score)
        {
            _label.text = L.FormatNumber(score);
        }
    }
}
