/*
 * Keeps the global tournament state for the main player, stored through a serializer under a fixed
 * key and loaded in Initialize. A backend refresh runs the setup command and merges its response
 * into the cached data. When the tournament has ended or expired it also runs the placement
 * command, then dispatches the model-changed signal and saves. The state, the end-of-tournament
 * result and the player ranking are derived from that cached data. The sorted player list is
 * memoized and cleared on every model-changed signal. Cached results are handed out once through
 * GetAndResetTournamendResults.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Commands.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GlobalTournamentModel : TournamentModel
    {
        /// <summary>
        /// Declaration order matters: TournamentEnded treats any state after Active as ended.
        /// </summary>
        public enum GtState
        {
            Locked,
            NeedsQualification,
            Active,
            TournamentEndedShowResults
        }

        /// <summary>
        /// Outcome derived from the previous ranking in GetEndOfTournamentResultStatus.
        /// </summary>
        public enum Result
        {
            Promoted,
            Remain,
            Relegated
        }
        
        /// <summary>
        /// Storage key used both to load the cache in Initialize and to save it.
        /// </summary>
        private string _serializerKey = "GlobalTournamentCachedModel";
        
        /// <summary>
        /// Non-null while a qualification request runs; RequestQualification returns it instead of
        /// starting another.
        /// </summary>
        private Coroutine _requestQualificationCoroutine;

        
        /// <summary>
        /// Created or loaded in Initialize; most members dereference it, so they need Initialize to
        /// have run first.
        /// </summary>
        private CachedData _cachedData;
        /// <summary>
        /// Memoized result of GetAllSortedPlayerModels, emptied by OnModelChanged.
        /// </summary>
        private readonly List<GlobalTournamentPlayerModel> _cachedAllSortedPlayerModels = new List<GlobalTournamentPlayerModel>(25);

        /// <summary>
        /// Null until a backend merge has run, unless the loaded cache already held a main player
        /// model.
        /// </summary>
        public GlobalTournamentPlayerModel MainPlayerGtModel { get { return _cachedData.MainPlayerModel; } }
        public GlobalTournamentRewards GlobalTournamentRewards { get { return _cachedData.RewardsConfig; } }
        public bool IsQualified { get { return !NeedsQualificationBeforeEoR(); } }
        /// <summary>
        /// Null when there is no main player model or the backend gave no league.
        /// </summary>
        public GlobalTournamentLeague? League {
            get
            {
                return MainPlayerGtModel != null ? MainPlayerGtModel.BackendUserData.League : null;
            }
        }
        public string LeagueId
        {
            get
            {
                return MainPlayerGtModel != null ? MainPlayerGtModel.BackendUserData.CurrentLeagueId : null;
            }
        }

        public bool IsTutorialTapPlayerProfileShown { get { return _cachedData.ShownTutorialTapPlayerProfile; } }
        
        public override TournamentMode TournamentMode
        {
            get { return TournamentMode.GlobalTournament; }
        }

        public override bool RequiresFacebook
        {
            get { return false; }
        }
        
        protected override GameFeature GameFeature
        {
            get { return GameFeature.GlobalTournament; }
        }

        /// <summary>
        /// The listener is added here so every later ModelChangedSignal dispatch empties the
        /// sorted-player memo.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ModelChangedSignal.AddListener(OnModelChanged);
            _cachedData = CommonSerializer<CachedData>.LoadOrCreate(_serializerKey);
        }


        /// <summary>
        /// Checks run in priority order: e.g. a player below the minimum requirements is Locked
        /// even with cached results, and a qualified player with cached results gets
        /// TournamentEndedShowResults rather than Active.
        /// </summary>
        public GtState GetState()
        {
            if (!MeetsMinimumRequirements())
            {
                return GtState.Locked;
            }
            else if (NeedsQualificationBeforeEoR())
            {
                return GtState.NeedsQualification;
            }
            else if (_cachedData.TournamentResults != null)
            {
                return GtState.TournamentEndedShowResults;
            }
            else
            {
                return GtState.Active;
            }
        }

        /// <summary>
        /// Returns the shared memo list itself, so all callers see and affect the same instance.
        /// </summary>
        public List<GlobalTournamentPlayerModel> GetAllSortedPlayerModels()
        {
            // A non-empty memo is returned as is, so it stays stale after a change unless the
            // model-changed signal is dispatched; an empty result is rebuilt on every call.
            if (_cachedAllSortedPlayerModels.Count > 0)
            {
                return _cachedAllSortedPlayerModels;
            }
            if (_cachedData.MainPlayerModel != null)
            {
                _cachedAllSortedPlayerModels.Add(_cachedData.MainPlayerModel);
            }
            if (_cachedData.PlayerModels != null)
            {
                _cachedAllSortedPlayerModels.AddRange(_cachedData.PlayerModels);
            }

            // Sorts by score, highest first, then numbers ranks from 1: scores 90, 300, 120 get
            // ranks 3, 1, 2.
            _cachedAllSortedPlayerModels.Sort((p1, p2) => p2.BackendUserData.Score - p1.BackendUserData.Score);
            for (int i = 0; i < _cachedAllSortedPlayerModels.Count; i++)
            {
                _cachedAllSortedPlayerModels[i].Rank = i + 1;
            }
            return _cachedAllSortedPlayerModels;
        }

        /// <summary>
        /// Needs cached results, since it reads PreviousRanking from them without a null check.
        /// </summary>
        public Result GetEndOfTournamentResultStatus()
        {
            var result = _cachedData.TournamentResults;

            // A null ranking, or one below 1, falls through to Remain.
            if (result.PreviousRanking != null)
            {
                var placing = result.PreviousRanking.Value;

                // Placings 1 to 5 promote, 6 to 19 remain and 20 or more relegate; e.g. 7 gives
                // Remain.
                if (placing >= 1 && placing <= 5)
                {
                    return Result.Promoted;
                }

                if (placing >= 6 && placing <= 19)
                {
                    return Result.Remain;
                }

                if (placing >= 20)
                {
                    return Result.Relegated;
                }
            }

            //default
            return Result.Remain;
        }

        /// <summary>
        /// Returns the cached results and clears them in memory; the cleared value only reaches
        /// storage on a later SaveCache.
        /// </summary>
        public GlobalTournamentResults GetAndResetTournamendResults(out List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards)
        {
            var result = _cachedData.TournamentResults;

            if (_cachedData.TournamentResults.PreviousRanking != null)
            {
                var prevLeague = _cachedData.TournamentResults.PreviousLeague;
                // Rankings are 1-based but reward positions are 0-based, so ranking 3 reads reward
                // list 2 of the previous league.
                var prevRanking = _cachedData.TournamentResults.PreviousRanking.Value - 1;
                
                CommandFactory.Get<GtSendTournamentTrackingCalls>().SendEoT(TournamentMode.GlobalTournament);

                // Only a promotion carries rewards; the status is evaluated here, before the
                // results are cleared below.
                rewards = GetEndOfTournamentResultStatus() == Result.Promoted
                    ? _cachedData.RewardsConfig.GetRewardsForPosition(prevLeague, prevRanking)
                    : null;
            }
            else
            {
                rewards = null;
            }
            
            _cachedData.TournamentResults = null;
            return result;
        }

        /// <summary>
        /// Concurrent calls share the running coroutine, so a second call's score is ignored until
        /// the first request finishes.
        /// </summary>
        public Coroutine RequestQualification(int score)
        {
            if (_requestQualificationCoroutine != null)
            {
                return _requestQualificationCoroutine;
            }
            _requestQualificationCoroutine = CoroutineRunner.StartCoroutine(RequestQualificationEnumerator(score));
            return _requestQualificationCoroutine;
        }

        #region QUALIFICATION DONE
       
        /// <summary>
        /// True when there is no main player model, no end-of-tournament date, or no league for the
        /// main player.
        /// </summary>
        public bool NeedsQualificationBeforeEoR()
        {
            bool isMainPlayerModelNull = _cachedData.MainPlayerModel == null;
            bool isEorJustNull = !_cachedData.EndOfTournament.HasValue;
            bool isMainPlayerModelQualified = !isMainPlayerModelNull && _cachedData.MainPlayerModel.BackendUserData.League != null;
            
            return isMainPlayerModelNull || isEorJustNull || !isMainPlayerModelQualified;
        }

        /// <summary>
        /// Only raises the score; a missing model or missing backend data makes it a no-op.
        /// </summary>
        public void SetHighscoreIfImproved(int score)
        {
            if (_cachedData.MainPlayerModel != null && 
                _cachedData.MainPlayerModel.BackendUserData != null && 
                _cachedData.MainPlayerModel.BackendUserData.Score < score)
            {
                SetHighscore(score);
            }
        }

        /// <summary>
        /// Dereferences the main player model without checks; saving and then dispatching also
        /// empties the sorted-player memo.
        /// </summary>
        public void SetHighscore(int score)
        {
            _cachedData.MainPlayerModel.BackendUserData.Score = score;
            SaveCache();
            ModelChangedSignal.Dispatch();
        }

        
        /// <summary>
        /// True until OnJustUnlockedShown records the notice, for a player who meets the
        /// requirements and has no main player model or no league yet.
        /// </summary>
        public bool CanShowJustUnlocked()
        {
            return !_cachedData.WasUnlockedAlready && MeetsMinimumRequirements() &&
                   (_cachedData.MainPlayerModel == null || _cachedData.MainPlayerModel.BackendUserData.League == null);
        }
        

        public void OnJustUnlockedShown()
        {
            _cachedData.WasUnlockedAlready = true;
            SaveCache();
        }

        /// <summary>
        /// Requires a main player model; it dispatches the change but does not save, so the update
        /// is persisted by the next SaveCache.
        /// </summary>
        public void UpdateMainPlayerProfile(string country, ProfileImage profileImage)
        {
            MainPlayerGtModel.BackendUserData.ProfileImage = profileImage;
            MainPlayerGtModel.BackendUserData.Country = country;
            ModelChangedSignal.Dispatch();
        }

        public void OnTutorialTapPlayerProfileShown()
        {
            _cachedData.ShownTutorialTapPlayerProfile = true;
            SaveCache();
        }
        #endregion

        /// <summary>
        /// Returns a date only in the Active state, so locked, unqualified or finished tournaments
        /// report none.
        /// </summary>
        public override DateTime? GetEndOfTournamentDate()
        {
            var gtState = GetState();
            if (gtState != GtState.Active)
            {
                return null;
            }
            return _cachedData.EndOfTournament;
        }

        private IEnumerator RequestQualificationEnumerator(int score)
        {
            var qualificationCommand = CommandFactory.Get<RequestQualificationCommand>();
            
            yield return qualificationCommand.Run(score);
            
            // A null response leaves the cached data untouched.
            if (qualificationCommand.Response != null)
            {
                MergeModelsFromBackend(qualificationCommand.Response);
                ModelChangedSignal.Dispatch();
                SaveCache();
            }
            // The handle is cleared once the run finishes, successful or not; a stopped run keeps
            // blocking new requests.
            _requestQualificationCoroutine = null;
        }
        
        public override int GetMainPlayerRank()
        {
            return GetMainPlayerCurrentRank();
        }
        
        /// <summary>
        /// Ended when the state is past Active or the stored end date lies before the current UTC
        /// time.
        /// </summary>
        public override bool TournamentEnded()
        {
            return GetState() > GtState.Active 
                   || (_cachedData.EndOfTournament != null && _cachedData.EndOfTournament.Value < System.DateTime.UtcNow);
        }

        public override bool ShouldShowEoT()
        {
            var gtState = GetState();
            return gtState == GtState.TournamentEndedShowResults;
        }


        /// <summary>
        /// A failed setup call leaves the cached data, the signal and storage untouched.
        /// </summary>
        protected override IEnumerator RefreshModelFromBackendEnumeratorInternal(TimeoutBehaviourType timeoutBehavior = TimeoutBehaviourType.Wait)
        {
            var gtSetupCommand = CommandFactory.Get<RequestSetupCommand>();
            yield return gtSetupCommand.Run();

            if (gtSetupCommand.Success)
            {
                GlobalTournamentSetupCall.BackendResponse backendResponse = gtSetupCommand.Response;
                
                MergeModelsFromBackend(backendResponse);

                // When the tournament ended or expired, the placement response is merged over the
                // setup response just merged.
                if (ShouldRequestPlacement())
                {
                    yield return RequestPlacementEnumerator();
                }
                
                // Opponents are passed as their Player base type to load their Facebook data.
                LoadFacebookOpponentsData(_cachedData.PlayerModels.Cast<Player>());
                ModelChangedSignal.Dispatch();
                SaveCache();
            }
        }

        /// <summary>
        /// On failure the setup merge stays in place.
        /// </summary>
        private IEnumerator RequestPlacementEnumerator()
        {
            var gtSetupWithPlacementCommand = CommandFactory.Get<RequestPlacementCommand>();
                
            yield return gtSetupWithPlacementCommand.Run();
                
            if (gtSetupWithPlacementCommand.Success)
            {
                //Load result
                var setupResponse = gtSetupWithPlacementCommand.Response;
                MergeModelsFromBackend(setupResponse);
            }
        }

        /// <summary>
        /// Each step overwrites its part of the cache: tournament fields, then the main player,
        /// then the opponent list.
        /// </summary>
        private void MergeModelsFromBackend(GlobalTournamentSetupCall.BackendResponse backendResponse)
        {
            MergeTournamentModelFromBackend(backendResponse);
            MergeMainPlayerFromBackend(backendResponse);
            MergePlayersFromBackend(backendResponse);
        }

        private void MergeTournamentModelFromBackend(GlobalTournamentSetupCall.BackendResponse backendResponse)
        {
            _cachedData.TournamentEnded = backendResponse.TournamentEnded;
            _cachedData.TournamentExpired = backendResponse.TournamentExpired;
            _cachedData.EndOfTournament = backendResponse.EndOfTournamentDateTime;
            // Rewards are rebuilt from every response rather than kept from earlier merges.
            _cachedData.RewardsConfig = new GlobalTournamentRewards(backendResponse.RewardsConfig);
            
            //Only set results if we came in second round
            if (backendResponse.TournamentResults != null && backendResponse.TournamentResults.PreviousRanking != null)
            {
                _cachedData.TournamentResults = backendResponse.TournamentResults;
            }
            //In all other cases reset potentialy cached results
            else
            {
                _cachedData.TournamentResults = null;
            }
        }

        private void MergePlayersFromBackend(GlobalTournamentSetupCall.BackendResponse backendResponse)
        {
            var playerModels = _cachedData.PlayerModels;
            // The cache's list is cleared and refilled in place, as the field is readonly.
            playerModels.Clear();
            
            foreach (var opponent in backendResponse.Opponents.Values)
            {
                // Opponents unknown to the Facebook manager get placeholder data carrying only
                // their user id.
                var playerModel = new GlobalTournamentPlayerModel()
                {
                    FacebookUserData = FacebookManager.GetUserData(opponent.FacebookUserId) ?? new FacebookUserData(opponent.FacebookUserId, string.Empty, string.Empty, string.Empty),
                    BackendUserData = new GlobalTournamentPlayerModel.BackendPlayerModel()
                    {
                        Country = opponent.Country,
                        CurrentLeagueId = opponent.CurrentLeagueId,
                        HighestLeague = opponent.HighestLeague,
                        League = opponent.League,
                        ProfileImage = opponent.ProfileImage,
                        Score = opponent.Score
                    }
                };
                playerModels.Add(playerModel);
            }
        }

        private void MergeMainPlayerFromBackend(GlobalTournamentSetupCall.BackendResponse backendResponse)
        {
            // A fresh main player model replaces the previous one on each merge, using the
            // Facebook manager's main user.
            _cachedData.MainPlayerModel = new GlobalTournamentPlayerModel();
            _cachedData.MainPlayerModel.FacebookUserData = FacebookManager.MainUser;
            _cachedData.MainPlayerModel.BackendUserData = new GlobalTournamentPlayerModel.BackendPlayerModel()
            {
                Country = backendResponse.Country,
                CurrentLeagueId = backendResponse.CurrentLeagueId,
                HighestLeague = backendResponse.HighestLeague,
                League = backendResponse.League,
                ProfileImage = backendResponse.ProfileImage,
                Score = backendResponse.Score
            };
        }

        /// <summary>
        /// Placement is requested when the backend flags the tournament as ended or expired.
        /// </summary>
        private bool ShouldRequestPlacement()
        {
            return _cachedData.TournamentEnded || _cachedData.TournamentExpired;
        }

        protected override void SaveCache()
        {
            _cachedData.Save(_serializerKey);
        }
        
        /// <summary>
        /// Scans the sorted list for the Facebook main player and returns that 1-based position, or
        /// 1 when not found.
        /// </summary>
        private int GetMainPlayerCurrentRank()
        {
            var allSortedPlayerModels = GetAllSortedPlayerModels();
            for (int i = 0; i < allSortedPlayerModels.Count; i++)
            {
                if (FacebookManager.IsMainPlayer(allSortedPlayerModels[i].FacebookUserData))
                {
                    return i + 1;
                }
            }
            return 1;
        }

        /// <summary>
        /// Emptying the memo makes the next GetAllSortedPlayerModels call rebuild and re-rank.
        /// </summary>
        private void OnModelChanged()
        {
            _cachedAllSortedPlayerModels.Clear();
        }

        /// <summary>
        /// Fields serialization: every field is persisted, as in the weekly and team battle caches.
        /// </summary>
        [JsonObject(MemberSerialization.Fields)]
        private class CachedData : CommonSerializer<CachedData>
        {
            public bool TournamentEnded;
            public bool TournamentExpired;
            /// <summary>
            /// Null means no end date is known, which NeedsQualificationBeforeEoR treats as needing
            /// qualification.
            /// </summary>
            public DateTime? EndOfTournament;
            public GlobalTournamentRewards RewardsConfig;
            /// <summary>
            /// Non-null results put the model in TournamentEndedShowResults until
            /// GetAndResetTournamendResults clears them.
            /// </summary>
            public GlobalTournamentResults TournamentResults;

            /// <summary>
            /// Kept as one instance; merges clear and refill it.
            /// </summary>
            public readonly List<GlobalTournamentPlayerModel> PlayerModels = new List<GlobalTournamentPlayerModel>();
            public GlobalTournamentPlayerModel MainPlayerModel;
            /// <summary>
            /// Set by OnJustUnlockedShown so the unlocked notice shows once.
            /// </summary>
            public bool WasUnlockedAlready;
            public bool ShownTutorialTapPlayerProfile;
        }
    }
}
