/*
 * Checks the player's resources, transactions and backend syncing, with the menu-side services
 * wired by hand rather than through scenes. StartApplication binds the services into a fresh
 * injector, initializes a set of them in order, runs the start-up game-setup sync, then lets
 * frames pass. Run drives each command's coroutine until it ends. Tests change the player through
 * ExecuteTransaction or commands, then read the results from the same Player, or from a new one
 * after reloading PlayerPrefs. Each test starts as a new device, so it talks to a new server user.
 */
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.CoreGame.Start;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Missions.Core;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents.Core;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.FreeBoostsGranting;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.Helpshift;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Xunit;
using Player = Alsanor.DiamondDash.MainPlayer.MainPlayer;

namespace Tests
{
	public class PlayerStateTests : PlayerTest
	{
		/// <summary>
		/// Created by StartApplication, which each test calls first, as are the factory and player
		/// below.
		/// </summary>
		private Injector _injector;
		private CommandFactory _factory;
		private Player _player;

		// Binds every service as Application.BindApplication does (the DontEverDestroyServices ones as
		// ApplicationLauncher makes them), then initializes those of these jobs in InitializeSubsystemsAsyncCommand's
		// order and runs the start's backend sync (GameSetupUpdateCommand).
		private void StartApplication()
		{
			UseServerStandIn();
			PlayerPrefs.SetString("ddu_device_id", Guid.NewGuid().ToString("N")); // each test: a new device, so a new server user
			_injector = new Injector(null);
			_factory = new CommandFactory(_injector);
			_player = new Player();
			var app = new GameObject("Application");
			// Bind registers each of these under its runtime type; the engine components all live
			// on the one Application object.
			Bind(new AppVersionService(), app.AddComponent<CoroutineRunner>(), app.AddComponent<Scheduler>(), _factory, app.AddComponent<EffectManager>(),
				new ViewModelController(), new TournamentNavigation(), new WeeklyTournamentModel(), new GlobalTournamentModel(), new TeamBattleModel(),
				new TeamBattleConfiguration(), new TeamBattleCharmUpgradeAnimations(), new ModalSceneManager(), new ExperienceCalculator(), new GameFeatures(),
				new IAPModel(), new IAPController(), new SpinningWheelConfiguration(), new TournamentTracking(), new TrackingService(), new LifeRefillManager(),
				new UpdateChecker(), new GameSynchronizationTracker(), new NetworkStateChangeManager(), new BackendSyncUpdates(), new LocalNotifications(),
				new DailyLocalNotification(), new UserSettings(), new TournamentModelMapping(), new PaymentTrackingCalls(), new Cooldowns(),
				new HudControllerService(), new AbTestingService(), new ApplicationPauseManager());
			// These are bound one by one under their interfaces, which Bind does not do because it
			// uses each object's own type.
			_injector.Bind<IHelpshiftService>(app.AddComponent<HelpshiftService>());
			_injector.Bind<IBlockInputEngine>(app.AddComponent<BlockInputEngine>());
			_injector.Bind<IBackend>(new Backend(string.Empty));
			_injector.Bind<IMainPlayer>(_player);
			_injector.Bind<IPendingNotifications>(new PendingNotifications());
			_injector.Bind<IMissionsManager>(new MissionsManager());
			_injector.Bind<IRegularEventsModel>(new RegularEventsModel());
			_injector.Bind<IPromotionManager>(new PromotionManager());
			_injector.Bind<IOfferManager>(new OfferManager());
			_injector.Bind<IImageCacheService>(new ImageCacheService());
			_injector.Bind<ILifeRequestsService>(new LifeRequestsService());
			_injector.Bind<IMissionPurchasesManager>(new MissionPurchasesManager());
			_injector.Bind<IVideoAdsService>(new VideoAdsService());
			_injector.Bind<IVideoAdsManager>(new VideoAdsManager());
			_injector.Bind<IBoostConfigurations>(new BoostConfigurations());
			_injector.Bind<IFacebookIntegrationService>(new FacebookIntegrationService());
			_injector.Bind<IFacebookManager>(new FacebookManager());
			_injector.Bind<IFreeBoostsGrantingService>(new FreeBoostsGrantingService());
			_injector.Bind<IInterstitialAdsService>(new InterstitialAdsService());
			_injector.Bind<IAdjustService>(null); // the launcher leaves DontEverDestroyServices.AdjustService unset
			_injector.Bind<IAchievementManager>(new AchievementManager());
			_injector.Bind<IFunnelTracking>(new FunnelTracking());
			// Every binding must be in place before PostBindings and the Initialize calls below.
			_injector.PostBindings();
			// The backend and boost configurations are initialized before the player, and the
			// player before the models that follow it.
			_injector.Get<IBackend>().Initialize();
			_injector.Get<IBoostConfigurations>().Initialize();
			_player.Initialize();
			_injector.Get<WeeklyTournamentModel>().Initialize();
			_injector.Get<IRegularEventsModel>().Initialize();
			_injector.Get<TournamentTracking>().Initialize();
			_injector.Get<ExperienceCalculator>().Initialize();
			_injector.Get<GameFeatures>().Initialize();
			_injector.Get<LifeRefillManager>().Initialize();
			// The setup sync runs last, after every service above is initialized.
			Run(_factory.Get<GameSetupUpdateCommand>().ExecuteAsync());
			PlayerLoop.RunUntil(() => ((Backend)_injector.Get<IBackend>()).QueueCount == 0, 1200); // a slow first answer lands later
			PlayerLoop.Run(90); // a second or so until the menu, as LifeRefillManager ticks once a second
		}

