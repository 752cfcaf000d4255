/*
 * Sends a global tournament setup call with the flag false and parses the result into Response.
 * Success reports whether Response is non-null. On an error the description is logged and Response
 * keeps its prior value.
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
    /// <summary>
    /// Unlike the placement and qualification requests, this command derives from AsyncCommand and
    /// overrides a parameterless Run.
    /// </summary>
    public class RequestSetupCommand : AsyncCommand
    {
        public GlobalTournamentSetupCall.BackendResponse Response;

        [Inject] private GlobalTournamentModel _globalTournamentModel;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private Backend.IBackend _backend;

        public bool Success => Response != null;

        public override IEnumerator Run()
        {
            // Only this request passes false. The placement and qualification requests pass true.
            var gtSetupCall = new GlobalTournamentSetupCall(false);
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
