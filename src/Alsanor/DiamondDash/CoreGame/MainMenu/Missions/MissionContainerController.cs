/*
 * Holds one mission slot and switches it between in-progress, modify and completed views by
 * activating the matching child controller's GameObject. The active flags are the state itself:
 * the setter writes them and the getter reads them back. Configure links the slot to its
 * MissionsRoot and wires the two buttons. UpdateModelAndView feeds a mission to the views and
 * picks the view from the mission's Completed flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Missions;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
    public class MissionContainerController : MonoBehaviour
    {
        [SerializeField]
        private Button _modifyMissionStateButton;
        [SerializeField]
        private Button _closeModifyMissionStateButton;
        [SerializeField]
        private InProgressStateController _inProgressStateController;
        [SerializeField]
        private ModifyMissionStateController _modifyMissionStateController;
        [SerializeField]
        private MissionStateController _completedStateController;

        private enum State
        {
            None,
            InProgress,
            Modify,
            Completed
        }

        public MissionsRoot MissionsRoot { get; private set; }
        

        /// <summary>
        /// If more than one view is active, Completed wins over Modify, which wins over InProgress.
        /// </summary>
        private State CurrentState
        {
            get
            {
                if (_completedStateController.gameObject.activeSelf)
                {
                    return State.Completed;
                }
                if (_modifyMissionStateController.gameObject.activeSelf)
                {
                    return State.Modify;
                }
                if (_inProgressStateController.gameObject.activeSelf)
                {
                    return State.InProgress;
                }
                return State.None;
            }
            set
            {
                // Each view is turned on only if it matches the value, so None hides all three.
                _completedStateController.gameObject.SetActive(value == State.Completed);
                _modifyMissionStateController.gameObject.SetActive(value == State.Modify);
                _inProgressStateController.gameObject.SetActive(value == State.InProgress);
            }
        }

        public void Configure(MissionsRoot missionsRoot)
        {
            // All views stay hidden until a mission model arrives.
            CurrentState = State.None;
            MissionsRoot = missionsRoot;
            // Each Configure call adds another listener to each button, so Configure runs once per
            // slot.
            _modifyMissionStateButton.onClick.AddListener(OnModifyMissionStateButtonPressed);
            _closeModifyMissionStateButton.onClick.AddListener(OnCloseModifyMissionStateButtonPressed);
            // The modify view gets a back-reference to this container.
            _modifyMissionStateController.Configure(this);
        }

        public void UpdateModelAndView(MissionModel missionModel)
        {
            // Completed missions keep their progress views; only the completed view takes the model.
            if (!missionModel.Completed)
            {
                _inProgressStateController.UpdateModel(missionModel);
                _modifyMissionStateController.UpdateModel(missionModel);
            }
            // The completed view is updated in both cases, and the state then follows
            // missionModel.Completed.
            _completedStateController.UpdateModel(missionModel);
            CurrentState = missionModel.Completed ? State.Completed : State.InProgress;
        }
        
        public void OnMissionCompleted(MissionModel completedMissionModel)
        {
            // The root first updates its points bar and special-level view; then this slot
            // switches to the completed view without taking a new model.
            MissionsRoot.OnMissionCompletedByPaying(completedMissionModel);
            CurrentState = State.Completed;
        }

        public void OnMissionReplaced(MissionModel newMissionModel)
        {
            // A replacement mission goes through the same path as any new one, so an uncompleted
            // replacement lands in the in-progress view.
            UpdateModelAndView(newMissionModel);
        }

        private void OnModifyMissionStateButtonPressed()
        {
            CurrentState = State.Modify;
        }

        private void OnCloseModifyMissionStateButtonPressed()
        {
            CurrentState = State.InProgress;
        }
    }
}