		private void Bind(params object[] services)
		{
			// Each service is registered under its concrete type, so it is looked up by that type.
			foreach (object service in services) _injector.Bind(service.GetType(), service);
		}

		// Runs frames until the command's coroutine has finished.
		private void Run(Coroutine routine)
		{
			// Runs on the bound CoroutineRunner and allows up to 1200 frames; the test fails if
			// the command's coroutine has not finished by then.
			bool done = false;
			_injector.Get<CoroutineRunner>().StartCoroutine(Then(routine, () => done = true));
			Assert.True(PlayerLoop.RunUntil(() => done, 1200));
		}

		[Fact]
		public void TransactionsChangeResourcesAndAreKeptAcrossARestart()
		{
			StartApplication();
			// Lives end at 7: the 5 a new player has plus the 2 granted here.
			var rewards = new Dictionary<RewardType, int> { { RewardType.Coins, 250 }, { RewardType.Gold, 7 }, { RewardType.Lives, 2 }, { RewardType.Bomb, 3 } };
			_player.ExecuteTransaction(new SpinningWheelRewardsTransaction(RewardsDeltaHelper.GetRewardsDeltaByRewardTypeDictionary(rewards)));
			_player.ExecuteTransaction(new UpdateFromGameStateTransaction(new UpdateFromGameStateTransaction.GameState { Experience = 120 }, "test"));
			PlayerLoop.Run(150); // the player saves itself within two seconds

			// Reloading PlayerPrefs and building a new injected Player shows the state comes back
			// from what was saved, not from the running instance.
			PlayerPrefs.Reload();
			var restarted = new Player();
			_injector.Inject(restarted);
			restarted.Initialize();
			Assert.Equal(250, restarted.Coins.Amount);
			Assert.Equal(7, restarted.Gold.Amount);
			Assert.Equal(7, restarted.Lives.Amount);
			// The Bomb reward shows up as Mystic Bomb boosts.
			Assert.Equal(3, restarted.GetBoost(BoostType.BaseType.MysticBomb).Amount);
			Assert.Equal(120, restarted.Experience);
		}

		[Fact]
		public void ASpinWhoseServerCallFailsGrantsNoJackpot()
		{
			StartApplication();
			var reward = new SpinningWheelReward { RewardsDelta = new MissionEoRCall.RewardsDelta { CoinsDelta = 10 } };
			var spin = new SpinningWheelSpinResult { Reward = reward, RewardBE = reward, JackpotDelta = new MissionEoRCall.RewardsDelta { CoinsDelta = 500 } };
			int coins = _player.Coins.Amount;
			// The next server reply is not valid JSON, so the spin's call fails.
			AnswerNextRequestWith("not json!");
			var grant = _factory.Get<GrantSpinResultAsyncCommand>();
			Run(grant.ExecuteAsync(spin, WheelType.WoodenWheel));
			Assert.False(grant.Successful);
			// Neither the 10-coin reward nor the 500-coin jackpot reaches the player, and no
			// jackpot is counted.
			Assert.Equal(coins, _player.Coins.Amount);
			Assert.Equal(0, _player.GetSpinningWheelInventory(WheelType.WoodenWheel).GetJackpotsWonCounter());
		}

