/*
 * Modal pause menu that records which button closed it. Configure runs before the menu is shown:
 * it enables or disables Restart and Exit, copies the stored sound setting into the toggle and
 * attaches the listeners. Each button sets PauseResult and dismisses the modal, while the toggle
 * writes straight back to UserSettings.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.PauseMenu
{
    using UnityEngine;
    using UnityEngine.UI;
    using Alsanor.DiamondDash.Foundation.Injection;
    using Alsanor.DiamondDash.Foundation.SceneRoot;
    using Alsanor.DiamondDash.Services;

    public class PauseMenuRoot : ModalSceneRoot
    {
        public enum Result
        {
            None,
            Resume,
            Restart,
            Exit
        }

        [Inject] private UserSettings _userSettings;

        [SerializeField] private Button _resumeButton;

        [SerializeField] private Button _restartButton;

        [SerializeField] private Button _exitButton;

        [SerializeField] private Toggle _soundsToggle;

        /// <summary>
        /// Stays None until a button or the back button closes the menu; the caller reads it after
        /// dismissal.
        /// </summary>
        public Result PauseResult { get; private set; }

        public void Configure(bool enableRestart, bool enableExit)
        {
            _restartButton.interactable = enableRestart;
            _exitButton.interactable = enableExit;

            // Set before the listener is attached, so initialising the toggle does not write the
            // setting back.
            _soundsToggle.isOn = _userSettings.SoundEnabled;

            _resumeButton.onClick.AddListener(OnResumeClicked);
            _restartButton.onClick.AddListener(OnRestartClicked);
            _exitButton.onClick.AddListener(OnExitClicked);
            _soundsToggle.onValueChanged.AddListener(OnSoundToggled);
        }

        private void OnResumeClicked()
        {
            PauseResult = Result.Resume;
            Dismiss();
        }

        private void OnRestartClicked()
        {
            PauseResult = Result.Restart;
            Dismiss();
        }

        private void OnExitClicked()
        {
            PauseResult = Result.Exit;
            Dismiss();
        }

        public override void OnBackButton()
        {
            // Back acts as Resume only while Resume is interactable; otherwise it is ignored.
            if (_resumeButton.interactable) OnResumeClicked();
        }

        private void OnSoundToggled(bool isSelected)
        {
            _userSettings.SetSounds(isSelected);
        }
    }
}
