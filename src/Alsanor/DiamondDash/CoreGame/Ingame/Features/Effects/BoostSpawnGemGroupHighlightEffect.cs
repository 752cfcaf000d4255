/*
 * Decorates gem groups that carry a spawned boost with a highlight effect on every gem and a boost
 * icon on one gem. OnBoostSpawned adds the decorations. OnAlteredGemGroup keeps them consistent
 * when a group's membership changes: it strips gems that left, highlights new gems and keeps a
 * single icon. Removal strips sub-objects, and disabling hides highlights and destroys icons.
 * Highlight views created through AddEffect are tracked in a dictionary keyed by instance ID,
 * which is emptied at level initialization.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects
{
    using System;
    using System.Collections.Generic;
    using PuzzleCore;
    using UnityEngine;
    using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
    using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
    using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
    using Alsanor.DiamondDash.CoreGame.Ingame.Gems;

    public class BoostSpawnGemGroupHighlightEffect : Feature
    {
        /// <summary>
        /// Tracking record for one spawned highlight view, with the time it was created.
        /// </summary>
        private class GemHighlightInstance
        {
            public int InstanceId;
            public GemHighlightEffectView HightlightEffectView;
            public float SpawnTime;
        }

        private readonly AssetProxy<BoostSpawnEffectView> _boostSpawnEffectPrefab = PrefabLoader.LoadLater<BoostSpawnEffectView>("BoostSpawnEffect");

        [Inject]
        private GemSystem _gemSystem;

        [Inject]
        private BoardView _boardView;

        [Inject]
        private BoostSystem _boostSystem;

        [Inject]
        private GemGroupController _gemGroupController;

        /// <summary>
        /// Keyed by the highlight view's GetInstanceID; entries are written in AddEffect and
        /// removed in EffectCompleted or DestroyAllHints.
        /// </summary>
        private readonly Dictionary<int, GemHighlightInstance> _gemHighlightList = new Dictionary<int, GemHighlightInstance>();

        public void LevelInitialized()
        {
            _gemHighlightList.Clear();
        }

        public void OnAlteredGemGroup(GemGroup previous, GemGroup current)
        {
            for (int i = 0; i < previous.Items.Length; i++)
            {
                // Gems found in previous but not in current have left the group, so their attached
                // highlight and icon objects are removed.
                int itemIndex = Array.IndexOf(current.Items, previous.Items[i]);
                if (itemIndex < 0)
                {
                    _gemGroupController.RemoveSubObjectsFromEntity(previous.Items[i]);
                }
            }

            // The boost is looked up under the previous group's Id, because that is the key
            // SpawnedBoosts uses for it.
            bool isBoostSpawned = _boostSystem.HasAnySpawnedBoost(previous);
            if (isBoostSpawned)
            {
                bool iconSpawned = false;
                for (int i = 0; i < current.Items.Length; i++)
                {
                    // Only gems without an existing highlight get one, so gems that stayed in the
                    // group are not decorated twice.
                    if (current.Items[i].view != null && current.Items[i].view.gameObject.GetComponentInChildren<GemHighlightEffectView>() == null)
                    {
                        AddEffect(current.Items[i], _boostSystem.SpawnedBoosts[previous.Id].Boost.BoostHighlighterPrefabKey, instant: true);
                    }

                    BoostIconSpriteView iconView = current.Items[i].view != null ? current.Items[i].view.gameObject.GetComponentInChildren<BoostIconSpriteView>() : null;

                    // The first icon found is kept and any later ones are destroyed, leaving at
                    // most one icon among the current gems.
                    if (iconView != null)
                    {
                        if (!iconSpawned)
                        {
                            iconSpawned = true;
                        }
                        else
                        {
                            UnityEngine.Object.DestroyObject(iconView.gameObject);
                        }
                    }
                }

                if (!iconSpawned)
                {
                    // If no current gem holds an icon, for example because its holder left the
                    // group, one is placed on the first gem without the spawn burst.
                    AddSingleGroupItemEffect(_boostSystem.SpawnedBoosts[previous.Id].Boost, current.Items[0], instant: true);
                }
            }
        }

        public void OnRemoveSpawnedBoost(Boost boost, GemGroup group)
        {
            // Strips the attached objects right away; OnDisableSpawnedBoost instead hides
            // highlights through their view first.
            for (int j = 0; j < group.Items.Length; j++)
            {
                _gemGroupController.RemoveSubObjectsFromEntity(group.Items[j]);
            }
        }

        public void OnDisableSpawnedBoost(string gemGroupId)
        {
            // An unknown group id is ignored.
            if (_gemSystem.GemGroups.ContainsKey(gemGroupId))
            {
                GemGroup group = _gemSystem.GemGroups[gemGroupId];

                for (int k = 0; k < group.Items.Length; k++)
                {
                    var highlightView = group.Items[k].view != null ? group.Items[k].view.gameObject.GetComponentInChildren<GemHighlightEffectView>() : null;
                    if (highlightView != null)
                    {
                        // The handler destroys the object the view passes in once the view reports
                        // its effect finished; Hide is called only after the handler is set.
                        highlightView.OnEffectFinishedHandler = (effectObject) =>
                        {
                            UnityEngine.Object.Destroy(effectObject);
                        };
                        highlightView.Hide();
                    }
                    var iconView = group.Items[k].view != null ? group.Items[k].view.gameObject.GetComponentInChildren<BoostIconSpriteView>() : null;
                    if (iconView != null)
                    {
                        UnityEngine.Object.DestroyObject(iconView.gameObject);
                    }
                }
            }

        }

        public void OnBoostSpawned(Boost boost, GemGroup group)
        {
            if (group != null)
            {
                for (int i = 0; i < group.Size(); i++)
                {
                    if (i == 0)
                    {
                        // Only the first gem gets the icon. The spawn burst plays when the boost is
                        // introduced by the boost spawn icon; a boost with its own intro (the lucky
                        // gem's prolog) gets none.
                        AddSingleGroupItemEffect(boost, group.Items[i], instant: !boost.IsIntroducedByBoostSpawnIcon);
                    }
                    // Every gem in the group, the first one included, also gets a highlight using
                    // the boost's highlighter prefab.
                    AddEffect(group.Items[i], boost.BoostHighlighterPrefabKey);
                }
            }
        }

        private void AddEffect(Entity entity, string highlightEffect = "GemHighlight", bool instant = false)
        {
            GemHighlightEffectView highlightView = SpawnGemHighlight(entity, highlightEffect);
            if (highlightView)
            {
                // Writing by key replaces any earlier entry with the same instance ID instead of
                // throwing.
                _gemHighlightList[highlightView.GetInstanceID()] = new GemHighlightInstance()
                {
                    HightlightEffectView = highlightView,
                    InstanceId = highlightView.GetInstanceID(),
                    SpawnTime = Engine.time
                };

                _gemHighlightList[highlightView.GetInstanceID()].HightlightEffectView.Show(entity, instant);
            }
        }

        private void AddSingleGroupItemEffect(Boost boost, Entity entity, bool instant = false)
        {
            if (entity.view != null)
            {
                // Instant mode skips only the burst effect; the icon below is still created.
                if (!instant)
                {
                    PrefabLoader.Create(_boostSpawnEffectPrefab.asset,
                        entity.view.gameObject,
                        Vector3.zero,
                        default(Quaternion));
                }

                // The icon prefab is chosen by the boost's PrefabKey, and SetSprite is given the
                // gem entity.
                AssetProxy<BoostIconSpriteView> assetProxy = PrefabLoader.LoadLater<BoostIconSpriteView>(boost.PrefabKey);

                BoostIconSpriteView boostIconSpriteView = PrefabLoader.Create(assetProxy.asset,
                    entity.view.gameObject,
                    Vector3.zero,
                    default(Quaternion));
                boostIconSpriteView.SetSprite(entity);
            }
        }

        private void EffectCompleted(GameObject gameObject)
        {
            // Removes the tracking entry keyed by the given object's instance ID, then destroys
            // that object.
            _gemHighlightList.Remove(gameObject.GetInstanceID());
            UnityEngine.Object.Destroy(gameObject);
        }

        private GemHighlightEffectView SpawnGemHighlight(Entity entity, string highlightPrefab)
        {
            // A null entity throws, while an entity without a view returns null, which AddEffect
            // skips through Unity's object-to-bool conversion.
            if (entity == null)
            {
                throw new ArgumentNullException("entity", "No entity defined.");
            }

            if (entity.view == null)
            {
                return null;
            }

            return PrefabLoader.Create<GemHighlightEffectView>(highlightPrefab,
                entity.view.gameObject,
                Vector3.zero,
                default(Quaternion));
        }

        private void DestroyAllHints()
        {
            foreach (KeyValuePair<int, GemHighlightInstance> item in _gemHighlightList)
            {
                // Destroy is given each tracked view component, after which the dictionary is
                // emptied.
                UnityEngine.Object.Destroy(item.Value.HightlightEffectView);
            }

            _gemHighlightList.Clear();
        }
    }
}
