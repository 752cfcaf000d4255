using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Achievements;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ServicesTests : PlayerTest
	{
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
