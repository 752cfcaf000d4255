/*
 * Accepts incoming Facebook life requests. It builds one accept entry per request, consumes the
 * requests through the life request service, waits for the service's signal, and then sends the
 * accept call to the backend. The backend's reply lists responses, which go out as
 * SendResponseLife requests. Every request that is not an ask grants one life, shown in a reward
 * popup and applied to the player, missions and achievements. CloseResult is set to true only when
 * this whole path completes without a backend error.
 */
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Backend.Calls.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Services.SpinningWheel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookConsumeLivesCommand : BaseAsyncCommand
    {
        [Inject] private ILifeRequestsService _lifeRequestService;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IMissionsManager _missionsManager;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IBackend _backend;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private WeeklyTournamentModel _wtModel;

        private bool _loading;
        public bool CloseResult;

        public Coroutine ExecuteAsync(List<LifeRequest> lifeRequests)
        {
            return CoroutineRunner.StartCoroutine(Run(lifeRequests));
        }

        public IEnumerator Run(List<LifeRequest> lifeRequests)
        {
            if (_facebookManager.IsLoggedIn)
            {
                // The accept list is built from the input before consuming and is sent regardless,
                // since OnConsumeLife ignores the consume result.
                var acceptList = new List<AcceptItemCall.AcceptRequest>();

                foreach (var lifeRequest in lifeRequests)
                {
                    // Requests that are themselves responses (SendResponse or AskResponse) get
                    // CanRespond false; every other action gets true.
                    var canRespond = lifeRequest.data.Action != FacebookAppRequestData.ActionType.SendResponse && lifeRequest.data.Action != FacebookAppRequestData.ActionType.AskResponse;
                    acceptList.Add(new AcceptItemCall.AcceptRequest
                    {
                        Id = lifeRequest.appRequestId,
                        Sender = lifeRequest.senderFacebookUserId,
                        Digest = FacebookAppRequestData.ToBackendString(lifeRequest.data),
                        CanRespond = canRespond
                    });
                }
                _loading = true;
                // Attached before ConsumeLifeRequest, so a result raised synchronously during that
                // call is not missed.
                _lifeRequestService.ConsumeLifeRequestResultSignal.AddListenerOnce(OnConsumeLife);
                _lifeRequestService.ConsumeLifeRequest(lifeRequests);

                //Wait for client request success
                yield return new WaitUntil(() => !_loading);

                //Send backend packet with fb_request ide
                var acceptCall = new AcceptItemCall(acceptList);
                yield return _backend.Request(acceptCall);

                if (acceptCall.IsError)
                    yield break;

                var fbData = acceptCall.ParseResponse().FbDataList;

                // Sends one SendResponseLife request per backend entry, each with its own decoded
                // digest and recipients. These sends are not awaited.
                foreach (var fbAppRequest in fbData)
                {
                    var requestData = FacebookAppRequestData.FromBackendString(fbAppRequest.Digest);
                    _lifeRequestService.SendLifeRequests(LifeRequestType.SendResponseLife, requestData, fbAppRequest.Recipients);
                }

                // Every request except AskFor counts as one gift. For example, one SendResponse,
                // one AskResponse and one AskFor give a giftCount of 2.
                int giftCount = lifeRequests.Count(s => s.data.Action != FacebookAppRequestData.ActionType.AskFor);

                if (giftCount > 0)
                {
                    string title = L.Format("income_got");
                    string subHeader = RewardTypeLocalizer.GetSubheaderText(RewardType.Lives, giftCount);
                    // The popup is started without waiting for it. Resources, mission progress and
                    // the achievement are applied right after.
                    var showReward = _commandFactory.Get<ShowRewardPopupAsyncCommand>();
                    showReward.ExecuteAsync(title, subHeader, new Dictionary<RewardType, int> { { RewardType.Lives, giftCount } }, true);
                    _mainPlayer.ExecuteTransaction(new UpdateResourcesAfterFbRequestTransaction(RewardType.Lives, giftCount));
                    _missionsManager.ProgressTracker.TrackProgress(MissionType.MissionLivesReceive, giftCount);
                    _missionsManager.SaveIfDirty();

                    _commandFactory.Get<UnlockAchievementCommand>()
                       .ExecuteAsync(Achievement.Type .GetLive);
                }

                // Not yielded, unlike in the ask command, so Run does not wait for this refresh.
                _wtModel.RefreshModelFromBackend(2, TimeoutBehaviourType.Wait);

                CloseResult = true;
            }

            else
            {
                _loading = false;
            }

            // When logged out, _loading is already false, so this returns at once. On the
            // logged-in path it was cleared before the backend call.
            yield return new WaitUntil(() => !_loading);
        }

        private void OnConsumeLife(LifeRequestsService.ConsumeRequestResult requestResult)
        {
            // The consume result itself is ignored; only completion matters here.
            _loading = false;

        }
    }
}