		[Fact]
		public void ARoundStartUsesALifeAndLivesRefillByTheCooldown()
		{
			StartApplication();
			var noBoosts = new List<BoostType>();
			// Two round starts take two lives: 5 − 2 = 3.
			Run(_factory.Get<StartOfRoundUpdateCommand>().ExecuteAsync(TournamentMode.Weekly, noBoosts));
			Run(_factory.Get<StartOfRoundUpdateCommand>().ExecuteAsync(TournamentMode.Weekly, noBoosts));
			Assert.Equal(3, _player.Lives.Amount);
			PlayerLoop.Run(120); // LifeRefillManager starts the cooldown and syncs
			// Still 3 once the cooldown starts; the next life is about 483 s away.
			Assert.Equal(3, _player.Lives.Amount);
			Assert.InRange((_player.DateTimeOfNewLife.Value - DateTime.UtcNow).TotalSeconds, 475, 490);

			_player.SetDateTimeOfNewLife(_player.DateTimeOfNewLife.Value.AddMinutes(-10)); // ten minutes pass
			PlayerLoop.Run(180);
			// Moving the due time back 600 s leaves it 117 s overdue, so one life is added and the
			// next falls 483 − 117 = 366 s ahead, inside 355–370.
			Assert.Equal(4, _player.Lives.Amount); // one life was due; the next comes 483 s after it
			Assert.InRange((_player.DateTimeOfNewLife.Value - DateTime.UtcNow).TotalSeconds, 355, 370);
		}

		[Fact]
		public void BuyingABoostOrALifeSpendsTheResourceWhenItIsThereAndRefusesWhenNot()
		{
			StartApplication();
			// 17 gold buys one SuperCube at 15 and leaves 2, too little for a second.
			_player.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, 17));
			var boost = _factory.Get<BuyBoostAsyncCommand>();
			Run(boost.BuyBoost(TournamentMode.Weekly, BoostType.BaseType.SuperCube)); // 15 gold in BoostSettings
			Assert.True(boost.Successful);
			Assert.Equal(2, _player.Gold.Amount);
			Assert.Equal(1, _player.GetBoost(BoostType.BaseType.SuperCube).Amount);
			boost = _factory.Get<BuyBoostAsyncCommand>();
			Run(boost.BuyBoost(TournamentMode.Weekly, BoostType.BaseType.SuperCube));
			Assert.False(boost.Successful);
			Assert.Equal(2, _player.Gold.Amount);
			Assert.Equal(1, _player.GetBoost(BoostType.BaseType.SuperCube).Amount);

