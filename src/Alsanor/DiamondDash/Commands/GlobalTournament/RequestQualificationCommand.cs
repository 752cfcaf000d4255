/*
 * Sends a global tournament setup call with the flag true and the given qualification score, then
 * parses the result into Response. On an error it logs and leaves Response at its prior value.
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
    public class RequestQualificationCommand : BaseAsyncCommand
    {
        /// <summary>
        /// There is no Success property here, so callers check Response for null. It stays null
        /// after a failed run on a fresh instance.
        /// </summary>
        public GlobalTournamentSetupCall.BackendResponse Response;

        [Inject] private GlobalTournamentModel _globalTournamentModel;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private Backend.IBackend _backend;

        public IEnumerator Run(int qualificationScore)
        {
            // Differs from the placement request only in passing qualificationScore as a second
            // argument.
            var gtSetupCall = new GlobalTournamentSetupCall(true, qualificationScore);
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
