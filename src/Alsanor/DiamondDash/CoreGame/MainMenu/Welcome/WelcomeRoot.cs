/*
 * Welcome screen offering a Facebook login or a tutorial game. Configure runs after the scene
 * loads; it wires up both buttons and tracks the screen view. OnDestroy removes the listeners. The
 * login flow shows an offline popup when there is no network. Otherwise it logs in, then loads the
 * main screen on success or re-enables input on failure.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Welcome {
    public class WelcomeRoot : AnimatedSceneRoot {
        [SerializeField] private Button _loginButton;
        [SerializeField] private Button _tutorialButton;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IFacebookIntegrationService _facebookService;
        [Inject] private IFunnelTracking _funnelTracking;
        [Inject] private ModalSceneManager _modalBackground;

        public void Configure() {
            _loginButton.onClick.AddListener(OnLoginButtonClicked);
            _tutorialButton.onClick.AddListener(OnTutorialButtonClicked);
            _funnelTracking.TrackIntroWelcomeScreen();
        }
        
        protected override void OnDestroy() {
            _loginButton.onClick.RemoveAllListeners();
            _tutorialButton.onClick.RemoveAllListeners();
            base.OnDestroy();
        }

        private void OnLoginButtonClicked() {
            _coroutineRunner.StartCoroutine(DoFacebookLoginAndProceed());
        }

        private IEnumerator DoFacebookLoginAndProceed() {
            // Input stays off for the whole login. Each failing branch turns it back on, while
            // success leaves it off as the main screen loads.
            _canvasGroup.interactable = false;
            if (NetworkHelper.IsOffline()) {
                // The modal background is reset before the offline popup is shown.
                _modalBackground.Reset();
                yield return _commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
                _canvasGroup.interactable = true;
                yield break;
            }

            _funnelTracking.TrackIntroLogin();

            PerformFacebookLoginProcessAsyncCommand facebookLoginProcessCommand = _commandFactory.Get<PerformFacebookLoginProcessAsyncCommand>();
            // The login command gets TimeoutBehaviourType.DiscardFromQueue, and its Successful
            // flag decides the next step.
            yield return facebookLoginProcessCommand.Run(TimeoutBehaviourType.DiscardFromQueue);
            if (facebookLoginProcessCommand.Successful) {
                yield return _commandFactory.Get<LoadMainScreenAsyncCommand>().Run(true);
            }
            else {
                _canvasGroup.interactable = true;
            }
        }

        private void OnTutorialButtonClicked() {
            // Input is disabled and not restored here while the tutorial game loads.
            _canvasGroup.interactable = false;
            _commandFactory.Get<LoadIngameWithWelcomeTutorialAsyncCommand>().ExecuteAsync();
        }

        /// <summary>
        /// This handler has an empty body.
        /// </summary>
        public void OnCheatPressed() {
        }
    }
}
