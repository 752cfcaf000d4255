/*
 * Asks Facebook friends for lives. It checks login and connectivity, asks the backend to prepare
 * the request, and sends it through the life request service. It then waits for the service's
 * result signal, confirms the sent items with the backend, counts mission progress and refreshes
 * the weekly tournament model. The coroutine waits on the _loading flag, which OnSendReady clears
 * when the service signals completion.
 */
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Backend.Calls.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookAskLivesCommand : BaseAsyncCommand
    {
        [Inject] private ILifeRequestsService _lifeRequestService;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IBackend _backend;
        [Inject] private WeeklyTournamentModel _wtModel;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IMissionsManager _missionsManager;

        /// <summary>
        /// Set before sending and cleared by OnSendReady; Run polls it with WaitUntil.
        /// </summary>
        private bool _loading;

        /// <summary>
        /// Filled only by OnSendReady, so it stays unset if Run exits before the send step.
        /// </summary>
        public LifeRequestsService.SendRequestResult Result { get; private set; }

        public Coroutine ExecuteAsync(List<string> fbUserIds)
        {
            return CoroutineRunner.StartCoroutine(Run(fbUserIds));
        }

        public IEnumerator Run(List<string> fbUserIds)
        {
            if (_facebookManager.IsLoggedIn)
            {
                // When offline, it shows the offline popup without waiting for it and ends without
                // calling the backend.
                if (!NetworkHelper.IsOnline())
                {
                    var showOfflinePopupAsyncCommand = _commandFactory.Get<ShowOfflinePopupAsyncCommand>();
                    showOfflinePopupAsyncCommand.ExecuteAsync();
                    yield break;
                }

                _loading = true;
                var prepareCall = new PrepareItemCall(RequestAction.AskLife, fbUserIds.ToArray());
                // Passes DiscardFromQueue as the timeout behaviour. An error ends the run without
                // setting Result.
                yield return _backend.Request(prepareCall, TimeoutBehaviourType.DiscardFromQueue);
                if (prepareCall.IsError)
                    yield break;

                var fbData = prepareCall.ParseResponse();
                if (fbData.Count < 1)
                {
                    Debug.LogError("Don't get prepare data form backend");
                    yield break;
                }

                // Only the first prepared entry is used: its digest becomes the app request data
                // and its recipients become the targets.
                var fbAppRequest = FacebookAppRequestData.FromBackendString(fbData[0].Digest);
                // The listener is attached before sending, so a result dispatched synchronously
                // from SendLifeRequests still reaches OnSendReady.
                _lifeRequestService.SendLifeRequestsResultSignal.AddListenerOnce(OnSendReady);
                _lifeRequestService.SendLifeRequests(LifeRequestType.AskForLife, fbAppRequest, fbData[0].Recipients);

                yield return new WaitUntil(() => !_loading);
                if (Result.IsSuccess)
                {
                    // Reports every requested id as sent, with an empty second list, whatever
                    // recipients the backend returned.
                    var sentCall = new SentItemCall(fbUserIds.ToArray(), new string[0]);
                    yield return _backend.Request(sentCall);

                    if (sentCall.IsError)
                        yield break;

                    // Mission progress grows by 1 per ask, whatever the number of friends asked.
                    _missionsManager.ProgressTracker.TrackProgress(MissionType.MissionLivesAsk, 1);
                    _missionsManager.SaveIfDirty();

                    yield return _wtModel.RefreshModelFromBackend(0);
                }
            }

            else
            {
                Debug.LogWarning("Can't send live! No facebock login is available");
                _loading = false;
            }
        }

        void OnSendReady(LifeRequestsService.SendRequestResult result)
        {
            Result = result;
            _loading = false;
        }
    }
}
