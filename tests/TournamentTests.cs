/*
 * Checks the weekly, global and team battle tournaments through their models, end-of-round
 * commands and show commands, against the in-process server. Start loads the launcher with
 * rethrowing off, then injects a Game holder and initializes the player, the three tournament
 * models, achievements, tracking and features in turn. After that it fetches game state with
 * GameSetupUpdateCommand. Round builds round statistics. OnLoaded patches scene fields as scenes
 * load, and Open shows a modal and then dismisses it. Field reads private fields by reflection,
 * and ReportRound posts a score as another user. Several tests move the server's tournament to its
 * end and then refresh a model to see the results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.Models;
using System.Linq;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Commands.GlobalTournament;
using Alsanor.DiamondDash.Commands.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.JustUnlocked;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.UserProfile;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsOverview;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsUpgrade;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.JackpotInfo;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Unlocked;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.ProfileInfo;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Commands.TeamBattle;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Transitions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class TournamentTests : PlayerTest
	{
		/// <summary>
		/// Besides the services, it takes the Injector itself, so Restarted can wire a fresh model
		/// the same way as the running one.
		/// </summary>
		private class Game
		{
			[Inject] public CommandFactory Factory;
			[Inject] public CoroutineRunner Runner;
			[Inject] public IMainPlayer MainPlayer;
			[Inject] public GameFeatures Features;
			[Inject] public WeeklyTournamentModel Wt;
			[Inject] public GlobalTournamentModel Gt;
			[Inject] public TeamBattleConfiguration TbConfiguration;
			[Inject] public TeamBattleModel Tb;
			[Inject] public TournamentTracking Tracking;
			[Inject] public IFacebookManager Facebook;
			[Inject] public IAchievementManager Achievements;
			[Inject] public Alsanor.DiamondDash.Backend.IBackend Backend;
			[Inject] public Injector Injector;
		}

		/// <summary>Starts the application against the server stand-in. Its start command stops yet at the missions settings (not in Resources), so the subsystems the tournaments stand on are then initialized here in that command's order, and the game state is taken from the server.</summary>
		private Game Start()
		{
			UseServerStandIn();
			PlayerPrefs.SetString("ddu_device_id", Guid.NewGuid().ToString("N")); // a server player of its own
			// Exceptions raised while the start command stops partway would otherwise fail the
			// test during the launch frames. Rethrowing is switched back on right after.
			PlayerLoop.ThrowExceptions = false;
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);
			PlayerLoop.Run(120);
			PlayerLoop.ThrowExceptions = true;
			var game = new Game();
			UnityEngine.Object.FindObjectOfType<Alsanor.DiamondDash.Application>().Inject(game);
			// These calls follow the start command's order, starting with the main player.
			game.MainPlayer.Initialize();
			game.Wt.Initialize();
			game.Gt.Initialize();
			game.TbConfiguration.Initialize();
			game.Tb.Initialize();
			game.Achievements.Initialize();
			game.Tracking.Initialize();
			game.Features.Initialize();
			// Runs after every model is initialized. Tests that need the signed-in player's own
			// state run it again after logging in.
			Run(game, game.Factory.Get<GameSetupUpdateCommand>().Run());
			return game;
		}

		private static void Run(Game game, IEnumerator routine)
		{
			Run(game.Runner, routine);
		}

		/// <summary>
		/// Builds just enough statistics for an end-of-round command. The configuration has the
		/// given tournament mode, normal game mode, no boosts, default gem and diamond settings and
		/// all five flags false. Only the level-bonus score is set.
		/// </summary>
		private static IngameStatisticsModel Round(TournamentMode mode, int score)
		{
			var configuration = new GameConfigurationModel(mode, GameMode.Normal, default(IngameUsedGemColors), new List<BoostType>(), default(IngameDiamondTypes), false, false, false, false, false);
			return new IngameStatisticsModel { GameConfigurationModel = configuration, ScoreWithLevelBonus = score };
		}

		[Fact]
		public void WeeklyEndOfRoundReportsTheScore()
		{
			Game game = Start();
			// The new score is 1200 above the current week highscore, so it must replace it, and
			// the new device player ranks first.
			int score = game.MainPlayer.WeekHighscore + 1200;
			var eor = game.Factory.Get<WtEndOfRoundUpdateCommand>();
			Run(game, eor.Run(Round(TournamentMode.Weekly, score)));
			Assert.True(eor.Successful);
			Assert.Equal(score, game.MainPlayer.WeekHighscore);
			Assert.Equal(1, game.Wt.GetMainPlayerRank());
		}

		[Fact]
		public void GlobalQualificationPlacesThePlayerInALeagueAndTheRoundRaisesTheScore()
		{
			Game game = Start();
			Assert.Equal(GlobalTournamentModel.GtState.NeedsQualification, game.Gt.GetState());
			// Wait turns the Coroutine the model returns into an IEnumerator for Run. Qualifying
			// with 900 puts the player in Bronze with that score, and the 1500 round then replaces
			// it.
			Run(game, Wait(game.Gt.RequestQualification(900)));
			Assert.Equal(GlobalTournamentModel.GtState.Active, game.Gt.GetState());
			Assert.Equal(GlobalTournamentLeague.Bronze, game.Gt.League);
			Assert.Equal(900, game.Gt.MainPlayerGtModel.BackendUserData.Score);

			var eor = game.Factory.Get<GtEndOfRoundUpdateCommand>();
			Run(game, eor.Run(Round(TournamentMode.GlobalTournament, 1500)));
			Assert.True(eor.Successful);
			Assert.Equal(1500, game.Gt.MainPlayerGtModel.BackendUserData.Score);
			Assert.Equal(1, game.Gt.GetMainPlayerRank());
		}

		[Fact]
		public void AFailedGlobalQualificationCanBeRequestedAgain()
		{
			Game game = Start();
			// A one-shot local listener answers the next request with status 200 and an unparsable
			// body, so qualification does not take and the state stays NeedsQualification.
			AnswerNextRequestWith("not json!");
			Run(game, Wait(game.Gt.RequestQualification(900)));
			Assert.Equal(GlobalTournamentModel.GtState.NeedsQualification, game.Gt.GetState());
			// AnswerNextRequestWith moved HTTP_PROXY to its listener. This points it back at the
			// in-process server, whose port is reused rather than restarted.
			UseServerStandIn();
			Run(game, Wait(game.Gt.RequestQualification(900)));
			Assert.Equal(GlobalTournamentModel.GtState.Active, game.Gt.GetState());
		}

		[Fact]
		public void TeamBattleSetupThenTheRoundEntersTheBattleAndAddsToTheTeamScore()
		{
			Game game = Start();
			Run(game, Wait(game.Facebook.Login()));
			Run(game, Wait(game.Tb.RefreshModelFromBackend()));
			int score = game.Tb.GetTeam(TeamBattleTeam.Color.Blue).GetScore() + 2000;

			IngameStatisticsModel round = Round(TournamentMode.TeamBattle, score);
			// Round sets only the level-bonus score, so the team-bonus score is filled in here
			// with the same value.
			round.ScoreWithTBCharmAndTeamBonus = score;
			var eor = game.Factory.Get<TbEndOfRoundUpdateCommand>();
			Run(game, eor.Run(round));
			Assert.True(eor.Successful);
			Assert.Equal(TeamBattleModel.State.Active, game.Tb.GetState());
			Assert.Equal(TeamBattleTeam.Color.Blue, game.Tb.GetMainPlayerTeamColor());
			Assert.Equal(score, game.Tb.GetTeam(TeamBattleTeam.Color.Blue).GetScore());
			Assert.Equal(1, game.Tb.GetMainPlayerRank());
		}

		[Fact]
		public void WeeklyFriendsScoresAreRankedWithThePlayers()
		{
			Game game = Start();
			Run(game, Wait(game.Facebook.Login()));
			int friendScore = game.MainPlayer.WeekHighscore + 500;
			ReportRound("100000000000002", friendScore); // the friend who plays, from the friend's own device
			Run(game, game.Factory.Get<SynchronizeBackendAsyncCommand>().Run(true)); // as after the login: the friends, then the tournaments
			var ranked = game.Wt.GetAllSortedPlayerModels();
			// Ranking is by week highscore, highest first. The friend is 500 points ahead, so the
			// friend is rank 1 and the player rank 2.
			Assert.Equal(new[] { friendScore, game.MainPlayer.WeekHighscore }, ranked.Select(p => p.BackendPlayerData.WeekHighscore));
			Assert.Equal(new[] { 1, 2 }, ranked.Select(p => p.Rank));
			Assert.Equal(2, game.Wt.GetMainPlayerRank());
		}

		[Fact]
		public void WeeklyEndOfTournamentShowsLastWeeksRanking()
		{
			Game game = Start();
			Run(game, Wait(game.Facebook.Login()));
			Run(game, game.Factory.Get<SynchronizeBackendAsyncCommand>().Run(true));
			Run(game, game.Factory.Get<GameSetupUpdateCommand>().Run()); // the signed-in player's own week
			ReportRound("100000000000002", game.MainPlayer.WeekHighscore + 500);
			// Ends the week on the server for this user, so the refresh reports results and
			// ShouldShowEoT turns true.
			BackendServer.Program.Current.EndWeeklyTournament(game.Backend.GetUserId());
			Run(game, Wait(game.Wt.RefreshModelFromBackend()));
			Assert.True(game.Wt.ShouldShowEoT());

			new GameObject("SpriteDatabase").AddComponent<Alsanor.DiamondDash.Foundation.SpriteDatabase>(); // the scenes' sprite holder
			// When the results scene loads, each of the four cell prefabs gets a
			// WTEoTCellContainer wired to its children. Each also gets a sprite mapping with one
			// entry per TournamentCellType, so rows can be built.
			OnLoaded<WTEndOfTournamentRoot>(root =>
			{
				foreach (string prefab in new[] { "_top3MainPlayerCellContainerPrefab", "_top3FriendCellContainerPrefab", "_top3EmptyWTEoTCellContainerPrefab", "_restMainPlayerCellContainerPrefab" })
				{
					var cell = Field<GameObject>(root, prefab).AddComponent<WTEoTCellContainer>();
					SceneManager.FillReferences(cell, cell.gameObject);
					Field<TournamentCellSprites>(cell, "_cellSprites").TournamentCellSpriteMappings = Enum.GetValues<TournamentCellType>().Select(t => new TournamentCellSprites.TournamentCellSpriteMapping { CellType = t }).ToList();
				}
			});
			game.Runner.StartCoroutine(game.Factory.Get<ShowWtEndOfTournamentAsyncCommand>().Run());
			// The rows are read through private fields only once the root's transition has reached
			// Show.
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.GetInstance<WTEndOfTournamentRoot>()?.TransitionState == SceneTransition.Show, 100000));
			var cells = Field<Transform>(SceneRoot.GetInstance<WTEndOfTournamentRoot>(), "_cellsContainer").GetComponentsInChildren<WTEoTCellContainer>(true);
			// Three rows: the friend first, then the player, then an empty cell whose name text is
			// null.
			Assert.Equal(new[] { "#1", "#2", "#3" }, cells.Select(c => Field<TMPro.TextMeshProUGUI>(c, "_rankingTxt").text));
			Assert.Equal(new[] { "Player 100000000000002", game.Facebook.MainUser.Name, null }, cells.Select(c => Field<UnityEngine.UI.Text>(c, "_playerName").text));
			// Dismissing the screen leads the model's TournamentResults back to null.
			SceneRoot.GetInstance<WTEndOfTournamentRoot>().Dismiss();
			Assert.True(PlayerLoop.RunUntil(() => game.Wt.TournamentResults == null, 100000));
		}

		[Fact]
		public void GlobalEndOfTournamentPromotesAndGrantsThePlaceRewards()
		{
			Game game = Start();
			Run(game, Wait(game.Gt.RequestQualification(900)));
			int gold = game.MainPlayer.Gold.Amount;
			BackendServer.Program.Current.EndGlobalTournament(game.Backend.GetUserId());
			Run(game, Wait(game.Gt.RefreshModelFromBackend()));
			Assert.Equal(GlobalTournamentModel.GtState.TournamentEndedShowResults, game.Gt.GetState());
			// With a qualification score of 900 and the tournament ended, the player is promoted
			// from Bronze to Silver.
			Assert.Equal(GlobalTournamentModel.Result.Promoted, game.Gt.GetEndOfTournamentResultStatus());
			Assert.Equal(GlobalTournamentLeague.Silver, game.Gt.League);

			// The results scene gets one league mapping per league value when it loads; Open then
			// shows the screen and dismisses it.
			OnLoaded<GTEndOfTournamentRoot>(root => Field<GlobalTournamentLeagueDataMappings>(root, "_gtLeagueDataMapping").LeagueDataMappings = Leagues());
			Open<GTEndOfTournamentRoot>(game, game.Factory.Get<ShowGtEndOfTournamentAsyncCommand>().Run());
			// Closing the results screen returns the tournament to Active.
			Assert.Equal(GlobalTournamentModel.GtState.Active, game.Gt.GetState());
			// The place reward shows only after a further game setup fetch: 30 gold more than the
			// amount read before the tournament ended.
			Run(game, game.Factory.Get<GameSetupUpdateCommand>().Run());
			Assert.Equal(gold + 30, game.MainPlayer.Gold.Amount);
		}

		[Fact]
		public void TeamBattleClaimGrantsTheJackpotToTheWinners()
		{
			Game game = Start();
			Run(game, Wait(game.Facebook.Login()));
			Run(game, Wait(game.Tb.RefreshModelFromBackend()));
			var eor = game.Factory.Get<TbEndOfRoundUpdateCommand>();
			// The 5000 round enters the team battle. The jackpot is taken before the battle ends
			// so the claim can be compared against it.
			Run(game, eor.Run(Round(TournamentMode.TeamBattle, 5000)));
			TeamBattleJackpot jackpot = game.Tb.CalculateTotalJackpot();
			int gold = game.MainPlayer.Gold.Amount, coins = game.MainPlayer.Coins.Amount;

			BackendServer.Program.Current.EndTeamBattle(game.Backend.GetUserId());
			Run(game, Wait(game.Tb.RefreshModelFromBackend()));
			Assert.Equal(TeamBattleModel.State.TournamentWonShowResults, game.Tb.GetState());
			// Showing the won results screen pays out the jackpot's gold and coins and returns the
			// battle to NeedsQualification.
			Open<TbEndOfTournamentRoot>(game, game.Factory.Get<ShowTbEndOfTournamentAsyncCommand>().Run());
			Assert.Equal(gold + jackpot.Gold, game.MainPlayer.Gold.Amount);
			Assert.Equal(coins + jackpot.Coins, game.MainPlayer.Coins.Amount);
			Assert.Equal(TeamBattleModel.State.NeedsQualification, game.Tb.GetState());
		}

		[Theory]
		[InlineData(TournamentMode.Weekly, typeof(WeeklyTournamentRoot))]
		[InlineData(TournamentMode.GlobalTournament, typeof(GlobalTournamentRoot))]
		[InlineData(TournamentMode.TeamBattle, typeof(TeamBattleRoot))]
		public void EachTournamentPageOpensThroughTheShowCommand(TournamentMode mode, Type page)
		{
			Game game = Start();
			OnLoaded<AllTournamentsRoot>(root =>
			{
				root.TournamentIcons = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() }; // the three modes' icons and pages
				for (int i = 0; i < 3; i++) Field<List<PageScene>>(root, "_pages").Add(new GameObject("Page" + i).AddComponent<PageScene>());
			});
			// The global page's league animation gets a clip with five events at times 0 through
			// 4.
			OnLoaded<GlobalTournamentRoot>(root => Field<Animation>(root, "_leagueAnimation").clip = new AnimationClip { name = "leagues", events = Enumerable.Range(0, 5).Select(i => new AnimationEvent { time = i }).ToArray() });
			game.Runner.StartCoroutine(game.Factory.Get<ShowTournamentAsyncCommand>().Run(mode));
			// The root is looked up by the page Type given in InlineData.
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.GetInstance(page) != null, 100000));
		}

		[Fact]
		public void EachTournamentModalOpensThroughItsOwnCommand()
		{
			Game game = Start();
			Run(game, Wait(game.Facebook.Login()));
			Run(game, Wait(game.Gt.RequestQualification(900)));
			Run(game, Wait(game.Tb.RefreshModelFromBackend()));
			// Login, qualification, a team battle refresh and a 1000 round give each modal below
			// the data it reads.
			Run(game, game.Factory.Get<TbEndOfRoundUpdateCommand>().Run(Round(TournamentMode.TeamBattle, 1000)));
			// One empty charm configuration fills all four charm slots of the overview.
			var charm = new CharmsOverviewRoot.CharmConfiguration();
			OnLoaded<GTRewardsInfoRoot>(root => Field<GlobalTournamentLeagueDataMappings>(root, "_globalTournamentLeagueDataMappings").LeagueDataMappings = Leagues());
			OnLoaded<GtUserProfileRoot>(root =>
			{
				Field<GlobalTournamentLeagueDataMappings>(root, "_globalTournamentLeagueDataMappings").LeagueDataMappings = Leagues();
				// The profile screen's flag dropdown gets one country entry. Its avatar dropdown
				// gets a Dropdown component and one avatar entry per ProfileImage value.
				Field<GlobalTournamentFlags>(Field<GlobalTournamentFlagsDropdown>(root, "_flagsDropdown"), "_gtFlags").Entries.Add(new GlobalTournamentFlags.Entry { CountryCode = "de" });
				var avatars = Field<PlayerAvatarDropdown>(root, "_avatarDropdown");
				avatars.gameObject.AddComponent<UnityEngine.UI.Dropdown>();
				Field<GlobalTournamentAvatarMapping>(avatars, "_globalTournamentAvatarMapping").Entries = Enum.GetValues<ProfileImage>().Select(p => new GlobalTournamentAvatarMapping.Entry { ProfileImage = p }).ToList();
			});

			// Each modal is opened and closed in turn. Open fails the test if one does not reach
			// Show, or does not go away, within 100000 frames.
			Open<GtJustUnlockedRoot>(game, () => game.Runner.StartCoroutine(game.Factory.Get<ShowGtJustUnlockedAsyncCommand>().Run()));
			Open<GtUserProfileRoot>(game, () => game.Factory.Get<ShowGtUserProfileAsyncCommand>().ExecuteAsync(game.Gt.MainPlayerGtModel));
			Open<GTRewardsInfoRoot>(game, () => game.Factory.Get<ShowGTRewardsInfoAsyncCommand>().ExecuteAsync(game.Gt.League, game.Gt.GlobalTournamentRewards.GetRewardsForLeague(game.Gt.League.Value)));
			Open<TbUnlockedRoot>(game, () => game.Runner.StartCoroutine(game.Factory.Get<ShowTbUnlockedAsyncCommand>().Run()));
			Open<JackpotInfoRoot>(game, () => game.Factory.Get<ShowJackpotInfoAsyncCommand>().ExecuteAsync(game.Tb.CalculateTotalJackpot()));
			Open<CharmsOverviewRoot>(game, () => game.Factory.Get<ShowCharmsOverviewAsyncCommand>().ExecuteAsync(new CharmsOverviewRoot.Configuration { DailyCharm = charm, RoundCharm = charm, BoostCharm = charm, TeamBonusCharm = charm }));
			// Every charm starts at level 0, so the upgrade screen compares the current levels
			// against zero.
			var before = new Dictionary<TeamBattleCharm, int> { { TeamBattleCharm.Daily, 0 }, { TeamBattleCharm.Round, 0 }, { TeamBattleCharm.Boost, 0 } };
			Open<CharmsUpgradeRoot>(game, () => game.Factory.Get<ShowUpgradedCharmsAsyncCommand>().ExecuteAsync(before)); // the round's daily charm reached level 1
			// Shows the first player in the sorted weekly list with a blank sprite.
			Open<WTProfileInfoRoot>(game, () => game.Factory.Get<ShowWTProfileInfoAsyncCommand>().ExecuteAsync(game.Wt.GetAllSortedPlayerModels()[0], new Sprite()));
		}

		[Fact]
		public void GlobalTournamentKeepsItsShownScreensAndLeagueAcrossARestart()
		{
			Game game = Start();
			// A fresh player may see the just-unlocked screen. Once it has been shown, a model
			// rebuilt from saved data no longer offers it.
			Assert.True(game.Gt.CanShowJustUnlocked());
			Open<GtJustUnlockedRoot>(game, game.Factory.Get<ShowGtJustUnlockedAsyncCommand>().Run());
			Assert.False(Restarted(game).CanShowJustUnlocked());

			// Qualification is kept too: the rebuilt model is Active in Bronze.
			Run(game, Wait(game.Gt.RequestQualification(900)));
			GlobalTournamentModel restarted = Restarted(game);
			Assert.Equal(GlobalTournamentModel.GtState.Active, restarted.GetState());
			Assert.Equal(GlobalTournamentLeague.Bronze, restarted.League);
		}

		/// <summary>The model as the next start of the game builds it, from what this one saved.</summary>
		private static GlobalTournamentModel Restarted(Game game)
		{
			var model = new GlobalTournamentModel();
			// Gets the running model's dependencies from the app's injector; Initialize then reads
			// what the running model saved.
			game.Injector.Inject(model);
			model.Initialize();
			return model;
		}

		/// <summary>Supplies scene content the scene stand-in leaves blank, once the screen's scene is loaded.</summary>
		private static void OnLoaded<T>(Action<T> fill) where T : MonoBehaviour
		{
			// The handler stays subscribed after the call. The set makes fill run only once per
			// root instance, even when later scenes load while that root is still alive.
			var filled = new HashSet<T>();
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				// FindObjectOfType returns null until T's scene is loaded, so loads of other
				// scenes do nothing here.
				T root = UnityEngine.Object.FindObjectOfType<T>();
				if (root != null && filled.Add(root)) fill(root);
			};
		}

		/// <summary>Runs a screen's Show command until its scene root is up, then dismisses it.</summary>
		private static void Open<T>(Game game, IEnumerator show) where T : ModalSceneRoot
		{
			// Wrapped in a lambda so the routine starts only when the other overload calls show.
			Open<T>(game, () => game.Runner.StartCoroutine(show));
		}

		private static void Open<T>(Game game, Func<Coroutine> show) where T : ModalSceneRoot
		{
			show();
			// The wait for Show, the dismissal and the wait for the root to be gone make sure the
			// next Open starts with no modal up.
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.GetInstance<T>()?.TransitionState == SceneTransition.Show, 100000));
			SceneRoot.GetInstance<T>().Dismiss();
			Assert.True(PlayerLoop.RunUntil(() => SceneRoot.GetInstance<T>() == null, 100000));
		}

		private static List<GlobalTournamentLeagueDataMappings.LeagueDataMapping> Leagues()
		{
			// One mapping per league value, with every other field left at its default.
			return Enum.GetValues<GlobalTournamentLeague>().Select(l => new GlobalTournamentLeagueDataMappings.LeagueDataMapping { League = l }).ToList();
		}

		private static T Field<T>(object owner, string name)
		{
			// Walks up the base classes, because GetField does not return private fields declared
			// on a base type. The cast throws if the field's value is not a T.
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				if (field != null) return (T)field.GetValue(owner);
			}
			// Reached only when no class in the chain declares the name.
			throw new MissingFieldException(name);
		}

		private static void ReportRound(string userId, int score)
		{
			// Posts a round straight to the server's /game/eor at the HTTP_PROXY address, as if
			// the given user had played it. It blocks on Result and throws unless the status is a
			// success.
			using (var http = new System.Net.Http.HttpClient())
			{
				var body = new System.Net.Http.StringContent("{\"user_id\":\"" + userId + "\",\"score\":" + score + "}");
				http.PostAsync(Environment.GetEnvironmentVariable("HTTP_PROXY") + "/game/eor", body).Result.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Turns a started Coroutine into an IEnumerator, so Run can chain it through Then.
		/// </summary>
		private static IEnumerator Wait(Coroutine coroutine)
		{
			yield return coroutine;
		}
	}
}
