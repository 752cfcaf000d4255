/*
 * Drives the in-scene level editor by wiring the toolbar buttons to the level list and switching
 * between edit and play mode. Entering edit mode removes Core and the event-stream input module,
 * installs a StandaloneInputModule and re-initialises the current level. Entering play mode saves
 * all levels to a temp file; a coroutine then re-enables the event-stream module, reloads the
 * current level from that file, creates Core and starts the level. Win, loss, out-of-moves and
 * exceptions show an alert, and win or loss also returns to edit mode. Init events are forwarded
 * to editor events only while editing, and auto-amount objectives are recounted from the grid.
 */
using System;
using System.Collections.Generic;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace PuzzleCore
{
    public class LevelEditor : Feature
    {
		[Inject]
		InitLevel initLevel;
        [Inject]
        Events events;
        [Inject]
        LevelEditorLevels levels;
        [Inject]
        Grid grid;
        [Inject]
        LevelEditorActions levelEditorActions;
        [Inject]
        LevelEditorObjectivesListView objectivesListView;
        [Inject]
        LevelEditorAdditionalConfigView additionalConfigView;
        [Inject]
        LevelEditorContext context;
        [Inject]
        SpawningSetsEditorView spawningSetsView;
        [Inject]
        Configuration config;
        [Inject]
        Round round;
        [Inject]
        Brushes brushes;
        [Inject]
        Pool pool;
        [Inject]
        AlertView alertView;
        [Inject]
        User user;

        /// <summary>
        /// Scratch copy of the whole level list: SaveToTmp writes it when play mode starts, and
        /// EnableEventStreamModuleAndCreateStream reads it back so the played level includes
        /// unsaved edits.
        /// </summary>
        static readonly string LEVELS_TMP_PATH = Application.persistentDataPath + "/levels.json.tmp";

        public bool inEditMode = false;
        /// <summary>
        /// True only when levelEditorActions was injected and the application is playing. When
        /// false, the constructor wires no UI, and the win, loss and exception handlers do nothing;
        /// win and loss return false.
        /// </summary>
        public readonly bool runningInEditorScene;
        /// <summary>
        /// Cached input modules: the event-stream module is looked up on Engine.instance once, and
        /// the standalone module is added once and afterwards only enabled or disabled.
        /// </summary>
        EventStreamInputModule eventStreamModule;
        StandaloneInputModule standaloneModule;


        public LevelEditor()
        {
            this.runningInEditorScene = this.levelEditorActions != null && Application.isPlaying;
            if (!this.runningInEditorScene)
            {
                return;
            }

            // Handle input events in the bottom UI hud
            levelEditorActions.editButton.onClick.AddListener(() => SwitchEditMode(true));
            levelEditorActions.playButton.onClick.AddListener(() => SwitchEditMode(false));
            levelEditorActions.saveButton.onClick.AddListener(Save);
            levelEditorActions.saveAsButton.onClick.AddListener(SaveAs);
            levelEditorActions.shareButton.onClick.AddListener(Share);
            levelEditorActions.loadFromButton.onClick.AddListener(LoadFrom);
            levelEditorActions.newLevelButton.onClick.AddListener(AddNewLevel);
            levelEditorActions.duplicateLevelButton.onClick.AddListener(DuplicateLevel);
            levelEditorActions.levelDropdown.onValueChanged.AddListener(SetLevel);
            levelEditorActions.inputField.onEndEdit.AddListener(UpdateLevelId);
            // Previous and next clamp to the list bounds. At index 0, Previous gives Max(0, -1) =
            // 0, which SetLevel ignores because the index is unchanged.
            levelEditorActions.previousLevelButton.onClick.AddListener(() => SetLevel(Math.Max(0, levels.currentLevelIndex - 1)));
            levelEditorActions.nextLevelButton.onClick.AddListener(() => SetLevel(Math.Min(levels.Count - 1, levels.currentLevelIndex + 1)));
            levelEditorActions.moveLevel = MoveLevel;
            levelEditorActions.deleteLvlButton.onClick.AddListener(DeleteCurrentLevel);
            levelEditorActions.activeToggle.onValueChanged.AddListener(SwitchActiveToggleOfCurrentLevel);
            levelEditorActions.copyCodeToClipboardButton.onClick.AddListener(this.levels.CopyCodeToClipboard);
            levelEditorActions.OnLevelEditorClick = this.OnClick;
            levelEditorActions.copyCodeToClipboardButton.onClick.AddListener(this.levels.CopyCodeToClipboard);


            levelEditorActions.undoRedoPanel.gameObject.SetActive(false);

            // Use dummy user in scene
            user.state = new User.State();
        }


        /// <summary>
        /// Sync-load warnings stay off during start-up. The chain preloads asset bundles,
        /// initialises brushes, enters edit mode and fills the dropdown, each step after the
        /// previous one completes.
        /// </summary>
        public void Init()
        {
            AssetLoader.logWarningWhenLoadingSync = false;

            Coroutines.Start(this.events
                .PreloadAssetBundles()
                .ContinueWith(() => brushes.Init())
                .ContinueWith(() => SwitchEditMode(true))
                .ContinueWith(UpdateLevelDropdown));
        }


        /// <summary>
        /// Playback forces play mode: a call with true while Engine.isPlayback runs takes the play
        /// branch but skips the temp save. Color assignment is toggled only once all features
        /// report ready.
        /// </summary>
        void SwitchEditMode(bool inEditMode)
        {
            inEditMode = inEditMode && !Engine.isPlayback;
            this.inEditMode = inEditMode;

            if (inEditMode)
            {
                // Handling user click while editing
                RemoveCoreAndEventStreamInputModule();

                // In edit mode, removed color if there are still user selection/actions
                
                if(this.events.AreFeaturesReady())
                    this.events.EnableColorAssignment(false);
                // The level is initialised first and its UI is built only after that completes.
                Coroutines.Start(this.initLevel.Initialize(levels.CurrentLevel).ContinueWith(() => this.initLevel.InitUI()));
            }
            else
            {
                if (levels.CurrentLevel != null && !Engine.isPlayback)
                {
                    // Store the edited level (difference to the last saved level)
                    SaveToTmp();
                }

                if (this.events.AreFeaturesReady())
                    this.events.EnableColorAssignment(true);
                AddCoreAndEventStreamInputModule();
            }

            levelEditorActions.UpdateVisibility(inEditMode);
            // Synchronous-load warnings are logged only in play mode.
            AssetLoader.logWarningWhenLoadingSync = !inEditMode;
        }

        /// <summary>
        /// Core is taken out of both the injector and UpdateManager, but only if it is currently
        /// registered.
        /// </summary>
        void RemoveCoreAndEventStreamInputModule()
        {
            // Remove the event stream input module
            if (Injector.Has<Core>())
            {
                var c = Injector.Get<Core>();
                Injector.Remove<Core>();
                UpdateManager.RemoveUpdatable(c);
            }

            eventStreamModule = eventStreamModule ?? Engine.instance.GetComponent<EventStreamInputModule>();
            eventStreamModule.DeactivateModule();
            eventStreamModule.enabled = false;
            // Clearing Engine.instance.inputModule and forcing the standalone module active hands
            // UI input to the standard Unity module while editing.
            Engine.instance.inputModule = null;

            standaloneModule = standaloneModule ?? Engine.instance.gameObject.AddComponent<StandaloneInputModule>();
            standaloneModule.forceModuleActive = true;
            standaloneModule.enabled = true;
        }

        void AddCoreAndEventStreamInputModule()
        {
            // The standalone module exists only after edit mode has been entered once. The
            // event-stream module is re-enabled later in a coroutine.
            if (standaloneModule)
            {
                standaloneModule.forceModuleActive = false;
                standaloneModule.enabled = false;
            }

            Engine.instance.StartCoroutine(EnableEventStreamModuleAndCreateStream());
        }

        System.Collections.IEnumerator EnableEventStreamModuleAndCreateStream()
        {
            // If the event-stream module was never looked up, because edit mode has not been
            // entered yet, the frame wait and re-enabling are skipped.
            if (eventStreamModule)
            {
                // Delay module enabling by one frame to avoid frameSuppressed < Time.frameCount
                yield return null;
                Engine.instance.inputModule = eventStreamModule;
                eventStreamModule.enabled = true;
                EventSystem.current.sendNavigationEvents = true;
            }

            // CreateNewStream receives the level index and returns the one used to pick the level
            // out of the temp file.
            levels.currentLevelIndex = Engine.instance.CreateNewStream(levels.currentLevelIndex);

            // Force a reload of the level 
            // so Events like "OnLevelEditorInitBrushes" don't 
            // start twice
            levels.CurrentLevel = LevelListHelper.OpenFromFile(LEVELS_TMP_PATH)[levels.currentLevelIndex];

            // Core is created before initialisation is awaited, and StartLevel runs only after
            // Initialize has completed.
            Core core = Injector.Create<Core>();
            yield return this.initLevel.Initialize(levels.CurrentLevel);
            core.StartLevel();
        }

        void SetLevel(int levelIndex)
        {
            SetLevel(levelIndex, false);

        }

        /// <summary>
        /// A call with the current index does nothing unless force is set. Add, duplicate, delete
        /// and load pass force because the index may be unchanged while the level itself differs.
        /// Each accepted change re-enters edit mode, syncs the active toggle and resets the delete
        /// button to white.
        /// </summary>
        void SetLevel(int levelIndex, bool force)
        {
            if (levels.currentLevelIndex != levelIndex || force)
            {
                levels.SetLevelIndex(levelIndex, inEditMode);
                UpdateLevelDropdown();
                SwitchEditMode(true);
                levelEditorActions.activeToggle.isOn = levels.CurrentLevel.active;
                levelEditorActions.deleteLvlButton.GetComponentInChildren<Image>().color = Color.white;

            }

        }

        void MoveLevel(int delta)
        {
            if (this.levels.MoveLevelInList(delta))
            {
                UpdateLevelDropdown();
            }
        }

        /// <summary>
        /// Two-click delete: the first click turns the button image red as an armed state, and the
        /// second click deletes. Because SetLevel resets the color to white, switching level
        /// cancels a pending delete.
        /// </summary>
        void DeleteCurrentLevel()
        {
            Image image = levelEditorActions.deleteLvlButton.GetComponentInChildren<Image>();
            if (image.color == Color.red)
            {
                levels.DeleteCurrentLevel();
                SetLevel(levels.currentLevelIndex, true);
                image.color = Color.white;
            }
            else
            {
                image.color = Color.red;
            }
        }

        void SwitchActiveToggleOfCurrentLevel(bool active)
        {
            levels.CurrentLevel.active = active;
        }

        void UpdateLevelDropdown()
        {
            levelEditorActions.UpdateLevelDropdown(levels.Ids, levels.currentLevelIndex);
        }

        /// <summary>
        /// The id is trimmed before it is stored, so " 12 " becomes "12", and the dropdown is
        /// rebuilt to show it.
        /// </summary>
        void UpdateLevelId(string newLevelId)
        {
            this.levels.CurrentLevel.id = newLevelId.Trim();
            this.UpdateLevelDropdown();
        }

        void AddNewLevel()
        {
            levels.AddNewLevel();
            SetLevel(levels.currentLevelIndex, true);
        }

        void DuplicateLevel()
        {
            levels.DuplicateCurrentLevel();
            SetLevel(levels.currentLevelIndex, true);
        }

        /// <summary>
        /// Clicks reach entities only while editing, and each entity returned for that cell gets
        /// its own tap event.
        /// </summary>
        void OnClick(IntVector2 pos)
        {

            if (inEditMode)
            {
                foreach (Entity entity in grid.GetEntitiesAtPosition(pos))
                {
                    events.LevelEditorTapEntity(entity);
                }
            }
        }

        /// <summary>
        /// After saving, the current level is initialised again.
        /// </summary>
        void Save()
        {
            levels.Save();
            initLevel.Initialize(levels.CurrentLevel);
        }

        void SaveAs()
        {
            levels.SaveAs();
            initLevel.Initialize(levels.CurrentLevel);
        }
        
        /// <summary>
        /// Loading jumps to the first level with force, since the index may already be 0.
        /// </summary>
        void LoadFrom()
        {
            this.levels.LoadFrom();
            this.SetLevel(0, true);
        }

        void SaveToTmp()
        {
            levels.SaveAt(LEVELS_TMP_PATH);
        }

        void Share()
        {
            levels.Share();
        }

        [Priority(100)]
        public bool OnLevelEditorSerializeEntity(Entity e, ref string serialized)
        {
            serialized = e.definition + (e.configuration ?? string.Empty);

            return true;
        }

        [Priority(-100)]
        public bool OnLevelWon()
        {
            if (this.runningInEditorScene)
            {
                this.alertView.Show("Level won!");
                this.SwitchEditMode(true);
            }
            return this.runningInEditorScene;
        }

        [Priority(-100)]
        public bool OnLevelLost()
        {
            return this.Lose();
        }

        [Priority(-100)]
        public bool OnOutOfMoves()
        {
            return this.Lose();
        }

        /// <summary>
        /// Shared by OnLevelLost and OnOutOfMoves, with the same return rule as OnLevelWon.
        /// </summary>
        bool Lose()
        {
            if (this.runningInEditorScene)
            {
                this.alertView.Show("You lost!");
                this.SwitchEditMode(true);
            }
            return this.runningInEditorScene;
        }

        [Priority(100)]
        public void OnInitField(Entity e)
        {
            if (inEditMode)
            {
                this.events.LevelEditorInitField(e);
            }
        }


        [Priority(100)]
        public void OnInitItem(Entity e)
        {
            if (inEditMode)
            {
                this.events.LevelEditorInitItem(e);
            }
        }

        [Priority(100)]
        public void OnInitCover(Entity e)
        {
            if (inEditMode)
            {
                this.events.LevelEditorInitCover(e);
            }
        }

        public void OnLevelEditorInitField(Entity e)
        {
        }


        public void OnLevelEditorInitItem(Entity e)
        {
        }

        public void OnLevelEditorInitCover(Entity e)
        {
        }

        [Priority(1000)] // has to bee done before view creation
        public void OnLevelInitialized()
        {
            // Only in the editor scene: objectives are recounted, the spawning-set dropdown and
            // additional config views are rebuilt, and then other features are notified.
            if (this.runningInEditorScene)
            {
                this.UpdateAutoAmountObjectives();
                spawningSetsView.UpdateDropdown();
                InitAdditionalConfigViews();
                this.events.LevelEditorLevelInitialized();
                this.events.LevelEditorSpawningSetsChanged(levels.CurrentLevel.spawningSets);
            }
        }

        /// <summary>
        /// The view is cleared first so that repeated initialisations do not stack groups. Each
        /// dynamic feature group gets a titled group with a dropdown that reads getValue and writes
        /// back through setValue. Other features may extend each group before the final event
        /// covers the whole view.
        /// </summary>
        public void InitAdditionalConfigViews()
        {
            additionalConfigView.Clear();

            foreach (DynamicFeatureGroup dynamicFeature in this.events.features.dynamicFeatures)
            {
                // Create vertical group and given title
                VerticalLayoutGroup group = additionalConfigView.CreateVerticalGroup(null, dynamicFeature.name);
                // Create Dropdown
                TMP_Dropdown dropdown = additionalConfigView.CreateDropdown(group.gameObject, dynamicFeature.options);
                dropdown.value = dynamicFeature.getValue();
                dropdown.onValueChanged.AddListener(dynamicFeature.setValue);
                this.events.LevelEditorExtendAdditionalConfigView(additionalConfigView, group);
            }

            this.events.LevelEditorInitAdditionalConfigViews(additionalConfigView);
        }

        public void OnException(Exception ex)
        {
            if (this.runningInEditorScene)
            {
                this.alertView.Show(ex.Message);
            }
        }

        public void OnLevelEditorPainted(IntVector2 gridPosition)
        {
            this.UpdateAutoAmountObjectives();
        }

        /// <summary>
        /// Both the level's objective and the round's progress objective at the same index are
        /// recounted. objectiveProgress must therefore have at least as many entries as the level's
        /// objectives.
        /// </summary>
        void UpdateAutoAmountObjectives()
        {
            for (int i = 0; i < this.round.currentLevel.objectives.Length; i++)
            {
                Objective objective = this.round.currentLevel.objectives[i];
                Objective objectiveProgress = this.round.objectiveProgress[i];

                UpdateObjectiveTargetAmount(objective);
                UpdateObjectiveTargetAmount(objectiveProgress);
            }
        }

        /// <summary>
        /// Recounts only autoAmount objectives, and only when the
        /// LevelEditorUpdateAutoAmountObjective event returns false. The amount is reset to 0 and
        /// every cell of every layer is scanned. An entity counts when its objectiveType, or its
        /// type if that is null, equals the objective type, and it adds its hitpoints with a
        /// minimum of 1. For example, three matching entities with 0, 2 and 3 hitpoints give 1 + 2
        /// + 3 = 6.
        /// </summary>
        public void UpdateObjectiveTargetAmount(Objective objective)
        {
            if (objective.autoAmount && !this.events.LevelEditorUpdateAutoAmountObjective(objective))
            {
                objective.targetAmount = 0;

                for (int z = 0; z < Grid.layerCount; z++)
                {
                    for (int x = 0; x < this.grid.size.x; x++)
                    {
                        for (int y = 0; y < this.grid.size.y; y++)
                        {
                            Entity e = this.grid.GetEntity(z, new IntVector2(x, y));

                            if (e != null)
                            {
                                string objectiveType = e.objectiveType ?? e.type;

                                if (objectiveType == objective.type)
                                {
                                    objective.targetAmount += Math.Max(e.hitpoints, 1);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
