/*
 * Holds the local player's persistent profile (level, experience, lives, gold, coins, boosts,
 * scores, life-refill timer, paying status and spinning-wheel inventories) and stores it under the
 * "MainPlayerData" key. Initialize loads the saved state and starts a coroutine that writes it
 * back at most once per SaveDelay, and only after MarkDirtyForSaving was called. Game code changes
 * the model through ExecuteTransaction, which injects a MainPlayerModelTransaction's dependencies,
 * lets it act through the Set* methods and *Data accessors, then flags a save. FromBackendJson
 * builds a fresh instance from server payloads, and level, experience, week-highscore and new-life
 * changes are announced through signals.
 */
namespace Alsanor.DiamondDash.MainPlayer
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using CoreGame;
	using CoreGame.MainMenu.SpinningWheel;
	using CoreGame.Models;
	using Facebook.Unity;
	using Foundation;
	using Foundation.Commands;
	using Foundation.Injection;
	using Foundation.Signals;
	using Foundation.Utils.Coroutines;
	using GameResources;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using RegularEvents;
	using Services;
	using Services.Achievements;
	using Services.Social.Facebook;
	using Tracking;
	using UnityEngine;
	using Utils;

	/// <summary>
	/// With OptIn serialization only the [JsonProperty] fields are written and read; signals,
	/// injected services and _savePending are never stored.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class MainPlayer : CommonSerializer<MainPlayer>, IMainPlayer
	{
		#region Properties

		[JsonProperty]
		private int _level;

		[JsonProperty]
		private long _experience;

		[JsonProperty]
		private Resource _lives;

		[JsonProperty]
		private Resource _gold;

		[JsonProperty]
		private Resource _coins;

		[JsonProperty]
		private UserAwards _userWeeklyAwards;

		[JsonProperty]
		private int _allTimeHighscore;

		[JsonProperty]
		private int _weekHighscore;

		[JsonProperty]
		private int _averageScore;

		[JsonProperty]
		private DateTime? _dateTimeOfNewLife;

		[JsonProperty]
		private int _gamesCount;

		[JsonProperty]
		private int _roundsPlayedThisLevel;

		/// <summary>
		/// The constructor and FromBackendJson each fill all five keys, and GetBoost and
		/// GetBoostData index this directly, so a type missing from the dictionary throws
		/// KeyNotFoundException.
		/// </summary>
		[JsonProperty]
		private Dictionary<BoostType.BaseType, Resource> _boosts;

		[JsonProperty]
		private bool _isPayingUser;

		[JsonProperty]
		private DateTime? _lastTransactionPayedDateTime;

		/// <summary>
		/// The DoubleXpEndDateTime getter compares this with DateTime.UtcNow, so it is expected to
		/// hold a UTC time.
		/// </summary>
		[JsonProperty]
		private DateTime? _doubleXpEndDateTime;

		[JsonProperty]
		private readonly SpinningWheelWoodInventory _spinningWheelWoodInventory;

		[JsonProperty]
		private readonly SpinningWheelDiamondInventory _spinningWheelDiamondInventory;

		/// <summary>
		/// Handed out as the live list by LastSelectedBoostIndices, so callers change it in place;
		/// a newly constructed player starts with an empty list rather than null.
		/// </summary>
		[JsonProperty]
		private List<int> _lastSelectedBoostIndices = new List<int>();

		[Inject]
		private Injector _injector;

		[Inject]
		private CoroutineRunner _coroutineRunner;

		[Inject]
		private CommandFactory _commandFactory;

		[Inject]
		private IFacebookManager _facebookManager;

		/// <summary>
		/// Set by MarkDirtyForSaving and cleared by DelayedSaveProcess after writing, so several
		/// marks between two ticks lead to a single save.
		/// </summary>
		private bool _savePending;

		#endregion


		#region Methods

		public MainPlayer()
		{
			// Each boost starts with a default Resource so lookups by any of the five types
			// succeed before data is loaded.
			_boosts = new Dictionary<BoostType.BaseType, Resource>()
			{
				{ BoostType.BaseType.MysticBomb, new Resource() },
				{ BoostType.BaseType.TimeBonus, new Resource() },
				{ BoostType.BaseType.ColorSplash, new Resource() },
				{ BoostType.BaseType.BlackHole, new Resource() },
				{ BoostType.BaseType.SuperCube, new Resource() }
			};

			_lives = new Resource(DdConfiguration.MainPlayerConsts.LivesInitialAmount);
			_gold = new Resource();
			_coins = new Resource();
			_isPayingUser = false;
			_lastTransactionPayedDateTime = null;
			_doubleXpEndDateTime = null;
			_userWeeklyAwards = null;
			LevelUpSignal = new Signal<int>();
			LevelChangedSignal = new Signal<int, int>();
			ExperienceChangedSignal = new Signal<long, long>();
			WeekHighscoreChangedSignal = new Signal<int, int>();
			DateTimeOfNewLifeChangedSignal = new Signal<DateTime?>();
			_spinningWheelWoodInventory = new SpinningWheelWoodInventory();
			_spinningWheelDiamondInventory = new SpinningWheelDiamondInventory();
			// Registered here so every dispatch of LevelUpSignal, including the one from
			// EndOfRoundTransaction, resets the per-level round count and flags a save.
			LevelUpSignal.AddListener(OnLevelUp);
		}

		public int Level { get { return _level; } }
		public long Experience { get { return _experience; } }
		public IResource Lives { get { return _lives; } }
		public IResource Gold { get { return _gold; } }
		public IResource Coins { get { return _coins; } }
		public DateTime? DateTimeOfNewLife { get { return _dateTimeOfNewLife; } }
		public UserAwards UserWeeklyAwards { get { return _userWeeklyAwards; } }
		public int AllTimeHighscore { get { return _allTimeHighscore; } }
		public int WeekHighscore { get { return _weekHighscore; } }
		public int AverageScore { get { return _averageScore; } }
		public int GamesCount { get { return _gamesCount; } set { _gamesCount = value; } }
		public int RoundsPlayedThisLevel { get { return _roundsPlayedThisLevel; } set { _roundsPlayedThisLevel = value; } }

		public bool IsPayingUser { get { return _isPayingUser; } set { _isPayingUser = value; } }

		public bool ShouldShowInitialWelcomeScreen
		{
			// True only for players at level 0 or 1 who are not logged in to Facebook; it reads
			// the injected manager, so injection must have run.
			get { return Level <= 1 && !_facebookManager.IsLoggedIn; }
		}

		public DateTime? LastPayingTransactionTime
		{
			get { return _lastTransactionPayedDateTime; }
			set { _lastTransactionPayedDateTime = value; }
		}
		public DateTime? DoubleXpEndDateTime
		{
			get
			{
				// Expired end times are cleared lazily on read, so callers get null both when
				// double XP never started and when it has run out.
				if (_doubleXpEndDateTime != null && _doubleXpEndDateTime < DateTime.UtcNow)
				{
					_doubleXpEndDateTime = null;
				}
				return _doubleXpEndDateTime;
			}
			set { _doubleXpEndDateTime = value; }
		}

		/// <summary>
		/// Returns the same objects as the wood and diamond properties; any WheelType other than
		/// these two gives null.
		/// </summary>
		public ISpinningWheelInventory GetSpinningWheelInventory(WheelType wheelType)
		{
			switch (wheelType)
			{
				case WheelType.WoodenWheel:
					return SpinningWheelWoodInventory;
				case WheelType.DiamondWheel:
					return SpinningWheelDiamondInventory;
				default:
					return null;
			}
		}

		public ISpinningWheelWoodInventory SpinningWheelWoodInventory
		{
			get { return _spinningWheelWoodInventory; }
		}

		public ISpinningWheelDiamondInventory SpinningWheelDiamondInventory
		{
			get { return _spinningWheelDiamondInventory; }
		}

		public Signal<int> LevelUpSignal { get; private set; }
		public Signal<int, int> LevelChangedSignal { get; private set; }
		public Signal<long, long> ExperienceChangedSignal { get; private set; }
		public Signal<int, int> WeekHighscoreChangedSignal { get; private set; }
		public Signal<DateTime?> DateTimeOfNewLifeChangedSignal { get; private set; }

		#region Methods for script usage

		/// <summary>
		/// These return the same Resource objects that Lives, Gold and Coins expose as IResource,
		/// so changes through either path hit the same state.
		/// </summary>
		public Resource LivesData
		{
			get { return _lives; }
		}

		public Resource GoldData
		{
			get { return _gold; }
		}

		public Resource CoinsData
		{
			get { return _coins; }
		}

		public Dictionary<BoostType.BaseType, Resource> BoostsData
		{
			get { return _boosts; }
		}

		#endregion

		/// <summary>
		/// Loads from the key DelayedSaveProcess writes to, then starts that loop; _coroutineRunner
		/// must already be injected.
		/// </summary>
		public void Initialize()
		{
			LoadInto("MainPlayerData");
			_coroutineRunner.StartCoroutine(DelayedSaveProcess());
		}

		public IResource GetBoost(BoostType.BaseType boostBaseType)
		{
			return _boosts[boostBaseType];
		}

		public IResource GetResource(ResourceType resourceType)
		{
			return GetResourceData(resourceType);
		}

		public List<int> LastSelectedBoostIndices
		{
			get { return _lastSelectedBoostIndices; }
		}

		#endregion

		#region For Scripts usage

		/// <summary>
		/// Injection comes before Execute because transactions such as BuyBoostTransaction use
		/// their [Inject] fields inside it; the save is only flagged and is written on the next
		/// DelayedSaveProcess tick.
		/// </summary>
		public void ExecuteTransaction(MainPlayerModelTransaction mainPlayerModelTransaction)
		{
			_injector.Inject(mainPlayerModelTransaction);
			mainPlayerModelTransaction.Execute(this);
			MarkDirtyForSaving();
		}

		/// <summary>
		/// None of the Set* methods or *Data accessors flags a save, so code changing the model
		/// outside a transaction must call this itself.
		/// </summary>
		public void MarkDirtyForSaving()
		{
			_savePending = true;
		}

		public void SetLevel(int newValue)
		{
			if (newValue == _level)
			{
				return;
			}

			// Arguments are evaluated left to right, so the first is the old level and the second
			// assigns and yields the new one: going from 3 to 5 dispatches (3, 5).
			LevelChangedSignal.Dispatch(_level, _level = newValue);
		}

		public void SetExperience(long newValue)
		{
			// Same old/new pattern as SetLevel but with no equality check, so listeners are
			// notified even for an unchanged value, e.g. (120, 120).
			ExperienceChangedSignal.Dispatch(_experience, _experience = newValue);
		}

		public void SetWeekHighscore(int newValue)
		{
			WeekHighscoreChangedSignal.Dispatch(_weekHighscore, _weekHighscore = newValue);
		}

		/// <summary>
		/// Unlike the setters above, this and SetAverageScore dispatch no signal.
		/// </summary>
		public void SetAllTimeHighscore(int newValue)
		{
			_allTimeHighscore = newValue;
		}

		public void SetAverageScore(int newValue)
		{
			_averageScore = newValue;
		}

		public void SetDateTimeOfNewLife(DateTime? newValue)
		{
			// Passing null, as EmptyLifeRefillCooldownTransaction does, clears the refill timer
			// and still notifies listeners with null.
			DateTimeOfNewLifeChangedSignal.Dispatch(_dateTimeOfNewLife = newValue);
		}

		public void SetAwards(UserAwards newValue)
		{
			_userWeeklyAwards = newValue;
		}

		public Resource GetBoostData(BoostType.BaseType boostBaseType)
		{
			return _boosts[boostBaseType];
		}

		public SpinningWheelWoodInventory GetSpinningWheelWoodInventoryData()
		{
			return _spinningWheelWoodInventory;
		}

		public SpinningWheelDiamondInventory GetSpinningWheelDiamondInventoryData()
		{
			return _spinningWheelDiamondInventory;
		}

		public SpinningWheelInventory GetSpinningWheelInventoryData(WheelType wheeltype)
		{
			switch (wheeltype)
			{
				case WheelType.WoodenWheel:
					return GetSpinningWheelWoodInventoryData();
				case WheelType.DiamondWheel:
					return GetSpinningWheelDiamondInventoryData();
				default:
					return null;
			}
		}

		/// <summary>
		/// Only lives, gold and coins are stored here; any other ResourceType throws, and
		/// GetResource passes the same exception on.
		/// </summary>
		public Resource GetResourceData(ResourceType resourceType)
		{
			switch (resourceType)
			{
				case ResourceType.Live:
					return _lives;
				case ResourceType.Gold:
					return _gold;
				case ResourceType.Coins:
					return _coins;
				default:
					throw new ArgumentException("Type must be coins, lives or gold", "resourceType");
			}
		}

		#endregion

		/// <summary>
		/// The object initializer runs after the parameterless constructor, so the signals, the
		/// LevelUpSignal listener and the values of fields not listed below (paying status, round
		/// count, double XP end, wheel inventories, boost indices) all come from the constructor.
		/// </summary>
		public static MainPlayer FromBackendJson(long receivedTimestamp, JObject userData, JObject boostsData, JObject unlimitedResourcesData)
		{
			var lives = (int)userData["lives_new"];
			var timeToNewLife = (long)userData["seconds_left_to_new_life"];

			// If the backend reports no countdown while lives are below the regeneration cap, a
			// full SecondsUntilNewLifeTotal countdown is used instead; at or above the cap a zero
			// timer is kept.
			if (lives < DdConfiguration.Menu.Shop.MaxLivesForRegeneration && timeToNewLife == 0)
			{
				timeToNewLife = DdConfiguration.Menu.Shop.SecondsUntilNewLifeTotal;
			}

			// Some fields are cast to string and parsed with Convert while the rest use the direct
			// JToken int cast; the backend keys bomb, time, color, hole and sort map to the five
			// boost types in that order.
			var mainPlayer = new MainPlayer
			{
				_level = Convert.ToInt32((string)userData["current_level"]),
				_experience = Convert.ToInt64((string)userData["xp"]),
				_gold = new Resource((int)userData["gold_total"]),
				_coins = new Resource((int)userData["coins_total"]),
                _lives = Resource.Build(receivedTimestamp, lives, (int)unlimitedResourcesData["lives"]),
				_dateTimeOfNewLife = DateTimeUtils.FromRemainingSeconds(receivedTimestamp, timeToNewLife),
				_userWeeklyAwards = UserAwards.FromBackendJson(userData["awards"]),
				_allTimeHighscore = Convert.ToInt32((string)userData["all_time_highscore"]),
				_weekHighscore = Convert.ToInt32((string)userData["week_highscore"]),
				_averageScore = (int)userData["average_score"],
				_gamesCount = Convert.ToInt32((string)userData["games_count"]),
				_boosts = new Dictionary<BoostType.BaseType, Resource>()
				{
					{ BoostType.BaseType.MysticBomb, Resource.Build(receivedTimestamp, (int)boostsData["bomb"]["amount"], (int)unlimitedResourcesData["bomb"]) },
					{ BoostType.BaseType.TimeBonus, Resource.Build(receivedTimestamp, (int)boostsData["time"]["amount"], (int)unlimitedResourcesData["time"]) },
					{ BoostType.BaseType.ColorSplash, Resource.Build(receivedTimestamp, (int)boostsData["color"]["amount"], (int)unlimitedResourcesData["color"]) },
					{ BoostType.BaseType.BlackHole, Resource.Build(receivedTimestamp, (int)boostsData["hole"]["amount"], (int)unlimitedResourcesData["hole"]) },
					{ BoostType.BaseType.SuperCube, Resource.Build(receivedTimestamp, (int)boostsData["sort"]["amount"], (int)unlimitedResourcesData["sort"]) }
				}
			};

			return mainPlayer;
		}

		#region Delayed saves

		/// <summary>
		/// Runs for the lifetime of the coroutine: every SaveDelay seconds it writes the model only
		/// if a save was flagged, so a burst of transactions within one interval costs one write.
		/// The WaitForSeconds object is created once and reused.
		/// </summary>
		private IEnumerator DelayedSaveProcess()
		{
			var waitForDelay = new WaitForSeconds(DdConfiguration.MainPlayerConsts.SaveDelay);

			while (true)
			{
				yield return waitForDelay;

				if (_savePending)
				{
					Save("MainPlayerData", null);
					_savePending = false;

					Debug.Log("Saved main player");
				}
			}
		}

		#endregion

		/// <summary>
		/// Reports the reached level to the LevelUp achievement through a command whose
		/// asynchronous result is not awaited here.
		/// </summary>
		private void OnLevelUp(int newLevel)
		{
			_roundsPlayedThisLevel = 0;
			MarkDirtyForSaving();

			_commandFactory.Get<IncrementAchievementCommand>().ExecuteAsync(Achievement.Type.LevelUp, newLevel);
		}
	}
}
