/*
 * Keeps an undo history for the level editor as whole-level JSON snapshots. Each paint serializes
 * the current level and pushes a ReplaceStringCommand onto an UndoRedoStack. The undo and redo
 * buttons, or Z and Shift+Z, reload the snapshot the stack returns. levelStateJson holds the
 * current snapshot and is passed into every stack call. A flag is set while a snapshot is being
 * loaded, so the level-initialized handler does not reset the history during that load.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
    [RequiresFeatures(typeof(LevelEditor))]
    public class UndoRedoBrushes : Feature, IUpdatable
    {
        [Inject] private LevelEditor levelEditor;
        [Inject] private LevelEditorLevels levels;
        [Inject] private LevelEditorActions levelEditorActions;
        [Inject] private InitLevel initLevel;

        /// <summary>
        /// Holds string snapshots. Each command keeps the JSON from before its paint, so undo can
        /// go back to it.
        /// </summary>
        private UndoRedoStack<string> undoRedoStack = new UndoRedoStack<string>();
        private readonly bool isResettingHistoryOnEditModeChanges = true;

        /// <summary>
        /// The snapshot of the level as it is now. It is the input and the result of every Do, Undo
        /// and Redo call.
        /// </summary>
        private string levelStateJson;
        /// <summary>
        /// Set only while LoadLevel runs, so a level-initialized callback during that load does not
        /// overwrite the history.
        /// </summary>
        private bool isInitializedFromUndoRedoStack;
        private float timeHeldUndoRedo;
        private float timeToHoldForUndoRedo = 0.1f;

        /// <summary>
        /// Buttons are wired only when running in the editor scene. The keyboard shortcuts in
        /// Update are not limited this way.
        /// </summary>
        public UndoRedoBrushes()
        {
            if (!levelEditor.runningInEditorScene)
                return;

            levelEditorActions.undoButton.onClick.AddListener(Undo);
            levelEditorActions.redoButton.onClick.AddListener(Redo);
        }

        /// <summary>
        /// Edit mode only. With nothing to undo, the stack returns the same snapshot and the level
        /// is reloaded unchanged.
        /// </summary>
        private void Undo()
        {
            if (!levelEditor.inEditMode)
                return;

            levelStateJson = undoRedoStack.Undo(levelStateJson);
            LoadLevel(levelStateJson);
        }

        private void Redo()
        {
            if (!levelEditor.inEditMode)
                return;

            levelStateJson = undoRedoStack.Redo(levelStateJson);
            LoadLevel(levelStateJson);
        }

        /// <summary>
        /// Rebuilds the whole level from a snapshot and then refreshes the buttons. The flag is set
        /// before initializing and cleared afterwards, so any level-initialized callback raised
        /// during loading returns early.
        /// </summary>
        private void LoadLevel(string levelJson)
        {
            isInitializedFromUndoRedoStack = true;
            var level = JsonSerialization.FromJson<Level>(levelJson);
            levels.CurrentLevel = level;
            initLevel.Initialize(levels.CurrentLevel);
            UpdateUndoRedoButtons();
            isInitializedFromUndoRedoStack = false;
        }

        /// <summary>
        /// Shows the panel and enables each button only while its stack has entries.
        /// </summary>
        private void UpdateUndoRedoButtons()
        {
            levelEditorActions.undoRedoPanel.gameObject.SetActive(true);
            levelEditorActions.undoButton.interactable = undoRedoStack.UndoCount > 0;
            levelEditorActions.redoButton.interactable = undoRedoStack.RedoCount > 0;
        }


        //
        // Listen for level changes we need to track in our undo/redo history
        //
        public void OnLevelEditorLevelInitialized()
        {
            // A level loaded outside undo and redo becomes the new baseline snapshot. Because
            // isResettingHistoryOnEditModeChanges is true, the history is cleared at that point.
            if (isInitializedFromUndoRedoStack || !levelEditor.inEditMode)
                return;

            levels.SerializeCurrentLevel();
            levelStateJson = JsonSerialization.ToJson(levels.CurrentLevel, false);
            if (isResettingHistoryOnEditModeChanges)
                undoRedoStack.Reset();

            UpdateUndoRedoButtons();
        }

        public void OnLevelEditorPainted(IntVector2 gridPosition)
        {
            if (!levelEditor.inEditMode)
                return;

            levels.SerializeCurrentLevel();
            var currentLevelJson = JsonSerialization.ToJson(levels.CurrentLevel, false);
            // The command remembers the previous snapshot for undo and returns the new one. Doing
            // it also clears the redo stack.
            levelStateJson = undoRedoStack.Do(new ReplaceStringCommand(currentLevelJson), levelStateJson);
            UpdateUndoRedoButtons();
        }


        //
        // handle keyboard shortcuts
        //
        public void Update() => HandleKeyboardShortcuts();

        /// <summary>
        /// Skipped while text is being edited, so typing Z in a field does not undo.
        /// </summary>
        private void HandleKeyboardShortcuts()
        {
            if (InputMode.TextEditMode)
                return;

            // Releasing Z always acts once. A tap shorter than 0.1 seconds therefore gives exactly
            // one undo or redo.
            if (Input.GetKeyUp(KeyCode.Z))
                DoUndoOrRedo();

            // Holding Z repeats the action each time 0.1 seconds of Engine.deltaTime add up.
            // Holding for about 0.35 seconds gives three repeats plus one more on release.
            if (Input.GetKey(KeyCode.Z))
            {
                timeHeldUndoRedo += Engine.deltaTime;
                if (timeHeldUndoRedo >= timeToHoldForUndoRedo)
                {
                    timeHeldUndoRedo = 0f;
                    DoUndoOrRedo();
                }
            }
            else
            {
                timeHeldUndoRedo = 0f;
            }
        }

        /// <summary>
        /// Only the left Shift key turns the action into redo.
        /// </summary>
        private void DoUndoOrRedo()
        {
            if (Input.GetKey(KeyCode.LeftShift))
                Redo();
            else
                Undo();
        }
    }
}
