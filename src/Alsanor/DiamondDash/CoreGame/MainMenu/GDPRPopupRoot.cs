/*
 * Modal GDPR popup. Configure subscribes to the static TextMeshProLinkHandler.LinkHandler event,
 * so clicked links open the matching help FAQ, and tracks the popup as shown with "0". The button
 * unsubscribes, records acceptance through Terms.OnAccepted, tracks "1" and dismisses.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.Helpshift;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.Legal;

namespace Alsanor.DiamondDash.CoreGame.MainMenu
{
    public class GDPRPopupRoot : ModalSceneRoot
    {
        [Inject]
        private Foundation.Commands.CommandFactory _commandFactory;

        [Inject]
        private TrackingService _trackingService;

        [SerializeField]
        private Button _button;

        public void Configure()
        {
            TextMeshProLinkHandler.LinkHandler += OnLinkClicked;
            _button.onClick.AddListener(OnButtonPressed);
            _trackingService.TrackGdprPopup("0");
        }

        private void OnButtonPressed()
        {
            _canvasGroup.interactable = false;
            // Unsubscribing from the static event here keeps the dismissed popup from handling
            // later link clicks.
            TextMeshProLinkHandler.LinkHandler -= OnLinkClicked;
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
            Alsanor.Legal.Terms.OnAccepted(false);
            _trackingService.TrackGdprPopup("1");
            Dismiss();
        }

        private void OnLinkClicked(string link)
        {
            _commandFactory.Get<HelpshiftShowFAQCommand>().ExecuteAsync(link);
        }
    }
}
