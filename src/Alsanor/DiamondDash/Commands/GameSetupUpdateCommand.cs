/*
 * Requests the game setup from the backend and spreads the response across the local models. The
 * user, boost and unlimited-resource data are merged into the main player. The remaining challenge
 * time sets the weekly tournament's end. The application setup feeds the update checker, the A/B
 * testing service, the migration state and the terms handling. Successful is set only after all
 * synchronous updates have run. The terms update then continues as a separate coroutine.
 */
using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Migration;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Utils;
using Alsanor.Legal;

namespace Alsanor.DiamondDash.Commands
{
    public class GameSetupUpdateCommand : BackendAsyncCommand
    {
        /// <summary>
        /// Run never resets this flag. It is only set to true, at the end of a fully processed
        /// response.
        /// </summary>
        public bool Successful;

        [Inject] private WeeklyTournamentModel _weeklyTournamentModel;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IBackend _backend;
        [Inject] private UpdateChecker _updateChecker;
        [Inject] private AbTestingService _abTestingService;

        public override IEnumerator Run(TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait)
        {
            var gameSetupCall = new GameSetupCall();

            yield return _backend.Request(gameSetupCall, timeoutBehaviourType);

            // On an error the method logs and returns before any model is touched, so Successful
            // keeps its previous value.
            if (gameSetupCall.IsError)
            {
                Debug.LogWarning("Error calling /game/setup: " + gameSetupCall.Response.ErrorDescription);
                yield break;
            }
            
            var response = gameSetupCall.Response;

            UpdateMainPlayer(gameSetupCall);
            UpdateWeeklyTournamentModel(gameSetupCall, response.JsonObject);

            var applicationSetup = (JObject) response.JsonObject["application_setup"];

            _updateChecker.UpdateFromGameSetupCall(applicationSetup);
            _abTestingService.UpdateFromGameSetupCall(applicationSetup);
            NativeClientMigration.DidSyncWithBE();

            // Successful is set before the terms update starts. That coroutine is not awaited, so
            // Run ends while the terms call may still be pending.
            Successful = true;

            StartCoroutine(UpdateTerms(applicationSetup));
        }

        private void UpdateMainPlayer(GameSetupCall gameSetupCall)
        {
            JToken jsonObject = gameSetupCall.Response.JsonObject;

            var userDataToken = (JObject) jsonObject["user_data"];
            // The boost data sits one level deeper than the other sections, under
            // boost_data.boosts.
            var boostDataToken = (JObject) jsonObject["boost_data"]["boosts"];
            var unlimitedResourcesToken = (JObject) jsonObject["unlimited_resources"];
            // The receipt timestamp is passed into the merge transaction together with the three
            // JSON sections.
            var timestamp = (gameSetupCall.Response.TimestampReceivedSecondsSince1970);
            var transaction = new MergeFromBackendTransaction(timestamp, userDataToken, boostDataToken, unlimitedResourcesToken);
            _mainPlayer.ExecuteTransaction(transaction);
        }

        private void UpdateWeeklyTournamentModel(GameSetupCall gameSetupCall, JToken gameSetupCallResponse)
        {
            JToken applicationSetup = gameSetupCallResponse["application_setup"];
            // The remaining time arrives as a string. For example, "3600" converts to 3600, and
            // the end time becomes one hour after the response's receipt timestamp.
            var remainingChallengeTimeInSeconds = Convert.ToInt32((string) applicationSetup["remaining_challenge_time"]);
            var endDateTime =
                DateTimeUtils.FromRemainingSeconds(gameSetupCall.Response.TimestampReceivedSecondsSince1970,
                    remainingChallengeTimeInSeconds);
            _weeklyTournamentModel.UpdateEndOfTournamentTime(endDateTime);
        }

        private IEnumerator UpdateTerms(JObject applicationSetupSection)
        {
            // Compares the version the backend has recorded as accepted with the current local
            // terms version, and with whether the terms were accepted locally.
            var acceptedVersion = Convert.ToInt64(applicationSetupSection["terms_accepted_version"]);
            var secret = Convert.ToString(applicationSetupSection["terms_secret"]);
            
            WooDebug.Log("Accepted Version: " + acceptedVersion);

            var hasAccepted = Terms.HasAccepted();             
            var currentVersion = TermsLocalisation.CurrentVersion;

            // The backend has this version or a newer one as accepted, but it is not accepted
            // locally. The backend's version is saved locally and no call is made.
            if (acceptedVersion >= currentVersion && !hasAccepted)
            {
                Terms.SaveVersion(acceptedVersion);
            }
            else if (acceptedVersion < currentVersion && hasAccepted && !string.IsNullOrEmpty(secret))
            {
                // The backend holds an older version, the terms were accepted locally, and a
                // secret was supplied. For example, backend 3 and current 4 report version 4. In
                // any other combination nothing happens.
                var call = new TermsCall(secret, currentVersion);
                // The TermsCall is made with the DiscardFromQueue timeout behaviour.
                yield return _backend.Request(call, TimeoutBehaviourType.DiscardFromQueue);
            }
        }
    }
}
