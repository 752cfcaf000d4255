/*
 * Lets a tester reset one mission. Configure takes the active mission for the given difficulty
 * from the missions manager, and OnResetPressed later passes that same mission to CI_Reset and
 * dismisses the screen. Configure must run before the reset button is pressed, or _activeMission
 * is still null when it is passed on.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;

namespace Alsanor.DiamondDash.Cheats
{
    public class MissionsCheatingRoot : ModalSceneRoot
    {
        #region SerializedFields

        [SerializeField]
        private Toggle _toggleButtonPrefab;

        [SerializeField]
        private ToggleGroup _toggleGroup;

        #endregion

        #region Dependency injections

        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private IMissionsManager _missionsManager;

        #endregion

        #region Private fields


        /// <summary>
        /// Set only by Configure and read only by OnResetPressed.
        /// </summary>
        private MissionModel _activeMission;

        #endregion

        #region Public methods

        public void Configure (MissionDifficulty diff)
        {
            _activeMission = _missionsManager.ActiveMissions[diff];
        }

        #endregion

        #region Cheating buttons

        /// <summary>
        /// Resets the mission held in _activeMission (the one Configure picked), then closes the
        /// screen.
        /// </summary>
        public void OnResetPressed ()
        {
            _missionsManager.CI_Reset(_activeMission);
            Dismiss();
        }

        #endregion

    }
}
