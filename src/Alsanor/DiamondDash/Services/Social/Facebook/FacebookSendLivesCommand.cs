/*
 * Sends lives to Facebook friends in three phases. First the backend prepares the request, then
 * the life-requests service sends it through Facebook, and finally the backend is told which users
 * were sent to. Each phase must succeed before the next: being offline, a backend error, an empty
 * prepare response or a failed send all stop the command. A successful send also advances the
 * lives-ask mission by one and refreshes the weekly tournament model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Backend.Calls.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookSendLivesCommand : BaseAsyncCommand
    {
        [Inject]
        private ILifeRequestsService _lifeRequestService;

        [Inject]
        private IFacebookManager _facebookManager;

        [Inject]
        private IBackend _backend;

        [Inject]
        private WeeklyTournamentModel _wtModel;

        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private IMissionsManager _missionsManager;

        private bool _loading;

        /// <summary>
        /// Set only when the send phase is reached; otherwise it keeps its earlier value, which is
        /// null on a new command.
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
                if (!NetworkHelper.IsOnline())
                {
                    // The offline popup is started without waiting, and the command ends.
                    ShowOfflinePopupAsyncCommand showOfflinePopupAsyncCommand = _commandFactory.Get<ShowOfflinePopupAsyncCommand>();
                    showOfflinePopupAsyncCommand.ExecuteAsync();
                    yield break;
                }
                _loading = true;
                // Every requested id goes into one prepare call, which uses the DiscardFromQueue
                // timeout behaviour.
                PrepareItemCall prepareCall = new PrepareItemCall(RequestAction.SendLife, fbUserIds.ToArray());
                yield return _backend.Request(prepareCall, TimeoutBehaviourType.DiscardFromQueue);
                if (prepareCall.IsError)
                {
                    yield break;
                }

                List<PrepareItemCall.FbData> fbData = prepareCall.ParseResponse();
                // Only the first returned entry is used below. Its Digest becomes the app request
                // data and its Recipients the addressees, which may differ from the ids passed in.
                if (fbData.Count < 1)
                {
                    WooDebug.LogWarning("Don't get prepare data form backend");
                    yield break;
                }

                // Throws ArgumentException when the digest does not split into exactly five
                // colon-separated parts.
                FacebookAppRequestData fbAppRequest = FacebookAppRequestData.FromBackendString(fbData[0].Digest);

                // The listener is added before sending, so a result signalled during the send call
                // is still caught.
                _lifeRequestService.SendLifeRequestsResultSignal.AddListenerOnce(OnSendReady);
                _lifeRequestService.SendLifeRequests(LifeRequestType.SendLife, fbAppRequest, fbData[0].Recipients);

                yield return new WaitUntil(() => !_loading);

                if (Result.IsSuccess)
                {
                    // Reports the ids originally passed in, not the recipients returned by the
                    // prepare call.
                    SentItemCall sentCall = new SentItemCall(new string[]{}, fbUserIds.ToArray());
                    yield return _backend.Request(sentCall);
                    if (sentCall.IsError)
                    {
                        yield break;
                    }

                    // Advances the mission by one step per successful send, however many friends
                    // were addressed.
                    _missionsManager.ProgressTracker.TrackProgress(MissionType.MissionLivesAsk, 1);
                    _missionsManager.SaveIfDirty();

                    prepareCall.ParseResponse();
                    // The command finishes only after the tournament refresh has completed.
                    yield return _wtModel.RefreshModelFromBackend();
                }
            }
            else
            {
                Debug.LogWarning("Can't send live! No facebock login is available.");
                _loading = false;
            }
        }

        /// <summary>
        /// The result is stored before the flag is cleared, so the waiting coroutine reads it as
        /// soon as it resumes.
        /// </summary>
        private void OnSendReady(LifeRequestsService.SendRequestResult result)
        {
            Result = result;
            _loading = false;
        }
    }
}
