using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.GoldDust;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using PuzzleCore;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class IngameTests : PlayerTest
	{
		private Alsanor.DiamondDash.Foundation.Injection.Injector _app;
		private CommandFactory _factory;

		// What the Ingame scene holds: its keyed prefabs ("Type:key,key" as the PrefabLoader callers ask for them) and the views that register themselves.
		private const string Prefabs = "EntityView:Gem BoostIconSpriteView:TimeBonusBoostIcon OneTimeAnimationEffectView:GemExplosion,GemBombExplosionEffect,FiremodeExplosionEffect,LoveBurstDiamondExplosion,SuperNovaExplosionEffect "
			+ "FlyingComponentEffect:GoldDust,FrenzyCoin,ColorSplashBoostIconEffect ReadyGoIntroView+TextMeshProUGUI:IntroTexts OutroTextsView+TextMeshProUGUI:OutroTexts LastHurrayOutroView+TextMeshProUGUI:LastHurrayTexts "
			+ "GemHighlightEffectView:GemHighlight,LuckyGemHighlight DDExplosionView:DDExplosion LuckyGlimmerPrologView:LuckyGemPrologFrame ShowAvailableGemSetView:ShowAvailableGemSet "
			+ "BoostSpawnEffectView:BoostSpawnEffect TutorialPandaView:FirstTutorial GemSpriteView:TutorialGem SpriteAnim:LaserCollision LaserDiamondCenterEffectView:LaserDiamondCenterEffect "
			+ "LaserDiamondLaserBeamView:LaserBeam PlasmaBallEffectView:PlasmaBallEffect LoveBurstDiamondParticleSystemView:LoveBurstDiamondParticleSystem "
			+ "BlackHoleBoostTriggerEffectGemView:BlackHoleBoostTriggerEffectEntity LineObjectConnector:BlackHoleBoostTriggerEffectFlashView "
			+ "SuperNovaBlackHoleBoostTriggerEffectView:SuperNovaEffect ColorSplashBoostTriggerEffectView:ColorSplashBoostTriggerEffect "
			+ "GameObject:SpawningDiamond,TripleFireMeteorVertical,FlyingGoldBarIcon,MeteorVertical,BlackHoleBoostTriggerHoleEffect,TimeBonusBoostTriggerEffect"
			+ " SpriteRenderer:BoardFrameDefault,FiremodeFrame,FadeOutBoardOverlay";
		private static readonly string[] Views = { "BoardView", "TeamBattleIntro", "ScoreViewHandler", "DiamondMeterViewHandler", "MagicFireBorderView", "TimerView", "EnterPauseMenuView" };

		private static System.Type Type(string name)
		{
			return new[] { typeof(PrefabLoader).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes()).First(t => t.Name == name);
		}

		/// <summary>A placeholder carrying the type ("Type+Part": its object parts carry Part), its serialized references filled before it wakes,
		/// each frame animation with one frame.</summary>
		private static Component Blank(string type, string name, Transform parent)
		{
			var types = type.Split('+');
			var go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(parent, false);
			var c = types[0] == "GameObject" ? go.transform : go.AddComponent(Type(types[0]));
			SceneManager.FillReferences(c, go);
			foreach (Transform part in go.transform) foreach (var extra in types.Skip(1)) part.gameObject.AddComponent(Type(extra));
			var sets = typeof(SpriteAnim).GetField("_animationSets", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (var anim in go.GetComponentsInChildren<SpriteAnim>(true))
			{
				var set = System.Array.CreateInstance(sets.FieldType.GetElementType(), 1);
				set.SetValue(JsonUtility.FromJson("{\"AnimationName\":\"\",\"AnimSprites\":[null]}", sets.FieldType.GetElementType()), 0);
				sets.SetValue(anim, set);
			}
			go.SetActive(true);
			return c;
		}

		private static void BuildScene(Scene scene, LoadSceneMode mode)
		{
			foreach (var paged in Object.FindObjectsOfType<PagedSceneRoot>())
			{
				var pages = (List<PageScene>)typeof(PagedSceneRoot).GetField("_pages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(paged);
				if (pages.Count == 0) pages.Add((PageScene)Blank("PageScene", "Page", paged.transform));
			}
			if (scene.name != "Ingame") return;
			var holder = new GameObject("Prefabs");
			var store = Blank("GameObject", "Store", holder.transform).gameObject;
			store.SetActive(false);
			var list = Prefabs.Split(' ').Select(e => e.Split(':')).SelectMany(e => e[1].Split(',').Select(key => new PrefabCollection.PrefabKeyValue { Key = key, Prefab = Blank(e[0], key, store.transform).gameObject }));
			typeof(PrefabCollection).GetField("_availablePrefabs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(holder.AddComponent<PrefabCollection>(), list.ToArray());
			// The loader's cache and the static proxies hold the prefabs of an earlier test's scene.
			((System.Collections.IDictionary)typeof(PrefabLoader).GetField("pool", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
			foreach (var f in typeof(PrefabLoader).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)).Where(f => typeof(IProxy).IsAssignableFrom(f.FieldType)))
			{
				var proxy = (IProxy)f.GetValue(null);
				if (PrefabCollection.Instance.HasKey(proxy.assetId)) proxy.SetAsset(PrefabCollection.ObjectByKey(proxy.assetId).GetComponent(proxy.type));
			}
			PuzzleCore.AssetLoader.LoadLater<EntityView>("Entities/Spawner").SetAsset((EntityView)Blank("EntityView", "Spawner", store.transform)); // a Resources prefab
			foreach (var view in Views) Blank(view, view, null);
		}

		/// <summary>A returning player on the main menu (as StartTests) starts a round through LoadIngameAsyncCommand with the chosen boosts.</summary>
		private void StartRound(params BoostType[] boosts)
		{
			PlayerPrefs.SetString("ddu_device_id", System.Guid.NewGuid().ToString("N"));
			PlayerPrefs.SetString("ddu_MainPlayerData", "{\"Data\":\"{\\\"_level\\\":3,\\\"_experience\\\":2000}\",\"FormatVersion\":1}");
			UseServerStandIn();
			PrefabLoader.loadProxiesImmediately = true;
			PuzzleCore.Injector.ClearAll();
			SceneManager.sceneLoaded -= BuildScene;
			SceneManager.sceneLoaded += BuildScene;
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<MainMenuRoot>(), 1200));
			_app = ((ApplicationContext)typeof(Alsanor.DiamondDash.Application).GetField("_context", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<Alsanor.DiamondDash.Application>())).Injector;
			_factory = _app.Get<CommandFactory>();
			var config = _factory.Get<CreateGameConfigurationCommand>().Execute(TournamentMode.Weekly, boosts.ToList(), false);
			_factory.Get<LoadIngameAsyncCommand>().ExecuteAsync(config);
			Assert.True(PlayerLoop.RunUntil(() => PuzzleCore.Injector.Has<DiamondDashFlow>() && PuzzleCore.Injector.Get<DiamondDashFlow>().IsPlaying, 1200));
			var grid = Get<PuzzleCore.Grid>();
			Assert.True(PlayerLoop.RunUntil(() => !Get<MoveSystem>().HasMovingEntities && grid.items.Cast<Entity>().Count(e => e != null) == grid.size.x * (grid.size.y - 1), 600));
		}

		private static T Get<T>()
		{
			return PuzzleCore.Injector.Get<T>();
		}

		/// <summary>A finger put down on the gem, as the screen reports it to the board's input.</summary>
		private static void Tap(Entity gem)
		{
			TouchInput.touches.Add(new TouchItem { position = Get<BoardView>().boardCamera.WorldToScreenPoint(Get<BoardView>().transform.TransformPoint(new Vector3(gem.gridPosition.x, gem.gridPosition.y, 0))) });
		}

		[Fact]
		public void TappedGroupIsRemovedAndScoredAsTheCalculatorSays()
		{
			StartRound();
			var group = Get<GemSystem>().GetOrCreateGemGroups().Values.OrderBy(g => g.Items.Length).First();
			var score = Get<ScoreSystem>();
			int expected = score.Score + score.CreateCalculator<BaseGemGroupCalculator>().Process(group.Items.Length);

			Tap(group.Items[0]);
			PlayerLoop.Run(3);

			Assert.All(group.Items, e => Assert.DoesNotContain(e, Get<PuzzleCore.Grid>().items.Cast<Entity>()));
			Assert.Equal(expected, score.Score);
		}

		[Fact]
		public void RoundEndsWhenItsTimeRunsOutAndTheEndOfRoundCallAndScoreResultFollow()
		{
			StartRound();
			var group = Get<GemSystem>().GetOrCreateGemGroups().Values.First();
			Tap(group.Items[0]);
			PlayerLoop.Run(3);
			int score = Get<ScoreSystem>().Score;
			var time = Get<TimeBasedObjectiveSystem>();
			Assert.False(PlayerLoop.RunUntil(() => time.Time.CountdownAndBonusTimeInSeconds <= 0, 60 * 30)); // still playing half a minute on

			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.HasInstance<ScoreResultCommonRoot>(), 60 * 90));
			Assert.True(PlayerLoop.RunUntil(() => _app.Get<IMainPlayer>().WeekHighscore > 0, 600));
			Assert.Equal(score, _app.Get<IMainPlayer>().WeekHighscore); // the server stand-in's answer to the end-of-round call
		}

		[Fact]
		public void ChosenTimeBonusBoostAddsItsTimeWhenItsGroupIsTapped()
		{
			StartRound(BoostType.TimeBonus());
			var boosts = Get<Alsanor.DiamondDash.CoreGame.Ingame.Boosts.BoostSystem>();
			Assert.True(PlayerLoop.RunUntil(() => boosts.SpawnedBoosts.Count > 0, 60 * 20));
			var time = Get<TimeBasedObjectiveSystem>();
			float left = time.Time.CountdownAndBonusTimePrecise;

			Tap(Get<GemSystem>().GemGroups[boosts.SpawnedBoosts.Keys.First()].Items[0]);
			PlayerLoop.Run(3);

			Assert.InRange(time.Time.CountdownAndBonusTimePrecise - left, 1.9f, 2f);
		}

		// The portrait set of DefaultBalanceDataGenerator.
		private static readonly BalanceData Portrait = new BalanceData
		{
			ScoreForRemovedGem = 120, ScoreBigGroupMultiplier = 4f, ScoreMediumGroupMultiplier = 2f, ScoreSmallGroupMultiplier = 1f,
			BoostBombMultiplier = 10, MagicFireMultiplier = 3.5f, SpecialGemMultiplier = 9f, GoldDustMultiplier = 0.65f, FrenzyCoinMultiplier = 2f,
		};

		// As ScoreSystem.CreateCalculator hands the round's balance data to a new calculator.
		private static IScoreCalculator Calculator<T>(BalanceData data) where T : IScoreCalculator, new()
		{
			IScoreCalculator calculator = new T();
			calculator.ApplyBalanceData(data);
			return calculator;
		}

		[Fact]
		public void GemGroupScoreFollowsTheSizeTiersAndFireModeOverridesThem()
		{
			var gems = Calculator<BaseGemGroupCalculator>(Portrait);
			Assert.Equal(360, gems.Process(3));   // small: 120 * 3 * 1
			Assert.Equal(960, gems.Process(4));   // medium from GemSystem.MinSizeMidGemGroup
			Assert.Equal(1680, gems.Process(7));
			Assert.Equal(3840, gems.Process(8));  // big from GemSystem.MinSizeBigGemGroup
			Assert.Equal(1260, gems.Process(3, CalculationMode.FireMode));
			Assert.Equal(3360, gems.Process(8, CalculationMode.FireMode)); // fire replaces the big tier
		}

		[Fact]
		public void DiamondsToGoldMissionBalanceScoresNoGems()
		{
			var gems = Calculator<BaseGemGroupCalculator>(new MissionDiamondsToGoldDataGenerator().Process());
			Assert.Equal(0, gems.Process(8));
			Assert.Equal(0, gems.Process(8, CalculationMode.FireMode));
		}

		[Fact]
		public void ModeCalculatorsRoundAsTheirRulesSay()
		{
			Assert.Equal(1080, Calculator<DiamondCalculator>(Portrait).Process(1));
			Assert.Equal(38, Calculator<DiamondCalculator>(new BalanceData { ScoreForRemovedGem = 10, SpecialGemMultiplier = 1.25f }).Process(3));
			Assert.Equal(7, Calculator<FrenzyCoinGemGroupCalculator>(new BalanceData { FrenzyCoinMultiplier = 2.3f }).Process(3)); // up
			Assert.Equal(0, Calculator<GoldDustGemGroupCalculator>(new BalanceData { GoldDustMultiplier = 0.45f }).Process(1)); // nearest
			Assert.Equal(7, Calculator<GoldDiamondGroupCalculator>(Portrait).Process(7));
			GoldDustGemGroupCalculator.ConvertScoreToGoldDustScore(250, out float rest, out int dust);
			Assert.Equal(2, dust);
			Assert.Equal(0.5f, rest, 3);
		}
	}
}
