/*
 * Runs the real game from its launcher scene and drives main-menu features through the app's own
 * command factory. Scene objects that a scene file would hold are built in sceneLoaded handlers,
 * and those handlers are removed when the test is disposed. Start seeds a local save and the
 * server state, loads the launcher and waits for the main menu. It then keeps the factory and the
 * player for the test's later steps, so tests that use _factory must call Start first. A few
 * mission tests skip Start and work on a MissionsManager directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection;
using Alsanor.DiamondDash.CoreGame.MainMenu.GetLives;
using Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.CoreGame.MainMenu.Progression;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Settings;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu.Missions;
using Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Missions.Core;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services;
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
	public class MainMenuTests : PlayerTest, IDisposable
	{
		private CommandFactory _factory;
		/// <summary>
		/// The scene-load handlers this test subscribed. SceneManager.sceneLoaded is static, so any
		/// handler left subscribed would keep running in later tests.
		/// </summary>
		private readonly List<UnityEngine.Events.UnityAction<Scene, LoadSceneMode>> _handlers = new List<UnityEngine.Events.UnityAction<Scene, LoadSceneMode>>();

		/// <summary>Scene content this test builds on loading; removed after the test.</summary>
		private void OnSceneLoaded(UnityEngine.Events.UnityAction<Scene, LoadSceneMode> handler)
		{
			_handlers.Add(handler);
			SceneManager.sceneLoaded += handler;
		}

		void IDisposable.Dispose()
		{
			// Unsubscribes every recorded handler, then calls the inherited Dispose.
			foreach (var handler in _handlers) SceneManager.sceneLoaded -= handler;
			Dispose();
		}

		private IMainPlayer _player;

		/// <summary>A returning player (level 20, 2 of each boost, plus the given server figures) started through the launcher up to the main menu; the app's own command factory.</summary>
		private void Start(string server = "")
		{
			// A fresh device id for each test, 32 hex digits without dashes, so one test's server
			// state is never found by the next.
			string device = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("ddu_device_id", device);
			// The local save holds level 20 and 200000 experience as a string nested inside an
			// outer object with FormatVersion 1.
			PlayerPrefs.SetString("ddu_MainPlayerData", "{\"Data\":\"{\\\"_level\\\":20,\\\"_experience\\\":200000}\",\"FormatVersion\":1}");
			UseServerStandIn();
			// The server keeps the same player (the game's setup call reads it back).
			string state = "{\"user_id\":\"" + device + "\",\"level\":20,\"xp\":200000,\"bomb_boosts_delta\":2,\"time_boosts_delta\":2,\"color_boosts_delta\":2,\"hole_boosts_delta\":2,\"sort_boosts_delta\":2" + server + "}";
			using (var http = new System.Net.Http.HttpClient())
				http.PostAsync(Environment.GetEnvironmentVariable("HTTP_PROXY") + "/ios/merge_gamestate", new System.Net.Http.StringContent(state)).Result.EnsureSuccessStatusCode();
			Build<Alsanor.DiamondDash.Foundation.SpriteDatabase>(); // a scene object with the shared sprites
			OnSceneLoaded((scene, mode) =>
			{
				// The home scene's page slots.
				var home = Object.FindObjectOfType<NewHomeRoot>();
				// The count check fills the five page slots only once, even though the handler
				// runs on every later scene load.
				if (home != null && Field<List<PageScene>>(home, "_pages").Count == 0)
					for (int i = 0; i < 5; i++) Field<List<PageScene>>(home, "_pages").Add(Build<PageScene>());
			});
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);
			// Waits up to 1200 frames for the main menu root. The 120 frames after it let the menu
			// finish its start-up work.
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<MainMenuRoot>(), 1200));
			PlayerLoop.Run(120);
			var app = Object.FindObjectOfType<Alsanor.DiamondDash.Application>();
			// The private factory the Application uses, so commands built here share the app's
			// bindings.
			_factory = Field<CommandFactory>(app, "_commandFactory");
			_player = _factory.Get<Probe>().Player;
		}

		/// <summary>
		/// A command built only to read services out of the app's injector. The factory fills its
		/// fields on Get.
		/// </summary>
		private class Probe : BaseCommand
		{
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public IMainPlayer Player;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public SpinningWheelConfiguration Wheel;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public IMissionsManager Missions;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public Alsanor.DiamondDash.RegularEvents.IRegularEventsModel Events;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public Alsanor.DiamondDash.Foundation.Utils.Coroutines.CoroutineRunner Runner;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public ILifeRequestsService LifeRequests;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public Alsanor.DiamondDash.Services.Notifications.IPendingNotifications PendingNotifications;
			[Alsanor.DiamondDash.Foundation.Injection.Inject] public Alsanor.DiamondDash.Services.Achievements.IAchievementManager Achievements;
		}

		private static FieldInfo FieldOf(object target, string name)
		{
			// Walks up the type chain because GetField on a derived type does not return private
			// fields declared in its base classes.
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) return f;
			}
			// Reached only when no class in the chain declares the name.
			throw new MissingFieldException(name);
		}

		private static T Field<T>(object target, string name) { return (T) FieldOf(target, name).GetValue(target); }

		private static void SetField(object target, string name, object value) { FieldOf(target, name).SetValue(target, value); }

		/// <summary>A scene object the scene file holds: built inactive, its fields set, its other references blank, then woken.</summary>
		private static T Build<T>(Action<T> set = null) where T : MonoBehaviour
		{
			var go = new GameObject(typeof(T).Name);
			// Built inactive so that Awake and OnEnable wait until the fields are set. Activation
			// comes last, after the references are filled.
			go.SetActive(false);
			T c = go.AddComponent<T>();
			set?.Invoke(c);
			SceneManager.FillReferences(c, go);
			go.SetActive(true);
			return c;
		}

		/// <summary>
		/// The boost entry holds the state's GameObject, not the component.
		/// </summary>
		private static GameObject WithState<TState>() where TState : BoostEntryState
		{
			return Build<TState>().gameObject;
		}

		[Fact]
		public void PlayOpensBoostSelectionAndTheSelectedBoostsStartTheRound()
		{
			Start();
			OnSceneLoaded((scene, mode) =>
			{
				var root = Object.FindObjectOfType<BoostSelectionRoot>();
				// Leaves the scene alone if it has no selection root or its entries are already
				// filled, so a reload adds no duplicates.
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
			});

			_factory.Get<ShowBoostSelectionAsyncCommand>().ExecuteAsync(TournamentMode.Weekly, false);
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<BoostSelectionRoot>(), 120));
			PlayerLoop.Run(60);
			var selection = SceneRoot.GetInstance<BoostSelectionRoot>();
			// A returning player comes in with three boosts already selected.
			Assert.Equal(3, _player.LastSelectedBoostIndices.Count);

			Field<Button>(selection, "_playButton").onClick.Invoke();
			// Playing uses up one each of the three selected boosts, taking them from 2 to 1,
			// while MysticBomb, which is not selected, stays at 2.
			Assert.True(PlayerLoop.RunUntil(() => _player.GetBoost(BoostType.BaseType.SuperCube).Amount == 1, 600));
			Assert.Equal(1, _player.GetBoost(BoostType.BaseType.BlackHole).Amount);
			Assert.Equal(1, _player.GetBoost(BoostType.BaseType.ColorSplash).Amount);
			Assert.Equal(2, _player.GetBoost(BoostType.BaseType.MysticBomb).Amount);
		}
	
		/// <summary>Runs until the modal root is loaded, then until its command has configured and shown it.</summary>
		private static void Open<T>() where T : ModalSceneRoot
		{
			// Allows 120 frames for the scene to load, then 60 for its command to configure and
			// show it.
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<T>(), 120));
			PlayerLoop.Run(60);
		}

		[Fact]
		public void GetLivesShowsTheNextLifeTimerOfAPlayerShortOfLivesAndCloses()
		{
			// Applies a delta of -2 to the lives the player starts with; the next line expects 3
			// left, short of full.
			Start(",\"lifes_delta\":-2");
			Assert.Equal(3, _player.Lives.Amount);

			_factory.Get<ShowGetLivesAsyncCommand>().ExecuteAsync();
			Open<GetLivesRoot>();
			var root = SceneRoot.GetInstance<GetLivesRoot>();
			// The wait timer shows only for a player short of lives.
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
			// Starts the command's Run coroutine on the app's runner, passing the player's level,
			// instead of going through ExecuteAsync.
			_factory.Get<Probe>().Runner.StartCoroutine(_factory.Get<ShowLevelUpAsyncCommand>().Run(_player.Level));
			Open<LevelUpRoot>();
			var root = SceneRoot.GetInstance<LevelUpRoot>();
			Assert.Equal("20", Field<TextMeshProUGUI>(root, "LevelNumberText").text);
			Assert.Equal("+" + GoldCalculator.CalculateGoldForLevel(20), Field<TextMeshProUGUI>(root, "GoldBonusText").text);

			Field<Button>(root, "_button").onClick.Invoke();
			Assert.True(PlayerLoop.RunUntil(() => !SceneRoot.HasInstance<LevelUpRoot>(), 120));
		}

		private static List<RewardSprites.RewardSpriteMapping> AllRewardSprites()
		{
			// One mapping per reward type, with no sprite set, so a lookup by any reward type
			// finds an entry.
			return Enum.GetValues(typeof(RewardType)).Cast<RewardType>().Select(r => new RewardSprites.RewardSpriteMapping { RewardType = r }).ToList();
		}

		/// <summary>What the reward popup scenes hold: a slot layout per reward count and the reward item prefab.</summary>
		private void RewardPopupScene()
		{
			OnSceneLoaded((scene, mode) =>
			{
				// Picks a popup whose states are still empty, so a popup that has already been
				// filled is not filled again.
				var popup = Object.FindObjectsOfType<RewardPopupRoot>().FirstOrDefault(p => Field<ItemState[]>(p, "rewardStates").Length == 0);
				if (popup == null) return;
				// The n-th state gets n slots parented under it, so the states hold 1, 2, 3 and 4
				// slots.
				var states = Enumerable.Range(1, 4).Select(n => Build<ItemState>(st => st.items = Enumerable.Range(0, n).Select(k => { var slot = new GameObject("Slot" + k).transform; slot.SetParent(st.transform); return slot; }).ToArray())).ToArray();
				var item = Build<RewardItemController>();
				Field<RewardSprites>(item, "_rewardSprites").RewardSpriteMappings = AllRewardSprites();
				SetField(popup, "rewardStates", states);
				SetField(popup, "_rewardItemPrefab", item.gameObject);
			});
		}

		[Fact]
		public void RewardPopupShowsEachRewardAndCloses()
		{
			Start();
			RewardPopupScene();
			_factory.Get<ShowRewardPopupAsyncCommand>().ExecuteAsync("Reward", "", new Dictionary<RewardType, int> { { RewardType.Coins, 100 }, { RewardType.Gold, 5 } });
			Open<RewardPopupRoot>();
			var root = SceneRoot.GetInstance<RewardPopupRoot>();
			var texts = Field<ItemState[]>(root, "rewardStates").SelectMany(st => st.GetComponentsInChildren<RewardItemController>()).Select(c => Field<TextMeshProUGUI>(c, "_itemAmountText").text).ToArray();
			// Each amount reads as x followed by its count, in the order asserted here.
			Assert.Equal(new[] { "x100", "x5" }, texts);

			root.Dismiss();
			Assert.True(PlayerLoop.RunUntil(() => !SceneRoot.HasInstance<RewardPopupRoot>(), 120));
		}
	
		[Fact]
		public void SendDialogWithOnlyPreselectedFriendsSendsTheirLivesOnceAndCloses()
		{
			Start();
			var login = _factory.Get<PerformFacebookLoginProcessAsyncCommand>();
			_factory.Get<Probe>().Runner.StartCoroutine(login.Run());
			// Allows a very large frame budget for the login coroutine to report success.
			Assert.True(PlayerLoop.RunUntil(() => login.Successful, 100000));
			int sends = 0;
			// Counts every send result, so a duplicate send would show up as 2.
			_factory.Get<Probe>().LifeRequests.SendLifeRequestsResultSignal.AddListener(result => sends++);
			// With exceptions from the loop not thrown while the dialog runs, only the send count
			// decides the test.
			PlayerLoop.ThrowExceptions = false; // the dialog's cells are scene content
			_factory.Get<ShowMultiFriendSelectorAsyncCommand>().ExecuteAsync(MultiFriendSelectorType.Send, new[] { "100000000000002" });
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<MultiFriendSelectorRoot>(), 600));
			Assert.True(PlayerLoop.RunUntil(() => !SceneRoot.HasInstance<MultiFriendSelectorRoot>(), 6000));
			// Another 600 frames after closing give a late second send time to arrive before the
			// count is checked.
			PlayerLoop.Run(600);
			PlayerLoop.ThrowExceptions = true;
			Assert.Equal(1, sends);
		}

		[Fact]
		public void PopUpsCanBeShownAgainAfterAShowWithNoneDue()
		{
			Start();
			var pending = _factory.Get<Probe>().PendingNotifications;
			Coroutine show = pending.DisplayNotifications(); // none due: it ends at once
			Assert.NotSame(show, pending.DisplayNotifications()); // a later show runs anew
		}

		[Fact]
		public void SoundToggleIsKeptInUserSettings()
		{
			Start();
			_factory.Get<ShowSettingsAsyncCommand>().ExecuteAsync();
			Open<SettingsRoot>();
			var toggle = Field<Toggle>(SceneRoot.GetInstance<SettingsRoot>(), "_soundsToggle");
			Assert.True(toggle.isOn);

			// Changing the toggle is expected to store the setting at once. A fresh UserSettings
			// initialised afterwards must read the sound as off.
			toggle.isOn = false;
			var saved = new UserSettings();
			saved.Initialize();
			Assert.False(saved.SoundEnabled);
		}

		[Fact]
		public void AchievementsButtonOpensThePlatformsAchievements()
		{
			Start();
			_factory.Get<Probe>().Achievements.Authenticate(); // signed in to the platform
			_factory.Get<ShowSettingsAsyncCommand>().ExecuteAsync();
			Open<SettingsRoot>();
			bool shown = false;
			// Watches the log for the exact line written when the achievements UI is requested.
			Action<string, string, LogType> log = (message, stack, type) => shown |= message == "[GPGS stand-in] ShowAchievementsUI";
			UnityEngine.Application.logMessageReceived += log;
			SceneRoot.GetInstance<SettingsRoot>().OnAchievementsPressed();
			// Unsubscribed before the assert, so a failing test leaves no listener behind.
			UnityEngine.Application.logMessageReceived -= log;
			Assert.True(shown);
		}

		[Fact]
		public void GoldSpinLandsOnTheCalculatedSliceAndGrantsItsReward()
		{
			// Ten extra gold cover the two-gold spin.
			Start(",\"gold_delta\":10");
			OnSceneLoaded((scene, mode) =>
			{
				// The wheel scene: ten segments a wheel and the reward sprite table.
				var wheel = Object.FindObjectOfType<SpinningWheelRoot>();
				if (wheel == null) return;
				// Fills the sprite tables on the jackpot view and on both wheel controllers.
				Field<RewardSprites>(Field<SpinningWheelJackpotView>(wheel, "_jackpotView"), "_rewardSprites").RewardSpriteMappings = AllRewardSprites();
				foreach (string name in new[] { "_woodenWheelController", "_diamondWheelController" })
				{
					var controller = Field<SpinningWheelController>(wheel, name);
					// Each controller gets ten segments, and only once, because of the count
					// check.
					if (Field<List<SpinningWheelSegmentBehaviour>>(controller, "_wheelEntryList").Count > 0) continue;
					for (int i = 0; i < 10; i++) Field<List<SpinningWheelSegmentBehaviour>>(controller, "_wheelEntryList").Add(Build<SpinningWheelSegmentBehaviour>());
					Field<RewardSprites>(controller, "_rewardSprites").RewardSpriteMappings = AllRewardSprites();
				}
			});
			RewardPopupScene();
			var config = _factory.Get<Probe>().Wheel;
			// Reads the balances before the spin so each one can be compared as a difference.
			int coins = _player.Coins.Amount, gold = _player.Gold.Amount, lives = _player.Lives.Amount, bombs = _player.GetBoost(BoostType.BaseType.MysticBomb).Amount;

			_factory.Get<ShowSpinningWheelAsyncCommand>().ExecuteAsync(WheelType.WoodenWheel);
			Open<SpinningWheelRoot>();
			var wooden = Field<SpinningWheelController>(SceneRoot.GetInstance<SpinningWheelRoot>(), "_woodenWheelController");
			wooden.OnSpinButtonClicked(SpinningWheelSpinningType.SpendGold);
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<JackpotRewardPopupRoot>(), 1200));

			// Looks up the reward for the slice the controller aimed at. A null delta counts as
			// zero.
			var reward = config.GetRewardsDelta(WheelType.WoodenWheel, Field<int>(wooden, "_targetSlice"));
			Assert.Equal(coins + (reward.CoinsDelta ?? 0), _player.Coins.Amount);
			// A spend-gold spin costs two gold. For example, with 12 gold and a slice granting 5,
			// the expected balance is 12 - 2 + 5 = 15.
			Assert.Equal(gold - 2 + (reward.GoldDelta ?? 0), _player.Gold.Amount);
			Assert.Equal(lives + (reward.LivesDelta ?? 0), _player.Lives.Amount);
			Assert.Equal(bombs + (reward.BombBoostsDelta ?? 0), _player.GetBoost(BoostType.BaseType.MysticBomb).Amount);
		}
	
		[Fact]
		public void MissionsShowTheirProgressAndACompletedOneGrantsItsPoints()
		{
			Start();
			var missions = _factory.Get<Probe>().Missions;
			MissionModel easy = missions.ActiveMissions[MissionDifficulty.Easy], medium = missions.ActiveMissions[MissionDifficulty.Medium];
			// One step of progress on the medium mission, while the easy one is driven straight to
			// its goal.
			missions.ProgressTracker.TrackProgress(medium.MissionConfigModel.Type, 1);
			missions.ProgressTracker.TrackProgress(easy.MissionConfigModel.Type, easy.MissionConfigModel.Goal);
			Assert.True(easy.Completed);
			// Completing the easy mission grants its single point.
			Assert.Equal(1, missions.Points);

			OnSceneLoaded((scene, mode) =>
			{
				// The mission cards' reward sprites, one a difficulty.
				foreach (var state in Object.FindObjectsOfType<MissionStateController>()) SetField(state, "_rewardSprites", new[] { new Sprite(), new Sprite(), new Sprite() });
			});
			_factory.Get<Probe>().Runner.StartCoroutine(_factory.Get<ShowMissionsAsyncCommand>().Run());
			Open<MissionsRoot>();
			PlayerLoop.Run(60); // the progress tween
			var root = SceneRoot.GetInstance<MissionsRoot>();
			var easyDone = Field<MissionStateController>(Field<MissionContainerController>(root, "_easyMissionContainerController"), "_completedStateController");
			Assert.True(easyDone.gameObject.activeSelf);
			Assert.Equal("1", Field<TextMeshProUGUI>(easyDone, "_rewardAmount").text); // the easy reward, shown on the completed card
			var mediumView = Field<InProgressStateController>(Field<MissionContainerController>(root, "_mediumMissionContainerController"), "_inProgressStateController");
			Assert.True(mediumView.gameObject.activeSelf);
			// The medium card shows progress as count/goal, so after one step it reads 1/goal.
			Assert.Equal("1/" + medium.MissionConfigModel.Goal, Field<TextMeshProUGUI>(mediumView, "_progressText").text);
		}
	
		[Fact]
		public void ScoreResultShowsTheRoundsScoreAndItsRewards()
		{
			Start();
			OnSceneLoaded((scene, mode) =>
			{
				// The score bonus view on its container.
				var result = Object.FindObjectOfType<ScoreResultCommonRoot>();
				// Adds the bonus view only if its container lacks one, with its scene root and
				// references filled.
				if (result != null && result._scoreBonusContainer.GetComponent<ScoreBonus>() == null)
				{
					var bonus = result._scoreBonusContainer.AddComponent<ScoreBonus>();
					SetField(bonus, "_sceneRoot", result);
					SceneManager.FillReferences(bonus, result._scoreBonusContainer);
				}
			});
			var round = new IngameStatisticsModel
			{
				GameConfigurationModel = _factory.Get<Alsanor.DiamondDash.Commands.CreateGameConfigurationCommand>().Execute(TournamentMode.Weekly, new List<BoostType>(), false),
				Score = 100000, ScoreLevelBonus = 0.2f, ScoreWithLevelBonus = 120000, ObtainedCoins = 250, BaseExperience = 300, GainedBonusExperience = 60
			};

			_factory.Get<ShowScoreResultAsyncCommand>().ExecuteAsync(round);
			Open<ScoreResultCommonRoot>();
			var root = SceneRoot.GetInstance<ScoreResultCommonRoot>();
			var cue = Field<ScoreCueAnimation>(root, "_scoreCue");
			SetField(cue, "_scoreProgress", 1f); // where the result animation takes the score cue: the score with its level bonus
			// Called directly, as the animation event would call it; the 300 frames let the
			// counters run to their end.
			root.AnimateXPAndCoins(); // the animation's event
			PlayerLoop.Run(300);

			Assert.Equal(L.FormatNumber(120000), Field<TextMeshProUGUI>(cue, "_label").text);
			// A bonus of 0.2 shows as a percentage of 20.
			Assert.Equal(L.Format("ui_percentage", "20"), Field<TextMeshProUGUI>(root, "_scoreBonusTxt").text);
			Assert.Equal("250", Field<TextMeshProUGUI>(root, "_rewardCoinsTxt").text);
			Assert.Equal("360", Field<TextMeshProUGUI>(root, "_rewardExpTxt").text);
		}
	
		[Fact]
		public void ReplacingAMissionCanPickTheOtherMissionOfItsDifficulty()
		{
			// Each difficulty has two missions; the pick took the int Range overload (max excluded), so a replacement was always the first one.
			var missions = new MissionsManager();
			missions.Initialize();
			var picked = new HashSet<string>();
			// Twenty replacements of the easy mission; the set keeps the distinct ids picked.
			for (int i = 0; i < 20; i++) picked.Add(missions.ReplaceActiveMissionWithNewMission(missions.ActiveMissions[MissionDifficulty.Easy]).Id);

			// If the pick were an even choice between the two missions, a run that missed one of
			// them would have odds of about 2 in a million.
			Assert.Equal(new[] { "easy_explode_gems", "easy_play_rounds" }, picked.OrderBy(id => id));
		}

		[Fact]
		public void ProgressStopsAtTheGoalAndACompletedMissionGrantsItsPointsOnce()
		{
			var missions = new MissionsManager();
			missions.Initialize();
			MissionModel hard = missions.ActiveMissions[MissionDifficulty.Hard];
			int goal = hard.MissionConfigModel.Goal;

			missions.ProgressTracker.TrackProgress(hard.MissionConfigModel.Type, goal - 1);
			Assert.False(hard.Completed);
			// The second call at the goal must change neither the count nor the points.
			missions.ProgressTracker.TrackProgress(hard.MissionConfigModel.Type, goal);
			missions.ProgressTracker.TrackProgress(hard.MissionConfigModel.Type, goal);

			Assert.Equal(goal, hard.Count);
			// Completing the hard mission once grants 3 points, so any further grant would raise
			// this number.
			Assert.Equal(3, missions.Points);
		}

		[Fact]
		public void WheelRollsEachSliceByItsRarityWeight()
		{
			Start();
			var config = _factory.Get<Probe>().Wheel;
			var rewards = config.GetRewards(WheelType.DiamondWheel);
			// The sum of the rarity weights turns each weight into a share. For example, weights 3
			// and 1 give 0.75 and 0.25.
			float total = rewards.WheelRewards.Sum(r => rewards.GetProbabilityForRarity(r.Rarity));
			var counts = new int[rewards.WheelRewards.Count];
			for (int i = 0; i < 40000; i++) counts[config.RollRewardIndex(WheelType.DiamondWheel)]++;

			// With 40000 rolls the spread of a share is at most 0.0025, so the tolerance of 0.01
			// is four times that.
			for (int k = 0; k < counts.Length; k++) Assert.InRange(counts[k] / 40000f, rewards.GetProbabilityForRarity(rewards.WheelRewards[k].Rarity) / total - 0.01f, rewards.GetProbabilityForRarity(rewards.WheelRewards[k].Rarity) / total + 0.01f);
		}

		[Fact]
		public void EverySliceGrantsItsRewardToTheResourceItNames()
		{
			Start();
			var config = _factory.Get<Probe>().Wheel;
			foreach (WheelType wheel in new[] { WheelType.WoodenWheel, WheelType.DiamondWheel })
			{
				foreach (var slice in config.GetRewards(wheel).WheelRewards)
				{
					RewardType type = slice.GetRewardType(_factory.Get<Probe>().Events);
					// Picks how to read the resource a slice names. An unlisted type throws, which
					// fails the test.
					Func<long> amount = type switch
					{
						RewardType.Lives => () => _player.Lives.Amount, RewardType.Gold => () => _player.Gold.Amount, RewardType.Coins => () => _player.Coins.Amount,
						RewardType.Bomb => () => _player.GetBoost(BoostType.BaseType.MysticBomb).Amount, RewardType.Time => () => _player.GetBoost(BoostType.BaseType.TimeBonus).Amount,
						RewardType.Color => () => _player.GetBoost(BoostType.BaseType.ColorSplash).Amount, RewardType.Hole => () => _player.GetBoost(BoostType.BaseType.BlackHole).Amount,
						RewardType.Sort => () => _player.GetBoost(BoostType.BaseType.SuperCube).Amount,
						RewardType.DiamondSpin => () => _player.GetSpinningWheelInventory(WheelType.DiamondWheel).GetSpinTickets(),
						RewardType.UnlimitedLife => () => (long) (_player.Lives.UnlimitedEndDate ?? DateTime.UtcNow).Subtract(DateTime.UtcNow).TotalSeconds,
						_ => throw new InvalidOperationException(type.ToString())
					};
					long before = amount();
					_player.ExecuteTransaction(new SpinningWheelRewardsTransaction(slice.RewardsDelta));
					// A tolerance of one covers the unlimited-life figure, which is truncated to
					// whole seconds at two moments.
					Assert.InRange(amount() - before, slice.GetRewardValue() - 1, slice.GetRewardValue() + 1);
				}
			}
		}
	}
}
