/*
 * Lists the objectives of the round's current level in the editor and lets the user add or delete
 * them. round.currentLevel.objectives and round.objectiveProgress are kept as parallel
 * collections: index i of each feeds one LevelEditorObjectiveView, and adding or deleting changes
 * both. The dropdown offers possible objectives not yet in the level, because adding a view
 * removes its option and deleting a view appends one back.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PuzzleCore
{
    [RegisterAs(typeof(IObjectiveListView))]
    public class LevelEditorObjectivesListView: MonoBehaviour, IObjectiveListView
    {
        [Inject] private Round round;
        [Inject] private Events events;
        [Inject] private Grid grid;
        [Inject] private LevelEditor levelEditor;

        [SerializeField] private TMPro.TMP_Dropdown possibleObjectivesDropdown;
        [SerializeField] private Button addButton;
        [SerializeField] private LevelEditorObjectiveView prefab;
        [SerializeField] private GameObject objectivesPanel;
        
        public List<Objective> possibleObjectives = new List<Objective>();
        
        private List<LevelEditorObjectiveView> objectiveViews = new List<LevelEditorObjectiveView>();
        
        public GameObject ObjectivesContainer => gameObject;
        
        private void Awake()
        {
            // The [Inject] fields are filled here, before events is used below.
            Injector.Inject(this);
            addButton.onClick.AddListener(AddObjectiveFromDropdown);
            // The prefab is an inactive template, and each copy is activated by its own Init.
            prefab.gameObject.SetActive(false);
            // Init builds the dropdown from possibleObjectives, which is handed to events here.
            events.LevelEditorInitPossibleObjectives(possibleObjectives);
        }
        
        public void Init()
        {
            var possibleOptions = possibleObjectives
                .OrderBy(o => o.type + (int)o.color)
                .Select(obj => (TMP_Dropdown.OptionData)new ObjectiveOptionData(obj))
                .ToList();
            possibleObjectivesDropdown.options = possibleOptions;

            // Old views are destroyed and the dropdown list is replaced, so calling Init again
            // does not stack views.
            objectivesPanel.DestroyChildren();
            objectiveViews.Clear();
            // objectiveProgress needs an entry at the same index for each level objective.
            for (int i = 0; i < round.currentLevel.objectives.Length; i++)
            {
                var levelObjective = round.currentLevel.objectives[i];
                var roundObjective = round.objectiveProgress[i];
                AddObjectiveView(levelObjective, roundObjective);
            }
        }

        public Vector3 GetPositionOfObjectiveView(Objective objective)
        {
            for (int i = 0; i < objectiveViews.Count; i++)
            {
                // The match is by reference against the round copy, and an objective with no view
                // yields Vector3.zero.
                if (objectiveViews[i].roundObjective == objective)
                {
                    return objectiveViews[i].transform.position;
                }
            }
            return Vector3.zero;
        }

        private void AddObjectiveFromDropdown()
        {
            var newObjective = possibleObjectivesDropdown.options[possibleObjectivesDropdown.value] as ObjectiveOptionData;

            // Two separate instances are made, so the level's target and the round's progress are
            // not one object.
            var targetObjective = new Objective(newObjective.objective);
            var roundObjective = new Objective(newObjective.objective);
            // An array can't grow, so a new array with the objective appended replaces the old
            // one.
            round.currentLevel.objectives = round.currentLevel.objectives.Concat(new[] { targetObjective }).ToArray();
            round.objectiveProgress.Add(roundObjective);

            levelEditor.UpdateObjectiveTargetAmount(targetObjective);
            levelEditor.UpdateObjectiveTargetAmount(roundObjective);

            AddObjectiveView(targetObjective, roundObjective);
        }

        private void AddObjectiveView(Objective levelObjective, Objective roundObjective)
        {
            // The view is created under the prefab's parent and then moved to objectivesPanel.
            var view = Obj.Create(prefab, prefab.transform.parent.gameObject);
            view.transform.SetParent(objectivesPanel.transform);
            view.Init(levelObjective, roundObjective);
            // The lambda captures this view, so each delete button removes only its own objective.
            view.deleteButton.onClick.AddListener(() => DeleteObjectiveFromLevel(view));
            objectiveViews.Add(view);
            
            // Options are matched by ToString, the same text the option label is built from.
            var dropdownOption = possibleObjectivesDropdown.options.FirstOrDefault(
                o => ((ObjectiveOptionData) o).objective.ToString() == levelObjective.ToString());
            if (dropdownOption != null)
            {
                possibleObjectivesDropdown.options.Remove(dropdownOption);
                possibleObjectivesDropdown.RefreshShownValue();
                // This keeps the selection in range: with 3 options and value 2, Count is 2 after
                // the removal and value becomes 1.
                possibleObjectivesDropdown.value = Mathf.Min(possibleObjectivesDropdown.value, possibleObjectivesDropdown.options.Count - 1);
            }
        }

        private void DeleteObjectiveFromLevel(LevelEditorObjectiveView view)
        {
            // Except builds a new array without the objective, and as a set difference it also
            // drops repeated entries.
            round.currentLevel.objectives = round.currentLevel.objectives.Except(new[] {view.levelObjective}).ToArray();
            round.objectiveProgress.Remove(view.roundObjective);
            Obj.Destroy(view);
            objectiveViews.Remove(view);
            
            // The option for a possible objective with the same type and color is appended to the
            // end, not re-sorted.
            var dropdownOption = possibleObjectives.FirstOrDefault(
                o => o.type == view.levelObjective.type && o.color == view.levelObjective.color);
            if (dropdownOption != null)
            {
                possibleObjectivesDropdown.options.Add(new ObjectiveOptionData(dropdownOption));
                possibleObjectivesDropdown.RefreshShownValue();
            }
        }

        private class ObjectiveOptionData: TMP_Dropdown.OptionData
        {
            public Objective objective;
            public ObjectiveOptionData(Objective objective): base(objective.ToString())
            {
                this.objective = objective;
            }
        }
    }
}
