/*
 * Sends a global tournament setup call built with the flag true and parses its response into
 * Response. Success is derived from Response being non-null. On an error, the description is
 * logged and Response keeps its prior value, which is null on a fresh instance.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands.GlobalTournament
{
    public class RequestPlacementCommand : BaseAsyncCommand
    {
        public GlobalTournamentSetupCall.BackendResponse Response;

        [Inject] private GlobalTournamentModel _globalTournamentModel;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private Backend.IBackend _backend;

        public bool Success => Response != null;
        
        public IEnumerator Run()
        {
            // This call is built with only the true flag. The qualification request adds a score,
            // and the setup request passes false.
            var gtSetupCall = new GlobalTournamentSetupCall(true);
            yield return _backend.Request(gtSetupCall);
            if (gtSetupCall.IsError)
            {
                Debug.LogWarning("Error calling /gt/setup: " + gtSetupCall.Response.ErrorDescription);
                yield break;
            }

            Response = gtSetupCall.ParseResponse();
        }
    }
}
