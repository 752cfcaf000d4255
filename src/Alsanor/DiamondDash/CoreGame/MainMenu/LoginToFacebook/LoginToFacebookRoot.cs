/*
 * Modal that runs the Facebook login when its button is pressed. When offline it opens the offline
 * popup and stops. Otherwise it blocks input with an overlay while the login command runs,
 * dismisses on success and stays open on failure.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.LoginToFacebook {
    public class LoginToFacebookRoot : ModalSceneRoot {
        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private IFacebookIntegrationService _fbIntegration;

        [Inject]
        private IFacebookManager _fbManager;

        [Inject]
        private IPendingNotifications _pendingNotifications;

        [SerializeField]
        private Image _inputBlockOverlay;

        [SerializeField]
        private Button _loginButton;

        /// <summary>
        /// The listener is added after the base Awake has run.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            _loginButton.onClick.AddListener(OnLoginButtonPressed);
        }

        private void OnLoginButtonPressed() {
            StartCoroutine(LoginProcess());
        }

        private IEnumerator LoginProcess() {
            if (NetworkHelper.IsOffline()) {
                // The popup is started without waiting and the login is abandoned.
                _commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
                yield break;
            }

            // The overlay is disposed when the block ends, whether or not the login succeeded.
            using (new InputBlockOverlay(_inputBlockOverlay)) {
                var facebookLoginProcessCommand = _commandFactory.Get<PerformFacebookLoginProcessAsyncCommand>();
                yield return facebookLoginProcessCommand.Run(TimeoutBehaviourType.DiscardFromQueue);

                // On failure the modal stays open so the player can try again.
                if (facebookLoginProcessCommand.Successful == true) {
                    Dismiss();
                }
            }
        }
    }
}
