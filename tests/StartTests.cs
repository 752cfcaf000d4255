using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class StartTests : PlayerTest
	{
		[Fact]
		public void LauncherBringsUpTheMainMenuWithTheSavedPlayerState()
		{
			// A player saved on this device at level 3 (a new player at level 1 gets the welcome tutorial round first).
			PlayerPrefs.SetString("ddu_MainPlayerData", "{\"Data\":\"{\\\"_level\\\":3,\\\"_experience\\\":2000}\",\"FormatVersion\":1}");
			UseServerStandIn();
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);

			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<MainMenuRoot>(), 1200));
			Assert.NotNull(Object.FindObjectOfType<Alsanor.DiamondDash.Application>());
		}
	}
}
