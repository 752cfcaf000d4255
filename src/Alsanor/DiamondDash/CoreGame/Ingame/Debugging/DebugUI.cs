/*
 * Debug view that lists spawned boosts and gem groups in two text fields every frame and offers
 * button handlers for testing boosts. Start builds a fixed dummy gem group from up to four scene
 * objects. SpawnBoost and RemoveBoost send that dummy group through the event system, while the
 * other handlers call the no-group resolver, add time bonus, or place a boost on a real gem group
 * that has none.
 */
using System.Collections.Generic;
using PuzzleCore;
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.TimeBonus;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Debugging {
    public class DebugUI : View {

        /// <summary>
        /// Scene objects whose EntityView and local position seed the dummy entities; fewer than
        /// four entries is allowed.
        /// </summary>
        [SerializeField]
        private GameObject[] _testBoostGroup;
        [SerializeField]
        private TextMeshProUGUI _spawnedBoostList;
        [SerializeField]
        private TextMeshProUGUI _gemGroupList;

        [Inject]
        private NoGroupResolver _noMatchResolver;
        [Inject] private TimeBasedObjectiveSystem _timeBasedObjectiveSystem;
        [Inject] private Events _events;
        [Inject] private BoostSystem _boostSystem;
        [Inject] private GemSystem _gemSystem;
        [Inject] private BoostHandler _boostHandler;

        /// <summary>
        /// First dummy entity, passed as the triggering entity when RemoveBoost processes the dummy
        /// group.
        /// </summary>
        private Entity _boostEntity;
        private GemGroup _boostGemGroup;

        /// <summary>
        /// Must run before SpawnBoost or RemoveBoost, since both use the group built here.
        /// </summary>
        public void Start()
        {
            _boostEntity = CreateDummyGemEntity(0);
            Entity[] entities = new Entity[]
            {
                _boostEntity,
                CreateDummyGemEntity(1),
                CreateDummyGemEntity(2),
                CreateDummyGemEntity(3),
            };
            _boostGemGroup = new GemGroup(entities);
        }

        public void Update()
        {
            UpdateBoostListContent();
            UpdateGemGroupListContent();
        }

        public void FixMe()
        {
            _noMatchResolver.ResolveGroupIssue();
        }

        public void IncreaseTime()
        {
            _timeBasedObjectiveSystem.IncreaseTimeBonus(10);
        }

        public void SpawnBoost()
        {
            // A new TimeBonusBoost instance is created on each call and announced for the dummy
            // group.
            _events.BoostSpawned(new TimeBonusBoost(), _boostGemGroup);
        }

        public void SpawnTimeBonusBoost()
        {
            // Keeps the last group in iteration order whose key has no entry in SpawnedBoosts,
            // then spawns a ColorSplashBoost there; nothing happens when every group already has
            // an entry.
            GemGroup group = null;
            foreach(KeyValuePair<string, GemGroup> groups in _gemSystem.GemGroups)
            {
                if (!_boostSystem.SpawnedBoosts.ContainsKey(groups.Key))
                {
                    group = groups.Value;
                }
            }
            if (group != null)
            {
                _boostHandler.SpawnBoost(new ColorSplashBoost(), group);
            }
        }

        public void RemoveBoost()
        {
            // Processes the dummy group as a valid group, with an empty entity set as the third
            // argument.
            _events.ProcessValidGemGroup(_boostEntity, _boostGemGroup, new HashSet<Entity>());
        }

        private Entity CreateDummyGemEntity(int index)
        {
            // With only two test objects, index 2 gets a null view and so sits at Vector3.zero;
            // every dummy is purple with sprite index 5.
            EntityView view = _testBoostGroup.Length > index ? _testBoostGroup[index].GetComponent<EntityView>() : null;
            return new Entity()
            {
                view = view,
                position = view == null ? Vector3.zero : view.transform.localPosition,
                color = EntityColor.Purple,
                spriteIndex = 5
            };
        }

        private void UpdateBoostListContent()
        {
            if (_spawnedBoostList != null)
            {
                // The text is rebuilt from scratch each frame by concatenation; a null text field
                // skips the work.
                string listText = string.Empty;
                foreach (KeyValuePair<string, SpawnItem> spawnedBoost in _boostSystem.SpawnedBoosts)
                {
                    listText += $"[{spawnedBoost.Key}]: {spawnedBoost.Value.Boost}\n";
                }

                _spawnedBoostList.text = listText;
            }
        }

        private void UpdateGemGroupListContent()
        {
            if (_gemGroupList != null)
            {
                string listText = string.Empty;
                foreach (KeyValuePair<string, GemGroup> gemGroup in _gemSystem.GemGroups)
                {
                    // TextMeshPro rich text tags show the group's Id in bold next to its
                    // dictionary key.
                    listText += $"[{gemGroup.Key}]: <b>\"{gemGroup.Value.Id}\"</b>\n";
                }

                _gemGroupList.text = listText;
            }
        }
    }
}
