using System;
using System.Collections.Generic;

namespace Alsanor.DiamondDash.CoreGame
{
	using Alsanor.DiamondDash.Services;
	using Foundation.Injection;
	using CoreGame.Models;
	using MainPlayer;
	using RegularEvents;
	using RegularEvents.Enum;

	/// <summary>
	/// Builds a new GameConfigurationModel using. Simplifies passing parameters.
	/// </summary>
	public class GameConfigurationBuilder
	{
		#region Dependencies

		[Inject]
		private GameFeatures _gameFeatures;

		[Inject]
		private IRegularEventsModel _regularEvents;

		#endregion

		#region Fields

		private TournamentMode _tournamentMode;
		/// <summary>
		/// Stays null unless SetUsedBoosts is called, and Build passes it through unchanged.
		/// </summary>
		private List<BoostType> _usedBoosts;
		private bool _isTutorial;
		private bool _isLuckyGame;
		private int _tbBlueScore;
		private int _tbRedScore;

		#endregion

		#region Constructor

		/// <summary>
		/// Private so that instances come only from Create, which injects the dependencies that
		/// Build reads.
		/// </summary>
		private GameConfigurationBuilder()
		{
		}

		/// <summary>
		/// Creates a new game configuration model builder
		/// </summary>
		/// <param name="injector">Injector used to inject dependencies.</param>
		public static GameConfigurationBuilder Create(Injector injector)
		{
			GameConfigurationBuilder builder = new GameConfigurationBuilder();
			// Fills _gameFeatures and _regularEvents. Build dereferences both.
			injector.Inject(builder);
			return builder;
		}

		#endregion

		/// <summary>
		/// Sets the active tournament mode
		/// </summary>
		/// <returns>The configuration builder.</returns>
		/// <param name="tournamentMode">Tournament mode.</param>
		public GameConfigurationBuilder SetTournamentMode(TournamentMode tournamentMode)
		{
			_tournamentMode = tournamentMode;
			return this;
		}

		/// <summary>
		/// Sets the boosts that are used and in which order to show them.
		/// </summary>
		/// <returns>The configuration builder.</returns>
		/// <param name="usedBoosts">Used boosts.</param>
		public GameConfigurationBuilder SetUsedBoosts(List<BoostType> usedBoosts)
		{
			// Keeps the caller's list by reference. EnsureConsistency on the built model removes
			// items from this same list.
			_usedBoosts = usedBoosts;
			return this;
		}

		/// <summary>
		/// Sets that the game is a tutorial
		/// </summary>
		/// <returns>The configuration builder.</returns>
		public GameConfigurationBuilder SetIsTutorial()
		{
			// One-way. Once called, the builder has no way to clear the flag.
			_isTutorial = true;
			return this;
		}

		/// <summary>
		/// Sets that the game is a lucky game
		/// </summary>
		/// <param name="isLuckyGame">If set to <c>true</c> is lucky game.</param>
		public GameConfigurationBuilder SetIsLuckyGame(bool isLuckyGame)
		{
			_isLuckyGame = isLuckyGame;
			return this;
		}

		/// <summary>
		/// adds all accumulated team battle scores to the model 
		/// </summary>
		/// <param name="blueScore">the blue team scrore</param>
		/// <param name="redScore">the red team scrore</param>
		/// <returns>The game configuration model builder.</returns>
		public GameConfigurationBuilder SetTeamBattleInformation(int blueScore, int redScore)
		{
			// Both scores default to 0 when this is not called.
			_tbBlueScore = blueScore;
			_tbRedScore = redScore;
			return this;
		}

		/// <summary>
		/// Builds the GameConfigurationModel.
		/// </summary>
		/// <returns>The game configuration model.</returns>
		public GameConfigurationModel Build()
		{
			// Feature unlocks and events are read when Build runs, not when the setters run. Two
			// Build calls can therefore differ.
			bool fireModeAvailable = _gameFeatures.IsUnlocked(GameFeature.Firemode);
			bool luckyGemAvailable = _gameFeatures.IsUnlocked(GameFeature.LuckyGem);
			bool lastHurrayEnabled = _gameFeatures.IsUnlocked(GameFeature.LastHurrah);

			IngameDiamondTypes diamondTypes = GameScenario.CreateDiamondTypesAvailableFromMetagame(_gameFeatures, _regularEvents);
			bool moreLuckyEventActive = _regularEvents.IsEventActive(RegularEventType.MoreLuckyGems);

			// The builder always uses GameMode.Normal and all gem colors. Blue score comes before
			// red in the argument order.
			return new GameConfigurationModel(_tournamentMode, GameMode.Normal, IngameUsedGemColors.All, _usedBoosts, diamondTypes, fireModeAvailable, luckyGemAvailable, moreLuckyEventActive, lastHurrayEnabled, _isTutorial, _isLuckyGame, _tbBlueScore, _tbRedScore);
		}
	}

	/// <summary>
	/// Model containing all configuration options for the game match.
	/// </summary>
	public class GameConfigurationModel
	{
		/// <summary>
		/// Create a base default configuration used in Tournaments
		/// </summary>
		/// <param name="mode">Game mode.</param>
		/// <param name="lastHurrayOutro">If set to <c>true</c> last hurray outro.</param>
		/// <param name="isTutorial">If set to <c>true</c> is tutorial.</param>
		public GameConfigurationModel (GameMode mode, List<BoostType> boostTypes, IngameDiamondTypes diamondTypes, bool lastHurrayOutro = false, bool isTutorial = false)
		{
			// Tournament defaults: Weekly mode, all colors, fire mode, lucky gem and the
			// more-lucky event off. IsLuckyGame and both team scores stay false and 0.
			TournamentMode = TournamentMode.Weekly;
			Mode = mode;
			EnabledGemColors = IngameUsedGemColors.All;
			EnabledBoosts = boostTypes;

			EnabledDiamondTypes = diamondTypes;
			FireModeAvailable = false;
			LuckyGemAvailable = false;
			MoreLuckyEventActive = false;
			EnableLastHurrayOutro = lastHurrayOutro;
			IsTutorialEnabled = isTutorial;
			// Id is the enum name, for example GameMode.Normal gives "Normal". A value with no
			// defined name gives null.
			Id = Enum.GetName (typeof(GameMode), mode);
		}

