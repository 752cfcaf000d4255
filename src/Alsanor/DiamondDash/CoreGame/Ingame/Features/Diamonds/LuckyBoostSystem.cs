/*
 * Decides once per level whether lucky gems can appear, how many (one or two) and at which
 * countdown seconds, then spawns them during play. OnLevelInitialized sets IsAvailable ahead of
 * the subsystems, and OnPostInit loads candidate times and rolls the chances. Each game-time
 * update starts a glimmer prolog ahead of the next time, then places a lucky boost on a random
 * non-boosted group. LuckyGemBoost reports each use through LuckyGemUsed, which shuts the system
 * down once no gems remain. A static index carries the first-gem odds across levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Lucky;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;
using BoostSystem = Alsanor.DiamondDash.CoreGame.Ingame.Boosts.BoostSystem;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds {
    /// <summary>
    /// Manages all actions associated with Lucky Gem boosts. Can add lucky gems to board
    /// Spawns lucky gems at random times
    /// Checks configurations and event conditions for lucky gem availability.
    /// </summary>
    public class LuckyBoostSystem : Feature {
        [Inject] private Round _round;
        [Inject] private LevelConfigModel _config;
        [Inject] private Grid _grid;
        [Inject] private Events _events;
        [Inject] private Pool _pool;
        [Inject] private BoostSystem _boostSystem;
        [Inject] private BoardView _boardView;
        [Inject] private TimeBasedObjectiveSystem _timeSystem;
        [Inject] private BoostHandler _boostHandler;
        [Inject] private BoostSpawnTimings _boostSpawnTimings;

        private readonly AssetProxy<LuckyGlimmerPrologView> _luckyGemGlimmerPrologPrefab =
            PrefabLoader.LoadLater<LuckyGlimmerPrologView>("LuckyGemPrologFrame");

        /// <summary>
        /// Static, so it survives between levels. Initialize raises it by one each time the first
        /// lucky gem is refused, up to the last index of ProbabilitySequence.
        /// </summary>
        private static int _luckyBoostProbabilityIndex;
        /// <summary>
        /// 0, 1 or 2 after Initialize; LuckyGemUsed lowers it.
        /// </summary>
        private int _luckBoostsAvailableCount;
        private bool _boostAppeared;
        /// <summary>
        /// int.MinValue means no pending appearance, so the countdown checks in OnUpdateGameTime
        /// never match it.
        /// </summary>
        private int _nextAppearanceTime = int.MinValue;
        /// <summary>
        /// The two picked times in candidate-list order, or null when the system is inactive.
        /// </summary>
        private int[] _appearancesList;
        /// <summary>
        /// Position of the next entry to read; int.MinValue blocks any further reads.
        /// </summary>
        private int _appearanceIndex;
        /// <summary>
        /// Kept so that pause changes reach the running prolog.
        /// </summary>
        private LuckyGlimmerPrologView _prologView;

        /// <summary>
        /// LuckyGemBoost.OnLevelInitialized reads IsAvailable to decide whether to register the
        /// boost.
        /// </summary>
        [Priority(-100)] // execute before subsystems
        public void OnLevelInitialized() {
            IsAvailable = _config.MetagameConfiguration.LuckyGemAvailable;
        }

        /// <summary>
        /// Loads the spawn candidates first, because Initialize filters them.
        /// </summary>
        public void OnPostInit() {
            ListOfLuckyGemSpawnTimeCandidates =
                _boostSpawnTimings.GetSpawnTimings(BoostType.Lucky());
            Initialize();
        }

        public bool IsAvailable { get; private set; }

        public bool IsActive { get; private set; }

        public bool HasLuckyBoostsInQueue => _appearancesList != null && _appearancesList.Length > 0;

        public List<int> ListOfLuckyGemSpawnTimeCandidates { get; private set; }

        /// <summary>
        /// Gated on the remaining count, so it is null once every lucky gem is used or when none
        /// was granted.
        /// </summary>
        public int? FirstPossibleLuckyTime {
            get {
                if (_appearancesList != null && _appearancesList.Length > 0 && _luckBoostsAvailableCount > 0) {
                    return _appearancesList[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Needs a second remaining gem as well as a second entry.
        /// </summary>
        public int? SecondPossibleLuckyTime {
            get {
                if (_appearancesList != null && _appearancesList.Length > 1 && _luckBoostsAvailableCount > 1) {
                    return _appearancesList[1];
                }

                return null;
            }
        }

        public int LuckyGemsAvailable => _luckBoostsAvailableCount;

        public void OnGamePauseStateChanged(bool paused) {
            if (_prologView != null) {
                _prologView.Pause(paused);
            }
        }

        public void OnUpdateGameTime(IngameTimeInfo time) {
            if (!IsAvailable) {
                return;
            }

            if (!IsActive) {
                return;
            }

            //prolog animation needs at least 4 seconds
            if (time.CountdownTimeInSeconds == Mathf.CeilToInt(_nextAppearanceTime + DdConfiguration.InGame.LuckyBoost.FrameIntroDuration)) {
                // The prolog starts FrameIntroDuration seconds before the picked time, rounded up.
                // For example, time 40 with duration 4 starts it when the countdown shows 44.
                StartSpawnLuckyGemSequence().RunCoroutine();
            }

            // Once the countdown passes the current time, the next picked time is loaded, or
            // int.MinValue after the last.
            if (time.CountdownTimeInSeconds < _nextAppearanceTime) {
                UpdateNextAppearanceTime();
            }
        }

        /// <summary>
        /// Bypasses the picked schedule; it only requires endless mode or a countdown above
        /// MinSpawnTime.
        /// </summary>
        public void StartLuckyFromEditor() {
            if (CanSpawnLuckyGem()) {
                StartSpawnLuckyGemSequence().RunCoroutine();
            }
        }

        /// <summary>
        /// Shows the prolog frame for FrameIntroDuration, then spawns the boost on a random
        /// non-boosted group. Without such a group nothing spawns and only a log line is written.
        /// The prolog is destroyed at the end either way.
        /// </summary>
        private IEnumerator StartSpawnLuckyGemSequence() {
            _prologView = PrefabLoader.Create(_luckyGemGlimmerPrologPrefab.asset, _boardView);
            _prologView.Run(_grid.size);
            yield return new WaitForSeconds(DdConfiguration.InGame.LuckyBoost.FrameIntroDuration);

            var gemGroup = _boostHandler.GetRandomNonBoostedGemGroup();
            if (gemGroup != null) {
                _boostHandler.SpawnBoost(_boostSystem.GetBoostByBaseType(BoostType.BaseType.Lucky), gemGroup);
                AudioManager.PlayOneShot(AudioManager.AvailableSounds.LuckyGemAppearance);
                // Keeps the prolog on screen for 0.8 s after the spawn.
                yield return new WaitForSeconds(0.8f);
            }
            else {
                Debug.Log($"Sorry, ...but we had to skip the lucky gem spawning, since there is no valid gemgroup available... ");
            }

            if (_prologView != null) {
                UnityEngine.Object.Destroy(_prologView.gameObject);
            }
        }

        /// <summary>
        /// Rolls for the first gem, then possibly a second. Only candidates within (MinSpawnTime,
        /// MaxSpawnTime] are kept. If none remain, the system stays inactive. Otherwise two times
        /// are picked and the first becomes the next appearance.
        /// </summary>
        private void Initialize() {
            if (IsAvailable) {
                _luckBoostsAvailableCount = 0;
                _boostAppeared = false;
                if (IsFirstLuckyBoostAllowed()) {
                    _boostAppeared = true;
                    _luckBoostsAvailableCount++;
                    if (IsSecondLuckyBoostAllowed()) {
                        _luckBoostsAvailableCount++;
                    }

                    var potentialAppearances = new List<int>();
                    if (ListOfLuckyGemSpawnTimeCandidates.Count > 0) {
                        foreach (var spawnCandidate in ListOfLuckyGemSpawnTimeCandidates) {
                            if (spawnCandidate <= DdConfiguration.InGame.LuckyBoost.MaxSpawnTime && spawnCandidate > DdConfiguration.InGame.LuckyBoost.MinSpawnTime) {
                                potentialAppearances.Add(spawnCandidate);
                            }
                        }
                    }
                    else {
                        // The unfiltered list is empty here too, so the count check below turns
                        // the system off.
                        potentialAppearances = ListOfLuckyGemSpawnTimeCandidates;
                    }

                    if (potentialAppearances.Count == 0) {
                        IsActive = false;
                        Debug.LogWarning("No candidates for lucky gem spawn available!");
                        return;
                    }

                    IsActive = true;
                    _appearancesList = PickLuckyTimings(ref potentialAppearances);
                    _appearanceIndex = 0;
                    UpdateNextAppearanceTime();
                }
                else {
                    // A refused first gem raises the odds index for the next level.
                    IsActive = false;
                    _appearancesList = null;
                    _appearanceIndex = int.MinValue;
                    if (_luckyBoostProbabilityIndex <
                        DdConfiguration.InGame.LuckyBoost.ProbabilitySequence.Count - 1) {
                        _luckyBoostProbabilityIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// For example, probability 0.5 gives a boundary of 5000, and a roll from 0 to 10000 falls
        /// below it about half the time. During the more-lucky event the list becomes 0.1, 0.5, 1,
        /// or just 1 when any boost is enabled. The modulo wraps the shared index onto that shorter
        /// list, so index 4 reads entry 1 (0.5).
        /// </summary>
        private bool IsFirstLuckyBoostAllowed() {
            if (_config.Force1stLucky) {
                return true;
            }

            var probaList = DdConfiguration.InGame.LuckyBoost.ProbabilitySequence;
            if (_config.MetagameConfiguration.MoreLuckyEventActive) {
                probaList = new List<float> {.1f, .5f, 1f};

                if (_boostSystem.GetEnabledBoostCount() >= 1) {
                    probaList = new List<float> {1f};
                }
            }

            var luckyIndex = _luckyBoostProbabilityIndex % probaList.Count;
            var lowBoundary = probaList[luckyIndex] * 10000;
            var rngResult = UnityEngine.Random.Range(0f, 10000f);
            return rngResult < lowBoundary;
        }

        /// <summary>
        /// At zero remaining the schedule is dropped, and IsActive false stops OnUpdateGameTime
        /// from spawning more.
        /// </summary>
        public void LuckyGemUsed() {
            _luckBoostsAvailableCount--;
            if (_luckBoostsAvailableCount <= 0) {
                IsActive = false;
                _appearancesList = null;
                _nextAppearanceTime = int.MinValue;
            }
        }

        public bool HasLuckyGemSpawnAtTime(int time) {
            if (FirstPossibleLuckyTime.HasValue) {
                if (FirstPossibleLuckyTime.Value == time) {
                    return true;
                }
            }

            if (SecondPossibleLuckyTime.HasValue) {
                if (SecondPossibleLuckyTime.Value == time) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// TwoLuckyBoostProbability is compared directly with a roll from 0 to 10000, so it uses
        /// that scale rather than 0 to 1. The roll is drawn even when the event rule then forces
        /// true for exactly three enabled boosts.
        /// </summary>
        private bool IsSecondLuckyBoostAllowed() {
            if (_config.Force2ndLucky) {
                return true;
            }

            var show = UnityEngine.Random.Range(0f, 10000f) < DdConfiguration.InGame.LuckyBoost.TwoLuckyBoostProbability;
            if (_config.MetagameConfiguration.MoreLuckyEventActive && _boostSystem.GetEnabledBoostCount() == 3) {
                return true;
            }

            return show;
        }

        /// <summary>
        /// Returns the new next time, or int.MinValue when the list is exhausted or reads are
        /// blocked.
        /// </summary>
        private int UpdateNextAppearanceTime() {
            if (_appearanceIndex >= 0 && _appearanceIndex < _appearancesList.Length) {
                _nextAppearanceTime = _appearancesList[_appearanceIndex];
                _appearanceIndex++;
            }
            else {
                _nextAppearanceTime = int.MinValue;
            }

            return _nextAppearanceTime;
        }

        private bool CanSpawnLuckyGem() {
            return _timeSystem.Time.IsEndless || _timeSystem.Time.CountdownTimeInSeconds > DdConfiguration.InGame.LuckyBoost.MinSpawnTime;
        }

        /// <summary>
        /// Picks one candidate at random, then the candidate farthest from it in value; ties keep
        /// the earlier index. The pair is ordered by list position, not value. For example, with
        /// [50, 30, 70] and first index 1 (30), distances 20 and 40 select index 2, giving [30,
        /// 70]. With a single candidate the loop skips it, so both entries hold that same time.
        /// </summary>
        private static int[] PickLuckyTimings(ref List<int> potentialAppearances) {
            var appearance01Index = UnityEngine.Random.Range(0, potentialAppearances.Count);
            var appearance01Val = potentialAppearances[appearance01Index];
            var appearance02Index = 0;
            var maxDistance = int.MinValue;
            for (var i = 0; i < potentialAppearances.Count; i++) {
                if (i == appearance01Index) continue;
                var distance = Math.Abs(appearance01Val - potentialAppearances[i]);
                if (distance > maxDistance) {
                    maxDistance = distance;
                    appearance02Index = i;
                }
            }

            return appearance01Index < appearance02Index
                ? new[] {potentialAppearances[appearance01Index], potentialAppearances[appearance02Index]}
                : new[] {potentialAppearances[appearance02Index], potentialAppearances[appearance01Index]};
        }
    }
}
