/*
 * End-to-end checks that load the launcher scene against the in-process server, then drive
 * services through commands, transactions and cheat screens, and check the resulting player,
 * social, notification, error and achievement state. Most tests call Start, which loads the scene,
 * runs 120 frames so startup settles, and fills a Game holder by asking the live Application to
 * inject its fields. Routines are driven by Run, which starts them on the injected CoroutineRunner
 * and pumps frames until they end. Other waits use a fixed frame count or RunUntil with a frame
 * cap. The achievement test builds its own Injector instead of starting the scene.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Achievements;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Cheats;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.Notifications;
using Alsanor.DiamondDash.Utils;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Missions;

namespace Tests
{
	/// <summary>
	/// As a PlayerTest, each test begins with a reset player loop and its own PlayerPrefs folder,
	/// and tests in this assembly never run in parallel.
	/// </summary>
	public class ServicesTests : PlayerTest
	{
		/// <summary>
		/// Has no behavior of its own: the Application's injector fills these [Inject] fields in
		/// Start, and the tests read services from them.
		/// </summary>
		private class Game
		{
			[Inject] public CommandFactory Factory;
			[Inject] public CoroutineRunner Runner;
			[Inject] public IMainPlayer MainPlayer;
			[Inject] public IFacebookManager Facebook;
			[Inject] public ILifeRequestsService LifeRequests;
			[Inject] public IBackend Backend;
			[Inject] public UserSettings UserSettings;
			[Inject] public IImageCacheService ImageCache;
			[Inject] public IMissionsManager Missions;
		}

		/// <summary>Starts the application from its launcher scene against the server stand-in and takes its injector's services.</summary>
		private static Game Start()
		{
			// HTTP_PROXY is set before the scene loads, so backend requests made during startup
			// already reach the in-process server.
			UseServerStandIn();
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);
			// 120 frames let the launcher get far enough to create the Application, which the
			// injection below looks up.
			PlayerLoop.Run(120);
			PlayerLoop.ThrowExceptions = true;
			var game = new Game();
			// FindObjectOfType returns null if startup has not yet created the Application, so the
			// frames above must come first.
			UnityEngine.Object.FindObjectOfType<Alsanor.DiamondDash.Application>().Inject(game);
			return game;
		}

		private static void Run(Game game, IEnumerator routine)
		{
			// PlayerTest.Run pumps up to 100000 frames and fails the test if the routine has not
			// finished by then.
			Run(game.Runner, routine);
		}

		[Fact]
		public void FacebookLoginMergesTheUserAndLoadsItsData()
		{
			Game game = Start();
			var login = game.Factory.Get<PerformFacebookLoginProcessAsyncCommand>();
			Run(game, login.Run());
			Assert.True(login.Successful);
			// The checks below cover friends, a cached picture and the life inbox, so 120 more
			// frames run after the command itself completes.
			PlayerLoop.Run(120);
			Assert.True(game.Facebook.IsLoggedIn);
			// After the merge the backend user id equals the Facebook user id, and the expected
			// display name is "Player " followed by that id.
			Assert.Equal(Facebook.Unity.FB.StandInUserId, game.Backend.GetUserId());
			Assert.Equal("Player " + Facebook.Unity.FB.StandInUserId, game.Facebook.MainUser.Name);
			Assert.Equal(new[] { "100000000000002" }, game.Facebook.GetFacebookFriendIds());
			// The image cache key for a friend comes from FacebookManager.GetImageCacheIdForUser,
			// not from the raw id.
			Assert.True(game.ImageCache.HasSprite(FacebookManager.GetImageCacheIdForUser("100000000000002")));
			Assert.True(game.LifeRequests.InboxData.HasRequests());
		}

		[Fact]
		public void LocalNotificationsAreScheduledAndCancelled()
		{
			// NotificationService keeps Scheduled statically and PlayerTest does not clear it, so
			// entries left by earlier tests are removed first.
			NotificationService.CancelAll();
			// Taken before the launch so the daily reminder can be bracketed: started at 10:00 and
			// checked at 10:01, its fire date must fall between 09:30 and 09:31 the next day.
			DateTime start = DateTime.UtcNow;
			Game game = Start();
			NotificationSettings daily = NotificationService.Scheduled[(int)LocalNotifications.Type.DailyNot];
			Assert.InRange(daily.FireDate, start.AddHours(23.5), DateTime.UtcNow.AddHours(23.5));
			Assert.False(NotificationService.Scheduled.ContainsKey((int)LocalNotifications.Type.LivesRefilled));

			// A round takes a life: the refill loop starts the cooldown and the lives-full notification is set for it,
			// then the server's setup (which took no life) sets the lives back to full and the notification is cancelled.
			game.MainPlayer.ExecuteTransaction(new StartOfRoundTransaction(new List<BoostType>(), true));
			const int livesRefilled = (int)LocalNotifications.Type.LivesRefilled;
			Assert.True(PlayerLoop.RunUntil(() => NotificationService.Scheduled.ContainsKey(livesRefilled), 120));
			// FireDate is converted to UTC before the comparison, so it must equal
			// DateTimeOfNewLife exactly.
			Assert.Equal(game.MainPlayer.DateTimeOfNewLife.Value, NotificationService.Scheduled[livesRefilled].FireDate.ToUniversalTime());
			Assert.True(PlayerLoop.RunUntil(() => !NotificationService.Scheduled.ContainsKey(livesRefilled), 600));
			Assert.Equal(5, game.MainPlayer.Lives.Amount);

			// Turning notifications off empties Scheduled at once, with no frames run. A later
			// cooldown transaction still schedules nothing while they stay off.
			game.UserSettings.SetNotifications(false);
			Assert.Empty(NotificationService.Scheduled);
			game.MainPlayer.ExecuteTransaction(new SetLifeRefillOriginalCooldownTransaction());
			Assert.Empty(NotificationService.Scheduled);
		}

		[Fact]
		public void DailyReminderLastSetOnTheSameDayOfAnEarlierYearIsSetAgain()
		{
			NotificationService.CancelAll();
			DateTime now = DateTime.UtcNow;
			// Same day of the year, one year back, at UTC midnight: January 1 of the previous year
			// plus DayOfYear − 1 days, so day 60 maps to day 60 of the year before.
			DateTime yearAgo = new DateTime(now.Year - 1, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(now.DayOfYear - 1);
			// The saved reminder state is wrapped by VersionedData with format version 1 and
			// carries only _lastDailyLoginLimitedDate. It is written before Start so the launch
			// reads it.
			PlayerPrefs.SetString("ddu_DailyLocalNotificationPlayerPrefsKey", VersionedData.Serialize(JsonConvert.SerializeObject(new { _lastDailyLoginLimitedDate = yearAgo }), 1));
			PlayerPrefs.Save();
			Start();
			// A date matching only by day of the year must not count as set for today; the year
			// counts too.
			Assert.True(NotificationService.Scheduled.ContainsKey((int)LocalNotifications.Type.DailyNot));
		}

		[Fact]
		public void CheatMenuOpensAndItsButtonsGiveResources()
		{
			Game game = Start();
			// The command first loads the cheat scene. ShowModal is started separately without
			// waiting, and 60 frames bring the screen up.
			var open = game.Factory.Get<LoadModalSceneCommand<CheatMenuRoot>>();
			Run(game, open.Run());
			game.Runner.StartCoroutine(open.ShowModal(false));
			PlayerLoop.Run(60);
			// Amounts are read before pressing, so the expected gains of 4000 coins and 40 gold
			// hold whatever the saved totals are.
			int coins = game.MainPlayer.Coins.Amount, gold = game.MainPlayer.Gold.Amount;
			open.LoadedSceneRoot.OnGiveCoinsPressed();
			open.LoadedSceneRoot.OnGiveGoldPressed();
			// Only gold is waited on, for up to 600 frames; the coin check follows with no wait of
			// its own.
			Assert.True(PlayerLoop.RunUntil(() => game.MainPlayer.Gold.Amount == gold + 40, 600));
			Assert.Equal(coins + 4000, game.MainPlayer.Coins.Amount);
		}

		[Fact]
		public void MissionsCheatResetsTheActiveMission()
		{
			Game game = Start();
			IMissionsManager missions = game.Missions;
			// The medium mission is completed first so that the reset has something to undo.
			missions.CompleteActiveMission(missions.ActiveMissions[MissionDifficulty.Medium]);
			// The command opens the cheat screen asynchronously; 60 frames let its scene load
			// before its root is looked up.
			game.Factory.Get<ShowMissionsCheatingAsyncCommand>().ExecuteAsync(MissionDifficulty.Medium);
			PlayerLoop.Run(60);
			UnityEngine.Object.FindObjectOfType<MissionsCheatingRoot>().OnResetPressed();
			PlayerLoop.Run(60);
			MissionModel active = missions.ActiveMissions[MissionDifficulty.Medium];
			Assert.True(active.Active);
			Assert.False(active.Completed);
			// Pressing reset also closes the screen, so no MissionsCheatingRoot remains.
			Assert.Null(UnityEngine.Object.FindObjectOfType<MissionsCheatingRoot>());
		}

		[Fact]
		public void ScriptErrorIsReportedThroughTheErrorService()
		{
			Game game = Start();
			// With rethrowing off, the coroutine's exception goes to the app's own error handling
			// instead of failing the test directly.
			PlayerLoop.ThrowExceptions = false;
			game.Runner.StartCoroutine(Failing());
			PlayerLoop.Run(2);
			// A reported error leaves a breadcrumb starting "ERR : " that names the exception
			// type, and an ErrorOverlay is shown.
			Assert.Contains(Alsanor.Services.ErrorAnalytics.ErrorAnalytics.Breadcrumbs, b => b.StartsWith("ERR : ") && b.Contains("InvalidOperationException"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<ErrorOverlay>());
		}

		/// <summary>
		/// Yields once so the exception is thrown on a later frame, inside the runner's update,
		/// rather than inside StartCoroutine.
		/// </summary>
		private static IEnumerator Failing()
		{
			yield return null;
			throw new InvalidOperationException("stand-in failure");
		}

		[Fact]
		public void LivesAreAskedSentAndAcceptedFromTheInbox()
		{
			Game game = Start();
			// Login comes first so the friend's id is known to the social calls below.
			Run(game, game.Factory.Get<PerformFacebookLoginProcessAsyncCommand>().Run());
			var friends = new List<string> { "100000000000002" };
			var ask = game.Factory.Get<FacebookAskLivesCommand>();
			Run(game, ask.Run(friends));
			Assert.True(ask.Result.IsSuccess);
			Assert.Equal(LifeRequestType.AskForLife, ask.Result.LifeRequestType);
			var send = game.Factory.Get<FacebookSendLivesCommand>();
			Run(game, send.Run(friends));
			Assert.Equal(friends, send.Result.Recipients);

			// The refresh brings back exactly one request, and it comes from the same friend.
			Run(game, game.Factory.Get<FacebookRefreshInboxCommand>().Run());
			List<LifeRequest> inbox = game.LifeRequests.InboxData.LifeRequestList;
			Assert.Equal("100000000000002", Assert.Single(inbox).senderFacebookUserId);
			int lives = game.MainPlayer.Lives.Amount;
			var accept = game.Factory.Get<FacebookConsumeLivesCommand>();
			// Accepting the one request adds exactly one life and empties the local inbox. The
			// second refresh shows the server no longer lists it either.
			Run(game, accept.Run(new List<LifeRequest>(inbox)));
			Assert.True(accept.CloseResult);
			Assert.Equal(lives + 1, game.MainPlayer.Lives.Amount);
			Assert.False(game.LifeRequests.InboxData.HasRequests());
			Run(game, game.Factory.Get<FacebookRefreshInboxCommand>().Run());
			Assert.False(game.LifeRequests.InboxData.HasRequests());
		}

		[Fact]
		public void AchievementIsIncrementedAndUnlockedThroughItsCommands()
		{
			// A minimal injector without the scene: the factory's commands draw their dependencies
			// from just these two bindings.
			var injector = new Injector(null);
			injector.Bind(new GameObject("Runner").AddComponent<CoroutineRunner>());
			var manager = new AchievementManager();
			injector.Bind<IAchievementManager>(manager);
			var factory = new CommandFactory(injector);
			manager.Initialize();
			string highScore = Achievement.AchievementMapping[Achievement.Type.HighScore];
			string levelUp = Achievement.AchievementMapping[Achievement.Type.LevelUp];
			// Registers both achievements on the Play Games instance before authenticating:
			// HighScore as incremental with 3 steps, LevelUp with no steps.
			PlayGamesPlatform.Instance.Achievements.Add(new PlayGamesAchievement { id = highScore, totalSteps = 3 });
			PlayGamesPlatform.Instance.Achievements.Add(new PlayGamesAchievement { id = levelUp });
			bool authenticated = false;
			manager.AuthenticateSignal.AddListenerOnce(ok => authenticated = ok);
			manager.Authenticate();
			// No frames run between Authenticate and this check, so the signal must fire
			// synchronously.
			Assert.True(authenticated);

			var increment = factory.Get<IncrementAchievementCommand>();
			// Two of three steps leaves HighScore in progress and not completed. The two frames
			// below let both async commands finish.
			increment.ExecuteAsync(Achievement.Type.HighScore, 2);
			var unlock = factory.Get<UnlockAchievementCommand>();
			bool unlocked = false;
			manager.AchievementUnlockedSignal.AddListenerOnce((ok, type) => unlocked = ok && type == Achievement.Type.LevelUp);
			unlock.ExecuteAsync(Achievement.Type.LevelUp);
			PlayerLoop.Run(2);

			var progressed = (PlayGamesAchievement) manager.GetAchievement(Achievement.Type.HighScore);
			Assert.Equal(2, progressed.currentSteps);
			Assert.False(progressed.completed);
			Assert.True(unlocked);
			Assert.True(manager.GetAchievement(Achievement.Type.LevelUp).completed);
		}
	}
}
