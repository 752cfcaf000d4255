/*
 * Modal scene root that receives the image cache service, the Facebook manager, the global
 * tournament model and the command factory by injection, and holds an input field assigned in the
 * Inspector. Its public parameterless methods can be bound to UI button events in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GlobalTournamentCheatingRoot : ModalSceneRoot
    {
        [Inject]
        public IImageCacheService ImageCacheService;
        [Inject]
        public IFacebookManager FacebookManager;

        [SerializeField]
        private InputField _eorInputField;

        [Inject]
        private GlobalTournamentModel _globalTournament;
        [Inject]
        private CommandFactory _commandFactory;

        public void PrintState()
        {
        }

        public void OnStartOfRoundClicked()
        {
        }

        public void OnGtSetupClicked()
        {
        }

        public void OnEndOfRoundClicked()
        {
        }

        public void OnGtSetupWithQualificationClicked()
        {
        }

        public void OnGtSetupWithPlacementClicked()
        {
        }

        public void RefreshFromBackend()
        {
        }

        public void RequestQualification()
        {
        }
    }
}
