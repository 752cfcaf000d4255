/*
 * Drives the global tournament screen, rebuilding it whenever the tournament model signals a
 * change. RebuildView first hides both state panels and then shows the view for the model's state:
 * a locked notice, a qualification prompt, or the player table for active and ended tournaments.
 * The table is rebuilt in a coroutine that stores the main player's row; CheckTutorials then runs
 * the one-time profile tutorial on that row. The league badge is posed by seeking a shared
 * animation clip to the current league. The static IsTutorialRunning flag makes rebuilds do
 * nothing while a tutorial is running, and OnDestroy resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.JustUnlocked;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.UserProfile;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GlobalTournamentRoot : TournamentSceneRoot
    {
        [SerializeField]
        private GlobalTournamentLeagueDataMappings _globalTournamentLeagueDataMappings;
        /// <summary>
        /// Public so player cells can fetch sprites for non-default profile images.
        /// </summary>
        public GlobalTournamentAvatarMapping AvatarMapping;

        [Header("Leagues")]
        [SerializeField]
        private Image _leagueIdentifierImage;
        [SerializeField]
        private TextMeshProUGUI _leagueNameText;
        [SerializeField]
        private Animation _leagueAnimation;
        [SerializeField]
        private Button _leaguesInfoButton;

        [Header("Misc")]
        [SerializeField]
        private TextMeshProUGUI _stateLockedText;
        [SerializeField]
        private GameObject _stateLockedBecauseLevel;
        [SerializeField]
        private GameObject _stateNeedsQualification;
        [SerializeField]
        private GameObject _tutorialTapPlayerProfile;
        [SerializeField]
        private GtPlayerCellController _prefabPlayerCell;
        [SerializeField]
        private TableView _playerTableView;
        [SerializeField]
        private GameObject _playerTableContainer;

        [Inject]
        private GlobalTournamentModel _gtModel;
        [Inject]
        private TeamBattleModel _tbModel;

        /// <summary>
        /// Null until an active-state table build finishes. The profile tutorial does nothing while
        /// it is null.
        /// </summary>
        private int? _mainPlayerRow;
        /// <summary>
        /// Passed to the table configuration on the first completed rebuild only. It stays true if
        /// a rebuild returns early because a tutorial is running.
        /// </summary>
        private bool _firstRebuild = true;

        public override TournamentModel TournamentModel
        {
            get { return _gtModel; }
        }

        protected override void ConfigureTournamentSpecific()
        {
            // Paired with the RemoveListener in OnDestroy, so the model stops calling into a
            // destroyed root.
            _gtModel.ModelChangedSignal.AddListener(OnModelChanged);
		    // The screen-opened event is tracked only when the global tournament is the feature
		    // currently flagged for an unlock notice.
		    var currentFeature = GameFeatures.GetCurrentNotificableUnlockedFeature();
		    if (currentFeature.HasValue && currentFeature.Value == GameFeature.GlobalTournament)
		    {
		        FunnelTracking.TrackFeatureOpened("globaltournament");
		    }
        }

        public void ShowPlayerInfo(GlobalTournamentPlayerModel gtPlayerModel)
        {
            _commandFactory.Get<ShowGtUserProfileAsyncCommand>()
                .ExecuteAsync(gtPlayerModel);
        }

        public void ShowTournamentRewardsInfo()
        {
            Debug.Log("[GT] ShowTournamentRewards");

            // Requires the model to have a league; calling .Value on an empty nullable throws
            // InvalidOperationException.
            GlobalTournamentLeague league = _gtModel.League.Value;
            List<List<GlobalTournamentSetupCall.BackendResponse.Reward>> rewards = _gtModel.GlobalTournamentRewards.GetRewardsForLeague(league);
            _commandFactory.Get<ShowGTRewardsInfoAsyncCommand>()
                .ExecuteAsync(league, rewards);
        }

	    public override void OnPlayPressed()
        {
            // Qualification runs need a connection. When offline, an error popup is shown and
            // boost selection is skipped. Plays that are not qualification runs go straight to
            // boost selection.
            var qualificationPlay = (_gtModel.GetState() == GlobalTournamentModel.GtState.NeedsQualification);
		
            if (qualificationPlay && NetworkHelper.IsOffline())
            {
                _commandFactory.Get<ShowPopupAsyncCommand>()
                    .ExecuteAsync(L.Format("Label_NoInternetConnection"), PopupType.ErrorConnection);
                return;
            }

            _commandFactory.Get<ShowBoostSelectionAsyncCommand>()
                .ExecuteAsync(TournamentMode.GlobalTournament, qualificationPlay);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _gtModel.ModelChangedSignal.RemoveListener(OnModelChanged);
            // The flag is static, so it is cleared here; otherwise a later instance would skip
            // every rebuild.
            ShowTutorialAsyncCommand.IsTutorialRunning = false;
        }

        protected override void RebuildView()
        {
            base.RebuildView();
            // Don't do stuff while a tutorial is active. 
            if (ShowTutorialAsyncCommand.IsTutorialRunning)
            {
                return;
            }

            Debug.Log("[GT] Rebuilding view");
            // Both panels are hidden up front so that only the one for the current state is turned
            // back on. The active states leave both hidden.
            _stateLockedBecauseLevel.SetActive(false);
            _stateNeedsQualification.SetActive(false);

            switch (_gtModel.GetState())
            {
                case GlobalTournamentModel.GtState.Locked:
                    BuildViewLocked();
                    // locked = true poses the badge at clip time 0 and disables the leagues info
                    // button.
                    UpdateLeagueProgression(_gtModel.League, true);
                    break;

                case GlobalTournamentModel.GtState.NeedsQualification:
                    BuildViewNeedsQualification();
                    UpdateLeagueProgression(_gtModel.League, true);
                    break;

                case GlobalTournamentModel.GtState.Active:
		        case GlobalTournamentModel.GtState.TournamentEndedShowResults:
			        _playerTableContainer.SetActive(true);
                    // The table builds asynchronously, so the league progression below is updated
                    // before the table finishes.
                    StartCoroutine(BuildViewActive());
                    UpdateLeagueProgression(_gtModel.League);
		            break;

                default:
                    // Any GtState other than the four handled above throws.
                    throw new System.ArgumentOutOfRangeException();
            }

            _firstRebuild = false;
        }

        protected override bool AreVideoAdsAvailable()
        {
            // Depends on the GtState declaration order: ads are allowed only for Active and any
            // state declared after it.
            return base.AreVideoAdsAvailable() && _gtModel.GetState() >= GlobalTournamentModel.GtState.Active;
        }

        protected override bool ShouldDisplayCountdownTimer()
        {
            TimeSpan? remainingTime = _gtModel.GetRemainingTime();
            // A remaining time of exactly zero still shows the timer; an unknown or negative time
            // hides it.
            return remainingTime.HasValue && remainingTime.Value.TotalSeconds >= 0;
        }

        protected override TimeSpan? GetRemainingTime()
        {
            return _gtModel.GetRemainingTime();
        }
        
        private void BuildViewLocked()
        {
            Debug.Log("[GT] BuildViewLocked");
            _playerTableContainer.SetActive(false);
            _stateLockedBecauseLevel.SetActive(true);
            _stateLockedText.text = L.Format("gt_locked_description_ddu", GameFeatures.GetUnlockLevel(GameFeature.GlobalTournament));
        }

        private void BuildViewNeedsQualification()
        {
            Debug.Log("[GT] BuildViewNeedsQualification");
            _playerTableContainer.SetActive(false);
            _stateNeedsQualification.SetActive(true);
        }

        private IEnumerator BuildViewActive()
        {
            Debug.Log("[GT] BuildViewActive");

            // _footerCell comes from the base scene root.
            RebuildTournamentTableConfiguration configuration = BuildTableConfiguration(_prefabPlayerCell, _footerCell, _firstRebuild);
            RebuildGlobalTournamentTableAsyncCommand buildTableCommand = _commandFactory.Get<RebuildGlobalTournamentTableAsyncCommand>();
            // MainPlayerRow is read only after the command's coroutine completes, so it reflects
            // the new table.
            yield return buildTableCommand.Execute(_playerTableView, configuration);
            _mainPlayerRow = buildTableCommand.MainPlayerRow;

            CheckTutorials();
        }
        
        private void UpdateLeagueProgression(GlobalTournamentLeague? league, bool locked = false, bool animated = false)
        {
            // The clip has one event per league, indexed by the league's enum value, and each
            // event's time is that league's pose. Playing, setting the time, sampling and then
            // stopping freezes the badge on that frame. For example, a league with value 2 poses
            // at events[2].time. Locked views use time 0.
            var animationState = _leagueAnimation[_leagueAnimation.clip.name];

            float currentTime = 0;
            _leaguesInfoButton.interactable = !locked;

            if (!locked)
            {
                AnimationEvent[] events = _leagueAnimation.clip.events;
                // Requires a league whenever the view is not locked, and an event in the clip for
                // every league value.
                currentTime = events[(int)league.Value].time;
            }

            UpdateLeagueName(league);
            _leagueAnimation.Play();
            animationState.time = currentTime;
            _leagueAnimation.Sample();
            _leagueAnimation.Stop();

            // An animated update restarts playback from the pose that was just sampled.
            if (animated)
            {
                _leagueAnimation.Play();
            }
        }

        /// <summary>
        /// Casts the index to a league. When it matches the model's league, the animation stops
        /// there and the name label is refreshed; any other index does nothing.
        /// </summary>
        public void PlayLeagueProgression(int leagueIndex)
        {
            GlobalTournamentLeague? league = (GlobalTournamentLeague)leagueIndex;
            if (league == _gtModel.League)
            {
                _leagueAnimation.Stop();
                UpdateLeagueName(league);
            }
        }

        private void UpdateLeagueName(GlobalTournamentLeague? league) 
        {
            // A null league hides the name label instead of showing an empty one.
            bool shouldShowLeague = league != null;
            _leagueNameText.gameObject.SetActive(shouldShowLeague);
            if (shouldShowLeague)
            {
                GlobalTournamentLeagueDataMappings.LeagueDataMapping dataMapping = _globalTournamentLeagueDataMappings.GetLeagueDataMapping(league.Value);
                _leagueNameText.text = dataMapping.GetLeagueName();
            }
        }

        private void CheckTutorials()
        {
            // Runs only once per player, and only when the global tournament unlocked at the
            // current level.
            if (!_gtModel.IsTutorialTapPlayerProfileShown && GameFeatures.IsUnlockedThisLevel(GameFeature.GlobalTournament))
            {
                StartCoroutine(ShowTutorialTapPlayerProfile());
            }
        }

        private IEnumerator ShowTutorialTapPlayerProfile()
        {
            // Without a main player row, no tutorial runs and it is not marked as shown, so a
            // later rebuild can try again.
            if (_mainPlayerRow.HasValue)
            {
                GtPlayerCellController cellToCopy = _playerTableView.GetCellAtRow(_mainPlayerRow.Value) as GtPlayerCellController;
                yield return _commandFactory.Get<ShowTutorialAsyncCommand>()
                    .Run(cellToCopy.gameObject, _tutorialTapPlayerProfile);

                // Marked as shown only after the tutorial coroutine finishes; the main player's
                // profile is then opened as the tutorial's follow-up.
                _gtModel.OnTutorialTapPlayerProfileShown();
                ShowPlayerInfo(_gtModel.MainPlayerGtModel);
                FunnelTracking.TrackFeatureOpened("globaltournament_profile");
            }
        }

        public void OnCheatButtonPressed()
        {
        }
    }
}
