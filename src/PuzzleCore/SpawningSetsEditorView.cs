/*
 * Editor panel for a level's spawning sets and its optional list of global spawning constraints. A
 * dropdown lists the sets sorted by id, with the global constraints last when present. Selecting
 * an option rebuilds the pooled entry rows and the config view from that option's data. An
 * add-entry panel cycles through spawnable brushes not yet used in the selected list, and the add,
 * remove and duplicate buttons change the Level directly. Removing a set renumbers the ids of
 * later sets and of the grid fields that point to them, and set changes are reported to events and
 * the brush group panel. UpdateDropdown must run first, because it lazily injects dependencies and
 * wires the listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.NativeShare;

namespace PuzzleCore
{
    public class SpawningSetsEditorView : MonoBehaviour
    {
        /// <summary>
        /// Holds entryImage and the previous, next and add buttons; it is moved after the entry
        /// rows each time it refreshes.
        /// </summary>
        [SerializeField] private RectTransform addEntryPanel;
        [SerializeField] private Image entryImage;
        [SerializeField] private Button previousEntry;
        [SerializeField] private Button nextEntry;
        [SerializeField] private Button addEntry;
        [SerializeField] private TMP_Dropdown dropdown;

        [SerializeField] private RectTransform entriesContainer;
        /// <summary>
        /// Deactivated in Init and used only as the source for cloned rows.
        /// </summary>
        [SerializeField] private SpawningSetEntryView entryViewTemplate;
        [SerializeField] private SpawningSetConfigView configView;

        /// <summary>
        /// Opens a choice between duplicating a set and adding global constraints, unless global
        /// constraints already exist.
        /// </summary>
        [SerializeField] private Button addButton;
        [SerializeField] private Button removeButton;
        [SerializeField] private Button duplicateSpawningSetButton;
        [SerializeField] private Button addGlobalConstraintsButton;
        [SerializeField] private Button addClickAwayBackgroundButton;

        [Inject] private Events events;
        [Inject] private Round round;
        [Inject] private Brushes brushes;
        [Inject] private BrushGroupPanel brushGroupPanel;
        [Inject] private AlertView alertView;
        [Inject] private Grid grid;

        /// <summary>
        /// Pool of rows in which view i shows entry i. Views past the current entry count are
        /// hidden and reused, never destroyed.
        /// </summary>
        private List<SpawningSetEntryView> entryViews = new List<SpawningSetEntryView>();

        /// <summary>
        /// One pair per brush that has a spawnable component, pairing that component with the brush
        /// sprite.
        /// </summary>
        private KeyValuePair<BrushComponent, Sprite>[] brushSpritePairs;
        /// <summary>
        /// Pairs whose definition is not yet used in the selected list; availablePairsIndex is the
        /// one shown in entryImage.
        /// </summary>
        private KeyValuePair<BrushComponent, Sprite>[] availablePairs;
        private int availablePairsIndex;

        private Level Level => round.currentLevel;

        /// <summary>
        /// Null when the dropdown value is outside the options, for example value 0 with no
        /// options.
        /// </summary>
        private SpawningOptionData CurrentSpawningData => dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value] as SpawningOptionData : null;

        private bool initialised;
        /// <summary>
        /// Injection must run before Level, brushes or grid are read, so every public entry goes
        /// through the initialised check.
        /// </summary>
        private void Init()
        {
            Injector.Inject(this);

            // Only the first spawnable component of each brush is taken; when it is not a
            // BrushComponent the cast gives null and the brush is dropped.
            brushSpritePairs = brushes.brushGroups.SelectMany(bg => bg.brushes).Select(b => new KeyValuePair<BrushComponent, Sprite>(b.brushComponents.FirstOrDefault(c => c.spawnable) as BrushComponent, b.sprite)).Where(kvp => kvp.Key != null).ToArray();

            addButton.onClick.AddListener(HandleAdd);
            removeButton.onClick.AddListener(HandleRemove);
            duplicateSpawningSetButton.onClick.AddListener(DuplicateSpawningSet);
            addGlobalConstraintsButton.onClick.AddListener(AddGlobalConstraints);
            addClickAwayBackgroundButton.onClick.AddListener(() => ShowAddSpecificButtons(false));

            dropdown.onValueChanged.AddListener(HandleDropdownChanged);
            entryViewTemplate.gameObject.SetActive(false);

            previousEntry.onClick.AddListener(HandlePreviousEntry);
            nextEntry.onClick.AddListener(HandleNextEntry);
            addEntry.onClick.AddListener(HandleAddEntry);

            initialised = true;
        }

        public void UpdateDropdown()
        {
            if (!initialised)
            {
                Init();
            }
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            // Sorts the level's own list in place, so option order follows set id.
            Level.spawningSets.Sort((a, b) => a.id.CompareTo(b.id));
            foreach (var spawningSet in Level.spawningSets)
            {
                options.Add(new SpawningOptionData(spawningSet));
            }
            if (Level.globalSpawningConstraints != null)
            {
                options.Add(new SpawningOptionData(Level.globalSpawningConstraints));
            }
            dropdown.options = options;
            if (options.Count > 0)
            {
                ChangeDropdown(0);
            }
        }

        /// <summary>
        /// Setting dropdown.value to its current value raises no onValueChanged, so in that case
        /// the label is refreshed and the handler is called directly to rebuild the rows.
        /// </summary>
        private void ChangeDropdown(int newValue)
        {
            if (dropdown.value != newValue)
            {
                dropdown.value = newValue;
            }
            else
            {
                dropdown.RefreshShownValue();
                HandleDropdownChanged(newValue);
            }
        }

        private void HandleDropdownChanged(int value)
        {
            GenerateEntries(CurrentSpawningData);
        }

        /// <summary>
        /// A null option hides every row and the add panel. Otherwise rows 0 to n-1 are filled,
        /// extra rows are hidden, and configView gets the set, which is null for global
        /// constraints.
        /// </summary>
        private void GenerateEntries(SpawningOptionData optionData)
        {
            if (optionData != null)
            {
                for (var i = 0; i < optionData.AmountOfEntries; i++)
                {
                    InitEntryView(i, optionData);
                }
                HideSurplus(optionData.AmountOfEntries);
                UpdateAddEntryPanel(optionData.AlreadyUsedDefinitions);
                configView.Init(optionData.set);
            }
            else
            {
                HideSurplus(0);
                addEntryPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// onRemove is set again on each call because HideSurplus clears it on rows it hides.
        /// </summary>
        private void InitEntryView(int i, SpawningOptionData optionData)
        {
            SpawningSetEntryView entryView = GetOrCreateEntryView(i);
            if (optionData.set != null)
            {
                entryView.Init(optionData.set, i, GetSprite(optionData.set.entries[i].definition, optionData.set.entries[i].configuration));
            }
            else
            {
                entryView.Init(optionData.globalConstraints, i, GetSprite(optionData.globalConstraints[i].definition, optionData.globalConstraints[i].configuration));
            }
            entryView.onRemove = HandleRemoveEntry;
        }

        /// <summary>
        /// Grows the pool by at most one view per call, so callers request indexes in ascending
        /// order or at most one past the end.
        /// </summary>
        private SpawningSetEntryView GetOrCreateEntryView(int index)
        {
            if (entryViews.Count <= index)
            {
                entryViews.Add(Obj.Create(entryViewTemplate, entriesContainer.gameObject));
            }
            return entryViews[index];
        }

        private void HandleAddEntry()
        {
            // The brush to add is found by the sprite currently shown, not by availablePairsIndex.
            KeyValuePair<BrushComponent, Sprite> kvp = availablePairs.First(k => k.Value == entryImage.sprite);
            if (kvp.Key != null)
            {
                SpawningOptionData optionData = CurrentSpawningData;
                int index;
                if (optionData.set != null)
                {
                    index = optionData.set.entries.Count;
                    // New set entries start with no maximum (-1), minimum 0 and weight 1; global
                    // constraints get the same bounds but have no weight.
                    optionData.set.entries.Add(new SpawningSet.Entry
                    {
                        definition = kvp.Key.definition,
                        configuration = kvp.Key.configuration,
                        max = -1,
                        min = 0,
                        weight = 1
                    });
                }
                else
                {
                    index = optionData.globalConstraints.Count;
                    optionData.globalConstraints.Add(new SpawningConstraints()
                    {
                        definition = kvp.Key.definition,
                        configuration = kvp.Key.configuration,
                        max = -1,
                        min = 0
                    });
                }
                InitEntryView(index, optionData);
                // Refreshing the panel drops the brush just added from the choices.
                UpdateAddEntryPanel(optionData.AlreadyUsedDefinitions);
            }
        }

        /// <summary>
        /// Removes the data, then moves the removed row's view to the end of the pool and the
        /// hierarchy so the remaining views keep matching entry order. With views A, B, C, D and
        /// index 1 removed, the pool becomes A, C, D, B; C and D have their index lowered from 2
        /// and 3 to 1 and 2, and B is hidden.
        /// </summary>
        private void HandleRemoveEntry(int index)
        {
            if (CurrentSpawningData.set != null)
            {
                CurrentSpawningData.set.entries.RemoveAt(index);
            }
            else
            {
                CurrentSpawningData.globalConstraints.RemoveAt(index);
            }
            var view = entryViews[index];
            entryViews.RemoveAt(index);
            entryViews.Add(view);
            view.GetComponent<RectTransform>().SetAsLastSibling();
            for (int i = index; i < CurrentSpawningData.AmountOfEntries; i++)
            {
                entryViews[i].index--;
            }
            HideSurplus(CurrentSpawningData.AmountOfEntries);
            UpdateAddEntryPanel(CurrentSpawningData.AlreadyUsedDefinitions);
        }

        /// <summary>
        /// Clearing onRemove keeps hidden rows from removing entries through a stale callback.
        /// </summary>
        private void HideSurplus(int amount)
        {
            for (var i = amount; i < entryViews.Count; i++)
            {
                entryViews[i].onRemove = null;
                entryViews[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Recomputes the unused brushes while keeping the current choice if it is still available.
        /// With choices X, Y, Z showing Y, and Y now used, the choices become X and Z; FindIndex
        /// returns -1, which clamps to 0, so X is shown. With no choices left, the panel hides.
        /// </summary>
        private void UpdateAddEntryPanel(IEnumerable<string> alreadyUsedDefinitions)
        {
            addEntryPanel.gameObject.SetActive(true);
            addEntryPanel.SetAsLastSibling();

            var currentBrush = availablePairs != null && availablePairs.Length > 0 ? availablePairs[availablePairsIndex].Value : null;
            // Used keys are compared against each pair's DefinitionPlusConfiguration.
            availablePairs = brushSpritePairs.Where(kvp => !alreadyUsedDefinitions.Contains(kvp.Key.DefinitionPlusConfiguration)).ToArray();
            var addEntryPossible = availablePairs.Length > 0;
            if (addEntryPossible)
            {
                availablePairsIndex = Mathf.Clamp(Array.FindIndex(availablePairs, kvp => kvp.Value == currentBrush), 0, availablePairs.Length - 1);
                entryImage.sprite = availablePairs[availablePairsIndex].Value;
            }
            else
            {
                availablePairsIndex = 0;
                addEntryPanel.gameObject.SetActive(false);
            }
        }

        private void HandlePreviousEntry()
        {
            MoveEntryDelta(-1);
        }

        private void HandleNextEntry()
        {
            MoveEntryDelta(1);
        }

        /// <summary>
        /// Wraps at both ends; with three choices, index 0 and delta -1 gives 2, and index 2 and
        /// delta 1 gives 0.
        /// </summary>
        private void MoveEntryDelta(int delta)
        {
            availablePairsIndex += delta;
            if (availablePairsIndex < 0)
            {
                availablePairsIndex = availablePairs.Length - 1;
            }
            else if (availablePairsIndex >= availablePairs.Length)
            {
                availablePairsIndex = 0;
            }
            entryImage.sprite = availablePairs[availablePairsIndex].Value;
        }

        /// <summary>
        /// A null configuration is treated as empty so it can match pairs. When nothing matches,
        /// Array.Find returns a default pair and the sprite is null.
        /// </summary>
        private Sprite GetSprite(string definition, string configuration)
        {
            if (configuration == null)
            {
                configuration = string.Empty;
            }
            return Array.Find(brushSpritePairs, kvp => kvp.Key.definition == definition && kvp.Key.configuration == configuration).Value;
        }

        /// <summary>
        /// With global constraints present, the only thing left to add is a set, so the choice
        /// buttons are skipped.
        /// </summary>
        private void HandleAdd()
        {
            if (Level.globalSpawningConstraints != null)
            {
                DuplicateSpawningSet();
            }
            else
            {
                ShowAddSpecificButtons(true);
            }
        }

        private void ShowAddSpecificButtons(bool show)
        {
            addGlobalConstraintsButton.gameObject.SetActive(show);
            duplicateSpawningSetButton.gameObject.SetActive(show);
            addClickAwayBackgroundButton.gameObject.SetActive(show);
        }

        /// <summary>
        /// Removal keeps set ids contiguous from 0, which DuplicateSpawningSet relies on when it
        /// assigns id as the set count. Removing set 1 of sets 0, 1, 2 turns set 2 into set 1, and
        /// grid fields pointing to id 2 get configuration "1".
        /// </summary>
        private void HandleRemove()
        {
            if (CurrentSpawningData == null)
            {
                return;
            }
            if (CurrentSpawningData.set != null)
            {
                int setId = CurrentSpawningData.set.id;
                // Refuses while any Spawner or FluidSpawnerReceiver field still uses this set id.
                if (grid.fields.Flatten().Any(f => f != null && (f.type == "Spawner" || f.type == "FluidSpawnerReceiver") && f.spawning.id == setId))
                {
                    alertView.Show("Grid contains spawner that use this spawning set. Remove or exchange them them before deleting the set.");
                    return;
                }
                
                Level.spawningSets.Remove(CurrentSpawningData.set);
                
                grid.fields.Flatten()
                    .Where(f => f != null && f.spawning != null && f.spawning.id > setId)
                    .ForEach(f => {
                        // The lowered id is written as the field's configuration, and the field is
                        // reinitialised through events.
                        f.configuration = (f.spawning.id-1).ToString();
                        events.InitField(f);
                    });

                Level.spawningSets
                    .Where(s => s.id > setId)
                    .ForEach(s => {
                        s.id--;
                        // Existing dropdown labels are renamed in place rather than rebuilt.
                        dropdown.options.Cast<SpawningOptionData>().First(o => o.set == s).text = $"SpawningSet {s.id}";
                    });
                UpdateBrushGroupAndUi();
            }
            else
            {
                Level.globalSpawningConstraints = null;
            }
            dropdown.options.Remove(CurrentSpawningData);
            // The selection is clamped so that removing the last option selects the new last one.
            ChangeDropdown(Mathf.Clamp(dropdown.value, 0, dropdown.options.Count - 1));
        }

        /// <summary>
        /// Builds a new list from the selected set's entries and copies its minMoves; with global
        /// constraints or nothing selected, the new set starts empty. Its id is the current set
        /// count.
        /// </summary>
        private void DuplicateSpawningSet()
        {
            ShowAddSpecificButtons(false);
            SpawningSet newSet = new SpawningSet();
            var sourceSet = CurrentSpawningData?.set;
            newSet.entries = sourceSet != null ? new List<SpawningSet.Entry>(sourceSet.entries) : new List<SpawningSet.Entry>();
            if (sourceSet != null)
            {
                newSet.minMoves = sourceSet.minMoves;
            }
            newSet.id = Level.spawningSets.Count;
            Level.spawningSets.Add(newSet);
            var optionData = new SpawningOptionData(newSet);
            // Inserting before a trailing global constraints option keeps that option last.
            if (dropdown.options.Count > 0 && ((SpawningOptionData)dropdown.options.Last()).globalConstraints != null)
            {
                dropdown.options.Insert(dropdown.options.Count-1, optionData);  
            }
            else
            {
                dropdown.options.Add(optionData);
            }
            ChangeDropdown(dropdown.options.FindIndex(o => o == optionData));
            UpdateBrushGroupAndUi();
        }

        private void UpdateBrushGroupAndUi()
        {
            events.LevelEditorSpawningSetsChanged(Level.spawningSets);
            brushGroupPanel.UpdateBrush();
        }

        /// <summary>
        /// Only reachable while no global constraints exist; it creates an empty list, appends its
        /// option last and selects it.
        /// </summary>
        private void AddGlobalConstraints()
        {
            ShowAddSpecificButtons(false);
            Level.globalSpawningConstraints = new List<SpawningConstraints>();
            var optionData = new SpawningOptionData(Level.globalSpawningConstraints);
            dropdown.options.Add(optionData);
            ChangeDropdown(dropdown.options.Count-1);
        }

        /// <summary>
        /// Exactly one of set and globalConstraints is non-null, depending on which constructor was
        /// used.
        /// </summary>
        private class SpawningOptionData : TMP_Dropdown.OptionData
        {
            public SpawningSet set;
            public List<SpawningConstraints> globalConstraints;
            
            public SpawningOptionData(SpawningSet set) : base($"SpawningSet {set.id}")
            {
                this.set = set;
            }

            public SpawningOptionData(List<SpawningConstraints> globalConstraints) : base("Global Constraints")
            {
                this.globalConstraints = globalConstraints;
            }

            public int AmountOfEntries => set != null ? set.entries.Count : globalConstraints.Count;

            /// <summary>
            /// Set entries are keyed by definition plus configuration, while global constraints are
            /// keyed by definition alone.
            /// </summary>
            public IEnumerable<string> AlreadyUsedDefinitions => set != null ? set.entries.Select(e => e.definition + e.configuration) : globalConstraints.Select(c => c.definition);
        }
    }
}
