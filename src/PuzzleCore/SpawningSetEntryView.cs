/*
 * Edits one row of spawning data: either an entry of a SpawningSet (weight, min, max) or an item
 * of a SpawningConstraints list (min and max only, with the weight field's parent hidden). Each
 * Init overload clears the other source through InitCommon, and the min and max handlers use
 * whichever source is set. Each change parses the field text, updates the element at index and
 * stores it back. Removal is reported through onRemove with the row's index.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PuzzleCore
{
    public class SpawningSetEntryView : View
    {
        public Action<int> onRemove;
        public int index;

        [SerializeField] private Image image;
        [SerializeField] private TMP_InputField weight;
        [SerializeField] private TMP_InputField min;
        [SerializeField] private TMP_InputField max;
        [SerializeField] private Button removeButton;

        private SpawningSet set;
        private List<SpawningConstraints> constraints;

        private void Start()
        {
            weight.onValueChanged.AddListener(HandleWeightChanged);
            min.onValueChanged.AddListener(HandleMinChanged);
            max.onValueChanged.AddListener(HandleMaxChanged);
            removeButton.onClick.AddListener(HandleRemove);
        }

        private void InitCommon(int index, Sprite sprite)
        {
            this.index = index;
            image.sprite = sprite;
            // Clearing both sources lets a reused row switch between set mode and constraint mode.
            set = null;
            constraints = null;
            // The weight row is shown by default, and only the constraints Init hides it again.
            weight.transform.parent.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }

        public void Init(SpawningSet set, int index, Sprite sprite)
        {
            InitCommon(index, sprite);
            this.set = set;
            var entry = set.entries[index];
            weight.text = entry.weight.ToString();
            min.text = entry.min.ToString();
            max.text = entry.max.ToString();
        }

        public void Init(List<SpawningConstraints> constraints, int index, Sprite sprite)
        {
            InitCommon(index, sprite);
            this.constraints = constraints;
            var constraint = constraints[index];
            weight.transform.parent.gameObject.SetActive(false);
            min.text = constraint.min.ToString();
            max.text = constraint.max.ToString();
        }

        private void HandleRemove()
        {
            if (onRemove != null)
            {
                // Only the index is passed, and the listener decides what removing it means.
                onRemove(index);
            }
        }

        private void HandleWeightChanged(string newWeight)
        {
            // The element is read, parsed into and written back, so the change reaches the list
            // even when elements are value types. Weight is edited only in set mode.
            var entry = set.entries[index];
            int.TryParse(newWeight, out entry.weight);
            set.entries[index] = entry;
        }
        
        private void HandleMinChanged(string newMin)
        {
            if (set != null)
            {
                var entry = set.entries[index];
                // A failed parse writes 0, so clearing the field sets min to 0.
                int.TryParse(newMin, out entry.min);
                set.entries[index] = entry;
            }
            else
            {
                var constraint = constraints[index];
                // Unlike the set branch, empty or non-numeric text keeps the previous value.
                int parsedMin;
                if (int.TryParse(newMin, out parsedMin))
                {
                    constraint.min = parsedMin;
                }
                constraints[index] = constraint;
            }
        }
        
        private void HandleMaxChanged(string newMax)
        {
            if (set != null)
            {
                var entry = set.entries[index];
                // As with min, empty text stores 0 here, while the constraint branch keeps the old
                // max.
                int.TryParse(newMax, out entry.max);
                set.entries[index] = entry;
            }
            else
            {
                var constraint = constraints[index];
                int parsedMax;
                if (int.TryParse(newMax, out parsedMax))
                {
                    constraint.max = parsedMax;
                }
                constraints[index] = constraint;
            }
        }
    }
}
