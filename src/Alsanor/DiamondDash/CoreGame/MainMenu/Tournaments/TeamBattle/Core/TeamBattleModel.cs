/*
 * Keeps the client-side state of one team battle tournament and turns it into a single State value
 * that the menus act on. Backend setup and end-of-round replies are merged into a cached record of
 * two colored teams. The record is saved after each change and reloaded by Initialize. After each
 * match the main player's charms level up and the highscore is raised. When the backend reports
 * the tournament over, rewards are claimed. ApplyTournamentResultsAndReset then builds a results
 * object for the end screen, pays out a win and clears the teams for the next battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls.TeamBattle;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core
{
    public class TeamBattleModel : TournamentModel
    {
        /// <summary>
        /// Persisted record serialized field by field under _serializationKey. Teams starts with
        /// one empty team per color, and the lookups by color below rely on both keys being
        /// present.
        /// </summary>
        [JsonObject(MemberSerialization.Fields)]
        private class CachedData : CommonSerializer<CachedData>
        {
            public readonly Dictionary<TeamBattleTeam.Color, TeamBattleTeam> Teams = new Dictionary<TeamBattleTeam.Color, TeamBattleTeam>
            {
                {TeamBattleTeam.Color.Blue, new TeamBattleTeam()},
                {TeamBattleTeam.Color.Red, new TeamBattleTeam()}
            };

            /// <summary>
            /// Empty or null while the player has not qualified, and GetState then returns
            /// NeedsQualification.
            /// </summary>
            public string BattleId;
            /// <summary>
            /// Null when the backend sends a remaining time of -1; otherwise the UTC end compared
            /// in TimeExpired.
            /// </summary>
            public DateTime? EndOfTournament;
            public bool WasUnlockedAlready;
            /// <summary>
            /// Set by a successful claim and cleared by ApplyTournamentResultsAndReset; while it is
            /// set, GetState reports a won or lost results state.
            /// </summary>
            public TeamBattleJackpot RewardsToShow;
            /// <summary>
            /// Decides whether the next round grants a Daily charm; the backend setup reply
            /// overwrites it.
            /// </summary>
            public bool PlayedToday;
            /// <summary>
            /// Set when the setup reply reports the end of the tournament and cleared once the
            /// claim succeeds, so the claim is retried on later refreshes until it works.
            /// </summary>
            public bool rewardsOnBE;
        }

        /// <summary>
        /// Declaration order matters: TournamentEnded treats every value after Active as ended.
        /// </summary>
        public enum State
        {
            Locked,
            NeedsQualification,
            Active,
            TournamentWonShowResults,
            TournamentLostShowResults,
            TournamentEnded
        }

        [Inject]
        private TeamBattleConfiguration _configuration;

        [Inject]
        private Injector _injector;

        [Inject]
        private AbTestingService _abTestingService;

        private CachedData _cachedData;

        private string _serializationKey = "TeamBattleCachedData";
	    
		public TeamBattleModel()
		{
			
		}

        public string BattleId
        {
            get { return _cachedData.BattleId; }
        }

        public override TournamentMode TournamentMode
        {
            get { return TournamentMode.TeamBattle; }
        }

        public override bool RequiresFacebook
        {
            // Facebook is only required while the A/B test keeps team battles closed to players
            // who are not connected.
            get { return !_abTestingService.IsTBOpenForAll(); }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The cache must be loaded before InjectModels, so that players restored from disk get
            // their configuration before any charm method reads it.
            _cachedData = CachedData.LoadOrCreate(_serializationKey);
            InjectModels();
        }

        public bool ShouldShowUnlockedScreen()
        {
            return !_cachedData.WasUnlockedAlready && MeetsMinimumRequirements();
        }

        public void OnUnlockedShown()
        {
            _cachedData.WasUnlockedAlready = true;
            SaveCache();
        }

        /// <summary>
        /// Checks run in priority order: locked, unshown results, expired or ended on the backend,
        /// missing battle id or end time, and only then active. For example, pending rewards win
        /// over an expired timer, so results are shown before the Ended state.
        /// </summary>
        public State GetState()
        {
            if (!MeetsMinimumRequirements())
            {
                return State.Locked;
            }

            if (_cachedData.RewardsToShow != null)
            {
                bool won = _cachedData.RewardsToShow.Won();
                return won ? State.TournamentWonShowResults : State.TournamentLostShowResults;
            }
           
            if (TimeExpired() || _cachedData.rewardsOnBE)
            {
                return State.TournamentEnded;
            }
            
            if (string.IsNullOrEmpty(_cachedData.BattleId))
            {
                return State.NeedsQualification;
            }

            if (!_cachedData.EndOfTournament.HasValue)
            {
                return State.NeedsQualification;
            }

            return State.Active;
        }

        private bool TimeExpired()
        {
            // A null end time never counts as expired.
            return _cachedData.EndOfTournament.HasValue && _cachedData.EndOfTournament.Value < DateTime.UtcNow;
        }

        public override int GetMainPlayerRank()
        {
            TeamBattleTeam.Color? mainPlayerTeamColor = GetMainPlayerTeamColor();
            if (!mainPlayerTeamColor.HasValue)
            {
                return 0;
            }

            List<TeamBattlePlayer> players = GetSortedPlayers(mainPlayerTeamColor.Value);
            // FindIndex gives -1 when the main player is absent, so the rank is 1-based and 0
            // means not found.
            int rankIndex = players.FindIndex(p => p.IsMainPlayer(Backend));
            return rankIndex + 1;
        }

        public override bool TournamentEnded()
        {
            // Also true for the two results states, which come after Active in the enum.
            return GetState() > State.Active;
        }

        public override bool ShouldShowEoT()
        {
            return GetState() == State.TournamentLostShowResults || GetState() == State.TournamentWonShowResults;
        }

        public TeamBattleTeam GetTeam(TeamBattleTeam.Color teamColor)
        {
            return _cachedData.Teams[teamColor];
        }

        public List<TeamBattlePlayer> GetSortedPlayers(TeamBattleTeam.Color teamColor)
        {
            return _cachedData.Teams[teamColor].GetSortedPlayers();
        }

        /// <summary>
        /// Bonus as a fraction added to 1 in GetTotalScoreWithCharmAndTeamBonus; it is 0 before
        /// qualification or when the main player is in no team.
        /// </summary>
        public float GetMainPlayerCharmAndTeamBonus()
        {
            if (GetState() == State.NeedsQualification)
            {
                return 0f;
            }

            return GetMainPlayerCharmBonus() + GetMainPlayerTeamBonus();
        }

        private float GetMainPlayerTeamBonus()
        {
            if (GetState() == State.NeedsQualification)
            {
                return 0f;
            }

            TeamBattleTeam team = GetMainPlayerTeam();
            return team == null ? 0f : team.GetTeamBonus();
        }

        private float GetMainPlayerCharmBonus()
        {
            if (GetState() == State.NeedsQualification)
            {
                return 0f;
            }

            TeamBattlePlayer player = GetMainPlayer();
            return player == null ? 0f : player.GetCharmBonus();
        }

        /// <summary>
        /// Grows linearly with the charm levels of every player in both teams. For example, base
        /// gold 10, increment 2 and 15 total levels give 10 + 15 * 2 = 40 gold. Coins use the same
        /// formula.
        /// </summary>
        public TeamBattleJackpot CalculateTotalJackpot()
        {
            TeamBattleConfiguration.RewardsEntry rewardsBase = _configuration.RewardsBase;
            TeamBattleConfiguration.RewardsEntry rewardsIncrement = _configuration.RewardsIncrement;

            int allPlayersCharmLevels = _cachedData.Teams.Sum(team =>
                team.Value.Players.Sum(p => p.GetSumOfCharmLevels()));

            var gold = rewardsBase.Gold + allPlayersCharmLevels * rewardsIncrement.Gold;
            var coins = rewardsBase.Coins + allPlayersCharmLevels * rewardsIncrement.Coins;

            return new TeamBattleJackpot(gold, coins);
        }

        public void UpdateFromEoRCall(TeamBattleEndOfRoundCall.BackendResponse response)
        {
            MergeModelFromBackendEoRCall(response);
            PostModelUpdate();
        }

        /// <summary>
        /// Runs only in the Active state and expects the main player to be in a team. Boost charms
        /// grow by the number of distinct boosts used, Daily by one only on the first round of the
        /// day, and Round by one each time.
        /// </summary>
        public void LevelUpCharmsAfterEoR(IngameStatisticsModel ingameStatistics)
        {
            if (GetState() != State.Active)
            {
                return;
            }

            int boostsUsed = ingameStatistics.GetUniqueBoostsUsedCount();
            int dailyCharm = _cachedData.PlayedToday ? 0 : 1;
            
            TeamBattlePlayer mainPlayer = GetMainPlayer();
            Debug.Log("Level up from: " + mainPlayer);

            mainPlayer.CharmsCount[TeamBattleCharm.Boost] += boostsUsed;
            mainPlayer.CharmsCount[TeamBattleCharm.Daily] += dailyCharm;
            mainPlayer.CharmsCount[TeamBattleCharm.Round] ++;
            _cachedData.PlayedToday = true;

            Debug.Log("Level up to: " + mainPlayer);

            PostModelUpdate();
        }

        /// <summary>
        /// The boosted score is written to the statistics even when the main player is in no team;
        /// the highscore only changes and is saved when strictly beaten.
        /// </summary>
        public void SetHighscoreIfImproved(IngameStatisticsModel ingameStatistics)
        {
            TeamBattlePlayer player = GetMainPlayer();
            ingameStatistics.ScoreWithTBCharmAndTeamBonus = GetTotalScoreWithCharmAndTeamBonus(ingameStatistics);
            if (player == null)
            {
                return;
            }
            
            if (player.Highscore < ingameStatistics.ScoreWithTBCharmAndTeamBonus)
            {
                player.Highscore = ingameStatistics.ScoreWithTBCharmAndTeamBonus;
                SaveCache();
            }
        }

        /// <summary>
        /// For example, a level-bonus score of 1000 with a 0.25 bonus gives round(1000 * 1.25) =
        /// 1250.
        /// </summary>
        private int GetTotalScoreWithCharmAndTeamBonus(IngameStatisticsModel statisticsModel)
        {
            float allBonusesCoefficient = 1f + GetMainPlayerCharmAndTeamBonus();
            return Mathf.RoundToInt(statisticsModel.ScoreWithLevelBonus * allBonusesCoefficient);
        }

        /// <summary>
        /// Call only while RewardsToShow is set, which is the case in the two results states, since
        /// Won() is read from it. The results object is built before the reset clears the teams and
        /// rewards it depends on.
        /// </summary>
        public TeamBattleTournamentResults ApplyTournamentResultsAndReset()
        {
            TeamBattleTeam teamBlue = _cachedData.Teams[TeamBattleTeam.Color.Blue];
            TeamBattleTeam teamRed = _cachedData.Teams[TeamBattleTeam.Color.Red];

            int scoreBlue = teamBlue.GetScore();
            int scoreRed = teamRed.GetScore();
            // A tie goes to Blue.
            TeamBattleTeam.Color winningTeam = scoreBlue >= scoreRed
                ? TeamBattleTeam.Color.Blue
                : TeamBattleTeam.Color.Red;

            TeamBattleTournamentResults tournamentResults = new TeamBattleTournamentResults
            {
                TeamScores = new Dictionary<TeamBattleTeam.Color, int>
                {
                    {TeamBattleTeam.Color.Blue, scoreBlue},
                    {TeamBattleTeam.Color.Red, scoreRed}
                },
                WinningTeamColor = winningTeam,
                TotalJackpot = CalculateTotalJackpot(),
                UserJackpot = _cachedData.RewardsToShow,
                HasMainPlayerWon = _cachedData.RewardsToShow.Won()
            };
            
            if (tournamentResults.HasMainPlayerWon)
            {
                // Rewards are granted only to winners, through a player transaction.
                MainPlayer.ExecuteTransaction(new TeamBattleRewardTransaction(_cachedData.RewardsToShow));
            }

            CommandFactory.Get<TbSendTournamentTrackingCalls>().SendEoT(TournamentMode.TeamBattle);

            // BattleId and WasUnlockedAlready survive the reset; with no end time, GetState falls
            // back to NeedsQualification.
            _cachedData.Teams[TeamBattleTeam.Color.Blue].Players.Clear();
            _cachedData.Teams[TeamBattleTeam.Color.Red].Players.Clear();
            _cachedData.PlayedToday = false;
            _cachedData.RewardsToShow = null;
            _cachedData.EndOfTournament = null;
            
            SaveCache();
            return tournamentResults;
        }

        /// <summary>
        /// Teams are searched in dictionary order and the first match is returned, or null if the
        /// main player is in no team.
        /// </summary>
        public TeamBattlePlayer GetMainPlayer()
        {
            foreach (KeyValuePair<TeamBattleTeam.Color, TeamBattleTeam> teamEntry in _cachedData.Teams)
            {
                TeamBattleTeam team = teamEntry.Value;
                TeamBattlePlayer mainPlayer = team.Players.Find(p => p.IsMainPlayer(Backend));
                if (mainPlayer != null)
                {
                    return mainPlayer;
                }
            }
            return null;
        }

        public TeamBattleTeam GetMainPlayerTeam()
        {
            foreach (KeyValuePair<TeamBattleTeam.Color, TeamBattleTeam> teamEntry in _cachedData.Teams)
            {
                TeamBattleTeam team = teamEntry.Value;
                TeamBattlePlayer mainPlayerInTeam = team.Players.Find(p => p.IsMainPlayer(Backend));
                if (mainPlayerInTeam != null)
                {
                    return team;
                }
            }
            return null;
        }

        public TeamBattleTeam.Color? GetMainPlayerTeamColor()
        {
            foreach (KeyValuePair<TeamBattleTeam.Color, TeamBattleTeam> teamEntry in _cachedData.Teams)
            {
                TeamBattleTeam team = teamEntry.Value;
                TeamBattlePlayer mainPlayerInTeam = team.Players.Find(p => p.IsMainPlayer(Backend));
                if (mainPlayerInTeam != null)
                {
                    return teamEntry.Key;
                }
            }
            return null;
        }

        public override DateTime? GetEndOfTournamentDate()
        {
            return _cachedData.EndOfTournament;
        }

        protected override GameFeature GameFeature
        {
            get { return GameFeature.TeamBattle; }
        }

        /// <summary>
        /// Requests the current setup and merges it. If the backend reports the end and no rewards
        /// are cached yet, it claims them in the same coroutine. On a failed request the cache is
        /// left unchanged.
        /// </summary>
        protected override IEnumerator RefreshModelFromBackendEnumeratorInternal(
            TimeoutBehaviourType timeoutBehavior = TimeoutBehaviourType.Wait)
        {
            TeamBattleSetupCall setupCall = new TeamBattleSetupCall();
            yield return Backend.Request(setupCall, timeoutBehavior);
            if (!setupCall.IsError)
            {
                TeamBattleSetupCall.BackendResponse response = setupCall.ParseResponse();
                if (response.IsEndOfTournament)
                {
                    _cachedData.rewardsOnBE = true;
                    SaveCache();
                }
                
                MergeModelFromBackendSetupCall(response);
                PostModelUpdate();
                
                // Claim only when there is no running end time, the backend holds rewards, and
                // none are already waiting to be shown.
                if (!_cachedData.EndOfTournament.HasValue && _cachedData.rewardsOnBE &&
                    _cachedData.RewardsToShow == null)
                {
                    yield return ClaimRewards();
                }
                
                UpdateFacebookPlayersData();
            }
        }

        protected override void SaveCache()
        {
            _cachedData.Save(_serializationKey);
        }

        /// <summary>
        /// On success the claimed jackpot moves GetState into a results state. On failure
        /// rewardsOnBE stays set, so the next refresh retries.
        /// </summary>
        private IEnumerator ClaimRewards()
        {
            TeamBattleClaimCall claimCall = new TeamBattleClaimCall(_cachedData.BattleId);
            yield return Backend.Request(claimCall);
            if (!claimCall.IsError)
            {
                _cachedData.RewardsToShow = claimCall.ParseResponse();
                _cachedData.rewardsOnBE = false;
                SaveCache();
                
                TrackingCalls.TrackingCalls.TrackTbEotClaim(_cachedData.RewardsToShow);
            }
        }
        
        private void MergeModelFromBackendSetupCall(TeamBattleSetupCall.BackendResponse response)
        {
            // Only the setup reply carries PlayedToday; the rest is shared with the end-of-round
            // merge.
            _cachedData.PlayedToday = response.PlayedToday;
            MergeModelFromBackendEoRCall(response);
        }

        private void MergeModelFromBackendEoRCall(TeamBattleEndOfRoundCall.BackendResponse response)
        {
            _cachedData.BattleId = response.BattleId;
            // -1 from the backend means there is no running end time.
            if (response.RemainingTime == -1)
            {
                _cachedData.EndOfTournament = null;
            }
            else
            {
                _cachedData.EndOfTournament = response.EndOfTournamentDateTime;
            }

            // Players are rebuilt from the reply, so players missing from it are dropped and local
            // charm counts and highscores are overwritten.
            foreach (KeyValuePair<TeamBattleTeam.Color, TeamBattleTeam> teamEntry in _cachedData.Teams)
            {
                teamEntry.Value.Players.Clear();
            }

            foreach (var teamEntry in response.TeamPlayers)
            {
                TeamBattleTeam.Color teamColor = teamEntry.Key;
                List<TeamBattleEndOfRoundCall.BackendResponse.User> players = teamEntry.Value;

                TeamBattleTeam team = _cachedData.Teams[teamColor];
                team.Players.Clear();
                foreach (TeamBattleEndOfRoundCall.BackendResponse.User player in players)
                {
                    // Players without loaded Facebook data still get an entry keyed by their id,
                    // with empty other fields.
                    FacebookUserData userData = FacebookManager.GetUserData(player.UserId) ??
                                                new FacebookUserData(player.UserId,
                                                    string.Empty, string.Empty, string.Empty);

                    TeamBattlePlayer tbPlayer = new TeamBattlePlayer(userData, player.RoundCharmCount,
                        player.BoostCharmCount, player.DailyCharmCount, (int) player.Score);
                    // The new player needs the injected configuration before any charm level or
                    // bonus can be computed.
                    _injector.Inject(tbPlayer);

                    team.Players.Add(tbPlayer);
                }
            }
        }

        /// <summary>
        /// Saves first, then notifies listeners, then injects the configuration into all players
        /// again.
        /// </summary>
        private void PostModelUpdate()
        {
            SaveCache();
            ModelChangedSignal.Dispatch();
            InjectModels();
        }

        /// <summary>
        /// Collects both teams' players so their Facebook data can be loaded in one call.
        /// </summary>
        private void UpdateFacebookPlayersData()
        {
            List<Player> allPlayers = new List<Player>();

            foreach (var teamEntry in _cachedData.Teams)
            {
                foreach (TeamBattlePlayer player in teamEntry.Value.Players)
                {
                    allPlayers.Add(player);
                }
            }

            LoadFacebookOpponentsData(allPlayers);
        }

        private void InjectModels()
        {
            foreach (KeyValuePair<TeamBattleTeam.Color, TeamBattleTeam> teamEntry in _cachedData.Teams)
            {
                TeamBattleTeam team = teamEntry.Value;
                team.Inject(_injector);
            }
        }

    }
}
