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
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;

namespace Tests
{
	public class ServicesTests : PlayerTest
	{
		private class Game
		{
			[Inject] public CommandFactory Factory;
			[Inject] public CoroutineRunner Runner;
			[Inject] public IMainPlayer MainPlayer;
			[Inject] public IFacebookManager Facebook;
			[Inject] public ILifeRequestsService LifeRequests;
			[Inject] public IBackend Backend;
			[Inject] public IImageCacheService ImageCache;
		}

		/// <summary>Starts the application from its launcher scene against the server stand-in and takes its injector's services.</summary>
		private static Game Start()
		{
			UseServerStandIn();
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);
			PlayerLoop.Run(120);
			PlayerLoop.ThrowExceptions = true;
			var game = new Game();
			UnityEngine.Object.FindObjectOfType<Alsanor.DiamondDash.Application>().Inject(game);
			return game;
		}

		private static void Run(Game game, IEnumerator routine)
		{
			bool done = false;
			game.Runner.StartCoroutine(Then(routine, () => done = true));
			Assert.True(PlayerLoop.RunUntil(() => done, 100000));
		}

		private static IEnumerator Then(IEnumerator routine, Action after)
		{
			yield return routine;
			after();
		}

		[Fact]
		public void FacebookLoginMergesTheUserAndLoadsItsData()
		{
			Game game = Start();
			var login = game.Factory.Get<PerformFacebookLoginProcessAsyncCommand>();
			Run(game, login.Run());
			Assert.True(login.Successful);
			PlayerLoop.Run(120);
			Assert.True(game.Facebook.IsLoggedIn);
			Assert.Equal(Facebook.Unity.FB.StandInUserId, game.Backend.GetUserId());
			Assert.Equal("Player " + Facebook.Unity.FB.StandInUserId, game.Facebook.MainUser.Name);
			Assert.Equal(new[] { "100000000000002" }, game.Facebook.GetFacebookFriendIds());
			Assert.True(game.ImageCache.HasSprite(FacebookManager.GetImageCacheIdForUser("100000000000002")));
			Assert.True(game.LifeRequests.InboxData.HasRequests());
		}

		[Fact]
		public void LivesAreAskedSentAndAcceptedFromTheInbox()
		{
			Game game = Start();
			Run(game, game.Factory.Get<PerformFacebookLoginProcessAsyncCommand>().Run());
			var friends = new List<string> { "100000000000002" };
			var ask = game.Factory.Get<FacebookAskLivesCommand>();
			Run(game, ask.Run(friends));
			Assert.True(ask.Result.IsSuccess);
			Assert.Equal(LifeRequestType.AskForLife, ask.Result.LifeRequestType);
			var send = game.Factory.Get<FacebookSendLivesCommand>();
			Run(game, send.Run(friends));
			Assert.Equal(friends, send.Result.Recipients);

			Run(game, game.Factory.Get<FacebookRefreshInboxCommand>().Run());
			List<LifeRequest> inbox = game.LifeRequests.InboxData.LifeRequestList;
			Assert.Equal("100000000000002", Assert.Single(inbox).senderFacebookUserId);
			int lives = game.MainPlayer.Lives.Amount;
			var accept = game.Factory.Get<FacebookConsumeLivesCommand>();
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
			var injector = new Injector(null);
			injector.Bind(new GameObject("Runner").AddComponent<CoroutineRunner>());
			var manager = new AchievementManager();
			injector.Bind<IAchievementManager>(manager);
			var factory = new CommandFactory(injector);
			manager.Initialize();
			string highScore = Achievement.AchievementMapping[Achievement.Type.HighScore];
			string levelUp = Achievement.AchievementMapping[Achievement.Type.LevelUp];
			PlayGamesPlatform.Instance.Achievements.Add(new PlayGamesAchievement { id = highScore, totalSteps = 3 });
			PlayGamesPlatform.Instance.Achievements.Add(new PlayGamesAchievement { id = levelUp });
			bool authenticated = false;
			manager.AuthenticateSignal.AddListenerOnce(ok => authenticated = ok);
			manager.Authenticate();
			Assert.True(authenticated);

			var increment = factory.Get<IncrementAchievementCommand>();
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
