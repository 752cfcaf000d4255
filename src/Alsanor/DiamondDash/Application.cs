/*
 * Builds the game's dependency container when the scene loads and then starts the game. On Awake
 * the component keeps itself alive across scene loads and creates a root context. It binds service
 * instances into that context's injector: inspector references, new objects, and objects taken
 * from DontEverDestroyServices. It then runs the post-binding step, records the first launch time
 * and updates the stored version. Last, a coroutine runs the subsystem-initialization command and
 * then the initial-scene command. Pause events are forwarded only after both finish, and other
 * objects can have their dependencies filled through Inject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PuzzleCore;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.CoreGame.Start;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Injector = Alsanor.DiamondDash.Foundation.Injection.Injector;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Missions.Core;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Core;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.Helpshift;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Services.Social;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using Alsanor.Services.AssetBundleManager;
using Alsanor.DiamondDash.Services.FreeBoostsGranting;

namespace Alsanor.DiamondDash
{
	/// <summary>
	/// Root component of the app; every service reachable through injection is registered by this
	/// component.
	/// </summary>
	public class Application : MonoBehaviour
	{
		/// <summary>
		/// Inspector-assigned scene references; BindApplication registers each one with the
		/// injector as it stands.
		/// </summary>
		[SerializeField]
		private Services.AppVersionInfoView _appVersionService;

		[SerializeField]
		private CoroutineRunner _coroutineRunner;

		[SerializeField]
		private Services.Scheduler _scheduler;

		[SerializeField]
		private HelpshiftService _helpshift;

		[SerializeField]
		private BlockInputEngine _blockInput;

		[SerializeField]
		private CoreGame.Services.EffectManager _effectManager;

		/// <summary>
		/// Created and bound in BindApplication, but only called from OnApplicationPause once
		/// _initialized is true.
		/// </summary>
		private ApplicationPauseManager _applicationPauseManager;

		private ApplicationContext _context;

		private CommandFactory _commandFactory;

		private IFacebookManager _facebookManager;

		private AppVersionService _versionService;

		/// <summary>
		/// Turns true only after LoadDefaultScene has run both startup commands, and gates pause
		/// forwarding until then.
		/// </summary>
		private bool _initialized;

		/// <summary>
		/// Reads back the string written by RecordAppLaunchTime. Both sides use DateTime's default
		/// current-culture format. The result is null when the key is missing or the text cannot be
		/// parsed.
		/// </summary>
		public static System.Nullable<DateTime> InstallDateTimeUtc
		{
			get
			{
				if (PlayerPrefs.HasKey("FirstLaunchDateTime"))
				{
					string text = PlayerPrefs.GetString("FirstLaunchDateTime");
					DateTime value;
					if (DateTime.TryParse(text, out value))
					{
						return value;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Fills the injectable members of any object from the application's injector; usable only
		/// after Awake has created _context.
		/// </summary>
		public void Inject(object obj)
		{
			_context.Injector.Inject(obj);
		}

		/// <summary>
		/// Setup runs synchronously, so every binding exists before the startup coroutine's
		/// commands are created. DontDestroyOnLoad keeps this object, and the container it owns,
		/// alive when the initial scene is loaded.
		/// </summary>
		private void Awake()
		{
			DontDestroyOnLoad(this);
			_context = new ApplicationContext(null);
			SetupApplication();
			StartCoroutine(LoadDefaultScene());
		}

		private void SetupApplication()
		{
			// The order matters: InjectApplication resolves against the bindings made here, and
			// SetupVersionNumber uses the _versionService created during binding.
			BindApplication();
			InjectApplication();
			RecordAppLaunchTime();
			SetupVersionNumber();
		}

		private void BindApplication()
		{
			// Persistent object that supplies the interstitial ads, IAP, Adjust, tracking and life
			// refill instances, instead of new ones being built here.
			DontEverDestroyServices dontEverDestroyServices = DontEverDestroyServices.FindInstance();
			Injector injector = _context.Injector;
			// The command factory shares this injector, so commands it creates later can receive
			// the services bound below.
			_commandFactory = new CommandFactory(injector);
			_versionService = new AppVersionService();
			//////////////////////////Core Game Services:////////////////////////////////////////////
			injector.Bind<AppVersionService>(_versionService);

			injector.Bind<CoroutineRunner>(_coroutineRunner);

			injector.Bind<Services.Scheduler>(_scheduler);

			injector.Bind<Services.Helpshift.IHelpshiftService>(_helpshift);

			injector.Bind<CommandFactory>(_commandFactory);

			injector.Bind<IBlockInputEngine>(_blockInput);

			injector.Bind<CoreGame.Services.EffectManager>(_effectManager);

			// An empty key makes Backend keep its default PlayerPrefs key for its persisted call
			// queue.
			injector.Bind<IBackend>(new Backend.Backend(string.Empty));

			injector.Bind<MainPlayer.IMainPlayer>(new MainPlayer.MainPlayer());

			injector.Bind<ViewModelController>(new ViewModelController());

			injector.Bind<TournamentNavigation>(new TournamentNavigation());

			injector.Bind<WeeklyTournamentModel>(new WeeklyTournamentModel());

			injector.Bind<GlobalTournamentModel>(new GlobalTournamentModel());

			injector.Bind<TeamBattleModel>(new TeamBattleModel());

			injector.Bind<TeamBattleConfiguration>(new TeamBattleConfiguration());

			injector.Bind<TeamBattleCharmUpgradeAnimations>(new TeamBattleCharmUpgradeAnimations());

			injector.Bind<ModalSceneManager>(new ModalSceneManager());

			injector.Bind<IPendingNotifications>(new PendingNotifications());

			injector.Bind<IMissionsManager>(new MissionsManager());

			injector.Bind<IRegularEventsModel>(new RegularEventsModel());

			injector.Bind<IPromotionManager>(new PromotionManager());

			injector.Bind<IOfferManager>(new OfferManager());

			injector.Bind<IImageCacheService>(new ImageCacheService());

			injector.Bind<ILifeRequestsService>(new LifeRequestsService());

			injector.Bind<IMissionPurchasesManager>(new MissionPurchasesManager());

			injector.Bind<IVideoAdsService>(new VideoAdsService());

			injector.Bind<IVideoAdsManager>(new VideoAdsManager());
			injector.Bind<IBoostConfigurations>(new BoostConfigurations());
			injector.Bind<IFacebookIntegrationService>(new FacebookIntegrationService());

			_facebookManager = new Services.Social.Facebook.FacebookManager();
			injector.Bind<IFacebookManager>(_facebookManager);

			injector.Bind<IFreeBoostsGrantingService>(new FreeBoostsGrantingService());

			injector.Bind<ExperienceCalculator>(new ExperienceCalculator());

			// Taken from the persistent services object, so the same instance is shared rather
			// than recreated.
			injector.Bind<IInterstitialAdsService>(dontEverDestroyServices.interstitialAdsService);

			injector.Bind<GameFeatures>(new GameFeatures());

			injector.Bind<IAPModel>(dontEverDestroyServices.iapModel);
			injector.Bind<IAPController>(dontEverDestroyServices.iapController);

			injector.Bind<IAdjustService>(dontEverDestroyServices.AdjustService);

			injector.Bind<SpinningWheelConfiguration>(new SpinningWheelConfiguration());
			injector.Bind<IAchievementManager>(new AchievementManager());
			injector.Bind<TournamentTracking>(new TournamentTracking());
			injector.Bind<TrackingService>(dontEverDestroyServices.trackingService);
			injector.Bind<Services.LifeRefillManager>(dontEverDestroyServices.LifeRefillManager);
			injector.Bind<UpdateChecker>(new UpdateChecker());
			injector.Bind<IFunnelTracking>(new FunnelTracking());
			injector.Bind<GameSynchronizationTracker>(new GameSynchronizationTracker());
			injector.Bind<NetworkStateChangeManager>(new NetworkStateChangeManager());
			injector.Bind<BackendSyncUpdates>(new BackendSyncUpdates());
			injector.Bind<LocalNotifications>(new LocalNotifications());
			injector.Bind<DailyLocalNotification>(new DailyLocalNotification());
			injector.Bind<UserSettings>(new UserSettings());
			injector.Bind<TournamentModelMapping>(new TournamentModelMapping());
			injector.Bind<Alsanor.DiamondDash.TrackingCalls.PaymentTrackingCalls>(new PaymentTrackingCalls());
			injector.Bind<Cooldowns>(new Cooldowns());
			injector.Bind<Alsanor.DiamondDash.Services.HudControllerService>(new Alsanor.DiamondDash.Services.HudControllerService());
			injector.Bind<Alsanor.DiamondDash.Services.AbTestingService>(new Alsanor.DiamondDash.Services.AbTestingService());

			// Assigning inside the call keeps the field and the bound service on one instance,
			// which OnApplicationPause relies on.
			injector.Bind<ApplicationPauseManager>(_applicationPauseManager = new ApplicationPauseManager());
		}

		private void InjectApplication()
		{
			Injector injector = _context.Injector;
			// Called only after every Bind above. The AudioManager singleton is not created by
			// this injector, so its dependencies are filled explicitly.
			injector.PostBindings();
			injector.Inject(AudioManager.Instance);
		}


		/// <summary>
		/// Pauses before startup completes are dropped, not queued.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{
			if (_initialized)
			{
				_applicationPauseManager.OnApplicationPause(paused);
			}
		}

		/// <summary>
		/// Writes only on the very first launch and saves at once; later launches just log the
		/// stored value.
		/// </summary>
		private void RecordAppLaunchTime()
		{
			if (PlayerPrefs.HasKey("FirstLaunchDateTime"))
			{
				Debug.Log("App initially installed at " + InstallDateTimeUtc);
				return;
			}

			PlayerPrefs.SetString("FirstLaunchDateTime", DateTime.UtcNow.ToString());
			PlayerPrefs.Save();
		}

		private void SetupVersionNumber()
		{
			// commit changes to current version
			_versionService.CheckLastVersionAndUpdate();
		}

		/// <summary>
		/// Each command's Run enumerator must finish before the next starts, so the initial scene
		/// loads only after subsystems are initialized.
		/// </summary>
		private IEnumerator LoadDefaultScene()
		{
			yield return _commandFactory.Get<CoreGame.Start.InitializeSubsystemsAsyncCommand>().Run();
			yield return _commandFactory.Get<Commands.LoadInitialSceneAsyncCommand>().Run();
			_initialized = true;
		}

		//Placed here so every application knows how to setup assetbundles.
		private IEnumerator LoadAssetBundles()
		{
			// SetupManager's enumerator is yielded to completion first. Only then does its Current
			// hold the configured manager that the loader wraps for preloading.
			IEnumerator<IAssetBundleManager> assetBundleManagerEnumerator = GlobalManifestAssetBundleManagerFactory.SetupManager(null, null);
			yield return assetBundleManagerEnumerator;
			IAssetBundleManager assetBundleManager = assetBundleManagerEnumerator.Current;
			AssetBundleManagerLoader assetBundleManagerLoader = new AssetBundleManagerLoader(assetBundleManagerEnumerator.Current);
			//Activate to preload bundles
			yield return assetBundleManagerLoader.PreloadAssetBundles(null);
		}
	}

	/// <summary>
	/// Context subclass whose parent goes to the base; Application passes null, so the application
	/// context is the root.
	/// </summary>
	public class ApplicationContext : Context
	{
		public ApplicationContext(Context parent)
			: base(parent)
		{
		}
	}
}
