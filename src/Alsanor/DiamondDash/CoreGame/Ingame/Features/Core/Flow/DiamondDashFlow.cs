/*
 * Runs one round from setup to the score screen. Initialize builds a Level from the injected
 * config, or from a fixed 7 by 8 fallback, and hands it to the core. It then starts HandleFlow,
 * which plays the tutorial and intro, unpauses, waits for the end condition, waits for the board
 * to calm down, raises the finish event, plays the outro and loads the score screen. Playing is
 * stored in the shared Round, and SetPauseMode flips it together with input, the pause button and
 * the pause event. Once GameHasFinished is set, the freeze and timer handlers stop acting.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using PuzzleCore;

	using Alsanor.DiamondDash.Commands;
	using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
	using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
	using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Rules;
	using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
	using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
	using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;
	using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
	using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
	using Alsanor.DiamondDash.CoreGame.Ingame.PauseMenu;
	using Alsanor.DiamondDash.CoreGame.Ingame.TimeBasedFlow;
	using Alsanor.DiamondDash.CoreGame.Ingame.Tutorial;
	using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
	using Alsanor.DiamondDash.CoreGame.MainMenu;
	using Alsanor.DiamondDash.Foundation;
	using Alsanor.DiamondDash.Foundation.Commands;
	using Alsanor.DiamondDash.Foundation.SceneRoot;
	using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
	using Features.Core.Trickling;

	using UnityEngine;

	public class DiamondDashFlow : Feature
	{
		[Inject]
		private ScoreSystem _scoreSystem;

		[Inject]
		private LevelConfigModel _config;

		[Inject]
		private ITimerView _timerView;

		[Inject]
		private EnterPauseMenuView _pauseMenuView;

		[Inject]
		private Round _round;

		[Inject]
		private TrackingData _trackingData;

		[Inject]
		private Events _events;

		[Inject]
		private Core _core;

		[Inject]
		private IntroSequencer _introSequence;

		[Inject]
		private OutroSequencer _outroSequence;

		[Inject]
		private Alsanor.DiamondDash.CoreGame.Ingame.Tutorial.TutorialSequencer _tutorialSequence;

		private IngameRoot _ingameRoot;

		[Inject]
		private TimeBasedObjectiveSystem _timeSystem;

		[Inject]
		private IngameStatisticsTracker _ingameStatisticsTracker;

		[Alsanor.DiamondDash.Foundation.Injection.Inject]
		private CommandFactory _commandFactory;

		[Inject]
		private Grid _grid;

		[Alsanor.DiamondDash.Foundation.Injection.Inject]
		private CoroutineRunner _coroutineRunner;

		[Inject]
		private TopTricklingSystem _trickle;

		[Inject]
		private TeamBattleIntro _teamBattleIntro;

		[Inject]
		private Alsanor.DiamondDash.CoreGame.Ingame.Boosts.BoostSpawnTimings _boostSpawnTimings;

		[Inject]
		private MoveSystem _moveSystem;

		[Inject]
		private SettledEntitiesWatcher _entitiesSettled;

		[Inject]
		private WeightedColorAssignment _colorAssignment;

		private static readonly WaitForSeconds _oneSecondDelay = new WaitForSeconds(1);

		/// <summary>
		/// True only while the round is running and the pause menu is not open. The time system
		/// advances the clock only in this state.
		/// </summary>
		public bool IsPlaying { get { return this.Playing && !this.Paused; } }

		public bool Playing { get { return _round.playing; } private set { _round.playing = value; } }

		public bool Paused { get; private set; }

		public bool GameHasFinished { get; private set; }

		/// <summary>
		/// The flow starts paused so that IsPlaying stays false and no game time passes during
		/// level setup, the tutorial or the intro.
		/// </summary>
		public IEnumerator Initialize()
		{
			this.Paused = true;
			yield return this.DoInitialize();
			// HandleFlow is started as its own coroutine, so Initialize ends as soon as the level
			// is set up.
			this.HandleFlow().RunCoroutine();
		}

		public void Cleanup()
		{
			_ingameRoot = null;
		}

		/// <summary>
		/// Clearing playing lets WaitForGameFinished finish in rounds that have no timer, unless
		/// the game is paused.
		/// </summary>
		public bool OnLevelWon()
		{
			_round.playing = false;
			return true;
		}

		public void OnLevelInitialized()
		{
			_colorAssignment.OnLevelInitialized();
		}

		/// <summary>
		/// Ignored after the game has finished. A freeze sets both the top trickling and the board
		/// spawner to the opposite of freezeTrickling.
		/// </summary>
		public void OnFreezeGame(bool freezeTrickling)
		{
			if (GameHasFinished)
			{
				return;
			}

			_trickle.Active = !freezeTrickling;
			BoardAccessor.SetSpawnerActive(_grid, !freezeTrickling);
		}

		[Priority(-100)]
		public void OnPostInit()
		{
			_boostSpawnTimings.Initialize();

			_round.StartRound();
			_trackingData.StartRound();

			// The timer view is optional; every update of it is guarded against null.
			if (this._timerView != null)
			{
				this._timerView.Init(_timeSystem.IsTimerAvailable, _timeSystem.Time);
			}
		}

		public void OnPostGameUpdate()
		{
			if (GameHasFinished)
			{
				return;
			}

			if (this._timerView != null)
			{
				// Every post-game update sends the precise remaining time, bonus included.
				// OnUpdateGameTime sends the rounded value only when the time system raises a
				// change.
				this._timerView.UpdateTimePrecise(_timeSystem.Time.CountdownAndBonusTimePrecise);
			}
		}

		public void OnUpdateGameTime(IngameTimeInfo time)
		{
			if (GameHasFinished)
			{
				return;
			}

			if (this._timerView != null)
			{
				this._timerView.UpdateTimeRounded(time.CountdownAndBonusTimeInSeconds);
			}
		}

		public void OnGamePauseStateChanged(bool paused)
		{
			if (this._timerView != null)
			{
				this._timerView.GamePaused(paused);
			}
		}

		public void OnEntityArrived(Entity e)
		{
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.GemCollide);
		}

		public void OnDiamondSpawned(SpawnDiamondsSystem.DiamondTypes type, Entity diamondEntity)
		{
			// nothing yet
		}

		public void OnDiamondDissolved(SpawnDiamondsSystem.DiamondTypes type, Entity diamondEntity)
		{
			_colorAssignment.OnDiamondDissolved();
		}

		public void OnMagicFireModeStarted()
		{
		}

		public void OnMagicFireModeEnded(float duration)
		{
		}

		public void OnPauseButtonClicked()
		{
			this.PauseButtonClickedCoroutine().RunCoroutine();
		}

		private IEnumerator HandleFlow()
		{
			_pauseMenuView.SetInteractable(false);
			_core.StartLevel();
			// These steps run in order: level start, tutorial, intro, and then unpausing.
			this.GameHasFinished = false;

			yield return _tutorialSequence.Run();
			yield return _introSequence.Run();

			// Unpausing also sets round.playing to true, and the next line sets it again through
			// Playing.
			this.SetPauseMode(false);
			this.Playing = true;

			yield return new WaitForGameFinished(this, _timeSystem);

			this.Playing = false;

			// gems will dissolve, wait until all gems are spawned
			yield return new WaitUntil(() => _trickle.Active && !_moveSystem.HasMovingEntities);

			_events.GameHasFinished();
			// The flag is set after the event. From here on, freeze requests and timer view
			// updates are ignored.
			GameHasFinished = true;

			// wait for outro animation
			yield return _outroSequence.Run();

			// go to main menu... Score screen
			yield return _oneSecondDelay;
			this.LoadMainMenuWithScoreScreen();
		}

		private void LoadMainMenuWithScoreScreen()
		{
			// if tracker has data it was initialized correctly
			IngameStatisticsModel trackingData = null;
			// If there is no tracker, trackingData stays null and the normal score screen is used.
			if (_ingameStatisticsTracker != null)
			{
				trackingData = _ingameStatisticsTracker.Model;
				trackingData.GameConfigurationModel = _ingameRoot.ConfigurationModel;
			}

			// A null model or Normal mode loads the normal finish command. Any other mode loads
			// the special finish command.
			var loadNormalScoreScreen = trackingData == null || trackingData.GameConfigurationModel.Mode == GameMode.Normal;
			if (loadNormalScoreScreen)
			{
				_commandFactory.Get<FinishNormalGameAsyncCommand>().ExecuteAsync(trackingData);
			}
			else
			{
				_commandFactory.Get<FinishSpecialGameAsyncCommand>().ExecuteAsync(trackingData);
			}
		}

		private IEnumerator DoInitialize()
		{
			// _ingameRoot must be set before GetSpawningSet runs, because that method reads
			// ConfigurationModel from it.
			this._ingameRoot = SceneRoot.GetInstance<IngameRoot>();
			_ingameRoot.UiInjector.Inject(this);
			_ingameRoot.UiInjector.Inject(_outroSequence);
			_ingameRoot.UiInjector.Inject(_tutorialSequence);

			Level level;
			if (_config != null)
			{
				// The config values go into the Level's string-keyed additionalConfig. Optional
				// flags are added only when they are set.
				_scoreSystem.GenerateBalanceData(_config.BalanceData);
				_scoreSystem.Configure(true, _config.MetagameConfiguration.Mode);

				var additionalConfig = new Dictionary<string, string>();
				if (!string.IsNullOrEmpty(_config.SpawnConfig))
				{
					additionalConfig["SpawnDiamondConfiguration"] = _config.SpawnConfig;
				}

				if (_config.MetagameConfiguration.FireModeAvailable)
				{
					additionalConfig["FireModeAvailable"] = bool.TrueString;
				}

				if (_config.EndlessFireMode)
				{
					additionalConfig["EndlessMagicFire"] = bool.TrueString;
				}

				level = new Level
				{
					id = _config.MetagameConfiguration.Id,
					active = true,
					width = _config.Width,
					height = _config.Height,
					spawningSets = this.GetSpawningSet(),
					additionalConfig = additionalConfig
				};
			}
			else
			{
				// fallback ... probably editor game mode
				Debug.LogError("Unable to find LevelConfiguration model. Fallback to basic game mode.");
				_scoreSystem.GenerateBalanceData(new DefaultBalanceDataGenerator());
				_scoreSystem.Configure(true, GameMode.Normal);
				level = new Level
				{
					id = "Default",
					active = true,
					width = 7,
					height = 8,
					spawningSets = this.GetSpawningSet(),
					additionalConfig = new Dictionary<string, string>
					{
						{"TimePerRound", "60"},
						{"TimeBonusBoost", "true"},
						{"SortBoost", "true"}
					}
				};
			}

			// The core's level initialisation is returned as the enumerator, which Initialize
			// yields on.
			return _core.InitLevel(level, -1);
		}

		/// <summary>
		/// Pauses while the menu is shown, then unpauses before acting on the choice. Restart and
		/// Exit raise their events first and then run their async command. Any other result throws.
		/// </summary>
		private IEnumerator PauseButtonClickedCoroutine()
		{
			this.SetPauseMode(true);

			var showPauseMenuCommand = this._commandFactory.Get<ShowPauseMenuAsyncCommand>();
			yield return showPauseMenuCommand.ExecuteAsync(this._config.MetagameConfiguration.Mode);

			var pauseResult = showPauseMenuCommand.PauseResult;

			this.SetPauseMode(false);

			switch (pauseResult)
			{
				case PauseMenuRoot.Result.Resume:
					break;
				case PauseMenuRoot.Result.Restart:
					this._events.GameRestarted();
					yield return this._commandFactory.Get<RestartIngameAsyncCommand>().ExecuteAsync(_ingameRoot.ConfigurationModel);
					break;
				case PauseMenuRoot.Result.Exit:
					this._events.GameQuit();
					var loadMainMenuCommand = this._commandFactory.Get<LoadMainMenuAsyncCommand>();
					yield return loadMainMenuCommand.ExecuteAsync(true);
					break;
				default:
					throw new ArgumentOutOfRangeException("pauseResult", "Result unsupported");
			}
		}

		/// <summary>
		/// Paused is set before the event is raised, so listeners such as the time system see the
		/// new state. The time system resets its reference time on this event, so paused time is
		/// never counted.
		/// </summary>
		public void SetPauseMode(bool pause)
		{
			this.Paused = pause;
			this._events.GamePauseStateChanged(pause);
			this._round.playing = !pause;
			this._pauseMenuView.SetInteractable(!pause);
			Engine.ActivateUserInput(!pause);
		}

		/// <summary>
		/// Builds one spawning set, id 0, with one entry per enabled gem color in enum order. Each
		/// entry stores the color's integer value as its configuration.
		/// </summary>
		private List<SpawningSet> GetSpawningSet()
		{
			var luckygame = _ingameRoot.ConfigurationModel.IsLuckyGame;
			var spawningSetEntries = new List<SpawningSet.Entry>();

			// create list with game mode colors
			var gameColors = new List<EntityColor>();
			foreach (EntityColor color in Enum.GetValues(typeof(EntityColor)))
			{
				// A color counts as enabled only when it is present in EnabledGemColors and set to
				// true.
				if (_config.EnabledGemColors.ContainsKey(color) && _config.EnabledGemColors[color])
				{
					gameColors.Add(color);
				}
			}

			// create spawning set based on gameColor list
			for (int i = 0; i < gameColors.Count; i++)
			{
				var color = gameColors[i];
				var weight = 10;
				if (luckygame)
				{
					// In a lucky game, the first three colors keep weight 10 and the rest drop to
					// 3. With five colors the weights are 10, 10, 10, 3, 3.
					weight = i <= 2 ? 10 : 3;
				}

				var entry = new SpawningSet.Entry
				{
					definition = "o",
					configuration = ((int)color).ToString(),
					weight = weight,
					min = 0,
					max = -1
				};
				spawningSetEntries.Add(entry);
			}

			return new List<SpawningSet>
			{
				new SpawningSet
				{
					id = 0,
					entries = spawningSetEntries
				}
			};
		}
	}
}
