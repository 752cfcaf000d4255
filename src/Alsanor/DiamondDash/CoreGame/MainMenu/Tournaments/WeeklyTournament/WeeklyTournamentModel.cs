/*
 * Holds the weekly tournament state: friends' player models, end-of-tournament results and the end
 * time. This state lives in a CachedData object that Initialize loads and SaveCache writes under
 * the "WeeklyCachedModel" key. Initialize must run before the other members, since nearly all of
 * them read _cachedData. A backend refresh replaces the friend models and results, then raises
 * ModelChangedSignal. It is allowed only when the base permits it and the user has Facebook
 * friends. A change to the main player's weekly highscore raises the same signal. Rankings are
 * built on demand by adding a fresh main-player model to the cached friends and sorting them.
 */
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Commands.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament {
    public class WeeklyTournamentModel : TournamentModel {
        /// <summary>
        /// With MemberSerialization.Fields, Newtonsoft serializes the fields, public and private,
        /// rather than the properties.
        /// </summary>
        [JsonObject(MemberSerialization.Fields)]
        public class CachedData : CommonSerializer<CachedData> {
            public List<WeeklyTournamentScoresCall.WtResponseData.Result> TournamentResults;
            public List<WeeklyTournamentPlayerModel> CachedFriendModels = new List<WeeklyTournamentPlayerModel>();
            public DateTime? EndOfTournament;
        }

        private Coroutine _refreshScoresCoroutine;
        private CachedData _cachedData;

        public List<WeeklyTournamentScoresCall.WtResponseData.Result> TournamentResults {
            get { return _cachedData.TournamentResults; }
        }

        public override TournamentMode TournamentMode {
            get { return TournamentMode.Weekly; }
        }

        public override bool RequiresFacebook {
            get { return false; }
        }

        public override void Initialize() {
            base.Initialize();
            // Restores the state that SaveCache wrote under the same key, or creates a new one.
            _cachedData = CachedData.LoadOrCreate("WeeklyCachedModel", 1, null);
            MainPlayer.WeekHighscoreChangedSignal.AddListener(OnMainPlayerWeekHighscoreChanged);
        }

        public List<WeeklyTournamentPlayerModel> GetAllSortedPlayerModels() {
            WeeklyTournamentPlayerModel mainPlayerModel = CreateMainPlayerModel();
            // The list is copied so that adding the main player leaves the cached list unchanged.
            // The player objects themselves are shared, so the ranks written below land on the
            // cached friend models.
            var sortedPlayerModels = new List<WeeklyTournamentPlayerModel>(_cachedData.CachedFriendModels);
            sortedPlayerModels.Add(mainPlayerModel); 
            sortedPlayerModels.Sort(
                delegate(
                    WeeklyTournamentPlayerModel f1,
                    WeeklyTournamentPlayerModel f2) {
                    // Sorts in descending order of weekly highscore. For f1 = 500 and f2 = 300,
                    // the result is -200, so f1 comes first. List.Sort is not stable, so tied
                    // scores can end up in either order.
                    return f2.BackendPlayerData.WeekHighscore - f1.BackendPlayerData.WeekHighscore;
                });

            for (int i = 0; i < sortedPlayerModels.Count; i++) {
                var playerModel = sortedPlayerModels[i];
                playerModel.Rank = i + 1; //Ranking starts from 1 so it needs to be incremented by 1
            }

            return sortedPlayerModels;
        }
        
        /// <summary>
        /// Returns a copy, so callers can change the list without touching the cache.
        /// </summary>
        public List<WeeklyTournamentPlayerModel> GetOpponents() {
            return new List<WeeklyTournamentPlayerModel>(_cachedData.CachedFriendModels);
        }

        public int GetOpponentsCount() {
            return _cachedData.CachedFriendModels.Count;
        }

        public WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData CreateMainPlayerBackendData() {
            return WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData.CreateFromMainPlayer(MainPlayer, FacebookManager.MainUser.UserId);
        }

        public override int GetMainPlayerRank() {
            List<WeeklyTournamentPlayerModel> sortedFriendModels = GetAllSortedPlayerModels();
            // If no model matches, FindIndex gives -1 and the rank returned is 0.
            int index = sortedFriendModels.FindIndex(p => p.IsMainPlayer(FacebookManager));
            return index + 1;
        }

        public override bool TournamentEnded() {
            // The tournament counts as ended only when an end time is stored and lies before
            // DateTime.UtcNow. The stored time is therefore read as UTC.
            return _cachedData.EndOfTournament.HasValue && _cachedData.EndOfTournament.Value < DateTime.UtcNow;
        }

        public override bool ShouldShowEoT() {
            return FacebookManager.IsLoggedIn && TournamentResults != null && TournamentResults.Count > 0;
        }

        /// <summary>
        /// The EoT tracking call is sent before the results are cleared. The cleared state reaches
        /// storage only on the next SaveCache.
        /// </summary>
        public void ClearTournamentResults() {
            CommandFactory.Get<WtSendTournamentTrackingCalls>().SendEoT(TournamentMode.Weekly);
            _cachedData.TournamentResults = null;
            _cachedData.EndOfTournament = null;
        }

        public void UpdateEndOfTournamentTime(DateTime endOfTournamentTime) {
            _cachedData.EndOfTournament = endOfTournamentTime;
            SaveCache();
        }

        public override DateTime? GetEndOfTournamentDate() {
            return _cachedData.EndOfTournament;
        }

        protected override GameFeature GameFeature {
            get { return GameFeature.WeeklyTournament; }
        }

        protected override bool CanRefreshFromBackend() {
            return base.CanRefreshFromBackend() &&
                   FacebookManager.MainUserFriends.Count > 0;
        }

        /// <summary>
        /// Friend ids and the total friend count are read before the request starts. If the call
        /// fails, the cached data stays as it was and no signal is sent. A successful result is not
        /// saved here.
        /// </summary>
        protected override IEnumerator RefreshModelFromBackendEnumeratorInternal(TimeoutBehaviourType timeoutBehavior = TimeoutBehaviourType.Wait) {
            int totalFriendsCount = FacebookManager.TotalFriendsCount;
            List<string> facebookPlayerIds = FacebookManager.GetFacebookFriendIds();
            RequestFriendScoresCommand requestWeeklyTournamentScoresCommand = CommandFactory.Get<RequestFriendScoresCommand>();
            yield return requestWeeklyTournamentScoresCommand.Run(
                facebookPlayerIds, 
                totalFriendsCount, 
                timeoutBehavior);
            
            if (!requestWeeklyTournamentScoresCommand.WeeklyTournamentScoresCall.IsError) {
                RequestFriendScoresCommand.BackendData backendData = requestWeeklyTournamentScoresCommand.LoadedBackendData;
                _cachedData.CachedFriendModels = backendData.WeeklyPlayerModels;
                _cachedData.TournamentResults = backendData.TournamentResults;
                ModelChangedSignal.Dispatch();
            }
        }

        protected override void SaveCache() {
            _cachedData.Save("WeeklyCachedModel", null);
        }
        
        private WeeklyTournamentPlayerModel CreateMainPlayerModel() {
            WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData backendPlayerData =
                CreateMainPlayerBackendData();
            return new WeeklyTournamentPlayerModel
                (FacebookManager.MainUser, backendPlayerData);
        }
        
        /// <summary>
        /// The score values are ignored; any highscore change just signals listeners to redraw.
        /// </summary>
        private void OnMainPlayerWeekHighscoreChanged(int previousWeekHighscore, int newWeekHighscore) {
            ModelChangedSignal.Dispatch();
        }
    }
}
