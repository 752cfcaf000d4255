/*
 * Brings up the game's subsystems at startup in one coroutine, Run, which the caller must drive.
 * Country localization and Facebook come first, and the coroutine waits for Facebook's
 * initialization to finish. Most injected services are then initialized synchronously in a fixed
 * order, with one more pause on the modal scene manager. Run reports loading progress to the WebGL
 * bridge and starts a backend sync only when online, without waiting for it. It ends by running
 * the ads service initialization command.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Localization;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.FreeBoostsGranting;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.Helpshift;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Start
{
    public class InitializeSubsystemsAsyncCommand : BaseAsyncCommand
    {
        [Inject] private Injector _injector;
        /// <summary>
        /// Each service here is supplied through [Inject], and Run initializes most of the ones
        /// listed.
        /// </summary>
        [Inject] private IBackend _backend;
        [Inject] private IMissionsManager _missionsManager;
        [Inject] private IBoostConfigurations _boostConfigurations;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private ViewModelController _viewModel;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IRegularEventsModel _eventsModel;
        [Inject] private TournamentNavigation _tournamentNavigation;
        [Inject] private WeeklyTournamentModel _weeklyTournamentModel;
        [Inject] private GlobalTournamentModel _globalTournamentModel;
        [Inject] private TeamBattleConfiguration _teamBattleConfiguration;
        [Inject] private TeamBattleModel _teamBattleModel;
        [Inject] private IAPController _iapController;
        [Inject] private TeamBattleCharmUpgradeAnimations _teamBattleCharmUpgradeAnimations;
        [Inject] private IPendingNotifications _pendingNotifications;
        [Inject] private IInterstitialAdsService _interstitialAdsService;
        [Inject] private IHelpshiftService _helpshiftService;
        [Inject] private IAchievementManager _achievementManager;
        [Inject] private IPromotionManager _promoManager;
        [Inject] private IOfferManager _offerManager;
        [Inject] private TournamentTracking _tournamentTracking;
        [Inject] private TrackingService _trackingService;
        [Inject] private IFreeBoostsGrantingService _freeBoostsService;
        [Inject] private ExperienceCalculator _experienceCalculator;
        [Inject] private GameFeatures _gameFeatures;
        [Inject] private LifeRefillManager _lifeRefillManager;
        [Inject] private IFunnelTracking _funnelTracking;
        [Inject] private GameSynchronizationTracker _gameSynchronizationTracker;
        [Inject] private NetworkStateChangeManager _networkStateManager;
        [Inject] private BackendSyncUpdates _backendSyncUpdates;
        [Inject] private DailyLocalNotification _dailyLocalNotification;
        [Inject] private ModalSceneManager _modalBackgroundManager;
        [Inject] private UserSettings _userSettings;
        [Inject] private PaymentTrackingCalls _paymentTrackingCalls;
        [Inject] private Cooldowns _cooldowns;
        [Inject] private HudControllerService _hudAnimations;
        [Inject] private IAdjustService _adjustService;
        [Inject] private AbTestingService _abTestingService;

        public IEnumerator Run()
        {
            // Country localization is reached as a singleton and is initialized before anything
            // else, outside the injected set.
            CountryLocalizationService.Instance.Initialize();

            // Facebook initialization is yielded, so no later subsystem starts until it finishes,
            // the backend included.
            yield return _facebookManager.Initialize();

            // These calls are synchronous and run in this order within the same frame. Moving one
            // changes which services have already been initialized when another one starts.
            _backend.Initialize();
            _cooldowns.Initialize();
            _paymentTrackingCalls.Initialize();
            _userSettings.Initialize();
            _missionsManager.Initialize();
            _boostConfigurations.Initialize();
            _mainPlayer.Initialize();
            _viewModel.Initialize();
            _weeklyTournamentModel.Initialize();
            _globalTournamentModel.Initialize();
            _teamBattleConfiguration.Initialize();
            _teamBattleModel.Initialize();
            _eventsModel.Initialize();
            _iapController.Initialize();
            _eventsModel.Initialize();
            // This is the second pause: the modal scene manager must finish initializing before
            // notifications, ads, tournaments and the rest below start.
            yield return _modalBackgroundManager.Initialize();
            _pendingNotifications.Initialize();
            _teamBattleCharmUpgradeAnimations.Initialize();
            _interstitialAdsService.Initialize(false);
            _helpshiftService.Initialize();
            _tournamentNavigation.Initialize();
            _achievementManager.Initialize();
            _promoManager.Initialize();
            _offerManager.Initialize();
            _tournamentTracking.Initialize();
            _experienceCalculator.Initialize();
            _gameFeatures.Initialize();
            _freeBoostsService.Initialize();
            _funnelTracking.Initialize();
            // The tracking service is told the application is ready only after funnel tracking and
            // every service above it have been initialized.
            _trackingService.OnApplicationReady();
            _lifeRefillManager.Initialize();
            _networkStateManager.Initialize();
            _gameSynchronizationTracker.Initialize();
            _backendSyncUpdates.Initialize();
            _dailyLocalNotification.Initialize();
            _hudAnimations.Initialize();
            _adjustService.Initialize();
            _abTestingService.Initialize();
            // Reports 90% loading progress once every synchronous initialization above has
            // returned.
            WebGLBridge.ProgressSet(0.9f);
            // The backend sync is skipped when offline. When online it is started but not yielded,
            // so Run carries on without waiting for it; it passes false and DiscardFromQueue as
            // its timeout behaviour.
            if (NetworkHelper.IsOnline())
            {
                CommandFactory.Get<SynchronizeBackendAsyncCommand>()
                    .ExecuteAsync(false, TimeoutBehaviourType.DiscardFromQueue);
            }

            // 95% is reported right after the sync is started, not after it completes.
            WebGLBridge.ProgressSet(0.95f);

            // Ads initialization runs last and synchronously, after the optional sync has been
            // launched.
            CommandFactory.Get<InitializeAdsServiceCommand>().Execute();
        }
    }
}
