using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection;
using Alsanor.DiamondDash.CoreGame.MainMenu.GetLives;
using Alsanor.DiamondDash.CoreGame.MainMenu.Progression;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Services.SpinningWheel;
using TMPro;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class MainMenuTests : PlayerTest
	{
		private CommandFactory _factory;
		private IMainPlayer _player;

		/// <summary>A returning player (level 20, 2 of each boost) started through the launcher up to the main menu; the app's own command factory.</summary>
		private void Start(string server = "", string extra = "")
		{
			string device = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("ddu_device_id", device);
			PlayerPrefs.SetString("ddu_MainPlayerData", "{\"Data\":\"{\\\"_level\\\":20,\\\"_experience\\\":200000" + extra + "}\",\"FormatVersion\":1}");
			UseServerStandIn();
			// The server keeps the same player (the game's setup call reads it back).
			string state = "{\"user_id\":\"" + device + "\",\"level\":20,\"xp\":200000,\"bomb_boosts_delta\":2,\"time_boosts_delta\":2,\"color_boosts_delta\":2,\"hole_boosts_delta\":2,\"sort_boosts_delta\":2" + server + "}";
			using (var http = new System.Net.Http.HttpClient())
				http.PostAsync(Environment.GetEnvironmentVariable("HTTP_PROXY") + "/ios/merge_gamestate", new System.Net.Http.StringContent(state)).Result.EnsureSuccessStatusCode();
			Build<Alsanor.DiamondDash.Foundation.SpriteDatabase>(); // a scene object with the shared sprites
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				// The home scene's page slots.
				var home = Object.FindObjectOfType<NewHomeRoot>();
				if (home != null && Field<List<PageScene>>(home, "_pages").Count == 0)
					for (int i = 0; i < 5; i++) Field<List<PageScene>>(home, "_pages").Add(Build<PageScene>());
			};
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<MainMenuRoot>(), 1200));
			PlayerLoop.Run(120);
			var app = Object.FindObjectOfType<Alsanor.DiamondDash.Application>();
			_factory = Field<CommandFactory>(app, "_commandFactory");
			_player = _factory.Get<Probe>().Player;
		}

		private class Probe : BaseCommand
		{
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public IMainPlayer Player;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public Alsanor.DiamondDash.Foundation.Utils.Coroutines.CoroutineRunner Runner;
		}

		private static T Field<T>(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) return (T) f.GetValue(target);
			}
			throw new MissingFieldException(name);
		}

		private static void SetField(object target, string name, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(name);
		}

		/// <summary>A scene object the scene file holds: built inactive, its fields set, its other references blank, then woken.</summary>
		private static T Build<T>(Action<T> set = null) where T : MonoBehaviour
		{
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			set?.Invoke(c);
			SceneManager.FillReferences(c, go);
			go.SetActive(true);
			return c;
		}

		private static GameObject WithState<TState>() where TState : BoostEntryState
		{
			return Build<TState>().gameObject;
		}

		[Fact]
		public void PlayOpensBoostSelectionAndTheSelectedBoostsStartTheRound()
		{
			Start();
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				var root = Object.FindObjectOfType<BoostSelectionRoot>();
				if (root == null || Field<List<BoostEntry>>(root, "_boosterEntries").Count > 0) return;
				for (int i = 0; i < 5; i++)
				{
					Field<List<BoostEntry>>(root, "_boosterEntries").Add(Build<BoostEntry>(e =>
					{
						SetField(e, "_activeState", WithState<BoostEntryDefaultState>());
						SetField(e, "_lockState", WithState<BoostEntryLockedState>());
						SetField(e, "_notSelectableState", WithState<BoostEntryNotSelectableState>());
						SetField(e, "_deselectState", WithState<BoostEntryDeselectedState>());
						SetField(e, "_unselectedState", WithState<BoostEntryUnselectedState>());
					}));
				}
			};

			_factory.Get<ShowBoostSelectionAsyncCommand>().ExecuteAsync(TournamentMode.Weekly, false);
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<BoostSelectionRoot>(), 120));
			PlayerLoop.Run(60);
			var selection = SceneRoot.GetInstance<BoostSelectionRoot>();
			Assert.Equal(3, _player.LastSelectedBoostIndices.Count);

			Field<Button>(selection, "_playButton").onClick.Invoke();
			Assert.True(PlayerLoop.RunUntil(() => _player.GetBoost(BoostType.BaseType.SuperCube).Amount == 1, 600));
			Assert.Equal(1, _player.GetBoost(BoostType.BaseType.BlackHole).Amount);
			Assert.Equal(1, _player.GetBoost(BoostType.BaseType.ColorSplash).Amount);
			Assert.Equal(2, _player.GetBoost(BoostType.BaseType.MysticBomb).Amount);
		}
	
		/// <summary>Runs until the modal root is loaded, then until its command has configured and shown it.</summary>
		private static void Open<T>() where T : ModalSceneRoot
		{
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<T>(), 120));
			PlayerLoop.Run(60);
		}

		[Fact]
		public void GetLivesShowsTheNextLifeTimerOfAPlayerShortOfLivesAndCloses()
		{
			Start(",\"lifes_delta\":-2");
			Assert.Equal(3, _player.Lives.Amount);

			_factory.Get<ShowGetLivesAsyncCommand>().ExecuteAsync();
			Open<GetLivesRoot>();
			var root = SceneRoot.GetInstance<GetLivesRoot>();
			Assert.True(Field<GameObject>(root, "_waitTimerContainer").activeSelf);
			Assert.Equal("x5", Field<TextMeshProUGUI>(root, "_livePurchaseGoldAmountText").text);
			Assert.NotEqual("", Field<TextMeshProUGUI>(Field<CountdownTimerJoined>(root, "_countdownTimer"), "_hoursMinutesSecondsText").text);

			root.Dismiss();
			Assert.True(PlayerLoop.RunUntil(() => !SceneRoot.HasInstance<GetLivesRoot>(), 120));
		}

		[Fact]
		public void LevelUpShowsThePlayersLevelAndGoldBonusAndCloses()
		{
			Start();
			_factory.Get<Probe>().Runner.StartCoroutine(_factory.Get<ShowLevelUpAsyncCommand>().Run(_player.Level));
			Open<LevelUpRoot>();
			var root = SceneRoot.GetInstance<LevelUpRoot>();
			Assert.Equal("20", Field<TextMeshProUGUI>(root, "LevelNumberText").text);
			Assert.Equal("+" + GoldCalculator.CalculateGoldForLevel(20), Field<TextMeshProUGUI>(root, "GoldBonusText").text);

			Field<Button>(root, "_button").onClick.Invoke();
			Assert.True(PlayerLoop.RunUntil(() => !SceneRoot.HasInstance<LevelUpRoot>(), 120));
		}

		[Fact]
		public void RewardPopupShowsEachRewardAndCloses()
		{
			Start();
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				// The reward popup scene: a slot layout per reward count and the reward item prefab.
				var popup = Object.FindObjectOfType<RewardPopupRoot>();
				if (popup == null || Field<ItemState[]>(popup, "rewardStates").Length > 0) return;
				var states = Enumerable.Range(1, 4).Select(n => Build<ItemState>(st => st.items = Enumerable.Range(0, n).Select(k => new GameObject("Slot" + k).transform).ToArray())).ToArray();
				foreach (var st in states)
				{
					st.transform.SetParent(popup.transform, false);
					foreach (var slot in st.items) slot.SetParent(st.transform, false);
				}
				var item = Build<RewardItemController>();
				Field<RewardSprites>(item, "_rewardSprites").RewardSpriteMappings = Enum.GetValues(typeof(RewardType)).Cast<RewardType>().Select(r => new RewardSprites.RewardSpriteMapping { RewardType = r }).ToList();
				SetField(popup, "rewardStates", states);
				SetField(popup, "_rewardItemPrefab", item.gameObject);
			};

			_factory.Get<ShowRewardPopupAsyncCommand>().ExecuteAsync("Reward", "", new Dictionary<RewardType, int> { { RewardType.Coins, 100 }, { RewardType.Gold, 5 } });
			Open<RewardPopupRoot>();
			var root = SceneRoot.GetInstance<RewardPopupRoot>();
			var texts = root.GetComponentsInChildren<RewardItemController>(true).Select(c => Field<TextMeshProUGUI>(c, "_itemAmountText").text).ToArray();
			Assert.Equal(new[] { "x100", "x5" }, texts);

			root.Dismiss();
			Assert.True(PlayerLoop.RunUntil(() => !SceneRoot.HasInstance<RewardPopupRoot>(), 120));
		}
	}
}