			var life = _factory.Get<BuyLifeAsyncCommand>();
			Run(life.ExecuteAsync()); // 5 lives for 3 gold: not enough
			Assert.False(life.Successful);
			Assert.Equal(5, _player.Lives.Amount);
			// One more gold makes 3, the price of 5 lives, which leaves 0 gold and 10 lives.
			_player.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, 1));
			life = _factory.Get<BuyLifeAsyncCommand>();
			Run(life.ExecuteAsync());
			Assert.True(life.Successful);
			Assert.Equal(0, _player.Gold.Amount);
			Assert.Equal(10, _player.Lives.Amount);
		}

		[Fact]
		public void TheEndOfARoundAddsTheScoresCoinsAndXpAndLevelsUp()
		{
			StartApplication();
			// Sets level 3 and 700 XP on the player through a game-state transaction.
			_player.ExecuteTransaction(new UpdateFromGameStateTransaction(new UpdateFromGameStateTransaction.GameState { Level = 3, Experience = 700 }, "test"));
			var xp = _injector.Get<ExperienceCalculator>();
			// As FinishNormalGameAsyncCommand fills the round's statistics.
			var stats = new IngameStatisticsModel { GameConfigurationModel = new GameConfigurationModel(GameMode.Normal, new List<BoostType>(), default), ScoreWithLevelBonus = 50000 };
			stats.BaseExperience = xp.CalculateXp(0); // the first game of a new player: 230
			stats.GainedBonusExperience = xp.CalculateBonusXp();
			// Coins come from the round's score and the player's average score; the expected 65 is
			// asserted below.
			stats.ObtainedCoins = CoinsCalculator.CalculateCoins(stats.ScoreWithLevelBonus, _player.AverageScore);
			_player.ExecuteTransaction(new EndOfRoundTransaction(stats));

			Assert.Equal(65, _player.Coins.Amount);
			// 930 is the 700 already held plus the 230 base XP.
			Assert.Equal(930, _player.Experience);
			Assert.Equal(4, _player.Level); // 810 XP reach level 4, worth 1 gold
			Assert.Equal(1, _player.Gold.Amount);
			Assert.Equal(50000, _player.WeekHighscore);
		}

		[Fact]
		public void AGameStateMergeFromTheServerUpdatesThePlayer()
		{
			StartApplication();
			Run(_factory.Get<StartOfRoundUpdateCommand>().ExecuteAsync(TournamentMode.Weekly, new List<BoostType>()));
			_player.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Coins, 100)); // a local change the server never got
			Assert.Equal(0, _player.GamesCount);

			var setup = _factory.Get<GameSetupUpdateCommand>();
			Run(setup.ExecuteAsync());
			Assert.True(setup.Successful);
			Assert.Equal(1, _player.GamesCount); // counted by the server only
			// Five lives less the one the round start took.
			Assert.Equal(4, _player.Lives.Amount);
			Assert.Equal(0, _player.Coins.Amount); // the server's state wins
			Assert.Equal(1, _player.Level);
			Assert.InRange((_player.DateTimeOfNewLife.Value - DateTime.UtcNow).TotalSeconds, 480, 490); // 483 s when the server gives none, +3
		}

		[Fact]
		public void ABoostBoughtOfflineIsKeptAndMergedWhenBackOnline()
		{
			StartApplication();
			_player.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, 15));
			// The network is marked unreachable for the purchase only; finally restores it even if
			// an assertion fails.
			UnityEngine.Application.internetReachability = NetworkReachability.NotReachable;
			try
			{
				var boost = _factory.Get<BuyBoostAsyncCommand>();
				Run(boost.BuyBoost(TournamentMode.Weekly, BoostType.BaseType.SuperCube));
				Assert.False(boost.Successful); // folded into the game-state merge
				// Gold and the boost still change locally while offline.
				Assert.Equal(0, _player.Gold.Amount);
				Assert.Equal(1, _player.GetBoost(BoostType.BaseType.SuperCube).Amount);
			}
			finally
			{
				UnityEngine.Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
			var backend = (Backend)_injector.Get<IBackend>();
			Assert.Equal(1, backend.QueueCount); // one game-state merge call
			Assert.True(PlayerLoop.RunUntil(() => backend.QueueCount == 0, 900)); // retried every 5 s
			Run(_factory.Get<GameSetupUpdateCommand>().ExecuteAsync());
			Assert.Equal(1, _player.GetBoost(BoostType.BaseType.SuperCube).Amount); // the server has it too
			Assert.Equal(0, _player.Gold.Amount);
		}

		[Fact]
		public void ARoundStartWithoutLivesOrBoostsTakesNothingBelowZero()
		{
			StartApplication();
			// Zero lives and no Mystic Bomb owned when the round starts.
			_player.ExecuteTransaction(new UpdateFromGameStateTransaction(new UpdateFromGameStateTransaction.GameState { Lives = 0 }, "test"));
			// The round start asks for a life and one Mystic Bomb; both counts must stay at zero
			// rather than go negative.
			_player.ExecuteTransaction(new StartOfRoundTransaction(new List<BoostType> { BoostType.MysticBomb() }, true));
			Assert.Equal(0, _player.Lives.Amount);
			Assert.Equal(0, _player.GetBoost(BoostType.BaseType.MysticBomb).Amount);
		}
	}
}
