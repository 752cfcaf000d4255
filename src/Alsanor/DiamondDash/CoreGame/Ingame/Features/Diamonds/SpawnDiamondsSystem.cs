/*
 * Fills a diamond meter from gem-group clicks and spawns a special diamond on a random gem
 * whenever the meter reaches the configured maximum. Diamond types must be registered through
 * RegisterDiamond before OnPostInit, because OnPostInit builds the repeating spawn order from
 * them. OnPostInit also reads the level config, resets counters, creates a one-second decay timer
 * and starts an endless spawn coroutine. Valid groups raise the meter by a size-scaled amount,
 * while wrong clicks and the timer lower it, clamped at zero. Every change refreshes the meter
 * view. Config is only assigned in OnPostInit, so the meter handlers depend on it having run.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds
{
    using System.Collections;
    using System.Collections.Generic;
    using PuzzleCore;
    using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
    using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
    using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
    using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
    using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

    public class SpawnDiamondsSystem : Feature
    {
        public enum DiamondTypes
        {
            MagicDiamond,
            PlasmaDiamond,
            FriendDiamond,
            LaserDiamond,
            GoldDiamond,
            TripleFireDiamond,
            LoveBurstDiamond
        }

        [Inject]
        private Round _round;

        [Inject]
        private LevelConfigModel _config;

        [Inject]
        private DiamondMeterViewHandler _diamondViewHandler;

        [Inject]
        private DiamondDashFlow _flow;

        [Inject]
        private Grid _grid;

        [Inject]
        private Events _events;

        [Inject]
        private Pool _pool;

        [Inject]
        private GemSystem _gemSystem;

        [Inject]
        private BoostSystem _boostSystem;

        /// <summary>
        /// Reused buffer that UpdatePossibleSpawnPositions clears and refills on every spawn
        /// attempt.
        /// </summary>
        private List<Entity> _listPossibleSpawnPositions = new List<Entity>();

        /// <summary>
        /// Null until SetupAvailableDiamonds runs, so OnPostGameUpdate skips ticking it before
        /// then.
        /// </summary>
        private TimeScheduler _timer;

        /// <summary>
        /// Meter value in config units; it can exceed MaxValue, and a spawn subtracts only
        /// MaxValue, so any surplus carries over.
        /// </summary>
        private float _diamondMeterQuantity;

        /// <summary>
        /// Number of successful spawns; it selects the next entry of the spawn order cyclically and
        /// makes the per-tick decay stronger.
        /// </summary>
        private int _numberOfSpawnedDiamond;

        /// <summary>
        /// Border padding per registered type; an unregistered type gets padding 0 in
        /// RandomGemForSpawningDiamondOfType.
        /// </summary>
        private Dictionary<DiamondTypes, int> _borderPaddingPerDiamondType = new Dictionary<DiamondTypes, int>();

        public SpawnDiamondsSystem()
        {
            DiamondSpawningList = new List<DiamondTypes>();

            AvailableDiamonds = new List<DiamondTypes>();
        }

        public bool IsAvailable => Config != null && AvailableDiamonds.Count > 0;

        public List<DiamondTypes> AvailableDiamonds { get; private set; }

        public List<DiamondTypes> DiamondSpawningList { get; private set; }

        public SpawnDiamondConfig Config { get; private set; }

        /// <summary>
        /// The tier is chosen from the uncapped size, but the multiplication uses the size capped
        /// at 20. Example with GroupSizeSmall 5, GroupSizeMedium 10 and MagicDiamondMultiplierBig
        /// 1.5: a group of 25 falls in the big tier and yields 1.5 × 20 = 30. Convert.ToInt32
        /// rounds a fractional product to the nearest integer, with halves going to even.
        /// </summary>
        public static int CalculateDiamondMeterIncreaseWithGroupSize(SpawnDiamondConfig config, GemGroup group)
        {
            int currentSize = group.Size();
            int groupSizeLimitedToTwenty = System.Math.Min(currentSize, 20);

            if (currentSize < config.GroupSizeSmall)
            {
                return System.Convert.ToInt32(config.MagicDiamondMultiplierSmall * groupSizeLimitedToTwenty);
            }

            if (currentSize < config.GroupSizeMedium)
            {
                return System.Convert.ToInt32(config.MagicDiamondMultiplierMedium * groupSizeLimitedToTwenty);
            }

            return System.Convert.ToInt32(config.MagicDiamondMultiplierBig * groupSizeLimitedToTwenty);
        }

        /// <summary>
        /// Matches six type names; FriendDiamond is not among them, and a null entity returns
        /// false.
        /// </summary>
        public static bool IsDiamondEntity(Entity item)
        {
            return item != null
                && (item.type == "MagicDiamond"
                || item.type == "GoldDiamond"
                || item.type == "PlasmaDiamond"
                || item.type == "TripleFireDiamond"
                || item.type == "LoveBurstDiamond"
                || item.type == "LaserDiamond");
        }

        /// <summary>
        /// Registering a type twice adds it twice to AvailableDiamonds but only overwrites its
        /// padding entry.
        /// </summary>
        public void RegisterDiamond(DiamondTypes type, int borderPadding = 0)
        {
            UnityEngine.Debug.Log("register diamond type: " + type);
            AvailableDiamonds.Add(type);
            _borderPaddingPerDiamondType[type] = borderPadding;
        }

        public void OnPostInit()
        {
            SpawnDiamondConfig spawnDiamondConfig = _round.currentLevel.DiamondConfig;
            SetupAvailableDiamonds(spawnDiamondConfig);
        }

        public void OnPostGameUpdate()
        {
            // Decay only advances while diamonds are available and the flow is playing, so the
            // meter does not drain outside active play.
            if (IsAvailable && _flow.IsPlaying && _timer != null)
            {
                _timer.Update(Engine.deltaTime);
            }
        }

        public void OnUpdateDiamondBarByPercentage(float percentage)
        {
            // Adds MaxValue multiplied by percentage, so 0.5 adds half of a full meter.
            IncreaseDiamondMeterQuantityBy(Config.MaxValue * percentage);
        }

        public void OnProcessValidGemGroup(Entity item, GemGroup group, HashSet<Entity> additionalGems)
        {
            int value = CalculateDiamondMeterIncreaseWithGroupSize(Config, group);
            IncreaseDiamondMeterQuantityBy(value);
        }

        public void OnProcessInvalidGemGroup(Entity item, GemGroup group)
        {
            DecreaseDiamondMeterQuantityBy(Config.DecreaseAmountPerWrongClick);
        }

        private void SetupAvailableDiamonds(SpawnDiamondConfig config)
        {
            // Config has to be set first, because the spawn coroutine and the view both read it.
            Config = config;

            FillDiamondsSpawnOrder();

            // The meter and counter are zeroed before the timer and coroutine start, so both begin
            // from an empty meter.
            ResetData();

            // Fires UpdateInternal on a 1f period, but the scheduler is only advanced from
            // OnPostGameUpdate.
            _timer = new TimeScheduler(1f, UpdateInternal);

            // Started once and loops forever, checking the meter each time it resumes.
            SpawnDiamondCoroutine().RunCoroutine();

            InitView();
            UpdateView();
        }

        private void UpdateInternal()
        {
            // Decay grows with each spawned diamond. With DecreaseAmountPerTime 2 and
            // IncreaseAmountAfterSpawn 0.5, after 4 spawns each tick removes 2 + 4 × 0.5 = 4.
            float value = Config.DecreaseAmountPerTime + (_numberOfSpawnedDiamond * Config.IncreaseAmountAfterSpawn);
            DecreaseDiamondMeterQuantityBy(value);
        }

        private void InitView()
        {
            if (_diamondViewHandler != null)
            {
                _diamondViewHandler.Configure(AvailableDiamonds.Count > 0, _config.MetagameConfiguration.Mode);
            }
        }

        private void UpdateView()
        {
            if (_diamondViewHandler != null)
            {
                float progressPercentage = Config.ValueToPercentage(_diamondMeterQuantity);
                _diamondViewHandler.UpdateProgress(progressPercentage);
            }
        }

        /// <summary>
        /// Gold excludes every other type. Otherwise triple-fire takes precedence over magic, and
        /// love-burst over plasma, while laser is added alongside them. Example: registering magic,
        /// triple-fire, laser and plasma gives [TripleFire, TripleFire, Laser, Laser, Plasma].
        /// Spawns then cycle TF, TF, L, L, P, TF and so on.
        /// </summary>
        private void FillDiamondsSpawnOrder()
        {
            if (AvailableDiamonds.Contains(DiamondTypes.GoldDiamond))
            {
                DiamondSpawningList.Add(DiamondTypes.GoldDiamond);
            }
            else
            {
                if (AvailableDiamonds.Contains(DiamondTypes.TripleFireDiamond))
                {
                    DiamondSpawningList.Add(DiamondTypes.TripleFireDiamond);
                    DiamondSpawningList.Add(DiamondTypes.TripleFireDiamond);
                }
                else if (AvailableDiamonds.Contains(DiamondTypes.MagicDiamond))
                {
                    DiamondSpawningList.Add(DiamondTypes.MagicDiamond);
                }

                if (AvailableDiamonds.Contains(DiamondTypes.LaserDiamond))
                {
                    DiamondSpawningList.Add(DiamondTypes.LaserDiamond);
                    DiamondSpawningList.Add(DiamondTypes.LaserDiamond);
                }

                if (AvailableDiamonds.Contains(DiamondTypes.LoveBurstDiamond))
                {
                    DiamondSpawningList.Add(DiamondTypes.LoveBurstDiamond);
                    DiamondSpawningList.Add(DiamondTypes.LoveBurstDiamond);
                }
                else if (AvailableDiamonds.Contains(DiamondTypes.PlasmaDiamond))
                {
                    DiamondSpawningList.Add(DiamondTypes.PlasmaDiamond);
                }
            }
        }

        private void IncreaseDiamondMeterQuantityBy(float value)
        {
            _diamondMeterQuantity += value;

            UpdateView();
        }

        private void DecreaseDiamondMeterQuantityBy(float value)
        {
            // A meter already at zero stays untouched, but the view is refreshed anyway.
            if (_diamondMeterQuantity > 0)
            {
                _diamondMeterQuantity = UnityEngine.Mathf.Max(_diamondMeterQuantity - value, 0);
            }

            UpdateView();
        }

        private IEnumerator SpawnDiamondCoroutine()
        {
            // Both yield instructions are allocated once and reused. The WaitUntil predicate is
            // re-checked each time the coroutine is resumed.
            UnityEngine.WaitForSeconds wait = new UnityEngine.WaitForSeconds(.2f);
            UnityEngine.WaitUntil canSpawnDiamond = new UnityEngine.WaitUntil(() => _diamondMeterQuantity >= Config.MaxValue);

            while (true)
            {
                yield return canSpawnDiamond;
                // After a success the loop goes straight back to the meter check, so a surplus
                // that is still at or above MaxValue can produce another diamond without the
                // delay.
                if (TrySpawnDiamondInternal())
                {
                    UnityEngine.Debug.Log("Diamond spawned successfully");
                }
                else
                {
                    // A failure leaves the meter full, so WaitUntil would pass again at once; this
                    // 0.2 s pause spaces out the retries.
                    yield return wait;
                }
            }
        }

        private bool TrySpawnDiamondInternal()
        {
            // Covers both no registered types and an empty spawn order.
            if (!IsAvailable || DiamondSpawningList.IsNullOrEmptyCollection())
            {
                return false;
            }

            try
            {
                // Cyclic pick: with an order of 5 entries and 7 spawns so far, index 7 % 5 = 2 is
                // used.
                DiamondTypes currentTypeToSpawn = DiamondSpawningList[_numberOfSpawnedDiamond % DiamondSpawningList.Count];
                Entity entity = RandomGemForSpawningDiamondOfType(currentTypeToSpawn);

                if (entity != null)
                {
                    IntVector2 position = entity.gridPosition;

                    // The meter and the counter change only when the spawn event reports success.
                    if (_events.SpawnDiamond(currentTypeToSpawn, position))
                    {
                        _diamondMeterQuantity -= Config.MaxValue;

                        _numberOfSpawnedDiamond++;

                        // The entity is looked up again at the position after the spawn event,
                        // instead of reusing the gem picked earlier.
                        _events.DiamondSpawned(currentTypeToSpawn, _grid.GetEntity(Layer.Item, position));

                        return true;
                    }
                }
            }
            catch
            {
                // Any exception during an attempt counts as a failed spawn, so the coroutine waits
                // and retries.
                return false;
            }

            return false;
        }

        private Entity RandomGemForSpawningDiamondOfType(DiamondTypes type)
        {
            int paddingFromBorder = 0;
            if (_borderPaddingPerDiamondType.ContainsKey(type))
            {
                paddingFromBorder = _borderPaddingPerDiamondType[type];
            }

            UpdatePossibleSpawnPositions(paddingFromBorder);

            if (_listPossibleSpawnPositions.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so any candidate can be
                // picked with equal chance.
                return _listPossibleSpawnPositions[UnityEngine.Random.Range(0, _listPossibleSpawnPositions.Count)];
            }

            return null;
        }

        private void UpdatePossibleSpawnPositions(int paddingFromBorder)
        {
            _listPossibleSpawnPositions.Clear();

            List<GemGroup> listGemGroups = new List<GemGroup>(_gemSystem.GemGroups.Values);
            bool isIncludedInValidGroup = false;
            bool hasSpawnedBoosts = false;

            // Rows run from padding to size.y - 2 - padding, so the last row is always excluded
            // even with zero padding, while columns reach size.x - 1 - padding. For an 8×8 grid
            // with padding 1, this gives rows 1–5 and columns 1–6.
            for (int i = paddingFromBorder; i < _grid.size.y - 1 - paddingFromBorder; i++)
            {
                for (int j = paddingFromBorder; j < _grid.size.x - paddingFromBorder; j++)
                {
                    Entity entity = _grid.items[j, i];

                    if (entity == null || entity.type != "Gem")
                    {
                        continue;
                    }

                    isIncludedInValidGroup = false;
                    hasSpawnedBoosts = false;

                    // Uses the first group that contains the gem; a gem in no group leaves
                    // isIncludedInValidGroup false.
                    for (int k = 0; k < listGemGroups.Count; k++)
                    {
                        isIncludedInValidGroup = listGemGroups[k].Contains(entity);
                        if (isIncludedInValidGroup)
                        {
                            hasSpawnedBoosts = _boostSystem.HasAnySpawnedBoost(listGemGroups[k]);
                            break;
                        }
                    }

                    // Equivalent to "in no group, or its group has no spawned boost", which keeps
                    // boosted groups free of new diamonds.
                    if (!isIncludedInValidGroup || (isIncludedInValidGroup && !hasSpawnedBoosts))
                    {
                        _listPossibleSpawnPositions.Add(entity);
                    }
                }
            }
        }

        private void ResetData()
        {
            _diamondMeterQuantity = 0;
            _numberOfSpawnedDiamond = 0;
        }
    }
}
