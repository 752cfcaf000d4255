/*
 * Binds two input fields to a SpawningSet's minMoves and minMoveCreationDistance. Init fills the
 * fields and hides the view when the set is null. After that, each change to the text is parsed
 * straight into the set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
    public class SpawningSetConfigView : View
    {
        [SerializeField] private TMP_InputField minMoves;
        [SerializeField] private TMP_InputField minMoveCreationDistance;

        private SpawningSet set;

        private void Start()
        {
            minMoves.onValueChanged.AddListener(HandleMinMovesChanged);
            minMoveCreationDistance.onValueChanged.AddListener(HandleMinMovesCreationDistanceChanged);
        }

        public void Init(SpawningSet set)
        {
            this.set = set;
            if (set != null)
            {
                minMoves.text = set.minMoves.ToString();
                minMoveCreationDistance.text = set.minMoveCreationDistance.ToString();
            }
            gameObject.SetActive(set != null);
        }

        private void HandleMinMovesChanged(string value)
        {
            // A failed parse writes 0, so clearing the field sets minMoves to 0.
            int.TryParse(value, out set.minMoves);
        }

        private void HandleMinMovesCreationDistanceChanged(string value)
        {
            int.TryParse(value, out set.minMoveCreationDistance);
        }
    }
}
