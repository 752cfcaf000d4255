/*
 * Builds the home screen's feature buttons for the current regular event, the weekly tournament,
 * the global tournament, team battle and the spinning wheel. Configure must be called to configure
 * the experience view, wire the button clicks, set the fixed titles, inject the spin notification
 * view and subscribe to backend synchronisation. Each sync, like the first Configure, reruns
 * UpdateReportLabels, which recomputes every button's visibility, interactability, rank and report
 * text from the injected models. Button presses route through the command factory to async show
 * commands. The spinning wheel is guarded by an offline check and locks the screen's input while
 * it runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.DiamondDash.MainMenu.Home
{
    public class HomeRoot : ModalSceneRoot
    {
        [Header("Home Root")]
        [SerializeField] private Sprite _arrowUp;
        [SerializeField] private Sprite _arrowDown;
        [SerializeField] private ExperienceView _experienceView;

        [Header("Buttons")]
        [SerializeField] private Button _buttonEvent;
        [SerializeField] private Button _buttonWeekly;
        [SerializeField] private Button _buttonGT;
        [SerializeField] private Button _buttonTeamBattle;
        
        [Header("Events")]
        [SerializeField] private TextMeshProUGUI _labelEventTitle;
        [SerializeField] private CountdownTimerNew _eventTimer;
        /// <summary>
        /// Inspector list mapping each event type to its title key, looked up by
        /// GetEventTypeDataMapping.
        /// </summary>
        [SerializeField] private List<EventTypeDataMapping> _eventTypeDataMappings = new List<EventTypeDataMapping>();
        
        [Header("Weekly Tournament")]
        [SerializeField] private TextMeshProUGUI _labelWeeklyTitle;
        [SerializeField] private TextMeshProUGUI _labelWeeklyRank;
        [SerializeField] private TextMeshProUGUI _labelWeeklyReport;
        [SerializeField] private Image _imageWeeklyArrow;
        [SerializeField] private Image _imageWeeklyLogo;
                
        [Header("Global Tournament")]
        [SerializeField] private TextMeshProUGUI _labelGTTitle;
        [SerializeField] private TextMeshProUGUI _labelGTRank;
        [SerializeField] private TextMeshProUGUI _labelGTReport;
        [SerializeField] private Image _imageGTArrow;
        [SerializeField] private Image _imageGTLogo;

        [Header("Team Battle")]
        [SerializeField] private TextMeshProUGUI _labelTeamBattleTitle;
        [SerializeField] private TextMeshProUGUI _labelTeamBattleRank;
        [SerializeField] private TextMeshProUGUI _labelTeamBattleReport;
        [SerializeField] private Image _imageTeamBattleArrow;
        [SerializeField] private Image _imageTeamBattleLogo;

        [Header("Spinning Wheel")]
        [SerializeField] private Button _buttonWheel;
        /// <summary>
        /// A public view that is injected in Configure through this root's injector.
        /// </summary>
        public SpinsNotificationView SpinAmountWheels;        
        
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private WeeklyTournamentModel _weeklyModel;
        [Inject] private GlobalTournamentModel _gtModel;
        [Inject] private TeamBattleModel _tbModel;
        [Inject] private IRegularEventsModel _eventsModel;

        [Inject] private CommandFactory _commandFactory;
        [Inject] private Injector _injector;
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private GameFeatures _gameFeatures;
        [Inject] private GameSynchronizationTracker _beSync;

        public void Configure()
        {
            // The experience view receives this root's injector and injects itself, so this root
            // must already be injected.
            _experienceView.Configure(_injector);
            
            _buttonEvent.onClick.AddListener(OnEventPressed);
            _buttonWeekly.onClick.AddListener(OnWeeklyPressed);
            _buttonGT.onClick.AddListener(OnGtPressed);
            _buttonTeamBattle.onClick.AddListener(OnTeamBattlePressed);
            _buttonWheel.onClick.AddListener(OnSpinningWheelPressed);

            // Titles are localised once here; later refreshes change only the report, rank and
            // arrow parts.
            _labelGTTitle.text = L.Format("gt_globaltournament");
            _labelWeeklyTitle.text = L.Format("headerNewFeatureTournament");
            _labelTeamBattleTitle.text = L.Format("tb_name");
            _injector.Inject(SpinAmountWheels);
            
            UpdateReportLabels();

            // Subscribed last, after the first paint; OnDestroy removes this listener before the
            // base teardown.
            _beSync.SynchronizedWithBackendSignal.AddListener(OnBeSync);
        }

        /// <summary>
        /// The sync time is ignored; any backend sync simply repaints every button.
        /// </summary>
        private void OnBeSync(DateTime time)
        {
            UpdateReportLabels();
        }

        /// <summary>
        /// Unsubscribes from the sync signal so a destroyed root is not repainted, then lets the
        /// base class finish teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            _beSync.SynchronizedWithBackendSignal.RemoveListener(OnBeSync);
            base.OnDestroy();
        }

        private void UpdateReportLabels()
        {
            UpdateEventButtonContent();
            UpdateWeeklyButtonContent();
            UpdateGTButtonContent();
            UpdateTeamBattleButtonContent();
            UpdateWheelButton();
        }

        private void UpdateWheelButton()
        {
            // Hides the wheel button on every refresh, whatever the wheel features say; the unlock
            // check lives in the press handler instead.
            _buttonWheel.gameObject.SetActive(false);
        }

        private void UpdateEventButtonContent()
        {
            var activeEvents = _eventsModel.GetActiveEvents();
            
            // Only the first active event is shown. With none, the button is hidden and its timer
            // is stopped.
            _buttonEvent.gameObject.SetActive(activeEvents.Count > 0);
            if (activeEvents.Count > 0)
            {
                var currentEvent = activeEvents[0];
                
                // Throws if the event type has no inspector mapping, so each type GetActiveEvents
                // can return needs an entry in _eventTypeDataMappings.
                var eventMapping = GetEventTypeDataMapping(currentEvent.EventType);
                _labelEventTitle.text = L.Format(eventMapping.TitleLocaKey);
                // The countdown restarts from the event's remaining time on every refresh.
                _eventTimer.StartCounting(currentEvent.TimeLeft);
            }
            else
            {
                _eventTimer.StopCounting();
            }
        }

        private EventTypeDataMapping GetEventTypeDataMapping(RegularEventType eventType)
        {
            EventTypeDataMapping result = null;

            // Linear search returning the first match; duplicates later in the list are never
            // used.
            foreach (var mapping in _eventTypeDataMappings)
            {
                if (mapping.EventType == eventType)
                {
                    result = mapping;
                    break;
                }
            }

            if (result == null)
            {
                throw new UnityException($"Did not find data mapping for {eventType}!");
            }
            
            return result;
        }

        private void UpdateWeeklyButtonContent()
        {
            // The rank arrow and rank label are visible only when the Facebook manager reports a
            // login; otherwise the report shows the play prompt, centred.
            bool loggedIn = _facebookManager.IsLoggedIn;
            _imageWeeklyArrow.gameObject.SetActive(loggedIn);
            _labelWeeklyRank.gameObject.SetActive(loggedIn);
            if (loggedIn)
            {
                // The rank label gets a leading #, so rank 7 becomes #7.
                int rank = _weeklyModel.GetMainPlayerRank();
                _labelWeeklyRank.text = string.Format("#{0}", rank);
                _labelWeeklyReport.alignment = TextAlignmentOptions.TopLeft;
                // Ranks 1–3 count as top. Rank 0, negative ranks and anything above 3 fall to the
                // below text, so rank 4, for example, shows a down arrow.
                if (rank <= 3 && rank > 0)
                {
                    _imageWeeklyArrow.sprite = _arrowUp;
                    _labelWeeklyReport.text = L.Format("dashboard_wt_top3");
                }
                else
                {
                    _imageWeeklyArrow.sprite = _arrowDown;
                    _labelWeeklyReport.text = L.Format("dashboard_wt_below");
                }
            }
            else
            {
                _labelWeeklyReport.alignment = TextAlignmentOptions.Top;
                _labelWeeklyReport.text = L.Format(LocaKeys.button_play);
            }
        }

        private void UpdateGTButtonContent()
        {
            bool unlocked = _gameFeatures.IsUnlocked(GameFeature.GlobalTournament);
            bool meetsMinRequirements = _gtModel.MeetsMinimumRequirements();
            // Interactability follows the unlock alone, while the arrow and rank need minimum
            // requirements plus qualification. A locked button can therefore still show them when
            // those conditions hold.
            _buttonGT.interactable = unlocked;
            _imageGTArrow.gameObject.SetActive(meetsMinRequirements && _gtModel.IsQualified);
            _labelGTRank.gameObject.SetActive(meetsMinRequirements && _gtModel.IsQualified);
            if (unlocked)
            {
                // The rank text is filled whenever the feature is unlocked, even while the rank
                // label itself may be hidden.
                int rank = _gtModel.GetMainPlayerRank();
                _labelGTRank.text = string.Format("#{0}", rank);
                _labelGTReport.alignment = TextAlignmentOptions.TopLeft;
                // There are three bands: 1–5 is top with an up arrow, 6–20 is middle, and
                // everything else is bottom with a down arrow. The bottom band includes 0 and
                // ranks above 20, so rank 21 gets the bottom text.
                if (rank <= 5 && rank > 0)
                {
                    _imageGTArrow.sprite = _arrowUp;
                    _labelGTReport.text = L.Format("dashboard_gt_top5");
                }
                else if (rank > 5 && rank <= 20)
                {
                    _imageGTArrow.sprite = _arrowDown;
                    _labelGTReport.text = L.Format("dashboard_gt_middle");
                }
                else
                {
                    _imageGTArrow.sprite = _arrowDown;
                    _labelGTReport.text = L.Format("dashboard_gt_bottom5");
                }
            }
            else
            {
                _labelGTReport.alignment = TextAlignmentOptions.Top;
                // The locked state shows the unlock message with a fixed format argument of 15.
                _labelGTReport.text = L.Format("unlock_at_level_boost", 15);
            }
        }

        private void UpdateTeamBattleButtonContent()
        {
            bool unlocked = _gameFeatures.IsUnlocked(GameFeature.TeamBattle);
            bool meetsMinRequirements = _tbModel.MeetsMinimumRequirements();
            // Relies on TeamBattleModel.State ordering: every state at or after Active counts as
            // ongoing.
            bool isOngoing = _tbModel.GetState() >= TeamBattleModel.State.Active;
            _buttonTeamBattle.interactable = unlocked;
            _imageTeamBattleArrow.gameObject.SetActive(meetsMinRequirements && isOngoing);
            // The team battle never shows a rank number; only the arrow can appear.
            _labelTeamBattleRank.gameObject.SetActive(false);
            if (meetsMinRequirements)
            {
                var mainPlayerTeam = _tbModel.GetMainPlayerTeamColor();
                // This branch needs both an ongoing battle and a team assignment; otherwise a
                // player who meets the requirements sees the qualify prompt.
                if (isOngoing && mainPlayerTeam != null)
                {
                    int redTeamScore = _tbModel.GetTeam(TeamBattleTeam.Color.Red).GetScore();
                    int blueTeamScore = _tbModel.GetTeam(TeamBattleTeam.Color.Blue).GetScore();
                    // Ties count as leading for either side: red 100 against blue 100 gives an up
                    // arrow to players on both teams.
                    bool isLeading = (mainPlayerTeam == TeamBattleTeam.Color.Red) ? redTeamScore >= blueTeamScore : blueTeamScore >= redTeamScore;
                    _labelTeamBattleReport.alignment = TextAlignmentOptions.TopLeft;
                    if (isLeading)
                    {
                        _imageTeamBattleArrow.sprite = _arrowUp;
                        _labelTeamBattleReport.text = L.Format("dashboard_tb_leading");
                    }
                    else
                    {
                        _imageTeamBattleArrow.sprite = _arrowDown;
                        _labelTeamBattleReport.text = L.Format("dashboard_tb_losing");
                    }
                }
                else
                {
                    _labelTeamBattleReport.alignment = TextAlignmentOptions.Top;
                    _labelTeamBattleReport.text = L.Format("tb_qualify_title");
                }
            }
            else if(unlocked)
            {
                _labelTeamBattleReport.alignment = TextAlignmentOptions.Top;
                _labelTeamBattleReport.text = L.Format("notloggedintofb_tb");
            }
            else
            {
                _labelTeamBattleReport.alignment = TextAlignmentOptions.Top;
                _labelTeamBattleReport.text = L.Format("unlock_at_level_boost", 10);
            }
        }

        private void OnEventPressed()
        {
            var activeEvents = _eventsModel.GetActiveEvents();
            
            // Uses the same selection as the event button: the first active event, and nothing
            // when the list is empty.
            if (activeEvents.Count > 0)
            {
                var currentEvent = activeEvents[0];

                _commandFactory.Get<ShowEventInfoAsyncCommand>().ExecuteAsync(currentEvent);
            }
        }

        private void OnWeeklyPressed()
        {
            ShowTournament(TournamentMode.Weekly);
        }

        private void OnGtPressed()
        {
            ShowTournament(TournamentMode.GlobalTournament);
        }

        private void OnTeamBattlePressed()
        {
            ShowTournament(TournamentMode.TeamBattle);
        }

        private void OnSpinningWheelPressed()
        {
            bool hasWooden = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
            bool hasDiamond = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);
            
            // Either wheel feature enables the press; with neither, nothing happens.
            if (hasWooden || hasDiamond)
            {
                _coroutineRunner.StartCoroutine(SpinningWheelProcess());
            }
        }

        private IEnumerator SpinningWheelProcess()
        {
            // Input is blocked for the whole flow and must be restored on each exit path, or the
            // screen stays non-interactive.
            _canvasGroup.interactable = false;
            
            if (NetworkHelper.IsOffline())
            {
                // The offline popup is started without waiting, so input is re-enabled straight
                // away rather than when the popup closes.
                _commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();

                _canvasGroup.interactable = true;
                
                yield break;
            }

            // Waits for the wheel flow to finish before re-enabling input.
            yield return _commandFactory.Get<ShowSpinningWheelAsyncCommand>().ExecuteAsync();
            
            _canvasGroup.interactable = true;
        }

        /// <summary>
        /// Public entry point used by the three tournament buttons. The nullable mode is passed
        /// straight to the command, and the command is not awaited.
        /// </summary>
        public void ShowTournament(TournamentMode? tournamentMode)
        {
            _commandFactory.Get<ShowTournamentAsyncCommand>()
                .ExecuteAsync(tournamentMode);
        }
    }
}
