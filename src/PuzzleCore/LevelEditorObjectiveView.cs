/*
 * Edits one objective of the level being built: Init pairs the level's objective with its
 * round-progress copy, and each change to the target amount is written to both. The target is
 * either typed into the input field or, in auto mode, supplied by levelEditor. Only the control
 * for the current mode is shown. FixedUpdate keeps the live count and the field in step with the
 * round copy.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
 namespace PuzzleCore
{
    public class LevelEditorObjectiveView: View
    {
        [Inject] private Grid grid;
        [Inject] private LevelEditor levelEditor;

        public Objective levelObjective;
        public Objective roundObjective;
        public TextMeshProUGUI objectiveName;
        public TMP_InputField inputField;
        public TextMeshProUGUI currentAmount;
        public Button deleteButton;

        public Button autoButton;

        protected override void Awake()
        {
            // The target is committed only when editing ends, not on every keystroke.
            inputField.onEndEdit.AddListener(UpdateObjective);
            InputMode.RegisterInputField(inputField);
            base.Awake();
        }

        public void Init(Objective levelObjective, Objective roundObjective)
        {
            this.levelObjective = levelObjective;
            this.roundObjective = roundObjective;
            objectiveName.text = levelObjective.ToString();
            inputField.text = levelObjective.targetAmount.ToString();
            gameObject.SetActive(true);
            inputField.gameObject.SetActive(!levelObjective.autoAmount);
            autoButton.gameObject.SetActive(levelObjective.autoAmount);
            autoButton.onClick.AddListener(SwitchAutoAmount);
        }

        private void UpdateObjective(string newAmount)
        {
            // Empty or non-numeric text puts the current target back in the field.
            if (!int.TryParse(newAmount, out int amount))
            {
                inputField.text = levelObjective.targetAmount.ToString();
                return;
            }
            levelObjective.targetAmount = amount;
            roundObjective.targetAmount = levelObjective.targetAmount;
            // -1 acts as a request for auto mode: typing "-1" stores -1, then SwitchAutoAmount
            // turns autoAmount on and lets levelEditor replace the target.
            if (levelObjective.targetAmount == -1)
            {
                SwitchAutoAmount();
            }
        }

        private void SwitchAutoAmount()
        {
            levelObjective.autoAmount = !levelObjective.autoAmount;
            if (levelObjective.autoAmount)
            {
                // In auto mode levelEditor.UpdateObjectiveTargetAmount sets the target, while
                // leaving auto mode keeps the last target and shows it in the field.
                levelEditor.UpdateObjectiveTargetAmount(levelObjective);
            }
            else
            {
                inputField.text = levelObjective.targetAmount.ToString();
            }
            // This runs after either branch, so the round copy gets the target that was just set.
            roundObjective.targetAmount = levelObjective.targetAmount;
            autoButton.gameObject.SetActive(levelObjective.autoAmount);
            inputField.gameObject.SetActive(!levelObjective.autoAmount);
        }

        private void FixedUpdate()
        {
            currentAmount.text = GetRoundAmount().ToString();
            // For example, with a level target of 20 and a round target of 15, the field shows 15.
            if (roundObjective.targetAmount < levelObjective.targetAmount)
            {
                inputField.text = roundObjective.targetAmount.ToString();
            }
        }

        private int GetRoundAmount()
        {
            // Negative needed amounts show as 0, so -3 is shown as 0.
            return Math.Max(roundObjective.NeededAmountVisual, 0);
        }
    }
}
