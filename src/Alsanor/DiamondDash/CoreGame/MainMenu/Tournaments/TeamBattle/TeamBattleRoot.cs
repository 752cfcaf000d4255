/*
 * Drives the team battle tournament screen. ConfigureTournamentSpecific wires the model's change
 * signal and the button clicks. Each rebuild then hides every state panel and shows one of three
 * views, chosen from the model's state: locked, needs qualification, or active. In the active
 * view, the selected team tab decides which player table is rebuilt and which selection animation
 * plays. Team scores and the jackpot animate from values kept in static fields, so a change that
 * happened while the screen was closed still animates the next time it opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.JackpotInfo;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    public class TeamBattleRoot : TournamentSceneRoot
    {
        /// <summary>
        /// Exposed to the base class through TournamentModel, so the shared tournament logic works
        /// on this team battle model.
        /// </summary>
        [Inject] public TeamBattleModel TbModel;

        [Inject] private TeamBattleConfiguration _configuration;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private EffectManager _effectManager;
        
        
        /// <summary>
        /// Optional second nested scroll rect. When it is assigned, ConfigureTournamentSpecific
        /// gives it the same parent scroll rect as the base scroll rect.
        /// </summary>
        [SerializeField] public ScrollRectNested _scrollRect2;

        [SerializeField] private Button _jackpotBarButton = null;
        [SerializeField] private TextMeshProUGUI _jackpotGoldQuantityTxt = null;
        [SerializeField] private TextMeshProUGUI _jackpotCoinsQuantityTxt = null;
        [SerializeField] private TeamBattlePlayerCellController _prefabPlayerCell = null;

        /// <summary>
        /// The leading marker is moved under either the red or the blue anchor, whichever team has
        /// the higher score.
        /// </summary>
        [Header("Leading Team Obj setup")]
        [SerializeField] private GameObject _leadingObj;
        [SerializeField] private RectTransform _leadingObjPositionRed;
        [SerializeField] private RectTransform _leadingObjPositionBlue;

        [Header("Team View setup")] 
        [SerializeField] private TextMeshProUGUI _blueTeamScoreTxt = null;
        [SerializeField] private TextMeshProUGUI _redTeamScoreTxt = null;
        [SerializeField] private Button _redTeamButton = null;
        [SerializeField] private Button _blueTeamButton = null;
        [SerializeField] private GameObject _stateRed;
        [SerializeField] private GameObject _stateBlue;
        [SerializeField] private TableView _playerRedTableView = null;
        [SerializeField] private TableView _playerBlueTableView = null;
        [SerializeField] private TeamBattleTeamSelectionAnimationController _selectTeamController = null;

        [Header("States")] 
        [SerializeField] private GameObject _stateLockedBecauseLevel = null;
        [SerializeField] private TextMeshProUGUI _lockedUnlockAtLevelText;
        [SerializeField] private GameObject _stateLockedBecauseFacebook = null;
        [SerializeField] private Button _loginToFacebookButton = null;
        [SerializeField] private GameObject _stateActive = null;
        [SerializeField] private GameObject _stateNeedsQualification = null;

        [Header("Debug")] 
        [SerializeField] private Button _debugButton;

        
        /// <summary>
        /// These fields are static, so they outlive this screen instance. Null or no value means
        /// nothing has been shown yet, and the first display writes the current value without
        /// animating.
        /// </summary>
        private static TeamBattleJackpot _previousJackpot = null;
        private static int? _previousBlueTeamScore;
        private static int? _previousRedTeamScore;

        /// <summary>
        /// True only until the first table rebuild, which passes it to BuildTableConfiguration and
        /// then clears it.
        /// </summary>
        private bool _firstRebuild = true;
        /// <summary>
        /// Stays None until the first active build picks the main player's team.
        /// </summary>
        private ViewState _state = ViewState.None;

        public override TournamentModel TournamentModel { get { return TbModel; } }

        public ViewState State
        {
            get { return _state; }
            // Rebuilds only when the tab actually changes, so pressing the tab that is already
            // shown does nothing.
            set
            {
                if (_state != value)
                {
                    _state = value;
                    RebuildView();
                }
            }
        }

        /// <summary>
        /// An ended tournament, or a needed qualification while offline, shows the offline popup.
        /// Otherwise boost selection opens and is told whether this run is a qualification. For
        /// example, the Active state while offline still opens boost selection.
        /// </summary>
        public override void OnPlayPressed()
        {
            var needsQualification = TbModel.GetState() == TeamBattleModel.State.NeedsQualification;
            var tournamentEnded = TbModel.GetState() == TeamBattleModel.State.TournamentEnded;
            
            if (tournamentEnded || (needsQualification && NetworkHelper.IsOffline()))
            {
                _commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
                return;
            }
            
            _commandFactory.Get<ShowBoostSelectionAsyncCommand>().ExecuteAsync(TournamentMode.TeamBattle, needsQualification);
        }

        protected override void ConfigureTournamentSpecific()
        {
            // The null check makes the second scroll rect optional.
            if (_scrollRect2 != null)
            {
                _scrollRect2._parentScrollRect = _scrollRect._parentScrollRect;
            }
            
            TbModel.ModelChangedSignal.AddListener(OnModelChanged);

            _jackpotBarButton.onClick.AddListener(OnJackpotBarButtonPressed);
            _redTeamButton.onClick.AddListener(() => OnTeamButtonPressed(TeamBattleTeam.Color.Red));
            _blueTeamButton.onClick.AddListener(() => OnTeamButtonPressed(TeamBattleTeam.Color.Blue));
            _loginToFacebookButton.onClick.AddListener(OnFacebookLoginPressed);

            // The feature-opened funnel event fires only when team battle unlocks at the player's
            // current level.
            if (GameFeatures.IsUnlockedThisLevel(GameFeature.TeamBattle)) {
                FunnelTracking.TrackFeatureOpened ("teambattle");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops the model's signal from calling back into this destroyed root.
            TbModel.ModelChangedSignal.RemoveListener(OnModelChanged);
            _jackpotBarButton.onClick.RemoveListener(OnJackpotBarButtonPressed);
        }

        protected override bool ShouldDisplayCountdownTimer()
        {
            // The countdown shows only while the tournament is Active.
            return TbModel.GetState() == TeamBattleModel.State.Active;
        }

        protected override TimeSpan? GetRemainingTime()
        {
            return TbModel.GetRemainingTime();
        }

        protected override void RebuildView()
        {
            // Every panel and the login button are hidden first, so only the panel the chosen
            // branch enables stays visible.
            base.RebuildView();

            _stateLockedBecauseLevel.SetActive(false);
            _stateLockedBecauseFacebook.SetActive(false);
            _stateNeedsQualification.SetActive(false);
            
            _stateBlue.SetActive(false);
            _stateRed.SetActive(false);
            
            _stateActive.SetActive(false);

            _loginToFacebookButton.gameObject.SetActive(false);
            
            TeamBattleModel.State state = TbModel.GetState();
            Debug.Log("[TB] Rebuilding view with state: " + state);

            switch (state)
            {
                case TeamBattleModel.State.Locked:
                    BuildViewLocked();
                    break;

                case TeamBattleModel.State.NeedsQualification:
                    BuildViewNeedsQualification();
                    break;

                // Every state other than Locked and NeedsQualification, including TournamentEnded,
                // gets the active view.
                default:
                    BuildViewActive();
                    break;
            }
        }

        private void BuildViewLocked()
        {
            // A level lock takes precedence. The Facebook lock is shown only once the level
            // requirement is met.
            var isLockedBecauseOfLevel = !GameFeatures.IsUnlocked(GameFeature.TeamBattle);

            if (isLockedBecauseOfLevel)
            {
                _stateLockedBecauseLevel.SetActive(true);
                _lockedUnlockAtLevelText.text = L.Format("tb_locked_description_ddu", GameFeatures.GetUnlockLevel(GameFeature.TeamBattle));
                return;
            }
            _stateLockedBecauseFacebook.SetActive(true);
            // The login button appears only in portrait layout.
            _loginToFacebookButton.gameObject.SetActive(ScreenFormatDetectionHelper.IsPortrait());
        }

        private void BuildViewNeedsQualification()
        {
            _stateNeedsQualification.SetActive(true);
        }

        private void BuildViewActive()
        {
            _stateActive.SetActive(true);

            // On the first active build, the tab shows red only when the player's team is Red.
            // Otherwise it shows blue, including when the player has no team. Writing _state
            // directly, not through State, avoids a nested rebuild.
            if (_state == ViewState.None)
            {
                var playerTeamColor = TbModel.GetMainPlayerTeamColor();
                _state = playerTeamColor.HasValue && playerTeamColor.Value == TeamBattleTeam.Color.Red
                    ? ViewState.ActiveRed : ViewState.ActiveBlue;
            }

            TeamBattleTeam.Color teamColor = _state == ViewState.ActiveRed ? TeamBattleTeam.Color.Red : TeamBattleTeam.Color.Blue;
            
            _stateRed.SetActive(State == ViewState.ActiveRed);
            _stateBlue.SetActive(State == ViewState.ActiveBlue);
            
            // The button for the tab already shown is disabled.
            _redTeamButton.interactable = State != ViewState.ActiveRed;
            _blueTeamButton.interactable = State != ViewState.ActiveBlue;

            var redTeamScore = TbModel.GetTeam(TeamBattleTeam.Color.Red).GetScore();
            var blueTeamScore = TbModel.GetTeam(TeamBattleTeam.Color.Blue).GetScore();

            // Both helpers take blue's score first, then red's.
            UpdateViewScore(blueTeamScore, redTeamScore);
            UpdateViewTeamCells(blueTeamScore, redTeamScore);
            UpdateViewJackpot();
            // The animation is first sampled into its start pose for the shown team, then played.
            _selectTeamController.SetupTeamSelection(teamColor);
            _selectTeamController.PlayTeamSelection();
        }

        /// <summary>
        /// The text is written with the previous jackpot and then animated to the new one. On the
        /// first call the previous value equals the current one, so there is no animation.
        /// </summary>
        private void UpdateViewJackpot()
        {
            TeamBattleJackpot jackpot = TbModel.CalculateTotalJackpot();

            if (_previousJackpot == null)
            {
                _previousJackpot = jackpot;
            }

            _jackpotGoldQuantityTxt.text = L.FormatNumber(_previousJackpot.Gold);
            _jackpotCoinsQuantityTxt.text = L.FormatNumber(_previousJackpot.Coins);

            // Equals compares the newly calculated jackpot with the stored one, and only a
            // difference starts the animation.
            if (!jackpot.Equals(_previousJackpot))
            {
                StartCoroutine(AnimateJackpotChange(_previousJackpot, jackpot));
            }
            
            _previousJackpot = jackpot;
        }

        /// <summary>
        /// Starts the gold and coins one-second animations side by side and finishes at once,
        /// without waiting for them.
        /// </summary>
        private IEnumerator AnimateJackpotChange(TeamBattleJackpot previousJackpot, TeamBattleJackpot jackpot)
        {
            StartCoroutine(TextUtils.AnimateAmountChange(_jackpotGoldQuantityTxt, previousJackpot.Gold, jackpot.Gold, 1.0f));
            StartCoroutine(TextUtils.AnimateAmountChange(_jackpotCoinsQuantityTxt, previousJackpot.Coins, jackpot.Coins, 1.0f));

            yield break;
        }

        private void UpdateViewTeamCells(int blueScore, int redScore)
        {
            TeamBattleTeam.Color cellColor = _state == ViewState.ActiveRed ? TeamBattleTeam.Color.Red : TeamBattleTeam.Color.Blue;
            // Only the table for the shown tab is rebuilt.
            TableView rebuildTable = cellColor == TeamBattleTeam.Color.Blue ? _playerBlueTableView : _playerRedTableView;

            RebuildTournamentTableConfiguration config = BuildTableConfiguration(_prefabPlayerCell, _footerCell, _firstRebuild);

            // Later rebuilds receive false for the first-rebuild flag.
            _firstRebuild = false;

            StartCoroutine(_commandFactory.Get<RebuildTeamBattleTableAsyncCommand>().Execute(rebuildTable, config, cellColor));

            // On a tie the marker is hidden. For example, with blue 120 and red 80 the marker goes
            // under the blue anchor.
            if (blueScore == redScore)
            {
                _leadingObj.SetActive(false);
            }
            else
            {
                // Passing false to SetParent keeps the local values, so localPosition is then
                // zeroed to center the marker on its anchor.
                _leadingObj.transform.SetParent(blueScore > redScore ? _leadingObjPositionBlue : _leadingObjPositionRed, false);
                _leadingObj.SetActive(true);
                _leadingObj.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// For example, if the stored blue score is 100 and the new one is 150, the text is set to
        /// 100, animated to 150 over one second, and 150 is stored for next time.
        /// </summary>
        private void UpdateViewScore(int blueScore, int redScore)
        {
            if (!_previousBlueTeamScore.HasValue)
            {
                _previousBlueTeamScore = blueScore;
            }
            if (!_previousRedTeamScore.HasValue)
            {
                _previousRedTeamScore = redScore;
            }

            TextUtils.FormatScore(_blueTeamScoreTxt, _previousBlueTeamScore.Value);
            TextUtils.FormatScore(_redTeamScoreTxt, _previousRedTeamScore.Value);

            // Animate score change
            if (_previousBlueTeamScore != blueScore)
            {
                StartCoroutine(TextUtils.AnimateAmountChange(_blueTeamScoreTxt, _previousBlueTeamScore.Value, blueScore, 1.0f));
                _previousBlueTeamScore = blueScore;
            }
            if (_previousRedTeamScore != redScore)
            {
                StartCoroutine(TextUtils.AnimateAmountChange(_redTeamScoreTxt, _previousRedTeamScore.Value, redScore, 1.0f));
                _previousRedTeamScore = redScore;
            }
        }

        private void OnTeamButtonPressed(TeamBattleTeam.Color teamColor)
        {
            // Assigning through State triggers RebuildView when the tab changes.
            State = teamColor == TeamBattleTeam.Color.Red ? ViewState.ActiveRed : ViewState.ActiveBlue;
        }

        private void OnJackpotBarButtonPressed()
        {
            // The jackpot is recalculated at the moment of the press rather than read from the
            // displayed value.
            var teamBattleJackpot = TbModel.CalculateTotalJackpot();
            var showJackpotInfoCommand = _commandFactory.Get<ShowJackpotInfoAsyncCommand>();
            showJackpotInfoCommand.ExecuteAsync(teamBattleJackpot);
        }

        public void OnCheatButtonPressed()
        {
            
        }

        /// <summary>
        /// None is used only before the first active build.
        /// </summary>
        public enum ViewState
        {
            None = -1,
            ActiveRed = 0,
            ActiveBlue = 1,
        }
    }

}
