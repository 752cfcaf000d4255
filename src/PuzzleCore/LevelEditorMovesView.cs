/*
 * Editor version of the moves view: it shows the level's move limit in an editable field and the
 * moves made so far, and writes an edited limit back to both the level and the running round.
 */
using UnityEngine;
using TMPro;
using PuzzleCore;

namespace PuzzleCore
{
    [RegisterAs(typeof(IMovesView))]
    public class LevelEditorMovesView : MovesView
    {
        [SerializeField]
        TMP_InputField input;
        [SerializeField]
        TextMeshProUGUI movesMade;

        /// <summary>
        /// Left empty so the base Awake does not run; setup happens in Init, which injects
        /// dependencies while round is still null.
        /// </summary>
        protected override void Awake()
        {
        }

        public override void Init()
        {
            if (round == null)
            {
                Injector.Inject(this);
            }
            base.Init();
            input.text = round.currentLevel.moves.ToString();
            input.onEndEdit.AddListener(UpdateMoves);
            InputMode.RegisterInputField(input);
        }

        void UpdateMoves(string movesString)
        {
            int moves;
            if (!int.TryParse(movesString, out moves))
            {
                return;
            }
            // Both values are set, so the stored level and the round in progress use the new
            // limit.
            round.currentLevel.moves = moves;
            round.availableMoves = moves;
        }

        protected override void FixedUpdate()
        {
            // Skipped while round is still null, i.e. before Init has injected it.
            if (round != null)
            {
                base.FixedUpdate();
                movesMade.text = round.movesMade.ToString();
            }
        }
    }
}
