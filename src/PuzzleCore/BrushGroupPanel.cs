/*
 * Lets the level editor paint brushes from one selected BrushGroup onto the board. SetBrushGroup
 * is the entry point: it makes sure injection and button listeners are in place, stores the group,
 * refreshes the brush image, name and cursor preview through UpdateBrush, and shows or hides the
 * whole panel. Each frame, Update turns touches into grid cells and paints each new cell of a
 * stroke once, while the mouse moves the preview. lastPaintedGridPositions is the shared stroke
 * state and is cleared when a touch ends. Buttons, arrow keys and digit keys change the current
 * brush, and the fade toggle drives sorting-layer visibility through the view factory.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PuzzleCore
{
    public class BrushGroupPanel : MonoBehaviour
    {
        [SerializeField]
        Image brushImage;
        [SerializeField]
        Button previous, next, clear;
        [SerializeField]
        Toggle fadeOtherSortingLayersToggle;
        [SerializeField]
        Toggle deleteEmptyRowsAndColumnsToggle;
        [SerializeField]
        GameObject brushClearOverlay;
        [SerializeField]
        TextMeshProUGUI brushName;
        [SerializeField]
        BoardView boardView;
        [SerializeField]
        SpriteRenderer brushPreview;
        [SerializeField]
        GameObject brushPreviewClearOverlay;

        [Inject]
        private ViewFactory viewFactory;
        [Inject]
        private Round round;
        [Inject]
        private LevelEditor levelEditor;
        [Inject]
        private Events events;
        [Inject]
        private Grid grid;

        public BrushGroup brushGroup;

        /// <summary>
        /// Cells already painted in the current stroke, so a cell is not repainted while the finger
        /// stays on it; the whole list is handed to UpdateGridAndView and cleared on
        /// TouchPhase.Ended.
        /// </summary>
        List<IntVector2> lastPaintedGridPositions = new List<IntVector2>();
        /// <summary>
        /// Guards Init so it runs once, whether Awake or an early SetBrushGroup call comes first.
        /// </summary>
        bool initalised;

        void Awake()
        {
            if(!initalised)
            {
                Init();
            }
        }

        void Init()
        {
            Injector.Inject(this);

            // Only these three buttons and the fade toggle get listeners; the delete-empty toggle
            // is read directly each time a cell is painted.
            previous.onClick.AddListener(HandlePreviousButtonClick);
            next.onClick.AddListener(HandleNextButtonClick);
            clear.onClick.AddListener(HandleClearButtonClick);
            fadeOtherSortingLayersToggle.onValueChanged.AddListener(HandleFadeOtherSortingLayers);
            initalised = true;
        }

        void OnEnable()
        {
            // Reapplies the stored group; with no group, SetBrushGroup(null) deactivates this
            // GameObject again, so the panel stays visible only while a group is set.
            SetBrushGroup(brushGroup);
        }

        void HandleNextButtonClick()
        {
            if(brushGroup != null)
            {
                brushGroup.MoveNext();
                UpdateBrush();
            }
        }

        void HandlePreviousButtonClick()
        {
            if(brushGroup != null)
            {
                brushGroup.MovePrevious();
                UpdateBrush();
            }
        }

        public void UpdateBrush()
        {
            if(brushGroup != null)
            {
                brushImage.sprite = brushGroup.CurrentBrush.sprite;
                brushName.text = brushGroup.CurrentBrush.name;

                brushPreview.sprite = brushImage.sprite;
                // Hides previews of earlier brushes that were parented here, so only the current
                // brush's preview object is visible.
                foreach(Transform child in brushPreview.transform)
                {
                    child.gameObject.SetActive(false);
                }
                if(brushGroup.CurrentBrush.previewObject)
                {
                    // The sprite is cleared so the preview object alone is drawn at the cursor; it
                    // is reparented without keeping its world position and centred on the preview.
                    brushPreview.sprite = null;
                    brushGroup.CurrentBrush.previewObject.transform.SetParent(brushPreview.transform, false);
                    brushGroup.CurrentBrush.previewObject.transform.localPosition = Vector3.zero;
                    brushGroup.CurrentBrush.previewObject.SetActive(true);
                }

                // Clear brushes show an overlay both on the panel image and on the cursor preview.
                bool makeBrushTransparent = brushGroup.CurrentBrush is BrushGroupClearBrush;
                brushPreviewClearOverlay.SetActive(makeBrushTransparent);
                brushClearOverlay.SetActive(makeBrushTransparent);
            }
        }

        void HandleClearButtonClick()
        {
            SetBrushGroup(null);
        }

        void HandleFadeOtherSortingLayers(bool value)
        {
            UpdateSortingLayerVisibility();
        }

        public void SetBrushGroup(BrushGroup selected)
        {
            // Must run before anything below, since that needs injected services and wired
            // listeners; SetBrushGroup can be called before Awake.
            if(!initalised)
            {
                Init();
            }
            brushGroup = selected;
            if(selected != null)
            {
                // Stepping means nothing with a single brush, so both arrow buttons are disabled
                // when the group has one brush or none.
                previous.interactable = selected.brushes.Count > 1;
                next.interactable = selected.brushes.Count > 1;
                UpdateBrush();
                events.LevelEditorBrushGroupSelected(selected);
            }

            // The argument is not read: UpdateSortingLayerVisibility checks the toggle and
            // brushGroup itself, so a null group restores the original sprite visibility.
            HandleFadeOtherSortingLayers(selected != null && fadeOtherSortingLayersToggle.isOn);

            brushImage.gameObject.SetActive(selected != null);
            brushPreview.gameObject.SetActive(selected != null);
            // Deactivating the panel also stops Update; enabling it again runs OnEnable.
            gameObject.SetActive(selected != null);
        }

        void Update()
        {
            if(brushGroup == null)
            {
                return;
            }

            HandleKeyboardShortcuts();

            foreach(TouchItem touch in TouchInput.touches)
            {
                // Every touch is mapped to a cell, but only Began and Moved paint.
                var gridPos = GridPositionForScreenPoint(touch.position);
                if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
                {
                    // Example: dragging over cells (1,1), (1,1), (2,1) paints (1,1) once and (2,1)
                    // once; cells outside the grid are skipped.
                    if(!lastPaintedGridPositions.Contains(gridPos) && IsValidGridPosition(gridPos))
                    {
                        // Only a successful Paint is recorded, so a refused cell can be tried
                        // again in the same stroke; the view update then gets every cell painted
                        // so far in the stroke.
                        if(brushGroup.CurrentBrush.Paint(gridPos))
                        {
                            lastPaintedGridPositions.Add(gridPos);
                            brushGroup.CurrentBrush.UpdateGridAndView(lastPaintedGridPositions, deleteEmptyRowsAndColumnsToggle.isOn);
                            events.LevelEditorPainted(gridPos);
                        }
                        // Runs for every new valid cell, painted or not, so fading follows the
                        // current brush's layer.
                        UpdateSortingLayerVisibility();
                    }
                }
                if(touch.phase == TouchPhase.Ended)
                {
                    lastPaintedGridPositions.Clear();
                }
            }

            if(Input.mousePresent)
            {
                IntVector2 currentMouseGridPos = GridPositionForScreenPoint(Input.mousePosition);
                // The preview is hidden while the mouse is over a cell outside the grid and
                // otherwise sits on the cell centre.
                brushPreview.gameObject.SetActive(IsValidGridPosition(currentMouseGridPos));
                brushPreview.transform.localPosition = currentMouseGridPos;
                // Cells are centred on integer coordinates, so a sprite whose pivot is its
                // bottom-left corner is shifted by half a cell to cover the cell; e.g. cell (3,2)
                // puts such a sprite at (2.5,1.5).
                if(brushPreview.sprite && brushPreview.sprite.pivot == Vector2.zero)
                {
                    Vector3 pos = brushPreview.transform.localPosition;
                    pos.x -= 0.5f;
                    pos.y -= 0.5f;
                    brushPreview.transform.localPosition = pos;
                    // The clear overlay then gets a local offset of half a unit on each axis; with
                    // a centred pivot or no sprite it stays at zero.
                    brushPreviewClearOverlay.transform.localPosition = Vector3.one / 2;
                }
                else
                {
                    brushPreviewClearOverlay.transform.localPosition = Vector3.zero;
                }
            }
        }

        void HandleKeyboardShortcuts()
        {
            // No shortcuts while an input field is being edited, so typed digits and arrows do not
            // change the brush.
            if(InputMode.TextEditMode)
            {
                return;
            }
            if(Input.GetKeyUp(KeyCode.Escape))
            {
                // Escape jumps to the last brush of the group.
                brushGroup.MoveToLast();
                UpdateBrush();
            }
            int newIndex = TryGetSelectedIndex();
            // A digit key selects that brush index; 0, no key (-1) and indices past the end are
            // ignored. Example: with 4 brushes, key 3 selects index 3 and key 5 does nothing.
            if(newIndex > 0 && newIndex < brushGroup.brushes.Count)
            {
                brushGroup.index = newIndex;
                UpdateBrush();
            }

            if(Input.GetKeyUp(KeyCode.LeftArrow))
            {
                HandlePreviousButtonClick();
            }
            if(Input.GetKeyUp(KeyCode.RightArrow))
            {
                HandleNextButtonClick();
            }
        }

        int TryGetSelectedIndex()
        {
            // Returns the digit of the first top-row number key released this frame, checked from
            // 0 to 9.
            for(int i = (int)KeyCode.Alpha0; i <= (int)KeyCode.Alpha9; i++)
            {
                if(Input.GetKeyUp((KeyCode)i))
                {
                    return i - (int)KeyCode.Alpha0;
                }
            }
            // Ten more key codes starting at 256 map the same way to 0 to 9; -1 means no digit key
            // was released.
            for(int i = 256; i <= 265; i++)
            {
                if(Input.GetKeyUp((KeyCode)i))
                {
                    return i - 256;
                }
            }
            return -1;
        }

        void UpdateSortingLayerVisibility()
        {
            if(fadeOtherSortingLayersToggle.isOn && brushGroup != null)
            {
                // Uses only the first brush component's layer, so a brush needs at least one
                // component while fading is on.
                int gridLayerId = brushGroup.CurrentBrush.brushComponents[0].layerIdForFadeSortingLayers;
                int id = GetSortingLayerIdForGridLayer(gridLayerId);
                viewFactory.UpdateSpriteLayerVisibility(id);
            }
            else
            {
                viewFactory.UpdateSpriteLayerVisibilityToOriginalValues();
            }
        }

        public int GetSortingLayerIdForGridLayer(int layerId)
        {
            // Maps grid layers 0 to 3 to fixed sorting-layer ids; e.g. layer 2 gives 600, and any
            // other value, negatives included, gives 300.
            switch(layerId)
            {
                case 0:
                    return 400;
                case 1:
                    return 500;
                case 2:
                    return 600;
                case 3:
                    return 800;
                default:
                    return 300;
            }
        }

        IntVector2 GridPositionForScreenPoint(Vector2 screenPos)
        {
            // Goes from screen to world through the board camera, then into board-local space, and
            // rounds each axis to the nearest integer; e.g. local (2.4, 0.6) gives cell (2,1).
            // Local z is dropped.
            var worldPos = boardView.boardCamera.ScreenToWorldPoint(screenPos);
            var localPos = boardView.transform.InverseTransformPoint(worldPos);
            return new IntVector2(Mathf.RoundToInt(localPos.x), Mathf.RoundToInt(localPos.y));
        }

        bool IsValidGridPosition(IntVector2 pos)
        {
            // Valid cells lie in [0, maxSize) on both axes; e.g. with maxSize (8,10), x runs from
            // 0 to 7 and y from 0 to 9.
            return pos.x >= 0 && pos.y >= 0 && pos.x < Grid.maxSize.x && pos.y < Grid.maxSize.y;
        }
    }
}
