/*
 * Keeps the boosts registered for a round and the boosts currently spawned on gem groups, keyed by
 * group id. Each spawned boost is stored as a SpawnItem with a fixed lifetime, which Update ticks
 * while the flow is playing; the caller of SaveSpawnedBoost supplies its expiry listener. Gem
 * lookups map a gem back to its boosted group by checking each spawned id against GemSystem's
 * groups. Boost clicks and dissolves are forwarded to the shared Events pipeline.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Boosts
{
    public class BoostSystem : Model
    {
        /// <summary>
        /// Lifetime handed to every SpawnItem; SpawnItem decides what unit it is counted in.
        /// </summary>
        private const float LifeTimeOfSpawnedBoost = 3.5f;

        [Inject]
        private PuzzleCore.Events _events;

        [Inject]
        private PuzzleCore.Round _round;

        [Inject]
        private DiamondDashFlow _flow;

        [Inject]
        private GemSystem _gemSystem;

        [Inject]
        LevelConfigModel _levelConfig;

        public List<Boost> RegisteredBoosts { get; private set; }
        public Dictionary<string, SpawnItem> SpawnedBoosts { get; private set; }

        /// <summary>
        /// Reusable buffers, cleared on each use, so the per-frame and lookup methods do not create
        /// new collections on every call.
        /// </summary>
        List<SpawnItem> _updateList;
        List<string> _spawnedBoostsIds;
        private HashSet<BoostType.BaseType> _includedBoosts;

        public BoostSystem()
        {
            RegisteredBoosts = new List<Boost>();
            SpawnedBoosts = new Dictionary<string, SpawnItem>();
            _updateList = new List<SpawnItem>();
            _spawnedBoostsIds = new List<string>();
            _includedBoosts = new HashSet<BoostType.BaseType>();
        }

        public bool IsBoostInLevelEnabled(BoostType boostType)
        {
            return BoostType.ContainsBoost(_levelConfig.MetagameConfiguration.EnabledBoosts, boostType);
        }

        /// <summary>
        /// Counts distinct base types among the registered boosts, ignoring Lucky. Example:
        /// MysticBomb, MysticBomb, Lucky and TimeBonus give 2.
        /// </summary>
        public int GetEnabledBoostCount()
        {
            int result = 0;

            _includedBoosts.Clear();
            for (int i = 0; i < RegisteredBoosts.Count; i++)
            {
                BoostType.BaseType baseType = RegisteredBoosts[i].Type.Base;
                if (baseType == BoostType.BaseType.Lucky)
                    continue;

                if (!_includedBoosts.Contains(baseType))
                {
                    _includedBoosts.Add(baseType);
                    result++;
                }
            }

            return result;
        }

        public void RegisterBoost(Boost boost)
        {
            Debug.Log("register boost: " + boost.Type);
            RegisteredBoosts.Add(boost);
        }

        /// <summary>
        /// Iterates a snapshot of the SpawnedBoosts values, so the loop stays valid even if a
        /// lifetime update leads to entries being added or removed.
        /// </summary>
        public void Update()
        {
            if (!_flow.IsPlaying)
            {
                return;
            }

            _updateList.Clear();
            _updateList.AddRange(SpawnedBoosts.Values);

            for (int i = 0; i < _updateList.Count; i++)
            {
                _updateList[i].UpdateLifeTime();
            }
        }

        /// <summary>
        /// First registered boost with that base type, or null if there is none.
        /// </summary>
        public Boost GetBoostByBaseType(BoostType.BaseType baseBoostType)
        {
            return RegisteredBoosts.Find(boost => boost.Type.Base == baseBoostType);
        }

        /// <summary>
        /// A group holds at most one spawned boost: if it already has one, this returns false and
        /// keeps the existing entry.
        /// </summary>
        public bool SaveSpawnedBoost(Boost boost, GemGroup group, SpawnItem.LifeTimeExpiredListener OnLifeTimeExpired)
        {
            if (boost == null)
            {
                throw new System.ArgumentNullException("boost", "Spawn Boost Failure: Invalid boost!");
            }

            if (group == null || string.IsNullOrEmpty(group.Id))
            {
                throw new System.ArgumentNullException("group", "Spawn Boost Failure: Invalid group!");
            }

            if (OnLifeTimeExpired == null)
            {
                throw new System.ArgumentNullException("OnLifeTimeExpired",
                    "No listener for the 'LifeTimeExpired' event defined!");
            }

            if (!SpawnedBoosts.ContainsKey(group.Id))
            {
                SpawnedBoosts.Add(group.Id, new SpawnItem(group.Id, boost, LifeTimeOfSpawnedBoost, OnLifeTimeExpired));
                return true;
            }

            return false;
        }

        public Boost GetSpawnedBoostByGroup(GemGroup group)
        {
            return group != null && SpawnedBoosts.ContainsKey(group.Id) ? SpawnedBoosts[group.Id].Boost : null;
        }

        /// <summary>
        /// Moves the entry to the replacement id, overwriting any boost already there, then drops
        /// the old key, so the copy must come before the removal. Does nothing when previous has no
        /// boost.
        /// </summary>
        public void ReplaceSpawnedBoost(GemGroup previous, GemGroup replacement)
        {
            if (SpawnedBoosts.ContainsKey(previous.Id))
            {
                SpawnedBoosts[replacement.Id] = SpawnedBoosts[previous.Id];
                SpawnedBoosts[replacement.Id].UpdateGroupId(replacement.Id);
                RemoveSpawnedBoost(previous);
            }
        }

        public void BoostClicked(BoostType boostType)
        {
            _events.BoostClicked(boostType);
        }

        public void BoostDissolvedGems(BoostType boostType, int gemsDissolved)
        {
            _events.BoostDissolvedGems(boostType, gemsDissolved);
        }

        public void RemoveSpawnedBoost(GemGroup group)
        {
            RemoveSpawnedBoost(group.Id);
        }

        public void RemoveSpawnedBoost(string groupId)
        {
            if (SpawnedBoosts.ContainsKey(groupId))
            {
                SpawnedBoosts.Remove(groupId);
            }
        }

        /// <summary>
        /// The keys are copied first because RemoveSpawnedBoost changes the dictionary during the
        /// loop.
        /// </summary>
        public void RemoveAllSpawnedBoosts()
        {
            string[] boostIds = SpawnedBoosts.Keys.ToArray();
            for (int i = 0; i < boostIds.Length; i++)
            {
                //Ensure the pipeline removes the boosts visually, too
                _events.DisableSpawnedBoost(boostIds[i]);
                RemoveSpawnedBoost(boostIds[i]);
            }
        }

        /// <summary>
        /// Compares the full BoostType, not only its base type.
        /// </summary>
        public bool HasSpawnedBoost(GemGroup group, BoostType boostType)
        {
            return HasAnySpawnedBoost(group) && SpawnedBoosts[group.Id].Boost.Type == boostType;
        }

        public bool HasAnySpawnedBoost(GemGroup group)
        {
            return group != null && SpawnedBoosts.ContainsKey(group.Id);
        }

        /// <summary>
        /// Returns the first spawned group that contains the gem, in dictionary key order; every
        /// spawned id must resolve in GemSystem.GemGroups. Both outputs are null when nothing
        /// matches.
        /// </summary>
        public bool GetAssignedBoostOfGem(Entity gem, out GemGroup group, out Boost boost)
        {
            if (SpawnedBoosts.Count > 0)
            {
                _spawnedBoostsIds.Clear();
                _spawnedBoostsIds.AddRange(SpawnedBoosts.Keys);
                for (int i = 0; i < _spawnedBoostsIds.Count; i++)
                {
                    if (_gemSystem.GemGroups[_spawnedBoostsIds[i]].Contains(gem))
                    {
                        boost = SpawnedBoosts[_spawnedBoostsIds[i]].Boost;
                        group = _gemSystem.GemGroups[_spawnedBoostsIds[i]];
                        return true;
                    }
                }
            }

            boost = null;
            group = null;
            return false;
        }

        /// <summary>
        /// Same scan as GetAssignedBoostOfGem, without returning the match.
        /// </summary>
        public bool IsGemAssignedToBoost(Entity gem)
        {
            if (SpawnedBoosts.Count > 0)
            {
                _spawnedBoostsIds.Clear();
                _spawnedBoostsIds.AddRange(SpawnedBoosts.Keys);
                for (int i = 0; i < _spawnedBoostsIds.Count; i++)
                {
                    if (_gemSystem.GemGroups[_spawnedBoostsIds[i]].Contains(gem))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool IsGemNotAssignedToBoost(Entity gem)
        {
            return !IsGemAssignedToBoost(gem);
        }
    }
}
