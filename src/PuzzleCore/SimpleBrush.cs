/*
 * Builds a brush that paints one entity definition and configuration, followed by a filter
 * component per rule; Create derives its icon from the type's prefab.
 */
using System.Linq;
using UnityEngine;

namespace PuzzleCore
{
    /// <summary>
    /// This Brush paints an Entity Type, with additional Filter Rules, onto the grid.
    /// </summary>
    public class SimpleBrush : ABrush
    {
        public SimpleBrush(Layer entityLayer, string name, string definition, string configuration, Sprite sprite, params FilterRule[] filters) : this(entityLayer, name, definition, configuration, sprite, spawnable:false, filters:filters)
        {
        }

        /// <summary>
        /// The brush name is name, a space and configuration, so a null configuration leaves a
        /// trailing space.
        /// </summary>
        public SimpleBrush(Layer entityLayer, string name, string definition, string configuration, Sprite sprite, bool spawnable, params FilterRule[] filters) : base(name + " " + configuration, sprite)
        {
            // The painting component comes first, ahead of the filter components.
            brushComponents.Add(new BrushComponent(entityLayer, definition, configuration, spawnable));
            foreach (FilterRule rule in filters.AsEmptyIfNull()) // allow filters to be null or empty
            {
                brushComponents.Add(new FilterBrushComponent(rule));
            }
        }

        public static SimpleBrush Create(Layer entityLayer, string name, string definition, string configuration, params FilterRule[] filters)
        {
            var entityViewPrefab = AssetLoader.Load<EntityView>("Entities/" + name, ".prefab", true);
            if (entityViewPrefab == null)
            {
                // Returns null after logging, so callers must handle a missing brush.
                Debug.LogErrorFormat("Could not load {0}", "Entities/" + name);
                return null;
            }
            Sprite sprite = null;
            // Uses the first non-null sprite of a SpriteView; without one, the renderer's sprite,
            // or null if neither component exists.
            var spriteView = entityViewPrefab.GetComponent<SpriteView>();
            if (spriteView != null)
            {
                sprite = spriteView.sprites.First(s => s != null);
            }
            else
            {
                var spriteRenderer = entityViewPrefab.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    sprite = spriteRenderer.sprite;
                }
            }
            return new SimpleBrush(entityLayer, name, definition, configuration, sprite, filters);
        }

        public static SimpleBrush CreateSimpleItem(string name, string definition)
        {
            // Items get no configuration and a Cover rule of Allowed with no types, which clears
            // the cover layer at the painted cell.
            return Create(Layer.Item, name, definition, null, FilterRule.Create(Layer.Cover, null));
        }

	}
}
