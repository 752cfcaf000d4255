/*
 * Drives the puzzle board headless through the engine's own in-level systems. Start sets up the
 * injector bindings, the scene views and the menu-side services. It builds a Level from row
 * strings and runs Core.InitLevel inside Run, which pumps PlayerLoop frames until the coroutine
 * ends. Each test then calls Play, feeds touches through Tap, and advances frames until Settled or
 * another condition holds. Row strings are read top row first, and the grid gains one row of
 * spawners above them, so a three-row layout yields height 4. The configuration and spawnEntries
 * fields must be set before Start, which reads them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Missions.Core;
using Alsanor.DiamondDash.Services;
using PuzzleCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Grid = PuzzleCore.Grid;
using MetaInjector = Alsanor.DiamondDash.Foundation.Injection.Injector;

namespace Tests
{
	public class BoardTests : PlayerTest
	{
		/// <summary>
		/// Taken from the injector in Start just before InitLevel; read by every test and by
		/// Settled.
		/// </summary>
		private Grid grid;

		/// <summary>
		/// When null, Start spawns every enabled gem colour at equal weight; a test sets it before
		/// Start to control which colours refill the board.
		/// </summary>
		private List<SpawningSet.Entry> spawnEntries;

		/// <summary>
		/// Read by Start; a test may replace it before calling Start, as the Mystic Bomb test does
		/// to enable that boost.
		/// </summary>
		private GameConfigurationModel configuration = GameScenario.CreateBasicGameConfiguration();

		/// <summary>
		/// Joins the engine as the Ingame scene does: the scene's BoardView, the menu-side services the
		/// in-level systems reach (bound as Application.BindApplication binds them), the level config
		/// and score system as IngameRoot and DiamondDashFlow.DoInitialize set them, then Core.InitLevel.
		/// </summary>
		private IEnumerator Start(params string[] items)
		{
			// Clears earlier bindings first, so objects bound by a previous test do not carry over
			// into this one.
			PuzzleCore.Injector.ClearAll();
			PrefabLoader.loadProxiesImmediately = false;
			PuzzleCore.Injector.Bind<ViewFactory, HeadlessViewFactory>();
			SceneView<BoardView>();
			new GameObject("Score").AddComponent<ScoreViewHandler>();

			// The menu-side injector is built by hand: both Inject calls come after all four
			// bindings, and features.Initialize after its injection.
			var meta = new MetaInjector(null);
			var features = new GameFeatures();
			var missions = new MissionsManager();
			meta.Bind<IMainPlayer>(new MainPlayer());
			meta.Bind<GameFeatures>(features);
			meta.Bind<IMissionsManager>(missions);
			meta.Bind<IMissionPurchasesManager>(new MissionPurchasesManager());
			meta.Inject(features);
			meta.Inject(missions);
			features.Initialize();
			// Handing meta to the proxy is how the in-level systems reach the menu-side services
			// bound above.
			PuzzleCore.Injector.Get<MetagameIngameInjectionProxy>().Injector = meta;

			var config = PuzzleCore.Injector.Get<LevelConfigModel>();
			config.ConfigureWithGameConfiguration(configuration);
			var score = PuzzleCore.Injector.Get<ScoreSystem>();
			// Balance data is generated before Configure, so scoring is set up from the level
			// config's balance data.
			score.GenerateBalanceData(config.BalanceData);
			score.Configure(true, config.MetagameConfiguration.Mode);

			// Default spawn set: one entry per colour whose flag is true, with the colour's enum
			// value as configuration, weight 10, min 0 and max -1; five enabled colours give five
			// entries of equal weight.
			var entries = spawnEntries ?? config.EnabledGemColors.Where(c => c.Value).Select(c => new SpawningSet.Entry
				{ definition = "o", configuration = ((int)c.Key).ToString(), weight = 10, min = 0, max = -1 }).ToList();
			// Width is the number of '|'-separated cells in the first row string and height the
			// number of strings, so "o1|o2|o3" three times gives 3 × 3. With no strings the
			// config's size is used and items stays null. Every cell uses spawning set 0.
			var level = new Level
			{
				id = "test", active = true, width = items.Length > 0 ? items[0].Split('|').Length : config.Width,
				height = items.Length > 0 ? items.Length : config.Height, items = items.Length > 0 ? items : null,
				spawningSets = new List<SpawningSet> { new SpawningSet { id = 0, entries = entries } },
				additionalConfig = new Dictionary<string, string>()
			};
			// The grid is fetched before InitLevel is yielded, so the tests hold the same instance
			// the level fills.
			grid = PuzzleCore.Injector.Get<Grid>();
			yield return PuzzleCore.Injector.Get<Core>().InitLevel(level);
		}

		/// <summary>
		/// Adds T to a new inactive object, fills its serialized references, then activates it, so
		/// the component wakes with its references already set.
		/// </summary>
		private static void SceneView<T>() where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			SceneManager.FillReferences(go.AddComponent<T>(), go);
			go.SetActive(true);
		}

		/// <summary>
		/// Runs the routine on a fresh CoroutineRunner, wrapped by Then to set done when it ends,
		/// and pumps up to 600 frames; the test fails if the routine is still running after that.
		/// </summary>
		private void Run(IEnumerator routine)
		{
			var done = false;
			new GameObject("Runner").AddComponent<Alsanor.DiamondDash.Foundation.Utils.Coroutines.CoroutineRunner>().StartCoroutine(Then(routine, () => done = true));
			Assert.True(PlayerLoop.RunUntil(() => done, 600));
		}

		/// <summary>Starts play as DiamondDashFlow.HandleFlow does once the intro is over.</summary>
		private void Play()
		{
			PuzzleCore.Injector.Get<Core>().StartLevel();
			PuzzleCore.Injector.Get<Round>().playing = true;
		}

		/// <summary>A finger put down on the cell, as the screen reports it to TapperGemGroupHandler.</summary>
		private void Tap(int x, int y)
		{
			// Cell (x, y) is taken as the world point (x, y, 0) and projected through the board
			// camera, so the touch lands at that cell's position.
			var camera = PuzzleCore.Injector.Get<BoardView>().boardCamera;
			TouchInput.touches.Add(new TouchItem { position = camera.WorldToScreenPoint(new Vector3(x, y, 0)) });
		}

		private bool Settled()
		{
			// True once nothing moves and every cell below the spawner row holds an entity, that
			// is width × (height − 1): 3 × 3 = 9 on a 3 × 4 grid.
			return !PuzzleCore.Injector.Get<MoveSystem>().HasMovingEntities && grid.items.Cast<Entity>().Count(e => e != null) == grid.size.x * (grid.size.y - 1);
		}

		[Fact]
		public void LevelLayoutIsReadIntoTheGridWithSpawnersAbove()
		{
			// Strings run top to bottom, so "o1|o2|o3" is y = 2 and "o2|o3|o1" is y = 0.
			Run(Start("o1|o2|o3", "o4|o|o5", "o2|o3|o1"));
			// Three layout rows plus one row of spawners give height 4.
			Assert.Equal(new IntVector2(3, 4), grid.size);
			Assert.Equal(EntityColor.Red, grid.items[0, 2].color); // the first line is the top row
			Assert.Equal(EntityColor.Red, grid.items[2, 0].color);
			Assert.NotEqual(EntityColor.Random, grid.items[1, 1].color); // smart assignment colours "o"
			// y = 3 is the spawner row added above the three layout rows.
			Assert.All(Enumerable.Range(0, 3), x => Assert.Equal("Spawner", grid.fields[x, 3].type));
			// Every placed item records spawning set 0, the only set in Start's level.
			Assert.All(grid.items.Cast<Entity>().Where(e => e != null), e => Assert.Equal(0, e.spawnedBy));
		}

		[Fact]
		public void TappedGroupIsRemovedAndTheColumnRefillsByTrickling()
		{
			// Colour 1 sits at (0,0), (0,1), (0,2) and (1,0): a group of four that reaches the
			// tapped cell (1,0).
			Run(Start("o1|o2|o3", "o1|o3|o2", "o1|o1|o2"));
			Play();
			var group = new[] { grid.items[0, 0], grid.items[0, 1], grid.items[0, 2], grid.items[1, 0] };
			var stay = grid.items[2, 2];
			// (1,1) holds colour 3 and sits directly over (1,0), which the group frees.
			var above = grid.items[1, 1];
			Tap(1, 0);
			// Waits first for the group to leave the grid, then for the refill to settle, so the
			// checks below see the final layout.
			Assert.True(PlayerLoop.RunUntil(() => group.All(g => !grid.items.Cast<Entity>().Contains(g)), 120));
			Assert.True(PlayerLoop.RunUntil(Settled, 600));
			Assert.Same(stay, grid.items[2, 2]);
			Assert.Same(above, grid.items[1, 0]); // fell into the freed cell
			Assert.DoesNotContain(grid.items[0, 2], group); // new gems spawned on top
		}
	
		[Fact]
		public void MysticBombOnATappedGroupRemovesTheGemsAroundIt()
		{
			// Replaced before Start so the level is configured with the Mystic Bomb boost.
			configuration = new GameConfigurationModel(GameMode.Normal, new List<BoostType> { BoostType.MysticBomb() }, IngameDiamondTypes.None);
			// The prefab collection is filled through its private field while its object is
			// inactive, so the icon prefab is already there when the collection wakes.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			var collection = prefabs.AddComponent<PrefabCollection>();
			typeof(PrefabCollection).GetField("_availablePrefabs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(collection, new[] { new PrefabCollection.PrefabKeyValue { Key = "MysticBombBoostIcon", Prefab = new GameObject("MysticBombBoostIcon") } });
			prefabs.SetActive(true);
			// The colour-1 row "o1|o1|o1|o4" is the third string, so the group is (0,1), (1,1) and
			// (2,1).
			Run(Start("o1|o2|o3|o4", "o2|o3|o4|o5", "o1|o1|o1|o4", "o3|o4|o5|o3"));
			Play();
			PlayerLoop.Run(2);
			var gems = PuzzleCore.Injector.Get<GemSystem>();
			gems.GetOrCreateGemGroups();
			GemGroup group;
			Assert.True(gems.IsPartOfGemGroup(grid.items[0, 1], out group));
			var handler = PuzzleCore.Injector.Get<BoostHandler>();
			Assert.True(handler.SpawnBoost(PuzzleCore.Injector.Get<BoostSystem>().GetBoostByBaseType(BoostType.BaseType.MysticBomb), group));
			// Hit cells are the full rows directly above (y = 2) and below (y = 0) the group's
			// three cells, plus its right neighbour (3,1). Spared cells are the diagonals past the
			// group's end and a cell on the top row.
			var hit = new[] { grid.items[0, 2], grid.items[1, 2], grid.items[2, 2], grid.items[0, 0], grid.items[1, 0], grid.items[2, 0], grid.items[3, 1] };
			var spared = new[] { grid.items[3, 2], grid.items[3, 0], grid.items[0, 3] };
			Tap(1, 1);
			PlayerLoop.Run(3);
			var onBoard = grid.items.Cast<Entity>().ToList();
			// The group's own gems must be gone too, checked together with the hit cells.
			Assert.All(hit.Concat(group.Items), e => Assert.DoesNotContain(e, onBoard));
			Assert.All(spared, e => Assert.Contains(e, onBoard));
		}
	
		[Fact]
		public void WithNoGroupLeftOneGemIsRecolouredIntoAGroup()
		{
			// No three touching gems share a colour here, only pairs such as (0,0) and (0,1), both
			// colour 1.
			Run(Start("o1|o2|o3|o4", "o3|o4|o1|o2", "o1|o2|o3|o4", "o1|o4|o5|o2"));
			foreach (var e in grid.items.Cast<Entity>().Where(e => e != null))
			{
				e.view = new GameObject("Gem").AddComponent<EntityView>(); // the views ViewFactory gives gems in the scene
				e.view.entity = e;
			}
			var before = grid.items.Cast<Entity>().ToList();
			Play();
			var gems = PuzzleCore.Injector.Get<GemSystem>();
			// Polls up to 10 frames for the group at (0,0) to reach three gems, which only a
			// recolouring can bring about on this layout.
			Assert.True(PlayerLoop.RunUntil(() => gems.AssembleGemGroup(grid.items[0, 0]).Size() >= 3, 10));
			Assert.Equal(before, grid.items.Cast<Entity>().ToList()); // recoloured in place
			// One of the cells touching the (0,0)–(0,1) pair has turned Red, the colour "o1" reads
			// as, joining it into a group of three.
			Assert.Contains(EntityColor.Red, new[] { grid.items[1, 0].color, grid.items[1, 1].color, grid.items[0, 2].color });
		}
	
		[Fact]
		public void TappedPairIsNoGroupAndStays()
		{
			// The only touching colour-1 gems are (0,0) and (1,0) on the bottom row; (0,2) is
			// colour 1 as well but does not touch them.
			Run(Start("o1|o2|o3|o5|o4", "o3|o2|o1|o5|o4", "o1|o1|o2|o5|o4"));
			Play();
			var before = grid.items.Cast<Entity>().ToList();
			Tap(0, 0);
			// Thirty frames give any removal time to happen; the grid must then be unchanged
			// entity for entity.
			PlayerLoop.Run(30);
			Assert.Equal(before, grid.items.Cast<Entity>().ToList());
		}

		[Fact]
		public void RefillSpawnsOnlyColoursWithWeight()
		{
			// Colour 3 has weight 0 and colour 4 weight 10, so every gem the refill spawns is
			// expected to be colour 4.
			spawnEntries = new List<SpawningSet.Entry>
			{
				new SpawningSet.Entry { definition = "o", configuration = "3", weight = 0, min = 0, max = -1 },
				new SpawningSet.Entry { definition = "o", configuration = "4", weight = 10, min = 0, max = -1 },
			};
			// Column 0 is colour 1 from top to bottom, a group of three whose removal empties the
			// whole column.
			Run(Start("o1|o2|o3", "o1|o3|o2", "o1|o2|o3"));
			Play();
			Tap(0, 0);
			// Without these frames, Settled could already hold on the untouched board before the
			// tap is handled.
			PlayerLoop.Run(2);
			Assert.True(PlayerLoop.RunUntil(Settled, 600));
			Assert.All(Enumerable.Range(0, 3), y => Assert.Equal(EntityColor.Yellow, grid.items[0, y].color)); // the emptied column is all new
		}
	}
}
