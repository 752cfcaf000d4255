/*
 * Keeps one global flag telling keyboard-shortcut handlers that a text field is being edited;
 * registered fields set it when selected and clear it when deselected or when editing ends.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

namespace PuzzleCore
{
    public static class InputMode
    {
        private static bool textEditMode = false;

        public static bool TextEditMode { get { return textEditMode; } }

        public static void RegisterInputField(TMP_InputField inputField)
        {
            // Removing before adding makes registration idempotent, so registering the same field
            // again never stacks duplicate listeners.
            inputField.onSelect.RemoveListener(EnterTextEditMode);
            inputField.onSelect.AddListener(EnterTextEditMode);

            inputField.onDeselect.RemoveListener(LeaveTextEditMode);
            inputField.onDeselect.AddListener(LeaveTextEditMode);

            inputField.onEndEdit.RemoveListener(LeaveTextEditMode);
            inputField.onEndEdit.AddListener(LeaveTextEditMode);
        }

        private static void EnterTextEditMode(string txt)
        {
            textEditMode = true;
        }

        private static void LeaveTextEditMode(string txt)
        {
            textEditMode = false;
        }
    }
}
