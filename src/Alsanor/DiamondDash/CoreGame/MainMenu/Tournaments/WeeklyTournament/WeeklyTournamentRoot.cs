/*
 * Scene root for the weekly tournament screen. Each RebuildView rebuilds the player table through
 * RebuildWeeklyTournamentTableAsyncCommand and shows or hides the send-lives cell. The root
 * listens to the weekly model's change signal from ConfigureTournamentSpecific until OnDestroy.
 * The play button starts a boosts-locked funnel game while boost selection is locked, and opens
 * the boost selection screen otherwise.
 */
using System.Collections;
using Tacticsoft;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection;
using Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Social.Facebook;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament {
    public class WeeklyTournamentRoot : TournamentSceneRoot {
        [SerializeField] private TableView _playersTableView;
        [SerializeField] private WeeklyPlayerCellController _prefabPlayerCell;
        [SerializeField] private GameObject _sendLivesCell;

        [Inject] private WeeklyTournamentModel _wtModel;
        [Inject] private TeamBattleModel _tbModel;
        [Inject] private Injector _injector;

        /// <summary>
        /// This flag is true only for the first RebuildView and goes into the table configuration.
        /// </summary>
        bool _firstRebuild = true;

        public override TournamentModel TournamentModel {
            get { return _wtModel; }
        }

        #region Play Button

        public override void OnPlayPressed() {
            DoPlayProcess();
        }

        #endregion Play Button

        protected override void ConfigureTournamentSpecific() {
            _wtModel.ModelChangedSignal.AddListener(OnModelChanged);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            _wtModel.ModelChangedSignal.RemoveListener(OnModelChanged);
        }

        protected override void RebuildView() {
            base.RebuildView();
            UpdateLivesSendCell();
            // Unity runs a started coroutine up to its first yield right away. So
            // BuildTableConfiguration reads _firstRebuild while it is still true, before the next
            // line clears it.
            StartCoroutine(BuildActiveView());
            _firstRebuild = false;
        }

        public override bool CanUserPlay() {
            return true;
        }

        private IEnumerator BuildActiveView() {
            RebuildTournamentTableConfiguration configuration = BuildTableConfiguration(_prefabPlayerCell, _footerCell, _firstRebuild);
            RebuildWeeklyTournamentTableAsyncCommand buildTableCommand = _commandFactory.Get<RebuildWeeklyTournamentTableAsyncCommand>();
            yield return buildTableCommand.Execute(_playersTableView, configuration);
        }

        protected override System.TimeSpan? GetRemainingTime() {
            return _wtModel.GetRemainingTime();
        }

        protected override bool ShouldDisplayCountdownTimer() {
            return _wtModel.MeetsMinimumRequirements();
        }

        private void DoPlayProcess() {
            if (!GameFeatures.IsUnlocked(GameFeature.BoostSelection)) {
                // The canvas is made non-interactive before the game loads, so the screen takes no
                // further taps.
                _canvasGroup.interactable = false;
                GameConfigurationModel gameConfigurationModel = GameScenario.CreateBoostsLockedFunnelGameConfiguration(GameFeatures);
                _commandFactory.Get<LoadIngameAsyncCommand>().ExecuteAsync(gameConfigurationModel);
                return;
            }
            ShowBoostSelectionAsyncCommand command = _commandFactory.Get<ShowBoostSelectionAsyncCommand>();
            command.ExecuteAsync(TournamentMode.Weekly, false);
        }

        /// <summary>
        /// The cell is shown only when the user is logged in to Facebook and at least one friend is
        /// among the ranked players with SendLifeCapRemainingSeconds of 0 or less. Building the
        /// ranked list also rewrites the ranks on the cached models.
        /// </summary>
        private void UpdateLivesSendCell() {
            if (_sendLivesCell != null) {
                bool shouldBeActive = false;
                if (FacebookManager.IsLoggedIn) {
                    var friendsWithEmptySendLifeCounter = FacebookHelper.GetFacebookFriendsFilteredByWTPlayers(
                        FacebookManager.MainUserFriends,
                        _wtModel.GetAllSortedPlayerModels(), 
                        (fbUser, wtPlayer) => 
                            wtPlayer.BackendPlayerData.SendLifeCapRemainingSeconds <= 0);
                    shouldBeActive = friendsWithEmptySendLifeCounter.Count > 0;
                }
                _sendLivesCell.gameObject.SetActive(shouldBeActive);
            }
        }

        public void OnSendLivesButtonTapped() {
            // Opens the friend selector in Send mode with no extra argument.
            ShowMultiFriendSelectorAsyncCommand command = _commandFactory.Get<ShowMultiFriendSelectorAsyncCommand>();
            command.ExecuteAsync(MultiFriendSelectorType.Send, null);
        }
    }
}