		// additional param for "more lucky" regular event

		/// <summary>
		/// Total constructor. Allows fine grained control.
		/// </summary>
		/// <param name="mode">Game mode.</param>
		/// <param name="fireModeAvailable">If set to <c>true</c> fire mode available.</param>
		/// <param name="luckyGemAvailable">If set to <c>true</c> lucky gem available.</param>
		/// <param name="moreLuckyEventActive">If set to <c>true</c>, more lucky gems spawn.</param>
		/// <param name="lastHurrayOutro">If set to <c>true</c> last hurray outro.</param>
		/// <param name="isTutorial">If set to <c>true</c> is tutorial.</param>
		/// <param name="isLuckyGame">If set to <c>true</c>is lucky game.</param>
		public GameConfigurationModel (TournamentMode tournamentMode, GameMode mode, IngameUsedGemColors gemColorColors, List<BoostType> boostTypes, IngameDiamondTypes diamondTypes, bool fireModeAvailable, bool luckyGemAvailable, bool moreLuckyEventActive, bool lastHurrayOutro, bool isTutorial, bool isLuckyGame = false, int tbBlueTeamScore = 0, int tbRedTeamScore = 0)
		{
			// The blue score parameter precedes red. Swapping the arguments silently swaps the
			// teams.
			TournamentMode = tournamentMode;
			Mode = mode;
			EnabledGemColors = gemColorColors;
			EnabledBoosts = boostTypes;

			EnabledDiamondTypes = diamondTypes;
			FireModeAvailable = fireModeAvailable;
			LuckyGemAvailable = luckyGemAvailable;
			MoreLuckyEventActive = moreLuckyEventActive;
			IsTutorialEnabled = isTutorial;
			EnableLastHurrayOutro = lastHurrayOutro;
			IsLuckyGame = isLuckyGame;
			TeamBattleRedTeamScore = tbRedTeamScore;
			TeamBattleBlueTeamScore = tbBlueTeamScore;
			Id = Enum.GetName (typeof(GameMode), mode);
		}

		/// <summary>
		/// Gets the identifier used to translate.
		/// </summary>
		/// <value>The identifier.</value>
		public string Id { get; private set; }

		/// <summary>
		/// Gets the tournament mode.
		/// </summary>
		/// <value>The tournament mode.</value>
		public TournamentMode TournamentMode { get; private set; }

		/// <summary>
		/// Gets the game mode.
		/// </summary>
		/// <value>The game mode.</value>
		public GameMode Mode { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the fire mode booster is available during the game.
		/// </summary>
		/// <value><c>true</c> if fire mode available; otherwise, <c>false</c>.</value>
		public bool FireModeAvailable { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the lucky gem booster is available during the game.
		/// </summary>
		/// <value><c>true</c> if lucky gem available; otherwise, <c>false</c>.</value>
		public bool LuckyGemAvailable { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the player is playing during the "more lucky gems" event.
		/// </summary>
		/// <value><c>true</c> if "more lucky gems" event active; otherwise, <c>false</c>.</value>
		public bool MoreLuckyEventActive { get; private set; }

		/// <summary>
		/// Gets which gem colors are used during the game.
		/// </summary>
		/// <value>The enabled gem colors.</value>
		public IngameUsedGemColors EnabledGemColors { get; private set; }

		/// <summary>
		/// Gets which boosters are available and in which order they should be displayed.
		/// </summary>
		/// <value>The enabled boosts.</value>
		public List<BoostType> EnabledBoosts { get; private set; }

		/// <summary>
		/// Gets the enabled gem types.
		/// </summary>
		/// <value>The enabled gem types.</value>
		public IngameDiamondTypes EnabledDiamondTypes { get; private set; }

		/// <summary>
		/// Gets the red team score during team battle
		/// </summary>
		/// <value>The team battle red team score.</value>
		public int TeamBattleRedTeamScore { get; private set; }

		/// <summary>
		/// Gets the blue team score during team battle
		/// </summary>
		/// <value>The team battle blue team score.</value>
		public int TeamBattleBlueTeamScore { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the player gets the last hoorah outros this round.
		/// </summary>
		/// <value><c>true</c> if the player should enable the last hurray outro; otherwise, <c>false</c>.</value>
		public bool EnableLastHurrayOutro { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is lucky game.
		/// </summary>
		/// <value><c>true</c> if this instance is lucky game; otherwise, <c>false</c>.</value>
		public bool IsLuckyGame { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Alsanor.DiamondDash.CoreGame.GameConfigurationModel"/> is a tutorial.
		/// </summary>
		/// <value><c>true</c> if is tutorial; otherwise, <c>false</c>.</value>
		public bool IsTutorialEnabled { get; private set; }

		/// <summary>
		/// Ensures configuration has correct values/format
		/// </summary>
		public void EnsureConsistency()
		{
			// Keeps at most three boosts by dropping from the front. For example, [A, B, C, D, E]
			// becomes [C, D, E]. The list shared with the caller is changed in place.
			while(EnabledBoosts.Count > 3)
			{
				EnabledBoosts.RemoveAt(0);
			}
		}
	}
}
