/*
 * Debug menu shown as a modal scene. Two toggles mirror global Cheating flags, and buttons grant
 * resources, feed a fake life-request inbox, reset terms acceptance, or open end-of-tournament
 * screens filled with fixed sample data. Resource grants go through GrandResoucesCommand, which
 * calls the backend before changing the player. Each end-of-tournament button follows the same
 * sequence: build sample data, load the result scene additively with LoadModalSceneCommand, wait
 * for the load, call Configure on the loaded root, then wait on ShowModal. The Win and Promoted
 * variants first add resources equal to the shown reward to the local player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Foundation.Commands;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.Start.Cheating;
using Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo;
using System;
using Alsanor.Legal;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;

namespace Alsanor.DiamondDash.Cheats
{
    public class CheatMenuRoot : ModalSceneRoot
    {
        #region Bindings

        [Inject]
        private IRegularEventsModel _regularEventsModel;

        [Inject]
        private IBackend _backend;

        /// <summary>
        /// Resolves every command this menu runs, from resource grants to the modal scene loaders.
        /// </summary>
        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private LocalNotifications _localNotifications;

        [Inject]
        private ILifeRequestsService _lifeRequestService;

        [Inject]
        private IMainPlayer _mainPlayer;

        /// <summary>
        /// Runs the remote terms reset; the other coroutines here use this root's own
        /// StartCoroutine instead.
        /// </summary>
        [Inject]
        private CoroutineRunner _coroutineRunner;

        #endregion

        /// <summary>
        /// Both toggles are set from the Cheating flags in OnPostConstruct, so the menu opens
        /// showing whatever was stored before.
        /// </summary>
        public Toggle FastFlow;
        public Toggle DontConsumeLives;


        #region Unity

        /// <summary>
        /// Calls the base first, then copies each stored flag into its toggle each time the menu is
        /// built.
        /// </summary>
        public override void OnPostConstruct()
        {
            base.OnPostConstruct();
            FastFlow.isOn = CheatFastFlow;
            DontConsumeLives.isOn = CheatDontConsumeLives;
        }

        #endregion

        #region Cheats

        public void OnEventsCheatButtonPressed ()
        {
            
        }

        public void OnSalesCheatButtonPressed ()
        {
           
        }

        public void OnInterstitialButtonPressed ()
        {
           
        }

        public void OnSimulateOfflineModePressed ()
        {
           
        }

        public void OnPrintQueuePressed ()
        {

        }

        #endregion

        public void ButtonImpersonate ()
        {
           
        }

        #region public methods

        /// <summary>
        /// Reads and writes the static Cheating store directly with no cached copy, so the toggle
        /// and any other reader of the FastFlow flag see the same value; CheatDontConsumeLives
        /// below works the same way for its flag.
        /// </summary>
        public bool CheatFastFlow
        {
            get
            {
                return Cheating.IsEnabled(Cheating.Cheat.FastFlow);
            }
            set
            {
                Cheating.Set(Cheating.Cheat.FastFlow, value);
            }
        }

        public bool CheatDontConsumeLives
        {
            get
            {
                return Cheating.IsEnabled(Cheating.Cheat.DontConsumeLives);
            }
            set
            {
                Cheating.Set(Cheating.Cheat.DontConsumeLives, value);
            }
        }

        public void OnNotificationPressed ()
        {
           
        }

        /// <summary>
        /// Picks one event to show info for: the first active event if any exist, otherwise a
        /// random one from the full list. With no events at all it only logs warnings and shows
        /// nothing. The show command is started but not awaited.
        /// </summary>
        public void OnEventInfoDebugPressed ()
        {
            List<RegularEventModel> activeEvents = _regularEventsModel.GetActiveEvents();
            RegularEventModel randomEvent = null;
            if (activeEvents.Count > 0)
            {
                randomEvent = activeEvents[0];
            }
            else
            {
                UnityEngine.Debug.LogWarning("Did not find any active events!");
                List<RegularEventModel> allEvents = _regularEventsModel.GetAllEvents();
                if (allEvents.Count > 0)
                {
                    // Next's upper bound is exclusive, so with 3 events i is 0, 1 or 2; a new
                    // Random is made on each press.
                    System.Random random = new System.Random();
                    int i = random.Next(0, allEvents.Count);
                    randomEvent = allEvents[i];
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Did not find any events at all!");
                }
            }

            if (randomEvent != null)
            {
                var cmd = _commandFactory.Get<ShowEventInfoAsyncCommand>();
                cmd.ExecuteAsync(randomEvent);
            }
        }

        /// <summary>
        /// Fixed amount of 4000 coins; the command does the backend call, the local update and the
        /// popup.
        /// </summary>
        public void OnGiveCoinsPressed ()
        {
            var cmd = _commandFactory.Get<GrandResoucesCommand>();
            cmd.ExecuteAsync(RewardType.Coins, 4000);
        }

        /// <summary>
        /// Fixed amount of 40 gold, through the same command as coins.
        /// </summary>
        public void OnGiveGoldPressed ()
        {
            var cmd = _commandFactory.Get<GrandResoucesCommand>();
            cmd.ExecuteAsync(RewardType.Gold, 40);
        }

        /// <summary>
        /// Builds a local inbox with two fake requests, one AskFor and one Send, each for one life,
        /// with ids "1" and "2". It hands this inbox to FinishRefreshInbox as if a refresh had
        /// returned it; no backend call is made here.
        /// </summary>
        public void OnFillInboxPressed ()
        {
            LifeRequestsInboxData inbox = new LifeRequestsInboxData();
            FacebookAppRequestData requestData = new FacebookAppRequestData(FacebookAppRequestData.ActionType.AskFor, FacebookAppRequestData.Gift.Life, 1, 1, string.Empty);
            inbox.AddLifeRequest(new LifeRequest(requestData, "1", "fake can't accept"));
            requestData = new FacebookAppRequestData(FacebookAppRequestData.ActionType.Send, FacebookAppRequestData.Gift.Life, 1, 1, string.Empty);
            inbox.AddLifeRequest(new LifeRequest(requestData, "2", "fake cant accept"));

            _lifeRequestService.FinishRefreshInbox(inbox);
        }

        /// <summary>
        /// Waits for the additive load of the impersonation scene to finish before calling
        /// ShowModal on it.
        /// </summary>
        private IEnumerator Impersonate ()
        {
            var impersonateCmd = _commandFactory.Get<LoadModalSceneCommand<ImpersonateCheatingRoot>>();
            yield return impersonateCmd.ExecuteAsync(LoadSceneMode.Additive);
            yield return impersonateCmd.ShowModal();
        }

        public void OnFetchLocaPressed()
        {
            LocalizationService.Instance.CI_FetchRecent();
        }

        /// <summary>
        /// The local terms reset always runs. The remote reset runs only when a terms key is stored
        /// in PlayerPrefs, and it runs on _coroutineRunner rather than on this root.
        /// </summary>
        public void OnResetGDPR()
        {
            Terms.DebugReset();

            if (PlayerPrefs.HasKey("cheat_terms_secret"))
            {
                _coroutineRunner.StartCoroutine(ResetTermsRemote());
            }
        }

        /// <summary>
        /// Sends the stored value with 0 in a TermsCall; on timeout the request is discarded, and
        /// the result is not checked.
        /// </summary>
        private IEnumerator ResetTermsRemote ()
        {
            var call = new TermsCall(PlayerPrefs.GetString("cheat_terms_secret"), 0);
            yield return _backend.Request(call, TimeoutBehaviourType.DiscardFromQueue);
        }

        /// <summary>
        /// Runs on this root's own StartCoroutine, so the sequence stops if this root's GameObject
        /// is destroyed or deactivated.
        /// </summary>
        public void ShowWtEndOfTournament()
        {
            StartCoroutine(ShowWtEndOfTournamentEnumerator());
        }

        /// <summary>
        /// Three sample players with ids "1" to "3", and results for the same ids with week
        /// highscores of 30000, 20000 and 10000 in that order.
        /// </summary>
        private IEnumerator ShowWtEndOfTournamentEnumerator()
        {
            var playerModels = new List<WeeklyTournamentPlayerModel>
            {
                new WeeklyTournamentPlayerModel(new FacebookUserData("1", "Jonas Tester", "Jonas", "Tester"), null),
                new WeeklyTournamentPlayerModel(new FacebookUserData("2", "Lena Sample", "Lena", "Sample"), null),
                new WeeklyTournamentPlayerModel(new FacebookUserData("3", "Max Musterman", "Max", "Musterman"), null)
            };

            var tournamentResults = new List<WeeklyTournamentScoresCall.WtResponseData.Result>
            {
                new WeeklyTournamentScoresCall.WtResponseData.Result
                {
                    FacebookUserId = "1",
                    WeekHighscore = 30000
                },
                new WeeklyTournamentScoresCall.WtResponseData.Result
                {
                    FacebookUserId = "2",
                    WeekHighscore = 20000
                },
                new WeeklyTournamentScoresCall.WtResponseData.Result
                {
                    FacebookUserId = "3",
                    WeekHighscore = 10000
                }
            };

            // LoadedSceneRoot is read only after the additive load has been waited on, and
            // Configure runs before ShowModal, so the screen is filled when it appears.
            var command = _commandFactory.Get<LoadModalSceneCommand<WTEndOfTournamentRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);
            var eotRoot = command.LoadedSceneRoot;

            eotRoot.Configure(playerModels, tournamentResults);
            yield return command.ShowModal();
        }

        /// <summary>
        /// Adds 20 gold and 10000 coins to the local player first, the same numbers as the user
        /// jackpot shown, then opens the win screen; the lose variant adds nothing. These
        /// transactions make no backend call here.
        /// </summary>
        public void ShowTbEndOfTournamentWin()
        {
            _mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, 20));
            _mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Coins, 10000));
            StartCoroutine(ShowTbEndOfTournamentEnumerator(true));
        }

        public void ShowTbEndOfTournamentLose()
        {
            StartCoroutine(ShowTbEndOfTournamentEnumerator(false));
        }

        private IEnumerator ShowTbEndOfTournamentEnumerator(bool won)
        {
            // Only HasMainPlayerWon depends on the argument. Blue always wins 3000000 to 2800000,
            // and the user jackpot of 20 and 10000 is one fifth of the total of 100 and 50000.
            TeamBattleTournamentResults configuration = new TeamBattleTournamentResults
            {
                HasMainPlayerWon = won,
                WinningTeamColor = TeamBattleTeam.Color.Blue,
                TeamScores = new Dictionary<TeamBattleTeam.Color, int>
                {
                    { TeamBattleTeam.Color.Blue, 3000000 },
                    { TeamBattleTeam.Color.Red, 2800000 }
                },
                UserJackpot = new TeamBattleJackpot(20, 10000),
                TotalJackpot = new TeamBattleJackpot(100, 50000)
            };

            var command = _commandFactory.Get<LoadModalSceneCommand<TbEndOfTournamentRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);
            var winLoseInfoRoot = command.LoadedSceneRoot;

            winLoseInfoRoot.Configure(configuration);
            yield return command.ShowModal();
        }

        /// <summary>
        /// Adds 5 gold locally, the same as the single gold reward of 5 in the sample rewards, then
        /// shows promotion to Diamond.
        /// </summary>
        public void ShowGtEndOfTournamentPromoted()
        {
            _mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, 5));
            StartCoroutine(ShowGtEndOfTournamentEnumerator(GlobalTournamentModel.Result.Promoted, GlobalTournamentLeague.Diamond));
        }

        /// <summary>
        /// Relegated and Remain add nothing and target Platinum and Bronze respectively.
        /// </summary>
        public void ShowGtEndOfTournamentRelegated()
        {
            StartCoroutine(ShowGtEndOfTournamentEnumerator(GlobalTournamentModel.Result.Relegated, GlobalTournamentLeague.Platinum));
        }

        public void ShowGtEndOfTournamentRemain()
        {
            StartCoroutine(ShowGtEndOfTournamentEnumerator(GlobalTournamentModel.Result.Remain, GlobalTournamentLeague.Bronze));
        }

        /// <summary>
        /// Every variant uses the same reward list and the same previous standing, Gold league at
        /// rank 20; only the result and the target league differ.
        /// </summary>
        private IEnumerator ShowGtEndOfTournamentEnumerator(GlobalTournamentModel.Result action, GlobalTournamentLeague toLeague)
        {
            var rewards = new List<GlobalTournamentSetupCall.BackendResponse.Reward>
            {
                new GlobalTournamentSetupCall.BackendResponse.Reward
                {
                    Type = GlobalTournamentReward.Gold,
                    Amount = 5
                }
            };

            var results = new GlobalTournamentResults
            {
                PreviousLeague = GlobalTournamentLeague.Gold,
                PreviousRanking = 20
            };

            var command = _commandFactory.Get<LoadModalSceneCommand<GTEndOfTournamentRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);
            var eotRoot = command.LoadedSceneRoot;

            eotRoot.Configure(action, toLeague, results, rewards);
            yield return command.ShowModal();
        }

        #endregion
    }
}
