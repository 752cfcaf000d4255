/*
 * Runs a coroutine that brings the client in line with the backend, in one of two modes. With
 * fbLogin it only awaits a Facebook sync, and only if the user is logged in. Otherwise it awaits
 * the game setup update and stops early if that fails. When the run continues, it refreshes view
 * models and the tournament models one after another. It then starts the Facebook and paying-user
 * updates without waiting, and refreshes events and promotions. Last, it notifies the
 * synchronization tracker and sets Successful, which callers read after yielding on Run or
 * ExecuteAsync.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands
{
    public class SynchronizeBackendAsyncCommand : BaseAsyncCommand
    {
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private WeeklyTournamentModel _weeklyTournamentModel;
        [Inject] private GlobalTournamentModel _globalTournamentModel;
        [Inject] private TeamBattleModel _teamBattleModel;
        [Inject] private IRegularEventsModel _eventsModel;
        [Inject] private IPromotionManager _promoManager;
        [Inject] private GameSynchronizationTracker _gameSynchronizationTracker;
        [Inject] private ViewModelController _viewModelC;

        public bool Successful = false;

        /// <summary>
        /// Starts Run on the injected coroutine runner, so the work proceeds even if the caller
        /// never yields on the returned Coroutine.
        /// </summary>
        public Coroutine ExecuteAsync(bool fbLogin, TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait)
        {
            return StartCoroutine(Run(fbLogin, timeoutBehaviourType));
        }

        public IEnumerator Run(bool fbLogin, TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait)
        {
            if (fbLogin)
            {
                if (_facebookManager.IsLoggedIn)
                {
                    // The Facebook sync is awaited here, so the refreshes below see its results.
                    yield return CommandFactory.Get<SynchronizeFacebookAsyncCommand>().Run();
                }
            }
            else
            {
                GameSetupUpdateCommand gameSetupCommand = CommandFactory.Get<GameSetupUpdateCommand>();
                yield return gameSetupCommand.Run(timeoutBehaviourType);
                // On failure, Successful stays false and nothing below runs. The Facebook sync is
                // started without waiting, so it can still be running after this coroutine ends.
                if (!gameSetupCommand.Successful)
                {
                    if (_facebookManager.IsLoggedIn)
                    {
                        CommandFactory.Get<SynchronizeFacebookAsyncCommand>().ExecuteAsync();
                    }
                    yield break;
                }
            }

            _viewModelC.UpdateAll(false);

            // The weekly tournament is refreshed only when the player meets its minimum
            // requirements, while the global and team battle models are refreshed on every run
            // that gets here.
            if (_weeklyTournamentModel.MeetsMinimumRequirements())
            {
                yield return _weeklyTournamentModel.RefreshModelFromBackend(0, TimeoutBehaviourType.Wait);
            }
            yield return _globalTournamentModel.RefreshModelFromBackend(0, TimeoutBehaviourType.Wait);
            yield return _teamBattleModel.RefreshModelFromBackend(0, TimeoutBehaviourType.Wait);

            if (_facebookManager.IsLoggedIn)
            {
                // Not awaited, and with fbLogin true and a logged-in user this is a second
                // Facebook sync after the one awaited above.
                CommandFactory.Get<SynchronizeFacebookAsyncCommand>().ExecuteAsync();
            }

            // Started in the background; a failure there only logs and does not affect Successful.
            CommandFactory.Get<UpdateIsPayingUserAsyncCommand>().ExecuteAsync();

            // Not yielded on, so the events refresh may still be in progress when Successful is
            // set.
            _eventsModel.RefreshFromBackend();

            // The promotion refresh is awaited so the availability check and the AfterLogin
            // trigger run after it completes.
            yield return _promoManager.RefreshFromBackend();
            if (_promoManager.IsPromotionAvailable())
            {
                _promoManager.CheckForEnqueuablePromotionForTrigger(PromoTrigger.AfterLogin);
            }

            // The tracker is notified only on the full path, never on the early exit after a
            // failed game setup update.
            _gameSynchronizationTracker.BackendDidSynchronize();

            Successful = true;
        }
    }
}
