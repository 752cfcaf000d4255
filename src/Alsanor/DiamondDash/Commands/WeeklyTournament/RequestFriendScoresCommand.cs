/*
 * Fetches weekly tournament scores for a list of Facebook ids and turns them into friend player
 * models plus a result list. The caller yields on Run and then reads LoadedBackendData, which
 * stays null if the request fails. WeeklyTournamentScoresCall stays public so the caller can
 * inspect the error. Entries that resolve to the main player are skipped. Tournament results are
 * sorted in place, highest week highscore first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.Commands.WeeklyTournament
{
    public class RequestFriendScoresCommand : BaseAsyncCommand
    {
        /// <summary>
        /// Result container. WeeklyPlayerModels holds only friends, and TournamentResults can be
        /// null when the response has none.
        /// </summary>
        public class BackendData
        {
            public List<WeeklyTournamentPlayerModel> WeeklyPlayerModels = new List<WeeklyTournamentPlayerModel>();
            public List<WeeklyTournamentScoresCall.WtResponseData.Result> TournamentResults;
        }

        /// <summary>
        /// Set only at the very end of a successful Run, so a null value means the request failed
        /// or has not finished.
        /// </summary>
        public BackendData LoadedBackendData;
        public WeeklyTournamentScoresCall WeeklyTournamentScoresCall;

        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IBackend _backend;

        public IEnumerator Run(List<string> facebookPlayerIds, int totalFriendsCount, TimeoutBehaviourType timeoutBehavior)
        {
            List<WeeklyTournamentPlayerModel> newPlayerList = new List<WeeklyTournamentPlayerModel>();

            WeeklyTournamentScoresCall = new WeeklyTournamentScoresCall(facebookPlayerIds, totalFriendsCount);
            yield return _backend.Request(WeeklyTournamentScoresCall, timeoutBehavior);

            if (WeeklyTournamentScoresCall.IsError)
            {
                Debug.LogWarning("Error getting WT scores: " + WeeklyTournamentScoresCall.Response.ErrorDescription);
                yield break;
            }

            WeeklyTournamentScoresCall.WtResponseData response = WeeklyTournamentScoresCall.ParseResponse();

            List<WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData> backendFriendScores = response.FriendScores;
            for (int i = 0; i < backendFriendScores.Count; i++)
            {
                WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData backendPlayer = backendFriendScores[i];

                // Each backend entry is matched to local Facebook user data. If that data is the
                // main player, the entry is dropped, so the list holds only friends.
                FacebookUserData userData = _facebookManager.GetUserData(backendPlayer.FacebookId);
                bool isMainPlayer = _facebookManager.IsMainPlayer(userData);
                if (isMainPlayer)
                {
                    continue;
                }

                WeeklyTournamentPlayerModel frend = new WeeklyTournamentPlayerModel(userData, backendPlayer);
                newPlayerList.Add(frend);
            }

            if (response.TournamentResults != null)
            {
                // Descending comparator. For highscores 100 and 250, compare(100, 250) returns 250
                // - 100 = 150 > 0, so 250 sorts first. Ties may come out in any order.
                response.TournamentResults.Sort((WeeklyTournamentScoresCall.WtResponseData.Result r1, WeeklyTournamentScoresCall.WtResponseData.Result r2) =>
                {
                    return r2.WeekHighscore - r1.WeekHighscore;
                });
            }

            // The response's result list is stored as-is after sorting, not copied.
            LoadedBackendData = new BackendData() { WeeklyPlayerModels = newPlayerList, TournamentResults = response.TournamentResults };
        }
    }
}
