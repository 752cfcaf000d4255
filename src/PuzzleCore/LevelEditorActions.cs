/*
 * Drives the level editor's top bar: it wires the level id field, shows or hides buttons for play
 * versus edit mode, and handles keyboard and touch input each frame. Up and down arrows either
 * reorder the current level through moveLevel, when the dropdown is open, or select the
 * neighbouring level. Space presses whichever of edit or play is visible, and each ended touch is
 * turned into a grid cell for OnLevelEditorClick. While the dropdown list is open, its scrollbar
 * position is remembered and restored. Text editing, as reported by InputMode, suspends all of
 * this per-frame input handling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.EventSystems;
using TMPro;

namespace PuzzleCore
{
    public class LevelEditorActions : MonoBehaviour
    {
        public Button saveButton;
        public Button saveAsButton;
        public Button shareButton;

        public Button loadFromButton;

        public Button playButton;
        public Button editButton;

        public BrushGroupPanel brushGroupPanel;
        public Brushes brushesPanel;

        public TMP_Dropdown levelDropdown;
        public Button newLevelButton;
        public Button duplicateLevelButton;
        public Button editLevelIdButton;
        public TMP_InputField inputField;
        public Toggle activeToggle;
        public Button previousLevelButton;
        public Button nextLevelButton;
        public Button deleteLvlButton;
        public TextMeshProUGUI levelsLocation;

        public BoardView Board;
        public RectTransform undoRedoPanel;

        public Button undoButton;
        public Button redoButton;

        public Action<IntVector2> OnLevelEditorClick { get; set; }

        /// <summary>
        /// Receives the step (-1 or +1) when a level is moved while the dropdown is open; it is
        /// called without a null check.
        /// </summary>
        public Action<int> moveLevel;

        /// <summary>
        /// Time of the last accepted tap, used to drop taps that come closer than
        /// DOUBLE_TAP_EPSILON seconds.
        /// </summary>
        float clickedTime;

        public Button copyCodeToClipboardButton;

        Scrollbar scrollbar;
        /// <summary>
        /// -1 means no scroll position has been remembered yet.
        /// </summary>
        float scrollTo = -1;
        float oneUnitScrollValue;

        public const float DOUBLE_TAP_EPSILON = 0.05f;

        void Start()
        {
            editLevelIdButton.onClick.AddListener(OnEditLevelId);
            inputField.onEndEdit.AddListener(OnEndEditLevelId);

            inputField.gameObject.SetActive(false);
            // Registering the id field with InputMode stops arrow and space shortcuts while an id
            // is typed.
            InputMode.RegisterInputField(inputField);
        }

        void OnEndEditLevelId(string levelId)
        {
            inputField.gameObject.SetActive(false);
        }

        void OnEditLevelId()
        {
            inputField.gameObject.SetActive(true);
            inputField.Select();
        }

        public void UpdateLevelDropdown(IEnumerable<string> ids, int index)
        {
            var options = ids.Select(id => new TMP_Dropdown.OptionData(id)).ToList();
            levelDropdown.options = options;
            levelDropdown.value = index;
            // index must be a valid option index; the id field is prefilled with the selected id.
            inputField.text = options[index].text;
            // Share of the scroll range that one level takes; e.g. 4 levels give 0.25.
            oneUnitScrollValue = 1f / levelDropdown.options.Count;
        }

        public void UpdateVisibility(bool editMode)
        {
            editButton.gameObject.SetActive(!editMode);
            playButton.gameObject.SetActive(editMode);

            saveButton.interactable = editMode;
            saveAsButton.gameObject.SetActive(editMode);
            loadFromButton.gameObject.SetActive(editMode);
            shareButton.gameObject.SetActive(editMode);

            saveAsButton.gameObject.SetActive(false);
            loadFromButton.gameObject.SetActive(false);
            // Switching mode always drops the brush selection, which also hides the brush panel.
            brushGroupPanel.SetBrushGroup(null);
        }

        void Update()
        {
            if(InputMode.TextEditMode)
            {
                return;
            }
            if(Input.GetKeyUp(KeyCode.DownArrow))
            {
                UpdateOrderOrSwitchItem(1);
            }
            if(Input.GetKeyUp(KeyCode.UpArrow))
            {
                UpdateOrderOrSwitchItem(-1);
            }
            UpdateScrollbarIfActivated();
            // Space is ignored while a text input field has UI focus, even outside text edit mode.
            if(Input.GetKeyUp(KeyCode.Space) && (EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.GetComponent<TMP_InputField>() == null))
            {
                Button button = editButton.gameObject.activeSelf ? editButton : playButton;
                button.onClick.Invoke();
            }
            foreach(TouchItem touch in TouchInput.touches)
            {
                // A tap counts only if more than DOUBLE_TAP_EPSILON (0.05 s) has passed since the
                // last accepted one; e.g. taps ending at 1.00 s and 1.03 s give one click.
                if(touch.phase == TouchPhase.Ended && OnLevelEditorClick != null && Time.time > clickedTime + DOUBLE_TAP_EPSILON)
                {
                    clickedTime = Time.time;
                    var pos = Board.GridPositionForScreenPoint(touch.position);
                    OnLevelEditorClick(pos);
                }
            }
        }

        void UpdateScrollbarIfActivated()
        {
            if(!scrollbar)
            {
                //When the level dropdown is activated the scrollbar can't be found at first
                if(scrollbar = levelDropdown.GetComponentInChildren<Scrollbar>())
                {
                    // On first discovery, the position is derived from the selection; e.g. value 2
                    // of 10 options gives 1 - 0.2 = 0.8.
                    if(scrollTo == -1)
                    {
                        scrollTo = 1 - (levelDropdown.value / (float)levelDropdown.options.Count);
                    }
                    scrollbar.value = scrollTo;
                }
            }
            else
            {
                // While the scrollbar exists, its value is copied each frame, so a scrollbar found
                // later under the dropdown starts where this one was.
                scrollTo = scrollbar.value;
            }
        }

        void UpdateOrderOrSwitchItem(int delta)
        {
            var newPos = levelDropdown.value + delta;
            // Moves that would leave the list are ignored, e.g. Up at the first level.
            if(newPos < 0 || newPos >= levelDropdown.options.Count)
            {
                return;
            }
            // With the list open, the level itself is reordered; with it closed, only the
            // selection moves.
            if(levelDropdown.IsExpanded)
            {
                moveLevel(delta);
                MoveDropdownItemView(delta);
            }
            else
            {
                levelDropdown.value = newPos;
            }
        }

        void MoveDropdownItemView(int delta)
        {
        }
    }
}
