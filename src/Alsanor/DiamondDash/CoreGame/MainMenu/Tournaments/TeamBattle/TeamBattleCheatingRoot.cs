/*
 * A modal scene root for team battle debug controls. It receives team battle, player,
 * notification, Facebook, image cache and feature services through injection. Its public handlers
 * have empty bodies, so calling them changes nothing.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    using Foundation;
    using Foundation.Commands;
    using Foundation.Injection;
    using Foundation.SceneRoot;
    using MainPlayer;
    using RegularEvents;
    using Alsanor.DiamondDash.Services;
    using Alsanor.DiamondDash.Services.ImageCache;
    using Alsanor.DiamondDash.Services.Notifications;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Core;
    using Alsanor.DiamondDash.Services.Social.Facebook;
    using Tacticsoft;
    
    public class TeamBattleCheatingRoot : ModalSceneRoot
    {
        /// <summary>
        /// Static, so one value is shared by every instance and survives when this modal scene is
        /// loaded again.
        /// </summary>
        private static int _score = 10;

        [Inject]
        private IImageCacheService _imageCacheService;

        [Inject]
        private IFacebookManager _facebookManager;
        
        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private TeamBattleModel _tbModel;
        
        [Inject]
        private IPendingNotifications _pendingNotifications;
        
        [Inject]
        private CommandFactory _commandFactory;
        
        [Inject]
        private GameFeatures _gameFeatures;

        [Inject]
        private IRegularEventsModel _regularEventsModel;

        /// <summary>
        /// The body is empty, so calling this has no effect.
        /// </summary>
        public void PrintState()
        {
        }

        public void OnStartOfRoundClicked()
        {
        }

        public void OnEndOfRoundClicked()
        {
        }

        public void ShowPendingInfo()
        {
        }

        public void RefreshFromBackend()
        {
        }
    }
}
