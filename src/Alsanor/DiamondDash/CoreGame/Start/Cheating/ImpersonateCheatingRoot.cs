/*
 * Modal cheat screen that CheatMenuRoot's Impersonate coroutine loads additively and then shows.
 * It receives many services by injection, but only the weekly tournament button does any work
 * here. That button builds a game configuration for the weekly tournament mode, with no boosts,
 * through CreateGameConfigurationCommand.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Notifications;
using System.Collections;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;

namespace Alsanor.DiamondDash.CoreGame.Start.Cheating
{
    public class ImpersonateCheatingRoot : ModalSceneRoot
    {
        #region Serialized fields

        [SerializeField]
        private TMP_Dropdown _playerSelection;

        [SerializeField]
        private InputField _wtEorInput;

        #endregion

        #region Dependency injections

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

        [Inject]
        private Injector _injector;

        #endregion

        #region Private methods

        private void ImpersonateSelectedFacebookUser ()
        {
        }

        private void Deimpersonate ()
        {
        }

        #endregion

        #region Cheating Buttons

        /// <summary>
        /// Public so it can be wired as a UI button callback. It runs the work as a coroutine on
        /// this root, so the work stops if the root's GameObject is destroyed or deactivated.
        /// </summary>
        public void OnWtEorClicked()
        {
            StartCoroutine(WtEorClicked());
        }

        /// <summary>
        /// The configuration command runs synchronously before the first yield, and the trailing
        /// yield return null only ends the coroutine one frame later. The boost list is empty and
        /// newly made on each press.
        /// </summary>
        private IEnumerator WtEorClicked()
        {
            _commandFactory.Get<Alsanor.DiamondDash.Commands.CreateGameConfigurationCommand>().Execute(TournamentMode.Weekly, new List<BoostType>(), false);

            yield return null;
        }


        #endregion
    }
}
