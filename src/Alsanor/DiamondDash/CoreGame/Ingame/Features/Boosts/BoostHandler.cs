/*
 * Manages boosts on the board during a round. After init it verifies that every registered boost
 * has an icon prefab, then keeps the boost system's spawned-boost records in step as gem groups
 * change or disappear. On each game-time update it takes the scheduled boost for the countdown, or
 * else a boost waiting to respawn, and places it on a randomly picked gem group. Spawned boosts
 * carry a lifetime callback that disables and forgets them when they expire.
 */
using PuzzleCore;
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts
{
    public class BoostHandler : Feature
    {
        [Inject] private BoostSystem _boostSystem;
        [Inject] private Events _events;
        [Inject] private Round _round;
        [Inject] private LevelConfigModel _config;
        
        [Inject] private BoostSpawnTimings _boostSpawnTimings;
        [Inject] private GemSystem _gemSystem;
        [Inject] private LuckyBoostSystem _luckyBoost;

        /// <summary>
        /// PickRandomGroup picks at random only while more than this many groups are counted as
        /// free of boosts.
        /// </summary>
        private const int MinNumberOfGemGroupsWithoutBoosts = 1;
        /// <summary>
        /// Base type of a boost whose gem group was removed while it still held the boost. It is
        /// used once, on the next update with no scheduled spawn, and Lucky boosts are never
        /// stored.
        /// </summary>
        private BoostType.BaseType? _respawnBoostType;

        public BoostHandler()
        {
            // Auto-spawning stays enabled from construction until OnPostInit replaces it with the
            // level configuration.
            IsAutoSpawningEnabled = true;
        }

        public bool IsAutoSpawningEnabled { get; set; }

        public void OnPostInit()
        {
            // Only boosts already registered by this point are checked. A missing prefab throws
            // here during init instead of when the boost is first spawned.
            UnityEngine.Debug.Log("initialize all available boosts: " + _boostSystem.RegisteredBoosts.Count);
            for (var i = 0; i < _boostSystem.RegisteredBoosts.Count; i++)
            {
                var boost = _boostSystem.RegisteredBoosts[i];
                CheckBoost(boost);
            }

            IsAutoSpawningEnabled = _config.IsAutoSpawnBoostsEnabled;
        }

        public void OnAlteredGemGroup(GemGroup previous, GemGroup current)
        {
            // Moves the spawned-boost record from the old group to the changed one so the boost
            // stays with its gems.
            _boostSystem.ReplaceSpawnedBoost(previous, current);
        }

        public void OnRemovedGemGroup(GemGroup group)
        {
            if (_boostSystem.HasAnySpawnedBoost(group))
            {
               // The boost is read before the record is removed, because the event and the respawn
               // type both need it.
               var boost = _boostSystem.SpawnedBoosts[group.Id].Boost;
                _events.RemoveSpawnedBoost(boost, group);
               _boostSystem.RemoveSpawnedBoost(group);
                if (boost.Type.Base != BoostType.BaseType.Lucky)
                {
                    _respawnBoostType = boost.Type.Base;
                }
            }
        }

        public void OnPostGameUpdate()
        {
            _boostSystem.Update();
        }
        

		/// <summary>
		/// A scheduled spawn always takes priority over a pending respawn, and the respawn slot is
		/// cleared whenever it is taken. No boost is spawned at a countdown time where a lucky gem
		/// spawn is due.
		/// </summary>
		public void OnUpdateGameTime(IngameTimeInfo time)
		{
            if (IsAutoSpawningEnabled && _round.playing) {
                var countDown = time.CountdownTimeInSeconds;
                var spawnBoostType = _boostSpawnTimings.GetBoostToSpawn(countDown);
                if (spawnBoostType == null) {
                    spawnBoostType = _respawnBoostType;
                    _respawnBoostType = null;
                }
                if (spawnBoostType != null && !_luckyBoost.HasLuckyGemSpawnAtTime(countDown)) {
                    // Existing spawned boosts are removed before the new boost is placed.
                    _boostSystem.RemoveAllSpawnedBoosts ();
                    TrySpawnBoost (spawnBoostType.Value);
                }                
			}
		}

        private void TrySpawnBoost(BoostType.BaseType boostType)
        {
            // When no group is found the spawn is only logged and nothing else changes.
            var group = GetRandomNonBoostedGemGroup();
            var boost = _boostSystem.GetBoostByBaseType(boostType);
            if (group != null)
            {
                SpawnBoost(boost, group);
            }
            else
            {
                UnityEngine.Debug.Log("Tried to spawn a boost but no gem group was found: " + boostType);
            }
        }

        public GemGroup GetRandomNonBoostedGemGroup()
        {
            // The group system gets delegates to the removed and altered events, so group changes
            // found while building the groups reach this handler's listeners.
            return PickRandomGroup(_gemSystem.GetOrCreateGemGroups(
                new GemSystem.RemovedGemGroup(_events.RemovedGemGroup),
                new GemSystem.AlteredGemGroup(_events.AlteredGemGroup)));
        }

        public bool SpawnBoost(Boost boost, GemGroup group)
        {
            // The spawned event fires only after the boost system accepts the record, so a false
            // return leaves no view event behind.
            if (group == null || !_boostSystem.SaveSpawnedBoost(boost, group, LifeTimeExpiredListener))
            {
                return false;
            }

            _events.BoostSpawned(boost, group);
            return true;
        }

        /// <summary>
        /// Expiry disables the boost's view and drops the record. Unlike a removed group, it does
        /// not queue a respawn.
        /// </summary>
        private void LifeTimeExpiredListener(string groupId, Boost boost)
        {
            _events.DisableSpawnedBoost(groupId);
            _boostSystem.RemoveSpawnedBoost(groupId);
        }

        private void CheckBoost(Boost boost)
        {
            if (!PrefabCollection.Instance.HasKey(boost.PrefabKey))
            {
                throw new System.Collections.Generic.KeyNotFoundException("PrefabCollection hasn't got key: " + boost.PrefabKey);
            }
        }

        private GemGroup PickRandomGroup(Dictionary<string, GemGroup> gemGroupsDictionary)
        {
            var keys = new List<string>(gemGroupsDictionary.Keys);
            // Free groups are counted as all groups minus spawned boosts. For example, 6 groups
            // with 2 boosts gives 4, and 4 > 1 leads to a random pick among all 6 keys.
            int availableGroups = keys.Count - _boostSystem.SpawnedBoosts.Count;

            if (keys.Count > 0 && availableGroups > MinNumberOfGemGroupsWithoutBoosts)
            {
                // The int overload of Random.Range excludes its upper bound, so the index always
                // falls within the key list.
                var selectedKey = keys[UnityEngine.Random.Range(0, gemGroupsDictionary.Count)];
                return gemGroupsDictionary[selectedKey];
            }

            // With exactly one free group, for example 3 groups and 2 boosts, the first group
            // without a spawned boost is returned. At 0 or fewer the result is null.
            if (availableGroups == 1)
            {
                for (var i = 0; i < gemGroupsDictionary.Count; i++)
                {
                    var key = keys[i];
                    var group = gemGroupsDictionary[key];
                    if (!_boostSystem.HasAnySpawnedBoost(group))
                    {
                        return group;
                    }
                }
            }

            return null;
        }
    }
}
